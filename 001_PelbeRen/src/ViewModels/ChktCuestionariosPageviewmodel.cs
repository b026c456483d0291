/*
 * Drives a health questionnaire page that steps through sections: medical history, basic
 * measurements, diabetes, hypertension, a prior-cancer question, breast, prostate and a closing
 * message. A set of section flags chooses the section. LoadPage rebuilds those flags from
 * App.@global and the patient's sex and age, then fetches the first active section's questions by
 * id through CargaCuestionario. The Continuar, Guardar, Sí and No commands validate answers and
 * update shared App.@global flags. Most of them then post a completion record and send the answers
 * as a query string to GetCruceResponses. Each handler ends by moving the flags forward and
 * calling LoadPage again, or by pushing ChktMensajeResultadoPage.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using System.Windows.Input;
using PelbeRen.Pages;
using PelbeRen.Interfaces;
using Acr.UserDialogs;
using Plugin.FirebaseAnalytics;
using Device = Xamarin.Forms.Device;
using Application = Xamarin.Forms.Application;

namespace PelbeRen.ViewModels
{
    /// <summary>
    /// Holds every section's texts, answers and flags for one visit to the page. OnPropertyChanged
    /// and SetPageState are used unqualified and not declared here, so they come from the
    /// ObservableObject base.
    /// </summary>
    public class ChktCuestionariosPageViewModel : ObservableObject
    {
        /// <summary>
        /// Assigned in Setup. It is used to push the result and home pages, and by
        /// CargaCuestionario to pop the page when the user picks Volver.
        /// </summary>
        INavigation inavigation;
        bool IsRunning_vm;

        /// <summary>
        /// The questionnaire most recently fetched by LoadPage. Each fetch replaces it, and it is
        /// null after a Volver.
        /// </summary>
        ChktCuestionario icuestionario = new ChktCuestionario();
        string Descripcion_vm = "";
        string bContinuarTexto_vm = "Continuar";
        string bGuardarTexto_vm = "Guardar";
        /// <summary>
        /// Whole years from calcularEdad, refreshed at the start of every LoadPage. It feeds the
        /// age windows in LoadPage, Continuar and BotonNo.
        /// </summary>
        int edad = 0;
        /// <summary>
        /// Answer to the prior-cancer question: 1 after Sí, 0 after No. It is sent as familiaresCPR
        /// or bolitaCMA, and passed to the result page as the bool respuestaPrevio == 1.
        /// </summary>
        int respuestaPrevio = 0;

        bool CuestionariosPendientes_vm = false;
        bool ContinuarVisible_vm = false;
        bool SiVisible_vm = false;
        bool NoVisible_vm = false;
        /// <summary>
        /// Marks the closing-message section. LoadPage sets it when the patient falls outside the
        /// age windows, and BotonNo sets it for younger patients. It is checked after every other
        /// section flag, so any earlier true flag wins.
        /// </summary>
        bool MensajeCancer = false;

        /* en esta seccion es para el item de informacion de antecedentes medicos */

        string tDiabetes_vm = "";
        string tHipertension_vm = "";
        string tProstata_vm = "";
        string tMama_vm = "";
        string tCervix_vm = "";
        string tColonrecto_vm = "";
        string tNinguna_vm = "";

        /// <summary>
        /// Tick boxes for the history section. sNinguna starts true, so a patient who ticks nothing
        /// submits no conditions. The property setters keep sNinguna exclusive with the six
        /// conditions.
        /// </summary>
        bool sDiabetes_vm = false;
        bool sHipertension_vm = false;
        bool sProstata_vm = false;
        bool sMama_vm = false;
        bool sCervix_vm = false;
        bool sColonrecto_vm = false;
        bool sNinguna_vm = true;

        /* en esta seccion es para el item de informacion basica */

        string tPeso_vm = "";
        /// <summary>
        /// The e fields hold the raw typed text for weight, height and waist. Their setters cap the
        /// length, and Continuar checks the format.
        /// </summary>
        string ePeso_vm = "";
        string tEstatura_vm = "";
        string eEstatura_vm = "";
        string tCintura_vm = "";
        string eCintura_vm = "";
        /// <summary>
        /// esCintura starts true and sCintura false. Ticking sCintura means no waist value is
        /// given; its setter flips esCintura and clears the waist text.
        /// </summary>
        bool esCintura_vm = true;
        bool sCintura_vm = false;

        /* en esta seccion es para el item de diabetes */

        string tFamiliaresD_vm = "";
        /// <summary>
        /// Each p field stores the index picked for the question text beside it. -1 means
        /// unanswered and blocks Continuar. For diabetes and hypertension, index 0 is sent as "1"
        /// and any other index as "0".
        /// </summary>
        int pFamiliaresD_vm = -1;

        string tMedicamentosD_vm = "";
        int pMedicamentosD_vm = -1;

        string tPruebaD_vm = "";
        int pPruebaD_vm = -1;

        /* en esta seccion es para el item de hipertension */

        string tFamiliaresH_vm = "";
        int pFamiliaresH_vm = -1;

        string tPadresH_vm = "";
        int pPadresH_vm = -1;

        string tFumaH_vm = "";
        int pFumaH_vm = -1;

        string tPruebaH_vm = "";
        int pPruebaH_vm = -1;

       /* en esta seccion es el item preguntas de previos  */

        bool previocancer_vm = false;

        string pregunta_vm = "";

        /* en esta seccion es para el item de cancer de mama */

        bool cancermama_vm = false;

        /// <summary>
        /// Breast-section answers use the same -1 unanswered default. Continuar maps index 0 to "1"
        /// and anything else to "0".
        /// </summary>
        string tfamiliaresCM_vm = "";
        int pfamiliaresCM_vm = -1;

        string testudioCM_vm = "";
        int pestudioCM_vm = -1;

        string tmastografiaCM_vm = "";
        int pmastografiaCM_vm = -1;

        string tmenstruandoCM_vm = "";
        int pmenstruandoCM_vm = -1;

        string thormonalCM_vm = "";
        int phormonalCM_vm = -1;

        /// <summary>
        /// Backing value for HormonalVisible, changed only by OnSelectedIndexChange when the
        /// menstruation answer changes.
        /// </summary>
        bool vhormonalCM_VM = false;

        /* en esta seccion es para el item de cancer de prostata */

        bool cancerprostata_vm = false;

        /// <summary>
        /// Prostate-section answers. Unlike the other sections, their raw indices are sent to the
        /// server.
        /// </summary>
        string tvejigaCP_vm = "";
        int pvejigaCP_vm = -1;

        string torinarCP_vm = "";
        int porinarCP_vm = -1;

        string tdetenerCP_vm = "";
        int pdetenerCP_vm = -1;

        string tdemorarCP_vm = "";
        int pdemorarCP_vm = -1;

        string tdebilCP_vm = "";
        int pdebilCP_vm = -1;

        string tesforzarseCP_vm = "";
        int pesforzarseCP_vm = -1;

        string tlevantadoCP_vm = "";
        int plevantadoCP_vm = -1;


        /* en esta seccionestan registradas las entradas */

        bool antecedentes_vm = true;
        /// <summary>
        /// Section flags, read in this order by LoadPage and Continuar. antecedentes_vm starts
        /// true, so a fresh page opens on the history section unless LoadPage's rebuild changes it.
        /// </summary>
        bool infobasica_vm = false;
        bool diabetes_vm = false;
        bool hipertension_vm = false;

        public ICommand ContinuarCommand { get; set; }
        public ICommand GuardarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// LoadPage is async void and is called before Setup without being awaited. It runs until
        /// its first incomplete await, and then the analytics calls and Setup run, which assign the
        /// commands and inavigation.
        /// </summary>
        public ChktCuestionariosPageViewModel(INavigation navigation)
        {
            LoadPage();
            // Logs the screen view twice. The IAnalyticsService call is skipped when
            // DependencyService has no implementation, and Firebase also gets a select-content
            // event with the item name.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Cuestionarios");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionarios", "Page");
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 23 },
                { ParameterName.ItemName, "CHKT_Cuestionarios"}
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            Setup(navigation);
        }

        /// <summary>
        /// Wires each command to its handler. SiCommand and NoCommand are declared further down
        /// with the other bindings.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            this.inavigation = navigation;
            ContinuarCommand = new Command(Continuar);
            GuardarCommand = new Command(Guardar);
            SiCommand = new Command(BotonSi);
            NoCommand = new Command(BotonNo);
            // Pushes the home page first, then hands the same navigation to
            // GarbagePageCollector.RemoveAllPages.
            HomePageCommand = new Command(async () => {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        /// <summary>
        /// Fetches one questionnaire by id. When the server returns null, the retry-or-back alert
        /// is queued on the main thread and this method waits for the answer. A retry returns the
        /// reloaded questionnaire. "Volver" returns null, and the caller stops filling the page.
        /// </summary>
        private async Task<ChktCuestionario> CargaCuestionario(string id)
        {
            ChktCuestionario respuesta = await ChktServices.GetCuestionario(id);
            if (respuesta == null)
            {
                // The TaskCompletionSource carries the alert's outcome from the main-thread lambda
                // back to this awaiting call. Retry calls CargaCuestionario again, so each failed
                // attempt shows its own alert until a load succeeds or Volver is chosen.
                var espera = new TaskCompletionSource<ChktCuestionario>();
                Device.BeginInvokeOnMainThread(async () => {
                    if (await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Reintentar", "Volver"))
                    {
                        // The reload happens inside the queued lambda. Its result is handed back
                        // to the waiting outer call.
                        espera.SetResult(await CargaCuestionario(id));
                    }
                    else
                    {
                        // The page is popped before the null result is released, so the caller
                        // resumes only after navigation has gone back.
                        await inavigation.PopAsync();
                        espera.SetResult(null);
                    }                    
                });
                respuesta = await espera.Task;
            }
            return respuesta;
        }

        /// <summary>
        /// Recomputes the section flags, then loads and shows the first active section. Every
        /// branch that fetches returns early when CargaCuestionario gives null. Callers run it
        /// without waiting, so code after a call continues once it reaches its first incomplete
        /// await.
        /// </summary>
        private async void LoadPage()
        {
            // Called for its side effects: it sets the edad field and App.edad. The returned text
            // is not used here.
            calcularEdad(App.@global.paciente.fecha_nacimiento, DateTime.Now);
            // When diabetes was answered before, the flags are rebuilt here and the diabetes
            // section is switched off. Example, right after the history step with diabetes ticked:
            // Antecedentes is false and Infobasica is true, so antecedentes_vm goes false,
            // infobasica_vm stays true, hypertension is cleared, and the basic-data section loads.
            if (App.@global.CuestionarioDiabetesPrevio)
            {
                // On a fresh page Antecedentes is still true. Basic data and hypertension are
                // cleared so the history section stays first.
                if (Antecedentes == false)
                {
                    antecedentes_vm = false;
                }
                else
                {
                    Infobasica = false;
                    Hipertension = false;
                }

                // Once basic data is not active, hypertension comes next only if it was never
                // answered and both earlier sections are off. Otherwise the hypertension and
                // diabetes flags are both cleared.
                if (Infobasica == false)
                {
                    infobasica_vm = false;

                    if ((App.@global.CuestionarioHipertensionPrevio == false) && (Antecedentes == false) && (Infobasica == false))
                    {
                        Antecedentes = false;
                        Infobasica = false;
                        Hipertension = true;
                        Diabetes = false;
                    }
                    else
                    {
                        Hipertension = false;
                        Diabetes = false;
                    }
                }
                else
                {
                    antecedentes_vm = false;
                    infobasica_vm = true;
                    Hipertension = false;
                }

                // While CuestionarioDiabetesPrevio is set, the diabetes section is never shown.
                diabetes_vm = false;

                if (Hipertension == false)
                {
                    hipertension_vm = false;
                }
                else
                { 
                    hipertension_vm = true;
                }

                // A hypertension questionnaire answered before overrides whatever was chosen
                // above.
                if (App.@global.CuestionarioHipertensionPrevio)
                {
                    hipertension_vm = false;
                }

                // The prior-cancer question is offered only when neither cancer questionnaire was
                // answered, and the patient is a man aged 40 to 74 or a woman aged 20 to 69, ends
                // inclusive. Example: a man of 39 or a woman of 70 gets MensajeCancer instead. If
                // either cancer questionnaire was answered, both flags stay off.
                if ((App.@global.CuestionarioCancerProstataPrevio == false) && (App.@global.CuestionarioCancerMamaPrevio == false))
                {
                    if (((App.@global.paciente.sexo == "Hombre") && (edad >= 40 && edad <= 74)) || ((App.@global.paciente.sexo == "Mujer") && (edad >= 20 && edad <= 69)))
                    {
                        Diabetes = false;
                        previocancer_vm = true;
                        PrevioCancer = true;
                    }
                    else
                    {
                        previocancer_vm = false;
                        MensajeCancer = true;
                        PrevioCancer = false;
                    }
                }
                else
                {
                    previocancer_vm = false;
                    PrevioCancer = false;
                }
            }
            else
            {
                // Same eligibility rule for a patient without a prior diabetes questionnaire. Here
                // the section flags set by the caller are left as they are.
                if ((App.@global.CuestionarioCancerProstataPrevio == false) && (App.@global.CuestionarioCancerMamaPrevio == false))
                {
                    if (((App.@global.paciente.sexo == "Hombre") && (edad >= 40 && edad <= 74)) || ((App.@global.paciente.sexo == "Mujer") && (edad >= 20 && edad <= 69)))
                    {
                        previocancer_vm = true;
                        PrevioCancer = true;
                    }
                    else
                    {
                        previocancer_vm = false;
                        MensajeCancer = true;
                        PrevioCancer = false;
                    }
                }
                else
                {
                    previocancer_vm = false;
                    PrevioCancer = false;
                }
            }


            // Shows the processing state during the fetch. The closing SetPageState call at the
            // end of the method switches back to Waiting.
            SetPageState(AppEnumerators.PageStateEnum.Processing);

            if (antecedentes_vm == true)
            {
                IsRunning = true;
                // Only the history section toggles IsRunning around its fetch.
                icuestionario = await CargaCuestionario("000000000000000000000002");
                if (icuestionario == null)
                {
                    return;
                }
                IsRunning = false;
                Descripcion = icuestionario.data.descripcion;
                // Question positions are fixed: 0 tDiabetes, 1 tHipertension, 2 tProstata, 3
                // tMama, 6 tNinguna. The server list must therefore hold at least seven entries;
                // positions 4 and 5 are not read here.
                tDiabetes = icuestionario.data.preguntas[0].contenido;
                tHipertension = icuestionario.data.preguntas[1].contenido;
                tProstata = icuestionario.data.preguntas[2].contenido;
                tMama = icuestionario.data.preguntas[3].contenido;
                tNinguna = icuestionario.data.preguntas[6].contenido;
                Continuarvisible = true;
            }
            else if (infobasica_vm == true)
            {
                icuestionario = await CargaCuestionario("000000000000000000000003");
                if (icuestionario == null)
                {
                    return;
                }
                Descripcion = icuestionario.data.descripcion;
                tPeso = icuestionario.data.preguntas[0].contenido;
                tEstatura = icuestionario.data.preguntas[1].contenido;
                tCintura = icuestionario.data.preguntas[2].contenido;
                Continuarvisible = true;               
            }
            else if (diabetes_vm == true)
            {
                icuestionario = await CargaCuestionario("000000000000000000000004");
                if (icuestionario == null)
                {
                    return;
                }
                Descripcion = icuestionario.data.descripcion;
                tFamiliaresD = icuestionario.data.preguntas[0].contenido;
                tMedicamentosD = icuestionario.data.preguntas[1].contenido;
                tPruebaD = icuestionario.data.preguntas[2].contenido;
                Continuarvisible = true;
                // CuestionariosPendientes is cleared whenever diabetes or hypertension loads.
                // Continuar sets it true only after hypertension, when the prior-cancer question
                // follows.
                CuestionariosPendientes = false;

            }
            else if (hipertension_vm == true)
            {
                icuestionario = await CargaCuestionario("000000000000000000000005");
                if (icuestionario == null)
                {
                    return;
                }
                Descripcion = icuestionario.data.descripcion;
                tFamiliaresH = icuestionario.data.preguntas[0].contenido;
                tPadresH = icuestionario.data.preguntas[1].contenido;
                tFumaH = icuestionario.data.preguntas[2].contenido;
                tPruebaH = icuestionario.data.preguntas[3].contenido;
                Continuarvisible = true;
                bContinuarTexto = "Continuar";
                CuestionariosPendientes = false;

            }
            else if (previocancer_vm == true)
            {
                // Women get the id ending in 08 and every other value of sexo gets the id ending
                // in 10. Continuar's prior-cancer branch picks its id with the opposite test,
                // "Hombre" against the rest.
                if (App.@global.paciente.sexo == "Mujer")
                {
                    icuestionario = await CargaCuestionario("000000000000000000000008");
                }
                else
                {
                    icuestionario = await CargaCuestionario("000000000000000000000010");
                }

                if (icuestionario == null)
                {
                    return;
                }
                // This section shows one question with Sí and No buttons instead of Continuar. The
                // answer arrives through BotonSi or BotonNo.
                Descripcion = "";
                pregunta = icuestionario.data.preguntas[0].contenido;
                SiVisible = true;
                NoVisible = true;
                Continuarvisible = false;
                CuestionariosPendientes = false;
            }
            else if (cancermama_vm == true)
            {
                icuestionario = await CargaCuestionario("000000000000000000000009");
                if (icuestionario == null)
                {
                    return;
                }
                // Five breast questions at positions 0 to 4. CancerMama is already true to reach
                // this branch; setting it again raises its change notification.
                Descripcion = icuestionario.data.descripcion;
                tFamiliaresCM = icuestionario.data.preguntas[0].contenido;
                testudioCM = icuestionario.data.preguntas[1].contenido;
                tmastografiaCM = icuestionario.data.preguntas[2].contenido;
                tmenstruandoCM = icuestionario.data.preguntas[3].contenido;
                thormonalCM = icuestionario.data.preguntas[4].contenido;
                CancerMama = true;
                Continuarvisible = true;
            }
            else if (cancerprostata_vm == true)
            {
                icuestionario = await CargaCuestionario("000000000000000000000011");
                if (icuestionario == null)
                {
                    return;
                }

                // Seven prostate questions at positions 0 to 6, each with a matching p field that
                // Continuar requires.
                Descripcion = icuestionario.data.descripcion;
                tvejigaCP = icuestionario.data.preguntas[0].contenido;
                torinarCP = icuestionario.data.preguntas[1].contenido;
                tdetenerCP = icuestionario.data.preguntas[2].contenido;
                tdemorarCP = icuestionario.data.preguntas[3].contenido;
                tdebilCP = icuestionario.data.preguntas[4].contenido;
                tesforzarseCP = icuestionario.data.preguntas[5].contenido;
                tlevantadoCP = icuestionario.data.preguntas[6].contenido;
                CancerProstata = true;
                Continuarvisible = true;
            }
            else if (MensajeCancer == true)
            {
                // The closing section fills the cancer questionnaires with zero answers before
                // showing the result. A man aged 40 to 45 gets a zeroed familiaresCPR and a
                // zeroed, calculated prostate set. A woman under 69 gets a zeroed bolitaCMA and a
                // zeroed, calculated breast set. Anyone else goes straight to the result page.
                if(App.@global.paciente.sexo == "Hombre" && (edad >= 40 && edad <= 45))
                {
                    PacienteCuestionario cuestionario = new PacienteCuestionario();
                    cuestionario.paciente_id = App.@global.paciente.getId();
                    cuestionario.cuestionario_id = "000000000000000000000010";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?familiaresCPR=0");
                    cuestionario = new PacienteCuestionario();
                    cuestionario.paciente_id = App.@global.paciente.getId();
                    cuestionario.cuestionario_id = "000000000000000000000011";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?vaciarCPR=0&horasCPR=0&noconstanteCPR=0&demorarCPR=0&urinarioCPR=0&esfuerzoCPR=0&levantadoCPR=0&calcular=1");
                    IsRunning = false;
                }
                else if (App.@global.paciente.sexo == "Mujer" && (edad < 69))
                {
                    PacienteCuestionario cuestionario = new PacienteCuestionario();
                    cuestionario.paciente_id = App.@global.paciente.getId();
                    cuestionario.cuestionario_id = "000000000000000000000008";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?bolitaCMA=0");
                    cuestionario = new PacienteCuestionario();
                    cuestionario.paciente_id = App.@global.paciente.getId();
                    cuestionario.cuestionario_id = "000000000000000000000009";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?familiaresCMA=0&estudiosCMA=0&mastografiaCMA=0&menstruacionCMA=0&hormonasCMA=0&calcular=1");
                    IsRunning = false;
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }                
                // The second argument is true only when the prior-cancer answer was Sí.
                await inavigation.PushAsync(new ChktMensajeResultadoPage(true, (respuestaPrevio == 1)?true:false));
            }
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Handles Continuar for the first active section, in the same order LoadPage uses. Most
        /// branches validate first, showing an alert and returning on failure, then update
        /// App.@global, post a completion record for the section's id, and send the answers. They
        /// end by moving the flags and calling LoadPage, or by pushing ChktMensajeResultadoPage.
        /// BotonSi and BotonNo also call it to submit the prior-cancer answer.
        /// </summary>
        private async void Continuar()
        {
            // patronDecimal takes one to three digits with an optional dot followed by one or two
            // decimals: 78.50 and 120 pass, while 78. and 1234 fail. patronEntero takes one to
            // three digits only: 172 passes, 17.2 fails. The ^ and $ anchors make its lazy ?
            // irrelevant.
            string patronDecimal = @"^[0-9]{1,3}(\.[0-9]{1,2})?$";
            string patronEntero = @"^[0-9]{1,3}?$";
            if (antecedentes_vm == true)
            {
                // The conditional binds after ||, so each line reads (a || b) ? true : false. The
                // diabetes risk comes from the tick box or from a stored base_cruce.t of "1".
                // Ticking also writes "1" into base_cruce, and the line after reads that value.
                App.@global.pRiesgoAltoDiabetes = sDiabetes || (App.@global.paciente.base_cruce.t == "1") ? true : false;
                App.@global.paciente.base_cruce.t = sDiabetes ? "1" : App.@global.paciente.base_cruce.t;
                // For diabetes and hypertension the earlier Previo value is OR-ed in, so this step
                // can set these flags but never clears them.
                App.@global.CuestionarioDiabetesPrevio = sDiabetes || (App.@global.paciente.base_cruce.t == "1") || (App.@global.CuestionarioDiabetesPrevio) ? true : false;
                App.@global.sel_Diabetes = sDiabetes ? true : false;

                App.@global.pRiesgoAltoHipertension = sHipertension || (App.@global.paciente.base_cruce.riesgo_presionalta == "1") ? true : false;
                App.@global.paciente.base_cruce.riesgo_presionalta = sHipertension ? "1" : App.@global.paciente.base_cruce.riesgo_presionalta;
                App.@global.CuestionarioHipertensionPrevio = sHipertension || (App.@global.paciente.base_cruce.riesgo_presionalta == "1") || (App.@global.CuestionarioHipertensionPrevio) ? true : false;
                App.@global.sel_Hipertension = sHipertension ? true : false;

                App.@global.iCancerMama = sMama || (App.@global.paciente.base_cruce.ind_cancer_mama == "1") ? true : false;
                App.@global.paciente.base_cruce.ind_cancer_mama = sMama ? "1" : App.@global.paciente.base_cruce.ind_cancer_mama;
                // The breast Previo flag reads the old CuestionarioCancerMama before the next line
                // overwrites it. Both lines use the same inputs, so the two flags end equal; the
                // prostate pair works the same way.
                App.@global.CuestionarioCancerMamaPrevio = sMama || (App.@global.paciente.base_cruce.ind_cancer_mama == "1") || (App.@global.CuestionarioCancerMama) ? true : false;
                App.@global.CuestionarioCancerMama = sMama || (App.@global.paciente.base_cruce.ind_cancer_mama == "1") || (App.@global.CuestionarioCancerMama) ? true : false;
                App.@global.sel_CancerMama = sMama ? true : false;


                App.@global.iCancerProstata = sProstata || (App.@global.paciente.base_cruce.ind_cancer_prostata == "1") ? true : false;
                App.@global.paciente.base_cruce.ind_cancer_prostata = sProstata ? "1" : App.@global.paciente.base_cruce.ind_cancer_prostata;
                App.@global.CuestionarioCancerProstataPrevio = sProstata || (App.@global.paciente.base_cruce.ind_cancer_prostata == "1") || (App.@global.CuestionarioCancerProstata) ? true : false;
                App.@global.CuestionarioCancerProstata = sProstata || (App.@global.paciente.base_cruce.ind_cancer_prostata == "1") || (App.@global.CuestionarioCancerProstata) ? true : false;
                App.@global.sel_CancerProstata = sProstata ? true : false;

                // Completion record for the history questionnaire, stamped with DateTime.Now in
                // the "u" sortable pattern. The other sections build theirs the same way.
                PacienteCuestionario cuestionario = new PacienteCuestionario();
                cuestionario.paciente_id = App.@global.paciente.getId();
                cuestionario.cuestionario_id = "000000000000000000000002";
                cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);                    
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(cuestionario);
                    // The bool flags are concatenated into the query, so they travel as True or
                    // False, for example "&diabetes=True&hipertension=False". calcular is 0 on
                    // this call, while the calls that close diabetes, hypertension and the cancer
                    // sections send 1.
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?calcular=0" +
                        "&sexo=" + App.@global.paciente.sexo +
                        "&edad=" + App.edad +
                        "&diabetes=" + App.@global.pRiesgoAltoDiabetes +
                        "&hipertension=" + App.@global.pRiesgoAltoHipertension +
                        "&cancermama=" + App.@global.iCancerMama +
                        "&cancerprostata=" + App.@global.iCancerProstata);
                    IsRunning = false;

                // With both diabetes and hypertension risk plus either cancer indication, every
                // flag is cleared and the result page opens without any further section.
                if(App.@global.pRiesgoAltoDiabetes == true && App.@global.pRiesgoAltoHipertension == true)
                {
                    if(App.@global.iCancerMama == true || App.@global.iCancerProstata == true)
                    {
                        Infobasica = false;
                        Antecedentes = false;
                        Diabetes = false;
                        Hipertension = false;
                        PrevioCancer = false;
                        await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                        return;
                    }
                }

                // Otherwise basic data is next. LoadPage can still revise the flags when
                // CuestionarioDiabetesPrevio is set.
                Antecedentes = false;
                Infobasica = true;
                LoadPage();

            }
            else if (infobasica_vm == true)
            {
                // Weight and height are required. The waist may be blank only when sCintura is
                // ticked.
                if ((ePeso_vm == "") || (eEstatura_vm == "") || ((eCintura_vm == "") && (sCintura_vm == false)))
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                    return;
                }

                // Example: "78.50" passes, but "78,5" fails the pattern. The 300 ms timeout makes
                // Regex.IsMatch throw RegexMatchTimeoutException if matching runs longer.
                if (ePeso_vm.Length > 6 || !Regex.IsMatch(ePeso_vm, patronDecimal, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300)))
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Verifique que el campo de peso sea correcto. Ejemplo: 78.50", "Aceptar");
                    return;
                }
                if (eEstatura_vm.Length > 3 || !Regex.IsMatch(eEstatura_vm, patronEntero, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300)))
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Verifique que el campo de estatura sea correcto. Ejemplo: 172", "Aceptar");
                    return;
                }
                // An invalid waist is let through when sCintura is ticked. Its setter empties
                // eCintura, which is why an empty string reaches this test.
                if (eCintura_vm.Length > 6 || !Regex.IsMatch(eCintura_vm, patronDecimal, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300)))
                {
                    if (!sCintura_vm)
                    {
                        await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Verifique que el campo de cintura sea correcto. Ejemplo: 67.31", "Aceptar");
                        return;
                    }
                }

                // Picks the next section before LoadPage runs. With diabetes risk it goes straight
                // to hypertension; otherwise it goes to diabetes. LoadPage recomputes the
                // prior-cancer flag itself, so the PrevioCancer assignments here are replaced.
                if (App.@global.pRiesgoAltoDiabetes)
                {
                    bContinuarTexto = "Continuar";
                    Continuarvisible = true;
                    CuestionariosPendientes = false;
                    Infobasica = false;
                    Hipertension = true;
                    PrevioCancer = true;
                }                
                else if (App.@global.pRiesgoAltoHipertension)
                {
                    bContinuarTexto = "Continuar";
                    Continuarvisible = true;
                    CuestionariosPendientes = false;
                    Infobasica = false;
                    Diabetes = true;
                    PrevioCancer = true;
                }
                else
                {
                    bContinuarTexto = "Continuar";
                    Continuarvisible = true;
                    CuestionariosPendientes = false;
                    Infobasica = false;
                    Diabetes = true;
                }
                PacienteCuestionario cuestionario = new PacienteCuestionario();
                cuestionario.paciente_id = App.@global.paciente.getId();
                cuestionario.cuestionario_id = "000000000000000000000003";
                cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(cuestionario);
                    // The typed text is sent as is, and a ticked sCintura sends 0, for example
                    // ?peso=78.50&estatura=172&cintura=0&calcular=0.
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?peso=" + ePeso_vm + "&estatura=" + eEstatura_vm + "&cintura=" + (sCintura_vm ? "0" : eCintura_vm) + "&calcular=0");
                    IsRunning = false;
                LoadPage();                
            }
            else if (diabetes_vm == true)
            {
                // The test question pPruebaD is required only when the patient's vigencia is true.
                // DHVigente exposes the same value to the view.
                if ((pFamiliaresD_vm == -1) || (pMedicamentosD_vm == -1) || (pPruebaD_vm == -1 && App.@global.paciente.vigencia))
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                    return;
                }

                // With hypertension risk, hypertension is not shown next. After the diabetes save
                // the flow goes to the prior-cancer question or to the result page.
                if (App.@global.pRiesgoAltoHipertension == true)
                {
                    Diabetes = false;
                    Hipertension = false;
                    PacienteCuestionario cuestionario = new PacienteCuestionario();
                    cuestionario.paciente_id = App.@global.paciente.getId();
                    cuestionario.cuestionario_id = "000000000000000000000004";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        // The returned record's id links the Resultados entry. resultado is sent
                        // as 0 on every call in this class.
                        var respuestaCuestionario = await ChktServices.PostPacienteCuestionario(cuestionario);
                        await ChktServices.PostResultados(new Resultados()
                        {
                            fecha_completado = DateTime.Now.ToString("u"),
                            resultado = 0.00F,
                            paciente_cuestionario_id = respuestaCuestionario.data.getId()
                        }, respuestaCuestionario.data.getId());
                        // Index 0 becomes "1" and any other index becomes "0". Example: answers 0,
                        // 1, 0 with vigencia give
                        // familiaresD=1&medicamentosD=0&pruebaD=1&derechohabiente=1. Continuar
                        // sends cuestionarios=0, while Guardar sends 1.
                        await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?familiaresD=" + (pFamiliaresD_vm == 0 ? "1" : "0") + "&medicamentosD=" + (pMedicamentosD_vm == 0 ? "1" : "0") + "&pruebaD=" + (pPruebaD_vm == 0 ? "1" : "0") + "&derechohabiente=" + (App.@global.paciente.vigencia ? "1" : "0") + "&cuestionarios=" + "0" + "&deteccion=" + (App.@global.Deteccion6Meses == true ? "1" : "0") + "&calcular=1");
                        IsRunning = false;
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);


                    // Same age windows as LoadPage. An eligible patient with neither cancer
                    // questionnaire done moves to the prior-cancer question; everyone else gets
                    // the result page.
                    if (((App.@global.paciente.sexo == "Hombre") && (edad >= 40 && edad <= 74)) || ((App.@global.paciente.sexo == "Mujer") && (edad >= 20 && edad <= 69)))
                    {
                        if ((App.@global.CuestionarioCancerProstataPrevio == false) && (App.@global.CuestionarioCancerMamaPrevio == false))
                        {
                            previocancer_vm = true;
                            PrevioCancer = true;
                            LoadPage();
                        }
                        else
                        {
                            // Eligible, but a cancer questionnaire was already answered: the
                            // result page opens with only the first argument.
                            await inavigation.PushAsync(new ChktMensajeResultadoPage(true));
                        }
                    }
                    else
                    {
                        await inavigation.PushAsync(new ChktMensajeResultadoPage(true, (respuestaPrevio == 1) ? true : false));
                    }
                }
                else
                {
                    // Without hypertension risk the same save is done, and then the hypertension
                    // section loads.
                    PacienteCuestionario cuestionario = new PacienteCuestionario();
                    cuestionario.paciente_id = App.@global.paciente.getId();
                    cuestionario.cuestionario_id = "000000000000000000000004";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        var respuestaCuestionario = await ChktServices.PostPacienteCuestionario(cuestionario);
                        await ChktServices.PostResultados(new Resultados()
                        {
                            fecha_completado = DateTime.Now.ToString("u"),
                            resultado = 0.00F,
                            paciente_cuestionario_id = respuestaCuestionario.data.getId()
                        }, respuestaCuestionario.data.getId());
                        await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?familiaresD=" + (pFamiliaresD_vm == 0 ? "1" : "0") + "&medicamentosD=" + (pMedicamentosD_vm == 0 ? "1" : "0") + "&pruebaD=" + (pPruebaD_vm == 0 ? "1" : "0") + "&derechohabiente=" + (App.@global.paciente.vigencia ? "1" : "0") + "&cuestionarios=" + "0" + "&deteccion=" + (App.@global.Deteccion6Meses == true ? "1" : "0") + "&calcular=1");
                        IsRunning = false;
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    bContinuarTexto = "Continuar";
                    Continuarvisible = true;
                    CuestionariosPendientes = false;
                    Diabetes = false;
                    Hipertension = true;
                    LoadPage();
                }
            }
            else if (hipertension_vm == true)
            {
                // As with diabetes, the test question pPruebaH is required only when vigencia is
                // true.
                if ((pFamiliaresH_vm == -1) || (pPadresH_vm == -1) || (pFumaH_vm == -1) || (pPruebaH_vm == -1 && App.@global.paciente.vigencia ))
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                    return;
                }
                Hipertension = false;
                // Only RiesgoAltoHipertension is cleared here. pRiesgoAltoHipertension, which
                // steers routing, keeps its value.
                App.@global.RiesgoAltoHipertension = false;
                PacienteCuestionario cuestionario = new PacienteCuestionario();
                cuestionario.paciente_id = App.@global.paciente.getId();
                cuestionario.cuestionario_id = "000000000000000000000005";
                cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    var respuestaCuestionario = await ChktServices.PostPacienteCuestionario(cuestionario);
                    await ChktServices.PostResultados(new Resultados()
                    {
                        fecha_completado = DateTime.Now.ToString("u"),
                        resultado = 0.00F,
                        paciente_cuestionario_id = respuestaCuestionario.data.getId()
                    }, respuestaCuestionario.data.getId());
                    
                    // diabetes and hipertension carry the history tick boxes as True or False.
                    // padresH maps index 0 to Padre, 1 to Madre, 2 to Ambos and anything else to
                    // Ninguno. pruebaH is "1" for index 0, or whenever vigencia is false and the
                    // question was therefore optional.
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?diabetes=" + sDiabetes_vm +
                        "&hipertension=" + sHipertension_vm +
                        "&familiaresH=" + (pFamiliaresH_vm == 0 ? "1" : "0") +
                        "&padresH=" + (pPadresH_vm == 0 ? "Padre" : (pPadresH_vm == 1 ? "Madre" : (pPadresH_vm == 2 ? "Ambos" : "Ninguno"))) +
                        "&fumaH=" + (pFumaH_vm == 0 ? "1" : "0") +
                        "&pruebaH=" + ((pPruebaH_vm == 0 || App.@global.paciente.vigencia == false) ? "1" : "0") +
                        "&edad=" + App.edad +
                        "&sexo=" + App.@global.paciente.sexo +
                        "&derechohabiente=" + (App.@global.paciente.vigencia ? "1" : "0") +
                        "&cuestionarios=" + "0" +
                        "&deteccion=" + (App.@global.Deteccion6Meses ? "1" : "0") +
                        "&calcular=1");
                    IsRunning = false;
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                // With no cancer indication the flow goes on. Clearing both Previo flags makes
                // LoadPage skip its rebuild and reach the prior-cancer section. Setting both true
                // with hipertension_vm off makes the rebuild clear the earlier flags, so
                // MensajeCancer can be reached.
                if (App.@global.iCancerProstata == false && App.@global.iCancerMama == false)
                {
                    if (previocancer_vm)
                    {
                        App.@global.CuestionarioDiabetesPrevio = false;
                        App.@global.CuestionarioHipertensionPrevio = false;
                        App.@global.ContinuarCuestionarios = true;
                        Continuarvisible = false;
                        CuestionariosPendientes = true;
                        Diabetes = false;
                        Hipertension = false;
                        LoadPage();
                    }
                    else if (MensajeCancer)
                    {
                        App.@global.CuestionarioDiabetesPrevio = true;
                        App.@global.CuestionarioHipertensionPrevio = true;
                        hipertension_vm = false;
                        MensajeCancer = true;
                        LoadPage();
                    }
                    else 
                    {
                        // With neither the prior-cancer question nor a closing message pending,
                        // the flow ends with a confirmation alert and the result page.
                        App.@global.ContinuarCuestionarios = false;
                        Descripcion = "No hay más cuestionarios";
                        await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                        await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                    }
                }
                else
                {
                    // A cancer indication from the history step ends the flow right after
                    // hypertension.
                    App.@global.ContinuarCuestionarios = false;
                    Descripcion = "No hay más cuestionarios";
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
            }
            else if (previocancer_vm == true)
            {
                PrevioCancer = false;
                previocancer_vm = false;
                PacienteCuestionario cuestionario = new PacienteCuestionario();
                cuestionario.paciente_id = App.@global.paciente.getId();
                if (App.@global.paciente.sexo == "Hombre")
                {
                    cuestionario.cuestionario_id = "000000000000000000000010";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(cuestionario);
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?familiaresCPR="+respuestaPrevio);
                    IsRunning = false;
                    LoadPage();
                }
                else
                {
                    cuestionario.cuestionario_id = "000000000000000000000008";
                    cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(cuestionario);
                    await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?bolitaCMA=" + respuestaPrevio);
                    IsRunning = false;
                    if (respuestaPrevio == 1)
                    {
                        App.@global.ContinuarCuestionarios = false;
                        Descripcion = "No hay más cuestionarios";
                        await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                        await inavigation.PushAsync(new ChktMensajeResultadoPage(true, true));
                    }
                    else
                    {
                        LoadPage();
                    }
                   
                }
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            else if (cancerprostata_vm == true)
            {
                // All seven prostate answers are required. Their raw indices are sent, so index 2
                // for the first question goes out as vaciarCPR=2.
                if ((pvejigaCP_vm == -1) || (porinarCP_vm == -1) || (pdetenerCP_vm == -1) || (pdemorarCP_vm == -1) || (pdebilCP_vm == -1) || (pesforzarseCP_vm == -1) || (plevantadoCP_vm == -1))
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                    return;
                }
                cancerprostata_vm = false;
                PacienteCuestionario cuestionario = new PacienteCuestionario();
                cuestionario.paciente_id = App.@global.paciente.getId();
                cuestionario.cuestionario_id = "000000000000000000000011";
                cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                IsRunning = true;
                await ChktServices.PostPacienteCuestionario(cuestionario);
                await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?vaciarCPR=" + pvejigaCP_vm + "&horasCPR=" + porinarCP_vm + "&noconstanteCPR=" + pdetenerCP_vm + "&demorarCPR=" + pdemorarCP_vm + "&urinarioCPR=" + pdebilCP_vm + "&esfuerzoCPR=" + pesforzarseCP_vm + "&levantadoCPR=" + plevantadoCP_vm + "&calcular=1");
                IsRunning = false;
                // The flow continues only when the patient record has both sel_cancer_mama and
                // sel_cancer_prostata set; otherwise it ends at the result page.
                if ((App.@global.paciente.sel_cancer_mama == true) && (App.@global.paciente.sel_cancer_prostata == true))
                {
                    App.@global.CuestionarioDiabetesPrevio = false;
                    App.@global.CuestionarioHipertensionPrevio = false;
                    App.@global.ContinuarCuestionarios = true;
                    CuestionariosPendientes = false;
                    Diabetes = false;
                    Hipertension = false;
                    LoadPage();
                }
                else
                {
                    App.@global.ContinuarCuestionarios = false;
                    Descripcion = "No hay más cuestionarios";
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
            }
            else if (cancermama_vm == true)
            {
                // The breast section has no -1 check. Because only index 0 maps to "1", an
                // unanswered -1 is sent as "0".
                CancerMama = false;
                App.@global.CuestionarioCancerMama = false;
                PacienteCuestionario cuestionario = new PacienteCuestionario();
                cuestionario.paciente_id = App.@global.paciente.getId();
                cuestionario.cuestionario_id = "000000000000000000000009";
                cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                IsRunning = true;
                var respuestaCuestionario = await ChktServices.PostPacienteCuestionario(cuestionario);
                await ChktServices.PostResultados(new Resultados()
                {
                    fecha_completado = DateTime.Now.ToString("u"),
                    resultado = 0.00F,
                    paciente_cuestionario_id = respuestaCuestionario.data.getId()
                }, respuestaCuestionario.data.getId());
                // hormonasCMA follows pmenstruandoCM: any index other than 1 there makes
                // OnSelectedIndexChange store phormonalCM = 1, so hormonasCMA goes out as "0".
                await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?familiaresCMA=" + (pFamiliaresCM == 0 ? "1" : "0")
                    + "&estudiosCMA=" + (pestudioCM == 0 ? "1" : "0")
                    + "&mastografiaCMA=" + (pmastografiaCM == 0 ? "1" : "0")
                    + "&menstruacionCMA=" + (pmenstruandoCM == 0 ? "1" : "0")
                    + "&hormonasCMA=" + (phormonalCM == 0 ? "1" : "0")
                    + "&calcular=1");
                IsRunning = false;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                if((App.@global.paciente.sel_cancer_mama == true) && (App.@global.paciente.sel_cancer_prostata == true))
                {
                    App.@global.CuestionarioDiabetesPrevio = false;
                    App.@global.CuestionarioHipertensionPrevio = false;
                    App.@global.ContinuarCuestionarios = true;
                    Continuarvisible = false;
                    CuestionariosPendientes = false;
                    Diabetes = false;
                    Hipertension = false;
                    LoadPage();
                }
                else
                {
                    App.@global.ContinuarCuestionarios = false;
                    Descripcion = "No hay más cuestionarios";
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
            }
            else if (MensajeCancer == true)
            {                
                await inavigation.PushAsync(new ChktMensajeResultadoPage(true, (respuestaPrevio == 1) ? true : false));               
            }
            else
            {
                Descripcion = "No hay más cuestionarios";
                await App.Current.MainPage.DisplayAlert("CHKT En Línea", "No se encontraron cuestionarios", "Aceptar");
                await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            }
        }

        /// <summary>
        /// Handles Guardar, which acts only in the diabetes section. It sends the same answers as
        /// Continuar but with cuestionarios=1 and marks diabetes as answered. It always opens the
        /// result page, then still resets the flags and calls LoadPage, so this page is rebuilt
        /// behind the result page.
        /// </summary>
        private async void Guardar()
        {
            if (diabetes_vm == true)
            {
                if ((pFamiliaresD_vm == -1) || (pMedicamentosD_vm == -1) || (pPruebaD_vm ==-1 && App.@global.paciente.vigencia))
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                    return;
                }
                PacienteCuestionario cuestionario = new PacienteCuestionario();
                cuestionario.paciente_id = App.@global.paciente.getId();
                cuestionario.cuestionario_id = "000000000000000000000004";
                cuestionario.ultimo_completado = DateTime.Now.ToString("u");
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                IsRunning = true;
                var respuestaCuestionario = await ChktServices.PostPacienteCuestionario(cuestionario);
                Resultados result = new Resultados();
                result.fecha_completado = DateTime.Now.ToString("u");
                result.resultado = 0.00F;
                result.paciente_cuestionario_id = respuestaCuestionario.data.getId();
                // Set before the remaining calls, so the closing LoadPage takes its rebuild branch
                // and keeps the diabetes section off.
                App.@global.CuestionarioDiabetesPrevio = true;
                await ChktServices.PostResultados(result, respuestaCuestionario.data.getId());
                await ChktServices.GetCruceResponses(App.@global.paciente.getId(), App.@global.paciente.base_cruce.id, "?familiaresD=" + (pFamiliaresD_vm == 0 ? "1" : "0") + "&medicamentosD=" + (pMedicamentosD_vm == 0 ? "1" : "0") + "&pruebaD=" + (pPruebaD_vm == 0 ? "1" : "0") + "&derechohabiente=" + (App.@global.paciente.vigencia ? "1" : "0") + "&cuestionarios=" + "1" + "&deteccion=" + (App.@global.Deteccion6Meses == true ? "1" : "0") + "&calcular=1");
                IsRunning = false;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                App.@global.ContinuarCuestionarios = true;
                // Both branches show the same alert and page. They differ only in the hypertension
                // flag left for LoadPage: off when hypertension risk is already known, on
                // otherwise.
                if (App.@global.pRiesgoAltoHipertension == true)
                {
                    Diabetes = false;
                    Hipertension = false;
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                    Diabetes = false;
                    Hipertension = true;
                    CuestionariosPendientes = false;
                }
                // Runs after the result page has been pushed.
                LoadPage();
            }
        }

        /* el binding de las preguntas previas para cancer */



        public bool Mujer
        {
            get
            {
                return (App.@global.paciente != null && App.@global.paciente.sexo == "Mujer");
            }
        }

        public bool Hombre
        {
            get
            {
                return (App.@global.paciente != null && App.@global.paciente.sexo == "Hombre");
            }
        }

        /// <summary>
        /// Records Sí and submits it through Continuar. Continuar is async void and runs only to
        /// its first incomplete await before the lines after the call execute. The flags set after
        /// the call are therefore in place when Continuar later calls LoadPage, provided its server
        /// call did not complete at once.
        /// </summary>
        private async void BotonSi()
        {
            if(App.@global.paciente.sexo == "Hombre")
            {
                // Men: prostate is marked answered, the answer is submitted, and then the prostate
                // section is flagged for the LoadPage that Continuar runs after its server calls.
                App.@global.CuestionarioCancerProstataPrevio = true;
                Continuar();
                cancerprostata_vm = true;
            }
            else
            {
                // Women: respuestaPrevio is 1 before Continuar builds bolitaCMA=1, which ends the
                // flow. The cancer section flags are cleared so nothing else is loaded.
                respuestaPrevio = 1;
                cancerprostata_vm = false;
                cancermama_vm = false;
                MensajeCancer = true;
                Continuar();
                previocancer_vm = false;
                App.@global.CuestionarioCancerProstataPrevio = true;
                App.@global.CuestionarioCancerMamaPrevio = true;
            }
            // Runs for both sexes. For men it runs after Continuar has started, and Continuar
            // reads respuestaPrevio only after its first await.
            respuestaPrevio = 1;
            previocancer_vm = false;
        }

        /// <summary>
        /// Records No. Men from 20 to 44 and women from 20 to 39 skip the cancer questionnaires:
        /// both are marked done, MensajeCancer is set, and LoadPage goes to the closing section.
        /// Older patients submit through Continuar with the prostate or breast section flagged
        /// next. Example: a man of 44 ends at the closing section, while a man of 50 gets the
        /// prostate questions.
        /// </summary>
        private async void BotonNo()
        {
            if (App.@global.paciente.sexo == "Hombre")
            {
                if(edad >= 20 && edad < 45)
                {
                    respuestaPrevio = 0;
                    previocancer_vm = false;
                    cancerprostata_vm = false;
                    cancermama_vm = false;
                    MensajeCancer = true;
                    App.@global.CuestionarioCancerProstataPrevio = true;
                    App.@global.CuestionarioCancerMamaPrevio = true;
                    LoadPage();
                }
                else
                {
                    // MensajeCancer is set too, but LoadPage checks the prostate flag earlier, so
                    // the prostate section loads first.
                    App.@global.CuestionarioCancerProstataPrevio = true;
                    MensajeCancer = true;
                    cancerprostata_vm = true;
                    Continuar();
                }                
            }
            else
            {
                if (edad >= 20 && edad < 40)
                {
                    respuestaPrevio = 0;
                    previocancer_vm = false;
                    cancerprostata_vm = false;
                    cancermama_vm = false;
                    MensajeCancer = true;
                    App.@global.CuestionarioCancerProstataPrevio = true;
                    App.@global.CuestionarioCancerMamaPrevio = true;
                    LoadPage();
                }
                else
                {
                    // respuestaPrevio goes to 0 so that bolitaCMA=0 is sent and Continuar reloads
                    // into the breast section instead of ending.
                    respuestaPrevio = 0;
                    App.@global.CuestionarioCancerMamaPrevio = true;
                    cancermama_vm = true;
                    Continuar();
                }                
            }
            // Clears the flag on every path. The Continuar paths also clear it before their first
            // await.
            previocancer_vm = false;
        }

        /* en esta seccion estan los bindings de cada item de la pagina de cuestionarios */ 

        public ICommand SiCommand { get; set; }

        public ICommand NoCommand { get; set; }

        public string Descripcion
        {
            get
            {
                return Descripcion_vm;
            }
            set
            {
                Descripcion_vm = value;
                OnPropertyChanged("Descripcion");
            }
        }

        /// <summary>
        /// The section flag properties write the same fields that LoadPage and Continuar test
        /// directly. Either form changes routing, but only the property form notifies the view.
        /// </summary>
        public bool Antecedentes
        {
            get
            {
                return antecedentes_vm;
            }
            set
            {
                antecedentes_vm = value;
                OnPropertyChanged("Antecedentes");
            }
        }

        public string tDiabetes
        {
            get
            {
                return tDiabetes_vm;
            }
            set
            {
                tDiabetes_vm = value;
                OnPropertyChanged("tDiabetes");
            }
        }

        /// <summary>
        /// Ticking any condition unticks sNinguna. Unticking does not turn sNinguna back on, so all
        /// boxes can end up empty. The other condition setters follow the same pattern.
        /// </summary>
        public bool sDiabetes
        {
            get
            {
                return sDiabetes_vm;
            }
            set
            {
                sDiabetes_vm = value;
                if (sDiabetes_vm)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sDiabetes");
            }
        }

        public string tHipertension
        {
            get
            {
                return tHipertension_vm;
            }
            set
            {
                tHipertension_vm = value;
                OnPropertyChanged("tHipertension");
            }
        }

        public bool sHipertension
        {
            get
            {
                return sHipertension_vm;
            }
            set
            {
                sHipertension_vm = value;
                if (sHipertension_vm)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sHipertension");
            }
        }

        public string tProstata
        {
            get
            {
                return tProstata_vm;
            }
            set
            {
                tProstata_vm = value;
                OnPropertyChanged("tProstata");
            }
        }

        public bool sProstata
        {
            get
            {
                return sProstata_vm;
            }
            set
            {
                sProstata_vm = value;
                if (sProstata_vm)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sProstata");
            }
        }

        public string tMama
        {
            get
            {
                return tMama_vm;
            }
            set
            {
                tMama_vm = value;
                OnPropertyChanged("tMama");
            }
        }

        public bool sMama
        {
            get
            {
                return sMama_vm;
            }
            set
            {
                sMama_vm = value;
                if (sMama_vm)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sMama");
            }
        }

        public string tCervix
        {
            get
            {
                return tCervix_vm;
            }
            set
            {
                tCervix_vm = value;
                OnPropertyChanged("tCervix");
            }
        }

        public bool sCervix
        {
            get
            {
                return sCervix_vm;
            }
            set
            {
                sCervix_vm = value;
                if (sCervix_vm)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sCervix");
            }
        }

        public string tColonrecto
        {
            get
            {
                return tColonrecto_vm;
            }
            set
            {
                tColonrecto_vm = value;
                OnPropertyChanged("tColonrecto");
            }
        }

        public bool sColonrecto
        {
            get
            {
                return sColonrecto_vm;
            }
            set
            {
                sColonrecto_vm = value;
                if (sColonrecto_vm)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sColonrecto");
            }
        }

        public string tNinguna
        {
            get
            {
                return tNinguna_vm;
            }
            set
            {
                tNinguna_vm = value;
                OnPropertyChanged("tNinguna");
            }
        }

        /// <summary>
        /// Ticking Ninguna clears all six conditions. This cannot loop: setting a condition to
        /// false never touches sNinguna, and setting sNinguna to false skips this block.
        /// </summary>
        public bool sNinguna
        {
            get
            {
                return sNinguna_vm;
            }
            set
            {
                sNinguna_vm = value;
                if (sNinguna_vm)
                {
                    sDiabetes = false;
                    sHipertension = false;
                    sProstata = false;
                    sCervix = false;
                    sMama = false;
                    sColonrecto = false;
                }
                OnPropertyChanged("sNinguna");
            }
        }

        public bool Infobasica
        {
            get
            {
                return infobasica_vm;
            }
            set
            {
                infobasica_vm = value;
                OnPropertyChanged("Infobasica");
            }
        }

        public string tPeso
        {
            get
            {
                return tPeso_vm;
            }
            set
            {
                tPeso_vm = value;
                OnPropertyChanged("tPeso");
            }
        }

        public string ePeso
        {
            get
            {
                return ePeso_vm;
            }
            set
            {
                // Text longer than six characters is dropped, but the change is still announced,
                // so a two-way bound entry reads back the kept value. Example: "78.505" (six
                // characters) is stored, "178.505" (seven) is refused. The waist setter does the
                // same.
                if (value.Length <= 6)
                {
                    ePeso_vm = value;
                }
                OnPropertyChanged("ePeso");
            }
        }

        public string tEstatura
        {
            get
            {
                return tEstatura_vm;
            }
            set
            {
                tEstatura_vm = value;
                OnPropertyChanged("tEstatura");
            }
        }

        public string eEstatura
        {
            get
            {
                return eEstatura_vm;
            }
            set
            {
                // Height keeps at most three characters, the same limit patronEntero enforces in
                // Continuar.
                if (value.Length <= 3)
                {
                    eEstatura_vm = value;
                }
                OnPropertyChanged("eEstatura");
            }
        }

        public string tCintura
        {
            get
            {
                return tCintura_vm;
            }
            set
            {
                tCintura_vm = value;
                OnPropertyChanged("tCintura");
            }
        }

        public string eCintura
        {
            get
            {
                return eCintura_vm;
            }
            set
            {
                if (value.Length <= 6)
                {
                    eCintura_vm = value;
                }
                OnPropertyChanged("eCintura");
            }
        }

        public bool esCintura
        {
            get
            {
                return esCintura_vm;
            }
            set
            {
                esCintura_vm = value;
                OnPropertyChanged("esCintura");
            }
        }

        public bool sCintura
        {
            get
            {
                return sCintura_vm;
            }
            set
            {
                // Ticking sets esCintura false and empties the waist text, which lets Continuar
                // accept a blank waist and send cintura=0. Unticking sets esCintura true but does
                // not restore the text.
                if (value)
                {
                    esCintura = false;
                    eCintura = "";
                }
                else
                {
                    esCintura = true;
                }
                sCintura_vm = value;
                OnPropertyChanged("sCintura");
            }
        }

        public bool Diabetes
        {
            get
            {
                return diabetes_vm;
            }
            set
            {
                diabetes_vm = value;
                OnPropertyChanged("Diabetes");
            }
        }

        public string tFamiliaresD
        {
            get
            {
                return tFamiliaresD_vm;
            }
            set
            {
                tFamiliaresD_vm = value;
                OnPropertyChanged("tFamiliaresD");
            }
        }

        /// <summary>
        /// Diabetes picker indices. -1 is the unanswered value that both Continuar and Guardar
        /// check for.
        /// </summary>
        public int pFamiliaresD
        {
            get
            {
                return pFamiliaresD_vm;
            }
            set
            {
                pFamiliaresD_vm = value;
                OnPropertyChanged("pFamiliaresD");
            }
        }

        public string tMedicamentosD
        {
            get
            {
                return tMedicamentosD_vm;
            }
            set
            {
                tMedicamentosD_vm = value;
                OnPropertyChanged("tMedicamentosD");
            }
        }

        public int pMedicamentosD
        {
            get
            {
                return pMedicamentosD_vm;
            }
            set
            {
                pMedicamentosD_vm = value;
                OnPropertyChanged("pMedicamentosD");
            }
        }

        public string tPruebaD
        {
            get
            {
                return tPruebaD_vm;
            }
            set
            {
                tPruebaD_vm = value;
                OnPropertyChanged("tPruebaD");
            }
        }

        public int pPruebaD
        {
            get
            {
                return pPruebaD_vm;
            }
            set
            {
                pPruebaD_vm = value;
                OnPropertyChanged("pPruebaD");
            }
        }

        public bool Hipertension
        {
            get
            {
                return hipertension_vm;
            }
            set
            {
                hipertension_vm = value;
                OnPropertyChanged("Hipertension");
            }
        }

        public string tFamiliaresH
        {
            get
            {
                return tFamiliaresH_vm;
            }
            set
            {
                tFamiliaresH_vm = value;
                OnPropertyChanged("tFamiliaresH");
            }
        }

        public int pFamiliaresH
        {
            get
            {
                return pFamiliaresH_vm;
            }
            set
            {
                pFamiliaresH_vm = value;
                OnPropertyChanged("pFamiliaresH");
            }
        }

        public string tPadresH
        {
            get
            {
                return tPadresH_vm;
            }
            set
            {
                tPadresH_vm = value;
                OnPropertyChanged("tPadresH");
            }
        }

        /// <summary>
        /// Continuar maps this index to Padre, Madre, Ambos or Ninguno.
        /// </summary>
        public int pPadresH
        {
            get
            {
                return pPadresH_vm;
            }
            set
            {
                pPadresH_vm = value;
                OnPropertyChanged("pPadresH");
            }
        }

        public string tFumaH
        {
            get
            {
                return tFumaH_vm;
            }
            set
            {
                tFumaH_vm = value;
                OnPropertyChanged("tFumaH");
            }
        }

        public int pFumaH
        {
            get
            {
                return pFumaH_vm;
            }
            set
            {
                pFumaH_vm = value;
                OnPropertyChanged("pFumaH");
            }
        }

        public string tPruebaH
        {
            get
            {
                return tPruebaH_vm;
            }
            set
            {
                tPruebaH_vm = value;
                OnPropertyChanged("tPruebaH");
            }
        }

        public int pPruebaH
        {
            get
            {
                return pPruebaH_vm;
            }
            set
            {
                pPruebaH_vm = value;
                OnPropertyChanged("pPruebaH");
            }
        }

        public bool PrevioCancer
        {
            get
            {
                return previocancer_vm;
            }
            set
            {
                previocancer_vm = value;
                OnPropertyChanged("PrevioCancer");
            }
        }

        public string pregunta
        {
            get
            {
                return pregunta_vm;
            }
            set
            {
                pregunta_vm = value;
                OnPropertyChanged("pregunta");
            }
        }

        public bool CancerMama
        {
            get
            {
                return cancermama_vm;
            }
            set
            {
                cancermama_vm = value;
                OnPropertyChanged("CancerMama");
            }
        }

        public string tFamiliaresCM
        {
            get
            {
                return tfamiliaresCM_vm;
            }
            set
            {
                tfamiliaresCM_vm = value;
                OnPropertyChanged("tFamiliaresCM");
            }
        }

        public int pFamiliaresCM
        {
            get
            {
                return pfamiliaresCM_vm;
            }
            set
            {
                pfamiliaresCM_vm = value;
                OnPropertyChanged("pFamiliaresCM");
            }
        }

        public string testudioCM
        {
            get
            {
                return testudioCM_vm;
            }
            set
            {
                testudioCM_vm = value;
                OnPropertyChanged("testudioCM");
            }
        }

        public int pestudioCM
        {
            get
            {
                return pestudioCM_vm;
            }
            set
            {
                pestudioCM_vm = value;
                OnPropertyChanged("pestudioCM");
            }
        }

        public string tmastografiaCM
        {
            get
            {
                return tmastografiaCM_vm;
            }
            set
            {
                tmastografiaCM_vm = value;
                OnPropertyChanged("tmastografiaCM");
            }
        }

        public int pmastografiaCM
        {
            get
            {
                return pmastografiaCM_vm;
            }
            set
            {
                pmastografiaCM_vm = value;
                OnPropertyChanged("pmastografiaCM");
            }
        }

        public string tmenstruandoCM
        {
            get
            {
                return tmenstruandoCM_vm;
            }
            set
            {
                tmenstruandoCM_vm = value;
                OnPropertyChanged("tmenstruandoCM");
            }
        }

        /// <summary>
        /// Its setter updates the hormonal question through OnSelectedIndexChange before announcing
        /// its own change.
        /// </summary>
        public int pmenstruandoCM
        {
            get
            {
                return pmenstruandoCM_vm;
            }
            set
            {
                pmenstruandoCM_vm = value;
                OnSelectedIndexChange();
                OnPropertyChanged("pmenstruandoCM");
            }
        }

        public string thormonalCM
        {
            get
            {
                return thormonalCM_vm;
            }
            set
            {
                thormonalCM_vm = value;
                OnPropertyChanged("thormonalCM");
            }
        }

        public int phormonalCM
        {
            get
            {
                return phormonalCM_vm;
            }
            set
            {
                phormonalCM_vm = value;
                OnPropertyChanged("phormonalCM");
            }
        }

        /// <summary>
        /// Changed only by OnSelectedIndexChange.
        /// </summary>
        public bool HormonalVisible
        {
            get
            {
                return vhormonalCM_VM;
            }
            set
            {
                vhormonalCM_VM = value;
                OnPropertyChanged("HormonalVisible");
            }
        }

        public bool CancerProstata
        {
            get
            {
                return cancerprostata_vm;
            }
            set
            {
                cancerprostata_vm = value;
                OnPropertyChanged("CancerProstata");
            }
        }

        public string tvejigaCP
        {
            get
            {
                return tvejigaCP_vm;
            }
            set
            {
                tvejigaCP_vm = value;
                OnPropertyChanged("tvejigaCP");
            }
        }

        public int pvejigaCP
        {
            get
            {
                return pvejigaCP_vm;
            }
            set
            {
                pvejigaCP_vm = value;
                OnPropertyChanged("pvejigaCP");
            }
        }

        public string torinarCP
        {
            get
            {
                return torinarCP_vm;
            }
            set
            {
                torinarCP_vm = value;
                OnPropertyChanged("torinarCP");
            }
        }

        public int porinarCP
        {
            get
            {
                return porinarCP_vm;
            }
            set
            {
                porinarCP_vm = value;
                OnPropertyChanged("porinarCP");
            }
        }

        public string tdetenerCP
        {
            get
            {
                return tdetenerCP_vm;
            }
            set
            {
                tdetenerCP_vm = value;
                OnPropertyChanged("tdetenerCP");
            }
        }

        public int pdetenerCP
        {
            get
            {
                return pdetenerCP_vm;
            }
            set
            {
                pdetenerCP_vm = value;
                OnPropertyChanged("pdetenerCP");
            }
        }

        public string tdemorarCP
        {
            get
            {
                return tdemorarCP_vm;
            }
            set
            {
                tdemorarCP_vm = value;
                OnPropertyChanged("tdemorarCP");
            }
        }

        public int pdemorarCP
        {
            get
            {
                return pdemorarCP_vm;
            }
            set
            {
                pdemorarCP_vm = value;
                OnPropertyChanged("pdemorarCP");
            }
        }

        public string tdebilCP
        {
            get
            {
                return tdebilCP_vm;
            }
            set
            {
                tdebilCP_vm = value;
                OnPropertyChanged("tdebilCP");
            }
        }

        public int pdebilCP
        {
            get
            {
                return pdebilCP_vm;
            }
            set
            {
                pdebilCP_vm = value;
                OnPropertyChanged("pdebilCP");
            }
        }

        public string tesforzarseCP
        {
            get
            {
                return tesforzarseCP_vm;
            }
            set
            {
                tesforzarseCP_vm = value;
                OnPropertyChanged("tesforzarseCP");
            }
        }

        public int pesforzarseCP
        {
            get
            {
                return pesforzarseCP_vm;
            }
            set
            {
                pesforzarseCP_vm = value;
                OnPropertyChanged("pesforzarseCP");
            }
        }

        public string tlevantadoCP
        {
            get
            {
                return tlevantadoCP_vm;
            }
            set
            {
                tlevantadoCP_vm = value;
                OnPropertyChanged("tlevantadoCP");
            }
        }

        public int plevantadoCP
        {
            get
            {
                return plevantadoCP_vm;
            }
            set
            {
                plevantadoCP_vm = value;
                OnPropertyChanged("plevantadoCP");
            }
        }

        public string bContinuarTexto
        {
            get
            {
                return bContinuarTexto_vm;
            }
            set
            {
                bContinuarTexto_vm = value;
                OnPropertyChanged("bContinuarTexto");
            }
        }

        public string bGuardarTexto
        {
            get
            {
                return bGuardarTexto_vm;
            }
            set
            {
                bGuardarTexto_vm = value;
                OnPropertyChanged("bGuardarTexto");
            }
        }
        public bool CuestionariosPendientes
        {
            get
            {
                return CuestionariosPendientes_vm;
            }
            set
            {
                CuestionariosPendientes_vm = value;
                OnPropertyChanged("CuestionariosPendientes");
            }
        }

        public bool IsRunning
        {
            get
            {
                return IsRunning_vm;
            }
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// Null-checked view of vigencia, the same value that makes the diabetes and hypertension
        /// test questions required.
        /// </summary>
        public bool DHVigente
        {
            get
            {
                return (App.@global.paciente != null && App.@global.paciente.vigencia);
            }
        }

        /// <summary>
        /// Hidden while the prior-cancer question shows its own Sí and No buttons.
        /// </summary>
        public bool Continuarvisible
        {
            get
            {
                return ContinuarVisible_vm;
            }
            set
            {
                ContinuarVisible_vm = value;
                OnPropertyChanged("Continuarvisible");
            }
        }

        public bool SiVisible
        {
            get
            {
                return SiVisible_vm;
            }
            set
            {
                SiVisible_vm = value;
                OnPropertyChanged("SiVisible");
            }
        }

        public bool NoVisible
        {
            get
            {
                return NoVisible_vm;
            }
            set
            {
                NoVisible_vm = value;
                OnPropertyChanged("NoVisible");
            }
        }

        /// <summary>
        /// Computes whole years and leftover months between fnacimiento and hoy. It stores the
        /// years in the edad field and, as text, in App.edad, which Continuar later sends as edad=.
        /// It returns text such as "34 años 6 meses".
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int edad = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;

            // Years drop by one when the birthday has not yet come this year. Example: birth month
            // 8 day 15, today month 3 day 10, so meses is -5 and the years drop by one.
            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
                edad--;

            // Continuing the example: meses becomes 12 - 5 = 7, then 6 because day 10 is before
            // day 15, and 6 % 12 leaves 6. On the birthday itself meses is 12, and the modulo
            // turns it into 0.
            meses = 12 + meses;

            if (hoy.Day < fnacimiento.Day)
                meses--;

            meses = meses % 12;

            string textYear = edad == 1 ? " año " : " años ";
            string textMonth = meses == 1 ? " mes " : " meses";

            // This local edad shadows the field, hence the explicit this.
            this.edad = edad;
            App.edad = edad.ToString();

            return edad + textYear + meses + textMonth;
        }

        /// <summary>
        /// Index 1 for the menstruation question shows the hormonal question and resets it to -1.
        /// Any other index hides it and stores 1, which Continuar sends as hormonasCMA=0.
        /// </summary>
        private void OnSelectedIndexChange()
        {
            if (pmenstruandoCM == 1)
            {
                HormonalVisible = true;
                phormonalCM = -1;
            }
            else
            {
                HormonalVisible = false;
                phormonalCM = 1;
            }
        }
                
    }
}
