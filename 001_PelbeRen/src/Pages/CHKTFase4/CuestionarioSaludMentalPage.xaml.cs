/*
 * Questionnaire page code-behind that binds its XAML to a view model built with this page's
 * Navigation, strips the back button from the iOS bar, and on Android hands Navigation to
 * GarbagePageCollector.RemoveAllPages whenever it appears.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class CuestionarioSaludMentalPage : ContentPage
    {
        public CuestionarioSaludMentalPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new CuestionarioSaludMentalViewModel(Navigation);

            Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Called on each appearance, so it repeats on every return to this page.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }

}
