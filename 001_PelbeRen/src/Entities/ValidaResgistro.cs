/*
 * Combines curp, numTelefono and correoElectronico with codigoError, mensajeError and a
 * non-nullable status that defaults to false.
 */
namespace PelbeRen.Entities
{
    public class ValidaResgistro
    {
        public string? curp { get; set; }
        public string? numTelefono { get; set; }
        public string? correoElectronico { get; set; }
        public string? codigoError { set; get; }
        public string? mensajeError { set; get; }
        public bool status { get; set; }
    }
}
