/*
 * Questionnaire page code-behind that binds its XAML to a view model holding this page's
 * Navigation and sets navigation chrome per platform.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTCuestionarios;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    public partial class ChktCuestionarioAntecedentes : ContentPage
    {
        public ChktCuestionarioAntecedentes()
        {
            InitializeComponent();

            Appearing += (sender, e) =>
            {
            };
            BindingContext = new ChktCuestionarioAntecedentesVM(Navigation);

            //iOS NavigationBar

            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // Keeps the iOS bar visible but without its back button, so that bar offers no way
                // back from this page.
                NavigationPage.SetHasBackButton(this, false);
            }

        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Hands this page's Navigation to GarbagePageCollector.RemoveAllPages each time
                // the page appears, on Android only.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
