/*
 * Each test starts the app through AppHost.Home, sometimes with a saved session and persona. It
 * then drives pages by tapping texts, typing into entries found by placeholder and setting picker
 * indexes, and checks what is shown, what local storage saved and what the test server's Store
 * recorded. Control changes go through Host.Run, and waits go through AppHost.Pump with a
 * condition. Alerts are found in Host.Log: Alert marks the log's length before its action and
 * searches only the lines after that mark, so dialogs logged earlier are not matched. Type and
 * Pick act on the page that is on top when they are called.
 */
using System;
using System.Linq;
using PelbeRen.Classes;
using PelbeRen.Classes.Menu;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.ConsultaInmueblesCP;
using PelbeRen.Pages.InstalacionesDRARONO;
using PelbeRen.Pages.MainMenu;
using PelbeRen.ViewModels.AltaCambioUMF;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PelbeRen.Tests
{
    /// <summary>
    /// Clinic area: the CURP sign-in hub, registering or changing the family clinic, the NSS look-up
    /// and assignment, clinics by postal code and the facilities filter.
    /// </summary>
    public class UmfTests
    {
        /// <summary>
        /// CURP and mail pairs typed into the sign-in page; Rosa and Hector are only used through a
        /// prepared session, whose mail Sesion reads from the Store.
        /// </summary>
        const string Maria = "LOHG850721MDFPRD04", MariaCorreo = "maria.lopez@correo.example";
        const string Ana = "TODA080930MNLRZNA5", AnaCorreo = "ana.torres@correo.example";
        const string Rosa = "SARR880512MJCNMS03", Hector = "HEVM910203HNLRLR06";
        const string Elena = "CAPE020614MPLSRLA8", ElenaCorreo = "elena.castro@correo.example";

        [Fact]
        public void SignInSavesSessionAndRebuildsSideMenu()
        {
            AppHost.Home();
            // Before any sign-in the side menu has no sign-out item, so finding one afterwards
            // shows that the menu was rebuilt by the sign-in.
            Assert.DoesNotContain(MenuTitles(), t => t == "Cerrar sesión");

            SignIn("Alta o cambio de clínica", Maria, MariaCorreo);

            Loaded("UMF 12 COYOACAN");
            // The session is read back from local storage, not from a view model, so this checks
            // what was persisted.
            var sesion = new LocalStorage().ReadLocalData().InfoSesion;
            Assert.Equal(("12038512344", Maria, MariaCorreo, "MARIA GUADALUPE LOPEZ HERNANDEZ"),
                         (sesion.NSS, sesion.CURP, sesion.Correo, sesion.PersonaNombre));
            Assert.Contains("Cerrar sesión", MenuTitles());
        }

        [Fact]
        public void ChangesClinicAndShowsFolio()
        {
            // Home gets a session and the persona an earlier sign-in would leave, so the clinic
            // tile leads to the current-clinic page without the CURP step.
            AppHost.Home(Sesion(Rosa), m => m.RespuestaPersona = PersonaDe(Rosa));
            AppHost.Tap("Alta o cambio de clínica");
            Loaded("UMF 2 GUADALAJARA CENTRO");

            AppHost.Tap("Cambiar clínica");
            Address("64000", "AV. CONSTITUCION", "410");
            var page2 = AppHost.WaitFor<CambiaClinica2Page>();
            // The clinic list loads asynchronously; picking before HasItemsUMF is true would find
            // no matching item and fail Pick's assert.
            AppHost.Pump(() => ((CambiaClinica2PageViewModel)page2.BindingContext).HasItemsUMF);
            Pick(0, "UMF 15 MONTERREY CENTRO");
            Pick(1, "6-MATUTINO");
            AppHost.Tap("Continuar");
            AppHost.WaitFor<CambiaClinica3Page>();
            Assert.Contains("UMF 15 MONTERREY CENTRO", AppHost.Shown());

            // The folio is the text after "es: " up to the next space; for example an alert ending
            // "es: F1 texto" gives "F1".
            string folio = Alert(() => AppHost.Tap("Aceptar"), "El folio de Cambio de la clínica es: ").Split("es: ")[1].Split(' ')[0];
            AppHost.WaitFor<CambiaClinicaResultadoPage>();
            AppHost.Pump(() => AppHost.Shown().Contains("Finalizado con éxito."));
            Assert.Contains("La clínica asignada es:\nUMF 15 MONTERREY CENTRO", AppHost.Shown());
            var rosa = AppHost.Server.Store.PorCurp(Rosa);
            // The pick "6-MATUTINO" is stored as consultorio "6" and turno "M", and the clinic is
            // stored by its id "3", not by the number in the name "UMF 15".
            Assert.Equal(("3", "6", "M"), (rosa.Clinica, rosa.Consultorio, rosa.Turno));
            Assert.Contains(AppHost.Server.Store.Tramites, t => t.Folio == folio && t.Tipo == "cambiarClinica" && t.Curp == Rosa);
        }

        /// <summary>A person with no clinic gets "Asignar clínica" and an Alta folio; each step refuses incomplete input.</summary>
        [Fact]
        public void FirstClinicChecksEachStepAndRegisters()
        {
            AppHost.Home(Sesion(Hector), m => m.RespuestaPersona = PersonaDe(Hector));
            AppHost.Tap("Alta o cambio de clínica");
            Loaded("No cuenta con UMF Asignada");

            AppHost.Tap("Asignar clínica");
            AppHost.WaitFor<CambiaClinica1Page>();
            Alert(() => AppHost.Tap("Continuar"), "Verifica que la información se encuentre completa.");
            // Each step is first tried with bad input and must raise its own alert before good
            // input is given: "1234" has only four digits, and "99999" is well formed but returns
            // no results.
            Type("Código postal", "1234");
            Alert(() => AppHost.Tap("Verificar"), "Introduce un código postal válido.");
            Type("Código postal", "99999");
            Alert(() => AppHost.Tap("Verificar"), "La Consulta no arroja resultados. Favor de revisar.");
            Address("44100", "AV. JUAREZ", "12");
            var page2 = AppHost.WaitFor<CambiaClinica2Page>();
            AppHost.Pump(() => ((CambiaClinica2PageViewModel)page2.BindingContext).HasItemsUMF);
            Alert(() => AppHost.Tap("Continuar"), "Selecciona una clínica para continuar.");
            Pick(0, "UMF 2 GUADALAJARA CENTRO");
            Alert(() => AppHost.Tap("Continuar"), "Debes elegir un turno.");
            Pick(1, "2-VESPERTINO");
            AppHost.Tap("Continuar");
            AppHost.WaitFor<CambiaClinica3Page>();

            // Matching the "de Alta" text and the ALT prefix shows that this person took the Alta
            // path, not the Cambio one.
            Alert(() => AppHost.Tap("Aceptar"), "El folio de Alta de la clínica es: ALT");
            AppHost.WaitFor<CambiaClinicaResultadoPage>();
            var hector = AppHost.Server.Store.PorCurp(Hector);
            // "2-VESPERTINO" is stored as consultorio "2" and turno "V", and clinic "UMF 2" is
            // stored under the id "4".
            Assert.Equal(("4", "2", "V"), (hector.Clinica, hector.Consultorio, hector.Turno));
        }

        [Fact]
        public void ConsultaNssSignInShowsNssAndMailsIt()
        {
            AppHost.Home();
            SignIn("Consulta tu NSS", Ana, AnaCorreo);

            AppHost.WaitFor<CambiaClinicaResultadoPage>();
            Assert.Contains("Tu Número de Seguridad Social es:\n43260810346", AppHost.Shown());
            Assert.Contains("Cerrar sesión", MenuTitles());

            // Earlier NSS mails to this address are counted first, so the check below needs
            // exactly one new mail carrying the NSS, whatever other tests have sent.
            int sent = AppHost.Server.Store.Correos.Count(c => c.Tipo == "NSS" && c.Para == AnaCorreo);
            Alert(() => AppHost.Tap("Enviar a mi correo"), "ha sido enviado a tu correo electrónico:\n" + AnaCorreo);
            Assert.Equal(sent + 1, AppHost.Server.Store.Correos.Count(c => c.Tipo == "NSS" && c.Para == AnaCorreo && c.Detalle.Contains("43260810346")));
        }

        [Fact]
        public void PersonWithoutNssGetsOneAssigned()
        {
            AppHost.Home();
            SignIn("Consulta tu NSS", Elena, ElenaCorreo);

            // A person without an NSS is sent from the sign-in to the first address page, which
            // carries the NSS title in this flow.
            Assert.Equal("Obtén o consulta NSS", AppHost.WaitFor<CambiaClinica1Page>().Title);
            Address("72000", "AV. REFORMA", "5");
            var page2 = AppHost.WaitFor<CambiaClinica2Page>();
            // In this flow the second page is bound to AltaClinica2PageViewModel, so the wait
            // below casts to that type.
            Assert.IsType<AltaClinica2PageViewModel>(page2.BindingContext);
            AppHost.Pump(() => ((AltaClinica2PageViewModel)page2.BindingContext).HasItemsUMF);
            Pick(0, "UMF 6 PUEBLA CENTRO");
            AppHost.Tap("Continuar");
            AppHost.WaitFor<AltaClinica3Page>();
            Assert.Contains("ELENA CASTRO PEREZ\nFecha de nacimiento\n14/06/2002\nSexo\nFEMENINO\nClínica\nUMF 6 PUEBLA CENTRO", AppHost.Shown());

            Alert(() => AppHost.Tap("Continuar"), "Se ha generado el número de seguro social satisfactoriamente.");
            AppHost.WaitFor<CambiaClinicaResultadoPage>();
            var elena = AppHost.Server.Store.PorCurp(Elena);
            Assert.False(string.IsNullOrEmpty(elena.Nss));
            Assert.Equal("5", elena.Clinica);
            // The new NSS only exists once the Store has assigned it, so the result page is
            // checked against the stored value.
            AppHost.Pump(() => AppHost.Shown().Contains("Tu Número de Seguridad Social es:\n" + elena.Nss));
        }

        [Fact]
        public void FindsClinicsByPostalCode()
        {
            AppHost.Home();
            AppHost.Menu("Ubica");
            AppHost.WaitFor<MainMenuUbicaPage>();
            AppHost.Tap("Clínica por código postal");
            AppHost.WaitFor<ConsultaInmueblesCpPage>();
            // "4500" has four digits and is refused on format, while "99999" passes the format
            // check but has no facilities.
            Type("Código postal", "4500");
            Alert(() => AppHost.Tap("Buscar"), "Ingresa un código postal válido.");
            Type("Código postal", "99999");
            Alert(() => AppHost.Tap("Buscar"), "No existen Inmuebles para los criterios indicados.");

            Type("Código postal", "03100");
            AppHost.Tap("Buscar");
            var resultados = AppHost.WaitFor<ResultadosConsultaUMFPage>();
            // Equal rather than Contains: the result page for this postal code must show this
            // single facility and nothing else.
            Assert.Equal("UMF 28 DEL VALLE", AppHost.Shown());
            var vm = (ViewModels.ConsultarInmueblesCP.ResultadosConsultaUMFCPViewModel)resultados.BindingContext;
            // Runs the directions command on the first facility; the logged open line must be a
            // maps directions address from the current location to that facility's latitude and
            // longitude.
            AppHost.Run(vm.ComoLlegarCommand, vm.UMF.inmuebles[0]);
            Assert.Contains($"open: https://www.google.com/maps/dir/Current+Location/{vm.UMF.inmuebles[0].latitud},{vm.UMF.inmuebles[0].longitud}", Host.Log);

            AppHost.Menu("Ubica");
            AppHost.WaitFor<MainMenuUbicaPage>();
            AppHost.Tap("Inmueble por nombre");
            AppHost.WaitFor<ConsultaInmueblesNombre>();
            // "UMF" is refused as a name, while "valle" finds the same single facility as the
            // postal-code search.
            Type("Nombre del inmueble", "UMF");
            Alert(() => AppHost.Tap("Buscar"), "Ingresa un inmueble válido.");
            Type("Nombre del inmueble", "valle");
            AppHost.Tap("Buscar");
            AppHost.WaitFor<ResultadosConsultaUMFPage>();
            Assert.Equal("UMF 28 DEL VALLE", AppHost.Shown());
        }

        [Fact]
        public void FacilityFilterIsSavedAndRestored()
        {
            AppHost.Home();
            AppHost.Tap("Módulo Atención Respitatoria (MARSS)");
            AppHost.WaitFor<MapaPorFiltros>();
            AppHost.Tap("Filtrar inmuebles");
            var filtro = AppHost.WaitFor<InstalacionesFilterPage>();
            // The switches are found by the Text of their InstalacionesFilter binding context and
            // are toggled through Host.Run, as the other control changes here are.
            Host.Run(async () => { FilterSwitch(filtro, "Hospitales").IsToggled = true; FilterSwitch(filtro, "Farmacias").IsToggled = true; });

            Alert(() => AppHost.Tap("Ver mapa"), "Los inmuebles mostrados son los disponibles en 40 kms a la redonda");
            AppHost.WaitFor<InstalacionesPage>();
            // The two chosen switches must be persisted in local storage as the ids { 3, 7 }.
            Assert.Equal(new[] { 3, 7 }, new LocalStorage().ReadLocalData().InstalacionesFilters);
            // MarssFacilities reopens the map from home, so the list reflects the saved filter and
            // not state left on the open page.
            Assert.Equal("FARMACIA UMF 12\nAV. MIGUEL ANGEL DE QUEVEDO 100\nHOSPITAL GENERAL DE ZONA 1 SUR\nCALZADA DE TLALPAN 3000", MarssFacilities());

            AppHost.Tap("Filtrar inmuebles");
            filtro = AppHost.WaitFor<InstalacionesFilterPage>();
            // Reopening the filter page must restore the saved switch states, with the untouched
            // switch still off.
            Assert.True(FilterSwitch(filtro, "Hospitales").IsToggled && FilterSwitch(filtro, "Farmacias").IsToggled);
            Assert.False(FilterSwitch(filtro, "Guarderías").IsToggled);

            Host.Run(async () => { FilterSwitch(filtro, "Farmacias").IsToggled = false; FilterSwitch(filtro, "Guarderías").IsToggled = true; });
            AppHost.Tap("Guardar");
            // After "Guardar" the pharmacy is replaced by the nursery and the hospital stays, so
            // the list follows the newly saved switches.
            Assert.Equal("GUARDERIA 45\nAV. UNIVERSIDAD 1500\nHOSPITAL GENERAL DE ZONA 1 SUR\nCALZADA DE TLALPAN 3000", MarssFacilities());
        }

        /// <summary>Missing input, an unknown CURP, an ARCO-blocked person and one without NSS on the clinic sign-in.</summary>
        [Fact]
        public void SignInRefusesMissingUnknownBlockedAndPersonWithoutNss()
        {
            AppHost.Home();
            Alert(() => SignIn("Alta o cambio de clínica", "", ""), "Verifica que la información se encuentre completa.");

            Alert(() => SignIn("Alta o cambio de clínica", "XAXX010101HDFXXX09", "nadie@correo.example"),
                  "No se encontró información para la CURP XAXX010101HDFXXX09.");
            // SignIn goes back home whenever the page on top is not HomePage, so each of these
            // attempts starts again from the tile.
            Assert.IsType<ConsultaCURPPage>(AppHost.Top);

            Alert(() => SignIn("Alta o cambio de clínica", "GORL990418HPLMZS09", "luis.gomez@correo.example"), "La persona no cuenta con NSS");
            Assert.IsType<ConsultaCURPPage>(AppHost.Top);

            Alert(() => SignIn("Alta o cambio de clínica", "NACP900125MVZVRT02", "patricia.navarro@correo.example"),
                  "bloqueado por solicitud de derechos ARCO");
            // The ARCO-blocked person is returned to the home page, and no NSS is saved in the
            // session.
            AppHost.WaitFor<HomePage>();
            Assert.True(string.IsNullOrEmpty(new LocalStorage().ReadLocalData().InfoSesion.NSS));
        }

        /// <summary>ServiceClient on the area's routes: a 204 "No Content" reply and error statuses.</summary>
        [Fact]
        public void ServiceClientReadsNoContentAndErrorReplies()
        {
            AppHost.Home();
            // The replies are declared outside the lambda so they can be checked after Host.Run
            // returns.
            RespuestaUMF umf = null; RespuestaNeighborhoods colonias = null; RespuestaUMFActual actual = null;
            RespuestaValidaTramite tramite = null; RespuestaAsignacionUMF cambio = null; ResPersona persona = null;
            Host.Run(async () =>
            {
                umf = await ServiceClient.GetUMFCodigoPostal("99999");
                colonias = await ServiceClient.GetColoniasAsync("99999");
                actual = await ServiceClient.GetUMFActualAsync("99999999999");
                tramite = await ServiceClient.ValidateUMFAsync("XAXX010101HDFXXX09", "nadie@correo.example", "validarTramiteCambioClinica");
                cambio = await ServiceClient.ActualizarUMFAsync(new InfoAltaCambioUMF { idAsignacionNSS = "5001", idConsultorio = "999" });
                persona = await ServiceClient.GetNSSAsync("XAXX010101HDFXXX09", "nadie@correo.example");
            });

            // 204
            Assert.Equal((false, "201", "No existen Inmuebles para los criterios indicados."), (umf.status, umf.respuesta.codigo, umf.respuesta.descripcion));
            Assert.Empty(umf.respuesta.inmuebles);
            // Colonias for an unknown postal code report code "901", unlike the "201" that the
            // clinic look-ups give for a no-content reply.
            Assert.Equal((false, "901"), (colonias.status, colonias.respuesta.codigo));
            Assert.Equal((false, "201"), (actual.status, actual.respuesta.codigo));
            // 404, 400, 404: a failure, with the reply's own text carried to the field the pages show
            Assert.False(tramite.status);
            Assert.NotEmpty(tramite.respuesta.mensajeError);
            Assert.False(cambio.status);
            Assert.NotEmpty(cambio.respuesta.descripcionError);
            Assert.False(persona.persona.status);
            Assert.NotEmpty(persona.descripcion);
        }

        // ---- helpers ----

        static Sesion Sesion(string curp)
        {
            // Builds the session from the Store's own record, so a test that starts with it
            // matches the server's data.
            var p = AppHost.Server.Store.PorCurp(curp);
            return new Sesion { CURP = p.Curp, Correo = p.Correo, NSS = p.Nss, PersonaNombre = p.NombreCompleto };
        }

        /// <summary>The person as an earlier sign-in leaves it in the local data.</summary>
        static RespuestaPersona PersonaDe(string curp)
        {
            var p = AppHost.Server.Store.PorCurp(curp);
            return new RespuestaPersona
            {
                curp = p.Curp, correoElectronico = p.Correo,
                respuesta = new ResPersona { persona = new Model.Discapacitados.Persona { nss = p.Nss, nombre = p.Nombre, primerApellido = p.PrimerApellido,
                    segundoApellido = p.SegundoApellido, sexo = p.Sexo, fechaNacimiento = p.FechaNacimiento, status = true } }
            };
        }

        static void SignIn(string entry, string curp, string correo)
        {
            // Any page other than home on top, including a sign-in page left by a refused attempt,
            // restarts the app at home first.
            if (!(AppHost.Top is HomePage)) AppHost.Home();
            AppHost.Tap(entry);
            AppHost.WaitFor<ConsultaCURPPage>();
            Type("CURP", curp);
            Type("Correo electrónico", correo);
            // Only taps Continuar; callers then wait for the next page or wrap the call in Alert
            // to catch a refusal.
            AppHost.Tap("Continuar");
        }

        /// <summary>The address step: postal code, check, the first colonia, street and number, continue.</summary>
        static void Address(string cp, string calle, string numero)
        {
            var page = AppHost.WaitFor<CambiaClinica1Page>();
            var vm = (CambiaClinica1PageViewModel)page.BindingContext;
            // The estados list must hold more than one item before the postal code is typed.
            AppHost.Pump(() => vm.Estados.Count > 1);
            Type("Código postal", cp);
            AppHost.Tap("Verificar");
            // Verificar fills the municipios; waiting for IsRunning to clear as well keeps
            // Continuar from being tapped while the request is still running.
            AppHost.Pump(() => vm.Municipios.Count > 0 && !vm.IsRunning);
            AppHost.Settle();
            // The lists arrive off the main thread; the person then picks the colonia shown first.
            var colonia = All<Picker>(page)[0];
            // Setting -1 before 0 makes index 0 a real change even when it was already selected,
            // so the selection is raised again.
            Host.Run(async () => { colonia.SelectedIndex = -1; colonia.SelectedIndex = 0; });
            Type("Calle", calle);
            Type("Número exterior", numero);
            AppHost.Tap("Continuar");
        }

        /// <summary>Waits until the current-clinic page has its clinic and has saved it.</summary>
        static void Loaded(string shown)
        {
            var page = AppHost.WaitFor<InfoUMFActualPage>();
            // Both the text and a cleared IsProcessing are needed, so a page still busy saving
            // does not pass the wait.
            AppHost.Pump(() => AppHost.Shown().Contains(shown) && !((ObservableObject)page.BindingContext).IsProcessing);
            AppHost.Settle();
        }

        static void Type(string placeholder, string text)
        {
            // Fails with the placeholder and the page type name when no entry matches, instead of
            // a null reference later on.
            var entry = AppHost.Find<Entry>(AppHost.Top, e => e.Placeholder == placeholder)
                ?? throw new InvalidOperationException($"No \"{placeholder}\" entry on {AppHost.Top?.GetType().Name}");
            Host.Run(async () => entry.Text = text);
        }

        /// <summary>Chooses the item shown with that text in the n-th picker of the page on top.</summary>
        static void Pick(int n, string text)
        {
            var picker = All<Picker>(AppHost.Top)[n];
            // Matches by PickerItem.Name; for example with items [A, B] and text B the index is 1,
            // and that index is then set on the picker.
            int index = picker.ItemsSource.Cast<PickerItem>().ToList().FindIndex(i => i.Name == text);
            Assert.True(index >= 0, $"No \"{text}\" in picker {n}");
            Host.Run(async () => picker.SelectedIndex = index);
        }

        static System.Collections.Generic.List<T> All<T>(Element root) where T : Element
        {
            var list = new System.Collections.Generic.List<T>();
            // The predicate adds each T it meets and returns false, so no element counts as a
            // match and the search is not ended by a found element.
            AppHost.Find<Element>(root, e => { if (e is T t) list.Add(t); return false; });
            return list;
        }

        static Switch FilterSwitch(Page page, string text) =>
            AppHost.Find<Switch>(page, s => (s.BindingContext as InstalacionesFilter)?.Text == text);

        static string[] MenuTitles() =>
            ((MasterPage)Application.Current.MainPage).menuPage.Menu.ItemsSource.Cast<MasterPageItem>().Select(i => i.Title).ToArray();

        /// <summary>
        /// Reads under the same lock as Alert, skips the lines before the mark and keeps only lines
        /// that start with "alert:".
        /// </summary>
        static string[] Dialogs(int from) { lock (Host.Log) return Host.Log.Skip(from).Where(l => l.StartsWith("alert:")).ToArray(); }

        /// <summary>Does the action and waits for an alert containing the text; returns that alert's line.</summary>
        static string Alert(Action action, string text)
        {
            int mark;
            // The mark is taken before the action so only alerts logged from then on are searched;
            // for example with 5 lines already logged, the search starts at index 5.
            lock (Host.Log) mark = Host.Log.Count;
            action();
            AppHost.Pump(() => Dialogs(mark).Any(d => d.Contains(text)));
            // Returns the first matching line, which the clinic-change test parses for the folio.
            return Dialogs(mark).First(d => d.Contains(text));
        }

        /// <summary>Home, the MARSS tile, and the facilities its map lists once the service has answered.</summary>
        static string MarssFacilities()
        {
            AppHost.Tap("Inicio");
            AppHost.WaitFor<HomePage>();
            AppHost.Tap("Módulo Atención Respitatoria (MARSS)");
            AppHost.WaitFor<MapaPorFiltros>();
            // Waits until some HOSPITAL text shows, which both filter sets in these tests include;
            // a filter set with no hospital would not satisfy this wait.
            AppHost.Pump(() => AppHost.Shown().Contains("HOSPITAL"));
            return AppHost.Shown();
        }
    }
}
