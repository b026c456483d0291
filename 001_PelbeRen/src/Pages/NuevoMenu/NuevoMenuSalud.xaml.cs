/*
 * Builds the health menu page and routes taps on its entries to the matching feature pages. The
 * constructor logs analytics events and fills MenuItemsSalud, which the XAML list binds to through
 * BindingContext. ListView_ItemTapped matches each tapped entry by its title and opens an
 * appointment, CHKT, heart-attack map, prevention, HPV, disability or family-violence page. Each
 * tap reloads the AppModel from ILocalStorage into _appModel, and TimeOutTask and DatosBusqueda
 * read that field, so they only work after a tap has loaded it. Service results are saved back to
 * local storage before navigating, and some branches also replace shared App state (App.global,
 * App.censoDiscapacidadViewModel, App.edad).
 */
using PelbeRen.Classes;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Classes.CHKTFase4;
using static PelbeRen.Classes.Enumerators;
using PelbeRen.Classes.Menu;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Models;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.NuevoViolenciaFamiliar;
using PelbeRen.Pages.Salud;
using PelbeRen.ViewModels.Discapacitados;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using static PelbeRen.Entities.ChktGlobalData;
using static PelbeRen.Entities.ChktPaciente;

namespace PelbeRen.Pages.NuevoMenu
{
    public partial class NuevoMenuSalud : ContentPage
    {
        /// <summary>
        /// Resolved again on every tap; it loads the model at the start of a tap and saves any
        /// changes made during that tap.
        /// </summary>
        private ILocalStorage _localStorage;
        /// <summary>
        /// Snapshot of the locally stored app data, replaced on every tap; it is null until the
        /// first tap, so TimeOutTask and DatosBusqueda must not run before one.
        /// </summary>
        public AppModel _appModel;
        /// <summary>
        /// Whole years of age, set as a side effect of calcularEdad and read by the CHKT branch
        /// right after calling it.
        /// </summary>
        private int edad;
        private INavigation navigation;

        public IList<MasterPageItem> MenuItemsSalud { get; private set; }

        /// <summary>
        /// Exposes the ListView named ListaView in the XAML so the tap handler can lock and unlock
        /// it.
        /// </summary>
        public ListView listaview
        {
            get { return ListaView; }
        }

        InfoViolencia infoViolencia = new InfoViolencia();

        public NuevoMenuSalud()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
            // The screen view is reported through the IAnalyticsService dependency, skipped if
            // none is registered, and also directly to Firebase Analytics as a select-content
            // event with item id 4.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menu_Salud");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Menu_Salud", "Page");
            Dictionary<string, Object> mixParamaters = new Dictionary<string, Object>()
            {
                {ParameterName.ItemId , 4}, {ParameterName.ItemName , "Menu_Salud"}
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, mixParamaters);
            // Titles here must match the strings compared in ListView_ItemTapped character for
            // character, accents included, or a tap on that entry opens nothing.
            MenuItemsSalud = new List<MasterPageItem>();
            MenuItemsSalud.Add(new MasterPageItem { Title = "Cita médica familiar", IconSource = "menucitamedica.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "Mis citas", IconSource = "MiCita.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "Cita dental", IconSource = "Cita_dental.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "CHKT en línea", IconSource = "icono_CHKT_menu.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "Código infarto", IconSource = "menucodigoinfarto.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "Prevención", IconSource = "menuprevencion.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "Resultados VPH", IconSource = "menuvph.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "Registro de discapacidad", IconSource = "RegistroDiscapacidades.png" });
            MenuItemsSalud.Add(new MasterPageItem { Title = "Violencia familiar y sexual", IconSource = "icon_violencia.png" });
            // Binding to the page itself lets the XAML reach MenuItemsSalud.
            BindingContext = this;
        }

        /// <summary>
        /// Returns the cached validity result unless it was fetched before today. In that case it
        /// queries ServiceClient.ValidityAsync with the first ten characters of the session NSS,
        /// and Substring throws if the NSS is shorter than ten. Only the first of the three args is
        /// used.
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask()
        {
            RespuestaValidity task2 = new RespuestaValidity();
            List<string> args = new List<string>();

            args.Add(_appModel.InfoSesion.NSS);
            args.Add(_appModel.InfoSesion.CURP);
            args.Add(_appModel.InfoSesion.Correo);
            // Comparing against today's date keeps the remote call to at most once per day,
            // because the caller stamps a refreshed result with today's date before saving it.
            if (_appModel.EsVigente.fechaConsulta < System.DateTime.Today.Date)
            {
                task2 = await ServiceClient.ValidityAsync(args[0].Substring(0, 10));
            }
            else
            {
                task2 = _appModel.EsVigente;
            }

            return task2;
        }

        /// <summary>
        /// Translates the textual notification status stored on the patient into the enum kept on
        /// App.global. It writes into whatever App.global currently is, so callers create a new
        /// ChktGlobalData first. An unrecognized or null status falls to default and leaves that
        /// field as the new instance holds it.
        /// </summary>
        public void DatosBusqueda()
        {
            var CURP = App.global.paciente.curp;
            var NSS = App.global.paciente.nss;
            switch (_appModel.paciente.estatus_notificacion)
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
                default:
                    break;
            }
        }

