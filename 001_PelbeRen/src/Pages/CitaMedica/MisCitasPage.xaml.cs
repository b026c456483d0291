/*
 * Shows the user's appointment list through a MisCitasViewModel built with this page's Navigation,
 * a titular flag, an actualizar flag, a login mode and, in the second constructor, an email.
 * Tapping a row forwards the selected item to the view model's CitasPageCommand; leaving the page
 * runs CerrarCommand and clears the list selection.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FFImageLoading.Svg.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.ViewModels;
using PelbeRen.ViewModels.CitaMedica;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CitaMedica
{
    public partial class MisCitasPage : ContentPage
    {
        public MenuPage menuPage;

        private Interfaces.ILocalStorage _localStorage;
        private Entities.AppModel _appModel;
        /// <summary>
        /// This form fixes the mode to MisCitas, titular to true and actualizar to false, and
        /// passes no email.
        /// </summary>
        public MisCitasPage()
        {
            AppEnumerators.ModoLogin pantalla = AppEnumerators.ModoLogin.MisCitas;
            bool titular = true;
            bool actualizar = false;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            this.BindingContext = new MisCitasViewModel(Navigation, titular, actualizar, pantalla);
            this.Appearing += (sender, e) =>
            {

            };
        }

        public MisCitasPage(AppEnumerators.ModoLogin modo, bool titular, bool actualizar, string correo)
        {
            InitializeComponent();
            this.BindingContext = new MisCitasViewModel(Navigation, titular, actualizar, correo, modo);
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            this.Appearing += (sender, e) =>
            {

            };
        }

        private void SelectCita(object obj, SelectedItemChangedEventArgs e)
        {
            var vm = BindingContext as MisCitasViewModel;
            // The tapped row's object goes to CitasPageCommand unchanged as its parameter.
            vm.CitasPageCommand.Execute(e.SelectedItem);
        }

        protected override void OnAppearing()
        {
            // On Android, if the root stack entry's text contains ConsultaCURPPage, index 0 goes
            // to GarbagePageCollector.RemoveCurrentPage; the Count > 0 test keeps the lookup in
            // range.
            if (Device.OS == TargetPlatform.Android && this.Navigation.NavigationStack.Count > 0 && this.Navigation.NavigationStack[0].ToString().Contains("ConsultaCURPPage"))
            {
                GarbagePageCollector.RemoveCurrentPage(this.Navigation, 0);
            }
        }

        protected override void OnDisappearing()
        {
            var vm = BindingContext as MisCitasViewModel;
            vm.CerrarCommand.Execute(null);
            // Clearing the selection lets the same row raise a selection change again when the
            // user returns and taps it.
            this.CitasListView.SelectedItem = null;
        }

        private async Task<RespuestaValidity> TimeOutTask()
        {
            RespuestaValidity validity = new RespuestaValidity();
            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
            {
                validity = await Classes.ServiceClient.ValidityAsync(_appModel.InfoSesion.NSS.Substring(0, 10));
            }
            else
            {
                validity = _appModel.EsVigente;
            }
            return validity;
        }
    }
}
