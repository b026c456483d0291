/*
 * Same nesting as ServicioNSS, but PersonaFail.nss is a string array, so a reply whose nss is an
 * array binds to this type and not to Persona.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class ServicioNSSFail
    {
        public RespuestaFail respuesta { get; set; }
    }

    public class RespuestaFail
    {
        public int codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
        public PersonaFail persona { get; set; }
    }

    public class PersonaFail
    {
        public string fechaNacimiento { get; set; }
        public string nombre { get; set; }
        public string[] nss { get; set; }
        public string primerApellido { get; set; }
        public string segundoApellido { get; set; }
        public string sexo { get; set; }
    }
}
