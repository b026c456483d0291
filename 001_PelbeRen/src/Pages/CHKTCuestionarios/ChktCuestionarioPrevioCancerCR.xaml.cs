/*
 * Code-behind for a questionnaire page that loads its compiled XAML and binds a
 * ChktCuestionarioPrevioCancerCRVM built with this page's Navigation. On iOS it shows a titled bar
 * with no back arrow. On Android it calls GarbagePageCollector.RemoveAllPages each time the page
 * appears.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.CHKTCuestionarios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktCuestionarioPrevioCancerCR : ContentPage
    {
        public ChktCuestionarioPrevioCancerCR()
        {
            InitializeComponent();
            Appearing += (sender, e) =>
            {
            };

            BindingContext = new ChktCuestionarioPrevioCancerCRVM(Navigation);

            // Only iOS gets these bar settings, applied once in the constructor.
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
                // Runs again on each appearance, so coming back to this page on Android repeats
                // the call.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
