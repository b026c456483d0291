using Xamarin.Forms;

namespace PelbeRen.Pages.Salud
{
    /// <summary>
    /// Handle the code behind the Salud Page.
    /// </summary>
    public partial class SaludPage : CarouselPage
    {
        /// <summary>
        /// Handle the initialization for the widget page and handle the binding context on it.
        /// </summary>
        public SaludPage()
        {
            InitializeComponent();
            // SaludViewModel is built with this page's Navigation, so the carousel can push and
            // pop pages on this page's stack.
            BindingContext = new SaludViewModel(Navigation);
            Appearing += delegate
            {
            };
            InitCarousel();
        }

        /// <summary>
        /// Handle the initialization of the options for the menu.
        /// </summary>
        private void InitCarousel()
        {
        }
    }
}
