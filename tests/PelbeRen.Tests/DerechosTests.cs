/*
 * Drives the app's rights flows end to end through AppHost and checks both what the top page shows
 * and what the in-process server's store recorded. Each test starts one of two ways. SignIn opens
 * a fresh home with no session and signs in with a CURP and an e-mail address. HomeAs builds a
 * home that already holds a saved session and a patched person model. Dialog checks go through
 * Said, which scans Host.Log only after a mark taken before the action, so text logged by earlier
 * steps cannot satisfy a later check.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PelbeRen.Classes;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.NoDerechohabiencia;
using PelbeRen.Pages.RegistroNumTelefonico;
using PelbeRen.Pages.RPCI;
using PelbeRen.Pages.SemanasCotizadas;
using PelbeRen.Pages.VPH;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PelbeRen.Tests
{
    /// <summary>Rights validity, non-coverage certificate, phone registration, contribution weeks, RPCI and HPV.</summary>
    public class DerechosTests
    {
        // People of the stand-in's datos.json.
        const string Maria = "LOHG850721MDFPRD04", MariaCorreo = "maria.lopez@correo.example", MariaNss = "12038512344"; // RPCI subscriber, phone, HPV results
        const string Jose = "MAGA781102HJCRRN07", JoseCorreo = "jose.martinez@correo.example", JoseNss = "04007812078";    // not subscribed to RPCI, no HPV results
        const string Ana = "TODA080930MNLRZNA5", AnaNss = "43260810346";                                                   // no phone, not subscribed
        const string Luis = "GORL990418HPLMZS09", LuisCorreo = "luis.gomez@correo.example";                              // no NSS
        const string Patricia = "NACP900125MVZVRT02", PatriciaCorreo = "patricia.navarro@correo.example", PatriciaNss = "38189004567"; // ARCO-blocked, no validity
        const string Ricardo = "VEOR760830HDFGRC05", RicardoNss = "11977608301";                                          // RPCI subscriber who cancels

        /// <summary>
        /// These are the visible texts of the home tiles; AppHost.Tap finds a tile by this text.
        /// </summary>
        const string TileVigencia = "Vigencia de derechos", TileNoDerecho = "Constancia de no derechohabiencia",
                     TileSemanas = "Constancia de semanas cotizadas", TileRpci = "Reporte Personalizado de Cotización al DRARONO";

        [Fact]
        public void ValiditySignInShowsItAndEmailsTheCertificate()
        {
            SignIn(TileVigencia, Maria, MariaCorreo);
            // With a session in place, the validity result lands on CambiaClinicaResultadoPage,
            // and the status text can appear after the page does, so the Pump waits for it.
            AppHost.WaitFor<CambiaClinicaResultadoPage>();
            AppHost.Pump(() => AppHost.Shown().Contains("Vigente con derecho a servicio médico"));
            Assert.Contains("MARIA GUADALUPE LOPEZ HERNANDEZ", AppHost.Shown());
            // The sign-in also saves the session locally, with the NSS and phone number taken from
            // the server record for this CURP rather than from anything typed.
            var sesion = new LocalStorage().ReadLocalData().InfoSesion;
            Assert.Equal((MariaNss, "+525512345678"), (sesion.NSS, sesion.numTel));

            // Two counters are taken before the tap, the log mark for the dialog and the count of
            // "Vigencia" e-mails to this address, so the check proves exactly one new e-mail was
            // stored.
            int mark = Host.Log.Count, sent = Correos("Vigencia", MariaCorreo);
            AppHost.Tap("Enviar a mi correo");
            Said(mark, "se ha enviado a tu correo electrónico: " + MariaCorreo);
            Assert.Equal(sent + 1, Correos("Vigencia", MariaCorreo));
        }

        [Fact]
        public void ValidityWithoutRightsOrNotFoundIsSaid()
        {
            // This holder has an NSS but no validity, so the result page still opens and a dialog
            // reports the lack of rights.
            HomeAs(Patricia, PatriciaCorreo, PatriciaNss, "PATRICIA|NAVARRO|CRUZ");
            int mark = Host.Log.Count;
            AppHost.Tap(TileVigencia);
            AppHost.WaitFor<CambiaClinicaResultadoPage>();
            Said(mark, "Sin vigencia de derechos. Revisa tu situación.");
            AppHost.Pump(() => AppHost.Shown().Contains("Sin Vigencia"));

            // A CURP outside the NSS's family: the service answers 404.
            var home = HomeAs(Jose, JoseCorreo, MariaNss, "JOSE ANTONIO|MARTINEZ|GARCIA");
            // HomeAs returned the old home, and the comparison with it tells a newly built
            // HomePage from the page the test started on.
            mark = Host.Log.Count;
            AppHost.Tap(TileVigencia);
            Said(mark, "Ocurrió un error inesperado. Intenta más tarde.");
            AppHost.Pump(() => AppHost.Top is HomePage && AppHost.Top != home);
        }

        [Fact]
        public void SignInRefusesMissingDataUnknownCurpAndArcoBlock()
        {
            // With no session, the tile leads to the CURP sign-in page instead of the result.
            AppHost.Home();
            AppHost.Tap(TileVigencia);
            AppHost.WaitFor<ConsultaCURPPage>();
            // One mark serves the three checks below because each expected message differs; Said
            // only needs the text to appear somewhere after the mark.
            int mark = Host.Log.Count;
            AppHost.Tap("Continuar");
            Said(mark, "Verifica que la información se encuentre completa.");

            Type("CURP", "XAXX010101HDFXXX01");
            Type("Correo electrónico", "nadie@correo.example");
            AppHost.Tap("Continuar");
            Said(mark, "No se encontró información para la CURP XAXX010101HDFXXX01");
            // An unknown CURP keeps the user on the sign-in page so the data can be corrected.
            Assert.IsType<ConsultaCURPPage>(AppHost.Top);

            Type("CURP", Patricia);
            Type("Correo electrónico", PatriciaCorreo);
            AppHost.Tap("Continuar");
            Said(mark, "bloqueado por solicitud de derechos ARCO");
            // The ARCO block sends the user home, and the stored session keeps no NSS.
            AppHost.WaitFor<HomePage>();
            Assert.True(string.IsNullOrEmpty(new LocalStorage().ReadLocalData().InfoSesion.NSS));
        }

        [Fact]
        public void NoCoverageCertificateDownloadsForAPersonWithoutNss()
        {
            SignIn(TileNoDerecho, Luis, LuisCorreo);
            AppHost.WaitFor<NoDerechohabienciaInfoPage>();
            Assert.Contains("Estimado usuario podrás descargar tu Constancia de no derechohabiencia.", AppHost.Shown());

            // The count of saved files is taken first, so the wait ends only when this download
            // adds a file, and Last() is then that new file.
            int saved = CrossXamarinFormsSaveOpenPDFPackage.Saved.Count;
            AppHost.Tap("Descargar constancia");
            AppHost.Pump(() => CrossXamarinFormsSaveOpenPDFPackage.Saved.Count > saved);
            string file = CrossXamarinFormsSaveOpenPDFPackage.Saved.Last();
            Assert.StartsWith("ConstanciaNoDerechohabiencia_", Path.GetFileName(file));
            // Latin1 maps each byte to one character, so the binary PDF can be searched as a
            // string for its header and its literal text without decoding errors.
            string pdf = Encoding.Latin1.GetString(File.ReadAllBytes(file));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("LUIS FERNANDO GOMEZ RUIZ", pdf);
            Assert.Contains("CURP " + Luis + "   Fecha de nacimiento 18/04/1999   Sexo HOMBRE", pdf);
        }

        [Fact]
        public void NoCoverageCertificateTellsAHolderTheyAreCovered()
        {
            // This person has an NSS, so the page shows their CURP and a lookup button instead of
            // the download offer.
            SignIn(TileNoDerecho, Jose, JoseCorreo);
            AppHost.WaitFor<NoDerechohabienciaInfoPage>();
            Assert.Contains("Tu CURP es:\n" + Jose, AppHost.Shown());
            Assert.DoesNotContain("podrás descargar", AppHost.Shown());
            int mark = Host.Log.Count;
            AppHost.Tap("Realizar Consulta");
            Said(mark, "La CURP ingresada cuenta con servicio médico");
        }

        [Fact]
        public void PhoneIsRegisteredWithTheSmsCode()
        {
            // No phone is passed, so the session's numTel is null and the page opens in
            // registration mode with the invitation text.
            HomeAs(Ana, "ana.torres@correo.example", AnaNss, "ANA SOFIA|TORRES|DIAZ");
            AppHost.Menu("Alta o cambio de teléfono");
            AppHost.WaitFor<AltaCambioTelefono>();
            Assert.Contains("Te invitamos a registrar tu número de celular", AppHost.Shown());
            Type("Ingresa tu número celular", "5587654321");
            AppHost.Tap("Registrar");
            AppHost.WaitFor<ValidarToken>();
            // Only the last four digits of the number are shown; the rest are masked with
            // asterisks.
            Assert.Contains("********4321 para validarlo.", AppHost.Shown());

            int mark = Host.Log.Count;
            // The code is read from the server store under the full international number: the 10
            // digits typed, 5587654321, are stored as +525587654321.
            Type("Código", AppHost.Server.Store.CodigoSms("+525587654321"));
            AppHost.Tap("Validar");
            Said(mark, "El número +525587654321 ha quedado registrado y asociado a la CURP: \n" + Ana);
            AppHost.WaitFor<HomePage>();
            // A successful validation updates both the server record and the local session.
            Assert.Equal("+525587654321", AppHost.Server.Store.PorCurp(Ana).Telefono);
            Assert.Equal("+525587654321", new LocalStorage().ReadLocalData().InfoSesion.numTel);
        }

        [Fact]
        public void PhoneChangeChecksTheNumberAndTheCode()
        {
            // Passing a number makes the page open in change mode, with a "Cambiar" button and the
            // masked current number.
            HomeAs(Maria, MariaCorreo, MariaNss, "MARIA GUADALUPE|LOPEZ|HERNANDEZ", "+525512345678");
            AppHost.Menu("Alta o cambio de teléfono");
            AppHost.WaitFor<AltaCambioTelefono>();
            Assert.Contains("Tu número registrado es:\n********5678", AppHost.Shown());

            int mark = Host.Log.Count;
            // The same number is refused first, then a number that is not 10 digits long; neither
            // reaches the code page.
            Type("Ingresa tu número celular", "5512345678");
            AppHost.Tap("Cambiar");
            Said(mark, "Ingresa un número de celular distinto al que ya está registrado.");
            Type("Ingresa tu número celular", "55123");
            AppHost.Tap("Cambiar");
            Said(mark, "Ingresa un número de celular de 10 digitos.");

            Type("Ingresa tu número celular", "5511112222");
            AppHost.Tap("Cambiar");
            AppHost.WaitFor<ValidarToken>();
            string codigo = AppHost.Server.Store.CodigoSms("+525511112222");
            // Three wrong codes, each hitting a different check: too short, well formed but wrong,
            // and not all digits. The wrong numeric code is whichever of 000000 and 000001 differs
            // from the real code, so it can never match by chance.
            foreach (var (typed, message) in new[] { ("123", "Ingresa el código enviado."),
                                                     (codigo == "000000" ? "000001" : "000000", "El código ingresado es incorrecto."),
                                                     ("12a45b", "Ingresa un código válido.") })
            {
                Type("Código", typed);
                AppHost.Tap("Validar");
                Said(mark, message);
                // The mark moves after each round so a message from the previous attempt cannot
                // satisfy the next one.
                mark = Host.Log.Count;
            }
            // Cancelling leaves numTelNew empty and keeps the old number both locally and on the
            // server.
            AppHost.Tap("Cancelar");
            AppHost.WaitFor<HomePage>();
            var guardada = new LocalStorage().ReadLocalData().InfoSesion;
            Assert.Equal(("+525512345678", ""), (guardada.numTel, guardada.numTelNew));
            Assert.Equal("+525512345678", AppHost.Server.Store.PorCurp(Maria).Telefono);
        }

        [Fact]
        public void ContributionWeeksReportIsRequestedByEmail()
        {
            SignIn(TileSemanas, Jose, JoseCorreo);
            AppHost.WaitFor<SemanasCotizadasInfoPage>();
            AppHost.Tap("Continuar");
            AppHost.WaitFor<SemanasCotizadasSolicitarReportePage>();
            // The captcha is read from the page's own label through Captcha(), then typed back
            // unchanged.
            Type("Caracteres", Captcha());
            // The predicate accepts anything, so the first CheckBox found on the page is ticked.
            Host.Run(async () => AppHost.Find<CheckBox>(AppHost.Top, c => true).IsChecked = true);
            int sent = Correos("SemanasCotizadas", JoseCorreo);
            AppHost.Tap("Continuar");
            AppHost.WaitFor<AvisoSemanasCotizadasPage>();
            Assert.Equal(sent + 1, Correos("SemanasCotizadas", JoseCorreo));
            // The stored e-mail's detail ends with the weeks count from the record and the detail
            // flag.
            Assert.EndsWith("1240 semanas, detalle true", AppHost.Server.Store.Correos.Last(c => c.Tipo == "SemanasCotizadas").Detalle);
            AppHost.Tap("Continuar");
            AppHost.WaitFor<HomePage>();
        }

        [Fact]
        public void ContributionWeeksNeedTheCaptchaAndMatchingData()
        {
            // A session whose NSS and CURP are of different people.
            HomeAs(Jose, JoseCorreo, MariaNss, "JOSE ANTONIO|MARTINEZ|GARCIA");
            AppHost.Tap(TileSemanas);
            AppHost.WaitFor<SemanasCotizadasInfoPage>();
            AppHost.Tap("Continuar");
            AppHost.WaitFor<SemanasCotizadasSolicitarReportePage>();
            // The button is looked up once, and its visibility is then followed as the text in the
            // entry changes.
            var boton = AppHost.Find<Button>(AppHost.Top, b => b.Text == "Continuar");
            Type("Caracteres", "abc");
            // Text that differs from the captcha keeps Continuar hidden.
            Assert.False(boton.IsVisible);

            string captcha = Captcha();
            int mark = Host.Log.Count, sent = AppHost.Server.Store.Correos.Count;
            // The upper-cased copy is enough to make the button visible, but it is refused on tap,
            // and the captcha stays the same after that refusal.
            Type("Caracteres", captcha.ToUpperInvariant());
            Assert.True(boton.IsVisible);
            AppHost.Tap("Continuar");
            Said(mark, "Los caracteres no coincide, favor de intentarlo nuevamente.");
            Assert.Equal(captcha, Captcha());

            // The exact captcha passes its check, but the mismatched NSS and CURP make the lookup
            // fail. After that failure the captcha changes and no e-mail is stored.
            Type("Caracteres", captcha);
            AppHost.Tap("Continuar");
            Said(mark, "No se encontró información con los datos proporcionados.");
            Assert.IsType<SemanasCotizadasSolicitarReportePage>(AppHost.Top);
            Assert.NotEqual(captcha, Captcha());
            Assert.Equal(sent, AppHost.Server.Store.Correos.Count);
        }

        [Fact]
        public void RpciSignUpSubscribesTheWorker()
        {
            // This worker is not subscribed, so the tile opens the sign-up page with their name
            // and CURP.
            SignIn(TileRpci, Jose, JoseCorreo);
            AppHost.WaitFor<RegistroRPCIPage>();
            Assert.Contains("JOSE ANTONIO MARTINEZ GARCIA\nCURP:\n" + Jose, AppHost.Shown());
            Type("NSS", JoseNss);
            AppHost.Tap("Registrar");
            AppHost.WaitFor<ConfirmacionRPCIPage>();
            Assert.Contains("¡El registro de inscripción ha concluido con éxito!", AppHost.Shown());
            Assert.Contains(JoseCorreo, AppHost.Shown());
            // Sign-up sets the subscription flag in the server store.
            Assert.True(AppHost.Server.Store.PorCurp(Jose).Rpci.Suscrito);

            int mark = Host.Log.Count;
            AppHost.Tap("Continuar");
            AppHost.WaitFor<ReporteRPCIPage>();
            Said(mark, "¡Bienvenido! Ahora puedes Consultar tu Reporte Personalizado de Cotización");
        }

        [Fact]
        public void RpciSignUpAsksForTheSessionNss()
        {
            HomeAs(Ana, "ana.torres@correo.example", AnaNss, "ANA SOFIA|TORRES|DIAZ");
            AppHost.Tap(TileRpci);
            AppHost.WaitFor<RegistroRPCIPage>();
            int mark = Host.Log.Count;
            // Seven digits fail the 11-character length rule. A valid 11-digit NSS that is not the
            // session's is then refused as well, so nothing is subscribed.
            Type("NSS", "4326081");
            AppHost.Tap("Registrar");
            Said(mark, "El NSS debe de ser de 11 caracteres.");
            Type("NSS", MariaNss);
            AppHost.Tap("Registrar");
            Said(mark, "El NSS capturado debe de ser el mismo que la sesión iniciada.");
            Assert.IsType<RegistroRPCIPage>(AppHost.Top);
            Assert.False(AppHost.Server.Store.PorCurp(Ana).Rpci.Suscrito);
        }

        [Fact]
        public void RpciReportIsShownDownloadedAndEmailed()
        {
            HomeAs(Maria, MariaCorreo, MariaNss, "MARIA GUADALUPE|LOPEZ|HERNANDEZ");
            // This person is already subscribed, so the tile goes straight to the report menu.
            AppHost.Tap(TileRpci);
            AppHost.WaitFor<ReporteRPCIPage>();
            AppHost.Tap("Consultar Reporte RPCI");
            AppHost.WaitFor<ConsultaReporteRPCIPage>();
            Assert.Contains("NSS: " + MariaNss + "\nCURP: " + Maria, AppHost.Shown());
            Assert.Contains("Patrón: COMERCIALIZADORA DEL VALLE SA DE CV\nRegistro patronal: Y5412345106", AppHost.Shown());
            Assert.Contains("Salario base: 512.40", AppHost.Shown());

            AppHost.Tap("Descargar reporte");
            // The download is handed to Launcher as a URL ending in the NSS, and the wait ends
            // only when the last opened URL has that ending.
            AppHost.Pump(() => Launcher.Opened.LastOrDefault()?.EndsWith("reports.example/msreci-reportes/api/reporte/pdf/" + MariaNss) == true);

            int sent = Correos("RPCI", MariaCorreo);
            AppHost.Tap("Enviar por correo");
            AppHost.WaitFor<ConfirmacionRPCIPage>();
            Assert.Contains("¡Reporte Enviado con éxito!", AppHost.Shown());
            Assert.Equal(sent + 1, Correos("RPCI", MariaCorreo));
        }

        [Fact]
        public void RpciSubscriptionIsCancelledOnlyWhenConfirmed()
        {
            HomeAs(Ricardo, "ricardo.vega@correo.example", RicardoNss, "RICARDO|VEGA|ORTIZ");
            AppHost.Tap(TileRpci);
            AppHost.WaitFor<ReporteRPCIPage>();
            int mark = Host.Log.Count;
            // The queued false answers the confirmation dialog with no, so only the reminder is
            // shown and the subscription stays in place.
            Host.QueueAnswer(false);
            AppHost.Tap("Cancelar inscripción");
            Said(mark, "Te recordamos que puedes realizar tu cancelación");
            Assert.True(AppHost.Server.Store.PorCurp(Ricardo).Rpci.Suscrito);

            // A queued true confirms, and only then does the store's flag turn off and the success
            // page appear.
            Host.QueueAnswer(true);
            AppHost.Tap("Cancelar inscripción");
            AppHost.WaitFor<ConfirmacionRPCIPage>();
            Assert.Contains("¡La cancelación del reporte RPCI ha concluido con éxito!", AppHost.Shown());
            Assert.False(AppHost.Server.Store.PorCurp(Ricardo).Rpci.Suscrito);
            AppHost.Tap("Continuar");
            AppHost.WaitFor<HomePage>();
        }

        [Fact]
        public void HpvResultsListNewestFirstAndShowEachSample()
        {
            HomeAs(Maria, MariaCorreo, MariaNss, "MARIA GUADALUPE|LOPEZ|HERNANDEZ");
            // HPV results are reached through the health menu, and the NSS is asked for again on
            // the info page.
            AppHost.HealthMenu("Resultados VPH");
            AppHost.WaitFor<InfoVPHPage>();
            int mark = Host.Log.Count;
            Type("NSS", MariaNss);
            AppHost.Tap("Continuar");
            AppHost.WaitFor<VPHMenuPage>();
            Said(mark, "Se encontraron 2 resultado(s) de la prueba de VPH.");
            AppHost.Tap("Resultados");
            AppHost.WaitFor<ResultadosVPHPage>();
            // The list opens on the first sample, the newest one, whose result is negative.
            AppHost.Pump(() => AppHost.Shown().Contains("Resultado: NEGATIVO."));
            var picker = AppHost.Find<Picker>(AppHost.Top, p => true);
            // Dates are in day/month/year order, newest first.
            Assert.Equal(new[] { "07/04/2025", "15/03/2022" }, picker.Items);

            // Picking the second item loads that sample's detail, which shows a positive result.
            Host.Run(async () => picker.SelectedIndex = 1);
            AppHost.Pump(() => AppHost.Shown().Contains("Resultado: POSITIVO."));

            // With the service out of reach, a sample's detail and then the list are said to fail.
            AppHost.Offline(() =>
            {
                mark = Host.Log.Count;
                Host.Run(async () => picker.SelectedIndex = 0);
                Said(mark, "Servicio temporalmente no disponible. Intenta más tarde.");
                Host.Run(() => AppHost.Top.Navigation.PopAsync());
                AppHost.WaitFor<VPHMenuPage>();
                mark = Host.Log.Count;
                AppHost.Tap("Resultados");
                AppHost.WaitFor<ResultadosVPHPage>();
                Said(mark, "Servicio temporalmente no disponible. Intenta más tarde.");
            });
        }

        [Fact]
        public void HpvLookUpNeedsAKnownNssWithResults()
        {
            // No session is needed for this lookup; the NSS typed decides everything.
            AppHost.Home();
            AppHost.HealthMenu("Resultados VPH");
            AppHost.WaitFor<InfoVPHPage>();
            var boton = AppHost.Find<Button>(AppHost.Top, b => b.Text == "Continuar");
            // A 10-digit NSS and an all-zero 11-digit NSS both keep Continuar disabled.
            Type("NSS", "1203851234");
            Assert.False(boton.IsEnabled);
            Type("NSS", "00000000000");
            Assert.False(boton.IsEnabled);

            int mark = Host.Log.Count;
            // A well-formed NSS that the server does not know gets one message. A known NSS
            // without results gets another, and the page stays open.
            Type("NSS", "99999999999");
            AppHost.Tap("Continuar");
            Said(mark, "El NSS proporcionado no se encuentra registrado.");
            Type("NSS", JoseNss);
            AppHost.Tap("Continuar");
            Said(mark, "No se encontraron resultados de la prueba de VPH");
            Assert.IsType<InfoVPHPage>(AppHost.Top);
        }

        /// <summary>A fresh home with the session a sign-in would have saved ("name|first surname|second surname").</summary>
        static HomePage HomeAs(string curp, string correo, string nss, string nombre, string numTel = null)
        {
            // The name is split on '|', so "A B|C|D" gives n = ["A B", "C", "D"], and
            // PersonaNombre becomes "A B C D". It needs three parts, since n[2] is read.
            var n = nombre.Split('|');
            // The second argument patches the home's model so its person carries the same NSS and
            // name parts as the saved session.
            return AppHost.Home(new Sesion { CURP = curp, Correo = correo, NSS = nss, PersonaNombre = string.Join(" ", n), numTel = numTel },
                m => m.RespuestaPersona.respuesta.persona = new Model.Discapacitados.Persona { nss = nss, nombre = n[0], primerApellido = n[1], segundoApellido = n[2] });
        }

        /// <summary>
        /// Counts stored e-mails by both type and recipient, so mail for other people or of other
        /// kinds is ignored.
        /// </summary>
        static int Correos(string tipo, string para) => AppHost.Server.Store.Correos.Count(c => c.Tipo == tipo && c.Para == para);

        /// <summary>Waits for a dialog, shown after the mark, whose text has the given part.</summary>
        static void Said(int mark, string part) =>
            AppHost.Pump(() => { lock (Host.Log) return Host.Log.Skip(mark).Any(l => !l.StartsWith("page:") && l.Contains(part)); });

        /// <summary>The captcha as the page shows it, on the label after its prompt.</summary>
        static string Captcha()
        {
            // If the prompt is missing, IndexOf gives -1, and the +1 makes the method return the
            // first shown line.
            var lines = AppHost.Shown().Split('\n');
            return lines[Array.IndexOf(lines, "Escribe los caracteres que ves:") + 1];
        }

        /// <summary>From a fresh home without a session: the tile, then CURP and e-mail on the sign-in page.</summary>
        static void SignIn(string tile, string curp, string correo)
        {
            // The sign-in result is not awaited here; each caller waits for the page its flow
            // should reach.
            AppHost.Home();
            AppHost.Tap(tile);
            AppHost.WaitFor<ConsultaCURPPage>();
            Type("CURP", curp);
            Type("Correo electrónico", correo);
            AppHost.Tap("Continuar");
        }

        /// <summary>Types into the Entry with that placeholder on the page on top.</summary>
        static void Type(string placeholder, string text)
        {
            // The exception names the type of the top page, so a wrong placeholder or a wrong page
            // is visible in the failure.
            var entry = AppHost.Find<Entry>(AppHost.Top, e => e.Placeholder == placeholder)
                ?? throw new InvalidOperationException($"No \"{placeholder}\" entry on {AppHost.Top?.GetType().Name}");
            Host.Run(async () => entry.Text = text);
        }
    }
}
