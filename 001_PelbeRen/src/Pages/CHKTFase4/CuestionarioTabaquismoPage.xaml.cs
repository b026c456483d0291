/*
 * Questionnaire page code-behind that binds its XAML to a view model given this page's Navigation.
 * It keeps an iOS bar without a back button, and on Android calls
 * GarbagePageCollector.RemoveAllPages each time the page appears.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class CuestionarioTabaquismoPage : ContentPage
    {
        public CuestionarioTabaquismoPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // With no back button the iOS bar offers no way back from here.
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new CuestionarioTabaquismoViewModel(Navigation);

            Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
