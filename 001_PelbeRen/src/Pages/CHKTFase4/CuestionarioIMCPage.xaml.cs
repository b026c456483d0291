/*
 * Questionnaire page code-behind that binds its XAML to a view model constructed with this page's
 * Navigation. It hides the iOS back button, and on Android it calls
 * GarbagePageCollector.RemoveAllPages whenever the page appears.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class CuestionarioIMCPage : ContentPage
    {
        public CuestionarioIMCPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // The bar stays but without its back button, so the bar gives no way back from
                // this page.
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new CuestionarioIMCViewModel(Navigation);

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
