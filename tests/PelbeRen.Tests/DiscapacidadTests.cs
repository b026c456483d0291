/*
 * Exercises the disability census and the magazine through AppHost, checking both the UI and the
 * survey JSON that the in-process server stores. ConSesion builds a home holding a session and a
 * person model copied from the server's record for a CURP. AbreRegistro taps the tile and, for the
 * start page, waits for the catalogues on the shared App.censoDiscapacidadViewModel. Responde
 * answers the current question and waits until the question changes or the page is left. Alerta
 * taps a button and waits for an "alert:" log line after a mark. Stored values are read with the
 * statically imported S and N and compared as strings.
 */
using System.Collections;
using System.Linq;
using System.Text.Json.Nodes;
using PelbeRen.Classes.Menu;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.Discapacitados;
using PelbeRen.Pages.Revista;
using PelbeRen.ViewModels.Discapacitados;
using PelbeRen.ViewModels.Revista;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static PelbeRen.Servicios.Http;
using Persona = PelbeRen.Model.Discapacitados.Persona;

namespace PelbeRen.Tests
{
    /// <summary>The disability census (login, own or another person's survey, resume, complementary
    /// questions) and the magazine. Each test surveys its own person of datos.json.</summary>
    public class DiscapacidadTests
    {
        /// <summary>
        /// The last constant is a CURP absent from the store and is used for the not-found paths.
        /// </summary>
        const string Maria = "LOHG850721MDFPRD04", Jose = "MAGA781102HJCRRN07", Ana = "TODA080930MNLRZNA5",
                     Luis = "GORL990418HPLMZS09", Patricia = "NACP900125MVZVRT02", Desconocida = "XAXX010101HDFXXXA1";

        /// <summary>
        /// Read on each use, so the tests see whatever view model the app holds at that moment.
        /// </summary>
        static CensoDiscapacidadViewModel Vm => App.censoDiscapacidadViewModel;

        [Fact]
        public void RegistraSuPropiaDificultadConSesionYUnaSegundaVezSeBloquea()
        {
            // The returned record supplies the NSS that the stored family group must carry.
            var p = ConSesion(Maria);
            var irp = AbreRegistro<InicioRegistroPage>();
            Assert.Contains("MARIA GUADALUPE LOPEZ HERNANDEZ", AppHost.Shown());
            AppHost.Tap("Iniciar");

            var rip = AppHost.WaitFor<RegistroInstitucionPage>();
            var institucion = rip.FindByName<Picker>("pickerInst");
            // The institution picker is only usable once its data and the family group are loaded,
            // and the holder's institution comes preselected.
            AppHost.Pump(() => institucion.IsEnabled && Vm.GrupoFamiliar != null);
            Assert.Equal("DRARONO", institucion.SelectedItem);
            Escribe(rip, "entryCP", "04000");
            AppHost.Tap("Continuar");

            var cp = AppHost.WaitFor<CuestionarioPage>();
            Assert.Contains("¿Cuánta dificultad tienes para caminar, subir o bajar usando tus piernas?", AppHost.Shown());
            // The first question gets difficulty index 2 with origin index 3. The loop then
            // answers questions 2 to 8, seven in all, with index 4.
            Responde(cp, 2, 3);
            for (int i = 2; i <= 8; i++) Responde(cp, 4);
            AppHost.WaitFor<EncuestaFinalizadaPage>();
            Assert.Contains("Gracias por responder las preguntas", AppHost.Shown());
            int desde = Host.Log.Count;
            // Declining the follow-up offer goes straight home instead of to the complementary
            // questions.
            Host.QueueAnswer(false);
            AppHost.Tap("Aceptar");
            AppHost.WaitFor<HomePage>();
            Assert.Contains(Host.Log.Skip(desde), l => l.Contains("La encuesta fue finalizada correctamente."));

            var e = Encuesta(Maria);
            Assert.Equal("false", S(e, "EsEncuestaPendiente"));
            Assert.Equal("04000", S(e, "CodigoPostal"));
            // The preselected institution is stored as "2". In the NSS-less registration,
            // "NINGUNA" is stored as "1".
            Assert.Equal("2", S(e, "InstitucionSeleccionada"));
            Assert.Equal(p.Nss, S(N(e, "GrupoFamiliar"), "Nss"));
            // Stored difficulties match the picker indexes chosen, in question order.
            Assert.Equal("2,4,4,4,4,4,4,4", Dificultades(e));
            Assert.Equal("3", S(Respuesta(e, 1), "OrigenDificultad"));

            // A finished survey cannot be taken again.
            AbreRegistro<InicioRegistroPage>();
            desde = Host.Log.Count;
            // A second start for a finished survey shows the prior-record message, and after
            // Settle the page has not moved on.
            AppHost.Tap("Iniciar");
            AppHost.Pump(() => Host.Log.Skip(desde).Any(l => l.Contains("Esta CURP ya tiene un registro previo, cualquier duda")));
            AppHost.Settle();
            Assert.IsType<InicioRegistroPage>(AppHost.Top);
        }

