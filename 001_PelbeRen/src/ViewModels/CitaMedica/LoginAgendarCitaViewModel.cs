/*
 * Handles the sign-in step before booking a medical appointment. The user enters a CURP and an
 * email; these are checked against a registration service, then used to look up an NSS and check
 * validity before the booking page opens. NextPageCommand drives the flow. When the NSS lookup
 * succeeds it calls Validaciones with haslogin true; when the service reports one of three known
 * problems it asks for the NSS by hand and calls Validaciones with haslogin false. Validaciones
 * queries validity with a 25-second limit, walks the reply through a chain of checks, and either
 * stores it and opens AgendarCitaPage or shows a message and usually returns home. Session data is
 * shared through the AppModel read from and saved to ILocalStorage, and the side menu is rebuilt
 * as outcomes are known.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Classes.Menu;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CitaMedica
{
    public class LoginAgendarCitaViewModel : ObservableObject
    {
        /// <summary>
        /// Starts as an empty list in the constructor; nothing in this class adds to it.
        /// </summary>
        private IList<Samples.ViewModels.CommandViewModel> commands;
        ILocalStorage _localStorage;
        INavigation _navigation;
        AppModel _appModel;
        string m_CURP;
        public string CURP { get { return m_CURP; } set { m_CURP = value; OnPropertyChanged("CURP"); } }

        private bool _curpVisible;
        public bool CURPVisible { get { return _curpVisible; } set { _curpVisible = value; OnPropertyChanged("CURPVisible"); } }

        string m_CorreoElectronico;
        public string CorreoElectronico { get { return m_CorreoElectronico; } set { m_CorreoElectronico = value; OnPropertyChanged("CorreoElectronico"); } }

        bool m_IsRunning;
        public bool IsRunning { get { return m_IsRunning; } set { m_IsRunning = value; OnPropertyChanged("IsRunning"); } }

        bool m_RecordarSesion;
        public bool RecordarSesion { get { return m_RecordarSesion; } set { m_RecordarSesion = value; OnPropertyChanged("RecordarSesion"); } }

        public IList<Samples.ViewModels.CommandViewModel> Commands
        {
            get
            {
                return commands;
            }
            set
            {
                commands = value;
            }
        }

        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Cast once when the view model is constructed, so App.Current.MainPage must already be a
        /// MasterPage then or construction throws InvalidCastException; it is used to rebuild the
        /// side menu's items after each outcome.
        /// </summary>
        MasterPage master = (MasterPage)App.Current.MainPage;
        RespuestaValidity val = new RespuestaValidity();
        /// <summary>
        /// Performs the first check in NextPageCommand; a result of 1 skips the NSS lookup and the
        /// validity check and goes straight to HomePage.
        /// </summary>
        LoginValidacionArco res = new LoginValidacionArco();
        /// <summary>
        /// Scratch list handed to Validaciones in the order NSS, CURP, email; TimeOutTask reads
        /// element 0 of this field, so it is filled before each Validaciones call and only replaced
        /// afterwards.
        /// </summary>
        List<string> DatosPersonaNSS = new List<string>();

        /// <summary>
        /// Logs the screen visit to the injected analytics service when one is registered, and to
        /// Firebase as a screen name plus a SelectContent event, before Setup wires the commands.
        /// </summary>
        public LoginAgendarCitaViewModel(INavigation navigation, IUserDialogs dialogs, AppEnumerators.Acceso acceso) : base(dialogs)
        {
            Commands = new List<Samples.ViewModels.CommandViewModel>();
            _navigation = navigation;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Cita_Medica");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Cita_Medica", "Page");

            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 60 },
                { ParameterName.ItemName, "Ingreso_Servicios_Digitales_Cita_Medica" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            Setup(navigation, acceso);
        }

        /// <summary>
        /// Loads the stored AppModel and builds both commands; the fields set here are what the
        /// command closures read later.
        /// </summary>
        private void Setup(INavigation navigation, AppEnumerators.Acceso acceso)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // Only a stored session flagged to be remembered pre-fills the inputs; a missing model
            // or session leaves both fields empty.
            if (_appModel != null && _appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion.Equals(true))
            {
                CURP = _appModel.InfoSesion.CURP;
                CorreoElectronico = _appModel.InfoSesion.Correo;
            }

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // Runs the whole sign-in flow. Exceptions thrown before Validaciones reaches its first
            // await land in the catch at the end; Validaciones is async void, so later failures
            // are handled by its own catch instead.
            NextPageCommand = new Command(async () =>
            {
                try
                {
                    // Both inputs are required; a null or empty CURP or email only shows a message
                    // and calls no service.
                    if (!string.IsNullOrEmpty(CURP) && !string.IsNullOrEmpty(CorreoElectronico))
                    {
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        int respuesta = await res.ValidaResgistroArco(CURP, CorreoElectronico);
                        if (respuesta.Equals(1))
                        {
                            await navigation.PushAsync(new HomePage());
                            GarbagePageCollector.RemoveAllPages(navigation);
                        }
                        else
                        {
                            // Otherwise the NSS is looked up from the same CURP and email; success
                            // needs both a true status and a non-empty NSS.
                            ResPersona DatosPersona = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);
                            if (DatosPersona.persona.status && !string.IsNullOrEmpty(DatosPersona.persona.nss))
                            {
                                // Writes into the model loaded by Setup, so a missing model or
                                // InfoSesion throws here and ends in the catch below.
                                _appModel.InfoSesion.Correo = CorreoElectronico;
                                _appModel.InfoSesion.CURP = CURP;
                                _appModel.InfoSesion.NSS = DatosPersona.persona.nss;
                                _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", DatosPersona.persona.nombre, DatosPersona.persona.primerApellido, DatosPersona.persona.segundoApellido);

                                // The patient record and the person response are replaced with
                                // fresh objects holding the lookup result, then the whole model is
                                // saved.
                                _appModel.paciente = new Paciente();
                                _appModel.RespuestaPersona = new RespuestaPersona();
                                _appModel.RespuestaPersona.respuesta = new ResPersona();
                                _appModel.RespuestaPersona.respuesta.persona = DatosPersona.persona;
                                _localStorage.SaveLocalData(_appModel);

                                DatosPersonaNSS.Add(_appModel.InfoSesion.NSS);
                                DatosPersonaNSS.Add(_appModel.InfoSesion.CURP);
                                DatosPersonaNSS.Add(_appModel.InfoSesion.Correo);
                                // The NSS was just copied from the value checked non-empty at the
                                // top of this branch.
                                if (!string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                                {
                                    master.menuPage.Menu.ItemsSource = new MenuListData(true);
                                }
                                // haslogin true marks an NSS that came from the lookup; in
                                // Validaciones it selects the AgendarCita booking mode and, for
                                // most rejections, the server's own error text.
                                Validaciones(DatosPersonaNSS, true, acceso);
                                // The reset comes after the call on purpose: Validaciones runs
                                // synchronously into TimeOutTask, which reads element 0 of this
                                // field before any await, so the data has already been taken when
                                // the field is replaced.
                                DatosPersonaNSS = new List<string>();
                            }
                            else
                            {
                                // Only these three service descriptions open the manual NSS
                                // prompt; the first two are compared upper-cased, the third as
                                // written. Any other description is shown to the user unchanged.
                                if (DatosPersona.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP") || DatosPersona.descripcion.ToUpper().Contains("LA PERSONA NO CUENTA CON NSS") || DatosPersona.descripcion.Contains("The server encountered an unexpected condition which prevented it from fulfilling the request"))
                                {
                                    PromptResult pmpt = new PromptResult(true, "");
                                    // Input is capped at 10 digits and OnTextChanged accepts only
                                    // a length of at least 10, so a confirmed entry is exactly 10
                                    // characters, which the Substring(0, 10) in TimeOutTask needs.
                                    pmpt = await Dialogs.PromptAsync(new PromptConfig
                                    {
                                        Title = "Aviso",
                                        OkText = "Continuar",
                                        CancelText = "Cancelar",
                                        Message = "Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu Subdelegación. Más información al 800 555 01 00.\n\nSi conoces tu NSS ingrésalo a continuación:",
                                        MaxLength = 10,
                                        InputType = InputType.Number,
                                        OnTextChanged = args => args.IsValid = args.Value.Length >= 10,
                                    });
                                    if (pmpt.Ok)
                                    {
                                        DatosPersonaNSS.Add(pmpt.Text);
                                        DatosPersonaNSS.Add(CURP);
                                        DatosPersonaNSS.Add(CorreoElectronico);
                                        // haslogin false marks a hand-typed NSS; Validaciones then
                                        // stores the registered phone number and opens the
                                        // AgendarCitaNSS mode.
                                        Validaciones(DatosPersonaNSS, false, acceso);
                                        DatosPersonaNSS = new List<string>();
                                    }
                                    else
                                    {
                                        // Cancelling returns the page to its idle state without
                                        // any further call.
                                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                    }
                                }
                                else
                                {
                                    Utils.ShowMessageAsync(DatosPersona.descripcion);
                                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                }
                            }
                        }
                    }
                    else
                    {
                        Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    }
                }
                catch (Exception)
                {
                    // Covers failures of the registration check, the NSS lookup and the session
                    // writes, returning the page to Waiting so the user can try again.
                    Utils.ShowMessage("El servidor esta tardando más de lo normal. Intenta más tarde.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
        }

        /// <summary>
        /// Queries validity with the first 10 characters of element 0 of the field list. An NSS
        /// shorter than 10 characters throws inside the returned task; Validaciones then reaches
        /// its catch when the continuation reads Result.
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask()
        {
            return await ServiceClient.ValidityAsync(DatosPersonaNSS[0].Substring(0, 10));
        }

        /// <summary>
        /// Checks validity for the NSS in the list and routes the user. On success it stores the
        /// reply as EsVigente and opens AgendarCitaPage; otherwise it shows a message and, for most
        /// failures, pushes HomePage. haslogin selects both the booking mode and which message text
        /// appears. The noData and respNull flags are set in the continuation and acted on in
        /// finally, because neither a timeout nor a null reply throws.
        /// </summary>
        public async void Validaciones(List<string> DatosPersonaNSS, bool haslogin, AppEnumerators.Acceso acceso)
        {
            bool noData = false;
            bool respNull = false;
            SetPageState(AppEnumerators.PageStateEnum.Processing);

            try
            {
                RespuestaValidity resp = new RespuestaValidity();
                // A null NSS skips every check, and the method only returns the page to Waiting.
                if (DatosPersonaNSS[0] != null)
                {
                    var cts = new CancellationTokenSource();
                    var taskrv = TimeOutTask();
                    // Races the service call against a 25000 ms delay. If the delay wins, taskrv
                    // is still running and noData is set. A finished call with a null result sets
                    // respNull. Only a non-null result replaces resp.
                    await Task.WhenAny(new Task[] { taskrv, Task.Delay(25000, cts.Token) }).ContinueWith(b =>
                    {
                        if (taskrv.IsCompleted == false)
                        {
                            noData = true;
                        } else if (taskrv.Result == null){
                            respNull = true;
                        }
                        else
                        {
                            resp = taskrv.Result;
                        }

                    });

                    // A null respuesta skips the chain entirely. Otherwise each level rejects one
                    // condition, so the order decides which message wins: error code 2, error code
                    // 1, a false status, the first character of AgregadoMedico, ConDerechoSm, then
                    // a missing ClavePresupuestal.
                    if (resp.respuesta != null)
                    {
                        if (resp.codigoError != "2")
                        {
                            if (resp.codigoError != "1")
                            {
                                if (resp.respuesta.status == true)
                                {
                                    // Only a first character of 1 or 5 continues; a null or empty
                                    // AgregadoMedico throws here and ends in the catch.
                                    if (resp.AgregadoMedico.Substring(0, 1) == "1" || resp.AgregadoMedico.Substring(0, 1) == "5")
                                    {
                                        if (resp.ConDerechoSm != "NO")
                                        {
                                            if (resp.ClavePresupuestal != null)
                                            {
                                                // The accepted reply is stamped with today's date
                                                // and saved, so later screens can read it from
                                                // storage as EsVigente.
                                                _appModel.EsVigente = resp;
                                                _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                                                _localStorage.SaveLocalData(_appModel);

                                                if (!string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                                                {
                                                    master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                                                }

                                                // A looked-up NSS goes straight to booking; a typed
                                                // NSS first records the phone number registered for
                                                // the CURP held in the validity reply.
                                                if (haslogin)
                                                {
                                                    await _navigation.PushAsync(new AgendarCitaPage(AppEnumerators.ModoLogin.AgendarCita, DatosPersonaNSS, acceso));
                                                }
                                                else
                                                {
                                                    ValidaResgistro tel = await ServiceClient.ValidaResgistro(_appModel.EsVigente.Curp);
                                                    if (!string.IsNullOrEmpty(tel.numTelefono))
                                                    {
                                                        _appModel.InfoSesion.numTel = tel.numTelefono;
                                                        _appModel.InfoSesion.CURP = resp.Curp;
                                                        _localStorage.SaveLocalData(_appModel);
                                                    }
                                                    else
                                                    {
                                                        // numTel is overwritten in both branches, with an
                                                        // empty string when the service returns no number,
                                                        // and the CURP is taken from the validity reply.
                                                        _appModel.InfoSesion.numTel = "";
                                                        _appModel.InfoSesion.CURP = resp.Curp;
                                                        _localStorage.SaveLocalData(_appModel);
                                                    }
                                                    await _navigation.PushAsync(new AgendarCitaPage(AppEnumerators.ModoLogin.AgendarCitaNSS, DatosPersonaNSS, acceso));
                                                }

                                            }
                                            else
                                            {
                                                Utils.ShowMessageAsync("No tienes clínica asignada. Realiza el trámite Alta de Clínica por este medio para continuar.");
                                                master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                                                await _navigation.PushAsync(new HomePage());
                                            }
                                        }
                                        else
                                        {
                                            Utils.ShowMessageAsync("Tu situación de vigencia de derechos no permite realizar la solicitud.");
                                            master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                                            await _navigation.PushAsync(new HomePage());
                                        }
                                    }
                                    else
                                    {
                                        // This rejection and the false-status one below do not
                                        // navigate; the page just returns to Waiting at the end of
                                        // the method.
                                        if (haslogin)
                                        {
                                            Utils.ShowMessageAsync(resp.mensajeError);
                                        }
                                        else
                                        {
                                            Utils.ShowMessageAsync("Debido a alguna inconsistencia de tus datos es imposible agendarte una cita médica a través de la aplicación, ve a tu Unidad de Medicina Familiar para realizar este trámite.");
                                        }
                                    }
                                }
                                else
                                {
                                    if (haslogin)
                                    {
                                        Utils.ShowMessageAsync(resp.mensajeError);
                                    }
                                    else
                                    {
                                        Utils.ShowMessageAsync("Debido a alguna inconsistencia de tus datos es imposible agendarte una cita médica a través de la aplicación, ve a tu Unidad de Medicina Familiar para realizar este trámite.");
                                    }
                                }
                            }
                            else
                            {
                                Utils.ShowMessageAsync("Ha ocurrido un error al consultar tu información en tu Unidad de Medicina Familiar. Intenta más tarde.");
                                master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                                await _navigation.PushAsync(new HomePage());
                            }
                        }
                        else
                        {
                            // For error code 2 the message choice is the reverse of the other
                            // branches: the fixed no-clinic text for a looked-up NSS and the
                            // server's mensajeError for a typed one.
                            if (haslogin)
                            {
                                Utils.ShowMessageAsync("No tienes clínica asignada. Realiza el trámite Alta de Clínica por este medio para continuar.");
                            }
                            else
                            {
                                Utils.ShowMessageAsync(resp.mensajeError);
                            }
                            master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                            await _navigation.PushAsync(new HomePage());
                        }

                    }
                }
            }
            catch(Exception)
            {
                // Reached by any exception in the checks, including a faulted validity task whose
                // Result is read in the continuation.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                await _navigation.PushAsync(new HomePage());
            }
            finally
            {
                // Runs after both the normal path and the catch; the flags are only true when the
                // continuation reached their assignments, so a thrown exception never adds a
                // second message here.
                if (noData)
                {
                    Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                    master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                    await _navigation.PushAsync(new HomePage());
                } else if (respNull)
                {
                    Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                    master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                    await _navigation.PushAsync(new HomePage());
                }
            }

            // Clears the busy state on every path that completes, including those that have
            // already pushed HomePage.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
    }
}
