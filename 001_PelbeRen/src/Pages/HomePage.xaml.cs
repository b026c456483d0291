/*
 * Code-behind for a Xamarin.Forms home page whose tap and button handlers send the user to the
 * app's feature pages. Most handlers read the stored AppModel from the global ILocalStorage
 * instance. When the session has no NSS they push ConsultaCURPPage tagged with the feature's
 * ModoLogin value; otherwise they push the feature page itself. The appointments flow checks
 * validity once per day under a 25-second cap and stores the result. The CHKT flow derives an age
 * from the CURP through calcularEdad, then sets up App.global and DatosBusqueda before navigating.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelbeRen.Classes;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Classes.CHKTFase4;
using static PelbeRen.Classes.Enumerators;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Models;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.COVID;
using PelbeRen.Pages.Discapacitados;
using PelbeRen.Pages.NoDerechohabiencia;
using PelbeRen.Pages.NuevoViolenciaFamiliar;
using PelbeRen.Pages.RPCI;
using PelbeRen.Pages.SemanasCotizadas;
using PelbeRen.ViewModels;
using PelbeRen.ViewModels.Discapacitados;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Storage service. It is assigned only in ObtenerCitas, and the handlers use their own
        /// locals instead.
        /// </summary>
        private ILocalStorage _localStorage;
        /// <summary>
        /// Model read in ObtenerCitas. TimeOutTask reads this field, so it must be loaded before
        /// TimeOutTask runs.
        /// </summary>
        private AppModel _appModel;
        /// <summary>
        /// Whole years of age, written by calcularEdad as a side effect and read right after each
        /// call in OnTapCHKT.
        /// </summary>
        private int edad;
        /// <summary>
        /// Violence-record entry for the current CURP, replaced on each OnTapViolenciaFamiliar
        /// call.
        /// </summary>
        InfoViolencia infoViolencia = new InfoViolencia();
        /// <summary>
        /// View model created once per page instance and used as the page's binding context.
        /// </summary>
        HomeViewModel _homeviewmodel;

        public HomePage()
        {
            InitializeComponent();

            // The home page is a root screen, so the back button is hidden while the navigation
            // bar stays visible.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
            _homeviewmodel = new HomeViewModel();
            BindingContext = _homeviewmodel;
        }
        /// <summary>
        /// Routes to the appointments screens. It first requires an NSS in the session, then
        /// refreshes the cached validity (vigencia) response before choosing the target page.
        /// </summary>
        public async void ObtenerCitas()
        {
            _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);
            _appModel = _localStorage.ReadLocalData();
            // Without an NSS no validity query can be made, so the user is sent to identify
            // themselves in the MisCitas mode.
            if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS)){
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.MisCitas, Acceso.Normal)); //le manda a ingresar el NSS
            }
            else
            {
                var noData = false;
                var respNull = false;
                // Default instance, kept whenever the lookup times out, faults or returns null.
                RespuestaValidity respVigencia = new RespuestaValidity();
                var cts = new CancellationTokenSource();
                // TimeOutTask starts at once and reads _appModel, which is why the model is loaded
                // above before this call.
                var timeoutTask = TimeOutTask();

                // Waits up to 25 seconds. If the delay wins, the lookup keeps running but its
                // result is ignored. The token is never cancelled, so the delay task still runs to
                // completion.
                await Task.WhenAny(timeoutTask, Task.Delay(25000, cts.Token)).ContinueWith((t) =>
                {
                    // Covers a timed-out, faulted or cancelled lookup: anything other than
                    // RanToCompletion.
                    if (timeoutTask.Status != TaskStatus.RanToCompletion)
                    {
                        noData = true;
                    }
                    else if (timeoutTask.Result == null)
                    {
                        respNull = true;
                    }
                    else
                    {
                        respVigencia = timeoutTask.Result;
                    }
                });


                // Only a response carrying respuesta replaces the stored validity. It is stamped
                // with today's date, so later calls the same day reuse it through TimeOutTask
                // instead of calling the service again.
                if (respVigencia.respuesta != null)
                {
                    _appModel.EsVigente = respVigencia;
                    _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                    _localStorage.SaveLocalData(_appModel);
                }
                // With no available appointments listed, the choice depends on beneficiaries. With
                // none, the worker's own appointments page opens; with some, a page opens to pick
                // or add a beneficiary.
                if (_appModel.misCitas.listaDisponibles == null || _appModel.misCitas.listaDisponibles.Count == 0)
                {
                    if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                    {
                        await Navigation.PushAsync(new MisCitasPage(ModoLogin.MisCitas, true, false, _appModel.InfoSesion.Correo));
                    }
                    else
                    {
                        await Navigation.PushAsync(new ObtenerCitasPage(ModoLogin.MisCitas)); //pantalla para ver o ingresar un beneficiario
                    }
                }
                else
                {
                    // Existing available appointments take the worker straight to their own
                    // appointments.
                    await Navigation.PushAsync(new MisCitasPage(ModoLogin.MisCitas, true, false, _appModel.InfoSesion.Correo)); //va directo a las citas del trabajador
                }


            }

        }

        /// <summary>
        /// Opens the NSS lookup. Navigation failures are caught and ignored, so a failed push
        /// leaves the user on the home page.
        /// </summary>
        private async void OnButtonConsultaNSS(object sender, EventArgs args)
        {
            var _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            try
            {
                // A null model skips the CURP page and goes straight to the result page.
                if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.ObtenConsultaNSS, Acceso.Normal));
                }
                else
                {
                    await Navigation.PushAsync(new CambiaClinicaResultadoPage(ModoLogin.ObtenConsultaNSS));
                }
            }
            catch (Exception)
            {
            }

        }

        private async void OnButtonMagazine(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new Revista.RevistaPage());
        }

        /// <summary>
        /// The filtered map needs location. If permission is not granted, the handler returns
        /// silently without any message.
        /// </summary>
        public async void OnTapMARSS(object obj, EventArgs args)
        {
            var result = await Utils.CheckPermissions(Permission.Location);
            if (result != PermissionStatus.Granted)
            {
                return;
            }
            await Navigation.PushAsync(new MapaPorFiltros(ACCESOS.MARSS));
        }

        public async void OnTapPermisoCOVID(object obj, EventArgs args)
        {
            await Navigation.PushAsync(new WebViewPage("https://covid-test.example/covid19", true));
        }

        /// <summary>
        /// Schedules a medical appointment. It needs NSS, CURP and email from the session.
        /// </summary>
        public async void OnTapCitaMedica(object obj, EventArgs args)
        {
            AppModel _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            // A null model fails this test and falls through to the list building below, which
            // reads _appModel.InfoSesion.
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.AgendarCita));
                return;
            }
            // Order matters: AgendarCitaPage receives this list by position as NSS, CURP, then
            // email.
            List<string> ListaNSS = new List<string>();
            ListaNSS.Add(_appModel.InfoSesion.NSS);
            ListaNSS.Add(_appModel.InfoSesion.CURP);
            ListaNSS.Add(_appModel.InfoSesion.Correo);
            await Navigation.PushAsync(new AgendarCitaPage(ModoLogin.AgendarCita, ListaNSS, Acceso.Normal));
        }

        /// <summary>
        /// Entry to the CHKT module. The path depends on which identifiers exist in the session and
        /// the CHKT patient record, and on the age derived from the CURP.
        /// </summary>
        public async void OnTapCHKT(object obj, EventArgs args)
        {
            ILocalStorage _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);
            AppModel _appModel = _localStorage.ReadLocalData();
            // With neither a session NSS nor a stored patient CURP, both objects are reset and
            // saved before the CHKT login page opens, so that page starts from empty data.
            if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS) && string.IsNullOrEmpty(_appModel.paciente.curp))
            {
                _appModel.InfoSesion = new Sesion();
                _appModel.paciente = new Paciente();

                _localStorage.SaveLocalData(_appModel);
                await Navigation.PushAsync(new ChktLoginPage());
                return;
            }

            // The patient record has no NSS yet, so the user is treated as not yet linked to CHKT.
            if (string.IsNullOrEmpty(_appModel.paciente.nss))
            {
                // Characters 4 to 9 of the CURP are read as a yyMMdd birth date. The CURP must be
                // at least 10 characters with a valid date there, or ParseExact throws. Two-digit
                // years resolve through the invariant calendar's century window.
                DateTime curpDateTime = (DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6), "yyMMdd", CultureInfo.InvariantCulture));
                // Called only to set the edad field; the text it returns is not kept here.
                calcularEdad(curpDateTime, DateTime.Today);
                // Ages up to 19 use the adolescent login service. Older users go through the
                // general patient lookup.
                if (edad <= 19)
                {
                    // On success the returned patient is stored as pacienteCHKT and saved before
                    // NavegacionCHKT picks the next page.
                    var pacienteChktLogin = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);

                    if (pacienteChktLogin != null)
                    {
                        _appModel.pacienteCHKT = pacienteChktLogin;
                        _localStorage.SaveLocalData(_appModel);
                        var paginaNavegacion = NavegacionCHKT.Navegacion();
                        await Navigation.PushAsync(paginaNavegacion);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                    }
                }
                else
                {
                    // GetPaciente's result must be non-null, since .data is read directly.
                    var paciente = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);

                    if (paciente.data != null)
                    {
                        // A returned record without a CURP means the patient is not registered.
                        // Session CURP and email are copied into the local patient, and the person
                        // data is placed in a fresh App.global for the registration page.
                        if (string.IsNullOrEmpty(paciente.data.curp))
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
                            // setId copies the identifier explicitly from the service object onto
                            // the stored patient.
                            _appModel.paciente = paciente.data;
                            _appModel.paciente.setId(paciente.data.getId());
                            _localStorage.SaveLocalData(_appModel);
                            // App.global must be created before DatosBusqueda, which writes
                            // status_notificacion into it.
                            App.global = new ChktGlobalData();
                            DatosBusqueda(_appModel);
                            await Navigation.PushAsync(new ChktBienvenidaPage(false));
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                    }
                }
            }
            else if (!string.IsNullOrEmpty(_appModel.paciente.nss) || !string.IsNullOrEmpty(_appModel.paciente.curp))
            {
                DateTime curpDateTime = (DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6), "yyMMdd", CultureInfo.InvariantCulture));
                calcularEdad(curpDateTime, DateTime.Today);
                if (edad >= 15 && edad <= 19)
                {
                    var pacienteChktLogin = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                    if (pacienteChktLogin != null)
                    {
                        _appModel.pacienteCHKT = pacienteChktLogin;
                        _localStorage.SaveLocalData(_appModel);
                        var paginaNavegacion = NavegacionCHKT.Navegacion();
                        await Navigation.PushAsync(paginaNavegacion);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                    }
                }
                else
                {
                    // Here the welcome page opens even when the lookup returns no data, using
                    // whatever patient is already stored.
                    var paciente = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                    if (paciente.data != null)
                    {
                        _appModel.paciente = paciente.data;
                        _appModel.paciente.setId(paciente.data.getId());
                        _localStorage.SaveLocalData(_appModel);
                    }
                    App.global = new ChktGlobalData();
                    DatosBusqueda(_appModel);
                    await Navigation.PushAsync(new ChktBienvenidaPage(false));
                }
            }
            else
            {
                Utils.ShowMessage("Presentas una incosistencia de datos.");
            }
        }

        /// <summary>
        /// Validity check. Users without an NSS identify through the CURP page first.
        /// </summary>
        public async void OnTapVigencia(object obj, EventArgs args)
        {
            var _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.ConsultaVigencia, Acceso.Normal));
            }
            else
            {
                await Navigation.PushAsync(new CambiaClinicaResultadoPage(ModoLogin.ConsultaVigencia));
            }
        }

        /// <summary>
        /// Family-clinic (UMF) registration or change. The current-clinic page opens once an NSS
        /// exists.
        /// </summary>
        public async void OnTapAltaCambioClinica(object obj, EventArgs args)
        {
            var _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.AltaCambioClinica, Acceso.Normal));
            }
            else
            {
                await Navigation.PushAsync(new InfoUMFActualPage(ModoLogin.AltaCambioClinica));
            }
        }

        public async void OnTapInformateFamiliar(object obj, EventArgs args)
        {
            await Navigation.PushAsync(new WebViewPage("https://family-info.example/infcovid-movil", true));
        }

        public async void OnTapLicencia(object obj, EventArgs args)
        {
            await Navigation.PushAsync(new WebViewPage("https://licence-portal.example/licencia-140-bis-web/acceso"));
        }

        /// <summary>
        /// RPCI entry. The subscription status decides between the report page and the registration
        /// page.
        /// </summary>
        public async void OnTapRPCI(object obj, EventArgs args)
        {
            var _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.RPCI, Acceso.Normal));
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                return;
            }
            // The loading indicator stays up during the subscription check and is hidden at the
            // end of this method.
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Cargando");
            RECISuscrito datosPacienteRECI = await ServiceClient.ValidaSuscripcion(_appModel.InfoSesion.NSS);
            if (datosPacienteRECI.suscrito)
            {
                await Navigation.PushAsync(new ReporteRPCIPage(false));
            }
            else
            {
                // Registration opens only when this exact message text is returned. Any other
                // unsubscribed message leaves the user on the home page once the loader hides.
                if (datosPacienteRECI.message == "El trabajador no se encuentra suscrito al programa RECI")
                {
                    await Navigation.PushAsync(new RegistroRPCIPage());
                }
            }
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        public async void OnTapCodigoInfarto(object obj, EventArgs args)
        {
            var result = await Utils.CheckPermissions(Permission.Location);
            if (result != PermissionStatus.Granted)
            {
                return;
            }
            await Navigation.PushAsync(new MapaPorFiltros(ACCESOS.CI));
        }

        /// <summary>
        /// Disability census. A fresh shared view model is created on App each time, so values from
        /// an earlier visit never carry over.
        /// </summary>
        public async void OnTapRegistroDiscapacidad(object obj, EventArgs args)
        {
            AppModel _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            App.censoDiscapacidadViewModel = new CensoDiscapacidadViewModel();
            // The two session flags are set as opposites, so the census pages can bind to either
            // one.
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                App.censoDiscapacidadViewModel.ExisteSesionUsuario = false;
                App.censoDiscapacidadViewModel.NoExisteSesionUsuario = true;
                await Navigation.PushAsync(new LoginModuloPage());
                return;
            }
            else
            {
                App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;
                App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                App.censoDiscapacidadViewModel.CurpUsuarioSesion = _appModel.InfoSesion.CURP;
                App.censoDiscapacidadViewModel.EmailUsuarioSesion = _appModel.InfoSesion.Correo;
                // Full name joined with spaces from the stored person response, which must be
                // present when an NSS exists.
                App.censoDiscapacidadViewModel.NombreUsuarioSesion = $"{_appModel.RespuestaPersona.respuesta.persona.nombre} {_appModel.RespuestaPersona.respuesta.persona.primerApellido} {_appModel.RespuestaPersona.respuesta.persona.segundoApellido}";
                // Only the first 10 characters of the stored NSS are passed on, so the NSS must
                // have at least that length. TimeOutTask applies the same cut.
                App.censoDiscapacidadViewModel.NSS = _appModel.InfoSesion.NSS.Substring(0, 10);
                App.censoDiscapacidadViewModel.FechaNacimiento = _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento;
                await Navigation.PushAsync(new InicioRegistroPage());
            }
        }

        /// <summary>
        /// Family-violence menu. It first loads the stored entry for the session CURP and falls
        /// back to an empty one if none matches.
        /// </summary>
        public async void OnTapViolenciaFamiliar(object obj, EventArgs args)
        {
            ILocalStorage _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);
            AppModel _appModel = _localStorage.ReadLocalData();
            // The count is read before the null check below, so this line needs a non-null model
            // and list.
            if (_appModel.InfoViolencia.Count > 0)
            {
                infoViolencia = _appModel.InfoViolencia.FirstOrDefault(x => x.curp == _appModel.InfoSesion.CURP);
                if (infoViolencia == null)
                {
                    infoViolencia = new InfoViolencia();
                }
            }

            // As elsewhere, an empty NSS routes to CURP identification in the ViolenciaFamiliar
            // mode.
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.ViolenciaFamiliar, Acceso.Normal));
                return;
            }
            await Navigation.PushAsync(new Pages.NuevoViolenciaFamiliar.MenuViolenciaFamiliarPage());
        }

        /// <summary>
        /// Weeks-contributed info. Without an NSS the user goes through the CURP lookup in
        /// SemanasCotizadas mode first.
        /// </summary>
        public async void OnTapSemanasCotizadas(object obj, EventArgs args)
        {
            var _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.SemanasCotizadas));

            }
            else
            {
                await Navigation.PushAsync(new SemanasCotizadasInfoPage());
            }

        }


        /// <summary>
        /// Non-entitlement info. It follows the same NSS gate in NoDerechohabiencia mode.
        /// </summary>
        public async void OnTapNoDerechohabiencia(object obj, EventArgs args)
        {
            var _appModel = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance).ReadLocalData();
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.NoDerechohabiencia));

            }
            else
            {
                await Navigation.PushAsync(new NoDerechohabienciaInfoPage());
            }

        }

        /// <summary>
        /// Maps the stored patient's estatus_notificacion text onto the enum in App.global. It
        /// requires App.global, and its paciente, to be set before the call.
        /// </summary>
        public void DatosBusqueda(AppModel _appModel)
        {
            var curp = App.global.paciente.curp;
            var nss = App.global.paciente.nss;
            var estatus = _appModel.paciente.estatus_notificacion;
            // Matching is exact and case-sensitive. An unknown or null status leaves
            // status_notificacion at whatever the new ChktGlobalData holds.
            switch (estatus)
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
        /// Computes completed years and leftover months between the two dates, stores the years in
        /// edad and App.edad, and returns them as text. Example: born 2005-08-20, today 2024-08-10.
        /// Years 19 drop to 18 because the day is not reached; months 0 become 12, then 11 because
        /// of the day. The result is "18 años 11 meses".
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            // Se calcula la diferencia total de años
            int anos = hoy.Year - fnacimiento.Year;

            //Se calcula la diferencia en meses
            int meses = hoy.Month - fnacimiento.Month;

            // Si el mes es menor que cero entonces se resta una año
            // Porque no se ha completado
            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
            {
                // The birthday has not yet come this year, so the last year is not complete.
                anos--;
            }

            // Adding 12 keeps a negative month difference positive before the day adjustment and
            // the modulo that follow.
            meses = (12 + meses);
            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }
            /* Ajustar meses en caso de que sea mayor a 12*/
            meses = (meses % 12);
            string a, m;
            // Singular or plural unit words. The month word has no trailing space, unlike the year
            // words.
            a = (anos == 1) ? " año " : " años ";
            m = (meses == 1) ? " mes " : " meses";
            // These side effects are what callers here rely on; edad drives the CHKT age branches.
            this.edad = anos;
            App.edad = anos.ToString();
            return anos.ToString() + a + meses.ToString() + m;

        }

        /// <summary>
        /// Returns today's validity answer, calling the service only when the stored answer was
        /// fetched before today. It depends on _appModel having been loaded by ObtenerCitas.
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask()
        {
            RespuestaValidity Vigencia = new RespuestaValidity();
            // fechaConsulta is stamped in ObtenerCitas, so this check allows at most one
            // successful service lookup per day.
            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
            {
                // The service gets the first 10 characters of the NSS. A null reply flows back as
                // null, which ObtenerCitas detects.
                Vigencia = await ServiceClient.ValidityAsync(_appModel.InfoSesion.NSS.Substring(0, 10));
            }
            else
            {
                // Same-day calls reuse the stored object; no network call is made.
                Vigencia = _appModel.EsVigente;
            }
            return Vigencia;

        }

    }

}
