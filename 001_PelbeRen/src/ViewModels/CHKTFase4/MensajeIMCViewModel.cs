/*
 * Shows a classification and a kg/m² value taken from the patient's answered questionnaires, and
 * lets the user move on in the CHKT flow. Setup loads AppModel from local storage and fills
 * txtClasificacion and txtValor. ContinuarCommand sends the patient to ChktNavegacion and opens
 * the next page only when the reply carries a patient.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using static PelbeRen.Entities.PacienteChkt;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Classes.CHKTFase4;
using System.Linq;

namespace PelbeRen.ViewModels.CHKTFase4
{
    public class MensajeIMCViewModel : ObservableObject
    {
        INavigation inavigation;


        private ILocalStorage _localStorage;
        private AppModel _appModel;
        public ICommand HomePageCommand { get; set; }

        public ICommand ContinuarCommand { get; set; }

        private string _txtValor = "";
        public string txtValor { get { return _txtValor; } set { _txtValor = value; OnPropertyChanged("txtValor"); } }

        private string _txtClasificacion = "";
        public string txtClasificacion { get { return _txtClasificacion; } set { _txtClasificacion = value; OnPropertyChanged("txtClasificacion"); } }


        public MensajeIMCViewModel(INavigation navigation)
        {
            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("CHKT_F4_Mensaje_IMC");
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Mensaje_IMC", "Page");
            var paramsss = new System.Collections.Generic.Dictionary<string, object>
{
    [Plugin.FirebaseAnalytics.ParameterName.ItemId] = 54,
    [Plugin.FirebaseAnalytics.ParameterName.ItemName] = "CHKT_F4_Mensaje_IMC"
};
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsss);
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // This command never calls SetPageState, so the page shows no Processing state during
            // the service call.
            ContinuarCommand = new Command(async () =>
            {

                // When the call brings no reply, the stored pacienteCHKT is kept and the
                // page stays where it is.
                var response = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);
                if (response?.paciente == null)
                    return;



                // The reply replaces the in-memory patient and is saved before
                // NavegacionCHKT.Navegacion builds the next page.
                _appModel.pacienteCHKT = response;
                _localStorage.SaveLocalData(_appModel);
                var page = NavegacionCHKT.Navegacion();

                await inavigation.PushAsync(page);

            });



        }


        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);

            _appModel = _localStorage.ReadLocalData();
            inavigation = navigation;



            // Every questionnaire named exactly "Cuestionario IMC" overwrites both texts, so the
            // last match wins; with no match, both stay empty strings. For example, a
            // refCalculoDeRiesgoNumerico of 24.5 gives "Valor IMC: 24.5 kg/m²".
            foreach (cuestionarioContestados item in _appModel.pacienteCHKT.paciente.sdCuestionario.Where(x => x.nomCuestionario == "Cuestionario IMC"))
            {
                txtClasificacion = "Clasificación: " + item.refCalculoDeRiesgo;
                txtValor = "Valor IMC: " + item.refCalculoDeRiesgoNumerico + " kg/m²";

            }

        }

    }
}
