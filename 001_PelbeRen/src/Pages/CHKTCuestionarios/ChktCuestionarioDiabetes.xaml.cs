/*
 * Code-behind for the diabetes questionnaire page. It loads the compiled XAML and binds a
 * ChktCuestionarioDiabetesVM that receives this page's Navigation. On iOS the bar stays visible
 * for the title while the back arrow is hidden, and on Android GarbagePageCollector.RemoveAllPages
 * is called whenever the page appears.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.CHKTCuestionarios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktCuestionarioDiabetes : ContentPage
    {
        public ChktCuestionarioDiabetes()
        {
            InitializeComponent();
            Appearing += (sender, e) =>
            {
            };

            BindingContext = new ChktCuestionarioDiabetesVM(Navigation);

            // The bar settings are applied once, in the constructor, and only on iOS.
            if (Device.OS == TargetPlatform.iOS)
            {
                // Habilitar la barra de navegación para mostrar el título
                NavigationPage.SetHasNavigationBar(this, true);

                // Desactivar la flecha de regreso
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Because this is in OnAppearing, the call repeats each time the page comes back
                // into view on Android.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
