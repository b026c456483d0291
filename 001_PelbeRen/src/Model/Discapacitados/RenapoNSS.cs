/*
 * Nested response shape for an NSS lookup: ServicioNSS wraps a Respuesta with an integer codigo,
 * text fields and a Persona. Persona carries a single nss string. ServicioNSSFail has the same
 * outer shape with nss as a string array, so a reply must be read with the type that matches its
 * nss.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class ServicioNSS
    {
        public Respuesta respuesta { get; set; }
    }

    public class Respuesta
    {
        /// <summary>
        /// An int here, whereas Renapo.codigo is a string.
        /// </summary>
        public int codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
        public Persona persona { get; set; }
    }

    public class Persona
    {
        public string fechaNacimiento { get; set; }
        public string nombre { get; set; }
        public string nss { get; set; }
        public string primerApellido { get; set; }
        public string segundoApellido { get; set; }
        public string sexo { get; set; }
        /// <summary>
        /// Persona mixes person fields with status fields such as code, reasonPhrase and uri in one
        /// object.
        /// </summary>
        public string descripcion { get; set; }
        public bool status { get; set; }
        public string code { get; set; }
        public string contactEmail { get; set; }
        public string description { get; set; }
        public string homeRef { get; set; }
        public string reasonPhrase { get; set; }
        public string uri { get; set; }
    }
}
