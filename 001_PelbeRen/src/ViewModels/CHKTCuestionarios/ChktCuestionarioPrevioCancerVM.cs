/*
 * Asks the single Sí/No question that comes before a sex-specific follow-up questionnaire and
 * records the answer. LoadPage computes the age into edad and loads the questionnaire whose id
 * depends on the patient's sex, showing its first question. BotonSi and BotonNo store the answer
 * in respuestaPrevio and set App.global flags. They then either call Continuar and push
 * ChktCuestionarioCancerProstata or ChktCuestionarioCancerMama, or, for younger patients answering
 * No, call MensajeCancer. MensajeCancer posts default zero answers and routes to
 * ChktCuestionarioPrevioCancerCR or the result page. Continuar navigates by itself only for a
 * woman who answered Sí.
 */
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using PelbeRen.Entities;
using PelbeRen.Pages;
using System.Windows.Input;
using PelbeRen.Classes;
using System.Threading.Tasks;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using PelbeRen.Interfaces;
using PelbeRen.Pages.CHKTCuestionarios;
using Xamarin.Forms.Xaml;

namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    public class ChktCuestionarioPrevioCancerVM : ObservableObject
    {
        #region Properties
        public ICommand ContinuarCommand { get; set; }
        public ICommand GuardarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        public ICommand SiCommand { get; set; }
        public ICommand NoCommand { get; set; }
        #endregion

        #region Attributes

        private INavigation inavigation;
        private ChktCuestionario icuestionario = new ChktCuestionario();

        private bool IsRunning_vm;
        private string Descripcion_vm = "";
        private string bContinuarTexto_vm = "Continuar";
        private string bGuardarTexto_vm = "Guardar";
        /// <summary>
        /// Whole years from calcularEdad, set when the page is built and read by the age bands in
        /// BotonNo, Continuar and MensajeCancer.
        /// </summary>
        private int edad;
        private bool CuestionariosPendientes_vm;
        private bool ContinuarVisible_vm;
        private string pregunta_vm = "";
        private bool SiVisible_vm;
        private bool NoVisible_vm;
        /// <summary>
        /// 1 for Sí, 0 for No; set by BotonSi and BotonNo before Continuar or MensajeCancer reads
        /// it, and sent as the query value to GetCruceResponses.
        /// </summary>
        private int respuestaPrevio;
        private bool previocancer_vm;
        #endregion Attributes

        #region Constructor
        public ChktCuestionarioPrevioCancerVM(INavigation navigation)
        {

            IAnalyticsService analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("CHKT_Cuestionario_Previo_Cancer_Mama");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Previo_Cancer_Mama", "Page");
            var data = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 44 },
                { ParameterName.ItemName, "CHKT_Cuestionario_Previo_Cancer_Mama" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, data);

            // LoadPage is async void and not awaited, so the age is set at once and the
            // questionnaire arrives later. Setup runs when LoadPage reaches its first await, so
            // inavigation, which the Volver path of CargaCuestionario pops with, is assigned by
            // then.
            LoadPage();
            Setup(navigation);
        }
        #endregion

        #region Methods
        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            ContinuarCommand = new Command(Continuar);
            SiCommand = new Command(BotonSi);
            NoCommand = new Command(BotonNo);

            // RemoveAllPages receives the constructor's navigation, the same object stored in
            // inavigation, and runs after the home page push completes.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        /// <summary>
        /// When loading fails, waits for the retry-or-back alert: a retry returns the reloaded
        /// questionnaire, "Volver" pops the page and returns null.
        /// </summary>
        private async Task<ChktCuestionario> CargaCuestionario(string id)
        {
            ChktCuestionario cuestionario = await ChktServices.GetCuestionario(id);
            if (cuestionario == null)
            {
                // The alert runs on the main thread, so this TaskCompletionSource carries the
                // choice back to the await below. A retry calls CargaCuestionario recursively,
                // giving one more alert per failed attempt until a load succeeds or the user
                // leaves.
                var reintento = new TaskCompletionSource<ChktCuestionario>();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Reintentar", "Volver"))
                    {
                        reintento.SetResult(await CargaCuestionario(id));
                    }
                    else
                    {
                        await inavigation.PopAsync();
                        reintento.SetResult(null);
                    }

                });
                cuestionario = await reintento.Task;
            }
            return cuestionario;
        }
        /// <summary>
        /// Leaves the page in Processing while loading; when CargaCuestionario returns null the
        /// page has already been popped, so it returns without touching the bindings.
        /// </summary>
        private async void LoadPage()
        {

            //Usa la fecha de la variable global de nacimiento, en caso de que el paciente sea nuevo se calcula la edad
            calcularEdad(App.global.paciente.fecha_nacimiento, System.DateTime.Now);


            SetPageState(AppEnumerators.PageStateEnum.Processing);

            // LoadPage tests for "Mujer" while Continuar, BotonSi and BotonNo test for "Hombre",
            // so a sex value that is neither takes the else branch in each.
            if (App.global.paciente.sexo == "Mujer")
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
            Descripcion = "";
            // Assumes the questionnaire has at least one question; only the first is shown,
            // answered with the Sí and No buttons while Continuar stays hidden.
            pregunta = icuestionario.data.preguntas[0].contenido;
            SiVisible = true;
            NoVisible = true;
            Continuarvisible = false;
            CuestionariosPendientes = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);

        }


        /// <summary>
        /// Posts a completion record stamped with the current time under this sex's questionnaire
        /// id, then sends respuestaPrevio through GetCruceResponses under a parameter name that
        /// depends on sex. IsRunning is true only while those two calls are in flight.
        /// </summary>
        async void Continuar()
        {
            PrevioCancer = false;
            previocancer_vm = false;

            PacienteCuestionario encuesta = new PacienteCuestionario();
            encuesta.paciente_id = App.global.paciente.getId();

            if (App.global.paciente.sexo == "Hombre")
            {
                encuesta.cuestionario_id = "000000000000000000000010";
                encuesta.ultimo_completado = DateTime.Now.ToString("u");
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                IsRunning = true;
                await ChktServices.PostPacienteCuestionario(encuesta);
                await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, $"?familiaresCPR={respuestaPrevio}");
                IsRunning = false;

            }
            else
            {
                encuesta.cuestionario_id = "000000000000000000000008";
                encuesta.ultimo_completado = DateTime.Now.ToString("u");
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                IsRunning = true;
                await ChktServices.PostPacienteCuestionario(encuesta);
                await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, $"?bolitaCMA={respuestaPrevio}");
                IsRunning = false;

                // Only a woman answering Sí is routed from here, after the advice alert; in every
                // other case BotonSi or BotonNo pushes the next page.
                if (respuestaPrevio == 1)
                {
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Acude con tu médico familiar, para que te realice una exploración clínica y estudios complementarios.", "Aceptar");


                    // While App.global.CuestionarioCancerColonPrevio is false, ages 50 to 74
                    // inclusive go to ChktCuestionarioPrevioCancerCR. Any other age ends the run
                    // with ContinuarCuestionarios false and the result page opened with false.
                    // Example: a woman of 60 gets the screening, a woman of 45 gets the result
                    // page.
                    if (!App.global.CuestionarioCancerColonPrevio)
                    {
                        if ((edad >= 50) && (edad <= 74))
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
            }

            // Reached on every path, after any push above, to return the page state to Waiting.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);


        }

        /// <summary>
        /// Continuar is async void and not awaited, so for a man the prostate questionnaire is
        /// pushed as soon as Continuar reaches its first await, while its post and
        /// GetCruceResponses calls are still running.
        /// </summary>
        async void BotonSi()
        {
            // The answer is set before Continuar reads it, for men and women alike.
            if (App.global.paciente.sexo == "Hombre")
            {
                App.global.CuestionarioCancerProstataPrevio = true;
                respuestaPrevio = 1;
                Continuar();
                await inavigation.PushAsync(new ChktCuestionarioCancerProstata());
            }
            else
            {
                respuestaPrevio = 1;
                previocancer_vm = false;
                Continuar();
                // For a woman these flags are set after Continuar has started, and Continuar
                // itself does the navigation.
                App.global.CuestionarioCancerProstataPrevio = true;
                App.global.CuestionarioCancerMamaPrevio = true;
            }
            respuestaPrevio = 1;
            previocancer_vm = false;
        }
        /// <summary>
        /// Splits No answers by sex and age: men 20 to 44 and women 20 to 39 go to MensajeCancer
        /// and skip the full questionnaire, and everyone else posts the No through Continuar and
        /// gets the full questionnaire. Example: a man of 45 falls outside 20 to 44, so Continuar
        /// sends familiaresCPR=0 and ChktCuestionarioCancerProstata opens; a woman of 19 likewise
        /// gets ChktCuestionarioCancerMama.
        /// </summary>
        async void BotonNo()
        {
            if (App.global.paciente.sexo == "Hombre")
            {
                if (edad >= 20 && edad < 45)
                {
                    respuestaPrevio = 0;
                    previocancer_vm = false;
                    MensajeCancer();
                    App.global.CuestionarioCancerProstataPrevio = true;
                    App.global.CuestionarioCancerMamaPrevio = true;
                }
                else
                {
                    App.global.CuestionarioCancerProstataPrevio = true;
                    respuestaPrevio = 0;
                    Continuar();
                    await inavigation.PushAsync(new ChktCuestionarioCancerProstata());
                }
            }
            else
            {
                if (edad >= 20 && edad < 40)
                {
                    respuestaPrevio = 0;
                    previocancer_vm = false;
                    App.global.CuestionarioCancerProstataPrevio = true;
                    App.global.CuestionarioCancerMamaPrevio = true;
                    MensajeCancer();
                }
                else
                {
                    respuestaPrevio = 0;
                    App.global.CuestionarioCancerMamaPrevio = true;
                    Continuar();
                    await inavigation.PushAsync(new ChktCuestionarioCancerMama());
                }
            }
            previocancer_vm = false;
        }


        /// <summary>
        /// Same computation as in ChktMensajeCuestionariosPageViewModel, setting edad and App.edad
        /// as a side effect. Example: year difference 30, birth month 3 day 15, today month 8 day
        /// 2. The month difference 5 keeps 30 years, 5 + 12 = 17, minus 1 for the earlier day gives
        /// 16, and 16 % 12 yields "30 años 4 meses".
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int anios = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;
            if ((meses < 0) || (meses == 0) && (hoy.Day < fnacimiento.Day))
            {
                anios--;
            }
            meses = 12 + meses;
            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }
            meses %= 12;



            //Label de edad de la página
            string L1, L2;
            //Establecer texto singular o plural de acuerdo con el resultado de cálculo 
            L1 = (anios == 1) ? " año " : " años ";
            L2 = (meses == 1) ? " mes " : " meses";
            edad = anios;
            App.edad = anios.ToString();
            return (anios.ToString() + L1 + meses.ToString() + L2);
        }
        /// <summary>
        /// Records a No without showing the full questionnaire. A man aged 40 to 45 gets completion
        /// records for both ids of his branch, with every answer sent as 0 and calcular=1. A woman
        /// under 69 gets the same for both ids of hers, and other ages post nothing. Example: a man
        /// of 42 posts both records, while a man of 30 posts none and goes straight to routing.
        /// </summary>
        private async void MensajeCancer()
        {
            if (App.global.paciente.sexo == "Hombre")
            {
                if (edad >= 40 && edad <= 45)
                {
                    PacienteCuestionario pc_CMA = new PacienteCuestionario();
                    pc_CMA.paciente_id = App.global.paciente.getId();
                    pc_CMA.cuestionario_id = "000000000000000000000010";
                    pc_CMA.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(pc_CMA);
                    await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, $"?familiaresCPR=0");

                    PacienteCuestionario pc_CPR = new PacienteCuestionario();
                    pc_CPR.paciente_id = App.global.paciente.getId();
                    pc_CPR.cuestionario_id = "000000000000000000000011";
                    pc_CPR.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(pc_CPR);
                    await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, $"?vaciarCPR=0&horasCPR=0&noconstanteCPR=0&demorarCPR=0&urinarioCPR=0&esfuerzoCPR=0&levantadoCPR=0&calcular=1");
                    IsRunning = false;
                }
            }
            else
            {
                if (App.global.paciente.sexo == "Mujer" && edad < 69)
                {
                    PacienteCuestionario pc_CMA = new PacienteCuestionario();
                    pc_CMA.paciente_id = App.global.paciente.getId();
                    pc_CMA.cuestionario_id = "000000000000000000000008";
                    pc_CMA.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(pc_CMA);
                    await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, $"?bolitaCMA=0");
                    //Registra respuesta al segundo cuestionario de cáncer
                    PacienteCuestionario pc_CMA2 = new PacienteCuestionario();
                    pc_CMA2.paciente_id = App.global.paciente.getId();
                    pc_CMA2.cuestionario_id = "000000000000000000000009";
                    pc_CMA2.ultimo_completado = DateTime.Now.ToString("u");
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    IsRunning = true;
                    await ChktServices.PostPacienteCuestionario(pc_CMA2);
                    await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, $"?familiaresCMA=0&estudiosCMA=0&mastografiaCMA=0&menstruacionCMA=0&hormonasCMA=0&calcular=1");
                    IsRunning = false;
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);

                }
            }

            // Routes like Continuar's Sí branch, except that when CuestionarioCancerColonPrevio is
            // already true the result page gets true. Its second argument is respuestaPrevio == 1,
            // which BotonNo has just set to 0.
            if (!App.global.CuestionarioCancerColonPrevio)
            {
                if ((edad >= 50) && (edad <= 74))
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
                await inavigation.PushAsync(new ChktMensajeResultadoPage(true, respuestaPrevio == 1 ? true : false));
            }

            SetPageState(AppEnumerators.PageStateEnum.Waiting);

        }
        #endregion
        #region Properties
        /// <summary>
        /// Mujer, Hombre and DHVigente read App.global.paciente on every get and raise no change
        /// notification; each is false when there is no patient.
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
        public string Descripcion
        {
            get
            {
                return Descripcion_vm;
            }
            set
            {
                Descripcion_vm = value;
                OnPropertyChanged(nameof(Descripcion));
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged, but the handlers above that assign previocancer_vm
        /// directly change the value without notifying bindings.
        /// </summary>
        public bool PrevioCancer
        {
            get
            {
                return previocancer_vm;
            }
            set
            {
                previocancer_vm = value;
                OnPropertyChanged(nameof(PrevioCancer));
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
                OnPropertyChanged(nameof(pregunta));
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
                OnPropertyChanged(nameof(bContinuarTexto));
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
                OnPropertyChanged(nameof(bGuardarTexto));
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
                OnPropertyChanged(nameof(CuestionariosPendientes));
            }
        }
        /// <summary>
        /// Busy flag that Continuar and MensajeCancer set around their server calls.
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
                OnPropertyChanged(nameof(IsRunning));
            }
        }

        public bool DHVigente
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.vigencia;
            }
        }

        /// <summary>
        /// Continuarvisible, SiVisible and NoVisible are set once in LoadPage: Sí and No shown,
        /// Continuar hidden.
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
                OnPropertyChanged(nameof(Continuarvisible));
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
                OnPropertyChanged(nameof(SiVisible));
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
                OnPropertyChanged(nameof(NoVisible));
            }
        }
        #endregion

    }
}