        [Fact]
        public void SinSesionIniciaConCurpYCorreoYGuardaLaSesion()
        {
            // With no session, the tile opens the module's own sign-in page.
            AppHost.Home();
            var lmp = AbreRegistro<LoginModuloPage>();
            Escribe(lmp, "entryCURP", Jose);
            Escribe(lmp, "entryCorreo", "jose.martinez@correo.example");
            AppHost.Tap("Iniciar Sesión");

            // A successful sign-in leads to the start page, which is then awaited with its
            // catalogues.
            AbreFormulario();
            Assert.Contains("JOSE ANTONIO MARTINEZ GARCIA", AppHost.Shown());
            Assert.Equal("04007812078", Vm.NSS);
            // The module's sign-in saves the session, including the NSS from the server record,
            // just as the app-wide sign-in does.
            var sesion = new LocalStorage().ReadLocalData().InfoSesion;
            Assert.Equal(("04007812078", Jose, "jose.martinez@correo.example"), (sesion.NSS, sesion.CURP, sesion.Correo));

            // Back on the sign-in page, it takes input again.
            Host.Run(async () => await AppHost.Top.Navigation.PopAsync());
            // Returning to the sign-in page finds its button enabled again.
            Assert.True(AppHost.WaitFor<LoginModuloPage>().FindByName<Button>("btnIniciar").IsEnabled);
        }

        [Fact]
        public void RegistraAOtraPersonaSinNss()
        {
            ConSesion(Ana);
            var irp = AbreRegistro<InicioRegistroPage>();
            // Turning on the switch registers another person; it reveals the CURP, e-mail and
            // relationship fields.
            Host.Run(async () => irp.FindByName<Switch>("switchReg").IsToggled = true);
            Escribe(irp, "CurpDiscapacitado", Luis);
            Escribe(irp, "EmailDiscapacitado", "luis.gomez@correo.example");
            var parentesco = irp.FindByName<Picker>("pickerParentesco");
            Assert.True(parentesco.IsVisible);
            // "OTRO" is stored as ParentescoSeleccionado "5".
            Host.Run(async () => parentesco.SelectedIndex = parentesco.Items.IndexOf("OTRO"));
            AppHost.Tap("Iniciar");

            var rip = AppHost.WaitFor<RegistroInstitucionPage>();
            Assert.Contains("LUIS FERNANDO GOMEZ RUIZ", AppHost.Shown());
            // This person has no NSS, so the institution defaults to "NINGUNA", and the survey
            // stores an empty NSS with institution "1".
            Assert.Equal("NINGUNA", rip.FindByName<Picker>("pickerInst").SelectedItem);
            Escribe(rip, "entryCP", "72000");
            AppHost.Tap("Continuar");
            var cp = AppHost.WaitFor<CuestionarioPage>();
            // For another person, the questions are worded in the third person.
            Assert.Contains("¿Cuánta dificultad tiene para caminar, subir o bajar usando sus piernas?", AppHost.Shown());
            Assert.Equal("No tiene dificultad", cp.FindByName<Picker>("DificultadPicker").Items[4]);
            for (int i = 1; i <= 8; i++) Responde(cp, 4);
            AppHost.WaitFor<EncuestaFinalizadaPage>();
            // Eight "no difficulty" answers produce the optimal-functioning message.
            Assert.Contains("Tu nivel de funcionalidad es óptimo", AppHost.Shown());
            AppHost.Tap("Aceptar");
            AppHost.WaitFor<HomePage>();

            var e = Encuesta(Luis);
            Assert.Equal("true", S(e, "EsEncuestaDeOtraPersona"));
            Assert.Equal((Ana, "luis.gomez@correo.example", "", "1"),
                         (S(e, "CurpUsuarioSesion"), S(e, "EmailDiscapacitado"), S(e, "NSS"), S(e, "InstitucionSeleccionada")));
            Assert.Equal("false", S(e, "EsEncuestaPendiente"));
            Assert.Equal("5", S(e, "ParentescoSeleccionado"));
            Assert.Equal("4,4,4,4,4,4,4,4", Dificultades(e));
        }

