using PelbeRen.Model.Discapacitados;

namespace PelbeRen.Entities
{
    /// <summary>
    /// Reply of the NSS-by-CURP lookup. persona starts null on purpose: GetNSSAsync tells a
    /// failure body (no "persona" key) from a success by finding it still null after parsing.
    /// </summary>
    public class ResPersona
    {
        public Persona persona { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>
    /// The signed-in person as kept in AppModel. respuesta starts as an empty ResPersona because
    /// logins write respuesta.persona into a freshly created RespuestaPersona.
    /// </summary>
    public class RespuestaPersona
    {
        public ResPersona respuesta { get; set; } = new ResPersona();
        public string curp { get; set; }
        public string correoElectronico { get; set; }
    }
}
