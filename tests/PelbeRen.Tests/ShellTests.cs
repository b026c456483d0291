using System;
using System.Collections.Generic;
using System.Linq;
using PelbeRen.Classes.Menu;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.Discapacitados;
using PelbeRen.Pages.NuevoMenu;
using PelbeRen.Pages.RPCI;
using PelbeRen.ViewModels.COVID;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PelbeRen.Tests
{
    /// <summary>The app's shell: home tiles, side menu, health menu, bottom bar and the plain pages.</summary>
    public class ShellTests
    {
        const string Maria = "LOHG850721MDFPRD04", Jose = "MAGA781102HJCRRN07", Ana = "TODA080930MNLRZNA5";

        [Fact]
        public void HomeTilesOpenTheLoginHubWithoutSessionAndTheFeatureWithOne()
        {
            // With no session, each of these tiles opens the same ConsultaCURPPage login hub. Only
            // the hub's view model type shows which feature it continues to, so the test compares
            // that type's name.
            var sinSesion = new Dictionary<string, string>
            {
                ["Consulta tu NSS"] = "LoginConsultaNSSPageViewModel",
                ["Cita medicina familiar"] = "LoginAgendarCitaViewModel",
                ["Vigencia de derechos"] = "LoginConsultaVigenciaPageViewModel",
                ["Alta o cambio de clínica"] = "LoginAltaCambioUMFPageViewModel",
                ["Violencia familiar y sexual"] = "LoginViolenciaFamiliarViewModel",
                ["Constancia de semanas cotizadas"] = "LoginSemanasCotizadasViewModel",
                ["Constancia de no derechohabiencia"] = "LoginNoDerechohabienciaViewModel",
            };
            // Each tile is tapped from a freshly rebuilt home page, because Home stores a new
            // model and replaces MainPage on every round.
            foreach (var (tile, vm) in sinSesion)
            {
                AppHost.Home();
                Assert.Equal(vm, Assert.IsType<ConsultaCURPPage>(Open(tile)).BindingContext.GetType().Name);
            }
            // With Maria logged in, the tiles skip the hub and open their feature page. Revista,
            // MARSS and Código infarto are checked only in this logged-in list.
            var conSesion = new Dictionary<string, Type>
            {
                ["Consulta tu NSS"] = typeof(CambiaClinicaResultadoPage),
                ["Revista"] = typeof(Pages.Revista.RevistaPage),
                ["Módulo Atención Respitatoria (MARSS)"] = typeof(MapaPorFiltros),
                ["Cita medicina familiar"] = typeof(AgendarCitaPage),
                ["Vigencia de derechos"] = typeof(CambiaClinicaResultadoPage),
                ["Alta o cambio de clínica"] = typeof(InfoUMFActualPage),
                ["Código infarto"] = typeof(MapaPorFiltros),
                ["Violencia familiar y sexual"] = typeof(Pages.NuevoViolenciaFamiliar.MenuViolenciaFamiliarPage),
                ["Constancia de semanas cotizadas"] = typeof(Pages.SemanasCotizadas.SemanasCotizadasInfoPage),
                ["Constancia de no derechohabiencia"] = typeof(Pages.NoDerechohabiencia.NoDerechohabienciaInfoPage),
            };
            foreach (var (tile, page) in conSesion)
            {
                HomeAs(Maria);
                Assert.IsType(page, Open(tile));
            }
        }

        [Fact]
        public void SideMenuOpensEachEntryAsANewDetailAndCloses()
        {
            AppHost.Home();
            // A logged-out side menu has exactly these five rows, in this order. A "Cerrar sesión"
            // row is added only when a session exists, as the logout tests check.
            Assert.Equal(new[] { "Salud", "Tramita", "Ubica", "Revista Familia DRARONO", "Información" }, MenuItems().Select(i => i.Title));

            var salud = AppHost.HealthMenu();
            // Salud is pushed on top of home instead of replacing it, and the drawer is closed
            // after the tap.
            Assert.Equal(new[] { typeof(HomePage), typeof(NuevoMenuSalud) }, salud.Navigation.NavigationStack.Select(p => p.GetType()));
            Assert.False(Master.IsPresented);
            AppHost.Menu("Tramita");
            // Tramita, by contrast, becomes a new detail page whose stack holds only itself.
            Assert.Single(AppHost.WaitFor<MenuTramita>().Navigation.NavigationStack);
            AppHost.Menu("Revista Familia DRARONO");
            AppHost.WaitFor<Pages.Revista.RevistaPage>();
            AppHost.Menu("Información");
            var info = AppHost.WaitFor<MenuInformacion>();
            AppHost.Menu("Información");
            // Choosing Información again builds a new page rather than reusing the one already
            // shown.
            Assert.NotSame(info, AppHost.WaitFor<MenuInformacion>());
        }

        [Fact]
        public void TramitaMenuOpensTheProcedures()
        {
            // With no session, these procedures open the CURP hub, told apart by its view model.
            foreach (var (boton, vm) in new[] { ("Consulta NSS", "LoginConsultaNSSPageViewModel"), ("Alta o cambio de clínica", "LoginAltaCambioUMFPageViewModel"),
                                                ("Constancia de semanas cotizadas", "LoginSemanasCotizadasViewModel") })
            {
                Tramita(null);
                Assert.Equal(vm, Assert.IsType<ConsultaCURPPage>(Open(boton)).BindingContext.GetType().Name);
            }
            // With Jose logged in, the same kind of buttons open their pages directly.
            foreach (var (boton, page) in new[] { ("Vigencia de derechos", typeof(CambiaClinicaResultadoPage)), ("Alta o cambio de clínica", typeof(InfoUMFActualPage)),
                                                  ("Constancia de no derechohabiencia", typeof(Pages.NoDerechohabiencia.NoDerechohabienciaInfoPage)) })
            {
                Tramita(Jose);
                Assert.IsType(page, Open(boton));
            }
            // These two buttons open a web view whose WebViewViewModel holds the given address;
            // they are checked only with no session.
            foreach (var (boton, url) in new[] { ("Incapacidad por maternidad", "https://procedures.example/maternidad-web-movil/incapacidad/registro"),
                                                 ("Licencia 140 Bis", "https://procedures.example/licencia-140-bis-web/acceso") })
            {
                Tramita(null);
                Assert.Equal(url, Assert.IsType<WebViewViewModel>(Open(boton).BindingContext).url);
            }
        }

        [Fact]
        public void HealthMenuItemsOpenTheirFeatures()
        {
            // Each expected value joins the page type and the view model type with a space, so one
            // comparison checks both.
            var sinSesion = new (string, string)[]
            {
                ("Cita médica familiar", "ConsultaCURPPage LoginAgendarCitaViewModel"),
                ("Mis citas", "ConsultaCURPPage LoginMisCitasViewModel"),
                ("Cita dental", "ConsultaCURPPage LoginAgendarCitaViewModel"),
                ("CHKT en línea", "ChktLoginPage ChktLoginPageViewModel"),
                ("Código infarto", "MapaPorFiltros InstalacionesPageViewModel"),
                ("Registro de discapacidad", "LoginModuloPage CensoDiscapacidadViewModel"),
                ("Violencia familiar y sexual", "ConsultaCURPPage LoginViolenciaFamiliarViewModel"),
            };
            // One home page serves all seven rows, because HealthItem reopens Salud from the side
            // menu before each tap.
            AppHost.Home();
            foreach (var (item, shown) in sinSesion)
            {
                var page = HealthItem(item);
                Assert.Equal(shown, page.GetType().Name + " " + page.BindingContext.GetType().Name);
            }
            HomeAs(Maria);
            // With a session, Cita dental skips the login hub and opens AgendarCitaPage.
            Assert.IsType<AgendarCitaPage>(HealthItem("Cita dental"));
            var salud = AppHost.HealthMenu();
            Assert.IsType<HomePage>(Open("Inicio"));
            // After leaving through Inicio, the health menu's list must still be enabled.
            Assert.True(salud.listaview.IsEnabled);
        }

        [Fact]
        public void BottomBarOpensTheMapHomeAndMisCitas()
        {
            AppHost.Home();
            // Starting logged out from the disability login page, the bottom bar's Salud opens the
            // Mis citas login.
            AppHost.Tap("Registro de discapacidad");
            AppHost.WaitFor<LoginModuloPage>();
            Assert.Equal("LoginMisCitasViewModel", Open("Salud").BindingContext.GetType().Name);

            // For each bottom-bar button the expected stack is home, then the info page, then the
            // new page. The bar therefore pushes onto the current stack rather than resetting it.
            foreach (var (tap, page) in new[] { ("Ubica", typeof(MapaPorFiltros)), ("Inicio", typeof(HomePage)), ("Salud", typeof(ObtenerCitasPage)) })
            {
                HomeAs(Maria);
                AppHost.Tap("Constancia de no derechohabiencia");
                var info = AppHost.WaitFor<Pages.NoDerechohabiencia.NoDerechohabienciaInfoPage>();
                Assert.IsType(page, Open(tap));
                // Last picks the newest shown page of the expected type, since HomePage also
                // appears earlier in Host.Shown.
                Assert.Equal(new[] { typeof(HomePage), info.GetType(), page }, Host.Shown.Last(p => p.GetType() == page).Navigation.NavigationStack.Select(p => p.GetType()));
            }
        }

        [Fact]
        public void MisCitasEntryStoresTodaysValidityAndChoosesByBeneficiaries()
        {
            HomeAs(Maria);
            // Opening Mis citas stores a validity record dated today. Maria has beneficiaries, so
            // she lands on ObtenerCitasPage.
            Assert.IsType<ObtenerCitasPage>(HealthItem("Mis citas"));
            var guardado = Stored().EsVigente;
            Assert.Equal(DateTime.Today, guardado.fechaConsulta);
            Assert.NotEmpty(guardado.beneficiarios);

            // Ana has no beneficiaries, so she goes to MisCitasPage instead, and the stored record
            // carries her CURP and an empty list.
            HomeAs(Ana);
            Assert.IsType<MisCitasPage>(HealthItem("Mis citas"));
            Assert.Equal(Ana, Stored().EsVigente.Curp);
            Assert.Empty(Stored().EsVigente.beneficiarios);
        }

        [Fact]
        public void ChktEntryLogsInTeenagersAndLooksUpAdults()
        {
            AppHost.Home();
            // Logged out, CHKT en línea opens its own login page, not the CURP hub.
            Assert.IsType<ChktLoginPage>(Open("CHKT en línea"));

            HomeAs(Ana);
            var page = Open("CHKT en línea");
            var chkt = Stored().pacienteCHKT;
            Assert.Equal(Ana, chkt.paciente.cveCurp);
            // The page Ana lands on depends on the stored patient's saved position. With no
            // viewActual it is a page in HomePage's namespace; otherwise it is a CHKTFase4 page.
            Assert.Equal(chkt.posicionEnAutomata?.viewActual == null ? typeof(HomePage).Namespace : "PelbeRen.Pages.CHKTFase4", page.GetType().Namespace);

            foreach (var curp in new[] { Maria, Jose })
            {
                HomeAs(curp);
                // An adult already known to the server as a CHKT patient gets the welcome page,
                // and anyone else gets registration. The stored paciente carries the CURP either
                // way.
                bool registrado = AppHost.Server.Store.PacienteChkt(curp) != null;
                Assert.IsType(registrado ? typeof(ChktBienvenidaPage) : typeof(ChktRegistroPage), Open("CHKT en línea"));
                Assert.Equal(curp, Stored().paciente.curp);
            }
        }

        [Fact]
        public void RpciEntryOpensTheReportOrTheRegistrationBySubscription()
        {
            AppHost.Home();
            Assert.Equal("LoginRPCIViewModel", Open("Reporte Personalizado de Cotización al DRARONO").BindingContext.GetType().Name);
            foreach (var curp in new[] { Maria, Jose })
            {
                HomeAs(curp);
                // Logged in, the RPCI page follows the subscription flag in the server's record:
                // the report when subscribed, registration otherwise.
                Assert.IsType(Persona(curp).Rpci.Suscrito ? typeof(ReporteRPCIPage) : typeof(RegistroRPCIPage), Open("Reporte Personalizado de Cotización al DRARONO"));
            }
            // The same entry on the Tramita menu follows the same rule.
            Tramita(Maria);
            Assert.IsType(Persona(Maria).Rpci.Suscrito ? typeof(ReporteRPCIPage) : typeof(RegistroRPCIPage), Open("Reporte Personalizado de Cotización al DRARONO"));
        }

        [Fact]
        public void DisabilityEntryPrefillsTheRegistryFromTheSession()
        {
            AppHost.Home();
            Assert.IsType<LoginModuloPage>(Open("Registro de discapacidad"));
            // App.censoDiscapacidadViewModel is a shared static, and with no session
            // ExisteSesionUsuario stays false.
            Assert.False(App.censoDiscapacidadViewModel.ExisteSesionUsuario);

            HomeAs(Maria);
            Assert.IsType<InicioRegistroPage>(Open("Registro de discapacidad"));
            var vm = App.censoDiscapacidadViewModel;
            Assert.True(vm.ExisteSesionUsuario);
            // The expected NSS has ten digits, one fewer than the "12038512344" that a Tramita
            // login stores for Maria. The birth date is expected in year-month-day form.
            Assert.Equal("1203851234", vm.NSS);
            Assert.Equal("MARIA GUADALUPE LOPEZ HERNANDEZ", vm.NombreUsuarioSesion);
            Assert.Equal(Maria, vm.CurpUsuarioSesion);
            Assert.Equal("1985-07-21", vm.FechaNacimiento);
        }

        [Fact]
        public void TramitaLoginSavesTheSessionAndOpensTheProceduresMenu()
        {
            var hub = TramitaLogin();
            // After a successful lookup the hub is taken off the stack and the procedures menu is
            // shown.
            SetEntries(hub, Maria, "maria.lopez@correo.example");
            var menu = Opened(() => AppHost.Tap("Continuar"));
            Assert.IsType<Pages.MainMenu.MainMenuTramitaPage>(menu);
            Assert.DoesNotContain(menu.Navigation.NavigationStack, p => p is ConsultaCURPPage);
            var sesion = Stored().InfoSesion;
            // The session's NSS and full name come from the server's lookup by CURP. The side menu
            // then gains the logout row, and Vigencia opens without a login.
            Assert.Equal("12038512344", sesion.NSS);
            Assert.Equal("MARIA GUADALUPE LOPEZ HERNANDEZ", sesion.PersonaNombre);
            Assert.Contains(MenuItems(), i => i.Title == "Cerrar sesión");
            Assert.IsType<CambiaClinicaResultadoPage>(Open("Vigencia de derechos"));
        }

        [Fact]
        public void TramitaLoginChecksInputArcoAndUnknownCurp()
        {
            var hub = TramitaLogin();
            // Each dialog adds one line to Host.Log. Recording the count first lets each expected
            // alert be read at a known index: log, then log + 1.
            int log = Host.Log.Count;
            AppHost.Tap("Continuar");
            // With both entries empty, the incomplete-data alert appears.
            AppHost.Pump(() => Host.Log.Count > log);
            Assert.Equal("alert: DRARONO Digital | Verifica que la información se encuentre completa. [|Aceptar]", Host.Log[log]);

            SetEntries(hub, "XXXX900125MVZVRT02", "x@correo.example");
            AppHost.Tap("Continuar");
            AppHost.Pump(() => Host.Log.Count > log + 1);
            Assert.Equal("alert: DRARONO Digital | No se encontró información para la CURP XXXX900125MVZVRT02. [|Aceptar]", Host.Log[log + 1]);
            // An unknown CURP shows its alert and leaves the hub on top.
            Assert.Same(hub, AppHost.Top);

            // This CURP is found but blocked by an ARCO request. The app shows a dialog, goes home
            // and stores no NSS.
            SetEntries(hub, "NACP900125MVZVRT02", "patricia.navarro@correo.example");
            Assert.IsType<HomePage>(Opened(() => AppHost.Tap("Continuar")));
            Assert.Contains(AppHost.Dialogs, d => d.Contains("bloqueado por solicitud de derechos ARCO"));
            Assert.Null(Stored().InfoSesion.NSS);
        }

        [Fact]
        public void WebViewPagesShowTheirAddressAndGoHome()
        {
            AppHost.Home();
            var page = Open("Permiso COVID 4.0");
            // The COVID page gives its web view the address directly and shows the
            // more-information button.
            Assert.Equal("https://covid-test.example/covid19", ((UrlWebViewSource)AppHost.Find<WebView>(page, w => true).Source).Url);
            Assert.True(AppHost.Find<Button>(page, b => b.Text == "Más información").IsVisible);

            AppHost.Home();
            page = Open("Licencia 140 Bis");
            // The Licencia page keeps its address in the view model and hides the button.
            Assert.Equal("https://licence-portal.example/licencia-140-bis-web/acceso", ((WebViewViewModel)page.BindingContext).url);
            Assert.False(AppHost.Find<Button>(page, b => b.Text == "Más información").IsVisible);
            Assert.IsType<HomePage>(Open("Inicio"));
            // Inicio leaves a navigation stack holding home alone.
            Assert.Single(AppHost.Top.Navigation.NavigationStack);
        }

        [Fact]
        public void AcercaShowsTheVersionAndOpensSiteAndMail()
        {
            Assert.IsType<AcercaContenidoPage>(Informacion("Acerca de DRARONO"));
            Assert.False(string.IsNullOrEmpty(App.version));
            // App.version must be set, and a visible label on the page must show it.
            Assert.Contains(App.version, AppHost.Shown());
            AppHost.Tap("Sitio del DRARONO");
            AppHost.Tap("Correo de contacto");
            // Launcher.Opened records every address the app asks to open. The two taps must add
            // the site and then the mail link, in that order.
            Assert.Equal(new[] { "http://www.institucion.example", "mailto:contacto@institucion.example" }, Launcher.Opened.TakeLast(2));
        }

        [Fact]
        public void ContactoCallsAndOpensTheSocialApps()
        {
            var page = Informacion("Contacto");
            Assert.IsType<ContactoPage>(page);
            // Contacto is a fresh detail page, so its stack holds only itself.
            Assert.Single(page.Navigation.NavigationStack);
            AppHost.Tap("Llamar");
            AppHost.Tap("Facebook");
            AppHost.Tap("Twitter");
            Assert.Equal(new[] { "tel:5550100000", "fb://page/100000000000000", "twitter://user?user_id=100000000000000000" }, Launcher.Opened.TakeLast(3));
            Assert.IsType<HomePage>(Open("Inicio"));
        }

        [Fact]
        public void AvisoDePrivacidadShowsTheNotice()
        {
            Assert.IsType<AvisoPrivacidadPage>(Informacion("Aviso de privacidad"));
            var texto = AppHost.Shown();
            // The notice is checked at its first and fourteenth items and at its link, all read
            // from visible labels.
            Assert.Contains("1.- Consultar el Número de Seguridad Social.", texto);
            Assert.Contains("14.- Obtener una Licencia 140 Bis.", texto);
            Assert.Contains("http://www.instituto.example/avisos-privacidad", texto);
            Assert.IsType<HomePage>(Open("Inicio"));
        }

        /// <summary>A first start, with no stored model, shows the tutorial after the splash.</summary>
        [Fact]
        public void TutorialSkipOpensTheShell()
        {
            AppHost.Home();
            // Deleting AppModel.json from local app data removes the stored model. The splash then
            // acts as on a first start and shows the tutorial.
            System.IO.File.Delete(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AppModel.json"));
            Host.Run(async () => Application.Current.MainPage = new LoadingPage());
            AppHost.WaitFor<Pages.Tutorial.TutorialPage>();
            AppHost.Tap("Omitir");
            // Skipping the tutorial must end with the master page up and home on top.
            AppHost.Pump(() => Application.Current.MainPage is MasterPage && AppHost.Top is HomePage);
        }

        [Fact]
        public void PrevencionGoesHome()
        {
            AppHost.Home();
            // Prevención in the health menu opens SaludPage, whose labels include the word.
            Assert.IsType<Pages.Salud.SaludPage>(HealthItem("Prevención"));
            Assert.Contains("Prevención", AppHost.Shown());
            Assert.IsType<HomePage>(Open("Inicio"));
            Assert.Single(AppHost.Top.Navigation.NavigationStack);
        }

        [Fact]
        public void LogOutAsksFirstThenClearsTheSessionAndTheMenu()
        {
            HomeAs(Jose);
            Assert.Equal("Cerrar sesión", MenuItems().Last().Title);

            // QueueAnswer(false) declines the next confirmation. The session and the logout row
            // must therefore survive.
            Host.QueueAnswer(false);
            AppHost.Menu("Cerrar sesión");
            AppHost.Settle();
            Assert.Equal(Jose, Stored().InfoSesion.CURP);
            Assert.Contains(MenuItems(), i => i.Title == "Cerrar sesión");

            var home = AppHost.Top;
            // This second logout, with no answer queued, must show the confirmation and end on a
            // new HomePage. It must also clear the stored NSS and persona and drop the logout row.
            AppHost.Menu("Cerrar sesión");
            Assert.Contains("alert: DRARONO Digital | ¿Estás seguro de cerrar tu sesión? [Aceptar|Cancelar]", AppHost.Dialogs);
            AppHost.Pump(() => AppHost.Top is HomePage && AppHost.Top != home);
            var model = Stored();
            Assert.Null(model.InfoSesion.NSS);
            Assert.Null(model.RespuestaPersona.respuesta.persona);
            Assert.DoesNotContain(MenuItems(), i => i.Title == "Cerrar sesión");
        }

        [Fact]
        public void StartClearsAHalfFinishedSessionAndWarnsWithoutLocation()
        {
            // A stored session with a CURP but no NSS is cleared by the splash, and the menu then
            // has no logout row.
            Restart(new Sesion { CURP = Jose, PersonaNombre = "JOSE ANTONIO" });
            Assert.Null(Stored().InfoSesion.CURP);
            Assert.DoesNotContain(MenuItems(), i => i.Title == "Cerrar sesión");

            // With an NSS as well, the session survives the restart and the logout row returns.
            Restart(new Sesion { CURP = Jose, NSS = "04007812078", PersonaNombre = "JOSE ANTONIO" });
            Assert.Equal(Jose, Stored().InfoSesion.CURP);
            Assert.Contains(MenuItems(), i => i.Title == "Cerrar sesión");

            var posicion = Plugin.Geolocator.CrossGeolocator.FixedPosition;
            // Setting the geolocator's fixed position to null leaves no location available. The
            // finally block restores it so that later tests still get a position.
            Plugin.Geolocator.CrossGeolocator.FixedPosition = null;
            try
            {
                int log = Host.Log.Count;
                Restart(new Sesion());
                // Only log lines added after this restart count, so a warning from an earlier test
                // cannot satisfy the wait.
                AppHost.Pump(() => Host.Log.Skip(log).Any(l => l.StartsWith("alert: DRARONO Digital | Es necesario que actives la localización")));
            }
            finally { Plugin.Geolocator.CrossGeolocator.FixedPosition = posicion; }
        }

        [Fact]
        public void RpciEntryWithAnUnknownWorkerStaysWhereItIs()
        {
            // The server does not know NSS 99999999990. The RPCI tap must leave the current page
            // on top, both from home and from the Tramita menu.
            var home = AppHost.Home(new Sesion { NSS = "99999999990", CURP = Jose, Correo = "jose.martinez@correo.example" });
            AppHost.Tap("Reporte Personalizado de Cotización al DRARONO");
            AppHost.Settle();
            Assert.Same(home, AppHost.Top);

            AppHost.Menu("Tramita");
            var tramita = AppHost.WaitFor<MenuTramita>();
            AppHost.Tap("Reporte Personalizado de Cotización al DRARONO");
            AppHost.Settle();
            Assert.Same(tramita, AppHost.Top);
        }

        // ---- helpers ----

        static Servicios.Persona Persona(string curp) => AppHost.Server.Store.Personas.First(p => p.Curp == curp);

        /// <summary>Home with the session a login by CURP and e-mail leaves for this person.</summary>
        static HomePage HomeAs(string curp)
        {
            // The person's server record fills both the session and the persona inside
            // RespuestaPersona, with status true.
            var p = Persona(curp);
            return AppHost.Home(new Sesion { NSS = p.Nss, CURP = p.Curp, Correo = p.Correo, PersonaNombre = p.NombreCompleto },
                m => m.RespuestaPersona.respuesta.persona = new Model.Discapacitados.Persona
                {
                    nombre = p.Nombre, primerApellido = p.PrimerApellido, segundoApellido = p.SegundoApellido,
                    fechaNacimiento = p.FechaNacimiento, nss = p.Nss, status = true
                });
        }

        /// <summary>
        /// Reads the model from local storage on each call, so it reflects what the app last saved.
        /// </summary>
        static AppModel Stored() => new LocalStorage().ReadLocalData();

        /// <summary>Taps the text on the top page and returns the first page that comes up.</summary>
        static Page Open(string text) => Opened(() => AppHost.Tap(text));

        static Page Opened(Action tap)
        {
            // Host.Shown lists pages in the order they appeared. The count taken before the tap is
            // the index of the first page shown after it. Settle lets that page's start-up work
            // finish before it is returned.
            int shown = Host.Shown.Count;
            tap();
            AppHost.Pump(() => Host.Shown.Count > shown);
            AppHost.Settle();
            return Host.Shown[shown];
        }

        static MasterPage Master => (MasterPage)Application.Current.MainPage;

        /// <summary>
        /// The rows come from the menu list's ItemsSource, so they are the rows the menu page last
        /// set.
        /// </summary>
        static List<MasterPageItem> MenuItems() => ((IEnumerable<MasterPageItem>)Master.menuPage.Menu.ItemsSource).ToList();

        /// <summary>Taps the health-menu row with the title and returns the page that comes up.</summary>
        static Page HealthItem(string title)
        {
            // Salud is reopened from the side menu before every row tap.
            var salud = AppHost.HealthMenu();
            return Opened(() => AppHost.HealthItem(salud, title));
        }

        static Page Informacion(string boton)
        {
            AppHost.Home();
            AppHost.Menu("Información");
            AppHost.WaitFor<MenuInformacion>();
            return Open(boton);
        }

        /// <summary>The side menu's "Tramita" page, logged out (null) or as this person.</summary>
        static MenuTramita Tramita(string curp)
        {
            // A null CURP gives a logged-out home; anything else logs that person in through
            // HomeAs.
            if (curp == null) AppHost.Home(); else HomeAs(curp);
            AppHost.Menu("Tramita");
            return AppHost.WaitFor<MenuTramita>();
        }

        /// <summary>The CURP login hub in its "Tramita" mode, pushed from home as a caller would
        /// push it (no page of the app passes ModoLogin.Tramita).</summary>
        static ConsultaCURPPage TramitaLogin()
        {
            var home = AppHost.Home();
            // The push runs on the main thread through Host.Run, with the hub in Tramita mode and
            // normal access.
            Host.Run(() => home.Navigation.PushAsync(new ConsultaCURPPage(Classes.AppEnumerators.ModoLogin.Tramita, Classes.AppEnumerators.Acceso.Normal)));
            return AppHost.WaitFor<ConsultaCURPPage>();
        }

        static void SetEntries(Page page, string curp, string correo) => Host.Run(async () =>
        {
            // Entries are located by their placeholder text and filled on the main thread.
            AppHost.Find<Entry>(page, e => e.Placeholder == "CURP").Text = curp;
            AppHost.Find<Entry>(page, e => e.Placeholder == "Correo electrónico").Text = correo;
        });

        /// <summary>Starts the app again from its splash with this session stored.</summary>
        static void Restart(Sesion sesion)
        {
            // The saved model holds only this session; everything else in it starts at AppModel's
            // defaults.
            new LocalStorage().SaveLocalData(new AppModel { InfoSesion = sesion });
            Host.Run(async () => Application.Current.MainPage = new LoadingPage());
            // The restart counts as finished only once the splash has handed over to the master
            // page with home on top.
            AppHost.Pump(() => Application.Current.MainPage is MasterPage && AppHost.Top is HomePage);
        }
    }
}
