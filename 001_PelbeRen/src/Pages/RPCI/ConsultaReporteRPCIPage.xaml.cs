/*
 * Sets up the RPCI report query page: it loads the XAML, shows the navigation bar with no back
 * button, and binds a new ConsultaReporteRPCIViewModel. OnAppearing is overridden with an empty
 * body.
 */
using PelbeRen.Controls;
using PelbeRen.Interfaces;
using PelbeRen.ViewModels.RPCI;
using PelbeRen.Classes;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.RPCI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaReporteRPCIPage : ContentPage
    {
        public ConsultaReporteRPCIPage()
        {
            InitializeComponent();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, false);
            // The view model gets this page's Navigation, so it works on the same navigation stack
            // as the page.
            BindingContext = new ConsultaReporteRPCIViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
        }
    }
}
