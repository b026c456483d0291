/*
 * A view model for the screen that ends the first family-violence questionnaire. Its constructor
 * logs the screen to the analytics services and then calls Setup to build the one continue
 * command. When that command runs, it marks the page as processing, fetches the survey list from
 * the service client and pushes the second questionnaire page with that list. It then sets the
 * page back to waiting. If the fetch or the navigation throws, the exception is caught and only
 * the waiting state is restored, so the user stays on this page and sees no message.
 */
using System;
using System.Collections.Generic;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages.NuevoViolenciaFamiliar;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
using PelbeRen.Pages.ViolenciaFamiliar;

namespace PelbeRen.ViewModels.NuevoViolenciaFamiliar
{
    public class FinalizaCuestionario1ViewModel : ObservableObject
    {
        ILocalStorage _localStorage;
        INavigation _navigation = null;
        private AppModel _appModel;

        public Command ContinuarCommand { get; set; }

        public FinalizaCuestionario1ViewModel(INavigation navigation)
        {
            _navigation = navigation;

            // Obtén la instancia del servicio de análisis - Solo en Android, si es iOS se omite
            var analyticsService = DependencyService.Get<IAnalyticsService>();

            // Registro el evento de Analytics
            analyticsService?.LogEvent("Finaliza_Cuestionario_Violenccia_Familiar");

            // Registro en Firebase
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Finaliza_Cuestionario_Violenccia_Familiar", "Page");
            // The item id sent here is a fixed number, the same on every visit to this screen.
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, new Dictionary<string, object>
            {
                // Coloco un numero ficticio solo para probar el servicio
                { ParameterName.ItemId, 78 },
                { ParameterName.ItemName, "Finaliza_Cuestionario_Violenccia_Familiar" }
            });
            // ContinuarCommand stays null until Setup runs, so it is called at the end of the
            // constructor.
            Setup();
        }

        public async void Setup()
        {
            

            // Each run fetches the survey again, so a retry after a failure sends a new request.
            ContinuarCommand = new Command(async () =>
            {
                try
                {
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    List<Encuesta> listencuesta = await ServiceClient.ObtenerEncuestaViolencia();

                    await _navigation.PushAsync(new ViolenciaCuestionario2Page(listencuesta));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                catch (Exception e)
                {
                    // The message is read into a local and nothing is shown to the user.
                    var error = e.Message;
                    

                    // Restoring Waiting here keeps the page from staying in the processing state
                    // after a failed fetch or push.
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }

            });
        }
    }
}
