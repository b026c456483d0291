using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.RPCI;
using Plugin.FirebaseAnalytics;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.RPCI
{
    /// <summary>
    /// Confirmation screen shared by sign-up, e-mailed report and cancellation; the acceso string
    /// picks the texts and where the next button goes.
    /// </summary>
    public class ConfirmacionRPCIViewModel : ObservableObject
    {
        #region VARIABLES
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;
        public ICommand HomePageCommand { get; set; }
        public ICommand NextPageCommand { get; set; }
        #endregion
        #region Constructor
        public ConfirmacionRPCIViewModel(INavigation navigation, string acceso)
        {
            // acceso is captured by the NextPageCommand closure, so it must be one of "Registro",
            // "Confirmacion" or "Cancelacion"; any other value leaves the messages empty and the
            // next button doing nothing.
            Setup(navigation, acceso);
        }
        void Setup(INavigation navigation, string acceso)
        {
            _navigation = navigation;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Confirmacio_RPCI");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Confirmacion_RPCI", "Page");

            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 85 },
                { ParameterName.ItemName, "Confirmacion_RPCI" }
            };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            _localStorage = DependencyService.Get<ILocalStorage>();
            // The session e-mail shown below is read from this stored model; if no session was
            // saved, the Registro and Confirmacion branches fail on InfoSesion.
            _appModel = _localStorage.ReadLocalData();

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                // The new HomePage is pushed first and the older pages are cleared afterwards, so
                // the stack is never left empty while navigating.
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NextPageCommand = new Command(async () =>
            {
                switch (acceso)
                {
                    case "Registro":
                        // After sign-up the report page is opened with true; after an e-mailed
                        // report it is opened with false.
                        await _navigation.PushAsync(new ReporteRPCIPage(true));
                        break;
                    case "Confirmacion":
                        await _navigation.PushAsync(new ReporteRPCIPage(false));
                        break;
                    case "Cancelacion":
                        await _navigation.PushAsync(new HomePage());
                        // Cancellation goes back to the home page and drops the whole RPCI flow
                        // from the stack.
                        GarbagePageCollector.RemoveAllPages(navigation);
                        break;
                    default:
                        break;
                }
            });

            // Which texts and lines are shown depends on the same acceso value as the navigation
            // above.
            switch (acceso)
            {
                case "Registro":
                    Titulo = "Registro a servicio de Reporte Personalizado de Cotización en el DRARONO";
                    Mensaje1 = "¡El registro de inscripción ha concluido con éxito!";
                    visibleMensaje1 = true;
                    Mensaje2 = "La confirmación de tu registro fue enviada al correo:";
                    visibleMensaje2 = true;
                    Mensaje3 = _appModel.InfoSesion.Correo;
                    visibleMensaje3 = true;
                    break;
                case "Confirmacion":
                    Titulo = "Consulta a servicio de Reporte Personalizado de Cotización en el DRARONO";
                    Mensaje1 = "¡Reporte Enviado con éxito!";
                    visibleMensaje1 = true;
                    Mensaje2 = "Tu reporte personalizado de cotización ha sido enviado al coreo:";
                    visibleMensaje2 = true;
                    Mensaje3 = _appModel.InfoSesion.Correo;
                    visibleMensaje3 = true;
                    break;
                case "Cancelacion":
                    Titulo = "";
                    Mensaje1 = "¡La cancelación del reporte RPCI ha concluido con éxito!";
                    visibleMensaje1 = true;
                    Mensaje2 = "En breve recibiras un correo electrónico a la cuenta que proporcionaste con la confirmación de tu cancelación.";
                    visibleMensaje2 = true;
                    Mensaje3 = "";
                    // Cancellation shows no address, so the third line is hidden rather than left
                    // blank.
                    visibleMensaje3 = false;
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region VARIABLES
        private string _mensaje1 = string.Empty;
        private string _mensaje2 = string.Empty;
        private string _mensaje3 = string.Empty;
        private string _titulo = string.Empty;
        /// <summary>
        /// Titulo raises no change notification, so it is only picked up when set before binding,
        /// as Setup does.
        /// </summary>
        public string Titulo
        {
            get { return _titulo; }
            set { _titulo = value; }
        }
        public string Mensaje1
        {
            get { return _mensaje1; }
            set
            {
                _mensaje1 = value;
                OnPropertyChanged("Mensaje1");
            }
        }
        public string Mensaje2
        {
            get { return _mensaje2; }
            set
            {
                _mensaje2 = value;
                OnPropertyChanged("Mensaje2");
            }
        }
        public string Mensaje3
        {
            get { return _mensaje3; }
            set
            {
                _mensaje3 = value;
                OnPropertyChanged("Mensaje3");
            }
        }
        private bool _visiblemensaje1;
        private bool _visiblemensaje2;
        private bool _visiblemensaje3;
        public bool visibleMensaje1
        {
            get { return _visiblemensaje1; }
            set
            {
                _visiblemensaje1 = value;
                OnPropertyChanged("visibleMensaje1");
            }
        }
        public bool visibleMensaje2
        {
            get { return _visiblemensaje2; }
            set
            {
                _visiblemensaje2 = value;
                OnPropertyChanged("visibleMensaje2");
            }
        }
        public bool visibleMensaje3
        {
            get { return _visiblemensaje3; }
            set
            {
                _visiblemensaje3 = value;
                OnPropertyChanged("visibleMensaje3");
            }
        }
        #endregion
    }
}
