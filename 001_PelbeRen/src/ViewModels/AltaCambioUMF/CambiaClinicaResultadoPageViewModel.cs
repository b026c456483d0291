/*
 * Fills a shared result page for three flows: clinic registration or change, rights-validity
 * lookup and NSS lookup. The ModoLogin passed to the constructor chooses which fill method Setup
 * runs. Each fill reads the AppModel loaded from local storage and may call the service for
 * missing data. It then sets the bound title, name, CURP, result texts and visibility flags. The
 * same mode later decides what CorreoCommand does: email the NSS, email the validity certificate,
 * or rerun the clinic fill.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Pages;
using PelbeRen.Entities;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels.AltaCambioUMF
{
    public class CambiaClinicaResultadoPageViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage;
        private AppModel _appModel;
        /// <summary>
        /// Set once in the constructor and read by both switches. A mode outside the three handled
        /// cases leaves every display field at its empty default.
        /// </summary>
        private ModoLogin _screenModo;
        #region Attributes
        string _nombreCompleto = string.Empty;
        string _curp = string.Empty;
        string _valorConsulta = string.Empty;
        string _resultadoConsulta = string.Empty;
        string _resultadoValorConsulta = string.Empty;
        string _tituloPageResultado = string.Empty;
        bool _imagenVisible;
        bool _buttonVisible;
        bool _boxviewVisible;
        /// <summary>
        /// Starts true. It is cleared when a send begins and set again when the send ends, and it
        /// is also cleared when the validity lookup answers "NO".
        /// </summary>
        bool _enableEnviarCorreo = true;
        #endregion

        #region Observables
        public string TituloPageResultado
        {
            get => _tituloPageResultado;
            set
            {
                _tituloPageResultado = value;
                OnPropertyChanged(nameof(TituloPageResultado));
            }
        }
        public string NombreCompleto
        {
            get => _nombreCompleto;
            set
            {
                _nombreCompleto = value;
                OnPropertyChanged(nameof(NombreCompleto));
            }
        }
        public string CURP
        {
            get => _curp;
            set
            {
                _curp = value;
                OnPropertyChanged(nameof(CURP));
            }
        }
        public string ValorConsulta
        {
            get => _valorConsulta;
            set
            {
                _valorConsulta = value;
                OnPropertyChanged(nameof(ValorConsulta));
            }
        }
        public string ResultadoConsulta
        {
            get => _resultadoConsulta;
            set
            {
                _resultadoConsulta = value;
                OnPropertyChanged(nameof(ResultadoConsulta));
            }
        }
        public string ResultadoValorConsulta
        {
            get => _resultadoValorConsulta;
            set
            {
                _resultadoValorConsulta = value;
                OnPropertyChanged(nameof(ResultadoValorConsulta));
            }
        }
        public bool ImagenVisible
        {
            get => _imagenVisible;
            set
            {
                _imagenVisible = value;
                OnPropertyChanged(nameof(ImagenVisible));
            }
        }
        public bool ButtonVisible
        {
            get => _buttonVisible;
            set
            {
                _buttonVisible = value;
                OnPropertyChanged(nameof(ButtonVisible));
            }
        }
        public bool BoxViewVisible
        {
            get => _boxviewVisible;
            set
            {
                _boxviewVisible = value;
                OnPropertyChanged(nameof(BoxViewVisible));
            }
        }

        public bool registraNum = false;
        public bool enableEnviarCorreo
        {
            get => _enableEnviarCorreo;
            set
            {
                _enableEnviarCorreo = value;
                OnPropertyChanged(nameof(enableEnviarCorreo));
            }
        }
        #endregion
        #region Commands
        public ICommand CorreoCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        public ICommand ReturnCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// dialogs goes to the ObservableObject base. Analytics records the summary screen before
        /// Setup reads storage and fills the page.
        /// </summary>
        public CambiaClinicaResultadoPageViewModel(INavigation navigation, ModoLogin modo, IUserDialogs dialogs) : base(dialogs)
        {
            _screenModo = modo;
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("Resumen_del_Usuario_Cambio_de_Clinica");
            CrossFirebaseAnalytics.Current.SetCurrentScreen($"Resumen_del_Usuario_Cambio_de_Clinica", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 14,
                [ParameterName.ItemName] = "Resumen_del_Usuario_Cambio_de_Clinica"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            Setup(navigation);
        }
        #endregion
        #region HelperMethods
        private void Setup(INavigation navigation)
        {
            SetPageState(PageStateEnum.Processing);
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            switch (_screenModo)
            {
                case ModoLogin.AltaCambioClinica:
                    llenaCamposRespuestaAltaCambioClinica();
                    break;
                case ModoLogin.ConsultaVigencia:
                    llenaCamposRespuestaGetVigencia();
                    break;
                case ModoLogin.ObtenConsultaNSS:
                    llenaCamposRespuestaGetNSS();
                    break;
            }

            HomePageCommand = new Command(async () => { await _navigation.PushAsync(new HomePage()); GarbagePageCollector.RemoveAllPages(navigation); });
            // The command reports it can run only while IsWaiting is true. It clears
            // enableEnviarCorreo and enters Processing before dispatching, and each send method
            // restores both when its call ends.
            CorreoCommand = new Command(() =>
            {
                enableEnviarCorreo = false;
                SetPageState(PageStateEnum.Processing);
                switch (_screenModo)
                {
                    // No email call is made in this mode. The clinic fill runs again, refetching
                    // the persona and turning the button back on at its end.
                    case ModoLogin.AltaCambioClinica:
                        llenaCamposRespuestaAltaCambioClinica();
                        break;
                    case ModoLogin.ConsultaVigencia:
                        SendCorreoVigencia();
                        break;
                    case ModoLogin.ObtenConsultaNSS:
                        SendCorreoNSS();
                        break;
                }
            }, () => IsWaiting);
            // The fill methods are async void and not awaited, so this Waiting state can be set
            // before their service calls finish. Each fill sets Waiting again when it completes.
            SetPageState(PageStateEnum.Waiting);
        }
        #endregion

        #region Commnad Functions
        /// <summary>
        /// Emails the session NSS to the session address, identified by the session CURP. A reply
        /// estatus other than "OK" shows the server's description. Any exception shows the generic
        /// retry message instead.
        /// </summary>
        async void SendCorreoNSS()
        {
            string correoElectronico = _appModel.InfoSesion.Correo;
            string curp = _appModel.InfoSesion.CURP;
            
            try
            {
                EnvioCorreo respuestaEnvio = await ServiceClient.sendEmail(curp, correoElectronico, _appModel.InfoSesion.NSS);
                if(respuestaEnvio.respuesta.estatus != "OK")
                {
                    Utils.ShowMessageAsync(respuestaEnvio.respuesta.descripcion);
                }
                else
                {
                    Utils.ShowMessageAsync($"Tu número de Seguridad Social (NSS) ha sido enviado a tu correo electrónico:\n{correoElectronico}");
                }
            }
            catch
            {
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
            // Runs after every outcome, including the catch, so the page leaves Processing and the
            // button is enabled again.
            SetPageState(PageStateEnum.Waiting);
            enableEnviarCorreo = true;
        }
        /// <summary>
        /// A reply codigo of "001" counts as success and shows the address used. Any other code
        /// shows the reply's descripcion, and an exception shows the generic retry message.
        /// </summary>
        async void SendCorreoVigencia()
        {
            string curp = _appModel.InfoSesion.CURP;
            string nss = _appModel.InfoSesion.NSS;
            string correoElectronico = _appModel.InfoSesion.Correo;
            try
            {
                EnvioCorreoVigencia response = await ServiceClient.sendRightsEmail(nss, correoElectronico, curp);
                if (response.codigo == "001")
                {
                    Utils.ShowMessageAsync($"La constancia de su vigencia de derechos se ha enviado a tu correo electrónico: {_appModel.InfoSesion.Correo}\nConsulta las condiciones de tu vigencia.");
                }
                else
                {
                    Utils.ShowMessageAsync(response.descripcion);
                }
            }
            catch
            {
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
            SetPageState(PageStateEnum.Waiting);
            enableEnviarCorreo = true;
        }
        /// <summary>
        /// Logs analytics, then refetches the person by CURP and email to get a current name. It
        /// then shows that name, the CURP and the clinic name saved by the confirmation step.
        /// </summary>
        public async void llenaCamposRespuestaAltaCambioClinica()
        {
            {
                var analyticsService = DependencyService.Get<IAnalyticsService>();
                analyticsService?.LogEvent("Resumen_del_Usuario_Alta_Cambio_de_Clinica");
                CrossFirebaseAnalytics.Current.SetCurrentScreen($"Resumen_del_Usuario_Alta_Cambio_de_Clinica", "Page");
                var parameters = new Dictionary<string, object>
                {
                    [ParameterName.ItemId] = 15,
                    [ParameterName.ItemName] = "Resumen_del_Usuario_Alta_Cambio_de_Clinica"
                };
                CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            }
            /*
             * Al ser cambio de clinica consultamos el NSS para presentar el nombre y aprovechamos la response para llenar datos en _appModel
             */


            ResPersona respuestaNSS = await ServiceClient.GetNSSAsync(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
            // On failure RespuestaPersona keeps its earlier value, and the name lines below read
            // from it; with none cached they show no name.
            if (respuestaNSS.persona.status)
            {
                // On success the person record is rebuilt from scratch with the session's CURP and
                // email, so the CURP line below reads this copy. This method does not write the
                // rebuilt record back to local storage.
                _appModel.RespuestaPersona = new RespuestaPersona();
                _appModel.RespuestaPersona.respuesta = new ResPersona();
                _appModel.RespuestaPersona.respuesta.persona = respuestaNSS.persona;
                _appModel.RespuestaPersona.curp = _appModel.InfoSesion.CURP;
                _appModel.RespuestaPersona.correoElectronico = _appModel.InfoSesion.Correo;
            }
            // This mode shows no action button. The image and box become visible together with the
            // success text.
            ButtonVisible = false;
            TituloPageResultado = "Alta/Cambio Clínica";
            string varNombre, varPaterno, varMaterno;
            varNombre = _appModel.RespuestaPersona.respuesta.persona?.nombre;
            varPaterno = _appModel.RespuestaPersona.respuesta.persona?.primerApellido;
            varMaterno = _appModel.RespuestaPersona.respuesta.persona?.segundoApellido;
            // Null parts concatenate as empty strings: nombre "A", primerApellido "B" and a null
            // segundoApellido give "A B " with a trailing space.
            NombreCompleto = varNombre + " " + varPaterno + " " + varMaterno;

            string varCURP = _appModel.RespuestaPersona.curp;
            CURP = "CURP: " + varCURP;
            ValorConsulta = "La clínica asignada es:";
            // This is the name the confirmation step replaced with the server's record before
            // saving.
            string varClinica = _appModel.InfoAltaCambioUMF.UMFNuevaNombre;
            ResultadoConsulta = varClinica;
            ResultadoValorConsulta = "Finalizado con éxito.";
            ImagenVisible = true;
            BoxViewVisible = true;
            SetPageState(PageStateEnum.Waiting);
            enableEnviarCorreo = true;
        }
        /// <summary>
        /// Fills the page for the NSS lookup. The service is called only when the session has no
        /// NSS; otherwise the cached persona supplies the name.
        /// </summary>
        public async void llenaCamposRespuestaGetNSS()
        {
            _tituloPageResultado = "Asignación/Consulta NSS";
#region Analytics Custom log event
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("Asignacion_Consulta_NSS");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Asignacion_Consulta_NSS", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 7,
                [ParameterName.ItemName] = "Asignacion_Consulta_NSS"
            };
