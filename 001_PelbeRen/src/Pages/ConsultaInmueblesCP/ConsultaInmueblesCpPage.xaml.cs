/*
 * Hosts a property search screen bound to a ConsultarInmueblesCPViewModel.
 */
using FFImageLoading.Svg.Forms;
using PelbeRen.Classes;
using PelbeRen.ViewModels.ConsultaInmueblesCP;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ConsultaInmueblesCP
{
    public partial class ConsultaInmueblesCpPage : ContentPage
    {
        public ConsultaInmueblesCpPage()
        {
            InitializeComponent();
            this.BindingContext = new ConsultarInmueblesCPViewModel(Navigation);
            // Only iOS gets the bar settings here; other platforms keep the NavigationPage
            // defaults.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
            this.Appearing += (sender, e) =>
            {

            };
        }

        protected override void OnAppearing()
        {
            // This runs on every appearance, so on Android GarbagePageCollector.RemoveAllPages is
            // called each time the page is shown again, not just the first time.
            if (Device.RuntimePlatform == "Android")
            {
                GarbagePageCollector.RemoveAllPages(this.Navigation);
            }
        }


    }
}
