/*
 * Builds the installations filter screen, binds it to a view model that is given this page's
 * Navigation, and on Android cleans up the navigation stack whenever the page is shown.
 */
using PelbeRen.ViewModels.InstalacionesDRARONO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using PelbeRen.Classes;

namespace PelbeRen.Pages.InstalacionesDRARONO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstalacionesFilterPage : ContentPage
    {
        public InstalacionesFilterPage()
        {
            InitializeComponent();
            
            BindingContext = new InstalacionesFilterPageViewModel(Navigation);
            // On iOS the navigation bar stays visible but its back button is hidden, so the bar
            // offers no way back from here.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
            Appearing += delegate
            {
            };

        }


        /// <summary>
        /// This runs on every appearance, not only the first, so the Android cleanup repeats each
        /// time the user returns to this page.
        /// </summary>
        protected override void OnAppearing()
        {
           
            if (Device.RuntimePlatform == "Android")
            {
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
