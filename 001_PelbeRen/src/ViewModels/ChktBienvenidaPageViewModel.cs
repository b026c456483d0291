/*
 * Drives a two-stage welcome screen. In the first stage the screen shows the stored session's CURP
 * and NSS, or a no-data panel, and Continuar pushes a second instance built with bBienvenida true.
 * On construction, Init refreshes the patient from the server, computes age and diagnosis flags,
 * fills App.recordatorio and may show an appointment alert; Setup then picks the visible panel. In
 * the second stage, Continuar fetches ten questionnaires, turns their completion dates into day
 * counts, sets flags on App.global and routes to the first page whose ValidacionesCHKT check
 * passes. Results are written to the shared App.global and App.recordatorio objects rather than
 * kept in this view model.
 */
using PelbeRen.Classes;
using ValidacionesCHKT = PelbeRen.Classes.ValidacionesCHKT;
using static PelbeRen.Classes.Enumerators;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels
{
    /// <summary>
    /// View model for the welcome screen, inheriting OnPropertyChanged from ObservableObject. It
    /// exposes two commands and six notifying properties: IsRunning, three visibility flags and two
    /// labels.
    /// </summary>
    public class ChktBienvenidaPageViewModel : ObservableObject
    {

        /// <summary>
        /// Navigation stack stored by Setup; Continuar and HomePageCommand push pages onto it, so
        /// Setup must run before either command executes.
        /// </summary>
        INavigation inavigation;
        //Implementaciones de clases y obtenciones de datos mediante dePendency services (Interfaces)
        ILocalStorage _localStorage;
        /// <summary>
        /// Locally stored app data read at the start of Init. Setup reads its InfoSesion, and Init
        /// falls back to its paciente when the server returns no usable patient record.
        /// </summary>
        AppModel _appModel;

        /// <summary>
        /// ContinuarCommand is created in Setup and HomePageCommand at the end of the constructor,
        /// so both stay null until construction finishes.
        /// </summary>
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Patient age in whole years, set by calcularEdad partway through Init. Continuar's age
        /// windows read it, and while it is still 0 none of those windows match.
        /// </summary>
        int edad = 0;
        bool error = false;

        /// <summary>
        /// Days elapsed since the cross-reference fecha_calculo, computed in Init; when that value
        /// is missing or malformed the count is taken from the fixed fallback date instead.
        /// </summary>
        int fecha_calculo_cruce = 0;

        /// <summary>
        /// Backing field for IsRunning.
        /// </summary>
        bool IsRunning_vm;
        /// <summary>
        /// Backing fields for the bound properties at the end of the class. They are public, and
        /// writing them directly skips OnPropertyChanged, so a bound view refreshes only when the
        /// properties themselves are set.
        /// </summary>
        public bool _visibleDatos = false;
        public bool _visibleSinDatos = false; 
        public bool _visibleBienvenido = false; 
        /// <summary>
        /// Selects the stage and is set once in the constructor. False shows session data, and
        /// Continuar then opens the second stage; true shows the welcome panel, and Continuar then
        /// loads questionnaires and routes.
        /// </summary>
        public bool isBienvenido;
        public string _lblCURP = "";
        public string _lblNSS = "";


        /// <summary>
        /// Order matters: Init runs first so that _appModel is read before Setup uses it. Init is
        /// async void and returns at its first await, so only its synchronous start (reading local
        /// storage, replacing App.recordatorio, setting Processing) is certain to be done when
        /// Setup runs. Its server work finishes after the constructor has returned.
        /// </summary>
        public ChktBienvenidaPageViewModel(INavigation navigation,bool bBienvenida)
        {

            Init();

            // If no IAnalyticsService is registered, the null-conditional call simply skips this
            // event.
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("CHKT_Bienvenida");

            // The Firebase screen name and a SelectContent event with a fixed item id and name are
            // logged on every construction, so both stages log them.
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Bienvenida", "Page");
            var parameters = new Dictionary<string /*ParameterName*/, object>
            {
                [ParameterName.ItemId] = 20,
                [ParameterName.ItemName] = "CHKT_Bienvenida",
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);


            // Must be assigned before Setup, which branches on it to choose the visible panel.
            isBienvenido = bBienvenida;

            Setup(navigation);

            // Awaits the push of HomePage before handing the navigation stack to
            // GarbagePageCollector.RemoveAllPages, so the push has completed when that call runs.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

        }


        /// <summary>
        /// Keeps the navigation stack, creates ContinuarCommand and turns on exactly one visibility
        /// flag. That is visibleBienvenido in the second stage; otherwise visibleSinDatos when the
        /// stored session NSS is null or empty, or visibleDatos plus both labels when an NSS
        /// exists.
        /// </summary>
        private void Setup(INavigation navigation)

        {
            this.inavigation = navigation;
            // Continuar is async void, so the command does not wait for it; control returns to the
            // command at its first await.
            ContinuarCommand = new Command(Continuar);

            if (!isBienvenido)
            {
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {
                    visibleSinDatos = true;
                }
                else
                {
                    visibleDatos = true;
                    lblCURP = _appModel.InfoSesion.CURP;
                    lblNSS = _appModel.InfoSesion.NSS;
                }
               
            }
            else
            {
                visibleBienvenido = true;
            }

        }

        /// <summary>
        /// Exceptions are caught inside and shown as the connection alert, since an async void
        /// method cannot report them to its caller. In the second stage, every exit path queues a
        /// return of the page to Waiting on the main thread.
        /// </summary>
        private async void Continuar()
        {

            try
            {
                if (!isBienvenido) 
                {
                    // The first stage only pushes the second-stage page; no questionnaire data is
                    // loaded on this path.
                    await inavigation.PushAsync(new ChktBienvenidaPage(true));   
                }
                else
                {
                    // Processing is set before the ten requests; each return path below, including
                    // the failure alert, sets Waiting again after its UI work.
                    SetPageState(AppEnumerators.PageStateEnum.Processing);

                    // Defaults used when a questionnaire has never been completed. A value of 100
                    // is outside every 30-day window below, so those flags stay off. The 365 for
                    // ultimo_gcapilar is above the 182-day limit, so a missing record sets
                    // Deteccion6Meses.
                    int ultimo_antecedentes = 100;
                    int ultimo_diabetes = 100;
                    int ultimo_hipertension = 100;
                    int ultimo_previocancermama = 100;
                    int ultimo_previocancerprostata = 100;
                    int ultimo_cancermama = 100;
                    int ultimo_cancerprostata = 100;
                    int ultimo_gcapilar = 365;
                    int ultimo_previocancercr = 100;
                    int ultimo_cancercr = 100;

                    // The ten requests run one after another, each awaited before the next starts,
                    // with ConfigureAwait(false). Later code may therefore run off the UI thread,
                    // which is why every navigation and alert below goes through
                    // Device.BeginInvokeOnMainThread.
                    ChktPacienteCuestionarioL pca = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000002").ConfigureAwait(false); // -> Antecedentes
                    ChktPacienteCuestionarioL pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false); // -> Diabetes
                    ChktPacienteCuestionarioL pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false); // -> Hipertensión
                    ChktPacienteCuestionarioL pcg = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000006").ConfigureAwait(false); // -> Glucosa Capilar
                    ChktPacienteCuestionarioL pcpcm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000008").ConfigureAwait(false); // -> Previo_Cáncer Mama
                    ChktPacienteCuestionarioL pcpcp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000010").ConfigureAwait(false); // -> Previo_Cáncer Próstata
                    ChktPacienteCuestionarioL pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false); // -> Cáncer Mama
                    ChktPacienteCuestionarioL pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false); // -> Cáncer Próstata
                    ChktPacienteCuestionarioL pccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000014").ConfigureAwait(false); // -> Previo_Cáncer Colorrectal
                    ChktPacienteCuestionarioL pcccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000013").ConfigureAwait(false); // -> Cáncer Colorrectal

                    // All ten responses must be non-null; if any is missing, an alert is shown and
                    // the method returns before touching the App.global questionnaire fields. From
                    // each response only data[0] is kept, and an empty data array sets the
                    // matching field to null so a value from an earlier pass is not reused.
                    if (pca != null && pcd != null && pch != null && pcg != null && pcpcm != null && pcpcp != null && pccm != null && pccp != null && pccr != null && pcccr != null)
                    {

                        // Validamos si el Paciente tiene cuestionarios de Antecedentedes
                        if (pca.data.Length != 0)
                        { App.global.pca = pca.data[0]; }
                        else
                        { App.global.pca = null; }

                        // Validamos si el Paciente tiene cuestionarios de Diabetes
                        if (pcd.data.Length != 0)
                        { App.global.pcd = pcd.data[0]; }
                        else
                        { App.global.pcd = null; }

                        // Validamos si el Paciente tiene cuestionarios de Hipertesión
                        if (pch.data.Length != 0)
                        { App.global.pch = pch.data[0]; }
                        else
                        { App.global.pch = null; }

                        // Validamos si el Paciente tiene cuestionarios de Glucosa Capilar
                        if (pcg.data.Length != 0)
                        { App.global.pcg = pcg.data[0]; }
                        else
                        { App.global.pcg = null; }

                        // Validamos si el Paciente tiene cuestionarios de Previo Cáncer Mama
                        if (pcpcm.data.Length != 0)
                        { App.global.pcpcm = pcpcm.data[0]; }
                        else
                        { App.global.pcpcm = null; }

                        // Validamos si el Paciente tiene cuestionarios de Previo Cáncer Próstata
                        if (pcpcp.data.Length != 0)
                        { App.global.pcpcp = pcpcp.data[0]; }
                        else
                        { App.global.pcpcp = null; }

                        // Validamos si el Paciente tiene cuestionarios de Cáncer Mama
                        if (pccm.data.Length != 0)
                        { App.global.pccm = pccm.data[0]; }
                        else
                        { App.global.pccm = null; }

                        // Validamos si el Paciente tiene cuestionarios de Cáncer Próstata
                        if (pccp.data.Length != 0)
                        { App.global.pccp = pccp.data[0]; }
                        else
                        { App.global.pccp = null; }

                        // Validamos si el Paciente tiene cuestionarios de Cáncer Colorrectal
                        if (pcccr.data.Length != 0)
                        { App.global.cccr = pcccr.data[0]; }
                        else
                        { App.global.cccr = null; }

                        // Validamos si el Paciente tiene cuestionarios de Previo Cáncer Colorrectal
                        if (pccr.data.Length != 0)
                        { App.global.pccr = pccr.data[0]; }
                        else
                        { App.global.pccr = null; }

                    }
                    else
                    {
                        // Marshalled to the main thread because the awaits above may have resumed
                        // elsewhere; Waiting is set only after the user dismisses the alert.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        });
                        return;
                    }

                    // Each stored questionnaire's ultimo_completado goes through
                    // Convert.ToDateTime and then DiasTranscurridos. Text that cannot be parsed
                    // throws and ends in the catch-block alert; fields that are null keep the
                    // defaults above.
                    if (App.global.pca != null)
                    {
                        ultimo_antecedentes = DiasTranscurridos(Convert.ToDateTime(App.global.pca.ultimo_completado));
                    }

                    if (App.global.pcd != null)
                    {
                        ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(App.global.pcd.ultimo_completado));
                    }

                    if (App.global.pch != null)
                    {
                        ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(App.global.pch.ultimo_completado));
                    }

                    if (App.global.pcg != null)
                    {
                        ultimo_gcapilar = DiasTranscurridos(Convert.ToDateTime(App.global.pcg.ultimo_completado));
                    }

                    if (App.global.pcpcm != null)
                    {
                        ultimo_previocancermama = DiasTranscurridos(Convert.ToDateTime(App.global.pcpcm.ultimo_completado));
                    }
                    
                    if (App.global.pcpcp != null) 
                    {
                        ultimo_previocancerprostata = DiasTranscurridos(Convert.ToDateTime(App.global.pcpcp.ultimo_completado));
                    }

                    if (App.global.pccm != null)
                    {
                        ultimo_cancermama = DiasTranscurridos(Convert.ToDateTime(App.global.pccm.ultimo_completado));
                    }

                    if (App.global.pccp != null)
                    {
                        ultimo_cancerprostata = DiasTranscurridos(Convert.ToDateTime(App.global.pccp.ultimo_completado));
                    }

                    if (App.global.pccr != null)
                    {
                        ultimo_previocancercr = DiasTranscurridos(Convert.ToDateTime(App.global.pccr.ultimo_completado));
                    }

                    if (App.global.cccr != null)
                    {
                        ultimo_cancercr = DiasTranscurridos(Convert.ToDateTime(App.global.cccr.ultimo_completado));
                    }

                    // The Antecedentes window is inclusive (<= 30), unlike the strict < 30 checks
                    // further down. Example: completed 30 days and 5 hours ago gives 30 and enters
                    // this block; 31 days goes to the else branch.
                    if (ultimo_antecedentes <= 30)
                    {
                        // A true pd or ph sets both the matching previous-questionnaire flag and
                        // the matching high-risk flag.
                        if (App.global.paciente.pd == true) { App.global.CuestionarioDiabetesPrevio = true; App.global.pRiesgoAltoDiabetes = true; }
                        if (App.global.paciente.ph == true) { App.global.CuestionarioHipertensionPrevio = true; App.global.pRiesgoAltoHipertension = true; }
                        // Each of these three needs the patient's selection or a cross indicator
                        // equal to "1", plus an age window on edad. The windows are 20 to 69
                        // inclusive for the mama flags, 40 to 73 for prostata (edad < 74) and 50
                        // to 74 inclusive for cr; with edad 74 only the cr window matches.
                        if (App.global.paciente.sel_cancer_mama || App.global.paciente.base_cruce.ind_cancer_mama == "1") { if (edad >= 20 && edad <= 69) { App.global.CuestionarioCancerMamaPrevio = true; App.global.CuestionarioCancerMama = true; App.global.iCancerMama = true; } }
                        if (App.global.paciente.sel_cancer_prostata || App.global.paciente.base_cruce.ind_cancer_prostata == "1") { if (edad >= 40 && edad < 74) { App.global.CuestionarioCancerProstataPrevio = true; App.global.CuestionarioCancerProstata = true; App.global.iCancerProstata = true; } }  // edad entre 40 y 74 años
                        if (App.global.paciente.sel_cancer_cr || App.global.paciente.base_cruce.ind_cancer_cr == "1") { if (edad >= 50 && edad <= 74) { App.global.CuestionarioCancerColon = true; App.global.CuestionarioCancerColonPrevio = true; App.global.iCancerColon = true; } }
                    }
                    else
                    {
                        // Changes the shared patient object itself, so anything that reads
                        // App.global.paciente afterwards sees pd and ph as false.
                        App.global.paciente.pd = App.global.paciente.ph = false;
                    }
                    // These checks are strict: 29 days sets the flag and 30 does not. They only
                    // ever set flags to true, so a flag already true from the block above or from
                    // an earlier pass stays true.
                    if (ultimo_diabetes < 30)
                    {
                        App.global.CuestionarioDiabetesPrevio = true;
                    }
                    if (ultimo_hipertension < 30)
                    {
                        App.global.CuestionarioHipertensionPrevio = true;
                    }
                    // Strictly above 182: a gap of 183 days or more sets the flag, and exactly 182
                    // does not.
                    if (ultimo_gcapilar > 182)
                    {
                        App.global.Deteccion6Meses = true;
                    }
                    if (ultimo_previocancermama < 30)
                    {
                        App.global.CuestionarioCancerMamaPrevio = true;
                    }
                    if (ultimo_previocancerprostata < 30)
                    {
                        App.global.CuestionarioCancerProstataPrevio = true;
                    }
                    if (ultimo_cancermama < 30)
                    {
                        App.global.CuestionarioCancerMama = true;
                    }
                    if (ultimo_cancerprostata < 30)
                    {
                        App.global.CuestionarioCancerProstata = true;
                    }
                    if (ultimo_previocancercr < 30)
                    {
                        App.global.CuestionarioCancerColonPrevio = true;
                    }
                    if (ultimo_cancercr < 30)
                    {
                        App.global.CuestionarioCancerColon = true;
                    }

                    // Implementando Machote 2.1
                    ValidacionesCHKT.IsResultado mensajeResultado = new ValidacionesCHKT.IsResultado();
                    ValidacionesCHKT.IsDiagnostico mensajeDiagnostico = new ValidacionesCHKT.IsDiagnostico();
                    ValidacionesCHKT.IsRiesgo mensajeRiesgo = new ValidacionesCHKT.IsRiesgo();
                    ValidacionesCHKT.IsEmbarazada mensajeEmbarazada = new ValidacionesCHKT.IsEmbarazada();

                    // Routing takes the first check that passes, in the order IsResultado,
                    // IsDiagnostico, IsRiesgo, IsEmbarazada; if none passes,
                    // ChktCuestionarioAntecedentes opens. Resultado() and ResultadoAsync() are
                    // read through .Result, which blocks this thread until each check finishes; a
                    // later check runs only if the earlier ones returned false.
                    if (mensajeResultado.Resultado().Result)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await inavigation.PushAsync(new ChktMensajeResultadoPage(false));   // Pasa a mensaje de todo bien
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        });
                        // Returns right after queuing the lambda; the push and the switch to
                        // Waiting happen later on the main thread.
                        return;
                    }
                    else if (mensajeDiagnostico.Resultado())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await inavigation.PushAsync(new Pages.CHKT.ChktMensajesDiagnosticosPage(false));
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        });
                        return;
                    }
                    else if (mensajeRiesgo.ResultadoAsync().Result)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await inavigation.PushAsync(new Pages.CHKT.ChktMensajesRiesgosPage(false));   
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        });
                        return;
                    }
                    else if (mensajeEmbarazada.Resultado())
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await inavigation.PushAsync(new ChktEmbarazadaPage());
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        });
                        return;
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await inavigation.PushAsync(new Pages.CHKTCuestionarios.ChktCuestionarioAntecedentes());  // Navegación a Cuestionario Antecedentes

                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        });
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception from the requests, the date conversions or the checks lands here.
                // It shows the same alert as a failed download and then returns the page to
                // Waiting.
                string _err = ex.Message;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }

        }

        //Obtenemos los recursos con los que se cuenta para continuar el flujo de la aplicación
        private async void Init()
        {
            // Local storage is read synchronously before the first await, which the constructor
            // depends on before calling Setup. App.recordatorio is replaced by a fresh
            // ChktRecordatorio, so reminder values from earlier are dropped before the new ones
            // are filled in.
            try
            {
                _localStorage = DependencyService.Get<ILocalStorage>();
               _appModel = _localStorage.ReadLocalData();

                App.recordatorio = new ChktRecordatorio();

                // Processing is set here, and Waiting is set either at the end or in the catch
                // block, so a failure does not leave the page stuck in Processing.
                SetPageState(AppEnumerators.PageStateEnum.Processing);

                //Antes de cargar la página se actualizan los datos del paciente
                ChktPaciente pac = await ChktServices.GetPaciente(App.global.paciente.curp, App.global.paciente.email);
                // The server record is used only when data is non-null and has a CURP or an email;
                // otherwise the locally stored patient replaces App.global.paciente. Either way,
                // the request itself was made with the CURP and email of the previous
                // App.global.paciente.
                if (pac.data == null)
                {
                    App.global.paciente = _appModel.paciente;
                }
                else
                {
                    if (!string.IsNullOrEmpty(pac.data.curp) || !string.IsNullOrEmpty(pac.data.email))
                    { App.global.paciente = pac.data; }
                    else
                    {
                        App.global.paciente = _appModel.paciente;
                    }
                }

                // Called for its side effects on edad and App.edad, which the age windows in
                // Continuar depend on.
                calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);
                string fecha_cadena = App.global.paciente.base_cruce.fecha_calculo.ToString();
                string fecha_formato;               //    en XXXX-XX-XX
                // For an 8-character value "abcdefgh", the dash goes in at index 6 first and then
                // at index 4, giving "abcd-ef-gh". Inserting at 4 first would shift the second
                // position. A value of "0" or any other length uses the fixed fallback date.
                if (fecha_cadena != "0" && fecha_cadena.Length == 8) { fecha_formato = fecha_cadena.Insert(6, "-"); fecha_formato = fecha_formato.Insert(4, "-"); }
                else { fecha_formato = "1900-01-01"; }
                // Convert.ToDateTime throws on text it cannot parse, and that ends in the catch
                // block.
                DateTime dt_fecha_cruce = Convert.ToDateTime(fecha_formato);        //fecha_calculo en tipo DATETIME
                fecha_calculo_cruce = DiasTranscurridos(dt_fecha_cruce);

                //Obtenemos datos de cruce -> Diagnosticos - DIM
                App.global.diag_Diabetes = App.global.paciente.base_cruce.t == "1" ? true : false;
                // Each diagnosis flag is true only when its cross field is exactly the string "1";
                // any other value, including null, gives false.
                App.global.diag_Hipertension = App.global.paciente.base_cruce.riesgo_presionalta == "1" ? true : false;
                App.global.diag_CancerMama = App.global.paciente.base_cruce.ind_cancer_mama == "1" ? true : false;
                App.global.diag_CancerProstata = App.global.paciente.base_cruce.ind_cancer_prostata == "1" ? true : false;
                App.global.diag_CancerColon = App.global.paciente.base_cruce.ind_cancer_cr == "1" ? true : false;

                // Because of ConfigureAwait(false), the rest of Init may run off the UI thread, so
                // every message below is marshalled with Device.BeginInvokeOnMainThread. The
                // appointment's data is null-checked before each use.
                App.global.cita_enfermeria = await ChktServices.GetCita(App.global.paciente.getId(), "").ConfigureAwait(false);

                // Fills App.recordatorio according to status. SegundaVisita copies the
                // appointment's fecha text as received. PrimeraVisita, CitaLaboratorio and
                // CitaMedico format the patient's reminder date with the "u" pattern, the
                // universal sortable form yyyy-MM-dd HH:mm:ssZ. Any other status leaves
                // App.recordatorio untouched here.
                if (App.global.status_notificacion == NotificacionStatusEnum.SegundaVisita && App.global.cita_enfermeria.data != null)
                {
                    App.recordatorio.fecha = App.global.cita_enfermeria.data.fecha;
                    App.recordatorio.consultorio = App.global.cita_enfermeria.data.consultorio;
                    App.recordatorio.detalles = App.global.cita_enfermeria.data.detalles;
                }
                else if (App.global.status_notificacion == NotificacionStatusEnum.PrimeraVisita && App.global.paciente.recordatorio != null)
                {
                    App.recordatorio.fecha = App.global.paciente.recordatorio.fecha.ToString("u");
                    App.recordatorio.consultorio = App.global.paciente.recordatorio.consultorio;
                    App.recordatorio.detalles = App.global.paciente.recordatorio.detalles;
                }
                else if (App.global.status_notificacion == NotificacionStatusEnum.CitaLaboratorio && App.global.paciente.recordatorio != null)
                {
                    App.recordatorio.fecha = App.global.paciente.recordatorio.fecha.ToString("u");
                    App.recordatorio.consultorio = App.global.paciente.recordatorio.consultorio;
                    App.recordatorio.detalles = App.global.paciente.recordatorio.detalles;
                }
                else if (App.global.status_notificacion == NotificacionStatusEnum.CitaMedico && App.global.paciente.recordatorio != null)
                {
                    App.recordatorio.fecha = App.global.paciente.recordatorio.fecha.ToString("u");
                    App.recordatorio.consultorio = App.global.paciente.recordatorio.consultorio;
                    App.recordatorio.detalles = App.global.paciente.recordatorio.detalles;
                }

                // The reminder can be null here, and then no alert or overwrite happens. Note that
                // the status branches above check it themselves before reading it.
                if (App.global.paciente.recordatorio != null)
                {
                    // Alerts appear only when the reminder has alertas enabled. The switch picks
                    // the message set by status, and statuses without a case show nothing.
                    if (App.global.paciente.recordatorio.alertas)
                    {
                        switch (App.global.status_notificacion)
                        {
                            case (NotificacionStatusEnum.PrimeraVisita):
                                if (App.global.paciente.recordatorio != null)
                                {
                                    DateTime TargetDate = App.global.paciente.recordatorio.fecha;
                                    DateTime CameraTime = DateTime.Now;

                                    // Only a date still in the future can alert. The gap is
                                    // truncated to whole days, so 2 days 20 hours gives 2 and the
                                    // two-day message. Only gaps of 0 to 3 days show anything, and
                                    // the other countdown cases below work the same way.
                                    if (DateTime.Compare(CameraTime, TargetDate) < 0)
                                    {
                                        long ellapsedTicks = TargetDate.Ticks - CameraTime.Ticks;
                                        TimeSpan ellapsedSpan = new TimeSpan(ellapsedTicks);
                                        int diasEllapsed = ellapsedSpan.Days;
                                        switch (diasEllapsed)
                                        {
                                            case 3:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu clínica en 3 días.");
                                                });
                                                break;
                                            case 2:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu clínica en 2 días.");
                                                });
                                                break;
                                            case 1:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu clínica en 1 día.");
                                                });
                                                break;
                                            case 0:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu clínica el día de hoy.");
                                                });
                                                break;
                                        }
                                    }
                                }
                                break;

                            case (NotificacionStatusEnum.ProgramarCitaLaboratorio):
                                // Only the first 10 characters of the appointment fecha, its date
                                // part, are parsed; the prompt shows while now is before the start
                                // of that day. A string shorter than 10 characters makes Substring
                                // throw, which ends in the catch block.
                                if(App.global.cita_enfermeria.data != null)
                                {
                                    DateTime octubre_fecha_alerta = DateTime.Parse(App.global.cita_enfermeria.data.fecha.Substring(0, 10));
                                    if (DateTime.Compare(DateTime.Now, octubre_fecha_alerta) < 0)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Utils.ShowMessage("Recuerde programar un recordatorio para asistir a su cita a laboratorio");
                                        });
                                    }
                                }
                                break;

                            case (NotificacionStatusEnum.CitaLaboratorio):
                                // Both the reminder and the appointment data must exist, but the
                                // countdown is measured against the reminder date.
                                if (App.global.paciente.recordatorio != null && App.global.cita_enfermeria.data != null)
                                {
                                    DateTime TargetDate = App.global.paciente.recordatorio.fecha;
                                    DateTime CameraTime = DateTime.Now;

                                    if (DateTime.Compare(CameraTime, TargetDate) < 0)
                                    {
                                        long ellapsedTicks = TargetDate.Ticks - CameraTime.Ticks;
                                        TimeSpan ellapsedSpan = new TimeSpan(ellapsedTicks);
                                        int diasEllapsed = ellapsedSpan.Days;
                                        switch (diasEllapsed)
                                        {
                                            case 3:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita a laboratorio en 3 días.");
                                                });
                                                break;
                                            case 2:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita a laboratorio en 2 días.");
                                                });
                                                break;
                                            case 1:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita a laboratorio en 1 día.");
                                                });
                                                break;
                                            case 0:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita a laboratorio el día de hoy");
                                                });
                                                break;
                                        }
                                    }
                                }
                                break;

                            case (NotificacionStatusEnum.SegundaVisita):
                                if (App.global.cita_enfermeria.data != null)
                                {
                                    // Parsing the 10-character date gives midnight at the start of
                                    // that day. The 0-day message therefore appears during the 24
                                    // hours before that midnight, and nothing is shown once that
                                    // day has begun.
                                    DateTime TargetDate = DateTime.Parse(App.global.cita_enfermeria.data.fecha.Substring(0, 10));
                                    DateTime CameraTime = DateTime.Now;

                                    if (DateTime.Compare(CameraTime, TargetDate) < 0)
                                    {
                                        long ellapsedTicks = TargetDate.Ticks - CameraTime.Ticks;
                                        TimeSpan ellapsedSpan = new TimeSpan(ellapsedTicks);
                                        int diasEllapsed = ellapsedSpan.Days;
                                        switch (diasEllapsed)
                                        {
                                            case 3:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita en tu clínica en 3 días.");
                                                });
                                                break;
                                            case 2:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita en tu clínica en 2 días.");
                                                });
                                                break;
                                            case 1:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita en tu clínica en 1 día.");
                                                });
                                                break;
                                            case 0:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita en tu clínica el día de hoy.");
                                                });
                                                break;
                                        }
                                    }
                                }
                                break;

                            // Compares now with the patient's reminder date and shows the prompt
                            // only while that date is still ahead.
                            case (NotificacionStatusEnum.ProgramarCitaMedico):
                                if (App.global.paciente.recordatorio != null)
                                {
                                    DateTime octubre_fecha_alerta = App.global.paciente.recordatorio.fecha;
                                    if (DateTime.Compare(DateTime.Now, octubre_fecha_alerta) < 0)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Utils.ShowMessage("Recuerde programar un recordatorio para asistir a su cita a laboratorio");
                                        });
                                    }
                                }
                                break;

                            case (NotificacionStatusEnum.CitaMedico):
                                if (App.global.paciente.recordatorio != null)
                                {
                                    DateTime TargetDate = App.global.paciente.recordatorio.fecha;
                                    DateTime CameraTime = DateTime.Now;

                                    if (DateTime.Compare(CameraTime, TargetDate) < 0)
                                    {
                                        long ellapsedTicks = TargetDate.Ticks - CameraTime.Ticks;
                                        TimeSpan ellapsedSpan = new TimeSpan(ellapsedTicks);
                                        int diasEllapsed = ellapsedSpan.Days;
                                        switch (diasEllapsed)
                                        {
                                            case 3:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita con tu médico familiar en 3 días.");
                                                });
                                                break;
                                            case 2:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita con tu médico familiar en 2 días.");
                                                });
                                                break;
                                            case 1:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita con tu médico familiar en 1 día.");
                                                });
                                                break;
                                            case 0:
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Utils.ShowMessage("Recuerda que tienes un recordatorio programado para asistir a tu cita con tu médico familiar el día de hoy.");
                                                });
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }

                    // Runs for every status whenever a reminder exists. A reminder dated now or
                    // later overwrites App.recordatorio.fecha and consultorio, replacing what the
                    // status branches set, while detalles keeps its earlier value. A reminder in
                    // the past changes nothing.
                    DateTime fecha_actual = DateTime.Now;
                    DateTime fecha_recordatorio = App.global.paciente.recordatorio.fecha;
                    int diferencia = DateTime.Compare(fecha_actual, fecha_recordatorio);
                    if (diferencia <= 0)
                    {
                        App.recordatorio.fecha = App.global.paciente.recordatorio.fecha.ToString("u");
                        App.recordatorio.consultorio = App.global.paciente.recordatorio.consultorio;
                    }
                }

                // Reached only when every step above completed without throwing.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch(Exception _ex)
            {
                // Any failure, for example a null base_cruce or an unparsable date, shows the
                // connection message on the main thread. Values already written to App.global
                // before the failure stay as they are.
                string _err = _ex.Message;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Utils.ShowMessage("No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
        }

       
        //Calcula la edad del usuario dados el dato de nacimento proporcionado (fecha de nacimiento)
        //y los datos del dispositivo
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            // Whole years drop by one when this year's birthday has not been reached. Example:
            // year difference 34, birth month 8 day 15, current month 3 day 10. Then meses is -5,
            // so años becomes 33; meses becomes 7, the earlier day makes it 6, and 6 % 12 is 6,
            // giving "33 años 6 meses".
            int años = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;
            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
            {
                años--;
            }

            // Adding 12 keeps meses non-negative before the modulo. When the months match but the
            // birth day has not arrived, 12 drops to 11 and stays 11; when the months match and
            // the day has passed, 12 % 12 gives 0.
            meses = (12 + meses);

            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }

            meses %= 12;

            string Syear = " años ";
            string Smonth = " meses";

            if (años == 1) Syear = " año ";
            if (meses == 1) Smonth = " mes ";

            // Stores the years in edad for Continuar and as text in App.edad; these are the only
            // fields this method changes.
            edad = años;
            App.edad = años.ToString();

            return años.ToString() + Syear + meses.ToString() + Smonth;
        }

        /// <summary>
        /// Returns whole days from fecha to now, truncated toward zero, so 29 days 23 hours gives
        /// 29. A future fecha gives a negative count, which passes every &lt; 30 and &lt;= 30 check
        /// in Continuar.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            long ellapsedTicks = DateTime.Now.Ticks - fecha.Ticks;
            TimeSpan ellapsedSpan = new TimeSpan(ellapsedTicks);     // Tiempo transcurrido entre la fecha de actualización y la actual
            return ellapsedSpan.Days;
        }

        /// <summary>
        /// Like each property below, the setter raises OnPropertyChanged with the property's own
        /// name even when the value is unchanged. The string must match the property name for
        /// bindings to refresh.
        /// </summary>
        public bool IsRunning
        {
            set { IsRunning_vm = value; OnPropertyChanged("IsRunning"); }
            get { return IsRunning_vm; }
        }

        /// <summary>
        /// Turned on only in the first stage, when the stored session has an NSS.
        /// </summary>
        public bool visibleDatos
        {
            set { _visibleDatos = value; OnPropertyChanged("visibleDatos"); }
            get { return _visibleDatos; }
        }

        /// <summary>
        /// Turned on only in the first stage, when the stored session NSS is null or empty.
        /// </summary>
        public bool visibleSinDatos
        {
            set { _visibleSinDatos = value; OnPropertyChanged("visibleSinDatos"); }
            get { return _visibleSinDatos; }
        }

        /// <summary>
        /// Turned on only in the second stage.
        /// </summary>
        public bool visibleBienvenido
        {
            set { _visibleBienvenido = value; OnPropertyChanged("visibleBienvenido"); }
            get { return _visibleBienvenido; }
        }

        /// <summary>
        /// Filled from the stored session's CURP in Setup, together with visibleDatos.
        /// </summary>
        public string lblCURP
        {
            set { _lblCURP = value; OnPropertyChanged("lblCURP"); }
            get { return _lblCURP; }
        }

        /// <summary>
        /// Filled from the stored session's NSS in Setup, together with visibleDatos.
        /// </summary>
        public string lblNSS
        {
            set { _lblNSS = value; OnPropertyChanged("lblNSS"); }
            get { return _lblNSS; }
        }
    }
}