#endregion
            SetPageState(PageStateEnum.Processing);
            // Only a null NSS triggers the lookup. An empty string skips it and falls through to
            // the blank result below.
            if (_appModel.InfoSesion.NSS == null)
            {
                ResPersona respuesta = await ServiceClient.GetNSSAsync(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                if (respuesta.persona.status)
                {
                    // The new persona replaces the one inside the existing RespuestaPersona, and
                    // its nss becomes the session NSS that the display below reads.
                    _appModel.RespuestaPersona.respuesta.persona = respuesta.persona;
                    _appModel.InfoSesion.NSS = _appModel.RespuestaPersona.respuesta.persona.nss;
                }
            }
            ButtonVisible = true;
            string varNombre, varPaterno, varMaterno;
            varNombre = _appModel.RespuestaPersona.respuesta.persona?.nombre;
            varPaterno = _appModel.RespuestaPersona.respuesta.persona?.primerApellido;
            varMaterno = _appModel.RespuestaPersona.respuesta.persona?.segundoApellido;
            NombreCompleto = varNombre + " " + varPaterno + " " + varMaterno;
            string varCURP = _appModel.InfoSesion.CURP;
            CURP = "CURP: " + varCURP;
            // With a non-empty NSS the number, success text, image and box are shown. With a null
            // or empty NSS, the value and result lines are blanked and the visibility flags are
            // left as they are.
            if (!string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                ValorConsulta = "Tu Número de Seguridad Social es:";
                string varNSS = _appModel.InfoSesion.NSS;
                ResultadoConsulta = varNSS;
                ResultadoValorConsulta = "Finalizado con éxito.";
                ImagenVisible = true;
                BoxViewVisible = true;
            }
            else
            {
                ValorConsulta = "";
                ResultadoConsulta = "";
            }
            SetPageState(PageStateEnum.Waiting);
        }
        /// <summary>
        /// Fills the page for the rights-validity lookup. It reuses a result already fetched today
        /// and otherwise asks the service. The whole body sits in a try, and any exception only
        /// returns the page to Waiting, with no message.
        /// </summary>
        public async void llenaCamposRespuestaGetVigencia()
        {
            try
            {
                _tituloPageResultado = "Consulta vigencia de derechos";
#region Analytics Custom log event
                var analyticsService = DependencyService.Get<IAnalyticsService>();
                analyticsService?.LogEvent("Consulta_vigencia_de_derechos");
                CrossFirebaseAnalytics.Current.SetCurrentScreen("Consulta_vigencia_de_derechos", "Page");
                var parameters = new Dictionary<string, object>
                {
                    [ParameterName.ItemId] = 8,
                    [ParameterName.ItemName] = "Consulta_vigencia_de_derechos"
                };
#endregion
                SetPageState(PageStateEnum.Processing);
                // The persona is fetched only when none is cached. A failed lookup leaves
                // RespuestaPersona null.
                if (_appModel.RespuestaPersona == null)
                {
                    ResPersona respuesta = await ServiceClient.GetNSSAsync(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                    if (respuesta.persona.status)
                    {
                        _appModel.RespuestaPersona = new RespuestaPersona();
                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                        _appModel.RespuestaPersona.respuesta.persona = respuesta.persona;
                    }
                }
                ButtonVisible = true;
                string varNombre, varPaterno, varMaterno;
                varNombre = _appModel.RespuestaPersona.respuesta.persona?.nombre;
                varPaterno = _appModel.RespuestaPersona.respuesta.persona?.primerApellido;
                varMaterno = _appModel.RespuestaPersona.respuesta.persona?.segundoApellido;
                // Unlike the other two fills, the displayed name comes from the session rather
                // than from the persona record.
                NombreCompleto = _appModel.InfoSesion.PersonaNombre;
                string varCURP = _appModel.InfoSesion.CURP;
                CURP = "CURP: " + varCURP;
                ValorConsulta = "Estatus:";
                // This compares with String.Empty rather than IsNullOrEmpty. A null NSS still
                // enters the lookup, while an empty one skips it and leaves "Estatus:" with no
                // result.
                if (_appModel.InfoSesion.NSS != String.Empty)
                {
                    RespuestaVigencia resultado = new RespuestaVigencia();
                    /* Si no se ha consultado la vigencia en el día, se habla a la API para actualizarla */
                    DateTime currentDate = DateTime.Today;
                    // Dates are compared as dd/MM/yyyy strings, so only the calendar day counts. A
                    // result cached earlier today is reused. One from yesterday, or a default
                    // fechaConsulta, formats differently and triggers a new request.
                    if (_appModel.vigencia.fechaConsulta.Date.ToString("dd/MM/yyyy") != currentDate.Date.ToString("dd/MM/yyyy"))
                    {
                        resultado = await ServiceClient.GetVigenciaAsync(_appModel.InfoSesion.NSS, _appModel.InfoSesion.CURP);
                    }
                    else
                    {
                        resultado = _appModel.vigencia;
                    }

                    // A null result shows a generic error and pushes HomePage.
                    if (resultado != null)
                    {
                        // Only the literal values "SI" and "NO" are cached. Each is stored with
                        // today's date and saved, so a second visit on the same day reads it from
                        // storage instead of calling the service.
                        if (resultado.conDerechoSm == "SI")
                        {
                            ResultadoConsulta = "Vigente con derecho a servicio médico";
                            ResultadoValorConsulta = "Finalizado con éxito.";
                            ImagenVisible = true;
                            BoxViewVisible = true;
                            _appModel.vigencia = resultado;
                            _appModel.vigencia.fechaConsulta = DateTime.Today.Date;
                            _localStorage.SaveLocalData(_appModel);
                            SetPageState(PageStateEnum.Waiting);
                        }
                        else if (resultado.conDerechoSm == "NO")
                        {
                            // A "NO" answer still fills the status lines and is cached, but the
                            // success image stays hidden.
                            Utils.ShowMessageAsync("Sin vigencia de derechos. Revisa tu situación.");
                            ResultadoConsulta = "Sin Vigencia";
                            ResultadoValorConsulta = "Favor de revisar tu información.";
                            ImagenVisible = false;
                            BoxViewVisible = true;
                            _appModel.vigencia = resultado;
                            _appModel.vigencia.fechaConsulta = DateTime.Today.Date;
                            _localStorage.SaveLocalData(_appModel);
                            enableEnviarCorreo = false; //Sin vigencia no se puede mandar constancia (por el backend)
                        }
                        else
                        {
                            // Any other value, null included, shows the no-rights message and
                            // pushes HomePage without caching, so the next visit asks the service
                            // again.
                            Utils.ShowMessageAsync("Sin vigencia de derechos. Revisa tu situación.");
                            await _navigation.PushAsync(new HomePage());
                        }
                        SetPageState(PageStateEnum.Waiting);
                    }
                    else
                    {
                        Utils.ShowMessageAsync("Ocurrió un error inesperado. Intenta más tarde.");
                        await _navigation.PushAsync(new HomePage());
                        SetPageState(PageStateEnum.Waiting);
                    }
                    SetPageState(PageStateEnum.Waiting);
                }
                SetPageState(PageStateEnum.Waiting);
            }
            catch (Exception)
            {
                SetPageState(PageStateEnum.Waiting);
            }

        }
        #endregion Command Functions
    }
}