        [Fact]
        public void RetomaUnaEncuestaSinTerminarEnLaPrimeraPreguntaPendiente()
        {
            ConSesion(Patricia);
            AbreRegistro<InicioRegistroPage>();
            AppHost.Tap("Iniciar");
            var rip = AppHost.WaitFor<RegistroInstitucionPage>();
            AppHost.Pump(() => rip.FindByName<Picker>("pickerInst").IsEnabled);
            Escribe(rip, "entryCP", "03100");
            AppHost.Tap("Continuar");
            var cp = AppHost.WaitFor<CuestionarioPage>();
            // Only questions 1 to 3 are answered before she leaves, so the stored survey stays
            // pending.
            for (int i = 1; i <= 3; i++) Responde(cp, 4);

            // She leaves and comes back later.
            ConSesion(Patricia);
            AbreRegistro<InicioRegistroPage>();
            int desde = Host.Log.Count;
            AppHost.Tap("Iniciar");
            cp = AppHost.WaitFor<CuestionarioPage>();
            Assert.Contains(Host.Log.Skip(desde), l => l.Contains("Esta CURP ya tiene un registro previo sin terminar, favor de completarlo."));
            // The survey resumes at question 4, the first unanswered one, and Anterior is offered
            // because earlier answers exist.
            Assert.Equal(4, ((PreguntaViewModel)cp.BindingContext).NumeroPregunta);
            Assert.True(cp.FindByName<Button>("AnteriorButton").IsVisible);
            // Question 6 gets difficulty 1 with origin 2, and the others get 4 with no origin,
            // giving 4,4,4,4,4,1,4,4 in store.
            for (int i = 4; i <= 8; i++) Responde(cp, i == 6 ? 1 : 4, i == 6 ? 2 : 0);
            AppHost.WaitFor<EncuestaFinalizadaPage>();
            // Accepting the offer opens the complementary page, and accepting it unchanged goes
            // home.
            Host.QueueAnswer(true);
            AppHost.Tap("Aceptar");
            AppHost.WaitFor<CuestionarioAdicionalPage>();
            AppHost.Tap("Aceptar");
            AppHost.WaitFor<HomePage>();

            var e = Encuesta(Patricia);
            Assert.Equal("false", S(e, "EsEncuestaPendiente"));
            Assert.Equal("03100", S(e, "CodigoPostal"));
            Assert.Equal("2", S(e, "InstitucionSeleccionada"));
            Assert.Equal("4,4,4,4,4,1,4,4", Dificultades(e));
        }

