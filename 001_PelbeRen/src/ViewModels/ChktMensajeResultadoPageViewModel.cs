/*
 * Builds the result page of a patient questionnaire flow. On construction it logs analytics,
 * computes the patient's age and starts an unawaited load. That load fetches a risk calculation, a
 * refreshed patient record and, when risk data exists, the dates of the patient's last completed
 * questionnaires. From these, plus flags held in App.global and the indicators in the patient's
 * base_cruce record, Init picks one server message request, shows the first returned description
 * through lMensaje and caches the response in local storage. The Aceptar command later reuses the
 * age and day counts that Init left in fields to choose which page to push next.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using System.Net.Http;

using PelbeRen.Classes;
using System.Threading.Tasks;
using PelbeRen.Pages;
using PelbeRen.Interfaces;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Entities;
using PelbeRen.Models;
using Newtonsoft.Json;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels
{
    /// <summary>
    /// View model bound to the result page. Its state is split between its own fields (age, day
    /// counts, the two message responses) and the shared App.global object. It reads many
    /// App.global flags and, on the risk path of Init, also writes the App.global risk flags and
    /// the global patient. Each bindable property notifies by its own name, so the page sees values
    /// that arrive after the asynchronous load finishes.
    /// </summary>
    public class ChktMensajeResultadoPageViewModel : ObservableObject
    {
        /// <summary>
        /// Navigation used by every push and pop in this class. It is assigned in Setup, which the
        /// constructor calls after Init has already started.
        /// </summary>
        INavigation inavigation;
        /// <summary>
        /// Holds the response of the plain GetMensaje lookup by code. On the risk path it is only a
        /// fallback, shown when no V2 request produced a response.
        /// </summary>
        ChktMensaje mensaje;
        /// <summary>
        /// Holds the response of the V2 diagnostico, sel_riesgo or riesgo requests. When it is
        /// non-null it takes priority over mensaje for display and caching.
        /// </summary>
        ChktMensaje mensajes;
        /// <summary>
        /// Backing field for lMensaje. It starts empty, so the label shows nothing until a message
        /// description is accepted.
        /// </summary>
        private string lmensaje_vm = "";
        /// <summary>
        /// Backing fields for the three button visibility properties. Init only ever sets Aceptar
        /// to shown and the other two to hidden.
        /// </summary>
        bool bAceptarVisible_vm;
        bool bProgramaRecordatorioVisible_vm;
        bool bContinuarCuestionariosVisible_vm;
        public ICommand RecordatorioCommand { get; set; }
        public ICommand AceptarCommand { get; set; }
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        /// <summary>
        /// Local storage service and the model read from it. Init writes every message response it
        /// accepts into _appModel.mensajesCHKT and saves the whole model again.
        /// </summary>
        PelbeRen.Interfaces.ILocalStorage _localStorage; AppModel _appModel;
        /// <summary>
        /// Whole years of age, filled by calcularEdad at the start of Init. The age windows in Init
        /// and the routing rules in btnAceptar compare against it.
        /// </summary>
        int edad;
        /// <summary>
        /// Days since each questionnaire was last completed. The starting value 100 remains when no
        /// record is found, or when Init never reaches the lookups, and every check compares
        /// against 30. For example, a patient with no diabetes questionnaire keeps 100, so
        /// ultimo_diabetes &lt;= 30 is false and the diabetes risk slot falls through to "S".
        /// </summary>
        int ultimo_diabetes = 100;
        int ultimo_hipertension = 100;
        int ultimo_cancermama = 100;
        int ultimo_cancerprostata = 100;
        int ultimo_cancercolon = 100;
        int ultimo_previocancercr = 100;
        /// <summary>
        /// Backing field for IsRunning, which Init toggles around message lookups.
        /// </summary>
        bool IsRunning_vm;

        /// <summary>
        /// The home flag is passed to both Init and Setup. Init caches the GetMensaje response only
        /// when home is true. btnAceptar offers the under-40 follow-up pages only when home is
        /// false.
        /// </summary>
        public ChktMensajeResultadoPageViewModel(INavigation navigation, bool home)
        {
            // The null-conditional call skips this event when no IAnalyticsService implementation
            // is registered. The Firebase calls below go directly through
            // CrossFirebaseAnalytics.Current.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Mensaje_Resultado");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Mensaje_Resultado", "Page");

            // Parameters for the SelectContent event: a fixed item id and the same screen name
            // used above. The event is logged once each time this view model is constructed.
            var parameters = new Dictionary<string, object>
                {
                    { ParameterName.ItemId, 30 },
                    { ParameterName.ItemName, "CHKT_Mensaje_Resultado" }
                };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            // Init is async void and is not awaited. It runs synchronously up to its first await,
            // the GetPPD call, and then returns control here. Setup then assigns inavigation and
            // the commands. Every use of inavigation inside Init comes after at least one await,
            // and exceptions raised after that point do not reach this constructor.
            Init(home);
            Setup(navigation, home);
            // Pushes a new HomePage. Only after that push completes does it pass the constructor's
            // navigation to GarbagePageCollector.RemoveAllPages.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        /// <summary>
        /// Loads everything the page shows. It reads local storage and computes the age, then
        /// awaits, in sequence, the risk calculation and a fresh patient record. Four exclusive
        /// cases follow: a pregnant patient, risk data present, an under-20 patient without risk
        /// data, and the rest. Each case ends by showing the first description of a message
        /// response, or by alerting or navigating when the response is empty or missing. The page
        /// state goes to Processing before the requests and back to Waiting at the end.
        /// </summary>
        private async void Init(bool home)
        {
            // _appModel is the persisted model. Its stored paciente curp and email are used below
            // to fetch the patient again.
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // Defaults applied before any request: only the Aceptar button is visible.
            bAceptarVisible = true;
            bProgramaRecordatorioVisible = false;
            bContinuarCuestionariosVisible = false;
            // Called for its side effects: it stores whole years in edad and App.edad, and the age
            // text it returns is not used here. The age comes from the patient held in App.global
            // before the refresh below, so a changed birth date on the server is not reflected
            // until the next time the page is built.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);

            //RECIBE EL RIESGO PPD
            SetPageState(PageStateEnum.Processing);
            // The risk calculation is requested with the id of the patient currently in
            // App.global. That patient is replaced only afterwards, by the record fetched next.
            var calculo_riesgo = await ChktServices.GetPPD(App.global.paciente.getId());
            var paciente = await ChktServices.GetPaciente(_appModel.paciente.curp, _appModel.paciente.email);
            // Only a response that carries data replaces the global patient. The same object is
            // then stored in _appModel and saved, so later reads of App.global.paciente, including
            // its base_cruce indicators and flags, see the server's version.
            if (paciente.data != null)
            {
                App.global.paciente = paciente.data;
                _appModel.paciente = App.global.paciente;
                _localStorage.SaveLocalData(_appModel);
            }

            // Pregnancy is checked before any risk rule. The page shows the message for code MI033
            // and skips the questionnaire and risk requests entirely; calculo_riesgo is fetched
            // but not read in this case.
            if (App.global.MujerEmbarazada)
            {
                App.global.msj = "MI033";
                bAceptarVisible = true;
                bProgramaRecordatorioVisible = false;
                bContinuarCuestionariosVisible = false;
                IsRunning = true;
                // An empty data array posts an alert followed by a push of
                // ChktBienvenidaPage(true) to the UI thread. A null response shows the alert only,
                // and the page stays on screen with an empty message.
                mensaje = await ChktServices.GetMensaje(App.global.msj);
                if (mensaje != null)
                {
                    if (mensaje.data.Length > 0)
                    {
                        // The accepted response replaces any messages cached earlier in
                        // _appModel.mensajesCHKT. Only the first element's descripcion is
                        // displayed, but the whole response is stored.
                        _appModel.mensajesCHKT = mensaje;
                        _localStorage.SaveLocalData(_appModel);
                        lMensaje = mensaje.data[0].descripcion;
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                            await inavigation.PushAsync(new ChktBienvenidaPage(true));
                            SetPageState(PageStateEnum.Waiting);
                        });
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                }
            }
            else
            {
                // Main path, taken only when the risk calculation returned data. It turns the
                // questionnaire histories into day counts and updates the App.global risk flags.
                // It then selects and sends at most one V2 message request and also fetches the
                // message named by App.global.msj as a fallback.
                if (calculo_riesgo.data != null)
                {
                    // When App.global.BolitaMama is set, the breast cutoff in the returned risk
                    // data is forced to "1" before any rule below reads it. Both the flag update
                    // and every message argument built from corte_cancer_mama then see it as met.
                    if (App.global.BolitaMama)
                    {
                        calculo_riesgo.data.corte_cancer_mama = "1";
                    }

                    // Six questionnaire histories are fetched one after another, each by its own
                    // fixed questionnaire id. ConfigureAwait(false) lets each continuation resume
                    // off the captured context, so the rest of this branch may run on a background
                    // thread. The navigation and alerts later in this branch are posted through
                    // Device.BeginInvokeOnMainThread.
                    var pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
                    var pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
                    var pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
                    var pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);
                    var pccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000014").ConfigureAwait(false);
                    var pcccl = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000013").ConfigureAwait(false);

                    // A null response or an empty data array leaves the field at 100. Otherwise
                    // only the first record's ultimo_completado is converted and turned into whole
                    // days. Example: a questionnaire completed 45 days ago gives 45, which fails
                    // every 30-day test below.
                    if(pcd != null && pcd.data.Length > 0)
                    {
                        ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(pcd.data[0].ultimo_completado));
                    }

                    if (pch != null && pch.data.Length > 0)
                    {
                        ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(pch.data[0].ultimo_completado));
                    }

                    if (pccm != null && pccm.data.Length > 0)
                    {
                        ultimo_cancermama = DiasTranscurridos(Convert.ToDateTime(pccm.data[0].ultimo_completado));
                    }

                    if (pccp != null && pccp.data.Length > 0)
                    {
                        ultimo_cancerprostata = DiasTranscurridos(Convert.ToDateTime(pccp.data[0].ultimo_completado));
                    }

                    // The pccr history feeds ultimo_previocancercr and the pcccl history feeds
                    // ultimo_cancercolon. The colon risk arguments below accept either one being
                    // within 30 days.
                    if (pccr != null && pccr.data.Length > 0)
                    {
                        ultimo_previocancercr = DiasTranscurridos(Convert.ToDateTime(pccr.data[0].ultimo_completado));
                    }

                    if (pcccl != null && pcccl.data.Length > 0)
                    {
                        ultimo_cancercolon = DiasTranscurridos(Convert.ToDateTime(pcccl.data[0].ultimo_completado));
                    }

                    // With RiesgoCruce set, the five App.global risk flags are assigned directly
                    // from the base_cruce indicators, true or false, and the risk calculation is
                    // ignored. Each flag compares its indicator with the string "1", so any other
                    // value gives false. On the other path, flags are only ever set to true from
                    // the cutoffs and are never cleared here.
                    if (App.global.RiesgoCruce)
                    {
                        App.global.RiesgoAltoDiabetes = App.global.paciente.base_cruce.corte_diabetes == "1";
                        App.global.RiesgoAltoHipertension = App.global.paciente.base_cruce.corte_ht == "1";
                        App.global.RiesgoCancerProstata = App.global.paciente.base_cruce.ind_cancer_prostata == "1";
                        App.global.RiesgoCancerMama = App.global.paciente.base_cruce.ind_cancer_mama == "1";
                        App.global.RiesgoCancerColon = App.global.paciente.base_cruce.ind_cancer_cr == "1";
                    }
                    else if (calculo_riesgo.data != null)
                    {
                        // The outer test covers only the diabetes, hypertension, breast and
                        // prostate cutoffs. The colon flag inside is therefore set only when the
                        // colon cutoff is "1" and at least one of the other four is "1" as well; a
                        // cutoff on colon alone changes no flag. Diabetes is set regardless of
                        // ContinuarCuestionarios, while the other four also require it to be
                        // false.
                        if (calculo_riesgo.data.corte_diabetes == "1" || calculo_riesgo.data.corte_ht == "1" || calculo_riesgo.data.corte_cancer_mama == "1" || calculo_riesgo.data.corte_cancer_prostata == "1")
                        {
                            if (calculo_riesgo.data.corte_diabetes == "1")
                            {
                                App.global.RiesgoAltoDiabetes = true;
                            }

                            if (calculo_riesgo.data.corte_ht == "1" && App.global.ContinuarCuestionarios == false)
                            {
                                App.global.RiesgoAltoHipertension = true;
                            }

                            if (calculo_riesgo.data.corte_cancer_mama == "1" && App.global.ContinuarCuestionarios == false)
                            {
                                App.global.RiesgoCancerMama = true;
                            }

                            if (calculo_riesgo.data.corte_cancer_prostata == "1" && App.global.ContinuarCuestionarios == false)
                            {
                                App.global.RiesgoCancerProstata = true;
                            }

                            if (calculo_riesgo.data.corte_cancer_cr == "1" && App.global.ContinuarCuestionarios == false)
                            {
                                App.global.RiesgoCancerColon = true;
                            }
                        }
                    }

                    // Diagnosis case: each of four areas must be marked, either in base_cruce or
                    // by the patient's own flags, with breast or prostate counting as one area.
                    // Example: t "1", ph true, sel_cancer_prostata true and ind_cancer_cr "1"
                    // passes even though riesgo_presionalta and ind_cancer_prostata are "0". The
                    // request itself still sends the raw base_cruce values, not the patient flags.
                    if ((App.global.paciente.base_cruce.t == "1" || App.global.paciente.pd == true)
                        && (App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.paciente.ph == true)
                        && (App.global.paciente.base_cruce.ind_cancer_mama == "1" || App.global.paciente.sel_cancer_mama == true || App.global.paciente.base_cruce.ind_cancer_prostata == "1" || App.global.paciente.sel_cancer_prostata == true)
                        && (App.global.paciente.base_cruce.ind_cancer_cr == "1" || App.global.paciente.sel_cancer_cr == true))
                    {
                        // The sex argument is computed again, but it is constant within each
                        // branch. Men send "N" in the breast slot together with their prostate
                        // indicator. Women send their breast indicator together with "N" in the
                        // prostate slot.
                        if (App.global.paciente.sexo == "Hombre")
                        {
                            mensajes = await ChktServices.GetMensajeV2Diagnosticos("diagnostico",
                                                                                   App.global.paciente.vigencia ? "1" : "0",
                                                                                   App.global.paciente.sexo == "Hombre" ? "1" : "0",
                                                                                   App.global.paciente.base_cruce.t,
                                                                                   App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                   "N",
                                                                                   App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                   App.global.paciente.base_cruce.ind_cancer_cr);
                        }
                        else
                        {
                            mensajes = await ChktServices.GetMensajeV2Diagnosticos("diagnostico",
                                                                                   App.global.paciente.vigencia ? "1" : "0",
                                                                                   App.global.paciente.sexo == "Hombre" ? "1" : "0",
                                                                                   App.global.paciente.base_cruce.t,
                                                                                   App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                   App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                   "N",
                                                                                   App.global.paciente.base_cruce.ind_cancer_cr);
                        }
                    }
                    else
                    {
                        // Selection case: any single session selection flag in App.global is
                        // enough to enter it. The buttons are reset to the same state as at the
                        // start of Init.
                        if (App.global.sel_Diabetes || App.global.sel_Hipertension || App.global.sel_CancerMama || App.global.sel_CancerProstata || App.global.sel_CancerColon)
                        {
                            bContinuarCuestionariosVisible = false;
                            bProgramaRecordatorioVisible = false;
                            bAceptarVisible = true;

                            // The age windows differ by sex. Men are split into 20–39 or over 74
                            // versus everyone else, which includes both under 20 and 40–74. Women
                            // are split into 39 or under or over 69 versus 40–69.
                            if (App.global.paciente.sexo == "Hombre")
                            {
                                if ((edad >= 20 && edad <= 39) || edad > 74)
                                {
                                    if (!(App.global.paciente.base_cruce.ind_cancer_prostata == "1"))
                                    {
                                        // Argument pattern for each disease risk slot: "N" when
                                        // the matching diag_ or sel_ flag in App.global is set;
                                        // otherwise the risk cutoff when its questionnaire was
                                        // completed within 30 days, inclusive; otherwise "S".
                                        // Example: ultimo_hipertension 30 with no flag gives
                                        // corte_ht, and 31 gives "S". Indicator slots send "1"
                                        // when selected, else the base_cruce value. Here the
                                        // prostate risk slot is fixed to "S" and the prostate
                                        // indicator comes from App.global.iCancerProstata.
                                        mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "1",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.diag_Diabetes || App.global.sel_Diabetes ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.diag_Hipertension || App.global.sel_Hipertension ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               "N",
                                                                                               "S",
                                                                                               App.global.sel_Diabetes ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.sel_Hipertension ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               "N",
                                                                                               App.global.iCancerProstata ? "1" : App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                    }
                                    else
                                    {
                                        // This else is reached when ind_cancer_prostata is "1".
                                        // The prostate risk slot then follows the general pattern,
                                        // and the prostate indicator slot uses sel_CancerProstata
                                        // instead of iCancerProstata.
                                        mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "1",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.diag_Diabetes || App.global.sel_Diabetes ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.diag_Hipertension || App.global.sel_Hipertension ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               "N",
                                                                                               App.global.diag_CancerProstata || App.global.sel_CancerProstata ? "N" : ultimo_cancerprostata <= 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                                                                                               App.global.sel_Diabetes ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.sel_Hipertension ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               "N",
                                                                                               App.global.sel_CancerProstata ? "1" : App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                    }
                                }
                                else
                                {
                                    // Men outside the 20–39 and over-74 window get the same
                                    // arguments as the previous call, whatever their prostate
                                    // indicator is.
                                    mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "1",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.diag_Diabetes || App.global.sel_Diabetes ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.diag_Hipertension || App.global.sel_Hipertension ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               "N",
                                                                                               App.global.diag_CancerProstata || App.global.sel_CancerProstata ? "N" : ultimo_cancerprostata <= 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                                                                                               App.global.sel_Diabetes ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.sel_Hipertension ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               "N",
                                                                                               App.global.sel_CancerProstata ? "1" : App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                }
                            }
                            else
                            {
                                // Same structure as the men's branch, with the breast and prostate
                                // slots swapped and "0" as the sex argument.
                                if ((edad <= 39 || edad > 69))
                                {
                                    if (!(App.global.paciente.base_cruce.ind_cancer_mama == "1"))
                                    {
                                        // Women in the window without a breast indicator: the
                                        // breast risk slot is fixed to "S", both prostate slots
                                        // are "N", and the breast indicator slot uses
                                        // sel_CancerMama.
                                        mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "0",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.diag_Diabetes || App.global.sel_Diabetes ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.diag_Hipertension || App.global.sel_Hipertension ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               "S",
                                                                                               "N",
                                                                                               App.global.sel_Diabetes ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.sel_Hipertension ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               App.global.sel_CancerMama ? "1" : App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                               "N",
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                    }
                                    else
                                    {
                                        // With the breast indicator at "1", the breast risk slot
                                        // follows the 30-day pattern using ultimo_cancermama. The
                                        // breast indicator slot uses App.global.iCancerMama
                                        // instead of sel_CancerMama.
                                        mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "0",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.diag_Diabetes || App.global.sel_Diabetes ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.diag_Hipertension || App.global.sel_Hipertension ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               App.global.diag_CancerMama || App.global.sel_CancerMama ? "N" : ultimo_cancermama <= 30 ? calculo_riesgo.data.corte_cancer_mama : "S",
                                                                                               "N",
                                                                                               App.global.sel_Diabetes ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.sel_Hipertension ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               App.global.iCancerMama ? "1" : App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                               "N",
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                    }
                                }
                                else
                                {
                                    // Women aged 40–69 get the same arguments as the previous
                                    // call, whatever their breast indicator is.
                                    mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "0",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.diag_Diabetes || App.global.sel_Diabetes ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.diag_Hipertension || App.global.sel_Hipertension ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               App.global.diag_CancerMama || App.global.sel_CancerMama ? "N" : ultimo_cancermama <= 30 ? calculo_riesgo.data.corte_cancer_mama : "S",
                                                                                               "N",
                                                                                               App.global.sel_Diabetes ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.sel_Hipertension ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               App.global.iCancerMama ? "1" : App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                               "N",
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                }
                            }
                        }
                        else
                        {
                            // Without any selection, a "riesgo" request is sent only when some
                            // questionnaire was completed within 30 days or some base_cruce
                            // indicator is "1". Example: all indicators "0" and ultimo_cancercolon
                            // 5 still qualifies. ultimo_previocancercr is not part of this test.
                            // When nothing qualifies, mensajes stays null and the GetMensaje
                            // response fetched below is the one shown.
                            if (ultimo_diabetes <= 30 || App.global.paciente.base_cruce.t == "1" || ultimo_hipertension <= 30 || App.global.paciente.base_cruce.riesgo_presionalta == "1" || ultimo_cancermama <= 30|| App.global.paciente.base_cruce.ind_cancer_mama == "1" || ultimo_cancerprostata <= 30 || App.global.paciente.base_cruce.ind_cancer_prostata == "1" || ultimo_cancercolon <= 30 || App.global.paciente.base_cruce.ind_cancer_cr == "1")
                            {
                                if (App.global.paciente.sexo == "Hombre")
                                {
                                    if ((edad >= 20 && edad <= 39) || edad > 74)
                                    {
                                        if (!(App.global.paciente.base_cruce.ind_cancer_prostata == "1"))
                                        {
                                            // The riesgo calls use a different slot order: sex,
                                            // validity, the four raw base_cruce indicators with
                                            // "N" for the other sex's cancer, then the risk slots,
                                            // then the colon indicator again. A risk slot is "N"
                                            // when its own base_cruce indicator is "1", the cutoff
                                            // when its questionnaire is within 30 days, else "S".
                                            // In this sub-case the prostate risk slot is fixed to
                                            // "S".
                                            mensajes = await ChktServices.GetMensajeV2Riesgos("riesgo",
                                                                                                       "1",
                                                                                                       App.global.paciente.vigencia ? "1" : "0",
                                                                                                       App.global.paciente.base_cruce.t,
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                                       App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                                       "N",
                                                                                                       "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr);
                                        }
                                        else
                                        {
                                            // Prostate indicator "1": the prostate risk slot
                                            // follows the pattern, and since its first test is
                                            // that same indicator it always evaluates to "N".
                                            mensajes = await ChktServices.GetMensajeV2Riesgos("riesgo",
                                                                                                       "1",
                                                                                                       App.global.paciente.vigencia ? "1" : "0",
                                                                                                       App.global.paciente.base_cruce.t,
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                                       App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_prostata == "1" ? "N" : ultimo_cancerprostata <= 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr);
                                        }
                                    }
                                    else
                                    {
                                        // Men aged 40–74 or under 20 get the same arguments as the
                                        // previous call.
                                        mensajes = await ChktServices.GetMensajeV2Riesgos("riesgo",
                                                                                                       "1",
                                                                                                       App.global.paciente.vigencia ? "1" : "0",
                                                                                                       App.global.paciente.base_cruce.t,
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                                       App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_prostata == "1" ? "N" : ultimo_cancerprostata <= 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr);
                                    }
                                }
                                else
                                {
                                    if ((edad <= 39 || edad > 69))
                                    {
                                        if (!(App.global.paciente.base_cruce.ind_cancer_mama == "1"))
                                        {
                                            // Women in the window without a breast indicator: the
                                            // breast risk slot is fixed to "S" and the prostate
                                            // slots are "N".
                                            mensajes = await ChktServices.GetMensajeV2Riesgos("riesgo",
                                                                                                       "0",
                                                                                                       App.global.paciente.vigencia ? "1" : "0",
                                                                                                       App.global.paciente.base_cruce.t,
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                                       App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                                       "S",
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr);
                                        }
                                        else
                                        {
                                            // With ind_cancer_mama "1", the breast risk ternary
                                            // always yields "N", because its first test is that
                                            // same indicator.
                                            mensajes = await ChktServices.GetMensajeV2Riesgos("riesgo",
                                                                                                       "0",
                                                                                                       App.global.paciente.vigencia ? "1" : "0",
                                                                                                       App.global.paciente.base_cruce.t,
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                                       App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                                       App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_mama == "1" ? "N" : ultimo_cancermama <= 30 ? calculo_riesgo.data.corte_cancer_mama : "S",
                                                                                                       "N",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                                       App.global.paciente.base_cruce.ind_cancer_cr);
                                        }
                                    }
                                    else
                                    {
                                        // Women aged 40–69 get the same arguments as the previous
                                        // call.
                                        mensajes = await ChktServices.GetMensajeV2Riesgos("riesgo",
                                                                                                   "0",
                                                                                                   App.global.paciente.vigencia ? "1" : "0",
                                                                                                   App.global.paciente.base_cruce.t,
                                                                                                   App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                                   App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                                   "N",
                                                                                                   App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                                   App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                                   App.global.paciente.base_cruce.ind_cancer_mama == "1" ? "N" : ultimo_cancermama <= 30 ? calculo_riesgo.data.corte_cancer_mama : "S",
                                                                                                   "N",
                                                                                                   App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                                   App.global.paciente.base_cruce.ind_cancer_cr);
                                    }
                                }
                            }
                        }
                    }

                    // Runs on this whole path, whether or not a V2 request was sent above. The
                    // code looked up is whatever App.global.msj already holds; Init does not
                    // assign it on this path.
                    IsRunning = true;
                    mensaje = await ChktServices.GetMensaje(App.global.msj);
                    // The response is cached right away only when the page was opened with home
                    // set. It may be overwritten just below by whichever response ends up
                    // displayed.
                    if (home)
                    {
                        _appModel.mensajesCHKT = mensaje;
                        _localStorage.SaveLocalData(_appModel);
                    }
                    // Lowered as soon as GetMensaje returns, before either response is inspected.
                    IsRunning = false;
                    // mensajes takes priority over mensaje. A non-null response with empty data
                    // pushes ChktHomePage without an alert, unlike the empty-data handling in the
                    // other branches of Init.
                    if (mensajes != null)
                    {
                        if (mensajes.data.Length > 0)
                        {
                            // The displayed response also becomes the cached one, replacing the
                            // copy saved above when home is true.
                            _appModel.mensajesCHKT = mensajes;
                            _localStorage.SaveLocalData(_appModel);
                            lMensaje = mensajes.data[0].descripcion;
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {                                
                                await inavigation.PushAsync(new ChktHomePage());
                                SetPageState(PageStateEnum.Waiting);
                            });
                        }
                    }
                    else
                    {
                        // Fallback to the GetMensaje response when no V2 request was made or it
                        // returned null. Empty data again pushes ChktHomePage without an alert.
                        if (mensaje != null)
                        {
                            if (mensaje.data.Length > 0)
                            {
                                _appModel.mensajesCHKT = mensaje;
                                _localStorage.SaveLocalData(_appModel);
                                lMensaje = mensaje.data[0].descripcion;
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {                                    
                                    await inavigation.PushAsync(new ChktHomePage());
                                    SetPageState(PageStateEnum.Waiting);
                                });                                
                            }
                        }
                        else
                        {
                            // Both responses are null: only the connection alert is posted, and
                            // the page keeps an empty message.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                            });
                        }
                    }
                }
                else if (App.global.Menor20Edad)
                {
                    // Reached only when the risk calculation returned no data. Patients flagged as
                    // under 20 get the fixed message code MI023, handled the same way as the
                    // pregnancy branch.
                    App.global.msj = "MI023";
                    bAceptarVisible = true;
                    bProgramaRecordatorioVisible = false;
                    bContinuarCuestionariosVisible = false;
                    IsRunning = true;
                    // An empty data array alerts and then pushes ChktBienvenidaPage(true) on the
                    // UI thread. A null response shows the alert only.
                    mensaje = await ChktServices.GetMensaje(App.global.msj);
                    if (mensaje != null)
                    {
                        if (mensaje.data.Length > 0)
                        {
                            _appModel.mensajesCHKT = mensaje;
                            _localStorage.SaveLocalData(_appModel);
                            lMensaje = mensaje.data[0].descripcion;
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                                await inavigation.PushAsync(new ChktBienvenidaPage(true));
                                SetPageState(PageStateEnum.Waiting);
                            });
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                    }
                }
                else
                {
                    // No risk data and not under 20. This selection case needs all four areas at
                    // once, either entirely through the App.global session flags or entirely
                    // through the patient record's pd, ph and sel_cancer_* flags; the two sources
                    // are not mixed. The questionnaire histories were never fetched on this path,
                    // so every ultimo_ field is still 100 and each day test falls through to "S"
                    // unless an earlier "N" test applies.
                    if ((App.global.sel_Diabetes && App.global.sel_Hipertension && (App.global.sel_CancerMama || App.global.sel_CancerProstata) && App.global.sel_CancerColon) || (App.global.paciente.pd && App.global.paciente.ph && (App.global.paciente.sel_cancer_mama || App.global.paciente.sel_cancer_prostata) && App.global.paciente.sel_cancer_cr))
                    {
                        bContinuarCuestionariosVisible = false;
                        bProgramaRecordatorioVisible = false;
                        bAceptarVisible = true;

                        if (App.global.paciente.sexo == "Hombre")
                        {
                            if ((edad >= 20 && edad <= 39) || edad > 74)
                            {
                                if (!(App.global.paciente.base_cruce.ind_cancer_prostata == "1"))
                                {
                                    // Here the gates read the patient record: a base_cruce
                                    // indicator of "1", or the matching pd, ph or sel_cancer_*
                                    // flag, gives "N". The indicator slots send "1" when the
                                    // record flag is set. The colon slots still read the
                                    // App.global diag_ and sel_ flags.
                                    mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                           "1",
                                                                                           App.global.paciente.vigencia ? "1" : "0",
                                                                                           App.global.paciente.base_cruce.t == "1" || App.global.paciente.pd ? "N" : ultimo_diabetes < 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                           App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.paciente.ph ? "N" : ultimo_hipertension < 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                           "N",
                                                                                           "S",
                                                                                           App.global.paciente.pd ? "1" : App.global.paciente.base_cruce.t,
                                                                                           App.global.paciente.ph ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                           "N",
                                                                                           App.global.paciente.sel_cancer_prostata ? "1" : App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                           App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr < 30 || ultimo_cancercolon < 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                           App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                }
                                else
                                {
                                    // Prostate indicator "1": the prostate risk slot follows the
                                    // pattern and evaluates to "N" through its first test.
                                    mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                           "1",
                                                                                           App.global.paciente.vigencia ? "1" : "0",
                                                                                           App.global.paciente.base_cruce.t == "1" || App.global.paciente.pd ? "N" : ultimo_diabetes < 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                           App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.paciente.ph ? "N" : ultimo_hipertension < 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                           "N",
                                                                                           App.global.paciente.base_cruce.ind_cancer_prostata == "1" || App.global.paciente.sel_cancer_prostata ? "N" : ultimo_cancerprostata < 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                                                                                           App.global.paciente.pd ? "1" : App.global.paciente.base_cruce.t,
                                                                                           App.global.paciente.ph ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                           "N",
                                                                                           App.global.paciente.sel_cancer_prostata ? "1" : App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                           App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr < 30 || ultimo_cancercolon < 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                           App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                }
                            }
                            else
                            {
                                // Men aged 40–74 or under 20 get the same arguments as the
                                // previous call.
                                mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "1",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.paciente.base_cruce.t == "1" || App.global.paciente.pd ? "N" : ultimo_diabetes < 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.paciente.ph ? "N" : ultimo_hipertension < 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               "N",
                                                                                               App.global.paciente.base_cruce.ind_cancer_prostata == "1" || App.global.paciente.sel_cancer_prostata ? "N" : ultimo_cancerprostata < 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                                                                                               App.global.paciente.pd ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.paciente.ph ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               "N",
                                                                                               App.global.paciente.sel_cancer_prostata ? "1" : App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr < 30 || ultimo_cancercolon < 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                            }
                        }
                        else
                        {
                            if ((edad <= 39 || edad > 69))
                            {
                                if (!(App.global.paciente.base_cruce.ind_cancer_mama == "1"))
                                {
                                    // Women in the window without a breast indicator: the breast
                                    // risk slot is fixed to "S", and the breast indicator slot
                                    // comes from sel_cancer_mama.
                                    mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "0",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.paciente.base_cruce.t == "1" || App.global.paciente.pd ? "N" : ultimo_diabetes < 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.paciente.ph ? "N" : ultimo_hipertension < 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               "S",
                                                                                               "N",
                                                                                               App.global.paciente.pd ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.paciente.ph ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               App.global.paciente.sel_cancer_mama ? "1" : App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                               "N",
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr < 30 || ultimo_cancercolon < 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                }
                                else
                                {
                                    // Breast indicator "1": the breast risk slot evaluates to "N"
                                    // through its first test.
                                    mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "0",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.paciente.base_cruce.t == "1" || App.global.paciente.pd ? "N" : ultimo_diabetes < 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.paciente.ph ? "N" : ultimo_hipertension < 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               App.global.paciente.base_cruce.ind_cancer_mama == "1" || App.global.paciente.sel_cancer_mama ? "N" : ultimo_cancermama < 30 ? calculo_riesgo.data.corte_cancer_mama : "S",
                                                                                               "N",
                                                                                               App.global.paciente.pd ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.paciente.ph ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               App.global.paciente.sel_cancer_mama ? "1" : App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                               "N",
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr < 30 || ultimo_cancercolon < 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                                }
                            }
                            else
                            {
                                // Women aged 40–69 get the same arguments as the previous call.
                                mensajes = await ChktServices.GetMensajeV2SelRiesgos("sel_riesgo",
                                                                                               "0",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.paciente.base_cruce.t == "1" || App.global.paciente.pd ? "N" : ultimo_diabetes < 30 ? calculo_riesgo.data.corte_diabetes : "S",
                                                                                               App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.paciente.ph ? "N" : ultimo_hipertension < 30 ? calculo_riesgo.data.corte_ht : "S",
                                                                                               App.global.paciente.base_cruce.ind_cancer_mama == "1" || App.global.paciente.sel_cancer_mama ? "N" : ultimo_cancermama < 30 ? calculo_riesgo.data.corte_cancer_mama : "S",
                                                                                               "N",
                                                                                               App.global.paciente.pd ? "1" : App.global.paciente.base_cruce.t,
                                                                                               App.global.paciente.ph ? "1" : App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               App.global.paciente.sel_cancer_mama ? "1" : App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                               "N",
                                                                                               App.global.diag_CancerColon || App.global.sel_CancerColon ? "N" : ultimo_previocancercr < 30 || ultimo_cancercolon < 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                                                                                               App.global.sel_CancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr);
                            }
                        }
                            // Response handling for the selection case. Empty data alerts and
                            // returns to ChktBienvenidaPage(true) on the UI thread. A null
                            // response leaves the page with no message and no alert.
                            IsRunning = false;
                            if (mensajes != null)
                        {
                            if (mensajes.data.Length > 0)
                            {
                                _appModel.mensajesCHKT = mensajes;
                                _localStorage.SaveLocalData(_appModel);
                                lMensaje = mensajes.data[0].descripcion;
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                                    await inavigation.PushAsync(new ChktBienvenidaPage(true));
                                    SetPageState(PageStateEnum.Waiting);
                                });
                            }
                        }
                    }
                    else
                    {
                        // Otherwise, a diagnosis message is requested only when all four
                        // base_cruce indicators are "1", with breast or prostate counting as one;
                        // the patient-record flags are not considered here. Every other case goes
                        // to ChktBienvenidaPage(true).
                        if (App.global.paciente.base_cruce.t == "1" && App.global.paciente.base_cruce.riesgo_presionalta == "1" && (App.global.paciente.base_cruce.ind_cancer_mama == "1" || App.global.paciente.base_cruce.ind_cancer_prostata == "1") && App.global.paciente.base_cruce.ind_cancer_cr == "1")
                        {
                            if (App.global.paciente.sexo == "Hombre")
                            {
                                // Same argument layout as the diagnosis request on the risk path:
                                // "N" fills the slot of the other sex's cancer.
                                mensajes = await ChktServices.GetMensajeV2Diagnosticos("diagnostico",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.paciente.sexo == "Hombre" ? "1" : "0",
                                                                                               App.global.paciente.base_cruce.t,
                                                                                               App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               "N",
                                                                                               App.global.paciente.base_cruce.ind_cancer_prostata,
                                                                                               App.global.paciente.base_cruce.ind_cancer_cr);
                            }
                            else
                            {
                                mensajes = await ChktServices.GetMensajeV2Diagnosticos("diagnostico",
                                                                                               App.global.paciente.vigencia ? "1" : "0",
                                                                                               App.global.paciente.sexo == "Hombre" ? "1" : "0",
                                                                                               App.global.paciente.base_cruce.t,
                                                                                               App.global.paciente.base_cruce.riesgo_presionalta,
                                                                                               App.global.paciente.base_cruce.ind_cancer_mama,
                                                                                               "N",
                                                                                               App.global.paciente.base_cruce.ind_cancer_cr);
                            }
                            // Handling mirrors the selection case above: empty data alerts and
                            // returns to ChktBienvenidaPage(true), and a null response shows
                            // nothing.
                            IsRunning = false;
                            if (mensajes != null)
                            {
                                if (mensajes.data.Length > 0)
                                {
                                    _appModel.mensajesCHKT = mensajes;
                                    _localStorage.SaveLocalData(_appModel);
                                    lMensaje = mensajes.data[0].descripcion;
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                                        await inavigation.PushAsync(new ChktBienvenidaPage(true));
                                        SetPageState(PageStateEnum.Waiting);
                                    });
                                }
                            }
                        }
                        else
                        {
                            // This push is awaited directly rather than posted through
                            // Device.BeginInvokeOnMainThread.
                            await inavigation.PushAsync(new ChktBienvenidaPage(true));
                        }
                    }
                }
            }
            // Reached on every path through Init. Navigation lambdas posted earlier also set
            // Waiting when they finish, so the state may be set to Waiting more than once.
            SetPageState(PageStateEnum.Waiting);
        }

        /// <summary>
        /// Stores the navigation and builds the commands. The Aceptar command captures home, so the
        /// value given to the constructor decides btnAceptar's routing for the life of this view
        /// model.
        /// </summary>
        void Setup(INavigation navigation, bool home)
        {
            this.inavigation = navigation;

            RecordatorioCommand = new Command(() =>
            {

            });
            // Each press runs btnAceptar with the captured home value. The command has no
            // CanExecute, so repeated presses start repeated navigations.
            AceptarCommand = new Command(() =>
            {
                btnAceptar(home);
            });
            // Pops the current page. The returned task is not awaited, so the command returns
            // immediately.
            ContinuarCommand = new Command(() =>
            {
                inavigation.PopAsync();
            });
        }


        /// <summary>
        /// Whole days between fecha and now. Ticks are 100-nanosecond units, so dividing by 10000
        /// gives milliseconds and the remaining divisions give days, with integer division
        /// truncating. Example: 36 hours ago is 1,296,000,000,000 ticks, which becomes 1 day. A
        /// date in the future yields a negative count, which passes every "&lt;= 30" and "&lt; 30"
        /// test.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            return Convert.ToInt32((DateTime.Now.Ticks - fecha.Ticks) / 10000 / 1000 / 60 / 60 / 24);
        }

        /// <summary>
        /// Age as whole years plus leftover months. The year difference drops by one when this
        /// year's birthday has not yet come. Example: year difference 24, current month 3 and day
        /// 10, birth month 5 and day 20. The month difference of −2 lowers the years to 23; then 12
        /// − 2 = 10, minus 1 because day 10 is before day 20, gives 9. The result is 23 años 9
        /// meses.
        /// </summary>
        private String calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int AnioNacimiento = hoy.Year - fnacimiento.Year;

            int MesNacimiento = hoy.Month - fnacimiento.Month;
            // The birthday has not come yet when the month is earlier, or when it is the same
            // month with an earlier day.
            if (MesNacimiento < 0 || (MesNacimiento == 0 && hoy.Day < fnacimiento.Day))
            {
                AnioNacimiento--;
            }

            // Shifting by 12 keeps the count non-negative before the day adjustment. Example: same
            // month with the day already reached gives 12 + 0 = 12, no decrement, and 12 % 12 = 0
            // months.
            MesNacimiento = (12 + MesNacimiento);
            if (hoy.Day < fnacimiento.Day)
            {
                MesNacimiento--;
            }

            // Keeps the month count in 0–11. Without it, a month difference of 0 or a positive
            // difference would show 12 or more months.
            MesNacimiento %= 12;

            // Singular and plural labels are picked by exact value 1. The plural month label
            // carries no trailing space.
            String anos = AnioNacimiento == 1 ? " año " : " años ";
            String meses = MesNacimiento == 1 ? " mes " : " meses";
            // Only whole years go to edad and App.edad; these are what the rest of the flow
            // compares.
            edad = AnioNacimiento;
            App.edad = AnioNacimiento.ToString();
            return AnioNacimiento + anos + MesNacimiento + meses;
        }
        /// <summary>
        /// Message text bound to the page. Init assigns it from the first descripcion of the
        /// response it accepts. The setter always calls OnPropertyChanged with the literal name, so
        /// renaming the property also means updating that string.
        /// </summary>
        public string lMensaje
        {
            get
            {
                return lmensaje_vm;
            }
            set
            {
                lmensaje_vm = value;
                this.OnPropertyChanged("lMensaje");
            }
        }
        /// <summary>
        /// Visibility of the Aceptar button. Like the other bindable properties, it notifies by
        /// literal name on every set.
        /// </summary>
        public bool bAceptarVisible
        {
            get
            {
                return bAceptarVisible_vm;
            }
            set
            {
                bAceptarVisible_vm = value;
                this.OnPropertyChanged("bAceptarVisible");
            }
        }
        /// <summary>
        /// Visibility of the continue-questionnaires button. Init only ever sets it to false.
        /// </summary>
        public bool bContinuarCuestionariosVisible
        {
            get
            {
                return bContinuarCuestionariosVisible_vm;
            }
            set
            {
                bContinuarCuestionariosVisible_vm = value;
                this.OnPropertyChanged("bContinuarCuestionariosVisible");
            }
        }
        /// <summary>
        /// Visibility of the reminder button. Init only ever sets it to false.
        /// </summary>
        public bool bProgramaRecordatorioVisible
        {
            get
            {
                return bProgramaRecordatorioVisible_vm;
            }
            set
            {
                bProgramaRecordatorioVisible_vm = value;
                this.OnPropertyChanged("bProgramaRecordatorioVisible");
            }
        }
        /// <summary>
        /// Busy indicator toggled by Init around message lookups. It is separate from the page
        /// state set through SetPageState.
        /// </summary>
        public bool IsRunning
        {
            get { return IsRunning_vm; }
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged("IsRunning");
            }
        }
        /// <summary>
        /// Chooses the next page after Aceptar. It reads edad and the ultimo_ day counts left by
        /// Init, so pressing before Init has fetched the histories leaves them at 100, which every
        /// "&lt; 30" test treats as not recent. Each branch pushes exactly one page and then sets
        /// the state back to Waiting.
        /// </summary>
        private async void btnAceptar(bool home)
        {
            SetPageState(PageStateEnum.Processing);
            // Under-20 patients always go to ChktBienvenidaPage(false), before any questionnaire
            // check.
            if (App.global.Menor20Edad)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktBienvenidaPage(false));
                    SetPageState(PageStateEnum.Waiting);
                });                
            }
            else
            {
                // When both the earlier diabetes and hypertension questionnaires are flagged,
                // either earlier cancer questionnaire sends the user to ChktHomePage.
                if (App.global.CuestionarioDiabetesPrevio && App.global.CuestionarioHipertensionPrevio)
                {
                    if (App.global.CuestionarioCancerMamaPrevio || App.global.CuestionarioCancerProstataPrevio)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await inavigation.PushAsync(new ChktHomePage());
                            SetPageState(PageStateEnum.Waiting);
                        });
                    }
                    else
                    {
                        // Otherwise, and only when the page was not opened from home: a man under
                        // 40 without a prostate indicator goes to ChktCuestionarioAntecedentes,
                        // and a woman aged 20–39 without a breast indicator goes to
                        // ChktEmbarazadaPage. Everyone else, including any sexo value other than
                        // "Hombre" or "Mujer", goes to ChktHomePage.
                        if (App.global.paciente.sexo == "Hombre" && edad < 40 && App.global.paciente.base_cruce.ind_cancer_prostata != "1" && home == false)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {                                
                                await inavigation.PushAsync(new Pages.CHKTCuestionarios.ChktCuestionarioAntecedentes());
                                SetPageState(PageStateEnum.Waiting);
                            });
                        }
                        else if (App.global.paciente.sexo == "Mujer" && edad >= 20 && edad <= 39 && App.global.paciente.base_cruce.ind_cancer_mama != "1" && home == false)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await inavigation.PushAsync(new ChktEmbarazadaPage());
                                SetPageState(PageStateEnum.Waiting);
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await inavigation.PushAsync(new ChktHomePage());
                                SetPageState(PageStateEnum.Waiting);
                            });
                        }
                    }
                }
                else
                {
                    // Without both earlier questionnaires, a patient whose vigencia is true goes
                    // to ChktHomePage. This push is awaited on the current context instead of
                    // being posted.
                    if (App.global.paciente.vigencia)
                    {
                        await inavigation.PushAsync(new ChktHomePage());
                        SetPageState(PageStateEnum.Waiting);
                    }
                    else
                    {
                        // Otherwise, four areas are checked in turn: diabetes, hypertension,
                        // breast or prostate, and colon. An area is covered when its questionnaire
                        // is under 30 days old or its base_cruce indicator is "1". When all four
                        // are covered the user goes to ChktHomePage; the first uncovered area
                        // sends them to ChktCuestionarioAntecedentes. Example: ultimo_diabetes 10,
                        // ultimo_hipertension 100 and riesgo_presionalta "0" stops at the
                        // hypertension check.
                        if (ultimo_diabetes < 30 || App.global.paciente.base_cruce.t == "1")
                        {
                            if (ultimo_hipertension < 30 || App.global.paciente.base_cruce.riesgo_presionalta == "1")
                            {
                                // Either cancer area satisfies this check, so a man with a recent
                                // breast questionnaire would also pass it.
                                if (ultimo_cancermama < 30 || App.global.paciente.base_cruce.ind_cancer_mama == "1" || ultimo_cancerprostata < 30 || App.global.paciente.base_cruce.ind_cancer_prostata == "1")
                                {
                                    // Only ultimo_cancercolon counts here; ultimo_previocancercr
                                    // is not consulted, unlike in the colon arguments built by
                                    // Init.
                                    if (ultimo_cancercolon < 30 || App.global.paciente.base_cruce.ind_cancer_cr == "1")
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await inavigation.PushAsync(new ChktHomePage());
                                            SetPageState(PageStateEnum.Waiting);
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await inavigation.PushAsync(new Pages.CHKTCuestionarios.ChktCuestionarioAntecedentes());
                                            SetPageState(PageStateEnum.Waiting);
                                        });
                                    }
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await inavigation.PushAsync(new Pages.CHKTCuestionarios.ChktCuestionarioAntecedentes());
                                        SetPageState(PageStateEnum.Waiting);
                                    });
                                }
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await inavigation.PushAsync(new Pages.CHKTCuestionarios.ChktCuestionarioAntecedentes());
                                    SetPageState(PageStateEnum.Waiting);
                                });
                            }
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await inavigation.PushAsync(new Pages.CHKTCuestionarios.ChktCuestionarioAntecedentes());
                                SetPageState(PageStateEnum.Waiting);
                            });
                        }
                    }
                }
            }
        }
    }
}
