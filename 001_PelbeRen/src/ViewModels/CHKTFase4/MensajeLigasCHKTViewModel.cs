/*
 * Shows a titled message whose HTML body is stored base64-encoded in the patient record, picking
 * one of two messages by whether the patient has an NSS number. Setup loads AppModel, sets
 * txtTitulo, decodes the chosen text and wraps it in a minimal Spanish-language HTML document in
 * txtMensaje. ContinuarCommand sends the patient to ChktNavegacion and opens the next page when
 * the reply carries a patient. The page stays in Processing until that finishes.
 */
using PelbeRen.Classes;
using PelbeRen.Classes.CHKTFase4;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKTFase4
{
    public class MensajeLigasCHKTViewModel : ObservableObject
    {
        INavigation inavigation;



        private ILocalStorage _localStorage;
        private AppModel _appModel;
        public ICommand HomePageCommand { get; set; }

        public ICommand ContinuarCommand { get; set; }

        public interface IBaseUrl { string Get(); }

        private string _txtMensaje = "";
        public string txtMensaje
        {
            get { return _txtMensaje; }
            set
            {
                _txtMensaje = value;
                OnPropertyChanged("txtMensaje");
            }
        }


        private HtmlWebViewSource _htmsource = new HtmlWebViewSource();
        public HtmlWebViewSource htmsource
        {
            get { return _htmsource; }
            set { _htmsource = value; OnPropertyChanged("htmsource"); }
        }

        public WebNavigatingEventArgs mynav { get; set; }


        private string _txtTitulo = "";
        public string txtTitulo
        {
            get { return _txtTitulo; }
            set
            {
                _txtTitulo = value;
                OnPropertyChanged("txtTitulo");
            }
        }



        public MensajeLigasCHKTViewModel(INavigation navigation)
        {
            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("CHKT_F4_Mensaje_Ligas");
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Mensaje_Ligas", "Page");
            var paramsss = new System.Collections.Generic.Dictionary<string, object>
{
    [Plugin.FirebaseAnalytics.ParameterName.ItemId] = 55,
    [Plugin.FirebaseAnalytics.ParameterName.ItemName] = "CHKT_F4_Mensaje_Ligas"
};
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsss);
            Setup(navigation);
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // The reply is saved only when it carries the patient, before the next page is built.
            ContinuarCommand = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // The finally block returns the page to Waiting whether the call succeeds, returns
                // no patient or throws. Exceptions are swallowed without any message to the user.
                try
                {
                    var response = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);

                    if (response?.paciente != null)
                    {
                        _appModel.pacienteCHKT = response;
                        _localStorage.SaveLocalData(_appModel);
                        var page = NavegacionCHKT.Navegacion();

                        await inavigation.PushAsync(page);
                    }
                }
                catch (Exception exp)
                {
                    var messageEx = exp.Message;
                }
                finally
                {
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });



        }


        private void Setup(INavigation navigation)
        {
            try
            {
                _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);

                _appModel = _localStorage.ReadLocalData();
                inavigation = navigation;

                txtTitulo = _appModel.pacienteCHKT.pantalla.message.nomTitulo;

                // An NSS that is null or empty selects desMensajeNoDerechohabiente; any other
                // value selects desMensajeDerechohabiente.
                if (!String.IsNullOrEmpty(_appModel.pacienteCHKT.paciente.numNss))
                {
                    // The decoded text is placed inside the body as it is, so any markup it
                    // contains is rendered by the view.
                    txtMensaje = "<!DOCTYPE html> <html lang='es'> <body>" + DecodeBase64ToString(_appModel.pacienteCHKT.pantalla.message.desMensajeDerechohabiente) + "</body> </html>";
                }
                else
                {
                    txtMensaje = "<!DOCTYPE html> <html lang='es'> <body>" + DecodeBase64ToString(_appModel.pacienteCHKT.pantalla.message.desMensajeNoDerechohabiente) + "</body> </html>";
                }



            }
            catch (Exception exp)
            {
                // Invalid base64 or a missing part of the record ends up here. Any property not
                // yet set keeps its empty-string start value; for example, the title may be set
                // while txtMensaje stays empty.
                var messageEx = exp.Message;
            }
        }

        /// <summary>
        /// Converts base64 text to bytes and reads them as UTF-8; for example, "SGk=" yields "Hi".
        /// Convert.FromBase64String throws on null or malformed input, and that exception reaches
        /// the caller.
        /// </summary>
        public static string DecodeBase64ToString(string valor)
        {
            byte[] data = Convert.FromBase64String(valor);
            return System.Text.Encoding.UTF8.GetString(data);
        }

    }
}