        [Fact]
        public void CompletaLaInformacionComplementaria()
        {
            ConSesion(Jose);
            AbreRegistro<InicioRegistroPage>();
            AppHost.Tap("Iniciar");
            var rip = AppHost.WaitFor<RegistroInstitucionPage>();
            AppHost.Pump(() => rip.FindByName<Picker>("pickerInst").IsEnabled);
            Escribe(rip, "entryCP", "44100");
            AppHost.Tap("Continuar");
            var cp = AppHost.WaitFor<CuestionarioPage>();
            // Odd questions get difficulty 3 with origin 5, and even ones get 4 with no origin, so
            // the stored list reads 3,4,3,4,3,4,3,4.
            for (int i = 1; i <= 8; i++) Responde(cp, i % 2 == 0 ? 4 : 3, i % 2 == 0 ? 0 : 5);
            AppHost.WaitFor<EncuestaFinalizadaPage>();
            Host.QueueAnswer(true);
            AppHost.Tap("Aceptar");

            var cap = AppHost.WaitFor<CuestionarioAdicionalPage>();
            // The only predicate is true, so this is the first Picker on the page, whose third
            // item is "SECUNDARIA".
            var escolaridad = AppHost.Find<Picker>(cap, x => true);
            Assert.Equal("SECUNDARIA", escolaridad.Items[2]);
            Host.Run(async () =>
            {
                // Index 2 is stored as EscolaridadSeleccionada "3".
                escolaridad.SelectedIndex = 2;
                foreach (var pregunta in new[] { "¿Laboras actualmente?", "¿Usas algún auxiliar? (auditivo, muletas, silla de ruedas, lentes, etc.)" })
                    AppHost.Find<Switch>(AppHost.Find<Label>(cap, l => l.Text == pregunta).Parent.Parent, x => true).IsToggled = true;
            });
            int desde = Host.Log.Count;
            AppHost.Tap("Aceptar");
            AppHost.WaitFor<HomePage>();
            Assert.Contains(Host.Log.Skip(desde), l => l.Contains("Gracias por responder la información complementaria."));

            var e = Encuesta(Jose);
            Assert.Equal("false", S(e, "EsEncuestaPendiente"));
            Assert.Equal(("3", "true", "true", "false", "false"),
                         (S(e, "EscolaridadSeleccionada"), S(e, "RespuestaLaboraActualmente"), S(e, "RespuestaUsaAlgunAparato"),
                          S(e, "RespuestaHablaOtraLengua"), S(e, "RespuestaDependiente")));
            Assert.Equal("2", S(e, "InstitucionSeleccionada"));
            Assert.Equal("3,4,3,4,3,4,3,4", Dificultades(e));
            Assert.Equal("5", S(Respuesta(e, 3), "OrigenDificultad"));
        }

        [Fact]
        public void LeeLaRevistaDesdeElMenuYDesdeInicio()
        {
            AppHost.Home();
            // The menu is driven through the MasterPage's list, and setting SelectedItem navigates
            // as a tap would.
            var master = (MasterPage)Application.Current.MainPage;
            var opcion = master.menuPage.Menu.ItemsSource.Cast<MasterPageItem>().First(x => x.Title == "Revista Familia DRARONO");
            Host.Run(async () => master.menuPage.Menu.SelectedItem = opcion);
            var rp = AppHost.WaitFor<RevistaPage>();
            var vm = (RevistaViewModel)rp.BindingContext;
            // The magazine loads asynchronously, so the checks wait until the view model holds it.
            AppHost.Pump(() => vm.Obser_Revista != null);
            Assert.Contains("Edición 12", AppHost.Shown());
            Assert.Contains("Prevención de enfermedades respiratorias en invierno.", AppHost.Shown());
            var anteriores = AppHost.Find<CollectionView>(rp, x => true);
            // The current edition is not part of the earlier-editions list, which holds only
            // edition 11.
            Assert.Equal(new[] { "Edición 11" }, ((IEnumerable)anteriores.ItemsSource).Cast<PelbeRen.Model.Revista.ModeloRevista>().Select(x => x.edicion));

            AppHost.Tap("Ver revista");
            // Launcher records the URLs it opens; "Ver revista" opens the current edition's PDF.
            Assert.Equal("https://revistas.example/ediciones/12.pdf", Launcher.Opened.Last());
            // Selecting an earlier edition opens its PDF at once, with no further tap.
            Host.Run(async () => anteriores.SelectedItem = ((IEnumerable)anteriores.ItemsSource).Cast<object>().First());
            Assert.Equal("https://revistas.example/ediciones/11.pdf", Launcher.Opened.Last());

            AppHost.Home();
            // The home page also has its own tile leading to the same magazine page.
            AppHost.Tap("Revista");
            AppHost.WaitFor<RevistaPage>();
        }

