/*
 * Result message page code-behind binding its XAML to a view model built with this page's
 * Navigation. It shows an iOS bar without a back button, and on Android calls
 * GarbagePageCollector.RemoveAllPages whenever the page appears.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class MensajeResultadoPage : ContentPage
    {
        public MensajeResultadoPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // Constructor del ViewModel
            BindingContext = new MensajeResultadoViewModel(Navigation);

            Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Runs on each appearance, Android only.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
