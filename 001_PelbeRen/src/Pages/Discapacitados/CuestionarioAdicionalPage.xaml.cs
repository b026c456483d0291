/*
 * Sends the completed disability survey held in the shared app view model and tells the user the
 * result. The constructor logs the screen to analytics and Firebase, then binds the page to the
 * shared view model. On the button press, it clears the pending flag and raises two selection
 * indices by one just for the submit call, then lowers them again. After that it either thanks the
 * user and opens the home page or shows the service's error message.
 */
using System;
using System.Collections.Generic;
using PelbeRen.Interfaces;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Permissions.Abstractions;
using Plugin.Geolocator;
using PelbeRen.DataServices;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Acr.UserDialogs;
using PelbeRen.Model;
using PelbeRen.Model.Discapacitados;
using Plugin.Permissions;
using Plugin.FirebaseAnalytics;
using PelbeRen.ViewModels.Discapacitados;
using PelbeRen.ViewModels;

namespace PelbeRen.Pages.Discapacitados
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CuestionarioAdicionalPage : ContentPage
    {
        public CuestionarioAdicionalPage()
        {
            InitializeComponent();
            // The analytics service comes from DependencyService and may be missing, so the
            // null-conditional call simply skips logging then.
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("Discapacidad_Cuestionrio_Adicional");

            // The same screen is also logged to Firebase as a select-content event with a fixed
            // item id and name.
            Dictionary<string, object> eventParametros = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 98 },
                { ParameterName.ItemName, "Discapacidad_Cuestionrio_Adicional" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, eventParametros);

            // Binding to the app-wide view model means values entered on earlier pages are the
            // ones this page changes and submits.
            BindingContext = App.censoDiscapacidadViewModel;
        }

        /// <summary>
        /// Metodo invocado por el boton (Aceptar) que cierra la encuesta completa y regresa a la pantalla de inicio
        /// </summary>
        private async void FinalizarButton_Clicked(object sender, EventArgs e)
        {
            ItemModeloResponse<CensoDiscapacidadViewModel> response = null;

            using (EncuestasDataService dataService = new EncuestasDataService())
            {
                // The survey is marked as not pending, and both indices are raised by one only for
                // the submit call; for example, an escolaridad of 2 is sent as 3.
                App.censoDiscapacidadViewModel.EsEncuestaPendiente = false;
                App.censoDiscapacidadViewModel.InstitucionSeleccionada = App.censoDiscapacidadViewModel.InstitucionSeleccionada + 1;

                int EscolaridadSeleccionada = App.censoDiscapacidadViewModel.EscolaridadSeleccionada;
                EscolaridadSeleccionada++;

                App.censoDiscapacidadViewModel.EscolaridadSeleccionada = EscolaridadSeleccionada;

                // If the property reads back a value other than the one just assigned, the
                // difference is added so it is set again toward the raised value.
                if (App.censoDiscapacidadViewModel.EscolaridadSeleccionada != EscolaridadSeleccionada)
                {
                    int resta = EscolaridadSeleccionada - App.censoDiscapacidadViewModel.EscolaridadSeleccionada;
                    App.censoDiscapacidadViewModel.EscolaridadSeleccionada = App.censoDiscapacidadViewModel.EscolaridadSeleccionada + resta;
                }

                response = await dataService.CerrarEncuestaCompleta(App.censoDiscapacidadViewModel);

                // Both indices are lowered by one once the call returns, so the shared view model
                // goes back to its earlier values; the pending flag stays false.
                App.censoDiscapacidadViewModel.EscolaridadSeleccionada = App.censoDiscapacidadViewModel.EscolaridadSeleccionada - 1;                
                App.censoDiscapacidadViewModel.InstitucionSeleccionada = App.censoDiscapacidadViewModel.InstitucionSeleccionada - 1;
            }

            // On success the user is thanked and a new HomePage is pushed; otherwise the service's
            // error message is shown and the page stays open.
            if (!response.IsError)
            {
                await DisplayAlert("DRARONO Digital", "Gracias por responder la información complementaria.", "Aceptar");
                await Navigation.PushAsync(new HomePage());
            }
            else
            {
                await DisplayAlert("DRARONO Digital", response.MensajeError, "Aceptar");
            }
        }
    }
}
