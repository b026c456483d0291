/*
 * Page that binds a CambiaClinica1PageViewModel and sets up its navigation bar from the login mode
 * it is given. In ObtenConsultaNSS mode on iOS, the bar is shown without a back button. In any
 * other mode, a back button titled "Atrás" is shown. Whenever the page appears on Android with a
 * root page whose string form contains ConsultaCURPPage, GarbagePageCollector.RemovePage receives
 * the index of the top page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.ViewModels.AltaCambioUMF;
using static System.Net.Mime.MediaTypeNames;
using PelbeRen.Interfaces;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambiaClinica1Page : ContentPage
    {
        AppEnumerators.ModoLogin ModoLogin;

        public CambiaClinica1Page(AppEnumerators.ModoLogin login)
        {
			InitializeComponent ();
            BindingContext = new CambiaClinica1PageViewModel(Navigation);
            if (login == AppEnumerators.ModoLogin.ObtenConsultaNSS)
            {
                if (Device.OS == TargetPlatform.iOS)
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    NavigationPage.SetHasBackButton(this, false);
                }
            }
            else
            {
                NavigationPage.SetHasBackButton(this, true);
                NavigationPage.SetBackButtonTitle(this, "Atrás");
            }
            ModoLogin = login;
            Appearing += (sender, e) =>
            {            
            };
        }

        protected override void OnAppearing()
        {
            // Index 0 is the root page of the stack, and Count - 1 is the top of the stack.
            if (Device.OS == TargetPlatform.Android && Navigation.NavigationStack[0].ToString().Contains("ConsultaCURPPage"))
            {
                GarbagePageCollector.RemovePage
                     (Navigation, Navigation.NavigationStack.Count - 1);
            }
        }
    }
}