        /// <summary>
        /// Computes whole years and leftover months between the two dates and returns text such as
        /// "18 años 6 meses". The CHKT branch ignores the text and relies only on the side effects
        /// on edad and App.edad. Example: birth month 8 day 20, today month 3 day 10, year
        /// difference 19. Here meses is -5, so años drops to 18; then 12 - 5 = 7, today's day is
        /// earlier so it becomes 6, and 6 % 12 = 6.
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            var años = hoy.Year - fnacimiento.Year;
            var meses = hoy.Month - fnacimiento.Month;

            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
            {
                --años;
            }

            // Adding 12 keeps the month count non-negative, and the modulo below undoes it when
            // months were already non-negative: 2 becomes 14, then 2 again.
            meses = 12 + meses;
            if (hoy.Day < fnacimiento.Day)
                --meses;

            meses = meses % 12;

            var sufijoaños = años == 1 ? " año " : " años ";
            var sufijomeses = meses == 1 ? " mes " : " meses";
            edad = años;
            App.edad = años.ToString();
            return años.ToString() + sufijoaños + meses.ToString() + sufijomeses;
        }


        /// <summary>
        /// Handles a tap on one menu entry. The list is disabled while the handler runs so that a
        /// second tap during the awaited service calls and navigation is ignored. It is re-enabled
        /// at the end, and also by the early return in the Código infarto branch.
        /// </summary>
        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (listaview.IsEnabled)
            {
                listaview.IsEnabled = false;
                _localStorage = DependencyService.Get<ILocalStorage>();
                // Reloaded on each tap so routing reflects data saved by other pages since the
                // last tap.
                _appModel = _localStorage.ReadLocalData();
                if (e.Item != null)
                {
                    var item = e.Item as MasterPageItem;
                    if (item.Title.Equals("Cita médica familiar"))
                    {
                        // With no NSS in the session, the user first identifies by CURP. Otherwise
                        // the NSS, CURP and email are passed in that order to the scheduling page.
                        if (_appModel != null && String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                            await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.AgendarCita, Acceso.Normal));
                        else
                        {
                            List<string> args = new List<string>();
                            args.Add(_appModel.InfoSesion.NSS);
                            args.Add(_appModel.InfoSesion.CURP);
                            args.Add(_appModel.InfoSesion.Correo);
                            await Navigation.PushAsync(new AgendarCitaPage(ModoLogin.AgendarCita, args, Acceso.Normal));
                        }
                    }
                    else if (item.Title.Equals("Mis citas"))
                    {
                        // Without a session NSS, the user identifies by CURP before seeing
                        // appointments.
                        if (String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {

                            await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.MisCitas, Acceso.Normal));
                        }
                        else
                        {
                            var noData = false;
                            var respNull = false;
                            RespuestaValidity task2 = new RespuestaValidity();
                            var myTimeout = new CancellationTokenSource();
                            // Races the validity lookup against a 25-second delay. If the lookup
                            // has not finished or returned null, task2 keeps the freshly
                            // constructed instance. The cached result is replaced only when
                            // task2.respuesta is non-null.
                            var task1 = TimeOutTask();
                            await Task.WhenAny(task1, Task.Delay(25000, myTimeout.Token)).ContinueWith((t) =>
                            {
                                if (!task1.IsCompleted)
                                {
                                    noData = true;
                                }
                                else if (task1.Result == null)
                                {
                                    respNull = true;
                                }
                                else
                                    task2 = task1.Result;


                            });

                            if (task2.respuesta != null)
                            {
                                // The refreshed result is stamped with today's date so TimeOutTask
                                // reuses it for the rest of the day instead of calling the service
                                // again.
                                _appModel.EsVigente = task2;
                                _appModel.EsVigente.fechaConsulta = System.DateTime.Today.Date;
                                _localStorage.SaveLocalData(_appModel);
                            }

                            // Stored available appointments lead straight to MisCitasPage. With
                            // none, a validity result that lists beneficiaries leads to
                            // ObtenerCitasPage, and with no beneficiaries either, MisCitasPage
                            // opens.
                            if (_appModel.misCitas.listaDisponibles == null || _appModel.misCitas.listaDisponibles.Count == 0)
                            {

                                if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                                {
                                    var newPage = new MisCitasPage(ModoLogin.MisCitas, true, true, _appModel.InfoSesion.Correo);
                                    await Navigation.PushAsync(newPage);

                                }
                                else
                                {
                                    await Navigation.PushAsync(new ObtenerCitasPage(ModoLogin.MisCitas));
                                }
                            }
                            else
                            {
                                await Navigation.PushAsync(new MisCitasPage(ModoLogin.MisCitas, true, true, _appModel.InfoSesion.Correo));
                            }
                        }
                    }
                    else if (item.Title.Equals("Cita dental"))
                    {
                        if (_appModel != null && String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                            await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.CitaDental, Acceso.Normal));
                        else
                        {
                            List<string> args = new List<string>();
                            args.Add(_appModel.InfoSesion.NSS);
                            args.Add(_appModel.InfoSesion.CURP);
                            args.Add(_appModel.InfoSesion.Correo);
                            // Same flow as the family appointment, but the dental mode and
                            // Acceso.estomatologia select the dental service.
                            await Navigation.PushAsync(new AgendarCitaPage(ModoLogin.CitaDental, args, Acceso.estomatologia));
                        }
                    }
                    else if (item.Title.Equals("CHKT en línea"))
                    {
                        // There are three cases. With no session NSS and no stored patient CURP,
                        // the user goes to the CHKT login with session and patient cleared. A
                        // stored patient without NSS is routed by age. A patient with NSS or CURP
                        // is routed by a narrower age band. Anything else shows a
                        // data-inconsistency message.
                        if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS) && string.IsNullOrEmpty(_appModel.paciente.curp))
                        {
                            //CHKT LLAMADA de Login
                            _appModel.InfoSesion = new Sesion();
                            // Clearing and saving before navigating means the login page reads no
                            // leftover session or patient data from storage.
                            _appModel.paciente = new Paciente();
                            _localStorage.SaveLocalData(_appModel);
                            await Navigation.PushAsync(new ChktLoginPage());
                        }
                        else if (string.IsNullOrEmpty(_appModel.paciente.nss))
                        {
                            // Characters 5 to 10 of the CURP are read as a yyMMdd birth date;
                            // ParseExact throws if they do not form a valid date.
                            string nacimiento = _appModel.InfoSesion.CURP.Substring(4, 6);
                            DateTime birthDate = DateTime.ParseExact(nacimiento, "yyMMdd", CultureInfo.InvariantCulture);
                            calcularEdad(birthDate, DateTime.Today);
                            // Users aged 19 or younger use the CHKT login call; older users go
                            // through the patient lookup instead.
                            if (edad <= 19)
                            {
                                //CHKT LLAMADA de Login
                                PacienteChkt pacienteChkt = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                // A returned CHKT patient is stored, and NavegacionCHKT.Navegacion
                                // chooses which page to open.
                                if (pacienteChkt != null)
                                {
                                    _appModel.pacienteCHKT = pacienteChkt;
                                    _localStorage.SaveLocalData(_appModel);
                                    Page pagina = NavegacionCHKT.Navegacion();
                                    await Navigation.PushAsync(pagina);
                                }
                                else
                                {
                                    // When no CHKT patient is returned, only an alert is shown and
                                    // nothing is stored.
                                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                                }
                            }
                            else
                            {
                                //CHKT LLAMADA ObtenerPaciente
                                ChktPaciente chktPaciente = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                // Data without a CURP is handled as an unregistered patient. A
                                // fresh global state is seeded with the person data, the session
                                // CURP and email are copied onto the patient, and the registration
                                // page opens. Data with a CURP replaces the stored patient, and
                                // the welcome page opens.
                                if (chktPaciente.data != null)
                                {
                                    if (string.IsNullOrEmpty(chktPaciente.data.curp))
                                    {
                                        //CHKT PantallaRegistro
                                        App.global = new ChktGlobalData();
                                        App.global.personaCHKT = _appModel.RespuestaPersona.respuesta;
                                        _appModel.paciente.curp = _appModel.InfoSesion.CURP;
                                        _appModel.paciente.email = _appModel.InfoSesion.Correo;
                                        _localStorage.SaveLocalData(_appModel);
                                        await Navigation.PushAsync(new ChktRegistroPage());
                                    }
                                    else
                                    {
                                        //CHKT Bienvenida

                                        _appModel.paciente = chktPaciente.data;
                                        _appModel.paciente.setId(chktPaciente.data.getId());
                                        _localStorage.SaveLocalData(_appModel);
                                        App.global = new ChktGlobalData();
                                        // DatosBusqueda must follow the new ChktGlobalData so the
                                        // status lands on the instance just created.
                                        DatosBusqueda();
                                        await Navigation.PushAsync(new ChktBienvenidaPage(false));
                                    }
                                }
                                else
                                {
                                    // When the lookup returns no data, the service is reported as
                                    // unavailable and no navigation happens.
                                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                                }

                            }
                        }
                        else if (!string.IsNullOrEmpty(_appModel.paciente.nss) || !string.IsNullOrEmpty(_appModel.paciente.curp))
                        {

                            string nacimiento = _appModel.InfoSesion.CURP.Substring(4, 6);
                            DateTime birthDate = DateTime.ParseExact(nacimiento, "yyMMdd", CultureInfo.InvariantCulture);
                            calcularEdad(birthDate, DateTime.Today);
                            // In this band, only ages 15 to 19 use the CHKT login call; users
                            // under 15 or over 19 take the patient lookup.
                            if (edad >= 15 && edad <= 19)
                            {
                                //CHKT LLAMADA de Login
                                PacienteChkt pacienteChkt = await ServiceClient.ChktLogin(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                if (pacienteChkt != null)
                                {
                                    _appModel.pacienteCHKT = pacienteChkt;
                                    _localStorage.SaveLocalData(_appModel);
                                    Page pagina = NavegacionCHKT.Navegacion();
                                    await Navigation.PushAsync(pagina);
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Pantalla de registro (Tal vez)", "Aceptar");
                                }
                            }
                            else
                            {
                                //CHKT ObtenerPaciente
                                ChktPaciente chktPaciente = await ChktServices.GetPaciente(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo);
                                // Unlike the branch above, the welcome page opens even when no
                                // data came back, and the previously stored patient stays in
                                // place.
                                if (chktPaciente.data != null)
                                {
                                    _appModel.paciente = chktPaciente.data;
                                    _appModel.paciente.setId(chktPaciente.data.getId());
                                    _localStorage.SaveLocalData(_appModel);
                                }
                                App.global = new ChktGlobalData();
                                DatosBusqueda();
                                await Navigation.PushAsync(new ChktBienvenidaPage(false));
                            }
                        }
                        else
                        {
                            Utils.ShowMessage("Presentas una incosistencia de datos.");
                        }
                    }
                    else if (item.Title.Equals("Código infarto"))
                    {
                        // The map needs location permission. If it is not granted, the list is
                        // re-enabled here because the return skips the re-enable at the end of the
                        // handler.
                        var permissions = await Utils.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Location);
                        if (permissions != Plugin.Permissions.Abstractions.PermissionStatus.Granted) { listaview.IsEnabled = true; return; }
                        await Navigation.PushAsync(new MapaPorFiltros(ACCESOS.CI));
                        
                    }
                    else if (item.Title.Equals("Prevención"))
                    {
                        await Navigation.PushAsync(new SaludPage());
                    }
                    else if (item.Title.Equals("Resultados VPH"))
                    {
                        await Navigation.PushAsync(new VPH.InfoVPHPage());
                    }
                        
                    else if (item.Title.Equals("Registro de discapacidad"))
                    {
                        // A new view model replaces any previous one on App each time, so the
                        // disability pages start from the session state set here.
                        App.censoDiscapacidadViewModel = new CensoDiscapacidadViewModel();
                        if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            App.censoDiscapacidadViewModel.ExisteSesionUsuario = false;
                            App.censoDiscapacidadViewModel.NoExisteSesionUsuario = true;
                            await Navigation.PushAsync(new Discapacitados.LoginModuloPage());
                        }
                        else
                        {
                            App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;
                            App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                            App.censoDiscapacidadViewModel.CurpUsuarioSesion = _appModel.InfoSesion.CURP;
                            App.censoDiscapacidadViewModel.EmailUsuarioSesion = _appModel.InfoSesion.Correo;
                            App.censoDiscapacidadViewModel.NombreUsuarioSesion = _appModel.RespuestaPersona.respuesta.persona.nombre + " " + _appModel.RespuestaPersona.respuesta.persona.primerApellido + " " + _appModel.RespuestaPersona.respuesta.persona.segundoApellido;
                            // Only the first ten characters of the NSS are passed on, while the
                            // full name is built from the stored person record joined with single
                            // spaces.
                            App.censoDiscapacidadViewModel.NSS = _appModel.InfoSesion.NSS.Substring(0, 10);
                            App.censoDiscapacidadViewModel.FechaNacimiento = _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento;
                            await Navigation.PushAsync(new Discapacitados.InicioRegistroPage());
                        }
                    }
                    else if (item.Title.Equals("Violencia familiar y sexual"))
                    {
                        if (_appModel != null && String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                            await Navigation.PushAsync(new ConsultaCURPPage(ModoLogin.ViolenciaFamiliar, Acceso.Normal));
                        else
                        {
                            await Navigation.PushAsync(new MenuViolenciaFamiliarPage());
                        }
                    }
                }
            }
            // Reached after every branch except the denied-permission return, including when
            // e.Item is null.
            listaview.IsEnabled = true;
        }

        /// <summary>
        /// Pushes a new HomePage on top of the current navigation stack.
        /// </summary>
        async void ButtonHome(object sender, System.EventArgs args)
        {
            await Navigation.PushAsync(new HomePage());
        }

        /// <summary>
        /// Runs each time the page is shown. After GarbagePageCollector.RemoveAllPages runs on the
        /// stack, a new HomePage is inserted directly beneath this page so the back button leads
        /// there.
        /// </summary>
        protected override void OnAppearing()
        {
            GarbagePageCollector.RemoveAllPages(Navigation);
            Navigation.InsertPageBefore(new HomePage(), this);
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, true);
        }

    }
}
