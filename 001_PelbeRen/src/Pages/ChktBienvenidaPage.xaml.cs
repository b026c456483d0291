/*
 * Builds a page that keeps the navigation bar but hides its back button, and binds it to a view
 * model given the page's navigation and the isBienvenida flag. On Android, each time the page
 * appears, its navigation is handed to GarbagePageCollector.RemoveAllPages.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    public partial class ChktBienvenidaPage : ContentPage
    {
        public ChktBienvenidaPage(bool isBienvenida)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            BindingContext = new ChktBienvenidaPageViewModel(Navigation, isBienvenida);

            this.Appearing += (sender, e) =>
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
