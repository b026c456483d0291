/*
 * Questionnaire page code-behind that gives its view model both this page's Navigation and the
 * shared Acr.UserDialogs instance. It shows an iOS bar without a back button and, on Android,
 * calls GarbagePageCollector.RemoveAllPages on each appearance.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;
using Acr.UserDialogs;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class CuestionarioRegistroPage : ContentPage
    {
        public CuestionarioRegistroPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Keeps the bar visible on iOS while the next line removes its back button.
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new CuestionarioRegistroViewModel(Navigation, UserDialogs.Instance);

            Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Android only; runs every time the page appears.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
