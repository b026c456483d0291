/*
 * Result messages page code-behind that binds its XAML to a view model given this page's
 * Navigation, removes the back button from the iOS bar, and on Android hands Navigation to
 * GarbagePageCollector.RemoveAllPages every time it appears.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class MensajesResultadoPage : ContentPage
    {
        public MensajesResultadoPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new MensajesResultadoViewModel(Navigation);

            Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Android only, repeated on every appearance.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
