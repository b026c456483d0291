/*
 * Builds the app's drawer shell: a menu page on the side and a detail area whose page is swapped
 * each time a menu entry is tapped. The constructor loads the stored AppModel, creating and saving
 * one if none exists, and builds the logged-in or logged-out menu depending on whether a session
 * NSS is stored. Each selection runs NavigateTo, which re-reads the stored model, branches on the
 * entry's title, may call remote services, saves results back through ILocalStorage and then sets
 * a new NavigationPage as Detail. Helpers reset the session, refresh appointments, check validity
 * with a result cached for the day, and derive an age from the CURP.
 */
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Classes.Menu;
using PelbeRen.Constants;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages.CitaMedica;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    #region prod
    /// <summary>
    /// Owns the shared menuPage and the cached _localStorage/_appModel pair. Every navigation
    /// replaces Detail with a fresh NavigationPage, so no back stack survives from one menu choice
    /// to the next.
    /// </summary>
    public class MasterPage : MasterDetailPage
    {
        /// <summary>
        /// Public so that code holding Application.Current.MainPage can reach the menu list, as the
        /// logout branch does when it swaps the list's items.
        /// </summary>
        public MenuPage menuPage;
        public List<string> DatosPersonaNSS = new List<string>();
        /// <summary>
        /// Storage service and its last loaded model. Most methods fetch both again before use, so
        /// each action works on the latest saved copy rather than on what the constructor read.
        /// </summary>
        ILocalStorage _localStorage;
        AppModel _appModel;
        /// <summary>
        /// Set back to false when logout is declined; while it is false, the logout entry asks for
        /// confirmation.
        /// </summary>
        bool _Confirm;
        Type typePage;
        public MasterPage()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            Appearing += (object sender, EventArgs e) =>
            {
            };
            ///guarda localstorafe
            if (_appModel == null)
            {
                // ReadLocalData returned nothing, for example on a first run. A fresh model is
                // stored at once so that later reads find one.
                _appModel = new AppModel();
                _localStorage.SaveLocalData(_appModel);
            }

            // Ensures the available-appointments list exists in memory. This change is not saved
            // here, so storage keeps the old value until something else saves the model.
            if (_appModel.misCitas.listaDisponibles == null)
            {
                _appModel.Citas = new MisCitas();
                _appModel.misCitas.listaDisponibles = new List<MisCitas>();
            }

            // A stored session NSS counts as logged in. The menu is then built with login=true;
            // otherwise it gets the logged-out entries.
            if (!string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                menuPage = new MenuPage(true);
            }
            else
            {
                menuPage = new MenuPage(false);

            }
            // Every tap goes through NavigateTo. The cast yields null for a selection that is not
            // a MasterPageItem, and NavigateTo ignores null.
            menuPage.Menu.ItemSelected += (sender, e) => NavigateTo(e.SelectedItem as MasterPageItem);

            Master = menuPage;
            // Starts on the home page wrapped in a NavigationPage, the same wrapping every later
            // detail page gets.
            Detail = new NavigationPage(new HomePage());
        }

        /// <summary>
        /// Age in whole years from the last calcularEdad call. The CHKT branch compares this field,
        /// not the returned text, against its age limits.
        /// </summary>
        int edad = 0;

        /// <summary>
        /// Runs for each menu selection, including the null that arrives when the selection is
        /// cleared at the end of this method. Being async void, it cannot be awaited by the event
        /// that calls it.
        /// </summary>
        async void NavigateTo(MasterPageItem menu)
        {
            // Reloads the model so that each branch sees what was last saved, not the copy kept
            // from construction.
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // Clearing SelectedItem below raises ItemSelected again with null; returning here
            // stops that second event from navigating.
            if (menu == null)
                return;
            Page displayPage = null;

            // Entries are matched by their visible title text, so a menu item whose title matches
            // none of these strings falls through to the generic TargetType branch at the end.
            if (menu.Title == "Cerrar sesión")
            {
                if (!_Confirm)
                {
                    // Only on Aceptar is the session cleared. CerrarSesion writes a blank model,
                    // then the menu is switched to the logged-out list through the main page,
                    // which must be this MasterPage for the cast to succeed.
                    bool ok = await DisplayAlert("DRARONO Digital", "¿Estás seguro de cerrar tu sesión?", "Aceptar", "Cancelar");

                    if (ok)
                    {
                        this.CerrarSesion();
                        ((MasterPage)Application.Current.MainPage).menuPage.Menu.ItemsSource = new MenuListData(false);
                        Detail = new NavigationPage(new HomePage());
                    }
                    else
                        _Confirm = false;
                }

            }
            //CHKTINICIO
            else if (menu.Title == "CHKT")
            {
                _localStorage = DependencyService.Get<ILocalStorage>();
                _appModel = _localStorage.ReadLocalData();

                // First case: there is neither a session NSS nor a stored patient CURP. The
                // session and patient are blanked and saved before the CHKT login page opens, so
                // that page starts with no leftover identity.
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS) && string.IsNullOrEmpty(_appModel.paciente.curp))
                {
                    _appModel.InfoSesion = new Sesion();
                    _appModel.paciente = new Paciente();
                    _localStorage.SaveLocalData(_appModel);
                    displayPage = (Page)Activator.CreateInstance(typeof(ChktLoginPage));
                    Detail = new NavigationPage(displayPage);
                }
                else
                if (string.IsNullOrEmpty(_appModel.paciente.nss))
                {
                    // Characters 4 to 9 of the session CURP are read as yyMMdd. Under the
                    // invariant culture's two-digit-year rule, a year part of 05 becomes 2005 and
                    // 99 becomes 1999. A CURP shorter than 10 characters, or one with non-digits
                    // there, makes this throw.
                    DateTime fechaNacimiento = DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6),
                                  "yyMMdd",
                                  System.Globalization.CultureInfo.InvariantCulture);
                    // Called for its side effect: it stores the age in the edad field, which the
                    // next condition reads.
                    string Edad = calcularEdad(fechaNacimiento, DateTime.Today);
                    if(edad <= 19)
                    {
                        // A returned patient is stored, and the CHKT navigation root from
                        // NavegacionCHKT becomes the detail page. A null result only shows an
                        // alert and leaves the current page in place.
                        PacienteChkt pacienteChktApple = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        if (pacienteChktApple != null)
                        {
                            _appModel.pacienteCHKT = pacienteChktApple;
                            _localStorage.SaveLocalData(_appModel);
                            var binding = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                            displayPage = binding;
                            Detail = new NavigationPage(displayPage);
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                        }
                    }
                    else
                    {
                        // Older users have three outcomes. No response, or a response without
                        // data, shows the unavailable alert. Data with an empty CURP means the
                        // user is not registered and opens registration. Otherwise the returned
                        // record is used.
                        ChktPaciente paciente = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        if (paciente != null)
                        {
                            if (paciente.data != null)
                            {
                                if (string.IsNullOrEmpty(paciente.data.curp))
                                {
                                    // Registration starts from a new global holder that carries
                                    // the person data from the stored RespuestaPersona, with the
                                    // patient CURP and e-mail prefilled from the session.
                                    App.global = new ChktGlobalData();
                                    App.global.personaCHKT = _appModel.RespuestaPersona.respuesta;
                                    _appModel.paciente.curp = _appModel.InfoSesion.CURP;
                                    _appModel.paciente.email = _appModel.InfoSesion.Correo;
                                    _localStorage.SaveLocalData(_appModel);
                                    displayPage = (Page)Activator.CreateInstance(typeof(ChktRegistroPage));
                                    Detail = new NavigationPage(displayPage);
                                }
                                else
                                {
                                    // The record from the service replaces the stored patient and
                                    // is saved before DatosBusqueda reads its notification status.
                                    // App.global must be created first, because DatosBusqueda
                                    // writes into it.
                                    _appModel.paciente = paciente.data;
                                    _appModel.paciente.setId(paciente.data.getId());
                                    _localStorage.SaveLocalData(_appModel);
                                    App.global = new ChktGlobalData();
                                    DatosBusqueda();
                                    // ChktBienvenidaPage is built through its constructor that
                                    // takes a bool, here passed false.
                                    displayPage = (Page)Activator.CreateInstance(typeof(ChktBienvenidaPage), false);
                                    Detail = new NavigationPage(displayPage);
                                }
                            }
                            else
                            {
                                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                            }
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(_appModel.paciente.nss) || !string.IsNullOrEmpty(_appModel.paciente.curp))
                {
                    DateTime fechaNacimiento = DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6),
                                  "yyMMdd",
                                  System.Globalization.CultureInfo.InvariantCulture);
                    string Edad = calcularEdad(fechaNacimiento, DateTime.Today);
                    if (edad >= 15 && edad <= 19)
                    {
                        PacienteChkt pacienteChkt = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        if (pacienteChkt != null)
                        {
                            _appModel.pacienteCHKT = pacienteChkt;
                            _localStorage.SaveLocalData(_appModel);
                            var binding = Classes.CHKTFase4.NavegacionCHKT.Navegacion();

                            displayPage = binding;
                            Detail = new NavigationPage(displayPage);
                        }
                        else
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                        }
                    }
                    else
                    {
                        // Unlike the second case, a missing response does not stop navigation: the
                        // stored patient is kept as it is, and the welcome page still opens.
                        ChktPaciente paciente = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        if (paciente != null && paciente.data != null)
                        {
                            _appModel.paciente = paciente.data;
                            _appModel.paciente.setId(paciente.data.getId());
                            _localStorage.SaveLocalData(_appModel);
                        }

                        App.global = new ChktGlobalData();
                        DatosBusqueda();
                        displayPage = (Page)Activator.CreateInstance(typeof(ChktBienvenidaPage), false);
                        Detail = new NavigationPage(displayPage);
                    }
                }
                else
                {
                    Utils.ShowMessage("Presentas una incosistencia de datos.");
                }

            }
            //CHKTFIN
            else if (menu.Title == "Mis citas")
            {
                _localStorage = DependencyService.Get<ILocalStorage>();
                _appModel = _localStorage.ReadLocalData();
                // The list holds four entries: the login mode, two flags, and the session e-mail
                // or an empty string. The pages below receive only the first entry, the MisCitas
                // mode.
                List<object> parametersMisCitas = new List<object>();
                parametersMisCitas.Add(AppEnumerators.ModoLogin.MisCitas);
                parametersMisCitas.Add(true);
                parametersMisCitas.Add(false);
                if(!String.IsNullOrEmpty(_appModel.InfoSesion.Correo)){
                    parametersMisCitas.Add(_appModel.InfoSesion.Correo);
                }else{
                    parametersMisCitas.Add("");
                }

                // Without a session NSS, the user is first sent to the CURP lookup page in
                // MisCitas mode.
                if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    bool noData = false;
                    bool respNull = false;
                    RespuestaValidity __respuestaValidity = new RespuestaValidity();
                    // Validity is fetched or taken from the cache by TimeOutTask, raced against a
                    // 25000 ms delay. If the delay wins, noData is set and __respuestaValidity
                    // stays a blank object. The fetch keeps running, but its result is not read
                    // here.
                    CancellationTokenSource cancellation = new CancellationTokenSource();
                    var TimeOutTask = this.TimeOutTask();
                    await Task.WhenAny(new Task[] { TimeOutTask, Task.Delay(25000, cancellation.Token) })
                                .ContinueWith(task =>
                                {
                                    if (!TimeOutTask.IsCompleted)
                                    {
                                        noData = true;
                                        return;
                                    }
                                    if (TimeOutTask.Result == null)
                                    {
                                        respNull = true;

                                        return;
                                    }
                                    __respuestaValidity = TimeOutTask.Result;
                                    return;
                                });


                    // Only a response with a respuesta is stored, stamped with today's date so
                    // that TimeOutTask reuses it for the rest of the day. After a timeout or a
                    // null result, the older stored validity stays.
                    if(__respuestaValidity.respuesta != null)
                    {
                        _appModel.EsVigente = __respuestaValidity;
                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                        _localStorage.SaveLocalData(_appModel);
                    }

                    // If appointments are stored, MisCitasPage opens. With none stored,
                    // MisCitasPage opens when the validity lists no beneficiaries, and
                    // ObtenerCitasPage in MisCitas mode opens otherwise. The beneficiary check
                    // reads the stored EsVigente, which after a timeout is an earlier one.
                    if (_appModel.misCitas.listaDisponibles == null || _appModel.misCitas.listaDisponibles.Count == 0)
                    {
                        if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                        {
                            displayPage = (Page)Activator.CreateInstance(typeof(MisCitasPage));
                            Detail = new NavigationPage(displayPage);
                        }
                        else
                        {
                            displayPage = (Page)Activator.CreateInstance(typeof(ObtenerCitasPage), parametersMisCitas[0]);
                            Detail = new NavigationPage(displayPage);
                        }
                    }
                    else
                    {
                        displayPage = (Page)Activator.CreateInstance(typeof(MisCitasPage));
                        Detail = new NavigationPage(displayPage);
                    }
                }
                else
                {
                    displayPage = (Page)Activator.CreateInstance(typeof(AltaCambioUMF.ConsultaCURPPage), parametersMisCitas[0]);
                    Detail = new NavigationPage(displayPage);
                }
            }
            else if (menu.Title == "Cartilla")
            {
                // Without an NSS, the user goes to the CURP lookup in Carnet mode. With an NSS,
                // AgendarCitaPage gets three arguments: the mode, a list holding NSS, CURP and
                // e-mail in that order, and Acceso.Carnet.
                List<object> parameters = new List<object>();
                parameters.Add(AppEnumerators.ModoLogin.Carnet);

                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    displayPage = (Page)Activator.CreateInstance(typeof(AltaCambioUMF.ConsultaCURPPage), parameters[0]);
                    Detail = new NavigationPage(displayPage);
                }
                else
                {
                    List<string> datosPersonaWithTrab = new List<string>();
                    datosPersonaWithTrab.Add(_appModel.InfoSesion.NSS);
                    datosPersonaWithTrab.Add(_appModel.InfoSesion.CURP);
                    datosPersonaWithTrab.Add(_appModel.InfoSesion.Correo);

                    parameters.Add(datosPersonaWithTrab);
                    parameters.Add(AppEnumerators.Acceso.Carnet);

                    // Awaited before the page is built, so the refreshed citasCarnet for request
                    // type "1" is already saved when AgendarCitaPage is created.
                    await this.ObtenerCitas();

                    displayPage = (Page)Activator.CreateInstance(typeof(AgendarCitaPage), parameters[0], parameters[1], parameters[2]);
                    Detail = new NavigationPage(displayPage);
                }
            }
            else if (menu.Title == "Cuestionario y permiso COVID-19")
            {
                // Each web entry from here on opens WebViewPage with a fixed address.
                // CreateInstance picks the constructor that takes one string.
                List<object> url = new List<object>();
                url.Add("https://testcoronavirus.example/covid19");

                displayPage = (Page)Activator.CreateInstance(typeof(COVID.WebViewPage), url[0]);
                Detail = new NavigationPage(displayPage);
            }
            else if (menu.Title == "Incapacidad por Maternidad")
            {
                List<object> url = new List<object>();
                url.Add("https://tspi.example/maternidad-web-movil/incapacidad/registro");

                displayPage = (Page)Activator.CreateInstance(typeof(COVID.WebViewPage), url[0]);
                Detail = new NavigationPage(displayPage);
            }
            else if (menu.Title == "Infórmate de tu familiar")
            {
                List<object> url = new List<object>();
                url.Add("https://infofamiliarcovid.example/infcovid-movil");

                displayPage = (Page)Activator.CreateInstance(typeof(COVID.WebViewPage), url[0]);
                Detail = new NavigationPage(displayPage);
            }
            else if (menu.Title == "Calculadora de complicación COVID-19")
            {
                List<object> url = new List<object>();
                url.Add("https://covid-calculadora.example/covid-calculadora/indexApp.html");

                displayPage = (Page)Activator.CreateInstance(typeof(COVID.WebViewPage), url[0]);
                Detail = new NavigationPage(displayPage);
            }
            else if (menu.Title == "Licencia 140 Bis")
            {
                List<object> url = new List<object>();
                url.Add("https://tspi.example/licencia-140-bis-web/acceso");

                displayPage = (Page)Activator.CreateInstance(typeof(COVID.WebViewPage), url[0]);
                Detail = new NavigationPage(displayPage);
            }
            else if (menu.Title == "RPCI")
            {
                // RPCI arguments are the mode, Acceso.Normal, true and false. The lookup page
                // receives the first two; the report page receives only the last one, false.
                List<object> parametersMisCitas = new List<object>();
                parametersMisCitas.Add(AppEnumerators.ModoLogin.RPCI);

                parametersMisCitas.Add(AppEnumerators.Acceso.Normal);
                parametersMisCitas.Add(true);
                parametersMisCitas.Add(false);

                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    // With no NSS, the user goes to the CURP lookup in RPCI mode with normal
                    // access.
                    displayPage = (Page)Activator.CreateInstance(typeof(AltaCambioUMF.ConsultaCURPPage), parametersMisCitas[0], parametersMisCitas[1]);
                }
                else
                {
                    // The subscription check receives the full NSS, while the validity and
                    // appointment calls send only its first 10 characters.
                    PelbeRen.Entities.RECISuscrito modelReciSuscrito = await ServiceClient.ValidaSuscripcion(_appModel.InfoSesion.NSS);
                    if (modelReciSuscrito.suscrito)
                    {
                        displayPage = (Page)Activator.CreateInstance(typeof(RPCI.ReporteRPCIPage), parametersMisCitas[3]);
                    }
                    else
                    {
                        // The registration page opens only when the message matches this exact
                        // text; any other unsubscribed message leaves displayPage null, and the
                        // current page stays, as in the other RPCI entries.
                        if (modelReciSuscrito.message == "El trabajador no se encuentra suscrito al programa RECI")
                        {
                            displayPage = (Page)Activator.CreateInstance(typeof(RPCI.RegistroRPCIPage));
                        }
                    }
                }
                if (displayPage != null)
                    Detail = new NavigationPage(displayPage);
            }
            else if (menu.Title == "Registro de discapacidad")
            {
                // A new view model replaces any earlier one on every visit, so nothing from a
                // previous attempt carries over. The two session flags are always set opposite to
                // each other.
                App.censoDiscapacidadViewModel = new ViewModels.Discapacitados.CensoDiscapacidadViewModel();
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    App.censoDiscapacidadViewModel.ExisteSesionUsuario = false;
                    App.censoDiscapacidadViewModel.NoExisteSesionUsuario = true;
                    displayPage = (Page)Activator.CreateInstance(typeof(PelbeRen.Pages.Discapacitados.LoginModuloPage));
                    Detail = new NavigationPage(displayPage);
                }
                else
                {
                    App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;
                    App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                    App.censoDiscapacidadViewModel.CurpUsuarioSesion = _appModel.InfoSesion.CURP;
                    App.censoDiscapacidadViewModel.EmailUsuarioSesion = _appModel.InfoSesion.Correo;
                    // The full name joins the given name and both surnames with single spaces.
                    // RespuestaPersona.respuesta.persona must be loaded, and the NSS must have at
                    // least 10 characters for the Substring below.
                    App.censoDiscapacidadViewModel.NombreUsuarioSesion = _appModel.RespuestaPersona.respuesta.persona.nombre + " " + _appModel.RespuestaPersona.respuesta.persona.primerApellido +
                                                                            " " + _appModel.RespuestaPersona.respuesta.persona.segundoApellido;
                    App.censoDiscapacidadViewModel.NSS = _appModel.InfoSesion.NSS.Substring(0, 10);
                    App.censoDiscapacidadViewModel.FechaNacimiento = _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento;
                    displayPage = (Page)Activator.CreateInstance(typeof(PelbeRen.Pages.Discapacitados.InicioRegistroPage));
                    Detail = new NavigationPage(displayPage);
                }
            }
            else
            {
                //login
                if (menu.TargetTypeParameters == null)
                {
                    // Any other entry opens its TargetType, passing TargetTypeParameters as
                    // constructor arguments when they are set.
                    displayPage = (Page)Activator.CreateInstance(menu.TargetType);
                }
                else
                {
                    displayPage = (Page)Activator.CreateInstance(menu.TargetType, menu.TargetTypeParameters);
                }
                Detail = new NavigationPage(displayPage);
            }

            // Clearing the selection lets the same entry be tapped again, since ItemSelected fires
            // only when the selection changes. Hiding the drawer then shows the new detail page.
            menuPage.Menu.SelectedItem = null;
            IsPresented = false;
        }

        /// <summary>
        /// Replaces the stored model with a new one whose listed sub-objects are freshly created,
        /// so reads such as InfoSesion.NSS after logout find empty objects instead of null. The
        /// value read first is discarded.
        /// </summary>
        public void CerrarSesion()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            _appModel = new AppModel();
            _appModel.InfoSesion = new Sesion();
            _appModel.EsVigente = new RespuestaValidity();
            _appModel.RespuestaPersona = new RespuestaPersona();
            _appModel.Citas = new MisCitas();
            _appModel.misCitas = new Citas();
            _appModel.citasCarnet = new Citas();
            _appModel.InfoAltaCambioUMF = new InfoAltaCambioUMF();

            _appModel.paciente = new Paciente();
            _appModel.beneficiario = new Beneficiario();
            _appModel.vigencia = new RespuestaVigencia();
            _appModel.mensajesCHKT = new ChktMensaje();
            _appModel.pacienteCHKT = new PacienteChkt();

            _localStorage.SaveLocalData(_appModel);
        }

        /// <summary>
        /// Returns PageType only when login is requested and a session NSS is stored, and the CURP
        /// lookup page otherwise. The out list always holds just loginType, ready for
        /// CreateInstance.
        /// </summary>
        static Type GetPage(bool login, out List<object> parameters, AppEnumerators.ModoLogin loginType, Type PageType)
        {
            AppModel appModel = null;

            ILocalStorage _localStorage = DependencyService.Get<ILocalStorage>();
            appModel = _localStorage.ReadLocalData();

            parameters = new List<object>();
            parameters.Add(loginType);

            Type nType;
            if (login && !string.IsNullOrEmpty(appModel.InfoSesion.NSS))
            {
                nType = PageType;
            }
            else
            {
                nType = typeof(AltaCambioUMF.ConsultaCURPPage);
            }

            return nType;
        }

        /// <summary>
        /// The validity service is called with the first 10 NSS characters only when the stored
        /// fechaConsulta is before today; otherwise the stored EsVigente is returned without a
        /// request. For example, a result stamped today is reused, and one stamped yesterday is
        /// fetched again.
        /// </summary>
        async Task<RespuestaValidity> TimeOutTask()
        {
            RespuestaValidity respuestaValidity = new RespuestaValidity();
            
            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
            {
                respuestaValidity = await ServiceClient.ValidityAsync(_appModel.InfoSesion.NSS.Substring(0, 10));
            }
            else
            {
                respuestaValidity = _appModel.EsVigente;
            }

            
            return respuestaValidity;
        }

        /// <summary>
        /// Maps the stored patient's estatus_notificacion text onto the enum in App.global. An
        /// unlisted or null value leaves the status as it was. App.global and its paciente must
        /// exist before the call.
        /// </summary>
        public void DatosBusqueda()
        {
            string curp = App.global.paciente.curp;
            string nss = App.global.paciente.nss;

            switch (_appModel.paciente.estatus_notificacion)
            {
                case "statusInicial":
                    App.global.status_notificacion = Classes.Enumerators.NotificacionStatusEnum.StatusInicial;
                    break;
                case "primeraVisita":
                    App.global.status_notificacion = Classes.Enumerators.NotificacionStatusEnum.PrimeraVisita;
                    break;
                case "programarCitaLaboratorio":
                    App.global.status_notificacion = Classes.Enumerators.NotificacionStatusEnum.ProgramarCitaLaboratorio;
                    break;
                case "citaLaboratorio":
                    App.global.status_notificacion = Classes.Enumerators.NotificacionStatusEnum.CitaLaboratorio;
                    break;
                case "segundaVisita":
                    App.global.status_notificacion = Classes.Enumerators.NotificacionStatusEnum.SegundaVisita;
                    break;
                case "programarCitaMedico":
                    App.global.status_notificacion = Classes.Enumerators.NotificacionStatusEnum.ProgramarCitaMedico;
                    break;
                case "citaMedico":
                    App.global.status_notificacion = Classes.Enumerators.NotificacionStatusEnum.CitaMedico;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Fetches appointments of type "1" for the first 10 NSS characters, stores them as
        /// citasCarnet with today's date as text, and saves the model.
        /// </summary>
        async Task<Citas> ObtenerCitas()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            Citas resp = await ServiceClient.CitasAsync(_appModel.InfoSesion.NSS.Substring(0, 10), "1");
            _appModel.citasCarnet = resp;
            _appModel.citasCarnet.fechaupdt = DateTime.Today.ToString();

            _localStorage.SaveLocalData(_appModel);

            return resp;
        }

        /// <summary>
        /// Works like ObtenerCitas but requests type "2". Both overwrite the same citasCarnet slot.
        /// </summary>
        async Task<Citas> ObtenerCitasCartilla()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            Citas resp = await ServiceClient.CitasAsync(_appModel.InfoSesion.NSS.Substring(0, 10), "2");
            _appModel.citasCarnet = resp;
            _appModel.citasCarnet.fechaupdt = DateTime.Today.ToString();

            _localStorage.SaveLocalData(_appModel);

            return resp;
        }

        /// <summary>
        /// Whole years drop by one until this year's birthday arrives. Months are 12 plus the month
        /// difference, minus one if today's day is before the birth day, then modulo 12. Example: a
        /// year difference of 19, same month, today day 10 and birth day 12 gives 18 years and
        /// (12+0−1)%12 = 11 months, so the text is "18 años 11 meses".
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int Edad = hoy.Year - fnacimiento.Year;
            int Meses = hoy.Month - fnacimiento.Month;

            if (hoy.Month < fnacimiento.Month || (hoy.Month == fnacimiento.Month && hoy.Day < fnacimiento.Day))
            {
                Edad--;
            }

            Meses = 12 + Meses;
            if (hoy.Day < fnacimiento.Day)
            {
                Meses--;
            }
            Meses = Meses % 12;

            string años = (Edad == 1) ? " año " : " años ";
            string meses = (Meses == 1) ? " mes " : " meses";

            // Side effects: both the edad field and App.edad receive the whole years, and
            // NavigateTo depends on the field.
            edad = Edad;
            App.edad = (Edad).ToString();
            return $"{Edad}{años}{Meses}" +
            meses;
        }
    }
    #endregion prod

    /// <summary>
    /// Drawer content: the menu list under a coloured panel. Menu is the list that MasterPage
    /// subscribes to and clears after each selection.
    /// </summary>
    public class MenuPage : ContentPage
    {
        public ListView Menu { get; set; }

        public MenuPage(bool login)
        {
            Icon = "hamburger.png";
            Title = "DRARONO Digital";

            // The top padding of 85 leaves space above the list, and the fill colour comes from
            // CTE.MAIN_COLOR.
            var menuPageHeader = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 85, 0, 0),
                BackgroundColor = Color.FromHex(CTE.MAIN_COLOR)
            };

            // MenuListView receives the login flag and builds its list for that state. The logout
            // branch later swaps ItemsSource instead of rebuilding this page.
            Menu = new Controls.MenuListView(login);
            Menu.SeparatorColor = Color.FromHex(CTE.ACCENT_COLOR);

            menuPageHeader.Children.Add(Menu);

            Content = menuPageHeader;
        }


    }

}
