/*
 * Message page code-behind that binds its XAML to a view model holding this page's Navigation. It
 * keeps the iOS bar but hides its back button, and on Android passes Navigation to
 * GarbagePageCollector.RemoveAllPages on each appearance.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class MensajeLigasCHKTPage : ContentPage
    {
        public MensajeLigasCHKTPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new MensajeLigasCHKTViewModel(Navigation);

            Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Only on Android; runs on every appearance.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }

}
