/*
 * Runs two screening questionnaires, diabetes and then hypertension, as view models bound to pages
 * through commands and change-notifying properties. Each constructor logs analytics and starts the
 * fire-and-forget LoadPage. LoadPage computes the patient's age, fetches the questionnaire by a
 * fixed id with a retry dialog and fills in the question texts; Setup then stores the navigation
 * and builds the commands. Answers arrive as picker indices held in fields that start at -1 for
 * unanswered. On Continuar the answers are checked, a completion record and a result record are
 * posted, and the answers go to GetCruceResponses as a query string. App.global flags and the
 * stored age then pick the next page; both classes read and write shared state in App.global and
 * App.edad.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKTCuestionarios;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.FirebaseAnalytics;
using PelbeRen.Interfaces;

namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    /// <summary>
    /// View model for the diabetes questionnaire: three picker answers, the third required only
    /// when the patient's vigencia flag is set.
    /// </summary>
    public class ChktCuestionarioDiabetesVM : ObservableObject
    {
        
        
        public ICommand ContinuarCommand { get; set; }
        public ICommand GuardarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        /// <summary>
        /// Assigned only in Setup, which the constructor calls after starting LoadPage. The
        /// commands, the retry dialog and Continuar all use it to push or pop pages.
        /// </summary>
        INavigation inavigation;
        bool IsRunning_vm = false;
        /// <summary>
        /// Whole years of age, written by calcularEdad during LoadPage and read by Continuar's age
        /// ranges.
        /// </summary>
        int edad;
        bool CuestionariosPendientes_vm = false;
        bool ContinuarVisible_vm = false;
        bool SiVisible_vm = false;
        bool NoVisible_vm = false;
        bool MensajeCancer = false;
        int respuestaPrevio;
        ChktCuestionario icuestionario = new ChktCuestionario();
        String Descripcion_vm = "";
        string bContinuarTexto_vm = "Continuar";
        string bGuardarTexto_vm = "Guardar";
        String tFamiliaresD_vm = "";
        /// <summary>
        /// Answer indices start at -1, meaning unanswered. Continuar rejects -1 where an answer is
        /// required, and the query maps index 0 to "1" and any other value to "0".
        /// </summary>
        int pFamiliaresD_vm = -1;
        String tMedicamentosD_vm = "";
        int pMedicamentosD_vm = -1;
        String tPruebaD_vm = "";
        int pPruebaD_vm = -1;
        /// <summary>
        /// Computed from App.global.paciente on each read, with no change notification, so bindings
        /// see the value at the moment they read it. It is false when there is no patient, and the
        /// sex string is compared exactly.
        /// </summary>
        public bool Mujer
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.sexo == "Mujer";
            }
            
        }
        public bool Hombre
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.sexo == "Hombre";
            }
        }


        /// <summary>
        /// Analytics goes out through the IAnalyticsService from DependencyService, skipped when
        /// none is registered, and through Firebase with item id 40. LoadPage is not awaited: it
        /// runs up to its first pending await, and the constructor then continues into Setup.
        /// </summary>
        public ChktCuestionarioDiabetesVM(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Diabetes");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Diabetes", "Page");
            var parameters = new Dictionary<string, object>{
                [ParameterName.ItemId] = 40,
                [ParameterName.ItemName] = "CHKT_Cuestionario_Diabetes",
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            LoadPage();
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;

            ContinuarCommand = new Command(Continuar);
            // HomePage is pushed first, and RemoveAllPages is called on the same navigation only
            // after that push completes.
            HomePageCommand = new Command(
              async () =>
              {
                  await inavigation.PushAsync(new HomePage());
                  GarbagePageCollector.RemoveAllPages(navigation);
              }
            );
        }

        /// <summary>
        /// When the first fetch fails, it waits for the retry dialog on the main thread and
        /// returns what the retry loads, or null when the patient chooses to go back.
        /// </summary>
        private async Task<ChktCuestionario> CargaCuestionario(String id)
        {
            ChktCuestionario cuestionario = await ChktServices.GetCuestionario(id);
            if (cuestionario == null)
            {
                //Reintentos por conexión a internet
                var reintento = new TaskCompletionSource<ChktCuestionario>();
                // DisplayAlert has to run on the UI thread, so the dialog runs in a callback and
                // the TaskCompletionSource hands its outcome back to the awaiting caller. Choosing
                // Reintentar calls CargaCuestionario again, which can show another dialog, so the
                // chain resolves only once a fetch succeeds or Volver is picked.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    bool resultado = await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Reintentar", "Volver");
                    if (resultado)
                    {
                        reintento.SetResult(await CargaCuestionario(id));
                    }
                    else
                    {
                        // The null result is set before popping, so the awaiting LoadPage returns
                        // early instead of reading question data.
                        reintento.SetResult(null);
                        await inavigation.PopAsync();
                    }


                });
                cuestionario = await reintento.Task;

            }

            return cuestionario;
        }
        private async void LoadPage()
        {
            // Called for its side effect of setting edad and App.edad; the returned text is not
            // used here. It dereferences App.global.paciente, so a patient must be loaded before
            // this view model is built.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            // On null the method returns with the page still in Processing, because the patient
            // picked Volver in the retry dialog.
            icuestionario = await CargaCuestionario("000000000000000000000004");
            if (icuestionario == null)
            {
                return;
            }
            Descripcion = icuestionario.data.descripcion;
            // Questions are read by position, so the fetched questionnaire must hold at least
            // three entries, mapped in order to tFamiliaresD, tMedicamentosD and tPruebaD. Fewer
            // entries would throw on the index.
            tFamiliaresD = icuestionario.data.preguntas[0].contenido;
            tMedicamentosD = icuestionario.data.preguntas[1].contenido;
            tPruebaD = icuestionario.data.preguntas[2].contenido;
            bContinuarTexto = "Continuar";

            //Se agrega el cambio de visibilidad de botones
            Continuarvisible = true;
            CuestionariosPendientes = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);

        }

        private async void Continuar()
        {
            
            // pPruebaD may stay at -1 only when vigencia is false; it then goes out as pruebaD=0.
            // This early return leaves the page state and IsRunning untouched.
            if (pFamiliaresD_vm == -1 || pMedicamentosD_vm == -1 || (pPruebaD_vm == -1 && App.global.paciente.vigencia))
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                return;
            }
            Diabetes = false;
            PacienteCuestionario pc = new PacienteCuestionario();
            pc.paciente_id = App.global.paciente.getId();
            pc.cuestionario_id = "000000000000000000000004";
            // The "u" format writes the local time in the universal sortable pattern yyyy-MM-dd
            // HH:mm:ssZ.
            pc.ultimo_completado = DateTime.Now.ToString("u");
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;
            // The completion record has to be posted before the results, because the results are
            // keyed by the id the server returns for it. If the post fails and cpc or cpc.data is
            // null, the page goes back to waiting and the patient is told to try again.
            ChktPacienteCuestionario cpc = await ChktServices.PostPacienteCuestionario(pc);
            if (cpc == null || cpc.data == null)
            {
                IsRunning = false;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "No se pudo guardar la información en el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                return;
            }

            // The result record carries a fixed resultado of 0 and is tied to the completion
            // record's server id. Continuar goes on whatever the post returns.
            Resultados c = new Resultados();
            c.fecha_completado = DateTime.Now.ToString("u");
            c.resultado = 0f;
            c.paciente_cuestionario_id = cpc.data.getId();
            await ChktServices.PostResultados(c, cpc.data.getId());
            // Each answer becomes "1" when index 0 was picked and "0" otherwise; cuestionarios is
            // always "0" and calcular=1 ends the query. Example: indices 0, 1 and -1 for a patient
            // without vigencia give familiaresD=1, medicamentosD=0, pruebaD=0 and
            // derechohabiente=0.
            string condiciones = String.Format("?familiaresD={0}&medicamentosD={1}&pruebaD={2}&derechohabiente={3}&cuestionarios={4}&deteccion={5}&calcular=1", pFamiliaresD_vm == 0 ? "1" : "0", pMedicamentosD_vm == 0 ? "1" : "0", pPruebaD_vm == 0 ? "1" : "0", App.global.paciente.vigencia ? "1" : "0", "0", App.global.Deteccion6Meses ? "1" : "0");
            // The response is not read here. The next-page choice below uses App.global flags and
            // edad.
            await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, condiciones);
            IsRunning = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
            Diabetes = false;

            // The next page is chosen in order. The hypertension questionnaire comes first if the
            // patient has neither pRiesgoAltoHipertension nor a previous hypertension
            // questionnaire. Otherwise the cancer path runs when neither prostate nor breast is
            // done, then the colon path, and finally the result page.
            if (!App.global.pRiesgoAltoHipertension && !App.global.CuestionarioHipertensionPrevio)
            {
                await inavigation.PushAsync(new ChktCuestionarioHipertension());
            }
            else if (!App.global.CuestionarioCancerProstataPrevio && !App.global.CuestionarioCancerMamaPrevio)
            {
                // Ranges are inclusive: men aged 40 to 74 and women aged 20 to 69 get the cancer
                // pre-questionnaire. A man of 74 qualifies and one of 75 does not.
                if ((App.global.paciente.sexo == "Hombre" && edad >= 40 && edad <= 74) || (App.global.paciente.sexo == "Mujer" && edad >= 20 && edad <= 69))
                {
                    await inavigation.PushAsync(new ChktCuestionarioPrevioCancer());
                }
                else
                {
                    // The two inner branches send zeroed answers in two GetCruceResponses calls
                    // each. The first call carries a single parameter and the second ends in
                    // calcular=1.
                    if ((App.global.paciente.sexo == "Hombre" && edad >= 40 && edad <= 45))
                    {
                        PacienteCuestionario pc1 = new PacienteCuestionario();
                        pc1.paciente_id = App.global.paciente.getId();
                        pc1.cuestionario_id = "000000000000000000000010";
                        pc1.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?familiaresCPR=0");

                        PacienteCuestionario pc2 = new PacienteCuestionario();
                        pc2.paciente_id = App.global.paciente.getId();
                        pc2.cuestionario_id = "000000000000000000000011";
                        pc2.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?vaciarCPR=0&horasCPR=0&noconstanteCPR=0&demorarCPR=0&urinarioCPR=0&esfuerzoCPR=0&levantadoCPR=0&calcular=1");
                        IsRunning = false;
                    }
                    else if ((App.global.paciente.sexo == "Mujer" && edad < 69))
                    {
                        PacienteCuestionario pc1 = new PacienteCuestionario();
                        pc1.paciente_id = App.global.paciente.getId();
                        pc1.cuestionario_id = "000000000000000000000008";
                        pc1.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?bolitaCMA=0");

                        PacienteCuestionario pc2 = new PacienteCuestionario();
                        pc2.paciente_id = App.global.paciente.getId();
                        pc2.cuestionario_id = "000000000000000000000009";
                        pc2.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?familiaresCMA=0&estudiosCMA=0&mastografiaCMA=0&menstruacionCMA=0&hormonasCMA=0&calcular=1");
                        IsRunning = false;
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    // Every patient reaching this else branch lands on ChktMensajeResultadoPage
                    // with true as its first argument, whichever inner branch ran.
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(true, respuestaPrevio == 1));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            }
            else if (!App.global.CuestionarioCancerColonPrevio)
            {
                // The colon pre-questionnaire is offered only for ages 50 to 74 inclusive. Outside
                // that range, ContinuarCuestionarios is cleared and the stored-answers alert is
                // shown before the result page opens with false.
                if (edad >= 50 && edad <= 74)
                {
                    await inavigation.PushAsync(new ChktCuestionarioPrevioCancerCR());
                }
                else
                {
                    App.global.ContinuarCuestionarios = false;
                    Descripcion = "No hay más cuestionarios";
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
            }
            else
            {
                // When every cancer questionnaire is already done, the result page is pushed
                // directly, without the alert or the ContinuarCuestionarios change.
                await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            }
        }
        /// <summary>
        /// Counts completed years and leftover months. Example: a year difference of 44, a month
        /// difference of -3, and today's day 10 before the birth day 15. Years drop to 43 because
        /// the month is earlier; months become 12-3=9, then 8 because the day is earlier, and 8 %
        /// 12 = 8, giving "43 años 8 meses".
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int years = hoy.Year - fnacimiento.Year;
            int months = hoy.Month - fnacimiento.Month;

            // A birthday not yet reached this year, whether in a later month or later in the same
            // month, takes one year off the plain year difference.
            if (months < 0 || (months == 0 && hoy.Day < fnacimiento.Day))
            {
                years--;
            }

            // Adding 12 makes a negative month difference positive. The later % 12 folds an exact
            // 12 back to 0 when the month and day match the birth date.
            months = 12 + months;
            if (hoy.Day < fnacimiento.Day)
            {
                months--;
            }

            months = months % 12;

            string t_years = years == 1 ? " año " : " años ";
            string t_months = months == 1 ? " mes " : " meses";
            // edad drives this view model's age checks. App.edad holds the same years as text,
            // which the hypertension query sends as its edad parameter.
            edad = years;
            App.edad = years.ToString();
            return years.ToString() + t_years + months.ToString() + t_months;
        }

        /// <summary>
        /// Each bindable setter stores the value and then raises OnPropertyChanged with a literal
        /// name. That name has to match the property name for bindings to refresh.
        /// </summary>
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
        /// Continuar sets this to false before posting and again after the query, and each set
        /// raises a change notification.
        /// </summary>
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

        bool diabetes_vm;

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
        /// Bound to the first question's picker. Any value other than -1 and 0 counts as "0" in the
        /// query.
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

        /// <summary>
        /// Required only when vigencia is true; it stays -1 otherwise and is then sent as "0".
        /// </summary>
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
        /// <summary>
        /// LoadPage sets this to false after a successful fetch.
        /// </summary>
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
        /// <summary>
        /// True while Continuar's server calls run, alongside the Processing page state. The
        /// failed-post path resets it before showing its alert.
        /// </summary>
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
        /// Recomputed on each read from the same vigencia flag that decides whether the test
        /// question is required.
        /// </summary>
        public bool DHVigente
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.vigencia;
            }
        }

        /// <summary>
        /// Stays false until LoadPage finishes filling the questions, so it is still false after a
        /// failed load.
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
    }

    /// <summary>
    /// View model for the hypertension questionnaire. It follows the same load, validate and post
    /// cycle as the diabetes view model with four questions, and its query also carries the
    /// diabetes and hypertension risk flags, the age text and the sex.
    /// </summary>
    public class ChktCuestionarioHipertensionVM : ObservableObject
    {

        public ICommand ContinuarCommand { get; set; }
        public ICommand GuardarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        INavigation inavigation;
        bool IsRunning_vm = false;
        int edad;
        bool CuestionariosPendientes_vm = false;
        bool ContinuarVisible_vm = false;
        int respuestaPrevio;
        ChktCuestionario icuestionario = new ChktCuestionario();
        String Descripcion_vm = "";
        string bContinuarTexto_vm = "Continuar";
        string bGuardarTexto_vm = "Guardar";
        String tFamiliaresH_vm = "";
        int pFamiliaresH_vm = -1;
        String tPadresH_vm = "";
        int pPadresH_vm = -1;
        String tFumaH_vm = "";
        int pFumaH_vm = -1;
        String tPruebaH_vm = "";
        /// <summary>
        /// All four answer indices start at -1; pPadresH is the only one with more than two
        /// meaningful values.
        /// </summary>
        int pPruebaH_vm = -1;
        public bool Mujer
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.sexo == "Mujer";
            }
        }
        public bool Hombre
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.sexo == "Hombre";
            }
        }

        /// <summary>
        /// Same start-up order as the diabetes view model, reporting item id 41 to Firebase;
        /// LoadPage runs up to its first pending await before Setup assigns inavigation.
        /// </summary>
        public ChktCuestionarioHipertensionVM(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Hipertenson");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Hipertenson", "Page");
            var parameters = new Dictionary<string, object>{
                [ParameterName.ItemId] = 41,
                [ParameterName.ItemName] = "CHKT_Cuestionario_Hipertension",
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            LoadPage();
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;

            ContinuarCommand = new Command(Continuar);
            HomePageCommand = new Command(
                async () =>
                {
                    await inavigation.PushAsync(new HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);
                }
            );
        }

        /// <summary>
        /// Same retry loop as the diabetes view model: an awaited TaskCompletionSource is resolved
        /// from a main-thread alert. It recurses on Reintentar and resolves to null on Volver, so
        /// LoadPage stops.
        /// </summary>
        private async Task<ChktCuestionario> CargaCuestionario(String id)
        {
            ChktCuestionario cuestionario = await ChktServices.GetCuestionario(id);
            if (cuestionario == null)
            {
                //Reintentos por conexión a internet
                var reintento = new TaskCompletionSource<ChktCuestionario>();
                Device.BeginInvokeOnMainThread(async () =>
                {

                    bool resultado = await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Reintentar", "Volver");
                    if (resultado)
                    {
                        reintento.SetResult(await CargaCuestionario(id));
                    }
                    else
                    {
                        reintento.SetResult(null);
                        await inavigation.PopAsync();
                    }


                });
                cuestionario = await reintento.Task;

            }

            return cuestionario;
        }
        private async void LoadPage()
        {
            // Runs before the fetch, so edad and App.edad are already set when Continuar builds
            // its query.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            icuestionario = await CargaCuestionario("000000000000000000000005");
            if (icuestionario == null)
            {
                return;
            }
            Descripcion = icuestionario.data.descripcion;
            // Needs at least four questions, mapped by position to tFamiliaresH, tPadresH, tFumaH
            // and tPruebaH.
            tFamiliaresH = icuestionario.data.preguntas[0].contenido;
            tPadresH = icuestionario.data.preguntas[1].contenido;
            tFumaH = icuestionario.data.preguntas[2].contenido;
            tPruebaH = icuestionario.data.preguntas[3].contenido;
            //Se agrega el cambio de visibilidad de botones
            Continuarvisible = true;
            bContinuarTexto = "Continuar";
            CuestionariosPendientes = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);

        }

        private async void Continuar()
        {
            // Three answers are always required; pPruebaH is required only when vigencia is true.
            if (pFamiliaresH_vm == -1 || pPadresH_vm == -1 || pFumaH_vm == -1 || (pPruebaH_vm == -1 && App.global.paciente.vigencia))
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                return;
            }
            Hipertension = false;
            PacienteCuestionario pc = new PacienteCuestionario();
            pc.paciente_id = App.global.paciente.getId();
            pc.cuestionario_id = "000000000000000000000005";
            pc.ultimo_completado = DateTime.Now.ToString("u");
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;
            // As in the diabetes flow, the completion record is posted first. A null reply or null
            // data stops here with the page back in Waiting.
            ChktPacienteCuestionario cpc = await ChktServices.PostPacienteCuestionario(pc);
            if (cpc == null || cpc.data == null)
            {
                IsRunning = false;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "No se pudo guardar la información en el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                return;
            }

            Resultados c = new Resultados();
            c.fecha_completado = DateTime.Now.ToString("u");
            c.resultado = 0f;
            c.paciente_cuestionario_id = cpc.data.getId();
            await ChktServices.PostResultados(c, cpc.data.getId());

            // diabetes and hipertension are bools that String.Format writes as "True" or "False".
            // pPadresH maps 0 to Padre, 1 to Madre, 2 to Ambos and anything else to Ninguno.
            // pruebaH is "1" when index 0 was picked or the patient lacks vigencia. Example:
            // indices 1, 2, 0 and -1 with vigencia false give familiaresH=0, padresH=Ambos,
            // fumaH=1, pruebaH=1 and derechohabiente=0.
            string condiciones = String.Format("?diabetes={0}&hipertension={1}&familiaresH={2}&padresH={3}&fumaH={4}&pruebaH={5}&edad={6}&sexo={7}&derechohabiente={8}&cuestionarios={9}&deteccion={10}&calcular=1",App.global.pRiesgoAltoDiabetes,App.global.pRiesgoAltoHipertension,pFamiliaresH == 0 ? "1" : "0", pPadresH_vm == 0 ? "Padre" : (pPadresH_vm == 1 ? "Madre" : (pPadresH_vm == 2 ? "Ambos" : "Ninguno")),pFumaH_vm == 0 ? "1" : "0", (pPruebaH_vm == 0 || !App.global.paciente.vigencia)  ? "1" : "0", App.edad, App.global.paciente.sexo, (App.global.paciente.vigencia ? "1":"0"),"0",App.global.Deteccion6Meses ? "1" : "0");
            await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, condiciones);
            IsRunning = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
            // No hypertension step follows, so the choice starts at the cancer check, using the
            // same inclusive age ranges as the diabetes flow.
            if (!App.global.CuestionarioCancerProstataPrevio && !App.global.CuestionarioCancerMamaPrevio)
            {
                if ((App.global.paciente.sexo == "Hombre" && edad >= 40 && edad <= 74) || (App.global.paciente.sexo == "Mujer" && edad >= 20 && edad <= 69))
                {
                    await inavigation.PushAsync(new ChktCuestionarioPrevioCancer());
                }
                else
                {
                    // Both inner branches post zeroed cancer answers through two GetCruceResponses
                    // calls, the second ending in calcular=1.
                    if ((App.global.paciente.sexo == "Hombre" && edad >= 40 && edad <= 45))
                    {
                        PacienteCuestionario pc1 = new PacienteCuestionario();
                        pc1.paciente_id = App.global.paciente.getId();
                        pc1.cuestionario_id = "000000000000000000000010";
                        pc1.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?familiaresCPR=0");

                        PacienteCuestionario pc2 = new PacienteCuestionario();
                        pc2.paciente_id = App.global.paciente.getId();
                        pc2.cuestionario_id = "000000000000000000000011";
                        pc2.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?vaciarCPR=0&horasCPR=0&noconstanteCPR=0&demorarCPR=0&urinarioCPR=0&esfuerzoCPR=0&levantadoCPR=0&calcular=1");
                        IsRunning = false;
                    }
                    else if ((App.global.paciente.sexo == "Mujer" && edad < 69))
                    {
                        PacienteCuestionario pc1 = new PacienteCuestionario();
                        pc1.paciente_id = App.global.paciente.getId();
                        pc1.cuestionario_id = "000000000000000000000008";
                        pc1.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?bolitaCMA=0");

                        PacienteCuestionario pc2 = new PacienteCuestionario();
                        pc2.paciente_id = App.global.paciente.getId();
                        pc2.cuestionario_id = "000000000000000000000009";
                        pc2.ultimo_completado = DateTime.Now.ToString("u");
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?familiaresCMA=0&estudiosCMA=0&mastografiaCMA=0&menstruacionCMA=0&hormonasCMA=0&calcular=1");
                        IsRunning = false;
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    // The result page opens with true whichever inner branch ran, including when
                    // neither did.
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(true,respuestaPrevio==1));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            }
            else if (!App.global.CuestionarioCancerColonPrevio)
            {
                // Ages 50 to 74 inclusive go to the colon pre-questionnaire. Other ages end the
                // flow with ContinuarCuestionarios cleared and the stored-answers alert.
                if (edad >= 50 && edad <= 74)
                {
                    await inavigation.PushAsync(new ChktCuestionarioPrevioCancerCR());
                }
                else
                {
                    App.global.ContinuarCuestionarios = false;
                    Descripcion = "No hay más cuestionarios";
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
            }
            else
            {
                App.global.ContinuarCuestionarios = false;
                Descripcion = "No hay más cuestionarios";
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            }
        }

        /// <summary>
        /// Same age arithmetic as the diabetes view model. Both copies write App.edad, so the most
        /// recently loaded page sets the value this query sends.
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int years = hoy.Year - fnacimiento.Year;
            int months = hoy.Month - fnacimiento.Month;

            if (months < 0 || (months == 0 && hoy.Day < fnacimiento.Day))
            {
                years--;
            }

            months = 12 + months;
            if (hoy.Day < fnacimiento.Day)
            {
                months--;
            }

            // The modulo keeps months within 0 to 11, turning the 12 of an exact month match into
            // 0.
            months = months % 12;

            string t_years = years == 1 ? " año " : " años ";
            string t_months = months == 1 ? " mes " : " meses";
            edad = years;
            App.edad = years.ToString();
            return years.ToString() + t_years + months.ToString() + t_months;
        }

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
        /// Cleared at the start of Continuar, once the answers pass the check.
        /// </summary>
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

        bool hipertension_vm;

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

        /// <summary>
        /// Continuar reads this through the property rather than the field; both give the same
        /// value, and index 0 sends "1".
        /// </summary>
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
        /// Index into four parent choices: 0 Padre, 1 Madre, 2 Ambos, and any other value,
        /// including -1, Ninguno.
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

        /// <summary>
        /// Index 0 sends fumaH=1; any other answered index sends 0.
        /// </summary>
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

        /// <summary>
        /// Required only when vigencia is true. A patient without vigencia always sends pruebaH=1,
        /// whatever this holds.
        /// </summary>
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
        /// <summary>
        /// Raised and cleared around Continuar's server calls together with SetPageState, and reset
        /// before the failed-post alert.
        /// </summary>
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
        /// Recomputed from the patient's vigencia flag on each read, without a change notification.
        /// </summary>
        public bool DHVigente
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.vigencia;
            }
        }
        /// <summary>
        /// Set to true only after LoadPage has filled all four questions.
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
    }
}
