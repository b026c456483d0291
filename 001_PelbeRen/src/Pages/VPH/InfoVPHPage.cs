/*
 * Sets up a page that shows its navigation bar without a back button and binds it to a view model
 * given this page's navigation.
 */
using PelbeRen.Pages.VPH;
using PelbeRen.ViewModels.VPH;
using Xamarin.Forms;

namespace PelbeRen.Pages.VPH
{
    public partial class InfoVPHPage : ContentPage
    {
        public InfoVPHPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            // The view model gets this page's Navigation object when the page is built.
            BindingContext = new InfoVPHViewModel(Navigation);
        }
    }
}
