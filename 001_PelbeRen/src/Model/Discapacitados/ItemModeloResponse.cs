/*
 * Response carrying one TModelo in Modelo beside the BaseResponse message fields.
 */
namespace PelbeRen.Model.Discapacitados
{
    public class ItemModeloResponse<TModelo> : BaseResponse
    {
        public TModelo Modelo { get; set; }
    }
}
