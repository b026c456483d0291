using PelbeRen.Classes;
using PelbeRen.ViewModels.RPCI;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.RPCI
{
    /// <summary>
    /// Handle the code behind the Confirmacion de Envio de la documentacion a RPCI.
    /// </summary>
    public partial class ConfirmacionRPCIPage : ContentPage
    {
        /// <summary>
        /// Handle the Initalization of the components on the Page.
        /// </summary>
        /// <param name="acceso">Respuesta del web services en caso de existir algun error.</param>
        public ConfirmacionRPCIPage(string acceso)
        {
            InitializeComponent();

            // On iOS the navigation bar stays visible but the back button is hidden, so the user
            // cannot step back to the sending screens.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            // acceso carries the web service's error response, if there was one.
            BindingContext = new ConfirmacionRPCIViewModel(Navigation, acceso);
        }

        protected override void OnAppearing()
        {
            // On Android, earlier pages are cleared from the stack each time this page appears.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
