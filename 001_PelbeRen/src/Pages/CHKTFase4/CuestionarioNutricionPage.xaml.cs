/*
 * Questionnaire page code-behind that binds its XAML to a view model receiving this page's
 * Navigation, keeps the iOS bar without a back button, and on Android passes Navigation to
 * GarbagePageCollector.RemoveAllPages each time it appears.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class CuestionarioNutricionPage : ContentPage
    {
        public CuestionarioNutricionPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new CuestionarioNutricionViewModel(Navigation);

            Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Runs on every appearance, not just the first, and only on Android.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
