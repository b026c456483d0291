/*
 * Runs a login screen that takes a CURP and an email, checks them locally and routes the user
 * through several remote services. The user ends on a registration page, a welcome page or a page
 * chosen by NavegacionCHKT. Login first asks LoginValidacionArco whether the pair is already
 * known. Otherwise it checks length and regex format, reads the age from the birth date inside the
 * CURP, and takes one of two service paths split at age 19. Both paths write person data into the
 * AppModel loaded in Setup and persist it through ILocalStorage, while App.global carries person
 * and patient objects between methods. The older-user path hands off to PacienteCHKT, which
 * continues into DatosBusqueda and RegistraNum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Classes.CHKTFase4;
using static PelbeRen.Classes.Enumerators;
using PelbeRen.Classes.Menu;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKT;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels
{
    /// <summary>
    /// View model bound to the login page. The curp and email properties normalise input as it is
    /// typed, and LoginCommand starts the whole validation and service chain.
    /// </summary>
    public class ChktLoginPageViewModel : ObservableObject
    {
        public ICommand LoginCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        public ICommand ClickCommand { get; set; }
        INavigation inavigation;
        /// <summary>
        /// Cast at construction time, so the application's MainPage must already be a MasterPage
        /// when this view model is created, or an InvalidCastException is thrown. It is used to
        /// replace the side menu's items after a successful lookup.
        /// </summary>
        MasterPage master = (MasterPage)Application.Current.MainPage;
        ILocalStorage ilocalStorage;
        /// <summary>
        /// Session data loaded from ILocalStorage in Setup. It is mutated in place by every login
        /// branch and saved back after each change.
        /// </summary>
        ChktLocalStorageData localData;
        AppModel _appModel;
        private string curp_vm = "";
        private string email_vm = "";
        private bool IsRunning_vm;
        /// <summary>
        /// Whole years of age set by calcularEdad. Login reads it right after that call to choose
        /// between the two service paths.
        /// </summary>
        int edad;
        public string curp
        {
            get { return curp_vm; }
            set
            {
                // Input longer than 18 characters is ignored and the stored value is kept.
                // Accepted input is upper-cased, for example "abcd050312" is stored as
                // "ABCD050312".
                if (value.Length <= 18)
                {
                    curp_vm = value.ToUpper();
                }
                // Raised even when the value was rejected, so a bound entry re-reads the getter
                // and shows the stored, unchanged text instead of the over-long input.
                OnPropertyChanged("curp");
            }
        }
        public string email
        {
            get { return email_vm; }
            set
            {
                // Same pattern as curp with a 50-character cap, but lower-cased. The regex check
                // in Login also ignores case.
                if (value.Length <= 50)
                {
                    email_vm = value.ToLower();
                }
                OnPropertyChanged("email");
            }
        }
        /// <summary>
        /// Checker whose ValidaResgistroArco result decides, before any local validation, whether
        /// Login can skip straight to the home page.
        /// </summary>
        LoginValidacionArco res = new LoginValidacionArco();
        /// <summary>
        /// Bound to a busy indicator. Login sets it to true only once both fields pass validation,
        /// and the error and reset branches set it back to false.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return IsRunning_vm;
            }
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged("IsRunning");
            }
        }
        /// <summary>
        /// Logs the screen view to analytics, then runs Setup before building the navigation
        /// commands, so inavigation is assigned before either command can run.
        /// </summary>
        public ChktLoginPageViewModel(INavigation navigation, IUserDialogs dialogs) : base(dialogs)
        {
            // The null-conditional call skips the event when no IAnalyticsService is registered on
            // the platform, while the Firebase calls below run unconditionally.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Login");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Login", "Page");
            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 27},
                { ParameterName.ItemName, "CHKT_Login"},
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            Setup(navigation);
            // Pushes the home page and then clears the earlier pages from the stack, so back
            // navigation cannot return to this login screen.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            ClickCommand = new Command(async () =>
            {
                await navigation.PushAsync(new ChktAvisoPrivacidadPage());
            });
        }
        /// <summary>
        /// Stores the navigation object, creates LoginCommand and loads the saved AppModel that the
        /// rest of the class edits and saves.
        /// </summary>
        void Setup(INavigation navigation)
        {
            inavigation = navigation;
            LoginCommand = new Command(Login);
            
            ilocalStorage = DependencyService.Get<ILocalStorage>();
            _appModel = ilocalStorage.ReadLocalData();
            // The fields are prefilled only when a stored session has both a CURP and an email.
            // The assignment goes through the setters, so the 18 and 50 character limits and the
            // case rules apply to stored values too.
            if (_appModel != null && _appModel.InfoSesion != null && !String.IsNullOrEmpty(_appModel.InfoSesion.CURP) && !String.IsNullOrEmpty(_appModel.InfoSesion.Correo))
            {
                curp = _appModel.InfoSesion.CURP;
                email = _appModel.InfoSesion.Correo;
            }
        }
        /// <summary>
        /// async void command handler. It sets the page to Processing, then either leaves for the
        /// home page or runs validation and the service chain, with most end branches returning the
        /// page to Waiting. Exceptions raised in the awaited calls are handled by the catch at the
        /// end.
        /// </summary>
        async void Login()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            // A result of 1 short-circuits everything below: no format checks, no age split and no
            // session updates happen on this path.
            if (await res.ValidaResgistroArco(curp, email) == 1)
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(inavigation);
            }
            else
            {
                try
                {
                    // The backing fields are tested, so the check sees the normalised,
                    // length-limited values that the setters stored.
                    if (!String.IsNullOrEmpty(curp_vm) && !String.IsNullOrEmpty(email_vm))
                    {
                        // Email pattern, matched below with IgnoreCase. A quoted local part or an
                        // IP literal in square brackets is also accepted.
                        string Expresionemail = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
                        // CURP pattern: four letters, six digits with month 01–12 and day 01–31, H
                        // or M, a two-letter code from the fixed list, three consonants, one
                        // alphanumeric character and a final digit, for 18 characters in all.
                        string Expresioncurp = @"^[A-Z]{4}[0-9]{2}(0[1-9]|1[0-2])(0[1-9]|1[0-9]|2[0-9]|3[0-1])[HM]{1}(AS|BC|BS|CC|CS|CH|CL|CM|DF|DG|GT|GR|HG|JC|MC|MN|MS|NT|NL|OC|PL|QT|QR|SP|SL|SR|TC|TS|TL|VZ|YN|ZS|NE)[B-DF-HJ-NP-TV-Z]{3}[0-9A-Z]{1}[0-9]{1}$";
                        if (String.IsNullOrEmpty(curp) && String.IsNullOrEmpty(curp_vm))
                        {
                            curp_vm = _appModel.InfoSesion.CURP;
                            curp = _appModel.InfoSesion.CURP;
                        }
                        if (String.IsNullOrEmpty(email) && String.IsNullOrEmpty(email_vm))
                        {
                            email_vm = _appModel.InfoSesion.Correo;
                            email = _appModel.InfoSesion.Correo;
                        }
                        // Both matches have a 300 ms timeout. A RegexMatchTimeoutException is
                        // handled by the catch block below.
                        bool validarEmail = Regex.IsMatch(email_vm, Expresionemail, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300));
                        bool validarcurp = Regex.IsMatch(curp_vm, Expresioncurp, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300));

                        // Global data is replaced before each attempt, so the catch block's test
                        // of personaCHKT only sees what this attempt fetched.
                        App.global = new ChktGlobalData();
                        // Checks run in order length, then CURP format, then email format, so only
                        // the first failure is shown to the user.
                        if (curp_vm.Length != 18)
                        {
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "El CURP debe contener 18 caracteres.", "Aceptar");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        }
                        else if (!validarcurp)
                        {
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "El formato del CURP es incorrecto.", "Aceptar");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        }
                        else if (!validarEmail)
                        {
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "El formato del correo electrónico es incorrecto.", "Aceptar");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        }
                        else
                        {
                            IsRunning = true;

                            // Characters 4 to 9 are the yyMMdd birth date that the regex already
                            // required to be digits with a valid month and day range. For example
                            // "ABCD050312..." gives "050312", read as 12 March 2005. A two-digit
                            // year is placed in a century by the invariant calendar's
                            // two-digit-year rule. A day such as 31 in a 30-day month passes the
                            // regex but fails here and lands in the catch.
                            DateTime fnacimiento = DateTime.ParseExact(curp.Substring(4, 6), "yyMMdd",
                                                       CultureInfo.InvariantCulture);
                            // The returned text is discarded. Only the side effect on edad and
                            // App.edad is used.
                            calcularEdad(fnacimiento, DateTime.Today);
                            // A user aged 19 or less takes the ChktLogin path. Older users take
                            // the path that looks up their NSS first.
                            if (edad <= 19)
                            {
                                // Service call for the younger path. The response carries a code,
                                // messages and a paciente object.
                                PacienteChkt respuesta = await ServiceClient.ChktLogin(curp, email);
                                // Entered when the response is present with a code other than
                                // "500", or when the code is null.
                                if (respuesta != null && respuesta.code != "500" || respuesta.code == null)
                                {
                                    // The NSS lookup, session update, daily validity check and
                                    // menu refresh run only when the service reported an NSS for
                                    // the patient. The response is stored and navigation happens
                                    // either way.
                                    if (respuesta.paciente.numNss != null)
                                    {
                                        App.global.personaCHKT = await ServiceClient.GetNSSAsync(curp, email);
                                        _appModel.InfoSesion.CURP = curp;
                                        _appModel.InfoSesion.Correo = email;
                                        _appModel.InfoSesion.NSS = App.global.personaCHKT.persona.nss;
                                        _appModel.InfoSesion.PersonaNombre = App.global.personaCHKT.persona.nombre + " " + App.global.personaCHKT.persona.primerApellido + " " + App.global.personaCHKT.persona.segundoApellido;
                                        _appModel.RespuestaPersona = new RespuestaPersona();
                                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                                        _appModel.RespuestaPersona.respuesta.persona = App.global.personaCHKT.persona;
                                        if (!String.IsNullOrEmpty(App.global.personaCHKT.persona.nss))
                                        {
                                            RespuestaValidity vig = new RespuestaValidity();
                                            // The validity service is queried at most once per
                                            // calendar day. fechaConsulta is only advanced when
                                            // the answer has status true, so a false answer leaves
                                            // the old date and the next login asks again.
                                            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
                                            {
                                                // Only the first ten characters of the stored NSS
                                                // are sent. A shorter NSS makes Substring throw,
                                                // which ends in the catch block.
                                                vig = await ServiceClient.ValidityAsync(_appModel.InfoSesion.NSS.Substring(0, 10));
                                                if (vig != null)
                                                {
                                                    if (vig.respuesta.status)
                                                    {
                                                        _appModel.EsVigente = vig;
                                                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                                                    }
                                                    // Saved whenever a response came back, even if the
                                                    // validity status was false and EsVigente was left
                                                    // unchanged.
                                                    ilocalStorage.SaveLocalData(_appModel);
                                                }
                                            }
                                        }
                                        // Replacing ItemsSource rebuilds the side menu from a new
                                        // MenuListData(true) so the menu reflects the logged-in
                                        // state.
                                        master.menuPage.Menu.ItemsSource = new MenuListData(true);
                                    }
                                    // The full ChktLogin response is persisted before navigating,
                                    // so the page picked by NavegacionCHKT can read it from
                                    // storage.
                                    _appModel.pacienteCHKT = respuesta;
                                    ilocalStorage.SaveLocalData(_appModel);
                                    Page pagina = NavegacionCHKT.Navegacion();
                                    await inavigation.PushAsync(pagina);
                                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                }
                                else
                                {
                                    // Failure path. A "500" response containing the known
                                    // data-inconsistency phrase gets a fixed explanatory message,
                                    // any other "500" shows the service's businessMessage, and any
                                    // other code shows reasonPhrase.
                                    if (respuesta.code == "500")
                                    {
                                        if (respuesta.businessMessage.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                                        {
                                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu subdelegación. Más información al 800 555 01 00", "Aceptar");
                                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                        }
                                        else
                                        {
                                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", respuesta.businessMessage, "Aceptar");
                                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                        }
                                    }
                                    else
                                    {
                                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", respuesta.reasonPhrase, "Aceptar");
                                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                    }
                                }
                            }
                            else
                            {
                                // Older-user path: the NSS lookup result decides between a full
                                // session with an NSS, a session without one, or an error message.
                                App.global.personaCHKT = await ServiceClient.GetNSSAsync(curp, email);//servicio para verificar si se tiene nss
                                // A present response with a non-empty NSS counts as insured.
                                // Anything else falls to the description-based branches below.
                                if (App.global.personaCHKT != null && !String.IsNullOrEmpty(App.global.personaCHKT.persona.nss))
                                {
                                    _appModel.InfoSesion.CURP = curp;
                                    _appModel.InfoSesion.Correo = email;
                                    _appModel.InfoSesion.NSS = App.global.personaCHKT.persona.nss;
                                    _appModel.InfoSesion.PersonaNombre = App.global.personaCHKT.persona.nombre + " " + App.global.personaCHKT.persona.primerApellido + " " + App.global.personaCHKT.persona.segundoApellido;
                                    _appModel.RespuestaPersona = new RespuestaPersona();
                                    _appModel.RespuestaPersona.respuesta = new ResPersona();
                                    _appModel.RespuestaPersona.respuesta.persona = App.global.personaCHKT.persona;
                                    // Saved before the validity check, so the new identity is
                                    // persisted even if the validity call throws.
                                    ilocalStorage.SaveLocalData(_appModel);
                                    if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                                    {
                                        RespuestaValidity vig = new RespuestaValidity();
                                        if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
                                        {
                                            vig = await ServiceClient.ValidityAsync(_appModel.InfoSesion.NSS.Substring(0, 10));
                                            if (vig != null)
                                            {
                                                if (vig.respuesta.status)
                                                {
                                                    _appModel.EsVigente = vig;
                                                    _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                                                }
                                                ilocalStorage.SaveLocalData(_appModel);
                                            }
                                        }
                                    }
                                    // PacienteCHKT is async void and not awaited. The lines after
                                    // it run as soon as its first await yields, and exceptions
                                    // thrown inside it do not reach this method's catch.
                                    PacienteCHKT();
                                    // The menu is refreshed here only when the person's status
                                    // flag is true, unlike the no-NSS branch below, which
                                    // refreshes it always.
                                    if (App.global.personaCHKT.persona.status)
                                    {
                                        master.menuPage.Menu.ItemsSource = new MenuListData(true);//para expediente CHKT
                                    }
                                }
                                else
                                {//no tiene nss   
                                    // Matched by substring on the upper-cased service description.
                                    // A person without an NSS still gets a saved session with name
                                    // and person data, then continues to the patient lookup.
                                    if (App.global.personaCHKT.descripcion.ToUpper().Contains("LA PERSONA NO CUENTA CON NSS"))
                                    {
                                        _appModel.InfoSesion.CURP = curp;
                                        _appModel.InfoSesion.Correo = email;
                                        _appModel.InfoSesion.PersonaNombre = App.global.personaCHKT.persona.nombre + " " + App.global.personaCHKT.persona.primerApellido + " " + App.global.personaCHKT.persona.segundoApellido;
                                        _appModel.RespuestaPersona = new RespuestaPersona();
                                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                                        _appModel.RespuestaPersona.respuesta.persona = App.global.personaCHKT.persona;
                                        ilocalStorage.SaveLocalData(_appModel);
                                        PacienteCHKT();
                                        master.menuPage.Menu.ItemsSource = new MenuListData(true);//para expediente CHKT
                                    }
                                    else
                                    {
                                        // The same inconsistency phrase used in the younger path.
                                        // Here the message is shown but the flow continues instead
                                        // of stopping.
                                        if (App.global.personaCHKT.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                                        {
                                            Utils.ShowMessage("Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu subdelegación. Más información al 800 555 01 00");
                                            _appModel.InfoSesion.CURP = curp;
                                            _appModel.InfoSesion.Correo = email;
                                            // The NSS, name and person are cleared so that later
                                            // checks on InfoSesion.NSS skip the insured-only menu
                                            // refresh. The user still continues to the patient lookup.
                                            _appModel.InfoSesion.NSS = "";
                                            _appModel.InfoSesion.PersonaNombre = "";
                                            _appModel.RespuestaPersona = new RespuestaPersona();
                                            ilocalStorage.SaveLocalData(_appModel);
                                            PacienteCHKT();
                                            master.menuPage.Menu.ItemsSource = new MenuListData(true);//para expediente CHKT
                                        }
                                        else
                                        {
                                            // Any other description is shown as is and the form is
                                            // reset, without saving anything for this attempt.
                                            Utils.ShowMessage(App.global.personaCHKT.descripcion);
                                            IsRunning = false;
                                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Verifique que los campos de CURP y/o correo electrónico no se encuentren vacios.", "Aceptar");
                        IsRunning = false;
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                }
                catch
                {
                    // The generic unavailability message is shown when no service description was
                    // received. Otherwise a general error message is shown and the form is reset.
                    if (App.global.personaCHKT == null || String.IsNullOrEmpty(App.global.personaCHKT.descripcion))
                    {
                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                        IsRunning = false;
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Ocurrió un error al procesar la información, inténtalo más tarde.", "Aceptar");
                        IsRunning = false;
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                }


            }
        }
        /// <summary>
        /// Loads the patient's CURP into the backing field and turns the patient's notification
        /// status string into the matching NotificacionStatusEnum value on App.global.
        /// </summary>
        public void DatosBusqueda()
        {
            // Written to the backing field directly, so the setter's upper-casing and length limit
            // are bypassed and no change notification is raised.
            curp_vm = App.global.paciente.curp;
            string nssNum = App.global.paciente.nss;
            // The strings must match exactly, including case. An unknown or null status matches no
            // case and leaves App.global.status_notificacion as it was.
            switch (App.global.paciente.estatus_notificacion)
            {
                case "statusInicial":
                    App.global.status_notificacion = NotificacionStatusEnum.StatusInicial;
                    break;
                case "primeraVisita":
                    App.global.status_notificacion = NotificacionStatusEnum.PrimeraVisita;
                    break;
                case "programarCitaLaboratorio":
                    App.global.status_notificacion = NotificacionStatusEnum.ProgramarCitaLaboratorio;
                    break;
                case "citaLaboratorio":
                    App.global.status_notificacion = NotificacionStatusEnum.CitaLaboratorio;
                    break;
                case "segundaVisita":
                    App.global.status_notificacion = NotificacionStatusEnum.SegundaVisita;
                    break;
                case "programarCitaMedico":
                    App.global.status_notificacion = NotificacionStatusEnum.ProgramarCitaMedico;
                    break;
                case "citaMedico":
                    App.global.status_notificacion = NotificacionStatusEnum.CitaMedico;
                    break;
            }
        }
        /// <summary>
        /// Looks up the patient record for the current CURP and email. It either sends the user to
        /// registration or adopts the record and continues to RegistraNum. Started from Login
        /// without being awaited.
        /// </summary>
        public async void PacienteCHKT()
        {
            // An error flag in the response stops the flow with the unavailable-service message.
            ChktPaciente respuesta = await ChktServices.GetPaciente(curp, email);
            if (respuesta.error)
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                IsRunning = false;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            else
            {
                // A missing data object means no patient record exists. The current CURP and email
                // are copied onto App.global.paciente and the user is sent to registration.
                if (respuesta.data != null)
                {
                    // Taken together, the three branches below send the user to registration
                    // exactly when the record has neither an NSS nor a CURP, whatever the person's
                    // NSS. Otherwise the record is adopted.
                    if (String.IsNullOrEmpty(App.global.personaCHKT.persona.nss) && String.IsNullOrEmpty(respuesta.data.nss)
                        && String.IsNullOrEmpty(respuesta.data.curp))
                    {
                        App.global.paciente.curp = curp;
                        App.global.paciente.email = email;
                        if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            master.menuPage.Menu.ItemsSource = new MenuListData(true);
                        }
                        await inavigation.PushAsync(new ChktRegistroPage());
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    else
                    {
                        // The record has an NSS or a CURP and the person has no NSS: the record
                        // becomes the global and stored patient.
                        if ((!String.IsNullOrEmpty(respuesta.data.nss) || !String.IsNullOrEmpty(respuesta.data.curp))
                            && String.IsNullOrEmpty(App.global.personaCHKT.persona.nss))
                        {
                            // The same object is placed in App.global and in the AppModel, and
                            // setId is called on each with the record's own id before saving.
                            App.global.paciente = respuesta.data;
                            App.global.paciente.setId(respuesta.data.getId());
                            _appModel.paciente = App.global.paciente;
                            _appModel.paciente.setId(respuesta.data.getId());
                            ilocalStorage.SaveLocalData(_appModel);
                            if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                            {
                                master.menuPage.Menu.ItemsSource = new MenuListData(true);
                            }
                            // DatosBusqueda must run before RegistraNum so the notification status
                            // is set before the welcome page is pushed.
                            DatosBusqueda();
                            RegistraNum();
                        }
                        else
                        {
                            // The record is empty but the person has an NSS: treated like a new
                            // patient and sent to registration.
                            if (String.IsNullOrEmpty(respuesta.data.nss) && String.IsNullOrEmpty(respuesta.data.curp) && !String.IsNullOrEmpty(App.global.personaCHKT.persona.nss))
                            {
                                App.global.paciente.curp = curp;
                                App.global.paciente.email = email;
                                if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                                {
                                    master.menuPage.Menu.ItemsSource = new MenuListData(true);
                                }
                                await inavigation.PushAsync(new ChktRegistroPage());
                                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                            }
                            else
                            {
                                // Remaining case, where both the person and the record carry an
                                // identifier: the record is adopted the same way as above.
                                App.global.paciente = respuesta.data;
                                App.global.paciente.setId(respuesta.data.getId());
                                _appModel.paciente = App.global.paciente;
                                _appModel.paciente.setId(respuesta.data.getId());
                                ilocalStorage.SaveLocalData(_appModel);
                                if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                                {
                                    master.menuPage.Menu.ItemsSource = new MenuListData(true);
                                }
                                DatosBusqueda();
                                RegistraNum();
                            }
                        }
                    }
                }
                else
                {
                    // Copies the entered values onto the existing global patient object, which the
                    // registration page starts from.
                    App.global.paciente.curp = curp;
                    App.global.paciente.email = email;
                    if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                    {
                        master.menuPage.Menu.ItemsSource = new MenuListData(true);
                    }
                    await inavigation.PushAsync(new ChktRegistroPage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            }
        }
        /// <summary>
        /// Last step of the patient path: refreshes the menu for insured users, fetches the
        /// registration data for the stored CURP, keeps any phone number it returns and opens the
        /// welcome page.
        /// </summary>
        public async void RegistraNum()
        {
            if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                master.menuPage.Menu.ItemsSource = new MenuListData(true);
            }
            // Uses the CURP saved in the session rather than the field. Both hold the same value
            // by this point, because every branch that reaches here stored curp first.
            ValidaResgistro respuesta = await ServiceClient.ValidaResgistro(_appModel.InfoSesion.CURP);

            // An empty phone number leaves any previously stored numTel in place and skips the
            // extra save.
            if (!String.IsNullOrEmpty(respuesta.numTelefono))
            {
                _appModel.InfoSesion.numTel = respuesta.numTelefono;
                ilocalStorage.SaveLocalData(_appModel);
            }
            // The welcome page is pushed on every path through this method, whether or not a phone
            // number was found.
            await inavigation.PushAsync(new ChktBienvenidaPage(false));
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
        /// <summary>
        /// Computes age from a birth date to today, storing whole years in edad and App.edad and
        /// returning a years-and-months text. For example, birth 20 May 2010 and today 10 March
        /// 2024 give ytd 14 and mtd −2, so ytd becomes 13. Then mtd becomes 10, then 9 because day
        /// 10 is before day 20, and 9 % 12 is 9, giving 13 years and 9 months.
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            var ytd = hoy.Year - fnacimiento.Year;
            var mtd = hoy.Month - fnacimiento.Month;
            // A year is subtracted when this year's birthday has not yet come, either because of
            // an earlier month or the same month with an earlier day.
            if (mtd < 0 || (mtd == 0 && hoy.Day < fnacimiento.Day))
            {
                ytd--;
            }

            // Adding 12 keeps the month difference non-negative before the day adjustment. The
            // modulo below brings it back to the range 0–11.
            mtd = (12 + mtd);

            if (hoy.Day < fnacimiento.Day)
            {
                mtd--;
            }

            // For example, the same month and day as the birth date gives mtd 0, then 12, and 12 %
            // 12 is 0 months.
            mtd = mtd % 12;


            string addYear = ytd == 1 ? " año " : " años ";
            string addMonth = mtd == 1 ? " mes " : " meses";
            // The whole-year count is also published as a string on App.edad for use outside this
            // view model.
            edad = ytd;
            App.edad = ytd.ToString();
            return ytd + addYear + mtd + addMonth;


        }
    }
}
