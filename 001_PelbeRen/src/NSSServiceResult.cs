/*
 * Holds nssAsignado, a status flag and a nested NSSResponse with codigo, descripcion and estatus
 * strings.
 */
namespace PelbeRen
{
    public class NSSServiceResult
    {
        public string nssAsignado { get; set; }
        public NSSResponse respuesta { get; set; }
        public bool status { get; set; }
    }

    public class NSSResponse
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
    }
}
