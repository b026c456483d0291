/*
 * Shows a titled result message stored base64-encoded in the patient record, choosing between two
 * texts by whether the patient has an NSS number, and advances the CHKT flow on continue. Setup
 * loads AppModel, then sets txtTitulo and sets txtMensaje to the decoded text as is, with no HTML
 * wrapper. ContinuarCommand calls ChktNavegacion and pushes the next page only when the reply
 * carries a patient.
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

namespace PelbeRen.ViewModels.CHKTFase4
{
    public class MensajeResultadoViewModel : ObservableObject
    {
        INavigation inavigation;


        private ILocalStorage _localStorage;
        private AppModel _appModel;
        public ICommand HomePageCommand { get; set; }

        public ICommand ContinuarCommand { get; set; }


        private string _txtMensaje = "";
        public string txtMensaje { get { return _txtMensaje; } set { _txtMensaje = value; OnPropertyChanged("txtMensaje"); } }

        private string _txtTitulo = "";
        public string txtTitulo { get { return _txtTitulo; } set { _txtTitulo = value; OnPropertyChanged("txtTitulo"); } }


        public MensajeResultadoViewModel(INavigation navigation)
        {
            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("CHKT_F4_Mensaje_Resultado");
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Mensaje_Resultado", "Page");
            var paramsss = new System.Collections.Generic.Dictionary<string, object>
{
    [Plugin.FirebaseAnalytics.ParameterName.ItemId] = 56,
    [Plugin.FirebaseAnalytics.ParameterName.ItemName] = "CHKT_F4_Mensaje_Resultado"
};
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsss);
            // Setup catches nothing, so a failed read or an invalid base64 message makes this
            // constructor throw before either command is created.
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            ContinuarCommand = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                var response = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);
                // A reply without a patient resets the state to Waiting and leaves both the stored
                // record and the current page unchanged.
                if (response?.paciente == null)
                {
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    return;
                }
                // The reply is saved before NavegacionCHKT.Navegacion is called, and Waiting is
                // restored only after the push completes.
                _appModel.pacienteCHKT = response;
                _localStorage.SaveLocalData(_appModel);
                var page = NavegacionCHKT.Navegacion();

                await inavigation.PushAsync(page);
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });



        }


        private void Setup(INavigation navigation)
        {

            _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);

            _appModel = _localStorage.ReadLocalData();
            inavigation = navigation;

            txtTitulo = _appModel.pacienteCHKT.pantalla.message.nomTitulo;

            // An NSS that is null or empty selects desMensajeNoDerechohabiente; any other value
            // selects desMensajeDerechohabiente.
            if (!String.IsNullOrEmpty(_appModel.pacienteCHKT.paciente.numNss))
            {
                txtMensaje = DecodeBase64ToString(_appModel.pacienteCHKT.pantalla.message.desMensajeDerechohabiente);
            }
            else
            {
                txtMensaje = DecodeBase64ToString(_appModel.pacienteCHKT.pantalla.message.desMensajeNoDerechohabiente);
            }





        }

        /// <summary>
        /// Converts base64 text to bytes and reads them as UTF-8. Convert.FromBase64String throws
        /// on null or malformed input, and that exception passes up through Setup.
        /// </summary>
        public static string DecodeBase64ToString(string valor)
        {
            byte[] data = Convert.FromBase64String(valor);
            return System.Text.Encoding.UTF8.GetString(data);
        }


    }
}