        [Fact]
        public void ElInicioDeSesionPideDatosCompletosYMuestraLoQueDiceElServicio()
        {
            AppHost.Home();
            var lmp = AbreRegistro<LoginModuloPage>();
            // Empty fields are refused, and the button stays enabled for another try.
            Alerta("Iniciar Sesión", "Verifica que la información se encuentre completa.");
            Assert.True(lmp.FindByName<Button>("btnIniciar").IsEnabled);

            Escribe(lmp, "entryCURP", Desconocida);
            Escribe(lmp, "entryCorreo", "nadie@correo.example");
            Alerta("Iniciar Sesión", $"No se encontró información para la CURP {Desconocida}.");
            Assert.IsType<LoginModuloPage>(AppHost.Top);

            // The holder blocked by an ARCO request is sent home without a session.
            Escribe(lmp, "entryCURP", Patricia);
            Escribe(lmp, "entryCorreo", "patricia.navarro@correo.example");
            Alerta("Iniciar Sesión", "bloqueado por solicitud de derechos ARCO");
            AppHost.WaitFor<HomePage>();
            Assert.True(string.IsNullOrEmpty(new LocalStorage().ReadLocalData().InfoSesion.NSS));
        }

        [Fact]
        public void ElRegistroDeOtraPersonaPideOtraCurpYSuCorreo()
        {
            ConSesion(Maria);
            var irp = AbreRegistro<InicioRegistroPage>();
            Host.Run(async () => irp.FindByName<Switch>("switchReg").IsToggled = true);
            // The same CURP as the session is refused first. An unknown CURP with no e-mail is
            // incomplete, and with an e-mail it is not found.
            Escribe(irp, "CurpDiscapacitado", Maria);
            Alerta("Iniciar", "La CURP debe ser diferente a la que se ocupó para iniciar sesión.");
            Escribe(irp, "CurpDiscapacitado", Desconocida);
            Alerta("Iniciar", "Verifica que la información se encuentre completa.");
            Escribe(irp, "EmailDiscapacitado", "nadie@correo.example");
            Alerta("Iniciar", $"No se encontró información para la CURP {Desconocida}.");
            Assert.IsType<InicioRegistroPage>(AppHost.Top);
        }

