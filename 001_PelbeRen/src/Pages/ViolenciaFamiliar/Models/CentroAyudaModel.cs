/*
 * Holds one help center's data: institution, service name, address, postal code, phones, days,
 * hours and coordinates. Latitude and longitude are strings, so they must be parsed before any
 * numeric use.
 */
namespace PelbeRen.Pages.ViolenciaFamiliar.Models
{
    public class CentroAyudaModel
    {
        public int idCentroAtencion { get; set; }
        public string institucion { get; set; }
        public string nombreServicio { get; set; }
        public string direccion { get; set; }
        public string codigoPostal { get; set; }
        public string telefonos { get; set; }
        public string diasAtencion { get; set; }
        public string horario { get; set; }
        public string latitud { get; set; }
        public string longitud { get; set; }
        public string ACCESO { get; set; }
    }
}
