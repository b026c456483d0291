/*
 * Backs the RPCI report menu. It logs the screen, can show a welcome message, and loads the
 * session from local storage once. It then wires three commands over that session. The consult
 * command asks the service for the worker's report by the session NSS. When the reply carries no
 * message, it stores the report in the app model, saves it locally and opens the report page;
 * otherwise it shows the message. The cancel command asks the user to confirm, then asks the
 * service to delete the registration. It treats a reply that is no longer subscribed as success.
 * Every branch of these two commands sets the page back to waiting.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.RPCI;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.RPCI
{
    public class ReporteRPCIViewModel : ObservableObject
    {
        private INavigation _navigation = null;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }
        public ICommand ConsultaPageCommand { get; set; }
        public ICommand CancelarCommand { get; set; }
        public ReporteRPCIViewModel(INavigation navigation, bool mensaje)
        {
            // Obtengo la instancia del servicio de análisis - Solo en Android, si es iOS se omite
            var analyticsService = DependencyService.Get<IAnalyticsService>();

            // Registro el evento de Analytics
            analyticsService?.LogEvent("Reporte_RPCI");

            // Registro en Firebase
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Reporte_RPCI", "Page");
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, new Dictionary<string, object>
            {
                // Coloco un número ficticio solo para probar el servicio
                { ParameterName.ItemId, 89 },
                { ParameterName.ItemName, "Reporte_RPCI" }
            });

            // The caller passes true when the welcome text should be shown as this page opens; it
            // is shown before the commands are set up.
            if (mensaje)
            {
                Utils.ShowMessage("¡Bienvenido! Ahora puedes Consultar tu Reporte Personalizado de Cotización en el DRARONO en el Apartado \"Consultar Reporte RPCI\"");
            }

            // Start setting stuff up
            Setup(navigation);
        }

        void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            // The session NSS read here is used by both the consult and the cancel calls.
            _appModel = _localStorage.ReadLocalData();
            // Initialize commands
            
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            
            // The page is marked as processing before the report request so the user sees it is
            // busy.
            ConsultaPageCommand = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                var response = await ServiceClient.InfoTrabajador(_appModel.InfoSesion.NSS);
                // A null or empty message means success; any text in it is treated as an error and
                // shown to the user unchanged.
                if(string.IsNullOrEmpty(response.message))
                {
                    // The empty report is replaced at once by the response, so what gets stored is
                    // the service reply itself.
                    _appModel.RECIreporte = new RECIReporte();
                    _appModel.RECIreporte = response;
                    // The report is saved to local storage before the report page is pushed.
                    _localStorage.SaveLocalData(_appModel);
                    await _navigation.PushAsync(new ConsultaReporteRPCIPage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                else
                {
                    // The message task is not awaited, so Waiting is set right away while the
                    // message may still be on screen.
                    var aux = Utils.ShowMessageAsync(response.message).ConfigureAwait(false);
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });

            CancelarCommand = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // The page is already in the processing state while this question is open; tapping
                // Si returns true and No returns false.
                bool opcion = await Application.Current.MainPage.DisplayAlert("DRARONO DIgital", "¿Estás seguro que deseas cancelar tu inscripción al reporte RPCI?", "Si", "No");
                if (opcion == true)
                {
                    // The delete request is sent only after the user confirms.
                    var respuesta = await ServiceClient.BorrarRegistro(_appModel.InfoSesion.NSS);
                    // Here success means the reply no longer says subscribed; the string passed in
                    // puts the confirmation page in its cancellation mode.
                    if (!respuesta.suscrito)
                    {
                        await _navigation.PushAsync(new ConfirmacionRPCIPage("Cancelacion"));
                        GarbagePageCollector.RemoveAllPages(navigation);
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    else
                    {
                        // If the reply still says subscribed, nothing is navigated and the user is
                        // asked to try again later.
                        Utils.ShowMessageAsync("Por el momento no se pudo completar la cancelación, intetalo mas tarde.").ConfigureAwait(false);
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                }
                else
                {
                    // Answering No makes no service call and only reminds the user that cancelling
                    // stays possible.
                    Utils.ShowMessageAsync("Te recordamos que puedes realizar tu cancelación a la inscripción de tu reporte en cualquier momento.").ConfigureAwait(false);
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
        }

    }
}
