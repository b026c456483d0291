/*
 * Questionnaire page code-behind that shows an iOS navigation bar without a back button and binds
 * its XAML to a view model given this page's Navigation. On Android it passes Navigation to
 * GarbagePageCollector.RemoveAllPages on each appearance.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class CuestionarioAlcoholismoPage : ContentPage
    {
        public CuestionarioAlcoholismoPage()
        {
            // Builds the XAML view first; the bindings it declares pick up the view model once
            // BindingContext is assigned below.
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new CuestionarioAlcoholismoViewModel(Navigation);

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
