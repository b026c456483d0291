/*
 * Code-behind for a questionnaire page that loads its compiled XAML and binds a
 * ChktCuestionarioCancerProstataVM built with this page's Navigation. On iOS it shows a titled
 * navigation bar without a back arrow. On Android it calls GarbagePageCollector.RemoveAllPages
 * each time the page appears.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.CHKTCuestionarios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktCuestionarioCancerProstata : ContentPage
    {
        public ChktCuestionarioCancerProstata()
        {
            InitializeComponent();
            Appearing += (sender, e) =>
            {
            };

            BindingContext = new ChktCuestionarioCancerProstataVM(Navigation);

            // Only iOS changes the bar; other platforms keep the NavigationPage defaults.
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
                // This runs on every appearance, not only the first, so returning to this page
                // repeats the call with the same Navigation.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
