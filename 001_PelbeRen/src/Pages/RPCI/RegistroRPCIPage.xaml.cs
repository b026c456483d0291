/*
 * Hosts the RPCI registration page, bound to a RegistroRPCIViewModel given this page's Navigation;
 * the navigation bar settings apply only on iOS. Each time the page appears on Android, it checks
 * the stack entry at index 1 and, when that is a ConsultaCURPPage, calls
 * GarbagePageCollector.RemoveCurrentPage with index 1.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.RPCI;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.RPCI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistroRPCIPage : ContentPage
    {
        public RegistroRPCIPage()
        {
            InitializeComponent();
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
            BindingContext = new RegistroRPCIViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    // ToString on a page gives its type name here, so the match is by class name.
                    if (Navigation.NavigationStack.Count > 0 && Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                    {
                        GarbagePageCollector.RemoveCurrentPage(Navigation, 1);
                    }
                }
            }
            catch (Exception e)
            {
                // With a single page on the stack, index 1 throws; the exception ends here and the
                // page still appears.
                string error = e.Message;
            }
        }
    }
}
