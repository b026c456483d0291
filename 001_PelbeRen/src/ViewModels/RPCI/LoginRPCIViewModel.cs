using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.RPCI;
using Plugin.FirebaseAnalytics;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.ViewModels.RPCI
{
    /// <summary>
    /// Sign-in screen for the report service: checks the CURP and e-mail, loads the worker's data
    /// into the session and sends them to sign-up or to the report.
    /// </summary>
    public class LoginRPCIViewModel : ObservableObject
    {
        #region Variables
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;
        private string m_CURP;
        private string m_CorreoElectronico;
        private bool m_IsRunning;
        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        /// <summary>
        /// The main page is cast to MasterPage when this object is created, so it has to be built
        /// while a MasterPage is the main page.
        /// </summary>
        public MasterPage master = (MasterPage)Application.Current.MainPage;
        LoginValidacionArco res = new LoginValidacionArco();
        #endregion
        #region Constructor
        public LoginRPCIViewModel(INavigation navigation, IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Registro_RPCI");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Registro_RPCI", "Page");

            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 87 },
                { ParameterName.ItemName, "Ingreso_Servicios_Digitales_Registro_RPCI" }
            };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            Setup(navigation);
        }
        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // Saved values fill the fields only when the user chose to be remembered.
            if (_appModel != null && _appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion)
            {
                CURP = _appModel.InfoSesion.CURP;
                CorreoElectronico = _appModel.InfoSesion.Correo;
            }
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            NextPageCommand = new Command(async () =>
            {
                // Both fields are required before any service call is made.
                if (string.IsNullOrEmpty(CURP) || string.IsNullOrEmpty(CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }
                SetPageState(PageStateEnum.Processing);
                try
                {
                    // A result of 1 sends the user back home without going through the NSS lookup
                    // below.
                    int st = await res.ValidaResgistroArco(CURP, CorreoElectronico);
                        if (st == 1)
                        {
                            await navigation.PushAsync(new HomePage());
                            GarbagePageCollector.RemoveAllPages(navigation);
                        }
                        else
                        {
                            var validator = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);
                            // Success needs both a positive status and an empty description;
                            // otherwise the description is shown, so on failure it must not be
                            // null.
                            if (validator.persona.status && string.IsNullOrEmpty(validator.descripcion))
                            {
                                #region Asigna datos del trabajador
                                _appModel.InfoSesion.CURP = CURP;
                                _appModel.InfoSesion.Correo = CorreoElectronico;
                                _appModel.InfoSesion.NSS = validator.persona.nss;
                                _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", validator.persona.nombre, validator.persona.primerApellido, validator.persona.segundoApellido);
                                _appModel.RespuestaPersona.respuesta = new ResPersona();
                                _appModel.RespuestaPersona.respuesta.persona = validator.persona;
                                _appModel.InfoAltaCambioUMF.modoLogin = ModoLogin.ObtenConsultaNSS;

                                _appModel.paciente = new Paciente();
                                #endregion

                                // The session is saved and the flow continues only when an NSS
                                // came back; without one the data is still saved below but nothing
                                // is opened.
                                if (!string.IsNullOrEmpty(validator.persona.nss))
                                {
                                    var resTel = await ServiceClient.ValidaResgistro(CURP);
                                    if (!string.IsNullOrEmpty(resTel.numTelefono))
                                    {
                                        _appModel.InfoSesion.numTel = resTel.numTelefono;
                                    }
                                    else
                                    {
                                        // An empty number is stored instead of leaving the old one
                                        // in place.
                                        _appModel.InfoSesion.numTel = "";
                                    }

                                    _localStorage.SaveLocalData(_appModel);
                                    // The menu is rebuilt with true once the session is saved with
                                    // the worker's data.
                                    master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);

                                    var VAL_SUSCRIPCION = await ServiceClient.ValidaSuscripcion(validator.persona.nss);

                                    // Subscribed workers go straight to the report; only this
                                    // exact service message opens sign-up, and any other reply
                                    // stays on this screen.
                                    if (VAL_SUSCRIPCION.suscrito)
                                    {
                                        await _navigation.PushAsync(new ReporteRPCIPage(false));
                                    }
                                    else if (VAL_SUSCRIPCION.message == "El trabajador no se encuentra suscrito al programa RECI")
                                    {
                                        await _navigation.PushAsync(new RegistroRPCIPage());
                                    }
                                }
                                _localStorage.SaveLocalData(_appModel);

                            }
                            else
                            {
                                // This service text is swapped for a fixed message with contact
                                // details; matching is done on the upper-cased text.
                                if (validator.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                                {
                                    Utils.ShowMessageAsync("Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu Subdelegación. Más información al 800 555 01 00");
                                }
                                else
                                {
                                    Utils.ShowMessageAsync(validator.descripcion);
                                }
                            }
                            // Waiting is restored only on this path; the result-1 path leaves the
                            // page after going home, and a failed call restores it in the handler below.
                            SetPageState(PageStateEnum.Waiting);
                        }
                }
                catch (System.Exception)
                {
                    Utils.ShowMessageAsync("Ocurrió un error al consultar el servicio. Intenta más tarde.");
                    SetPageState(PageStateEnum.Waiting);
                }
            });
        }
        #endregion
        #region Propiedades
        public string CURP
        {
            get
            {
                return m_CURP;
            }
            set
            {
                m_CURP = value;
                this.OnPropertyChanged("CURP");
            }
        }
        public string CorreoElectronico
        {
            get
            {
                return m_CorreoElectronico;
            }
            set
            {
                m_CorreoElectronico = value;
                this.OnPropertyChanged("CorreoElectronico");
            }
        }
        public bool IsRunning
        {
            get
            {
                return m_IsRunning;
            }
            set
            {
                m_IsRunning = value;
                this.OnPropertyChanged("IsRunning");
            }
        }
        #endregion
    }
}
