/*
 * Shows a single image loaded from a fixed remote address, with a ChktImagenPorcionesVM bound to
 * the navigation passed in by the caller.
 */
using System;
using PelbeRen.ViewModels.CHKTCuestionarios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktImagenPorciones : ContentPage
    {
        public ChktImagenPorciones(INavigation navigation)
        {
            InitializeComponent();

            // The image is fetched over the network when the page is built, not taken from the app
            // bundle.
            imgPorciones.Source = ImageSource.FromUri(new Uri("http://portions.example/publico/mensajesv2/Porciones_AMID.png"));
            // Uses the caller's navigation, not this page's own Navigation property.
            BindingContext = new ChktImagenPorcionesVM(navigation);
        }
    }
}
