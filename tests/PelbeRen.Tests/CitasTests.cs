/*
 * Drives the app end to end through AppHost to book, list, open and cancel medical appointments,
 * checking each step both on screen and in the citas, cancellations and e-mails kept in
 * AppHost.Server.Store. Most tests start from AppHost.Home, either with a Sesion for a signed-in
 * user or with none so they go through the CURP sign-in, then tap by visible text and wait on
 * pages or view-model state with WaitFor and Pump. Ids takes a snapshot of existing appointment
 * ids so the new one can be singled out. Said captures the one alert an action raises, Call
 * invokes ServiceClient synchronously, and PickDateAndSlot walks the date and slot pages. Dialog
 * answers are queued before the tap that triggers them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Classes.Menu;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.NuevoMenu;
using PelbeRen.ViewModels.CitaMedica;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PelbeRen.Tests
{
    /// <summary>Medical appointments: booking (family doctor, dental), "Mis citas", detail and cancel.</summary>
    public class CitasTests
    {
        // datos.json: María (holder with husband Juan and son Diego, UMF 12 consultorio 3 M, dental module),
        // Ana (holder alone, UMF 15 consultorio 5 V, no dental module), José (no clinic), Patricia (no rights).
        const string MariaNss = "12038512344", MariaCurp = "LOHG850721MDFPRD04", MariaCorreo = "maria.lopez@correo.example";
        const string JuanCurp = "RASJ830211HDFMTN08", DiegoCurp = "RALD090315HDFMPGA3";
        const string AnaNss = "43260810346", AnaCurp = "TODA080930MNLRZNA5", AnaCorreo = "ana.torres@correo.example";

        [Fact]
        public void BooksAFamilyDoctorAppointmentFromTheTileThenTheServiceListsIt()
        {
            AppHost.Home(Sesion(MariaNss, MariaCurp, MariaCorreo));
            // Snapshot of the appointment ids already in the store; Assert.Single below picks the
            // only id not in it, so appointments left by other tests do not interfere.
            var before = Ids();
            AppHost.Tap("Cita medicina familiar");
            var persona = Vm<AgendarCitaViewModel>(AppHost.WaitFor<AgendarCitaPage>());
            Assert.Equal("Agendar Cita Con Médico Familiar", AppHost.Top.Title);
            // Beneficiarios is filled asynchronously after the page opens; Pump waits for it
            // before the list is read or a person is chosen.
            AppHost.Pump(() => persona.Beneficiarios != null);
            // For a holder with family, the choices are the holder's own name plus a single
            // BENEFICIARIOS entry for typing a relative's CURP.
            Assert.Equal(new[] { "MARIA GUADALUPE LOPEZ HERNANDEZ", "BENEFICIARIOS" }, persona.Beneficiarios.Select(b => b.Name));
            // Choosing the holder's own CURP books for her; the stored cita's Curp is checked
            // against it below.
            Host.Run(async () => persona.SelectedBeneficiario = MariaCurp);

            // Returns the chosen weekday and the trimmed slot time; both are checked against the
            // stored cita and the shown text.
            var (dia, hora) = PickDateAndSlot(persona);
            var resultado = AppHost.WaitFor<AgendarCitaResultadoPage>();

            var cita = Assert.Single(AppHost.Server.Store.Citas, c => !before.Contains(c.IdCita));
            Assert.Equal((MariaCurp, "090103012151", "3", "Medicina Familiar"), (cita.Curp, cita.Clave, cita.Consultorio, cita.Modulo));
            // The stored date is the day plus the slot time: a slot "08:20" on the picked day
            // gives that day at 08:20:00.
            Assert.Equal(dia.Add(TimeSpan.Parse(hora)), cita.Fecha);
            var shown = AppHost.Shown(resultado);
            // Each piece only has to appear somewhere in the page's shown text; the hour is
            // matched with its leading space and " horas" suffix.
            foreach (var text in new[] { "MARIA GUADALUPE LOPEZ HERNANDEZ", dia.ToString("dd/MM/yyyy"), $" {hora} horas", "UMF 12 COYOACAN", "Consultorio: 3" })
                Assert.Contains(text, shown);

            // Said returns the alert text without its prefix and trailing bracket part, so the
            // whole message, including the newline before the address, is compared.
            Assert.Equal("Se ha enviado la información a tu correo electrónico: \n" + MariaCorreo, Said(() => AppHost.Tap("Enviar a mi correo")));
            // The newest stored e-mail is the one sent by the tap above.
            var correo = AppHost.Server.Store.Correos.Last();
            Assert.Equal(MariaCorreo, correo.Para);
            Assert.Contains($"Confirmación de Cita Médica | UMF 12 COYOACAN | 3 | {dia:dd/MM/yyyy}  {hora} horas", correo.Detalle);

            AppHost.Tap("Agregar a mi calendario");
            // Settle lets the calendar write finish before the file at AgendaEvento.CalendarPath
            // is read.
            AppHost.Settle();
            Assert.Contains($"DTSTART:{dia:dd/MM/yyyy} {hora}\nSUMMARY:Cita Médica\n", File.ReadAllText(AgendaEvento.CalendarPath));

            // The service is queried with the first ten digits of the eleven-digit NSS; the new
            // cita must come back with its date and time as dd/MM/yyyy HH:mm.
            var lista = Call(() => ServiceClient.CitasAsync(MariaNss.Substring(0, 10), "1"));
            Assert.Contains(lista.listaDisponibles, c => c.idCIta == cita.IdCita && c.fechaCita == $"{dia:dd/MM/yyyy} {hora}");
        }

        [Fact]
        public void BooksADentalAppointmentForAFamilyMemberFromTheHealthMenu()
        {
            AppHost.Home(Sesion(MariaNss, MariaCurp, MariaCorreo));
            var before = Ids();
            AppHost.HealthMenu("Cita dental");
            var persona = Vm<AgendarCitaViewModel>(AppHost.WaitFor<AgendarCitaPage>());
            Assert.Equal("Agendar Cita Dental", AppHost.Top.Title);
            AppHost.Pump(() => persona.Beneficiarios != null);
            // Choosing BENEFICIARIOS instead of a name reveals the CURP field, asserted next,
            // where the relative's CURP is typed.
            Host.Run(async () => persona.SelectedBeneficiario = "BENEFICIARIOS");
            Assert.True(persona.CURPVisible);
            Host.Run(async () => persona.CURP = JuanCurp);

            var (dia, hora) = PickDateAndSlot(persona);
            var resultado = AppHost.WaitFor<AgendarCitaResultadoPage>();

            var cita = Assert.Single(AppHost.Server.Store.Citas, c => !before.Contains(c.IdCita));
            // A relative's dental booking stores the relative's CURP together with the dental
            // module's IConsRel.
            Assert.Equal((JuanCurp, "2071", "Estomatología"), (cita.Curp, cita.IConsRel, cita.Modulo));
            Assert.Equal(dia.Add(TimeSpan.Parse(hora)), cita.Fecha);
            var shown = AppHost.Shown(resultado);
            foreach (var text in new[] { "en servicio dental", "RAMIREZ SOTO JUAN CARLOS", "Consultorio/Módulo: Estomatología 1" })
                Assert.Contains(text, shown);
        }

        [Fact]
        public void SignsInWithCurpAndEmailToBook()
        {
            // Home with no session, so the tile leads to the CURP and e-mail sign-in page instead
            // of the person choice.
            AppHost.Home();
            AppHost.Tap("Cita medicina familiar");
            var login = Vm<LoginAgendarCitaViewModel>(AppHost.WaitFor<ConsultaCURPPage>());
            Host.Run(async () => { login.CURP = AnaCurp; login.CorreoElectronico = AnaCorreo; });
            AppHost.Tap("Continuar");

            var persona = Vm<AgendarCitaViewModel>(AppHost.WaitFor<AgendarCitaPage>());
            AppHost.Pump(() => persona.Beneficiarios != null);
            Assert.Equal("ANA SOFIA TORRES DIAZ", Assert.Single(persona.Beneficiarios).Name);
            // Signing in stores Ana's NSS, CURP and e-mail as the session in LocalStorage.
            var sesion = new LocalStorage().ReadLocalData().InfoSesion;
            Assert.Equal((AnaNss, AnaCurp, AnaCorreo), (sesion.NSS, sesion.CURP, sesion.Correo));

            // Once signed in, the CURP page hands on to the person choice, which reads the stored session.
            Host.Run(() => AppHost.Top.Navigation.PushAsync(new ConsultaCURPPage(Classes.AppEnumerators.ModoLogin.AgendarCita, Classes.AppEnumerators.Acceso.Normal)));
            // It is pushed while the CURP page is itself being pushed, so it is looked for on the stack.
            AppHost.Pump(() => AppHost.Top.Navigation.NavigationStack.LastOrDefault() is AgendarCitaPage p && p.BindingContext != persona);
            persona = Vm<AgendarCitaViewModel>(AppHost.Top.Navigation.NavigationStack.Last());
            AppHost.Pump(() => persona.Beneficiarios != null);
            Host.Run(async () => persona.SelectedBeneficiario = AnaCurp);
            // Choosing the holder's own entry fills CURP with her CURP.
            Assert.Equal(AnaCurp, persona.CURP);
        }

        [Fact]
        public void BookedAppointmentIsListedOpenedAndCancelledThenTheServiceNoLongerListsIt()
        {
            // Booked through the service client, as the slot page does.
            var disponible = Call(() => ServiceClient.AvailabilityUMFAsync("190139012153", "5", "V", DateTime.Today.AddDays(1).ToString("dd/MM/yyyy")));
            // Tomorrow's first free slot at Ana's clinic and consultorio; sFecha carries date and
            // time as dd/MM/yyyy HH:mm, which the parse below relies on.
            var slot = disponible.listaDisponibles.First();
            var agendada = Call(() => ServiceClient.AppointmentUMFAsync(AnaNss + "1F2008OR", "190139012153", slot.iConsRel, slot.iConsTurn, slot.sFecha,
                AnaNss + "1F2008OR", AnaNss.Substring(0, 10), AnaCurp));
            Assert.True(agendada.status);
            // The stored cita is found by CURP and exact date and time to get the id the app will
            // list.
            string idCita = AppHost.Server.Store.Citas.Single(c => c.Curp == AnaCurp && c.Fecha == DateTime.ParseExact(slot.sFecha, "dd/MM/yyyy HH:mm", null)).IdCita;

            AppHost.Home(Sesion(AnaNss, AnaCurp, AnaCorreo));
            AppHost.HealthMenu("Mis citas");
            // Waits until the list is loaded and Actualizar is false, so the list read next is
            // complete.
            AppHost.Pump(() => Vm<MisCitasViewModel>(AppHost.Top)?.listCitas?.Count > 0 && !Vm<MisCitasViewModel>(AppHost.Top).Actualizar);
            var page = (MisCitasPage)AppHost.Top;
            var item = Vm<MisCitasViewModel>(page).listCitas.Single(c => c.IdCita == idCita);
            // sFecha.Substring(0, 10) is the dd/MM/yyyy part; Substring(11) further down skips the
            // space after it and leaves HH:mm.
            Assert.Equal(("ANA SOFIA TORRES DIAZ", "Consultorio/Módulo: 5", "Unidad: UMF 15 MONTERREY CENTRO", "Fecha: " + slot.sFecha.Substring(0, 10)),
                (item.Paciente, item.Consultorio, item.UMF, item.Dia));

            // Selecting the list item opens its detail page.
            Host.Run(async () => page.FindByName<ListView>("CitasListView").SelectedItem = item);
            var detalle = AppHost.WaitFor<ResultadoMisCitas>();
            Assert.Contains("Horario: " + slot.sFecha.Substring(11) + " horas", AppHost.Shown(detalle));

            Assert.StartsWith("Se ha enviado la información", Said(() => AppHost.Tap("Enviar a mi correo")));
            // The pattern allows one or more spaces before the unit name.
            Assert.Matches(@"\| Confirmación de Cita Médica \| +UMF 15 MONTERREY CENTRO \| 5 \|", AppHost.Server.Store.Correos.Last().Detalle);

            UserDialogs.QueueAnswer(true);              // ¿Está seguro (a) que desea cancelar su cita? → Sí
            UserDialogs.QueueAnswer("Cambio de cita");  // the reason
            Host.QueueAnswer(false);                    // confirmation e-mail → No enviar
            // The three queued answers are consumed in the order the app asks them once this tap
            // runs.
            AppHost.Tap("Cancelar cita");
            // Waits for the cancellation to reach the store before the recorded reason is checked.
            AppHost.Pump(() => AppHost.Server.Store.CitasCanceladas.Any(c => c.IdCita == idCita));
            Assert.Equal("Cambio de cita", AppHost.Server.Store.CitasCanceladas.Single(c => c.IdCita == idCita).Motivo);
            AppHost.WaitFor<MisCitasPage>();
            AppHost.Settle();
            Assert.Contains(AppHost.Dialogs, l => l.StartsWith("alert: Aviso | Cita cancelada con éxito.") && l.Contains("TORRES DIAZ ANA SOFIA"));
            // Because the e-mail was declined, no cancellation message addressed to Ana is stored.
            Assert.DoesNotContain(AppHost.Server.Store.Correos, c => c.Detalle.Contains("ha sido cancelada") && c.Para == AnaCorreo);

            var despues = Call(() => ServiceClient.CitasAsync(AnaNss.Substring(0, 10), "1"));
            // listaDisponibles can be null when nothing is left, so an empty list is used instead.
            Assert.DoesNotContain(despues.listaDisponibles ?? new List<MisCitas>(), c => c.idCIta == idCita);
        }

        [Fact]
        public void SignsInToMisCitasAndSeesAFamilyMembersAppointments()
        {
            // Books Diego directly through the service at Maria's clinic, taking the last of
            // tomorrow's slots.
            var disponible = Call(() => ServiceClient.AvailabilityUMFAsync("090103012151", "3", "M", DateTime.Today.AddDays(1).ToString("dd/MM/yyyy")));
            var slot = disponible.listaDisponibles.Last();
            Assert.True(Call(() => ServiceClient.AppointmentUMFAsync("x", "090103012151", slot.iConsRel, slot.iConsTurn, slot.sFecha, "x", MariaNss.Substring(0, 10), DiegoCurp)).status);

            AppHost.Home();
            AppHost.HealthMenu("Mis citas");
            var login = Vm<LoginMisCitasViewModel>(AppHost.WaitFor<ConsultaCURPPage>());
            Host.Run(async () => { login.CURP = MariaCurp; login.CorreoElectronico = MariaCorreo; });
            AppHost.Tap("Continuar");

            // Signing in from Mis citas leads to a page choosing whose appointments to see, not to
            // the list itself.
            var quien = Vm<ObtenerCitasViewModel>(AppHost.WaitFor<ObtenerCitasPage>());
            AppHost.Pump(() => quien.Beneficiarios != null);
            Assert.Equal(new[] { "LOPEZ HERNANDEZ MARIA GUADALUPE", "BENEFICIARIOS" }, quien.Beneficiarios.Select(b => b.Name));
            Host.Run(async () => { quien.SelectedBeneficiario = "BENEFICIARIOS"; quien.CURP = DiegoCurp; });
            AppHost.Tap("Consultar");

            // The page check comes first so that Vm, which returns null on any other page, is not
            // dereferenced.
            AppHost.Pump(() => AppHost.Top is MisCitasPage && Vm<MisCitasViewModel>(AppHost.Top).listCitas?.Count > 0 && !Vm<MisCitasViewModel>(AppHost.Top).Actualizar);
            var lista = Vm<MisCitasViewModel>(AppHost.Top);
            Assert.Contains(lista.listCitas, c => c.Paciente == "DIEGO RAMIREZ LOPEZ" && c.Hora == $"Horario: {slot.sFecha.Substring(11)} horas");
            Assert.False(lista.Titular);    // the family's list, so a cancellation reloads the family's
            // The session NSS set by signing in is Maria's, the holder's, even though Diego's list
            // is shown.
            Assert.Equal(MariaNss, new LocalStorage().ReadLocalData().InfoSesion.NSS);
        }

        // ---- rules and error paths ----

        [Fact]
        public void SignInForAPersonWithoutNssOnFileAsksForItAndGoesOnWithTheTypedOne()
        {
            AppHost.Home();
            AppHost.Tap("Cita medicina familiar");
            var login = Vm<LoginAgendarCitaViewModel>(AppHost.WaitFor<ConsultaCURPPage>());
            Host.Run(async () => { login.CURP = "GORL990418HPLMZS09"; login.CorreoElectronico = "luis.gomez@correo.example"; });
            bool busy = false;
            // busy latches true the first time any property change finds IsProcessing set, so the
            // wait below cannot pass on an IsWaiting state from before the tap.
            login.PropertyChanged += (s, e) => busy |= login.IsProcessing;
            UserDialogs.QueueAnswer(null);          // the NSS prompt → Cancelar
            AppHost.Tap("Continuar");
            AppHost.Pump(() => busy && login.IsWaiting);
            // Cancelling the NSS prompt leaves the sign-in page open.
            Assert.IsType<ConsultaCURPPage>(AppHost.Top);

            // The typed NSS is the first ten digits of Ana's, and sign-in then goes on as Ana.
            UserDialogs.QueueAnswer(AnaNss.Substring(0, 10));
            AppHost.Tap("Continuar");
            var persona = Vm<AgendarCitaViewModel>(AppHost.WaitFor<AgendarCitaPage>());
            AppHost.Pump(() => persona.Beneficiarios != null);
            Assert.Equal("ANA SOFIA TORRES DIAZ", Assert.Single(persona.Beneficiarios).Name);
            Assert.Equal(AnaCurp, new LocalStorage().ReadLocalData().InfoSesion.CURP);
            AppHost.Tap("Inicio");      // leaving the page in this mode clears what it stored
            AppHost.WaitFor<HomePage>();
        }

        [Fact]
        public void SignInFormsAskForTheMissingDataAndShowTheServicesRefusal()
        {
            AppHost.Home();
            AppHost.Tap("Cita medicina familiar");
            var login = Vm<LoginAgendarCitaViewModel>(AppHost.WaitFor<ConsultaCURPPage>());
            Host.Run(async () => login.CURP = AnaCurp);
            // Only the CURP is filled, so the missing e-mail gives the incomplete-form message.
            Assert.Equal("Verifica que la información se encuentre completa.", Said(() => AppHost.Tap("Continuar")));
            Host.Run(async () => { login.CURP = "GOMA800101HDFRRN09"; login.CorreoElectronico = "nadie@correo.example"; });
            // A complete form with an unknown CURP gets the service's refusal naming that CURP.
            Assert.Equal("No se encontró información para la CURP GOMA800101HDFRRN09.", Said(() => AppHost.Tap("Continuar")));
            Assert.IsType<ConsultaCURPPage>(AppHost.Top);

            AppHost.Home();
            AppHost.HealthMenu("Mis citas");
            // The Mis citas sign-in form with nothing typed gives the same incomplete message.
            Vm<LoginMisCitasViewModel>(AppHost.WaitFor<ConsultaCURPPage>());
            Assert.Equal("Verifica que la información se encuentre completa.", Said(() => AppHost.Tap("Continuar")));
        }

        [Fact]
        public void BookingIsRefusedWithoutAClinicOrWithoutRights()
        {
            AppHost.Home(Sesion("04007812078", "MAGA781102HJCRRN07", "jose.martinez@correo.example"));
            // The message is raised after the person page opens, and the app then goes back to the
            // home page.
            Assert.Equal("No tienes clínica asignada. Realiza el trámite Alta de Clínica por este medio para continuar.",
                Said(() => { AppHost.Tap("Cita medicina familiar"); AppHost.WaitFor<AgendarCitaPage>(); AppHost.WaitFor<HomePage>(); }));

            // A user without rights gets the vigencia message by the same route.
            AppHost.Home(Sesion("38189004567", "NACP900125MVZVRT02", "patricia.navarro@correo.example"));
            Assert.Equal("Tu situación de vigencia de derechos no permite realizar la solicitud.",
                Said(() => { AppHost.Tap("Cita medicina familiar"); AppHost.WaitFor<AgendarCitaPage>(); AppHost.WaitFor<HomePage>(); }));
        }

        [Fact]
        public void AFamilyMembersCurpIsCheckedBeforeTheDate()
        {
            AppHost.Home(Sesion(MariaNss, MariaCurp, MariaCorreo));
            AppHost.Tap("Cita medicina familiar");
            var persona = Vm<AgendarCitaViewModel>(AppHost.WaitFor<AgendarCitaPage>());
            AppHost.Pump(() => persona.Beneficiarios != null);
            Host.Run(async () => persona.SelectedBeneficiario = "BENEFICIARIOS");
            // Each key is typed as a relative's CURP and must give exactly its message: empty, ten
            // characters, eighteen characters not in CURP form, and a well-formed CURP that is
            // still refused.
            var casos = new Dictionary<string, string>
            {
                [""] = "Verifica que la información se encuentre completa.",
                ["RALD090315"] = "La CURP debe tener 18 caracteres.",
                ["RALD090315XDFMPGA3"] = "La CURP no cumple con el formato correcto.",
                ["GORL990418HPLMZS09"] = "La CURP no es correcta, por favor verifícala.",
            };
            foreach (var caso in casos)
            {
                Host.Run(async () => persona.CURP = caso.Key);
                Assert.Equal(caso.Value, Said(() => AppHost.Tap("Continuar")));
                // Every case keeps the person page open rather than moving on to the date.
                Assert.IsType<AgendarCitaPage>(AppHost.Top);
            }
        }

        [Fact]
        public void DentalBookingWithoutADentalModuleGoesBackToTheDate()
        {
            AppHost.Home(Sesion(AnaNss, AnaCurp, AnaCorreo));
            AppHost.HealthMenu("Cita dental");
            var persona = Vm<AgendarCitaViewModel>(AppHost.WaitFor<AgendarCitaPage>());
            AppHost.Pump(() => persona.Beneficiarios != null);
            Host.Run(async () => persona.SelectedBeneficiario = AnaCurp);
            AppHost.Tap("Continuar");
            // Ana's clinic has no dental module, so the slot page opens, shows the message and
            // returns to the date page.
            AppHost.WaitFor<FechaCitaPage>();
            Assert.Equal("No se han encontrado módulos disponibles.",
                Said(() => { AppHost.Tap("Continuar"); AppHost.WaitFor<ResultadoFechaCitaPage>(); AppHost.WaitFor<FechaCitaPage>(); }));
        }

        [Fact]
        public void NoAppointmentsIsSaidAndLeadsToChoosingWhose()
        {
            AppHost.Home(Sesion("38189004567", "NACP900125MVZVRT02", "patricia.navarro@correo.example"));
            // Patricia has no appointments; the message comes as the whose-appointments page
            // opens.
            Assert.Equal("No tienes citas agendadas.", Said(() => { AppHost.HealthMenu("Mis citas"); AppHost.WaitFor<ObtenerCitasPage>(); }));
        }

        // ---- helpers ----

        static Sesion Sesion(string nss, string curp, string correo) => new Sesion { NSS = nss, CURP = curp, Correo = correo };

        /// <summary>
        /// Returns null for a null page or for a BindingContext of another type, which lets Pump
        /// predicates poll before the right page is on top.
        /// </summary>
        static T Vm<T>(Page page) where T : class => page?.BindingContext as T;

        /// <summary>
        /// Ids of every cita in the store at call time, held in a set for the membership checks
        /// that follow.
        /// </summary>
        static HashSet<string> Ids() => AppHost.Server.Store.Citas.Select(c => c.IdCita).ToHashSet();

        /// <summary>Calls the app's service client from the test (the stand-in is started first, so nothing leaves 127.0.0.1).</summary>
        static T Call<T>(Func<Task<T>> call)
        {
            // Fails at once if AppHost.Server is null.
            Assert.NotNull(AppHost.Server);
            // Task.Run starts the call on the thread pool, so its continuations do not need the
            // test thread, which blocks in GetResult; exceptions surface unwrapped.
            return Task.Run(call).GetAwaiter().GetResult();
        }

        /// <summary>Runs the action and returns the single app message it raised.</summary>
        static string Said(Action action)
        {
            // Dialog lines seen so far; only lines added by the action count.
            int seen = AppHost.Dialogs.Count();
            action();
            // Waits for at least one new line, then Settle lets any further ones arrive so
            // Assert.Single catches a second message.
            AppHost.Pump(() => AppHost.Dialogs.Count() > seen);
            AppHost.Settle();
            string line = Assert.Single(AppHost.Dialogs.Skip(seen));
            const string prefix = "alert: DRARONO Digital | ";
            Assert.StartsWith(prefix, line);
            // Cuts the prefix and everything from the last " [" on: "alert: DRARONO Digital | Hola
            // [x]" gives "Hola". A line with no " [" makes the length negative and Substring
            // throws.
            return line.Substring(prefix.Length, line.LastIndexOf(" [", StringComparison.Ordinal) - prefix.Length);
        }

        /// <summary>
        /// From the person page with a person chosen: Continuar, picks on the calendar the first
        /// weekday after tomorrow, Continuar, taps the first slot of the list and confirms it.
        /// </summary>
        static (DateTime dia, string hora) PickDateAndSlot(AgendarCitaViewModel persona)
        {
            AppHost.Tap("Continuar");
            var fecha = AppHost.WaitFor<FechaCitaPage>();
            // The first weekday at least two days ahead: from a Thursday, +2 is Saturday, so the
            // loop steps to Sunday and then Monday.
            var dia = DateTime.Today.AddDays(2);
            while (dia.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) dia = dia.AddDays(1);
            Host.Run(async () => fecha.FindByName<Xamarin.Plugin.Calendar.Controls.Calendar>("fechaCalendar").SelectedDate = dia);
            // Selecting a date must make the list visible before continuing.
            Assert.True(Vm<FechaAgendarCitaViewModel>(fecha).ListVisible);
            AppHost.Tap("Continuar");

            var horas = AppHost.WaitFor<ResultadoFechaCitaPage>();
            var vm = Vm<ResultadoFechaCitaViewModel>(horas);
            // Slots load asynchronously; waits for a visible, non-empty list.
            AppHost.Pump(() => vm.ListVisible && vm.HorasCita?.Count > 0);
            var slot = vm.HorasCita[0];
            // Each slot's Name carries the day as dd/MM/yyyy and its Id the time, which is trimmed
            // of surrounding whitespace before callers parse it with TimeSpan.Parse.
            Assert.Equal(dia.ToString("dd/MM/yyyy"), slot.Name);
            var list = AppHost.Find<CollectionView>(horas, c => true);
            // Selecting the slot on the page's CollectionView confirms it; callers then wait for
            // the result page.
            Host.Run(async () => list.SelectedItem = slot);
            return (dia, slot.Id.Trim());
        }
    }
}
