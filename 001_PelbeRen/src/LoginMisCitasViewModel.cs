/*
 * A view model for a login form. It takes a CURP and an email, checks them through remote services
 * and sends the user to the citas screens or back to HomePage. NextPageCommand first tries
 * res.ValidaResgistroArco. If that fails, it looks up the person with ServiceClient.GetNSSAsync,
 * or asks for the NSS in a prompt. It then passes an [NSS, CURP, correo] list to Validaciones.
 * Validaciones runs a validity check with a 20-second time limit and picks the next page from the
 * error code and the beneficiaries in the response. _appModel is saved through _localStorage at
 * several points along the way, so later pages read the updated session.
 */
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Classes.Menu;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Plugin.FirebaseAnalytics;
using Samples.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelbeRen
{
    /// <summary>
    /// Binds CURP and CorreoElectronico from the view and exposes the two navigation commands. Page
    /// state goes through SetPageState, which the ObservableObject base supplies.
    /// </summary>
    public class LoginMisCitasViewModel : ObservableObject
    {
        private Classes.LoginValidacionArco res = new LoginValidacionArco();

        /// <summary>
        /// Shared buffer handed to Validaciones, in the order NSS, CURP, correo. TimeOutTask reads
        /// entry 0 and MisCitasPage receives entry 2.
        /// </summary>
        List<string> DatosPersonaNSS = new List<string>();

        private INavigation _navigation;

        ILocalStorage _localStorage;
        AppModel _appModel;

        string m_CURP;
        string m_CorreoElectronico;
        bool m_IsRunning;

        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        public IList<CommandViewModel> Commands { get; set; } = new List<CommandViewModel>();

        /// <summary>
        /// The cast runs as a field initializer, before the constructor's try block. So the
        /// application's main page must already be a MasterPage when this view model is built, or
        /// construction throws.
        /// </summary>
        MasterPage master = (MasterPage)Xamarin.Forms.Application.Current.MainPage;
        public LoginMisCitasViewModel(INavigation navigation, IUserDialogs dialogs)
            : base(dialogs)
        {
            try
            {
                _navigation = navigation;

                // Logs the screen visit to the injected analytics service, if one is registered,
                // and to Firebase Analytics, both under the same event name.
                DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Mis_Citas");
                CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Mis_Citas", "Page");

                IDictionary<string, object> parameters = new Dictionary<string, object>
            {
                    { ParameterName.ItemId, 61},
                    { ParameterName.ItemName, "Ingreso_Servicios_Digitales_Mis_Citas"}
            };
                CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

                // Exceptions from analytics or setup are only written to the console. The commands
                // may then stay unassigned.
                Setup(navigation);
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        void Setup(INavigation navigation)
        {
            try
            {
                _localStorage = DependencyService.Get<ILocalStorage>();
                // ReadLocalData can return null. In that case no fields are prefilled.
                _appModel = _localStorage.ReadLocalData();
                if (_appModel != null)
                {
                    // The saved CURP and email are prefilled only when the stored session asked to
                    // be remembered.
                    if (_appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion)
                    {
                        CURP = _appModel.InfoSesion.CURP;
                        CorreoElectronico = _appModel.InfoSesion.Correo;
                    }
                }

                HomePageCommand = new Command(async () =>
                {
                    await _navigation.PushAsync(new HomePage());
                    // The new HomePage is pushed first and the earlier pages are cleared
                    // afterwards. This way the stack is never left empty.
                    GarbagePageCollector.RemoveAllPages(navigation);

                });

                NextPageCommand = new Command(async () =>
                {
                    // Both fields must be non-empty before any service is called. Otherwise the
                    // user gets a completeness warning and the page state is not changed.
                    if (string.IsNullOrEmpty(CURP) || string.IsNullOrEmpty(CorreoElectronico))
                    {
                        Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                        return;
                    }
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    int validacion = await res.ValidaResgistroArco(CURP, CorreoElectronico);
                    // A result of exactly 1 from ValidaResgistroArco goes straight to HomePage.
                    // Any other value falls through to the NSS lookup.
                    if (validacion == 1)
                    {
                        await navigation.PushAsync(new HomePage());
                        GarbagePageCollector.RemoveAllPages(navigation);
                    }
                    else
                    {
                        ResPersona personaNSS = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);
                        // The lookup succeeded. The person's data goes into the session, the name
                        // is built as nombre + primerApellido + segundoApellido with single
                        // spaces, and the result is saved before Validaciones runs.
                        if (personaNSS != null && personaNSS.persona != null && personaNSS.persona.status)
                        {
                            _appModel.InfoSesion.CURP = CURP;
                            _appModel.InfoSesion.Correo = CorreoElectronico;
                            _appModel.InfoSesion.NSS = personaNSS.persona.nss;
                            _appModel.InfoSesion.PersonaNombre = personaNSS.persona.nombre + " " + personaNSS.persona.primerApellido + " " + personaNSS.persona.segundoApellido;
                            _appModel.paciente = new Paciente();
                            _appModel.RespuestaPersona.respuesta = new ResPersona();
                            _appModel.RespuestaPersona.respuesta.persona = personaNSS.persona;
                            _localStorage.SaveLocalData(_appModel);
                            DatosPersonaNSS.Add(_appModel.InfoSesion.NSS);
                            DatosPersonaNSS.Add(_appModel.InfoSesion.CURP);
                            DatosPersonaNSS.Add(_appModel.InfoSesion.Correo);
                            // Both branches call Validaciones with haslogin true and NSS false.
                            // This selects the MisCitas mode and shows the service's own error
                            // messages.
                            master.menuPage.Menu.ItemsSource = new MenuListData(true);
                            if(!string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                            {
                                master.menuPage.Menu.ItemsSource = new MenuListData(true);
                                // Validaciones runs synchronously up to its first await, which
                                // includes TimeOutTask reading the DatosPersonaNSS field. That is
                                // why the field can be reset right after this call without
                                // affecting the request.
                                Validaciones(DatosPersonaNSS, true, false);
                            }
                            else
                            {
                                Validaciones(DatosPersonaNSS, true, false);
                            }
                            DatosPersonaNSS = new List<string>();
                        }
                        else if (personaNSS?.descripcion != null && (personaNSS.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP") ||
                         personaNSS.descripcion.ToUpper().Contains("LA PERSONA NO CUENTA CON NSS")))
                        {
                            PromptResult Result = new PromptResult(true, "");
                            // MaxLength 10 together with the length check in OnTextChanged means
                            // the prompt is valid only with exactly 10 characters.
                            Result = await Dialogs.PromptAsync(new PromptConfig
                            {
                                Title = "Aviso",
                                OkText = "Continuar",
                                CancelText = "Cancelar",
                                Message = "Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu Subdelegación. Más información al 01 800 000 00 00.\n\nSi conoces tu NSS ingrésalo a continuación:",
                                MaxLength = 10,
                                InputType = InputType.NumericPassword,
                                OnTextChanged = args => { args.IsValid = args.Value.Length >= 10; }
                            });
                            if (Result.Ok)
                            {
                                DatosPersonaNSS.Add(Result.Text);
                                DatosPersonaNSS.Add(CURP);
                                DatosPersonaNSS.Add(CorreoElectronico);
                                // The manually entered NSS takes position 0. Passing haslogin
                                // false and NSS true selects the MisCitasNSS mode and the generic
                                // inconsistency message in Validaciones.
                                Validaciones(DatosPersonaNSS, false, true);
                                DatosPersonaNSS = new List<string>();
                            }
                            else
                            {
                                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                            }
                        }
                        else
                        {
                            // A null response, or a response without a description, shows the
                            // fallback "temporarily unavailable" text.
                            Utils.ShowMessageAsync(personaNSS?.descripcion ?? "Servicio temporalmente no disponible. Intenta más tarde.");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        }
                    }
                });
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// The change notification uses the literal property name, so the string must stay equal to
        /// the name for bindings to update.
        /// </summary>
        public string CURP
        {
            get
            {
                return m_CURP;
            }
            set
            {
                m_CURP = value;
                OnPropertyChanged("CURP");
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
                OnPropertyChanged("CorreoElectronico");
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
                OnPropertyChanged("IsRunning");
            }
        }
        /// <summary>
        /// Only the first ten characters of the NSS are sent. If entry 0 is shorter than that,
        /// Substring throws inside this task. Validaciones then sees the fault when it reads
        /// Result, and the error ends in its catch block.
        /// </summary>
        async Task<RespuestaValidity> TimeOutTask()
        {
            var rv = await ServiceClient.ValidityAsync(DatosPersonaNSS[0].Substring(0, 10));
            return rv;
        }

        /// <summary>
        /// Arguments are haslogin, which chooses between the service message and a fixed text and
        /// sets the menu mode, and NSS, which chooses the MisCitasNSS page mode. The method is
        /// async void, so callers can't await it; it manages page state itself and ends in Waiting.
        /// </summary>
        public async void Validaciones(List<string> DatosPersonaNSS, bool haslogin, bool NSS)
        {
            // These flags are set inside the continuation and read in the finally block. noData
            // means the 20-second limit passed first; respNull means the service returned null.
            bool noData = false;
            bool respNull = false;
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            try
            {
                RespuestaValidity rv = new RespuestaValidity();
                if (DatosPersonaNSS[0] != null)
                {
                    var cts = new CancellationTokenSource();
                    var taskrv = TimeOutTask();

                    // WhenAny finishes when either the service call or the 20000 ms delay ends,
                    // and the continuation then checks which one it was. If taskrv faulted,
                    // reading Result throws, the continuation's task faults, and the await
                    // rethrows into the catch block.
                    await Task.WhenAny(taskrv, Task.Delay(20000, cts.Token)).ContinueWith(t =>
                    {
                        if (taskrv.IsCompleted == false)
                            noData = true;
                        else
                        {
                            if (taskrv.Result != null)
                                rv = taskrv.Result;
                            else
                                respNull = true;
                        }
                    });

                    // Only a response with a respuesta body is examined. Otherwise nothing is
                    // shown here, and the flags decide in finally.
                    if (rv.respuesta != null)
                    {
                        // Error codes are checked in this order: "2" means no assigned clinic, "1"
                        // means a lookup failure, and the status and AgregadoMedico check comes
                        // last.
                        if (rv.codigoError != "2")
                        {
                            if (rv.codigoError != "1")
                            {
                                // Valid only when status is true and the first character of
                                // AgregadoMedico is "1" or "5". For example, "1A" passes and "3A"
                                // falls through to the error branches.
                                if (rv.respuesta.status && (rv.AgregadoMedico.Substring(0, 1) == "1" ||
                                    rv.AgregadoMedico.Substring(0, 1) == "5"))
                                {
                                    _appModel.EsVigente = rv;
                                    // The consultation date is set to today before saving.
                                    _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                                    _localStorage.SaveLocalData(_appModel);
                                    // With no beneficiarios, the saved citas are cleared and
                                    // MisCitasPage opens directly with the email from entry 2.
                                    // Otherwise ObtenerCitasPage opens.
                                    if (rv.beneficiarios.Count == 0)
                                    {
                                        _appModel.Citas = new MisCitas();
                                        _appModel.misCitas = new Citas();
                                        _localStorage.SaveLocalData(_appModel);
                                        if (!NSS)
                                            await _navigation.PushAsync(new MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, false, DatosPersonaNSS[2]));
                                        else
                                            await _navigation.PushAsync(new MisCitasPage(AppEnumerators.ModoLogin.MisCitasNSS, true, false, DatosPersonaNSS[2]));
                                    }
                                    else
                                    {
                                        if (!NSS)
                                            await _navigation.PushAsync(new ObtenerCitasPage(AppEnumerators.ModoLogin.MisCitas));
                                        else
                                            await _navigation.PushAsync(new ObtenerCitasPage(AppEnumerators.ModoLogin.MisCitasNSS));
                                    }
                                }
                                else if(rv.codigoError == "10051")
                                {
                                    Utils.ShowMessageAsync(rv.mensajeError);
                                }
                                else
                                {
                                    // With a login, the service's mensajeError is shown. Without
                                    // one, a fixed message sends the user to the Unidad de
                                    // Medicina Familiar.
                                    if (haslogin)
                                    {
                                        Utils.ShowMessageAsync(rv.mensajeError);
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
                                // Before returning to HomePage, the menu is rebuilt for the
                                // current login mode.
                                master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                                await _navigation.PushAsync(new HomePage());
                            }
                        }
                        else
                        {
                            if (haslogin)
                            {
                                Utils.ShowMessageAsync("No tienes clínica asignada. Realiza el trámite Alta de Clínica por este medio para continuar.");
                            }
                            else
                                Utils.ShowMessageAsync(rv.mensajeError);

                            master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                            await _navigation.PushAsync(new HomePage());
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including a faulted service task, is reported as a slow server
                // and returns the user to HomePage.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                await _navigation.PushAsync(new HomePage());
            }
            finally
            {
                // The timeout and null-response outcomes are handled here, after the try block, so
                // each one shows its own message and returns to HomePage.
                if (noData == true)
                {
                    Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                    master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                    await _navigation.PushAsync(new HomePage());
                }
                else if (respNull == true)
                {
                    Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                    master.menuPage.Menu.ItemsSource = new MenuListData(haslogin);
                    await _navigation.PushAsync(new HomePage());
                }
            }
            // Page state goes back to Waiting on every path that doesn't throw out of the finally
            // block.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
    }
}
