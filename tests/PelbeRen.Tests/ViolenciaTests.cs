/*
 * Runs the family-violence module end to end through the AppHost harness and its in-process server
 * store, then checks what the screens show, what the server recorded and what LocalStorage kept.
 * The helpers chain together: LoginPage opens the sign-in page from the home tile, SignIn fills it
 * in, Menu opens the menu with a prepared session, Ubicar picks the location, and Responder
 * answers one violence type per screen. View-model changes go through Host.Run, and AppHost.Pump
 * polls until its condition holds, so each tap waits for the asynchronous UI before it. Muestra
 * starts its search after a dialog count taken earlier, so alerts that were already showing cannot
 * satisfy a new wait.
 */
using System.Collections.Generic;
using System.Linq;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Entities;
using PelbeRen.NuevoViolenciaFamiliar;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.NuevoViolenciaFamiliar;
using PelbeRen.Pages.ViolenciaFamiliar;
using PelbeRen.Pages.ViolenciaFamiliar.Models;
using PelbeRen.ViewModels.NuevoViolenciaFamiliar;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Persona = PelbeRen.Model.Discapacitados.Persona;

namespace PelbeRen.Tests
{
    /// <summary>
    /// The family-violence module: sign-in, the detection and degree surveys with their result
    /// page, the help-centre directory and the help actions (chat, 911, help line).
    /// </summary>
    public class ViolenciaTests
    {
        /// <summary>
        /// LoginPage and Menu tap this label on the home page to enter the module.
        /// </summary>
        const string Tile = "Violencia familiar y sexual";
        const string Maria = "LOHG850721MDFPRD04", Ana = "TODA080930MNLRZNA5";

        [Fact]
        public void SignInRegistersThePersonAndStartsTheSurvey()
        {
            // The return value is the location step's view model, which is used below to wait for
            // the entity list.
            var entidades = SignIn("MAGA781102HJCRRN07", "jose.martinez@correo.example");

            // The NSS asserted next comes from the service's look-up, because the test passes only
            // a CURP and an email.
            var model = new LocalStorage().ReadLocalData();
            Assert.Equal("04007812078", model.InfoSesion.NSS);
            // Single also fails if the sign-in registered the person twice.
            var persona = AppHost.Server.Store.PersonasVF.Single(p => (string)p["curp"] == "MAGA781102HJCRRN07");
            Assert.Equal("JOSE ANTONIO MARTINEZ GARCIA", (string)persona["nombre"]);
            Assert.Equal(1, (int)persona["derechoHabiente"]);
            Assert.Equal("JOSE ANTONIO MARTINEZ GARCIA", model.InfoViolencia.Single(x => x.curp == "MAGA781102HJCRRN07").personaVF.nombre);
            // The entity list loads asynchronously, so this pumps until a known entity appears
            // instead of asserting at once.
            AppHost.Pump(() => entidades.ItemsEntidades.Any(x => x.Name == "NUEVO LEON"));
        }

        [Fact]
        public void DetectionThenDegreeSurveyShowsTheResultAndIsStored()
        {
            // Menu opens the module with a session that already has an NSS, so no sign-in page is
            // shown.
            var menu = Menu(Maria, "MARIA GUADALUPE", "LOPEZ", "HERNANDEZ", "1985-07-21", "12038512344");
            AppHost.Run(menu.EncuestaCommand);
            var cuestionario = Ubicar("9", "9014");
            // There is one Responder call per type screen: Sí on the first type, then No on the
            // other two.
            Responder(cuestionario, si: true);
            Responder(cuestionario, si: false);
            Responder(cuestionario, si: false);

            AppHost.WaitFor<FinalizaCuestionario1Page>();
            AppHost.Tap("Continuar");
            var page = AppHost.WaitFor<ViolenciaCuestionario2Page>();
            var vm = (ViolenciaCuestionario2ViewModel)page.BindingContext;
            // The degree page starts with question 2 and the button hidden.
            Assert.False(vm.visible2);
            Assert.False(vm.visibleButton);
            foreach (var opcion in Opciones(page, "5"))
                Host.Run(async () => opcion.IsChecked = true);
            Assert.True(vm.visible19 && vm.visibleButton);
            AppHost.Tap("Continuar");

            AppHost.WaitFor<GraciasEncuestaPage>();
            Assert.True(AppHost.Top.FindByName<Grid>("gridGraficas").IsVisible);
            var shown = AppHost.Shown();
            Assert.Contains("10\nPsicológica severa", shown);
            Assert.Contains("12\nEconómica severa", shown);
            Assert.Contains("violencia moderada", shown);
            var registro = AppHost.Server.Store.RegistrosVF.Last(r => r.Curp == Maria);
            // Entity and locality match the Ubicar call. Puntos is 1 here and 0 in the all-No test
            // below.
            Assert.Equal((9, 9014, 1, 4), (registro.Entidad, registro.Localidad, registro.Puntos, registro.Estatus));
            // The count is 9, which is 3 types × 3 questions, because each Responder call sets
            // three boxes.
            Assert.Equal(9, registro.Deteccion.Count);
            Assert.Equal(19, registro.Grado.Count(g => g.Value == 5));
            // After the survey is completed, no local pending entry remains for this CURP.
            Assert.DoesNotContain(new LocalStorage().ReadLocalData().InfoViolencia, x => x.curp == Maria);
        }

