using System;
using System.Linq;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKT;
using PelbeRen.Pages.CHKTCuestionarios;
using PelbeRen.Pages.CHKTFase4;
using PelbeRen.ViewModels;
using PelbeRen.ViewModels.CHKTCuestionarios;
using PelbeRen.ViewModels.CHKTFase4;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PelbeRen.Tests
{
    /// <summary>CHKT en línea: the home tile, login, registration, welcome and its routing, pregnancy
    /// question, risk questionnaires, messages, CHKT home, charts, reminders, the server-driven flow for
    /// 15-19 year olds and the privacy notice.</summary>
    public class ChktTests
    {
        const string Maria = "LOHG850721MDFPRD04", MariaNss = "12038512344", MariaCorreo = "maria.lopez@correo.example";

        // ---- login, registration, privacy notice ----

        [Fact]
        public void LoginByCurpAndEmailOpensTheWelcomeWithTheSession()
        {
            // The CURP is sent in lower case on purpose. The session assertion below expects it
            // back in upper case, so login must accept lower-case input and store the upper-case
            // form.
            Login(Maria.ToLower(), MariaCorreo);

            // WaitFor only proves that the welcome page is on top. Its labels fill in later, so
            // the test pumps until the NSS appears before asserting on the page's text.
            AppHost.WaitFor<ChktBienvenidaPage>();
            AppHost.Pump(() => AppHost.Shown().Contains(MariaNss));
            Assert.Contains(Maria, AppHost.Shown());
            // Reads the session from the same local storage the app writes to. This shows that
            // login saved CURP, NSS and email, not just displayed them.
            var sesion = new LocalStorage().ReadLocalData().InfoSesion;
            // Comparing tuples makes this a single assertion, and a failure message shows all
            // three values together.
            Assert.Equal((Maria, MariaNss, MariaCorreo), (sesion.CURP, sesion.NSS, sesion.Correo));

            // On her first visit with no reminder booked yet, the welcome still finishes loading.
            var a = AppHost.Server.Store.PacienteChkt(Maria);
            // This changes the shared server record in place. The finally block restores the
            // status so later tests that use this person are not affected.
            a.Estatus = "primeraVisita";
            try
            {
                // A second login with the same person, so the welcome page loads again with the
                // changed status.
                Login(Maria, MariaCorreo);
                AppHost.WaitFor<ChktBienvenidaPage>();
                // If IsWaiting never turns true, Pump throws after AppHost.Wait (30 seconds) and
                // prints the page on top plus the last ten log lines.
                AppHost.Pump(() => Vm<ChktBienvenidaPageViewModel>().IsWaiting);
            }
            finally { a.Estatus = "statusInicial"; }
        }

        [Fact]
        public void UnregisteredPersonFillsTheRegistrationFormFromHisCurp()
        {
            Login("GORL990418HPLMZS09", "luis.gomez@correo.example");

            // The label with the asterisk appears only after the form has loaded. Pumping for it
            // keeps the view-model assertions from reading fields that are still empty.
            AppHost.WaitFor<ChktRegistroPage>();
            AppHost.Pump(() => AppHost.Shown().Contains("Teléfono celular*"));
            var vm = Vm<ChktRegistroPageViewModel>();
            // The form is expected to fill in sex, its numeric code, birth state and birth date
            // from the CURP alone. The enum is cast to int so it can be compared with 1.
            Assert.Equal(("Hombre", 1, "Puebla", new DateTime(1999, 4, 18)), (vm.SelectedSexo, (int)vm.esexo, vm.SelectedEstado, vm.efnacimiento));
            Assert.Equal("luis.gomez@correo.example", vm.eemail);

            // The mobile number has only 8 digits, so the first Continuar must be refused with the
            // 10-digit message.
            vm.enombre = "Luis Fernando"; vm.eapaterno = "Gomez"; vm.etelcasa = "2225550101"; vm.etelcelular = "22255501";
            // Marcar comes before the command, so Espera ignores any earlier dialog that happens
            // to contain the same text.
            Marcar();
            AppHost.Run(vm.ContinuarCommand);
            Espera("El campo Teléfono celular debe contener 10 dígitos");

            // Once the number has 10 digits, the same command goes through.
            vm.etelcelular = "2225550102";
            AppHost.Run(vm.ContinuarCommand);
            // App.global.paciente is filled while the command runs. Pumping until the phone number
            // matches proves the record was updated before its other fields are checked.
            AppHost.Pump(() => App.global.paciente.telefono_cel == "2225550102");
            // Expected values: the name in upper case, sex as text, the birth state as a
            // two-letter code, and the mobile-user flag set.
            Assert.Equal(("LUIS FERNANDO", "Hombre", "PL", true), (App.global.paciente.nombre, App.global.paciente.sexo, App.global.paciente.entidad_nacimiento, App.global.paciente.usuario_movil));
            AppHost.WaitFor<ChktBienvenidaPage>();
        }

        [Fact]
        public void PersonWithNssRegistersAndReachesTheWelcome()
        {
            const string hector = "HEVM910203HNLRLR06";
            // This person already has an NSS, so after registration the welcome page should show
            // it.
            Login(hector, "hector.herrera@correo.example");

            AppHost.WaitFor<ChktRegistroPage>();
            AppHost.Pump(() => AppHost.Shown().Contains("Teléfono celular*"));
            var vm = Vm<ChktRegistroPageViewModel>();
            vm.etelcasa = "8115550101"; vm.etelcelular = "8115550102";
            // Only the phone fields are filled in. The rest of the form is left as loaded from the
            // CURP and email.
            AppHost.Run(vm.ContinuarCommand);

            AppHost.WaitFor<ChktBienvenidaPage>();
            AppHost.Pump(() => Vm<ChktBienvenidaPageViewModel>().IsWaiting);
            Assert.Contains("19119102034", AppHost.Shown());
            var a = AppHost.Server.Store.PacienteChkt(hector);
            // The server store has to keep both the email from login and the mobile number typed
            // on the form.
            Assert.Equal(("hector.herrera@correo.example", "8115550102"), (a.Email, a.TelefonoCel));
        }

        [Fact]
        public void PrivacyNoticeOpensItsFullTextLinkAndCloses()
        {
            // With no session saved, the tile opens the login page, which links to the privacy
            // notice.
            Tile();
            AppHost.WaitFor<ChktLoginPage>();
            AppHost.Tap("Aviso de privacidad");
            var aviso = AppHost.WaitFor<ChktAvisoPrivacidadPage>();

            // The link is a span inside a label's FormattedText. AppHost.Tap only matches
            // Label.Text or Button.Text, so the label is found by searching its spans.
            var enlace = AppHost.Find<Label>(aviso, l => l.FormattedText?.Spans.Any(s => s.Text == "www.aviso.example") == true);
            var span = enlace.FormattedText.Spans.Single(s => s.Text == "www.aviso.example");
            // The span's own TapGestureRecognizer is fired on the main thread, with the label as
            // sender, just as a renderer would do it.
            Host.Run(async () => span.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(enlace));
            AppHost.Pump(() => Xamarin.Essentials.Launcher.Opened.Contains("http://www.aviso.example"));

            // Closing the notice must return to the login page that opened it.
            AppHost.Tap("X");
            AppHost.WaitFor<ChktLoginPage>();
        }

        // ---- welcome, pregnancy question, messages, home, charts ----

        [Fact]
        public void WelcomeShowsTheSessionThenSendsAWomanWithoutDiagnosesToThePregnancyQuestion()
        {
            // With a session already saved, the tile skips login and goes straight to the welcome
            // page.
            Tile(new Sesion { CURP = Maria, NSS = MariaNss, Correo = MariaCorreo });
            AppHost.WaitFor<ChktBienvenidaPage>();
            Assert.Contains(MariaNss, AppHost.Shown());
            Continuar();

            AppHost.WaitFor<ChktEmbarazadaPage>();
            // Answering "No" to the pregnancy question moves on to the antecedentes questionnaire.
            AppHost.Tap("No");
            AppHost.WaitFor<ChktCuestionarioAntecedentes>();
        }

        [Fact]
        public void PregnantWomanReadsHerMessageThenReachesTheChktHome()
        {
            HomeChkt();
            Assert.Contains(Maria, AppHost.Shown());
            // This person is expected to have valid rights on the CHKT home page.
            Assert.True(Vm<ChktHomePageViewModel>().DHVigente);
        }

        [Fact]
        public void ChktHomeLeadsToTheQuestionnairesToBookingAnAppointmentAndOutToTheHomePage()
        {
            var home = HomeChkt();
            // HomeChkt returns the home page's view model, so the booking button's visibility is
            // checked there.
            Assert.True(home.btnAgendarVisible);

            AppHost.Tap("Cuestionarios");
            AppHost.WaitFor<ChktEmbarazadaPage>();
            // The pop is awaited inside Host.Run, which pumps until the navigation has finished.
            Host.Run(async () => await AppHost.Top.Navigation.PopAsync());
            AppHost.WaitFor<ChktHomePage>();

            AppHost.Tap("Agendar cita");
            AppHost.WaitFor<PelbeRen.Pages.CitaMedica.AgendarCitaPage>();
            Host.Run(async () => await AppHost.Top.Navigation.PopAsync());
            AppHost.WaitFor<ChktHomePage>();

            // Logging out must go back to the app's home page with a one-page navigation stack.
            // This shows the CHKT pages were removed, not just covered.
            AppHost.Tap("Cerrar sesión");
            AppHost.WaitFor<HomePage>();
            Assert.Single(AppHost.Top.Navigation.NavigationStack);
        }

        [Fact]
        public void ChartsShowTheDiabetesOrHypertensionGuide()
        {
            HomeChkt();
            AppHost.Tap("Gráficas");
            AppHost.WaitFor<ChktGraficasPage>();
            var vm = Vm<ChktGraficasPageViewModel>();
            // Setting pEnfermedad on the view model swaps the HTML of the calendar web view: 1
            // gives the hypertension guide and 0 gives the diabetes guide.
            vm.pEnfermedad = 1;
            Assert.Contains("Hipertensión", vm.wCalendario.Html);
            vm.pEnfermedad = 0;
            Assert.Contains("Diabetes", vm.wCalendario.Html);
            // "Regresar" must return to the CHKT home page.
            AppHost.Tap("Regresar");
            AppHost.WaitFor<ChktHomePage>();
        }

        [Fact]
        public void DiagnosedPatientGetsHisDiagnosisAndOneWithRecentAnswersHerRisks()
        {
            // A family member without an NSS of his own, diabetic in the institute's records.
            Login("RASJ830211HDFMTN08", "juan.ramirez@correo.example");
            // Login already lands on the welcome page, so Continuar picks up from its first pass.
            Continuar();
            AppHost.WaitFor<ChktMensajesDiagnosticosPage>();
            // The diagnosis message arrives after the page appears, so the test pumps for its
            // text.
            AppHost.Pump(() => AppHost.Shown().Contains("En tu expediente tienes diagnóstico de diabetes."));

            // Diabetes questionnaire answered five days ago, no valid rights.
            Bienvenida("NACP900125MVZVRT02", "38189004567", "patricia.navarro@correo.example");
            // A recent diabetes questionnaire sends this person to the risk messages instead of
            // the questionnaires.
            AppHost.WaitFor<ChktMensajesRiesgosPage>();
            AppHost.Pump(() => AppHost.Shown().Contains("Tienes riesgo alto de diabetes."));
            // Without valid rights, the message is expected to mention a health centre.
            Assert.Contains("centro de salud", AppHost.Shown());
        }

        // ---- risk questionnaires ----

        [Fact]
        public void ManAnswersEveryRiskQuestionnaireAndGetsHisRisks()
        {
            const string francisco = "OESF650322HJCRLR02";
            // A man, so the questionnaire sequence below includes prostate questions and no
            // pregnancy question.
            Bienvenida(francisco, "04996503227", "francisco.ortega@correo.example");

            // Cuestionario waits for the page and then for its Continuar button to become visible,
            // the sign that the questionnaire has loaded.
            var ant = Cuestionario<ChktCuestionarioAntecedentes, ChktCuestionarioAntecedentesVM>(v => v.Continuarvisible);
            Assert.Contains("Diabetes", AppHost.Shown());
            AppHost.Run(ant.ContinuarCommand);   // "Ninguna" ticked

            var info = Cuestionario<ChktCuestionarioInfoBasica, ChktCuestionarioInfoBasicaVM>(v => v.Continuarvisible);
            // Numbers are entered as text, in the formats the validation test below accepts.
            info.ePeso = "86"; info.eEstatura = "172"; info.eCintura = "101";
            AppHost.Run(info.ContinuarCommand);

            var dia = Cuestionario<ChktCuestionarioDiabetes, ChktCuestionarioDiabetesVM>(v => v.Continuarvisible);
            dia.pFamiliaresD = 0; dia.pMedicamentosD = 1; dia.pPruebaD = 0;   // Sí, No, Sí
            AppHost.Run(dia.ContinuarCommand);

            var hip = Cuestionario<ChktCuestionarioHipertension, ChktCuestionarioHipertensionVM>(v => v.Continuarvisible);
            // Picker indexes as the view model stores them. The stored results are checked at the
            // end.
            hip.pFamiliaresH = 1; hip.pPadresH = 3; hip.pFumaH = 1; hip.pPruebaH = 0;
            AppHost.Run(hip.ContinuarCommand);

            // On the pages that ask about earlier cancer, "No" is a command of its own rather than
            // Continuar.
            AppHost.Run(Cuestionario<ChktCuestionarioPrevioCancer, ChktCuestionarioPrevioCancerVM>(v => v.NoVisible).NoCommand);

            var pro = Cuestionario<ChktCuestionarioCancerProstata, ChktCuestionarioCancerProstataVM>(v => v.Continuarvisible);
            pro.pvejigaCP = 1; pro.porinarCP = 2; pro.pdetenerCP = 0; pro.pdemorarCP = 1; pro.pdebilCP = 1; pro.pesforzarseCP = 0; pro.plevantadoCP = 2;
            AppHost.Run(pro.ContinuarCommand);

            // The colorectal version of the previous question has a separately named "No" command.
            AppHost.Run(Cuestionario<ChktCuestionarioPrevioCancerCR, ChktCuestionarioPrevioCancerCRVM>(v => v.NoVisible).NoCommandCR);

            var col = Cuestionario<ChktCuestionarioCancerColon, ChktCuestionarioCancerColonVM>(v => v.Continuarvisible);
            // Opening and closing the portion-size picture must lead back to the same colon
            // questionnaire. The answers are set only after the return.
            AppHost.Tap("Ver el tamaño de las porciones");
            AppHost.WaitFor<ChktImagenPorciones>();
            AppHost.Tap("Cerrar");
            AppHost.WaitFor<ChktCuestionarioCancerColon>();
            col.pfamiliaresCCR = 0; col.pintestinoCCR = 0; col.pverdurasCCR = 3; col.pcarnesCCR = 1; col.pbebidasCCR = 0;
            AppHost.Run(col.ContinuarCommand);

            // Once the colon questionnaire is submitted, the result page appears; its message is
            // built from all the answers.
            AppHost.WaitFor<ChktMensajeResultadoPage>();
            // All four risk sentences must appear together in one label's text, in this order and
            // with these exact spaces.
            AppHost.Pump(() => AppHost.Shown().Contains("Tienes riesgo alto de diabetes. Tu riesgo de hipertensión arterial es bajo. "
                + "Tu riesgo de cáncer de próstata es bajo. Tu riesgo de cáncer colorrectal es bajo."));
            var a = AppHost.Server.Store.PacienteChkt(francisco);
            // The server store must hold these eight questionnaire ids in exactly this order. Each
            // id is the three-digit suffix padded with 21 zeros to 24 characters.
            Assert.Equal(new[] { "013", "014", "011", "010", "005", "004", "003", "002" }.Select(x => "000000000000000000000" + x),
                a.Cuestionarios.Select(x => (string)x["cuestionario_id"]));
            // The cut-off values agree with the message above: "1" for high diabetes risk and "0"
            // for each low risk.
            Assert.Equal(("1", "0", "0", "0"), (a.Calculos["diabetes"].Corte, a.Calculos["ht"].Corte, a.Calculos["cancer_prostata"].Corte, a.Calculos["cancer_cr"].Corte));
            // Spot checks of stored answers: the weight as typed, the parents' hypertension picker
            // saved as text, and two picker indexes saved as strings.
            Assert.Equal(("86", "Ninguno", "2", "3"), (a.Respuestas["peso"], a.Respuestas["padresH"], a.Respuestas["levantadoCPR"], a.Respuestas["cancercr_verduras"]));
        }

        [Fact]
        public void WomanUnder40WhoNeverHadCancerHasHerBreastQuestionnairesCompleted()
        {
            const string rosa = "SARR880512MJCNMS03";   // 38; turns 40 in May 2028
            // A woman, so the pregnancy question comes first; "No" moves on to the questionnaires.
            Bienvenida(rosa, "14108805123", "rosa.sanchez@correo.example");
            AppHost.WaitFor<ChktEmbarazadaPage>();
            AppHost.Tap("No");
            AppHost.Run(Cuestionario<ChktCuestionarioAntecedentes, ChktCuestionarioAntecedentesVM>(v => v.Continuarvisible).ContinuarCommand);
            var info = Cuestionario<ChktCuestionarioInfoBasica, ChktCuestionarioInfoBasicaVM>(v => v.Continuarvisible);
            info.ePeso = "60"; info.eEstatura = "160"; info.eCintura = "75";
            AppHost.Run(info.ContinuarCommand);
            var dia = Cuestionario<ChktCuestionarioDiabetes, ChktCuestionarioDiabetesVM>(v => v.Continuarvisible);
            dia.pFamiliaresD = 1; dia.pMedicamentosD = 1; dia.pPruebaD = 1;
            AppHost.Run(dia.ContinuarCommand);
            var hip = Cuestionario<ChktCuestionarioHipertension, ChktCuestionarioHipertensionVM>(v => v.Continuarvisible);
            hip.pFamiliaresH = 1; hip.pPadresH = 3; hip.pFumaH = 1; hip.pPruebaH = 1;
            AppHost.Run(hip.ContinuarCommand);

            // For this woman, "No" on the previous-cancer question leads straight to the result
            // page, with no further questionnaire pages.
            AppHost.Run(Cuestionario<ChktCuestionarioPrevioCancer, ChktCuestionarioPrevioCancerVM>(v => v.NoVisible).NoCommand);
            AppHost.WaitFor<ChktMensajeResultadoPage>();
            AppHost.Pump(() => AppHost.Shown().Contains("Tu riesgo de hipertensión arterial es bajo."));
            // The server must still list the two questionnaires with these ids as completed, even
            // though no page asked them.
            var completados = AppHost.Server.Store.PacienteChkt(rosa).Cuestionarios.Select(x => (string)x["cuestionario_id"]);
            Assert.Contains("000000000000000000000008", completados);
            Assert.Contains("000000000000000000000009", completados);
        }

        // ---- reminders ----

        [Fact]
        public void PatientWithHerDiagnosesSeesHerResultAndBooksHerLabReminder()
        {
            const string laura = "GUML720814MDFTRR05";
            // A patient with diagnoses: the welcome page routes her straight to the result page
            // and skips the questionnaires.
            Bienvenida(laura, "37967208147", "laura.gutierrez@correo.example");
            AppHost.WaitFor<ChktMensajeResultadoPage>();
            // The result must list all four diagnoses in one sentence.
            AppHost.Pump(() => AppHost.Shown().Contains("diagnóstico de diabetes, hipertensión arterial, cáncer de mama y cáncer colorrectal"));
            AppHost.Tap("Aceptar");
            AppHost.WaitFor<ChktHomePage>();

            AppHost.Tap("Mi recordatorio");
            AppHost.WaitFor<ChktRecordatorioPage>();
            Assert.Contains("Programar recordatorio cita a laboratorio", AppHost.Shown());
            AppHost.Tap("Agregar recordatorio");
            AppHost.WaitFor<ChktProgramarRecordatorioPage>();
            var prog = Vm<ChktProgramarRecordatorioViewModel>();
            // The lab-shift picker is shown for this patient's lab reminder.
            Assert.True(prog.pTurnoLabVisible);
            // Seven days ahead, so the booked date falls in the future whenever the test runs.
            var dia = DateTime.Today.AddDays(7);
            prog.RecordatorioFecha = dia;
            // Time slot 0 is expected to be shown as 06:30 on the confirmation page and saved as
            // T06:30:00.
            prog.RecordatorioHorario = 0;
            prog.sAlertas = true;
            AppHost.Run(prog.AceptarCommand);

            AppHost.WaitFor<ChktConfirmaRecordatorioPage>();
            Assert.Contains("06:30", AppHost.Shown());
            Marcar();
            // Confirming shows an alert. With no queued answer, the host accepts it, and the app
            // returns to the CHKT home page.
            AppHost.Tap("Confirmar");
            Espera("Se guardó su recordatorio.");
            AppHost.WaitFor<ChktHomePage>();
            var a = AppHost.Server.Store.PacienteChkt(laura);
            // The stored reminder date joins the chosen day in ISO form with the slot's time.
            Assert.Equal(dia.ToString("yyyy-MM-dd") + "T06:30:00", (string)a.Recordatorio["fecha"]);
            Assert.True((bool)a.Recordatorio["alertas"]);
            // The server also records the lab visit date as yyyyMMdd and moves the status to
            // citaLaboratorio.
            Assert.Equal((dia.ToString("yyyyMMdd"), "citaLaboratorio"), (a.FechaAtencionLab, a.Estatus));
        }

        // ---- server-driven flow for 15-19 year olds ----

        [Fact]
        public void TeenagerGoesThroughTheServerDrivenCheckUpToHerResultsByEmail()
        {
            const string ana = "TODA080930MNLRZNA5";
            // This person gets the server-driven questionnaire pages, each answered through its
            // view model by Paso.
            Tile(new Sesion { CURP = ana, NSS = "43260810346", Correo = "ana.torres@correo.example" });

            // Paso waits for each page, then sets answers and runs the command on the main thread.
            // The next call's WaitFor then follows the navigation.
            Paso<DerechohabienteCHKTPage, DerechohabienteCHKTViewModel>(v => v.ContinuarCommand.Execute(null));
            Paso<CuestionarioRegistroPage, CuestionarioRegistroViewModel>(v => { v.etelcelular = "8112345678"; v.ContinuarCommand.Execute(null); });
            // Choosing the smoking and alcohol topics adds their questionnaires to the flow.
            Paso<CuestionarioSaludMentalPage, CuestionarioSaludMentalViewModel>(v => { v.sTabaquismo = true; v.sAlcoholismo = true; v.ContinuarCommand.Execute(null); });
            Paso<CuestionarioTabaquismoPage, CuestionarioTabaquismoViewModel>(v => { v.r0 = 0; v.r1 = 1; v.r2 = 1; v.ContinuarCommand.Execute(null); });
            Paso<CuestionarioNutricionPage, CuestionarioNutricionViewModel>(v => { v.r0 = 2; v.ContinuarCommand.Execute(null); });
            Paso<CuestionarioAlcoholismoPage, CuestionarioAlcoholismoViewModel>(v => { v.r0 = 0; v.r1 = 2; v.r2 = 1; v.ContinuarCommand.Execute(null); });
            // "No" on the pregnancy page is stored by the server as "0.0".
            Paso<CuestionarioEmbarazadaPage, CuestionarioEmbarazadaViewModel>(v => v.NoPageCommand.Execute(null));
            Paso<CuestionarioIMCPage, CuestionarioIMCViewModel>(v => { v.r0 = "55"; v.r1 = "1.60"; v.ContinuarCommand.Execute(null); });
            AppHost.WaitFor<MensajeIMCPage>();
            // The value matches 55 / (1.60 × 1.60) ≈ 21.48, rounded to one decimal.
            Assert.Contains("21.5", AppHost.Shown());
            Paso<MensajeIMCPage, MensajeIMCViewModel>(v => v.ContinuarCommand.Execute(null));
            AppHost.WaitFor<MensajeResultadoPage>();
            Assert.Contains("Alcohol: Consumo de riesgo.", AppHost.Shown());
            Paso<MensajeResultadoPage, MensajeResultadoViewModel>(v => v.ContinuarCommand.Execute(null));
            // Marcar is set before the step that sends the results, so Espera only accepts the
            // confirmation that follows it.
            Marcar();
            Paso<MensajesResultadoPage, MensajesResultadoViewModel>(v => v.ContinuarCommand.Execute(null));
            Espera("Tus resultados ya fueron enviados a tu correo electrónico.");
            Paso<MensajeLigasCHKTPage, MensajeLigasCHKTViewModel>(v => v.ContinuarCommand.Execute(null));
            AppHost.WaitFor<HomePage>();

            // Single also fails if registering this CURP created a second record.
            var e = AppHost.Server.Store.PacientesChkt.Single(x => x.Curp == ana);
            Assert.Equal(("8112345678", "0.0", "1"), (e.Telefono, e.Embarazo, e.Respuestas["fumaMes"]));
            // The topics are sorted before comparing, because the test does not rely on the order
            // the server stores them in.
            Assert.Equal(new[] { "alcoholismo", "tabaquismo" }, e.Temas.OrderBy(x => x));
            Assert.Contains(AppHost.Server.Store.Correos, c => c.Tipo == "CHKT" && c.Para == "ana.torres@correo.example");
        }

        // ---- rules the jobs rest on ----

        [Fact]
        public void LoginRefusesMissingOrMalformedDataAndBlockedOrUnknownPeople()
        {
            // Every attempt reuses the same login page and view model. Only the last attempt
            // leaves the page.
            Tile();
            AppHost.WaitFor<ChktLoginPage>();
            var vm = Vm<ChktLoginPageViewModel>();
            // Each attempt sets the fields, marks the dialog count, runs login and waits for its
            // own message.
            void Intenta(string curp, string email, string mensaje)
            {
                vm.curp = curp; vm.email = email;
                Marcar();
                AppHost.Run(vm.LoginCommand);
                Espera(mensaje);
            }
            Intenta("", "", "Verifique que los campos de CURP y/o correo electrónico no se encuentren vacios.");
            // 17 characters, one short of the required 18.
            Intenta(Maria[..17], MariaCorreo, "El CURP debe contener 18 caracteres.");
            // The length is right, but the format check rejects it.
            Intenta("LOHG851321MDFPRD04", MariaCorreo, "El formato del CURP es incorrecto.");
            Intenta(Maria, "maria.lopez@correo", "El formato del correo electrónico es incorrecto.");
            // Under 20 goes to the teenagers' login, which does not know this CURP.
            Intenta("XAXX090101HDFXXXA1", "x@correo.example", "No se encontraron datos para la CURP XAXX090101HDFXXXA1.");
            // An unknown CURP leaves the person on the login page.
            Assert.IsType<ChktLoginPage>(AppHost.Top);
            // Rights blocked at the person's request (ARCO): sent home.
            Intenta("NACP900125MVZVRT02", "patricia.navarro@correo.example", "bloqueado por solicitud de derechos ARCO");
            // For a blocked person, the dialog is followed by navigation back to the app's home
            // page.
            AppHost.WaitFor<HomePage>();
        }

        [Fact]
        public void RiskQuestionnairesRefuseMissingOrMalformedAnswers()
        {
            // The same person as in the first test, so the antecedentes page shows the options for
            // women.
            Bienvenida(Maria, MariaNss, MariaCorreo);
            AppHost.WaitFor<ChktEmbarazadaPage>();
            AppHost.Tap("No");
            var ant = Cuestionario<ChktCuestionarioAntecedentes, ChktCuestionarioAntecedentesVM>(v => v.Continuarvisible);
            Assert.True(ant.Mujer && !ant.Hombre);
            // Unticking "Ninguna" leaves nothing selected, which must be refused.
            ant.sNinguna = false;
            Marcar();
            AppHost.Run(ant.ContinuarCommand);
            Espera("Elige al menos una opción.");
            // Ticking "Ninguna" again lets the questionnaire continue.
            ant.sNinguna = true;
            AppHost.Run(ant.ContinuarCommand);

            var info = Cuestionario<ChktCuestionarioInfoBasica, ChktCuestionarioInfoBasicaVM>(v => v.Continuarvisible);
            // Each call changes all three fields, so only the one invalid value causes the message
            // it waits for.
            void Intenta(string peso, string estatura, string cintura, string mensaje)
            {
                info.ePeso = peso; info.eEstatura = estatura; info.eCintura = cintura;
                Marcar();
                AppHost.Run(info.ContinuarCommand);
                Espera(mensaje);
            }
            Intenta("", "160", "80", "Conteste todas las preguntas");
            // A comma as decimal separator is refused; the example in the message uses a point.
            Intenta("78,5", "160", "80", "Verifique que el campo de peso sea correcto. Ejemplo: 78.50");
            // Height in metres is refused; the example expects whole centimetres.
            Intenta("78.5", "1.6", "80", "Verifique que el campo de estatura sea correcto. Ejemplo: 172");
            // Three decimals in the waist measure are refused.
            Intenta("78.5", "160", "80.125", "Verifique que el campo de cintura sea correcto. Ejemplo: 67.31");
            // After all refusals, the questionnaire page is still on top.
            Assert.IsType<ChktCuestionarioInfoBasica>(AppHost.Top);
        }

        [Fact]
        public void TeenWithoutNssStartsOnRegistrationAndMustConfirmSkippingMentalHealth()
        {
            // A teenager with no NSS lands on the registration page of the server-driven flow.
            Login("RALD090315HDFMPGA3", "diego.ramirez@correo.example");

            AppHost.WaitFor<CuestionarioRegistroPage>();
            var reg = Vm<CuestionarioRegistroViewModel>();
            // The first name comes pre-filled in upper case and cannot be edited.
            Assert.Equal(("DIEGO", false), (reg.enombre, reg.IsEnable));
            reg.etelcelular = "55123";
            Marcar();
            AppHost.Run(reg.ContinuarCommand);
            Espera("El campo Teléfono celular debe contener 10 dígitos");
            reg.etelcelular = "5512345678";
            AppHost.Run(reg.ContinuarCommand);

            AppHost.WaitFor<CuestionarioSaludMentalPage>();
            var salud = Vm<CuestionarioSaludMentalViewModel>();
            // The confirmation alert takes this queued answer. false means the person cancels and
            // stays on the page.
            Host.QueueAnswer(false);   // "Cancelar"
            Marcar();
            AppHost.Run(salud.ContinuarCommand);
            Espera("¿Estás seguro de que no deseas contestar ningún cuestionario");
            // Settle lets the main thread finish reacting to the cancelled alert before the page
            // on top is checked.
            AppHost.Settle();
            Assert.IsType<CuestionarioSaludMentalPage>(AppHost.Top);
            // No answer is queued this time, so the host accepts the alert by default and the flow
            // goes on.
            AppHost.Run(salud.ContinuarCommand);
            // No topics chosen and a man: straight to the body-mass screen.
            AppHost.WaitFor<CuestionarioIMCPage>();
        }

        // ---- helpers ----

        static T Vm<T>() => (T)AppHost.Top.BindingContext;

        /// <summary>
        /// One static count shared by all helpers. Marcar must be called after the previous dialogs
        /// and before the action whose dialog is awaited.
        /// </summary>
        static int marca;
        /// <summary>
        /// Counts every log line except page changes, which is the same set Espera skips through.
        /// </summary>
        static void Marcar() => marca = AppHost.Dialogs.Count();
        /// <summary>Waits for a dialog shown since the last Marcar that contains the text.</summary>
        static void Espera(string texto) => AppHost.Pump(() => AppHost.Dialogs.Skip(marca).Any(d => d.Contains(texto)));

        /// <summary>The CHKT tile with the given session saved (null: none), as a person taps it.</summary>
        static void Tile(Sesion sesion = null)
        {
            // Home saves the session (or none) to local storage and replaces the main page. The
            // tile then reads what was saved.
            AppHost.Home(sesion);
            AppHost.Tap("CHKT en línea");
        }

        /// <summary>The tile without a session, then the login form.</summary>
        static void Login(string curp, string email)
        {
            // Login does not wait for the result, so each caller waits for whichever page it
            // expects.
            Tile();
            AppHost.WaitFor<ChktLoginPage>();
            var vm = Vm<ChktLoginPageViewModel>();
            vm.curp = curp;
            vm.email = email;
            AppHost.Run(vm.LoginCommand);
        }

        /// <summary>From the tile with a session to the welcome's second pass and its routing.</summary>
        static void Bienvenida(string curp, string nss, string correo)
        {
            // The session is saved before the tile is tapped, so the welcome page opens without a
            // login.
            Tile(new Sesion { CURP = curp, NSS = nss, Correo = correo });
            Continuar();
        }

        /// <summary>From the welcome's first pass on: its second pass, then its routing.</summary>
        static void Continuar()
        {
            // The welcome page first shows the session data; its Continuar command starts a second
            // pass that shows the greeting.
            AppHost.WaitFor<ChktBienvenidaPage>();
            AppHost.Run(Vm<ChktBienvenidaPageViewModel>().ContinuarCommand);
            // The page is checked again each time the condition runs, because the greeting only
            // becomes visible once the second pass ends.
            AppHost.Pump(() => AppHost.Top is ChktBienvenidaPage p && ((ChktBienvenidaPageViewModel)p.BindingContext).visibleBienvenido);
            // Settle lets the page finish its pending work, so the Continuar button is there when
            // it is tapped.
            AppHost.Settle();
            // Tap throws if no button or label with this text is found, which gives a clear error
            // if the greeting never appeared.
            AppHost.Tap("Continuar");
        }

        /// <summary>A woman's way to the CHKT home: welcome, pregnancy "Sí", her message, Aceptar.</summary>
        static ChktHomePageViewModel HomeChkt()
        {
            // Answering "Sí" to the pregnancy question leads to the prenatal-care message.
            Bienvenida(Maria, MariaNss, MariaCorreo);
            AppHost.WaitFor<ChktEmbarazadaPage>();
            AppHost.Tap("Sí");
            AppHost.WaitFor<ChktMensajeResultadoPage>();
            // The message arrives after the page appears, so the test pumps for its text before
            // accepting.
            AppHost.Pump(() => AppHost.Shown().Contains("control prenatal"));
            AppHost.Tap("Aceptar");
            AppHost.WaitFor<ChktHomePage>();
            // The home page's CURP label fills in after the page appears. Waiting for it lets
            // callers assert on the page right away.
            AppHost.Pump(() => AppHost.Shown().Contains("CURP: " + Maria));
            return Vm<ChktHomePageViewModel>();
        }

        /// <summary>The questionnaire page on top once it has loaded.</summary>
        static TVm Cuestionario<TPage, TVm>(Func<TVm, bool> cargado) where TPage : Page
        {
            // WaitFor proves the page type is on top; the cargado condition then proves its view
            // model has loaded.
            AppHost.WaitFor<TPage>();
            AppHost.Pump(() => cargado(Vm<TVm>()));
            // The view model is read again from the page on top, which the condition has just
            // confirmed is loaded.
            return Vm<TVm>();
        }

        /// <summary>Waits for the Fase-4 page and answers it through its view model.</summary>
        static void Paso<TPage, TVm>(Action<TVm> responder) where TPage : Page
        {
            AppHost.WaitFor<TPage>();
            // Host.Run returns once the lambda's task completes. That happens right after the
            // responder, so navigation started by the command finishes in later pumps.
            Host.Run(async () => responder(Vm<TVm>()));
        }
    }
}
