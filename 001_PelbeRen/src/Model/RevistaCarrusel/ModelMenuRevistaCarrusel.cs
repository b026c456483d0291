/*
 * Carousel item linking a funcionalidadDto, with ImgO as an ImageSource held apart from the imgOut
 * string.
 */
namespace PelbeRen.Model.RevistaCarrusel
{
    public class ModelMenuRevistaCarrusel
    {
        public int idCarrusel { get; set; }
        public string url { get; set; }
        public int idImagen { get; set; }
        public string imgOut { get; set; }
        public funcionalidadDto funcionalidadDto { get; set; }

        public Xamarin.Forms.ImageSource ImgO { get; set; }

    }
}