        [Fact]
        public void NoDetectionEndsWithThanksAndTheHelpLine()
        {
            var menu = Menu(Ana, "ANA SOFIA", "TORRES", "DIAZ", "2008-09-30", "43260810346");
            AppHost.Run(menu.EncuestaCommand);
            var cuestionario = Ubicar("19", "19039");
            for (int i = 0; i < 3; i++) Responder(cuestionario, si: false);

            AppHost.WaitFor<GraciasEncuestaPage>();
            Assert.Contains("¡Gracias por responder la encuesta!", AppHost.Shown());
            // When nothing was detected, the chart grid stays hidden and only the thanks text
            // shows.
            Assert.False(AppHost.Top.FindByName<Grid>("gridGraficas").IsVisible);
            var registro = AppHost.Server.Store.RegistrosVF.Last(r => r.Curp == Ana);
            Assert.Equal((0, 2), (registro.Puntos, registro.Estatus));

            // Launcher.Opened records each URI that is opened. The dialled URI drops the spaces
            // shown on the label.
            AppHost.Tap("Llame al 800 000 00 00");
            Assert.Equal("tel:8000000000", Launcher.Opened.Last());
            AppHost.Tap("Terminar");
            AppHost.WaitFor<HomePage>();
        }

        [Fact]
        public void MenuChatAnd911LogTheEventAndOpenThem()
        {
            var menu = Menu(Maria, "MARIA GUADALUPE", "LOPEZ", "HERNANDEZ", "1985-07-21", "12038512344");
            // The store is shared across tests, so this takes a baseline and examines only events
            // added after it.
            int eventos = AppHost.Server.Store.EventosVF.Count;

            AppHost.Run(menu.AsistenciaCommand);
            Assert.Equal("https://203.0.113.10/Chat_Yo_Decido/", Launcher.Opened.Last());
            AppHost.Run(menu.LlamarCommand);
            Assert.Equal("tel:911", Launcher.Opened.Last());

            // Events are logged asynchronously, so the test waits for at least two new ones before
            // reading them.
            AppHost.Pump(() => AppHost.Server.Store.EventosVF.Count >= eventos + 2);
            var nuevos = AppHost.Server.Store.EventosVF.Skip(eventos).ToList();
            // Each event is stored as the CURP, a space and the event name.
            Assert.Contains(Maria + " VISITACHAT", nuevos);
            Assert.Contains(Maria + " PANICO", nuevos);
        }

        [Fact]
        public void DirectoryListsTheCentresOfAMunicipalityAndDialsOne()
        {
            var menu = Menu(Maria, "MARIA GUADALUPE", "LOPEZ", "HERNANDEZ", "1985-07-21", "12038512344");
            AppHost.Run(menu.CentrosCommand);
            var page = AppHost.WaitFor<DirectorioCentrosAyudaPage>();
            // Opening the directory logs its own event.
            AppHost.Pump(() => AppHost.Server.Store.EventosVF.Contains(Maria + " DIRECTORIO"));

            Elegir(page.FindByName<Picker>("comboEntidades"), "CIUDAD DE MEXICO");
            var municipios = page.FindByName<Picker>("comboLocalidades");
            // The municipality picker becomes visible only after an entity is chosen.
            AppHost.Pump(() => municipios.IsVisible);
            Elegir(municipios, "BENITO JUAREZ");
            var lista = page.FindByName<CollectionView>("centrosAyuda");
            AppHost.Pump(() => ((IEnumerable<CentroAyudaModel>)lista.ItemsSource).Any());
            // Single checks that exactly one centre is listed for that municipality.
            var centro = ((IEnumerable<CentroAyudaModel>)lista.ItemsSource).Single();
            Assert.Equal("REFUGIO TEMPORAL DEL VALLE", centro.institucion);

            // The phone label of the centre's row, as the list would draw it.
            var fila = (View)lista.ItemTemplate.CreateContent();
            // The template content is not attached to the list, so its binding context is set by
            // hand.
            fila.BindingContext = centro;
            // The row is wrapped in a page so that AppHost.Tap can search it for the label text.
            AppHost.Tap("5550002222", new ContentPage { Content = fila });
            Assert.Equal("tel:5550002222", Launcher.Opened.Last());
        }

