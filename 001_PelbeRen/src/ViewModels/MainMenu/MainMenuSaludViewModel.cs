/*
 * Backs the health menu: each command either pushes a page directly or first decides which page to
 * open from the session and patient data saved in local storage. Setup reads that model once into
 * _appModel, and all commands share it; steps that change it write it back with SaveLocalData
 * before navigating, so the next page reads the update. The appointment and card commands limit a
 * validity lookup, and for the card an appointment lookup too, to 25 seconds with Task.WhenAny.
 * The CHKT command derives an age from characters of the CURP and uses it to choose a login,
 * registration or welcome path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.ViewModels.Discapacitados;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.COVID;
using PelbeRen.Pages.Discapacitados;
using PelbeRen.Pages.InstalacionesDRARONO;
using PelbeRen.Pages.Salud;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.ViewModels.MainMenu
{
    public class MainMenuSaludViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;
        /// <summary>
        /// Age in whole years, written by calcularEdad and read by the CHKT command right after
        /// that call; it holds only the most recently computed value.
        /// </summary>
        private int edad;

        public ICommand HomePageCommand { get; set; }
        public ICommand CodigoInfartoPageCommand { get; set; }
        public ICommand PrevencionCommand { get; set; }
        public ICommand AgendarCitaPageCommand { get; set; }
        public ICommand MisCitasPageCommand { get; set; }
        public ICommand CHKTPageCommand { get; set; }
        public ICommand DiscapacidadPageCommand { get; set; }
        public ICommand InfartoPageCommand { get; set; }
        public ICommand CitaEstomatologiaPageCommand { get; set; }
        public ICommand CarnetPageCommand { get; set; }
        public ICommand MaternidadPageCommand { get; set; }
        public ICommand CarnetOncologiaPageCommand { get; set; }

        /// <summary>
        /// Expects the owning page's navigation object; it is kept in _navigation and is also
        /// captured by the home command through Setup's parameter.
        /// </summary>
        public MainMenuSaludViewModel(INavigation navigation)
        {
            _navigation = navigation;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menú Salud");

            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            // Snapshot of stored data that the commands below read and update; ObtenerCitas
            // replaces it with a fresh read.
            _appModel = _localStorage.ReadLocalData();
            
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            CodigoInfartoPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new InstalacionesPage("CI"));
            });

            PrevencionCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new SaludPage());
            });

            // Opens an external web form inside the app's web view page rather than a native
            // screen.
            MaternidadPageCommand = new Command(() =>
            {
                _navigation.PushAsync(new WebViewPage("https://maternidad.example/maternidad-web-movil/incapacidad/registro"));
            });

            CarnetOncologiaPageCommand = new Command(async () =>
            {
                _navigation.PushAsync(new WebViewPage("https://oncologia.example/login"));
            });

            // Chooses the CHKT entry screen. With neither a session NSS nor a patient CURP, the
            // saved session and patient are reset before the login page opens; otherwise the
            // derived age chooses between the 15–19 login service and the general patient service.
            // Each path that finishes sets the page state back to Waiting.
            CHKTPageCommand = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS) && string.IsNullOrEmpty(_appModel.paciente.curp))
                {
                    _appModel.InfoSesion = new Sesion();
                    _appModel.paciente = new Paciente();
                    _localStorage.SaveLocalData(_appModel);
                    await _navigation.PushAsync(new ChktLoginPage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                else if (string.IsNullOrEmpty(_appModel.paciente.nss))
                {
                    var fechaNacimiento = new DateTime();

                    //Obtener la edad de la persona
                    fechaNacimiento = DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6),"yyMMdd",CultureInfo.InvariantCulture);
                    // Only the side effect on the edad field is used here; the returned text is
                    // discarded.
                    calcularEdad(fechaNacimiento, DateTime.Today);

                    // Ages 15 to 19 inclusive go through ServiceClient.ChktLogin; every other age,
                    // under 15 included, takes the else branch whatever its label says.
                    if(edad >= 15 && edad <= 19)/****15 a 19 años***/
                    {
                        PacienteChkt pacienteChktRespuesta = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        if (pacienteChktRespuesta != null)
                        {
                            _appModel.pacienteCHKT = pacienteChktRespuesta;
                            _localStorage.SaveLocalData(_appModel);
                            // NavegacionCHKT.Navegacion is called only after pacienteCHKT has been
                            // saved, so it can base the page it returns on that record.
                            Page paginaCHKT = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                            await _navigation.PushAsync(paginaCHKT);
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);

                        }
                        else
                        {
                            // A null result from the 15–19 login shows an alert and pushes no
                            // page.
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        }
                    }
                    else/***20 años o más***/
                    {
                        ChktPaciente pacienteChkt = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        // A response with null data counts as the service being unavailable: only
                        // an alert is shown and nothing is saved.
                        if (pacienteChkt.data != null)
                        {
                            // Data with an empty CURP leads to registration: the person details go
                            // into a new App.global, and the session CURP and email are copied
                            // into the stored patient and saved before the registration page
                            // opens.
                            if (string.IsNullOrEmpty(pacienteChkt.data.curp))
                            {
                                App.global = new ChktGlobalData();
                                App.global.personaCHKT = _appModel.RespuestaPersona.respuesta;
                                _appModel.paciente.curp = _appModel.InfoSesion.CURP;
                                _appModel.paciente.email = _appModel.InfoSesion.Correo;
                                _localStorage.SaveLocalData(_appModel);
                                await _navigation.PushAsync(new ChktRegistroPage());
                                SetPageState(AppEnumerators.PageStateEnum.Waiting);

                            }
                            else
                            {
                                // The returned record becomes the stored patient and is saved.
                                // App.global is then recreated, and DatosBusqueda must come after
                                // that because it writes into the new global object.
                                _appModel.paciente = pacienteChkt.data;
                                _appModel.paciente.setId(pacienteChkt.data.getId());
                                _localStorage.SaveLocalData(_appModel);
                                App.global = new ChktGlobalData();
                                DatosBusqueda();
                                await _navigation.PushAsync(new ChktBienvenidaPage(false));
                                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        }
                    }


                }
                else if (!string.IsNullOrEmpty(_appModel.paciente.nss) || !string.IsNullOrEmpty(_appModel.paciente.curp))
                {
                    var fechaNacimiento = new DateTime();

                    //Obtener la edad de la persona
                    fechaNacimiento = DateTime.ParseExact(_appModel.InfoSesion.CURP.Substring(4, 6), "yyMMdd", CultureInfo.InvariantCulture);
                    calcularEdad(fechaNacimiento, DateTime.Today);

                    if (edad >= 15 && edad <= 19)/****15 a 19 años***/
                    {
                        PacienteChkt pacienteChktRespuesta = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        if (pacienteChktRespuesta != null)
                        {
                            _appModel.pacienteCHKT = pacienteChktRespuesta;
                            _localStorage.SaveLocalData(_appModel);
                            Page paginaCHKT = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                            await _navigation.PushAsync(paginaCHKT);
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);

                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        }
                    }
                    else/***20 años o más***/
                    {
                        
                        // Unlike the branch above, null data here only skips the update: the
                        // welcome page still opens, using whatever patient record was already
                        // stored.
                        ChktPaciente pacienteChkt = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                        if (pacienteChkt.data != null)
                        {
                            _appModel.paciente = pacienteChkt.data;
                            _appModel.paciente.setId(pacienteChkt.data.getId());
                            _localStorage.SaveLocalData(_appModel);
                        }
                        App.global = new ChktGlobalData();
                        DatosBusqueda();
                        await _navigation.PushAsync(new ChktBienvenidaPage(false));
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }

                    
                }
                else
                {
                    Utils.ShowMessage("Presentas una incosistencia de datos.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
            
            // Without a session NSS, the CURP lookup page opens in agenda mode; otherwise NSS,
            // CURP and email are passed to AgendarCitaPage as a list in that order.
            AgendarCitaPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.AgendarCita, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    var listDatos = new List<string>();
                    listDatos.Add(_appModel.InfoSesion.NSS);
                    listDatos.Add(_appModel.InfoSesion.CURP);
                    listDatos.Add(_appModel.InfoSesion.Correo);
                    await _navigation.PushAsync(new AgendarCitaPage(AppEnumerators.ModoLogin.AgendarCita, listDatos, AppEnumerators.Acceso.Normal));
                }
            });

            MisCitasPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.MisCitas, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    // Processing stays on while validity is checked and until the chosen page has
                    // been pushed.
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    var noData = false;
                    var respNull = false;
                    // Starts as a fresh object so resp.respuesta can be read below even when the
                    // lookup times out or returns null.
                    var resp = new RespuestaValidity();
                    #region Vigencia
                    CancellationTokenSource validity = new CancellationTokenSource();

                    var validityTask = TimeOutTask();
                    // Waits for whichever finishes first, the validity lookup or a 25-second
                    // delay. The continuation then inspects validityTask, so resp changes only
                    // when the lookup finished in time with a non-null result; a later result is
                    // not used here.
                    await Task.WhenAny(validityTask, Task.Delay(25 * 1000, validity.Token)).ContinueWith((t) =>
                    {
                        if (!validityTask.IsCompleted)
                        {
                            noData = true;
                        }
                        else if (validityTask.Result == null)
                        {
                            respNull = true;
                        }
                        else
                        {
                            resp = validityTask.Result;
                        }
                    });
                    #endregion
                    // Only a response with respuesta set is cached, stamped with today's date so
                    // TimeOutTask reuses it for the rest of the day.
                    if (resp.respuesta != null)
                    {
                        _appModel.EsVigente = resp;
                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                        _localStorage.SaveLocalData(_appModel);
                    }

                    // ObtenerCitasPage opens only when no available appointments are cached and
                    // the validity data lists at least one beneficiary; every other case opens
                    // MisCitasPage.
                    if (_appModel.misCitas.listaDisponibles == null || _appModel.misCitas.listaDisponibles.Count == 0)
                    {
                        // EsVigente here can be the earlier cached copy when the refresh above did
                        // not replace it.
                        if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                        {
                            await _navigation.PushAsync(new Pages.CitaMedica.MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, true, _appModel.InfoSesion.Correo));
                        }
                        else
                        {
                            await _navigation.PushAsync(new Pages.CitaMedica.ObtenerCitasPage(AppEnumerators.ModoLogin.MisCitas));
                        }
                    }
                    else
                    {
                        await _navigation.PushAsync(new Pages.CitaMedica.MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, true, _appModel.InfoSesion.Correo));
                    }

                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
            
            DiscapacidadPageCommand = new Command(async () =>
            {
                // A new shared census view model is created on each tap, so values from an earlier
                // attempt do not carry over.
                App.censoDiscapacidadViewModel = new CensoDiscapacidadViewModel();

                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    // The two session flags are set as opposites in both branches.
                    App.censoDiscapacidadViewModel.ExisteSesionUsuario = false;
                    App.censoDiscapacidadViewModel.NoExisteSesionUsuario = true;
                    await _navigation.PushAsync(new LoginModuloPage());
                }
                else
                {
                    App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;
                    App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                    App.censoDiscapacidadViewModel.CurpUsuarioSesion = _appModel.InfoSesion.CURP;
                    App.censoDiscapacidadViewModel.EmailUsuarioSesion = _appModel.InfoSesion.Correo;
                    // The display name joins the three name parts with single spaces; an empty or
                    // null part leaves a double space.
                    App.censoDiscapacidadViewModel.NombreUsuarioSesion = _appModel.RespuestaPersona.respuesta.persona.nombre + " " + _appModel.RespuestaPersona.respuesta.persona.primerApellido + " " + _appModel.RespuestaPersona.respuesta.persona.segundoApellido;
                    // Only the first 10 characters of the session NSS are kept, so it must be at
                    // least 10 characters long.
                    App.censoDiscapacidadViewModel.NSS = _appModel.InfoSesion.NSS.Substring(0,10);
                    App.censoDiscapacidadViewModel.FechaNacimiento = _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento;

                    await _navigation.PushAsync(new InicioRegistroPage());
                }
            });

            // Same flow as the agenda command, but with the dental login mode and the
            // estomatologia access value.
            CitaEstomatologiaPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.CitaDental, AppEnumerators.Acceso.estomatologia));
                }
                else
                {
                    var listDatos = new List<string>();
                    listDatos.Add(_appModel.InfoSesion.NSS);
                    listDatos.Add(_appModel.InfoSesion.CURP);
                    listDatos.Add(_appModel.InfoSesion.Correo);
                    await _navigation.PushAsync(new AgendarCitaPage(AppEnumerators.ModoLogin.CitaDental, listDatos, AppEnumerators.Acceso.estomatologia));
                }
            });

            // With a session NSS, this refreshes the validity data and, when that lookup yields
            // respuesta, the appointment list as well. Both results reach other pages only through
            // what is saved to local storage, and no page is pushed here.
            CarnetPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.Carnet, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    var noData = false;
                    var respNull = false;
                    var resp = new RespuestaValidity();
                    #region Vigencia
                    CancellationTokenSource validity = new CancellationTokenSource();

                    var validityTask = TimeOutTask();
                    await Task.WhenAny(validityTask, Task.Delay(25 * 1000, validity.Token)).ContinueWith((t) =>
                    {
                        if (!validityTask.IsCompleted)
                        {
                            noData = true;
                        }
                        else if (validityTask.Result == null)
                        {
                            respNull = true;
                        }
                        else
                        {
                            resp = validityTask.Result;
                        }
                    });
                    #endregion
                    if (resp.respuesta != null)
                    {
                        _appModel.EsVigente = resp;
                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                        _localStorage.SaveLocalData(_appModel);

                        #region Citas
                        var citas = new Citas();
                        CancellationTokenSource source = new CancellationTokenSource();

                        // Runs only after the validity result has been saved and is limited to 25
                        // seconds, like the validity lookup; ObtenerCitas re-reads storage and so
                        // starts from that save.
                        var task = ObtenerCitas();
                        await Task.WhenAny(task, Task.Delay(25 * 1000, source.Token)).ContinueWith((t) =>
                        {
                            if (!task.IsCompleted)
                            {
                                noData = true;
                            }
                            else if (task.Result == null)
                            {
                                respNull = true;
                            }
                            else
                            {
                                citas = task.Result;
                            }
                        });
                        #endregion
                    }
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
        }


        /// <summary>
        /// Maps the stored patient's estatus_notificacion string onto the notification status in
        /// App.global, so App.global and its paciente must already exist; a string matching no case
        /// leaves the status unchanged.
        /// </summary>
        public void DatosBusqueda()
        {
            var id = App.global.paciente.curp;
            var nss = App.global.paciente.nss;

            switch (_appModel.paciente.estatus_notificacion)
            {
                case "statusInicial":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.StatusInicial;
                    break;
                case "primeraVisita":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
                    break;
                case "programarCitaLaboratorio":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.ProgramarCitaLaboratorio;
                    break;
                case "citaLaboratorio":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.CitaLaboratorio;
                    break;
                case "segundaVisita":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.SegundaVisita;
                    break;
                case "programarCitaMedico":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.ProgramarCitaMedico;
                    break;
                case "citaMedico":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.CitaMedico;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the cached validity when it was fetched today; otherwise it calls
        /// ServiceClient.ValidityAsync with the first 10 characters of the session NSS. For
        /// example, a fechaConsulta of yesterday triggers the network call, while one of today
        /// returns _appModel.EsVigente without it. The 25-second limit is applied by the callers,
        /// not here.
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask()
        {
            RespuestaValidity respValidity = new RespuestaValidity();
            List<string> datosUsuario = new List<string>();
            datosUsuario.Add(_appModel.InfoSesion.NSS);
            datosUsuario.Add(_appModel.InfoSesion.CURP);
            datosUsuario.Add(_appModel.InfoSesion.Correo);

            
            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
            {
                respValidity = await ServiceClient.ValidityAsync(datosUsuario[0].Substring(0,10));
            }
            else
            {
                respValidity = _appModel.EsVigente;
            }

            return respValidity;
        }

        /// <summary>
        /// Re-reads local storage into _localStorage and _appModel before the call, so it works on
        /// the data the caller has just saved. A null result from CitasAsync is returned as is and
        /// nothing is saved; otherwise it is stored as citasCarnet with today's date as text in the
        /// current culture's format.
        /// </summary>
        private async Task<Citas> ObtenerCitas()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            Citas respCitas = await ServiceClient.CitasAsync(_appModel.InfoSesion.NSS.Substring(0,10),"1");
            if (respCitas != null)
            {
                _appModel.citasCarnet = respCitas;
                _appModel.citasCarnet.fechaupdt = DateTime.Today.ToString();
                _localStorage.SaveLocalData(_appModel);
            }
            return respCitas;

        }

        /// <summary>
        /// Computes whole years and leftover months between the two dates, stores the years in edad
        /// and App.edad, and returns both as text. Example: born 20 May 2008, today 10 May 2024:
        /// years 16 drop to 15 because the birthday is still ahead; months 0 + 12 = 12, minus 1
        /// because day 10 is before day 20, gives 11, and 11 % 12 = 11, so the result is "15 años
        /// 11 meses".
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            var anyos = hoy.Year - fnacimiento.Year;
            var meses = hoy.Month - fnacimiento.Month;

            // A year is subtracted when the birth month is later in the year, or when it is the
            // same month with a later day.
            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
            {
                anyos--;
            }

            // Adding 12 keeps the months non-negative, and the day adjustment and modulo then
            // bring the value into 0–11.
            meses += 12;

            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }

            meses %= 12;

            string textoAnios = anyos == 1 ? " año " : " años ";
            string textoMeses = meses == 1 ? " mes " : " meses";

            edad = anyos;
            App.edad = anyos.ToString();
            return anyos.ToString() + textoAnios + meses + textoMeses;
        }
    }
}
