/*
 * Reads the stored app model, shows the name of the user's current family medical unit, and asks
 * the server whether the stored social security number still has rights to service. The
 * constructor logs analytics, starts Setup without awaiting it, and then assigns NextPageCommand.
 * The server's answer therefore arrives after construction and is reported either through Result
 * or through a message. Nombre, CURP and Result raise property changes so that bindings follow the
 * late update.
 */
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;
using System.Collections.Generic;

namespace PelbeRen.ViewModels.ConsultaVigencia
{
    public class ConsultaVigenciaViewModel : ObservableObject
    {
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand NextPageCommand { get; set; }

        private string m_Nombre = string.Empty;
        private string m_CURP = string.Empty;
        private string m_Result = string.Empty;

        public ConsultaVigenciaViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Consulta_Vigencia");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Consulta_Vigencia", "Page");
            var parameters = new Dictionary<string, object> {
                { ParameterName.ItemId, 69 },
                { ParameterName.ItemName, "Consulta_Vigencia" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            // Setup is async void. Everything up to its first await, such as reading storage and
            // setting Nombre, runs before this constructor continues. The rest runs when the
            // server replies.
            Setup(navigation);

            NextPageCommand = new Command(() =>
            {

            });
        }

        private async void Setup(INavigation navigation)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            Nombre = _appModel.InfoAltaCambioUMF.UMFActualNombre;

            // An empty NSS skips the server call entirely, so Result stays empty and no message is
            // shown.
            if (_appModel.InfoAltaCambioUMF.NSS != string.Empty)
            {
                // The NSS comes from the family-unit info and the CURP from the session info, so
                // both parts of the stored model are used for one request.
                RespuestaVigencia vigencia = await ServiceClient.GetVigenciaAsync(_appModel.InfoAltaCambioUMF.NSS, _appModel.InfoSesion.CURP);

                // The match is exact and case-sensitive. "SI" sets Result and "NO" shows the
                // no-rights message. Any other value, such as "si" or null, falls through to the
                // generic error.
                if (vigencia.conDerechoSm == "SI")
                {
                    Result = "Finalizado con éxito";
                }
                else if (vigencia.conDerechoSm == "NO")
                {
                    Utils.ShowMessageAsync("Sin vigencia de derechos. Revisa tu situación.");
                }
                else
                {
                    Utils.ShowMessageAsync("Ocurrió un error inesperado. Intenta más tarde.");
                }
            }
        }

        public string Nombre
        {
            get { return m_Nombre; }
            set { m_Nombre = value; OnPropertyChanged("Nombre"); }
        }

        public string CURP
        {
            get { return m_CURP; }
            set { m_CURP = value; OnPropertyChanged("CURP"); }
        }

        public string Result
        {
            get { return m_Result; }
            set { m_Result = value; OnPropertyChanged("Result"); }
        }
    }
}
