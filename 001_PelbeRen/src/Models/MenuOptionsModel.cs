using Xamarin.Forms;

namespace PelbeRen.Models
{
    /// <summary>
    /// Se agrega una variable de tipo PAGES, en la cual se agregan las paginas donde se mandara a llamar.
    /// </summary>
    public class MenuOptionsModel
    {
        /// <summary>
        /// Defaults to true, so an option shows unless something sets it to false.
        /// </summary>
        public bool Visible { get; set; } = true;
        public string Description { get; set; }
        public string ShortDescription { get; set; }
        public ImageSource Image { get; set; }
        /// <summary>
        /// Nullable, so an option may carry no target page.
        /// </summary>
        public PAGES? Pagina { get; set; }
    }
}
