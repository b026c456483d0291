/*
 * Runs the tabbed home screen and routes the user to feature pages according to the session stored
 * on the device. Each handler reads the AppModel through the ILocalStorage dependency service and
 * checks whether the session holds an NSS or a CURP. With the key missing, it pushes the CURP
 * lookup page in a login mode matching the feature; otherwise it pushes the feature page.
 * Selecting the "Mis Citas" tab runs ObtenerCitas, which refreshes the validity response through
 * TimeOutTask under a 25 second limit before picking an appointments page. calcularEdad stores the
 * age in edad, and the CHKT branches read edad right after calling it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Models;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.FirebaseAnalytics;
using PelbeRen.ViewModels;
using PelbeRen.Interfaces;
using PelbeRen.Entities;
using PelbeRen.Classes;
using PelbeRen.Pages.InstalacionesDRARONO;
using PelbeRen.Pages.COVID;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.Revista;
using System.Globalization;
using System.Threading;
using UserDialogs = Acr.UserDialogs.UserDialogs;

namespace PelbeRen.Pages
{
    public partial class HomePage2 : TabbedPage
    {
        /// <summary>
        /// Age in whole years, written only by calcularEdad and read by the CHKT branch to choose
        /// the 15 to 19 flow.
        /// </summary>
        private int edad;
        /// <summary>
        /// These two fields are assigned only by ObtenerCitas, and TimeOutTask reads _appModel, so
        /// it depends on ObtenerCitas having loaded it first; other handlers declare locals with
        /// the same names that hide these fields.
        /// </summary>
        PelbeRen.Interfaces.ILocalStorage _localStorage;
        AppModel _appModel;
        
        public HomePage2()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            // The view model gets this page's Navigation so its commands can push pages; the tap
            // handlers cast BindingContext back to HomePageViewModel, so it must stay that type.
            BindingContext = new HomePageViewModel(Navigation);
            
            this.Appearing += (sender, e) =>
            {
            };

        }
        
        /// <summary>
        /// Runs on every tab switch; the match is on the tab's title text, so renaming that tab in
        /// the markup stops appointments from loading.
        /// </summary>
        protected override void OnCurrentPageChanged()
        {
            if (Principal != null && Principal.CurrentPage.Title == "Mis Citas")
            {
                ObtenerCitas();
            }
        }
        
        /// <summary>
        /// Declared async void, so callers cannot await it or observe its exceptions; it reloads
        /// storage each time so it sees data saved by other pages.
        /// </summary>
        public async void ObtenerCitas()
        {
            _localStorage = DependencyService.Get<PelbeRen.Interfaces.ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // Without an NSS the user first goes through the CURP lookup in MisCitas mode, and
            // nothing below runs.
            if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.MisCitas, AppEnumerators.Acceso.Normal));
            }
            else
            {
                bool noData = false;
                bool respNull = false;
                // Starts as an empty response so the respuesta check below works when the fetch
                // times out, fails or returns null.
                RespuestaValidity vigencia = new RespuestaValidity();

                var timeTask = new CancellationTokenSource();
               var x = TimeOutTask();
                // Races the fetch against a 25 second delay, and the continuation runs when either
                // one ends. If the service answers in 3 seconds, x has RanToCompletion and its
                // result is copied. If the delay wins, or x faulted, vigencia keeps its empty
                // default.
                await Task.WhenAny(x, Task.Delay(25000, timeTask.Token)).ContinueWith(t =>
                {
                    // Status is checked before Result because reading Result on an unfinished task
                    // would block and on a faulted one would throw.
                    if (x.Status != TaskStatus.RanToCompletion)
                    {
                        noData = true;                     
                        return;
                    }
                    if (x.Result == null)
                    {
                        respNull = true;
                        return;
                    }
                    vigencia = x.Result;
                });
                // Only a response that carries respuesta is kept; stamping it with today's date
                // makes TimeOutTask reuse it for the rest of the day instead of calling the
                // service.
                if (vigencia.respuesta!=null)
                {
                    _appModel.EsVigente = vigencia;
                    _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                    _localStorage.SaveLocalData(_appModel);
                }
                // No stored available appointments and no beneficiaries leads to MisCitasPage;
                // beneficiaries lead to ObtenerCitasPage; existing appointments lead to
                // MisCitasPage. EsVigente here is the stored value when the refresh produced
                // nothing.
                if (_appModel.misCitas.listaDisponibles == null || _appModel.misCitas.listaDisponibles.Count == 0)
                {
                    if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                    {
                        await Navigation.PushAsync(new PelbeRen.Pages.CitaMedica.MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, false, _appModel.InfoSesion.Correo));
                    }
                    else
                    {
                        await Navigation.PushAsync(new PelbeRen.Pages.CitaMedica.ObtenerCitasPage(AppEnumerators.ModoLogin.MisCitas));
                    }
                }
                else
                {
                    await Navigation.PushAsync(new PelbeRen.Pages.CitaMedica.MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, false, _appModel.InfoSesion.Correo));
                }
            }

        }
        
        protected void OnAppearing(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Same gate as the other NSS features. When storage returns a null model, the first
        /// condition is false and the user goes straight to the result page. Navigation exceptions
        /// are caught and ignored.
        /// </summary>
        private async void OnButtonConsultaNSS(object sender, EventArgs args)
        {
            var _localStorage = DependencyService.Get<PelbeRen.Interfaces.ILocalStorage>();
            var _appModel = _localStorage.ReadLocalData();

            try
            {
                if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.ObtenConsultaNSS, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ObtenConsultaNSS));
                }
            }
            catch (Exception e)
            {

            }
        }

        private async void OnButtonMagazine(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new RevistaPage());
        }

        /// <summary>
        /// Handles a tap on a menu entry by switching on its Pagina value. Each case either
        /// redirects to a login or lookup page or opens the feature.
        /// </summary>
        private async void cView_SelectionChanged(object sender, SelectionChangedEventArgs eParams)
        {
            // Clearing SelectedItem at the end raises this event again, and this guard ends that
            // second pass.
            if (cView.SelectedItem == null)
            {
                return;
            }

            if (eParams == null || eParams.CurrentSelection[0] == null)
            {
                return;
            }

            var eItemSelecionado = (eParams.CurrentSelection[0] as MenuOptionsModel);

            if (eItemSelecionado.Pagina == null)
            {
                return;
            }

            var _localStorage = DependencyService.Get<PelbeRen.Interfaces.ILocalStorage>();
            var _appModel = _localStorage.ReadLocalData();

            if (eItemSelecionado.Pagina != null)
            {

                switch (eItemSelecionado.Pagina)
                {
                    // The empty argument and the "CI" argument of the heart attack case open the
                    // same page with different inputs.
                    case PelbeRen.Models.PAGES.INSTALACIONES_PAGE: // Sección INSTALACIONES DRARONO
                        await Navigation.PushAsync(new InstalacionesPage(""));
                        break;

                    case PelbeRen.Models.PAGES.PERMISO_COVID:
                        await Navigation.PushAsync(new WebViewPage("https://covid-test.health.example/covid19", true));
                        break;

                    case PelbeRen.Models.PAGES.CITA_MEDICA_FAMILIAR:
                        // Appointment booking is gated on the CURP, not the NSS, and the lookup
                        // here uses the constructor without an access argument.
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.CURP))
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.AgendarCita));
                            return;
                        }
                        else
                        {
                        // The page receives NSS, CURP and email as a positional list, so this
                        // order must match what AgendarCitaPage reads.
                        List<string> datoUsuario = new List<string>
                        {
                            _appModel.InfoSesion.NSS,
                            _appModel.InfoSesion.CURP,
                            _appModel.InfoSesion.Correo
                        };

                        await Navigation.PushAsync(new PelbeRen.Pages.CitaMedica.AgendarCitaPage(AppEnumerators.ModoLogin.AgendarCita, datoUsuario, AppEnumerators.Acceso.Normal));

                        }
                        break;
                    case PelbeRen.Models.PAGES.CHKT_EN_LINEA:
                        // With neither a session NSS nor a patient CURP, the session and patient
                        // are replaced with empty objects and saved before the CHKT login, so no
                        // stale identity remains.
                        if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS) && string.IsNullOrEmpty(_appModel.paciente.curp))
                        {
                            _appModel.InfoSesion = new Sesion();
                            _appModel.paciente = new Paciente();
                            _localStorage.SaveLocalData(_appModel);
                            await Navigation.PushAsync(new ChktLoginPage());
                            return;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(_appModel.paciente.nss))
                            {
                                // The birth date comes from the six CURP characters starting at
                                // index 4, parsed as yyMMdd; the calendar's two-digit-year rule
                                // chooses the century. A CURP shorter than 10 characters or digits
                                // that do not form a valid date make this throw.
                                DateTime nac = DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6), "yyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                                DateTime Today = DateTime.Today;
                                // The returned text is not used; the call is made to set edad.
                                string S = calcularEdad(nac, Today);
                                // Ages 15 through 19 inclusive go through the CHKT login service;
                                // all other ages go through the patient lookup.
                                if (edad >= 15 && edad <= 19)
                                {
                                    // A non-null login result is saved as pacienteCHKT before
                                    // NavegacionCHKT chooses the next page, so the saved state is
                                    // in place when that page is built.
                                    var validaChkt = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                    if (validaChkt != null)
                                    {
                                        _appModel.pacienteCHKT = validaChkt;
                                        _localStorage.SaveLocalData(_appModel);
                                        Page page = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                                        await Navigation.PushAsync(page);
                                    }
                                    else
                                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                                }
                                else 
                                { 
                                    // A returned record with an empty curp means the patient must
                                    // register. In that case the person data is seeded into a new
                                    // App.global, and the session CURP and email are copied into
                                    // the patient and saved. A record with a curp replaces the
                                    // stored patient and leads to the welcome page.
                                    var buscaUsuario = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                    if (buscaUsuario.data != null)
                                    {
                                        if (string.IsNullOrEmpty(buscaUsuario.data.curp))
                                        {
                                            App.global = new ChktGlobalData();
                                            App.global.personaCHKT = _appModel.RespuestaPersona.respuesta;
                                            _appModel.paciente.curp = _appModel.InfoSesion.CURP;
                                            _appModel.paciente.email = _appModel.InfoSesion.Correo;
                                            _localStorage.SaveLocalData(_appModel);
                                            await Navigation.PushAsync(new ChktRegistroPage());
                                        }
                                        else
                                        {
                                            _appModel.paciente = buscaUsuario.data;
                                            _appModel.paciente.setId(buscaUsuario.data.getId());
                                            _localStorage.SaveLocalData(_appModel);
                                            App.global = new ChktGlobalData();
                                            // Runs after App.global is replaced so that the status
                                            // it sets lands on the new global object.
                                            DatosBusqueda(_appModel);
                                            await Navigation.PushAsync(new ChktBienvenidaPage(false));
                                        }
                                    }
                                    else
                                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                                }
                            }
                            else if (!string.IsNullOrEmpty(_appModel.paciente.nss) || !string.IsNullOrEmpty(_appModel.paciente.curp))
                            {
                                // Repeats the age split above for a patient that already has an
                                // nss.
                                DateTime nac = DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6), "yyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                                DateTime Today = DateTime.Today;
                                string S = calcularEdad(nac, Today);
                                if (edad >= 15 && edad <= 19)
                                {
                                    var validaChkt = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                    if (validaChkt != null)
                                    {
                                        _appModel.pacienteCHKT = validaChkt;
                                        _localStorage.SaveLocalData(_appModel);
                                        Page page = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                                        await Navigation.PushAsync(page);
                                    }
                                    else
                                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                                }
                                else
                                { 
                                // Unlike the first branch, a lookup that returns no data still
                                // continues to the welcome page using the stored patient.
                                var buscaUsuario = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                    if (buscaUsuario.data != null)
                                    {
                                        _appModel.paciente = buscaUsuario.data;
                                        _appModel.paciente.setId(buscaUsuario.data.getId());
                                        _localStorage.SaveLocalData(_appModel);
                                    }

                                    App.global = new ChktGlobalData();
                                    DatosBusqueda(_appModel);
                                    await Navigation.PushAsync(new ChktBienvenidaPage(false));
                                }
                            }
                            else
                                Utils.ShowMessage("Presentas una incosistencia de datos.");
                        }
                        break;

                    case PelbeRen.Models.PAGES.VIGENCIA_DERECHOS:
                        // An NSS is required here; with one, the result page opens in
                        // ConsultaVigencia mode.
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.ConsultaVigencia, AppEnumerators.Acceso.Normal));
                            return;
                        }
                        else
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ConsultaVigencia));

                        }
                        break;

                    case PelbeRen.Models.PAGES.ALTA_CAMBIO_CLINICA:
                        // With an NSS, the flow skips the lookup and opens the current clinic
                        // information page.
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.AltaCambioClinica, AppEnumerators.Acceso.Normal));
                            return;
                        }
                        else
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.InfoUMFActualPage(AppEnumerators.ModoLogin.AltaCambioClinica));

                        }
                        break;

                    case PelbeRen.Models.PAGES.INFORMATE_FAMILIAR:
                        await Navigation.PushAsync(new WebViewPage("https://family-info.health.example/infcovid-movil", true));
                        break;

                    case PelbeRen.Models.PAGES.LICENCIA_140_BIS:
                        await Navigation.PushAsync(new WebViewPage("https://licence.health.example/licencia-140-bis-web/acceso"));
                        break;

                    case PelbeRen.Models.PAGES.RPCI:
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.RPCI, AppEnumerators.Acceso.Normal));
                            return;
                        }
                        else
                        {
                            // A subscribed worker gets the report page. The exact unsubscribed
                            // message leads to registration. Any other reply pushes nothing and
                            // falls through to clearing the selection.
                            var isSuscribed = await ServiceClient.ValidaSuscripcion(_appModel.InfoSesion.NSS);

                            if (isSuscribed.suscrito)
                            {
                                await Navigation.PushAsync(new PelbeRen.Pages.RPCI.ReporteRPCIPage(false));
                            }
                            else if (isSuscribed.message == "El trabajador no se encuentra suscrito al programa RECI")
                            {
                                await Navigation.PushAsync(new PelbeRen.Pages.RPCI.RegistroRPCIPage());
                            }
                        }
                        break;

                    case PAGES.CODIGO_INFARTO:
                        await Navigation.PushAsync(new InstalacionesPage("CI"));
                        break;

                    case PelbeRen.Models.PAGES.REGISTRO_DISCAPACIDAD:

                        // A fresh view model is stored on App before branching, so both the login
                        // page and the registration page start from clean state. The two session
                        // flags are always set to opposite values.
                        App.censoDiscapacidadViewModel = new PelbeRen.ViewModels.Discapacitados.CensoDiscapacidadViewModel();
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            App.censoDiscapacidadViewModel.ExisteSesionUsuario = false;
                            App.censoDiscapacidadViewModel.NoExisteSesionUsuario = true;
                            await Navigation.PushAsync(new PelbeRen.Pages.Discapacitados.LoginModuloPage());
                            return;
                        }
                        else
                        {
                            App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;
                            App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                            App.censoDiscapacidadViewModel.CurpUsuarioSesion = _appModel.InfoSesion.CURP;
                            App.censoDiscapacidadViewModel.EmailUsuarioSesion = _appModel.InfoSesion.Correo;
                            // The full name joins the given name and both surnames with single
                            // spaces.
                            App.censoDiscapacidadViewModel.NombreUsuarioSesion = _appModel.RespuestaPersona.respuesta.persona.nombre + " "
                                + _appModel.RespuestaPersona.respuesta.persona.primerApellido + " " + _appModel.RespuestaPersona.respuesta.persona.segundoApellido;
                            // The NSS is cut to its first 10 characters, so a shorter stored NSS
                            // makes Substring throw.
                            App.censoDiscapacidadViewModel.NSS = _appModel.InfoSesion.NSS.Substring(0, 10);
                            App.censoDiscapacidadViewModel.FechaNacimiento = _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento;
                            await Navigation.PushAsync(new PelbeRen.Pages.Discapacitados.InicioRegistroPage());
                        }

                        break;
                    case PelbeRen.Models.PAGES.VIOLENCIA_FAMILIAR:
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.ViolenciaFamiliar, AppEnumerators.Acceso.Normal));
                            return;
                        }
                        else
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.NuevoViolenciaFamiliar.MenuViolenciaFamiliarPage());
                        }
                        break;
                    case PelbeRen.Models.PAGES.CONSTANCIA_SEMANAS_COTIZADAS:
                        // This case and the next are gated on the CURP and use the lookup
                        // constructor without an access argument.
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.CURP))
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.SemanasCotizadas));
                            return;
                        }
                        else
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.SemanasCotizadas.SemanasCotizadasInfoPage());
                        }
                        break;
                    case PelbeRen.Models.PAGES.CONSTANCIA_NO_DERECHOHABIENCIA:
                        if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.CURP))
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.AltaCambioUMF.ConsultaCURPPage(AppEnumerators.ModoLogin.NoDerechohabiencia));
                            return;
                        }
                        else
                        {
                            await Navigation.PushAsync(new PelbeRen.Pages.NoDerechohabiencia.NoDerechohabienciaInfoPage());
                        }
                        break;

                    // Unknown entries open nothing; only the selection is cleared.
                    default:
                        break;
                }
            }

            // Clearing the selection lets the same entry be tapped again. The branches that return
            // early skip this line.
            cView.SelectedItem = null;
        }

        /// <summary>
        /// Each tap handler runs a command on the bound view model and passes the event args as the
        /// command parameter.
        /// </summary>
        public void OnTapGestureRecognizerTappedUbica(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).InstalacionesCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedTramita(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).HomeCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedSalud(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).SaludCommand.Execute(args);
        }

        /// <summary>
        /// Turns the patient's stored notification status text into the enum on App.global. Any
        /// text not listed, including null, leaves the current value unchanged. The switch reads
        /// _appModel.paciente, not App.global.paciente.
        /// </summary>
        public void DatosBusqueda(AppModel _appModel)
        {
            var curp = App.global.paciente.curp;
            var nss = App.global.paciente.nss;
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
            }
        }
        /// <summary>
        /// Computes the age in years and the leftover months, stores the years in edad and
        /// App.edad, and returns them as readable text. For a birth month of 8 and day 20, with
        /// today in month 3 on day 10 and a year difference of 16: nmeses is -5, so nanios becomes
        /// 15. Then nmeses becomes 7, drops to 6 because 10 is less than 20, and 6 % 12 stays 6,
        /// giving "15 años 6 meses".
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int nanios = hoy.Year - fnacimiento.Year;
            int nmeses = hoy.Month - fnacimiento.Month;

            if (nmeses < 0 || (nmeses == 0 && hoy.Day < fnacimiento.Day))
            {
                nanios--;
            }
            // Adding 12 and then taking the remainder by 12 turns a negative month difference into
            // 0 to 11 months since the last birthday.
            nmeses = 12 + nmeses;
            if (hoy.Day < fnacimiento.Day)
            {
                nmeses--;
            }
            nmeses = nmeses % 12;

            string stAnios = nanios == 1 ? " año " : " años ";
            string stMeses = nmeses == 1 ? " mes " : " meses";

            edad = nanios;
            App.edad = nanios.ToString();
            return nanios.ToString() + stAnios + nmeses.ToString() + stMeses;
        }

        /// <summary>
        /// Calls the validity service with the first 10 NSS characters only when the stored check
        /// is dated before today; otherwise it returns the stored response. It relies on
        /// ObtenerCitas having set _appModel.
        /// </summary>
        private  async Task<RespuestaValidity> TimeOutTask()
        {
            RespuestaValidity resp = new RespuestaValidity();
            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
            {
                resp = await PelbeRen.Classes.ServiceClient.ValidityAsync(_appModel.InfoSesion.NSS.Substring(0, 10));
            }
            else
            {
                resp = _appModel.EsVigente;
            }
            return resp;
        }
    }
}
