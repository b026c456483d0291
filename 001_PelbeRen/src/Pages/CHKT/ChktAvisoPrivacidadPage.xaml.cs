/*
 * Shows a page bound to a new ChktAvisoPrivacidadViewModel with the navigation bar kept but its
 * back button hidden, leaving the close handler to pop the page.
 */
using PelbeRen.ViewModels.CHKT;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CHKT
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktAvisoPrivacidadPage : ContentPage
    {
        public ChktAvisoPrivacidadPage()
        {
            InitializeComponent();

            BindingContext = new ChktAvisoPrivacidadViewModel();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Expects this page to have been pushed onto a navigation stack, since it returns by
        /// popping it.
        /// </summary>
        private async void OnClickBtnCerrar(object sender, System.EventArgs args)
        {
            await Navigation.PopAsync();
        }
    }
}
