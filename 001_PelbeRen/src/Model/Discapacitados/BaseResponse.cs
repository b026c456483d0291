/*
 * Shared message and error-flag fields inherited by ItemModeloResponse and ListadoModeloResponse.
 */
namespace PelbeRen.Model.Discapacitados
{
    public abstract class BaseResponse
    {
        public string Mensaje { get; set; }
        public bool IsError { get; set; }
        public string MensajeError { get; set; }
    }
}