        [Fact]
        public void SignInRefusesMissingDataUnknownCurpAndArcoBlocked()
        {
            var login = LoginPage();
            // One baseline serves all three checks because their messages differ.
            int vistos = AppHost.Dialogs.Count();
            AppHost.Tap("Continuar");
            Muestra(vistos, "Verifica que la información se encuentre completa.");

            Host.Run(async () => { login.CURP = "XEXX010101HDFXXX04"; login.CorreoElectronico = "nadie@correo.example"; });
            AppHost.Tap("Continuar");
            Muestra(vistos, "No se encontró información para la CURP XEXX010101HDFXXX04");
            // After an unknown CURP the app stays on the sign-in page.
            Assert.IsType<ConsultaCURPPage>(AppHost.Top);

            Host.Run(async () => { login.CURP = "NACP900125MVZVRT02"; login.CorreoElectronico = "patricia.navarro@correo.example"; });
            AppHost.Tap("Continuar");
            AppHost.WaitFor<HomePage>();
            Muestra(vistos, "bloqueado por solicitud de derechos ARCO");
            // A blocked CURP goes back home with an alert and is never registered.
            Assert.DoesNotContain(AppHost.Server.Store.PersonasVF, p => (string)p["curp"] == "NACP900125MVZVRT02");
        }

        [Fact]
        public void DetectionNeedsWhoDidItAndResumesAfterLeaving()
        {
            const string luis = "GORL990418HPLMZS09", correo = "luis.gomez@correo.example";
            SignIn(luis, correo);
            // This CURP registers with derechoHabiente 0, while the first test's CURP gets 1.
            Assert.Equal(0, (int)AppHost.Server.Store.PersonasVF.Single(p => (string)p["curp"] == luis)["derechoHabiente"]);
            var cuestionario = Ubicar("9", "9003");
            AppHost.Pump(() => cuestionario.visibleButton && cuestionario.IsWaiting);

            // Sí on question 1 without choosing who did it makes the next Continuar fail.
            Host.Run(async () => { cuestionario.chkSi1 = true; cuestionario.chkNo2 = true; cuestionario.chkNo3 = true; });
            int vistos = AppHost.Dialogs.Count();
            AppHost.Tap("Continuar");
            Muestra(vistos, "Es necesario completar toda la información");
            Assert.Equal("Violencia Psicológica", cuestionario.lblTipoViolencia);
            // Setting the person completes the form.
            Host.Run(async () => cuestionario.selectedPersona1 = "2");
            // Answers the service does not take keep their type on screen.
            AppHost.Offline(() => { vistos = AppHost.Dialogs.Count(); AppHost.Tap("Continuar"); Muestra(vistos, "Ocurrió un error interno"); });
            // Once the device is back online, the same answers are retried from the same type.
            AppHost.Pump(() => cuestionario.IsWaiting);
            Assert.Equal("Violencia Psicológica", cuestionario.lblTipoViolencia);
            AppHost.Tap("Continuar");
            AppHost.Pump(() => cuestionario.lblTipoViolencia == "Violencia Física" && cuestionario.IsWaiting);
            var registro = AppHost.Server.Store.RegistrosVF.Last(r => r.Curp == luis);
            // Three answers were stored for the one type that was saved.
            Assert.Equal((9, 1, 3), (registro.Entidad, registro.Estatus, registro.Deteccion.Count));

            // Back home and in again: the service's record (status 1, with its location) skips the
            // location step, and the stored answers resume at the second type.
            AppHost.Tap("Inicio");
            // home is false because Inicio already returned to the home page. The result is null
            // because the location step is skipped.
            Assert.Null(SignIn(luis, correo, home: false));
            var again = (ViolenciaCuestionarioViewModel)AppHost.WaitFor<ViolenciaCuestionarioPage>().BindingContext;
            AppHost.Pump(() => again.lblTipoViolencia == "Violencia Física");
        }

        // ---- helpers ----

        /// <summary>The sign-in page of the module, reached from the home tile with no session.</summary>
        static LoginViolenciaFamiliarViewModel LoginPage(bool home = true)
        {
            // With home false, the app is left as it is, for callers that are already on the home
            // page.
            if (home) AppHost.Home();
            // Waits both for the home page to be on top and for the tile to be drawn.
            AppHost.Pump(() => AppHost.Top is HomePage && AppHost.Shown().Contains(Tile));
            AppHost.Tap(Tile);
            return (LoginViolenciaFamiliarViewModel)AppHost.WaitFor<ConsultaCURPPage>().BindingContext;
        }