        [Fact]
        public void ElCodigoPostalYCadaRespuestaSeValidanYAnteriorConservaLaRespuesta()
        {
            ConSesion(Ana);
            AbreRegistro<InicioRegistroPage>();
            AppHost.Tap("Iniciar");
            var rip = AppHost.WaitFor<RegistroInstitucionPage>();
            AppHost.Pump(() => rip.FindByName<Picker>("pickerInst").IsEnabled);
            // An empty postcode, a 3-digit one and "00000" are all refused before "64000" is
            // taken.
            Alerta("Continuar", "Ingresa un código postal válido.");
            foreach (var cp in new[] { "640", "00000" })
            {
                Escribe(rip, "entryCP", cp);
                Alerta("Continuar", "Ingresa un código postal válido.");
            }
            Assert.IsType<RegistroInstitucionPage>(AppHost.Top);
            Escribe(rip, "entryCP", "64000");
            AppHost.Tap("Continuar");

            // A difficulty needs its origin before the answer can be sent.
            var pagina = AppHost.WaitFor<CuestionarioPage>();
            var siguiente = pagina.FindByName<Button>("SiguienteButton");
            // Any difficulty other than none reveals the origin picker and keeps Siguiente
            // disabled until an origin is chosen.
            Host.Run(async () => pagina.FindByName<Picker>("DificultadPicker").SelectedIndex = 2);
            Assert.True(pagina.FindByName<Picker>("OrigenDificultadPicker").IsVisible);
            Assert.False(siguiente.IsEnabled);
            // Tapping the disabled button changes nothing, and no survey is stored yet.
            AppHost.Tap("Siguiente");
            AppHost.Settle();
            Assert.Equal(1, ((PreguntaViewModel)pagina.BindingContext).NumeroPregunta);
            Assert.Null(Encuesta(Ana));
            // The first sent answer creates the stored survey, with its origin saved as "1".
            Responde(pagina, 2, 1);
            Assert.Equal("1", S(Respuesta(Encuesta(Ana), 1), "OrigenDificultad"));

            // Going back shows the answer given, ready to go on.
            AppHost.Tap("Anterior");
            // Going back restores both picker indexes of question 1, and Siguiente is enabled
            // again.
            var q1 = (PreguntaViewModel)pagina.BindingContext;
            Assert.Equal((1, 2, 1), (q1.NumeroPregunta, pagina.FindByName<Picker>("DificultadPicker").SelectedIndex, pagina.FindByName<Picker>("OrigenDificultadPicker").SelectedIndex));
            Assert.True(siguiente.IsEnabled);

            // An answer the service does not store keeps its question; a second tap while one is saved is not taken.
            AppHost.Offline(() => Alerta("Siguiente", "Se identificó un problema al intentar registrar su respuesta."));
            Assert.Same(q1, pagina.BindingContext);
            // Two clicks in one run advance only one question, so a second tap while a save is
            // pending is not taken.
            Host.Run(async () => { ((IButtonController)siguiente).SendClicked(); ((IButtonController)siguiente).SendClicked(); });
            AppHost.Pump(() => pagina.BindingContext != q1);
            AppHost.Settle();
            Assert.Equal(2, ((PreguntaViewModel)pagina.BindingContext).NumeroPregunta);

            // The service no longer knows the survey: neither the answer nor the close is taken as done.
            for (int i = 2; i <= 7; i++) Responde(pagina, 4);
            // A detached copy is kept because a JsonNode that still has a parent cannot be put
            // elsewhere, and an Id of 0 makes the service no longer know the survey.
            var id = Encuesta(Ana)["Id"].DeepClone();
            Encuesta(Ana)["Id"] = 0;
            Host.Run(async () => pagina.FindByName<Picker>("DificultadPicker").SelectedIndex = 4);
            // The button is tapped by whatever text it shows now. The failed save keeps question
            // 8.
            Alerta(siguiente.Text, "Se identificó un problema al intentar registrar su respuesta.");
            Assert.Equal(8, ((PreguntaViewModel)pagina.BindingContext).NumeroPregunta);
            // With the Id restored, question 8 is saved and the survey finishes.
            Encuesta(Ana)["Id"] = id;
            Responde(pagina, 4);
            AppHost.WaitFor<EncuestaFinalizadaPage>();
            // Zeroing the Id again makes the final close fail, with its own alert.
            Encuesta(Ana)["Id"] = 0;
            Host.QueueAnswer(false);
            Alerta("Aceptar", "Se identificó un problema al intentar finalizar el registro, inténtelo más tarde.");
        }

        // ---- helpers ----

