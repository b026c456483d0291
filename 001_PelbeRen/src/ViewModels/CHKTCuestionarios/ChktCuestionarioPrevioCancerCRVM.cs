/*
 * Handles the yes/no screening question shown before the colon-cancer questionnaire. It downloads
 * the question text, shows Sí and No buttons, and sends the chosen answer to the server. The
 * constructor logs analytics, then starts LoadPage, then calls Setup, so the commands get bound
 * while the download is pending. Either button marks the previous colon question as answered in
 * App.global, stores 1 or 0 and runs Continuar. Continuar posts the completion, sends the answer,
 * asks for a calculation, and then either ends the chain or opens the colon questionnaire.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKTCuestionarios;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    /// <summary>
    /// View model for the page. Setters announce changes using the property name as a string.
    /// </summary>
    public class ChktCuestionarioPrevioCancerCRVM : ObservableObject
    {
        private INavigation inavigation;
        private bool IsRunning_vm;
        private int edad;
        private bool CuestionariosPendientes_vm;
        private bool ContinuarVisible_vm;
        private bool SiVisible_vm;
        private bool NoVisible_vm;
        private bool MensajeCancer;
        /// <summary>
        /// The answer to the screening question: 1 for Sí, 0 for No. It becomes the
        /// cancercr_sangrado query value and decides the route in Continuar.
        /// </summary>
        private int respuesta_previoCCR_vm;

        //Mapeo de comandos para botones
        public ICommand ContinuarCommand { get; set; }
        public ICommand GuardarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        public ICommand SiCommandCR { get; set; }
        public ICommand NoCommandCR { get; set; }

        //Cuestionario localmente
        ChktCuestionario icuestionario = new ChktCuestionario();

        //Cadenas de texto que cambiarán por datos del cuestionario de servidor
        string Descripcion_vm = "";
        string bContinuarTexto_vm = "Continuar";
        string bGuardarTexto_vm = "Guardar";
        string pregunta_previoCCR_vm = "";

        //Visibilidades dentro de vista
        bool PrevioCancerColon_vm;

        //Constructor de la clase
        public ChktCuestionarioPrevioCancerCRVM(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Previo_Cancer_Prostata");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Previo_Cancer_Prostata", "Page");
            Dictionary<string, object> paramt = new Dictionary<string, object>()
            {
                { ParameterName.ItemId, 43 },
                { ParameterName.ItemName, "CHKT_Cuestionario_Previo_Cancer_Prostata" }
            };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, paramt);
            //Cargamos cuestionario del Back - Esto incluye descripciones, preguntas, y respuestas posibles
            LoadPage();
            //Hacemos un Setup de comandos
            Setup(navigation);
        }
        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            ContinuarCommand = new Command(Continuar);
            // Sí and No both run Continuar straight away; there is no separate confirm step.
            SiCommandCR = new Command(BotonSiCR);
            NoCommandCR = new Command(BotonNoCR);
            // Pushes the home page first and only then clears the stack through
            // GarbagePageCollector.
            HomePageCommand = new Command(async () => { await inavigation.PushAsync(new HomePage()); GarbagePageCollector.RemoveAllPages(navigation); });
        }
        //Descarga del cuestionario con las preguntas correspondientes
        private async Task<ChktCuestionario> CargaCuestionario(string id)
        {
            var cuestionario = await ChktServices.GetCuestionario(id);

            if (cuestionario == null)
            {
                // Holds this method until the user answers the alert. Reintentar downloads again
                // by calling this method recursively, so repeated failures prompt again, and the
                // final result completes the task.
                var reintento = new TaskCompletionSource<ChktCuestionario>();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await App.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Reintentar", "Volver"))
                    {
                        reintento.SetResult(await CargaCuestionario(id));
                    }
                    else
                    {
                        // Volver removes this page and completes with null, which makes LoadPage
                        // return early with the page still in Processing.
                        await inavigation.PopAsync();
                        reintento.SetResult(null);
                    }
                });
                // Resumes only after a successful retry or after Volver, so the caller gets either
                // a questionnaire or null.
                cuestionario = await reintento.Task;
            }
            return cuestionario;
        }
        //Cargar Pagina
        private async void LoadPage()
        {
            // The age is computed before the download and stored in edad and App.edad.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);

            //Cambiamos estado de publicación

            SetPageState(PageStateEnum.Processing);
            // Continuar records the same id as completed.
            icuestionario = await CargaCuestionario("000000000000000000000014");

            if (icuestionario == null)
            {
                return;
            }

            //De ChktCuestionario local, agarramos los datos y los cargamos en esta vista:

            Descripcion = "";
            // Only the first question's text is used, and the description is left empty.
            pregunta_previoCCR = icuestionario.data.preguntas[0].contenido;

            // Both answer buttons are shown and the continue button stays hidden, because
            // answering is what moves the flow on.
            SiVisible = true;
            NoVisible = true;
            Continuarvisible = false;

            //Cambiamos textos de botones
            CuestionariosPendientes = false;


            SetPageState(PageStateEnum.Waiting);
        }

        /// <summary>
        /// Runs from either answer button and from ContinuarCommand. Being async void, it hands
        /// control back to its caller at the first await, so the line after the call in BotonSiCR
        /// and BotonNoCR runs before the server requests finish.
        /// </summary>
        private async void Continuar()
        {
            //Quitamos visibilidades de botones del cuestionario previo


            PrevioCancerColon = false;
            PrevioCancerColon_vm = false;

            // Records questionnaire 14 as completed, timestamped with the "u" sortable pattern.
            PacienteCuestionario respuestaPrevioCCR = new PacienteCuestionario
            {
                paciente_id = App.global.paciente.getId(),
                cuestionario_id = "000000000000000000000014",
                ultimo_completado = DateTime.Now.ToString("u"),
            };

            SetPageState(PageStateEnum.Processing);
            IsRunning = true;

            await ChktServices.PostPacienteCuestionario(respuestaPrevioCCR);
            // The requests run one after another: the completion, then the answer as
            // "?cancercr_sangrado=1" or "=0", then "?calcular=1" to start the server calculation.
            await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, String.Format("?cancercr_sangrado={0}", respuesta_previoCCR_vm));
            await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?calcular=1");

            IsRunning = false;

            //Si hay riesgo 1, terminar cuestionario
            if (respuesta_previoCCR_vm == 1)
            {
                // A Sí answer ends the chain: ContinuarCuestionarios becomes false, then two
                // alerts are awaited one after the other before the result page is pushed.
                App.global.ContinuarCuestionarios = false;
                Descripcion = "No hay más cuestionarios";
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Agenda una cita con tu Médico Familiar para que te realice estudios complementarios.", "Aceptar");
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            }
            //Si no, llenar el cuestionario de cáncer de colon
            else
            {
                // A No answer goes on to the full colon-cancer questionnaire.
                await inavigation.PushAsync(new ChktCuestionarioCancerColon());
            }

            // Waiting is restored only after the navigation push completes.
            SetPageState(PageStateEnum.Waiting);

        }
        private void BotonSiCR()
        {
            // The flag is set before Continuar runs. Once it is set, ChktCuestionarioInfoBasicaVM
            // no longer routes to the colon branch. BotonNoCR does the same thing with an answer
            // of 0.
            App.global.CuestionarioCancerColonPrevio = true;
            respuesta_previoCCR_vm = 1;
            Continuar();
            PrevioCancerColon_vm = false;
        }
        private void BotonNoCR()
        {
            App.global.CuestionarioCancerColonPrevio = true;
            respuesta_previoCCR_vm = 0;
            Continuar();
            PrevioCancerColon_vm = false;
        }

        /// <summary>
        /// Same age arithmetic as the basic-information step. Example: birthday on day 15 of month
        /// 8, today day 10 of month 3, year gap 60, gives 59 years and 6 months.
        /// </summary>
        private String calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int anyos = hoy.Year - fnacimiento.Year;
            int meses;

            // si el mes es menor que el mes de cumpleaños, no ha cumplido años
            if (hoy.Month - fnacimiento.Month < 0
                || (hoy.Month - fnacimiento.Month == 0
                    && hoy.Day < fnacimiento.Day))
            {
                // Years drop by one when today's month is earlier, or it is the same month with an
                // earlier day.
                anyos--;
            }

            // meses para el cumpleaños
            meses = 12 + (hoy.Month - fnacimiento.Month);

            // una vez restados los años nos queda la cantidad de meses extra, que al sumarlos con el cumpleaños da lugar a meses de mas, por ello se restan el mes actual.
            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }

            // Keeps months in 0 to 11: on the birthday itself, 12 + 0 becomes 0.
            meses %= 12;
            string sa = (anyos == 1) ? " año " : " años ";
            string sm = (meses == 1) ? " mes " : " meses";

            edad = anyos;
            App.edad = anyos.ToString();
            return (anyos.ToString() + sa + meses.ToString() + sm);
        }


        //Public flags
        public bool Mujer
        {
            get
            {
                // Returns false instead of throwing when no patient is loaded; Hombre and
                // DHVigente use the same null check.
                return (App.global.paciente != null && App.global.paciente.sexo == "Mujer");
            }
        }


        public bool Hombre
        {
            get
            {
                return (App.global.paciente != null && App.global.paciente.sexo == "Hombre");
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
                OnPropertyChanged("Descripcion");
            }
        }


        //Visibilidades en página
        public bool PrevioCancerColon
        {
            get
            {
                return PrevioCancerColon_vm;
            }
            set
            {
                PrevioCancerColon_vm = value;
                OnPropertyChanged("PrevioCancerColon");
            }
        }

        public string pregunta_previoCCR
        {
            get
            {
                return pregunta_previoCCR_vm;
            }
            set
            {
                pregunta_previoCCR_vm = value;
                OnPropertyChanged("pregunta_previoCCR");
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

        public bool DHVigente
        {
            get
            {
                return (App.global.paciente != null && App.global.paciente.vigencia);
            }
        }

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

        /// <summary>
        /// Turned on by LoadPage once the question text is loaded, together with NoVisible.
        /// </summary>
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
    }
}
