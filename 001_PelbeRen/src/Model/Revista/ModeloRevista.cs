/*
 * Magazine entry whose img, a Xamarin.Forms ImageSource, is held separately from the imgOut
 * string.
 */
namespace PelbeRen.Model.Revista
{
    public class ModeloRevista
    {
        public int idRevista { get; set; }
        public string edicion { get; set; }
        public string mes { get; set; }
        public int anio { get; set; }
        public string descripcion { get; set; }
        public string link { get; set; }
        public string imgOut { get; set; }

        public Xamarin.Forms.ImageSource img { get; set; }
    }
}