        /// <summary>Signs in; returns the location step's view model when the survey starts there.</summary>
        static ViolenciaEntidadesViewModel SignIn(string curp, string correo, bool home = true)
        {
            var login = LoginPage(home);
            Host.Run(async () => { login.CURP = curp; login.CorreoElectronico = correo; });
            AppHost.Tap("Continuar");
            // Waits for any navigation away from sign-in. The next page may be the location step,
            // home or the questions.
            AppHost.Pump(() => !(AppHost.Top is ConsultaCURPPage));
            // This is null whenever sign-in did not land on the location step.
            return (AppHost.Top as ViolenciaEntidadesPage)?.BindingContext as ViolenciaEntidadesViewModel;
        }

        /// <summary>The module's menu for a session with an NSS, the person's data known from an earlier look-up.</summary>
        static MenuViolenciaFamiliarViewModel Menu(string curp, string nombre, string primer, string segundo, string nacimiento, string nss)
        {
            // The session is seeded and the callback fills in the person look-up response. The
            // email is the lower-case CURP plus "@correo.example".
            AppHost.Home(new Sesion { CURP = curp, NSS = nss, Correo = curp.ToLowerInvariant() + "@correo.example" },
                m => m.RespuestaPersona.respuesta = new ResPersona
                {
                    persona = new Persona { status = true, nss = nss, nombre = nombre, primerApellido = primer, segundoApellido = segundo, fechaNacimiento = nacimiento }
                });
            AppHost.Tap(Tile);
            return (MenuViolenciaFamiliarViewModel)AppHost.WaitFor<MenuViolenciaFamiliarPage>().BindingContext;
        }

        /// <summary>On the location step: picks the entity and municipality and continues to the questions.</summary>
        static ViolenciaCuestionarioViewModel Ubicar(string entidad, string municipio)
        {
            var vm = (ViolenciaEntidadesViewModel)AppHost.WaitFor<ViolenciaEntidadesPage>().BindingContext;
            // Selecting an id before the list contains it would not match any item, so the test
            // waits for the list first.
            AppHost.Pump(() => vm.ItemsEntidades.Any(x => x.Id == entidad));
            Host.Run(async () => vm.selectItemEntidad = entidad);
            // The municipality list loads only after the entity is chosen.
            AppHost.Pump(() => vm.ItemsLocalidades.Any(x => x.Id == municipio));
            Host.Run(async () => vm.selectItemLocalidad = municipio);
            AppHost.Pump(() => vm.IsWaiting);
            AppHost.Tap("Continuar");
            return (ViolenciaCuestionarioViewModel)AppHost.WaitFor<ViolenciaCuestionarioPage>().BindingContext;
        }

        /// <summary>Answers the type on screen: the first question Sí (by the current partner) or all No.</summary>
        static void Responder(ViolenciaCuestionarioViewModel vm, bool si)
        {
            // Waits until the question text is set and both flags are true before answering.
            AppHost.Pump(() => vm.visibleButton && vm.IsWaiting && vm.lblPregunta1 != null);
            // The current type is remembered so the test can tell when the screen has moved on.
            var tipo = vm.lblTipoViolencia;
            Host.Run(async () =>
            {
                // Sí is paired with person "1" because a Sí without a person is refused, as the
                // last test shows.
                if (si) { vm.chkSi1 = true; vm.selectedPersona1 = "1"; } else vm.chkNo1 = true;
                vm.chkNo2 = true;
                vm.chkNo3 = true;
            });
            AppHost.Tap("Continuar");
            // The last type leaves the page instead of changing the label, so either condition
            // ends the wait.
            AppHost.Pump(() => vm.lblTipoViolencia != tipo || !(AppHost.Top is ViolenciaCuestionarioPage));
        }

        /// <summary>The degree survey's option boxes with that answer id, question by question.</summary>
        static List<CheckBox> Opciones(Page page, string idRespuesta)
        {
            var list = new List<CheckBox>();
            // Recurses through the logical children, so boxes inside nested layouts are found
            // whether or not they are visible.
            void Walk(Element e)
            {
                if (e is CheckBox c && c.ClassId == idRespuesta) list.Add(c);
                foreach (Element child in ((IElementController)e).LogicalChildren) Walk(child);
            }
            Walk(page);
            return list;
        }

        /// <summary>Waits for an alert with the text among those shown after the first <paramref name="vistos"/>.</summary>
        static void Muestra(int vistos, string texto) => AppHost.Pump(() => AppHost.Dialogs.Skip(vistos).Any(d => d.Contains(texto)));

        static void Elegir(Picker picker, string texto)
        {
            // A null ItemsSource makes the ?. chain yield null, and null == true is false, so the
            // wait continues until the item appears.
            AppHost.Pump(() => picker.ItemsSource?.Cast<ComboItemModel>().Any(x => x.Descripcion == texto) == true);
            // FindIndex gives the first item whose description matches, which is the index the
            // picker selects.
            int index = picker.ItemsSource.Cast<ComboItemModel>().ToList().FindIndex(x => x.Descripcion == texto);
            Host.Run(async () => picker.SelectedIndex = index);
        }
    }
}
