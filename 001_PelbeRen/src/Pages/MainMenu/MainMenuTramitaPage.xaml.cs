/*
 * Shows the procedures menu and passes each tap to a command on the MainMenuTramitaViewModel in
 * BindingContext. When the page appears on Android, it prunes the stack. A CURP lookup page at
 * index 1 is removed and the method stops there. If there is none, a HomePage at the root is
 * removed.
 */
using PelbeRen.ViewModels.MainMenu;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using PelbeRen.Entities;
using Newtonsoft.Json;
using System.Net.Http;
using PelbeRen.Interfaces;
using System.Net.Http.Headers;

namespace PelbeRen.Pages.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuTramitaPage : ContentPage
    {
        ILocalStorage _localStorage;
        AppModel _appModel;

        public MainMenuTramitaPage()
        {
            InitializeComponent();
            Appearing += delegate
            {
            };
            BindingContext = new MainMenuTramitaViewModel(Navigation);
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        //Aqui se elimina la pagina de ConsultaCURPPage, una vez que ya paso por ahi y toco algun boton de el menu.

        protected override void OnAppearing()
        {
           
            if (Device.OS == TargetPlatform.Android)
            {
                // With only one page on the stack this block is skipped, so a HomePage that is
                // alone at index 0 is never removed.
                if (Navigation.NavigationStack.Count > 1)
                {
                    if (Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                    {
                        GarbagePageCollector.RemovePage(Navigation, 1);
                        // Returning here means one appearance removes at most one page. For
                        // example, a stack of HomePage, ConsultaCURPPage and this page loses only
                        // ConsultaCURPPage now. HomePage is removed on a later appearance, once
                        // this page is at index 1.
                        return;
                    }

                    if (Navigation.NavigationStack[0].ToString().Contains("HomePage"))
                    {
                        GarbagePageCollector.RemovePage(Navigation, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Each handler passes the tap's EventArgs as the command parameter and ignores the sender.
        /// </summary>
        public void OnTapGestureRecognizerTappedNSS(Object obj, EventArgs args)
        {
           (BindingContext as MainMenuTramitaViewModel).ConsultaNSSPageCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedVigencia(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuTramitaViewModel).VigenciaPageCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedAlta(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuTramitaViewModel).AltaClinicaPageCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedRPCI(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuTramitaViewModel).RPCIPageCommand.Execute(args);
        }

    }
}
