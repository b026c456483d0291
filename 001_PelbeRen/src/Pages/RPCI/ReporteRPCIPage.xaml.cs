/*
 * Builds a page with the navigation bar shown and no back button, bound to a view model made from
 * its navigation and a flag; on Android, each time it appears, it removes the stack entry at index
 * 1 when that page's text contains ConsultaCURPPage.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.RPCI;
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.RPCI
{
    /// <summary>
    /// Handle the code behind the Reporte de Mensaje RPCI Page.
    /// </summary>
    public partial class ReporteRPCIPage : ContentPage
    {
        /// <summary>
        /// Handle the initalization of the components en the page.
        /// </summary>
        public ReporteRPCIPage(bool mensaje)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            BindingContext = new ReporteRPCIViewModel(Navigation, mensaje);
        }

        protected override void OnAppearing()
        {
            // Any exception thrown while checking or trimming the stack is caught here.
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    // The count check keeps index 1 in range, so a stack holding only one page is
                    // left unchanged.
                    if (Navigation.NavigationStack.Count > 1 &&
                        Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                        GarbagePageCollector.RemoveCurrentPage(Navigation, 1);
                }
            }
            catch (Exception exception)
            {
                string message = exception.Message;
            }
        }
    }
}
