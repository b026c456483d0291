/*
 * Hosts the appointment-scheduling screen, handing an AgendarCitaViewModel this page's Navigation,
 * the login mode, the access value, the shared UserDialogs instance and, in the first constructor,
 * a list of person strings. Each appearance logs a screen name to Firebase Analytics and reloads
 * the AppModel from local storage; each disappearance runs the view model's CerrarCommand.
 */
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.ViewModels.CitaMedica;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using Acr.UserDialogs;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.Pages.CitaMedica
{
    public partial class AgendarCitaPage : ContentPage
    {
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        /// <summary>
        /// Shows the navigation bar without a back button on every platform, unlike the constructor
        /// below.
        /// </summary>
        public AgendarCitaPage(AppEnumerators.ModoLogin modo, List<string> DatosPersonaNSS, AppEnumerators.Acceso acceso)
        {
            InitializeComponent();
            BindingContext = new AgendarCitaViewModel(Navigation, DatosPersonaNSS, modo, Acr.UserDialogs.UserDialogs.Instance,acceso);
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
        }

        public AgendarCitaPage(AppEnumerators.ModoLogin modo, AppEnumerators.Acceso acceso)
        {
            InitializeComponent();
            BindingContext = new AgendarCitaViewModel(Navigation, modo, Acr.UserDialogs.UserDialogs.Instance,acceso);
            // Only iOS gets the bar settings here; other platforms keep the NavigationPage
            // defaults.
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        protected override void OnAppearing()
        {
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Seleccion Titular Beneficiario", "Page");
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // The Count > 1 test keeps the index 1 lookup in range; on Android, when that entry's
            // text contains ConsultaCURPPage, index 1 goes to
            // GarbagePageCollector.RemoveCurrentPage.
            if (Device.RuntimePlatform == "Android" && this.Navigation.NavigationStack.Count > 1 && this.Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
            {
                GarbagePageCollector.RemoveCurrentPage(this.Navigation, 1);
            }

        }

        /// <summary>
        /// OnDisappearing also fires when another page is pushed over this one, so CerrarCommand
        /// runs then too.
        /// </summary>
        protected override void OnDisappearing()
        {
            var vm = BindingContext as AgendarCitaViewModel;
            vm.CerrarCommand.Execute(null);
        }
    }
}
