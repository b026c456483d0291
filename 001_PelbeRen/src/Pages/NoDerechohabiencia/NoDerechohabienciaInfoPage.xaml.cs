/*
 * Page that binds a view model built on its own navigation, on iOS shows the navigation bar
 * without a back button, and on Android, each time it appears, removes a stack entry when the
 * second page is the CURP lookup page.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.NoDerechohabiencia;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.NoDerechohabiencia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoDerechohabienciaInfoPage : ContentPage
    {
	    public NoDerechohabienciaInfoPage()
        {
            InitializeComponent();
            BindingContext = new NoDerechohabienciaInfoViewModel(Navigation);

            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // Hiding the back button keeps users from returning to the previous page.
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                // The match is on the type name of the second stack entry, whose text contains the
                // page name.
                if (Device.OS == TargetPlatform.Android
                        && Navigation.NavigationStack.Count > 0
                        && Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                {
                    GarbagePageCollector.RemoveCurrentPage(Navigation, 1);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the stack check or removal is discarded, so the page still
                // appears.
                _ = ex.Message;
            }
        }
    }
}