        /// <summary>A fresh shell with the person's session, as after signing in elsewhere in the app.</summary>
        static PelbeRen.Servicios.Persona ConSesion(string curp)
        {
            // Reads the whole person from the server store, so the session and the model's person
            // carry the same data.
            var p = AppHost.Server.Store.PorCurp(curp);
            AppHost.Home(new Sesion { CURP = p.Curp, Correo = p.Correo, NSS = p.Nss },
                m => m.RespuestaPersona = new RespuestaPersona { respuesta = new ResPersona { persona = new Persona {
                    nombre = p.Nombre, primerApellido = p.PrimerApellido, segundoApellido = p.SegundoApellido,
                    fechaNacimiento = p.FechaNacimiento, nss = p.Nss, sexo = p.Sexo } } });
            return p;
        }

        /// <summary>Taps the home tile; the registration form waits for its catalogues.</summary>
        static T AbreRegistro<T>() where T : Page
        {
            // T is the page expected after the tile: the sign-in page without a session, the start
            // page with one.
            AppHost.Tap("Registro de discapacidad");
            var page = AppHost.WaitFor<T>();
            // Only the start page loads catalogues, so only it is awaited further.
            if (page is InicioRegistroPage) AbreFormulario();
            return page;
        }

        static void AbreFormulario()
        {
            var irp = AppHost.WaitFor<InicioRegistroPage>();
            // The binding context is set once loading ends, and only then are the institution and
            // relationship catalogues checked as non-empty.
            AppHost.Pump(() => irp.BindingContext != null);
            Assert.NotEmpty(Vm.Instituciones);
            Assert.NotEmpty(Vm.Parentesco);
        }

        /// <summary>
        /// Finds the Entry by its XAML name rather than its placeholder.
        /// </summary>
        static void Escribe(Page page, string entry, string text) => Host.Run(async () => page.FindByName<Entry>(entry).Text = text);

        /// <summary>Taps the button and waits for the alert with that text.</summary>
        static void Alerta(string boton, string mensaje)
        {
            int desde = Host.Log.Count;
            AppHost.Tap(boton);
            // Only lines starting with "alert:" count, and Settle lets any navigation the alert
            // triggers finish before the caller checks the top page.
            AppHost.Pump(() => Host.Log.Skip(desde).Any(l => l.StartsWith("alert:") && l.Contains(mensaje)));
            AppHost.Settle();
        }

        /// <summary>Picks the difficulty (and origin) of the question shown and goes on.</summary>
        static void Responde(CuestionarioPage cp, int dificultad, int origen = 0)
        {
            // The bound question object is remembered so the wait below can tell when the next one
            // is bound.
            var pregunta = cp.BindingContext;
            Host.Run(async () =>
            {
                cp.FindByName<Picker>("DificultadPicker").SelectedIndex = dificultad;
                // An origin of 0 means none is chosen, so the origin picker is left alone.
                if (origen > 0) cp.FindByName<Picker>("OrigenDificultadPicker").SelectedIndex = origen;
            });
            var boton = cp.FindByName<Button>("SiguienteButton");
            // Fails at once if the answer chosen leaves Siguiente disabled, as happens with a
            // difficulty but no origin.
            Assert.True(boton.IsEnabled);
            AppHost.Tap(boton.Text);
            // After the last question the page is left instead of rebound, so either change ends
            // the wait.
            AppHost.Pump(() => cp.BindingContext != pregunta || AppHost.Top != cp);
            AppHost.Settle();
        }

        /// <summary>
        /// The last stored survey for that CURP, or null when there is none yet.
        /// </summary>
        static JsonObject Encuesta(string curp) =>
            AppHost.Server.Store.EncuestasDiscapacidad.LastOrDefault(x => S(x, "CurpDiscapacitado") == curp);

        /// <summary>
        /// Finds the answer by its question number as a string; First throws if that question was
        /// never answered.
        /// </summary>
        static JsonNode Respuesta(JsonObject e, int pregunta) =>
            ((JsonArray)N(e, "EncuestaRespuestas")).First(x => S(x, "Pregunta") == pregunta.ToString());

        static string Dificultades(JsonObject e) =>
            string.Join(",", Enumerable.Range(1, 8).Select(i => S(Respuesta(e, i), "TipoDificultad")));
    }
}
