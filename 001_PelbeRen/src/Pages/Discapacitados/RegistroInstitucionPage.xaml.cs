/*
 * Collects an institution choice and a postal code on a page bound to the shared
 * App.censoDiscapacidadViewModel, and logs two analytics events when the page is built. Each time
 * the page appears, GrupoFamiliar is cleared and, if NSS is set, BuscarGrupoFamiliar looks the
 * group up while the inputs are locked. ContinuarButton_Clicked checks the postal code before
 * pushing CuestionarioPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeRen.Classes;
using PelbeRen.DataServices;
using PelbeRen.Model.Discapacitados;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.Discapacitados
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistroInstitucionPage : ContentPage
    {
        /// <summary>
        /// Value written to InstitucionSeleccionada when a family group is found; the not-found
        /// path writes 0 instead.
        /// </summary>
        int Institucion_Default_Drarono = 1;

        public RegistroInstitucionPage()
        {
            InitializeComponent();

            DependencyService.Get<Interfaces.IAnalyticsService>()?.LogEvent("Discapacidad_registro_instituciones");
            var paramsDCPM = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 103 },
                { ParameterName.ItemName, "Discapacidad_Registro_Instituciones" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, paramsDCPM);

            BindingContext = App.censoDiscapacidadViewModel;
        }

        /// <summary>
        /// Async void and not awaited by OnAppearing, so the page is already shown, with the
        /// picker, entry and button disabled until GetGrupoFamiliar returns.
        /// </summary>
        private async void BuscarGrupoFamiliar(string nssEncuestado)
        {
            using (var _servicioNSSDataService = new ServicioNSSDataService())
            {
                waitActivity.IsRunning = true;
                waitActivity.IsVisible = true;
                lblEspera.Text = "Esta consulta puede tardar varios segundos.";
                lblEspera.FontSize = 10;
                lblEspera.TextColor = Color.Gray;
                this.pickerInst.IsEnabled = false;
                this.entryCP.IsEnabled = false;
                this.btnContinuar.IsEnabled = false;
                // Keeps only the first 10 characters, so a 12-character NSS such as 123456789012
                // is sent as 1234567890.
                if (nssEncuestado.Length > 10) nssEncuestado = nssEncuestado.Substring(0, 10);
                var grupoComleto = await _servicioNSSDataService.GetGrupoFamiliar(nssEncuestado);
                if (grupoComleto != null)
                {
                    App.censoDiscapacidadViewModel.InstitucionSeleccionada = Institucion_Default_Drarono;
                    App.censoDiscapacidadViewModel.GrupoFamiliar = grupoComleto;
                    waitActivity.IsRunning = false;
                    waitActivity.IsVisible = false;
                    lblEspera.IsVisible = false;
                    this.pickerInst.IsEnabled = true;
                    this.entryCP.IsEnabled = true;
                    this.btnContinuar.IsEnabled = true;
                }
                else
                {
                    // With no group, the selection is reset to 0 and the controls are re-enabled
                    // just as in the success path.
                    App.censoDiscapacidadViewModel.InstitucionSeleccionada = 0;
                    App.censoDiscapacidadViewModel.GrupoFamiliar = null;
                    waitActivity.IsRunning = false;
                    waitActivity.IsVisible = false;
                    lblEspera.IsVisible = false;
                    this.pickerInst.IsEnabled = true;
                    this.entryCP.IsEnabled = true;
                    this.btnContinuar.IsEnabled = true;
                }
                // Runs after either branch, so the postal code is cleared whenever a lookup
                // finishes.
                App.censoDiscapacidadViewModel.CodigoPostal = string.Empty;
            }

        }

            private async void ContinuarButton_Clicked(object sender, EventArgs e)
        {

            // Rejects blank text, fewer than 5 trimmed characters, any dot, or the exact untrimmed
            // text 00000; for example 1234 and 12.34 both fail.
            if (String.IsNullOrEmpty(this.entryCP.Text?.Trim()) 
                || this.entryCP.Text.Trim().Length<5 
                || this.entryCP.Text.Contains(".") 
                || this.entryCP.Text == "00000")
            {
                    Utils.ShowMessageAsync("Ingresa un código postal válido.");
                    return;
             }

            
            await Navigation.PushAsync(new CuestionarioPage());

        }

        /// <summary>
        /// Runs on every appearance, so GrupoFamiliar is cleared before each lookup rather than
        /// kept from a previous visit.
        /// </summary>
        protected override void OnAppearing()
        {
            App.censoDiscapacidadViewModel.GrupoFamiliar = null;
            if (!String.IsNullOrEmpty(App.censoDiscapacidadViewModel.NSS))
                BuscarGrupoFamiliar(App.censoDiscapacidadViewModel.NSS);
            else
            {
                App.censoDiscapacidadViewModel.InstitucionSeleccionada = 0;
                App.censoDiscapacidadViewModel.CodigoPostal = string.Empty;
            }
            // The name label and its box view are made visible here only when CurpDiscapacitado is
            // non-empty; this method never hides them.
            if (!String.IsNullOrEmpty(App.censoDiscapacidadViewModel.CurpDiscapacitado))
            {
                NombreDiscapacitado.Text = App.censoDiscapacidadViewModel.NombreDiscapacitado;
                NombreDiscapacitado.IsVisible = true;
                boxviewNombre.IsVisible = true;
            }
        }
    }
}
