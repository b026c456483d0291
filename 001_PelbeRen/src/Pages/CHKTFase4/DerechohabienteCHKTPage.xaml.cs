using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTFase4;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTFase4
{
    public partial class DerechohabienteCHKTPage : ContentPage
    {
        public DerechohabienteCHKTPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                // On iOS the bar stays but its back button is hidden, so the flow only moves
                // forward.
                NavigationPage.SetHasBackButton(this, false);
            }

            BindingContext = new DerechohabienteCHKTViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // On Android the earlier pages are dropped, so hardware back cannot return into
                // the flow.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
