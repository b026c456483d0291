/*
 * Runs the colorectal-cancer questionnaire screen. LoadPage fetches five questions into labels,
 * and the view binds the five answers as integers that start at -1 for unanswered. Continuar
 * refuses to proceed until all five are set. It then posts a completion record and sends the
 * answers as a cross query with calcular=1. If either call returns null, it restores the page and
 * shows an error; otherwise it clears App.global.ContinuarCuestionarios and pushes the result
 * page.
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

namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    public class ChktCuestionarioCancerColonVM : ObservableObject
    {

        /// <summary>
        /// Assigned in Setup. It is used by HomePageCommand, by the retry dialog and by the final
        /// push in Continuar.
        /// </summary>
        INavigation inavigation;

        public ICommand ContinuarCommand { set; get; }
        public ICommand GuardarCommand { set; get; }
        public ICommand HomePageCommand { get; set; }
        public ICommand ImagenPorcionesCommand { get; set; }

        private bool IsRunning_vm = false;
        private ChktCuestionario icuestionario = new ChktCuestionario();
        String Descripcion_vm = "";
        private int edad = 0;
        private string bContinuarTexto_vm = "Continuar";
        private string bGuardarTexto_vm = "Guardar";
        private bool CuestionariosPendientes_vm = false;
        private bool ContinuarVisible_vm = false;


        private string tfamiliaresCCR_vm = "";
        /// <summary>
        /// A value of -1 means the question is unanswered, and Continuar checks all five answers
        /// against it before sending anything.
        /// </summary>
        private int pfamiliaresCCR_vm = -1;
        private string tintestinoCCR_vm = "";
        private int pintestinoCCR_vm = -1;
        private string tverdurasCCR_vm = "";
        private int pverdurasCCR_vm = -1;
        private string tcarnesCCR_vm = "";
        private int pcarnesCCR_vm = -1;
        private string tbebidasCCR_vm = "";
        private int pbebidasCCR_vm = -1;

        /// <summary>
        /// The bound form is shown once LoadPage fills the labels. Continuar clears the backing
        /// field while saving and restores it when the save fails.
        /// </summary>
        private bool CancerColon_vm = false;

     
        /// <summary>
        /// As on the history page, LoadPage starts before Setup and runs only until its first
        /// await, so inavigation is assigned before the fetch result is handled.
        /// </summary>
        public ChktCuestionarioCancerColonVM(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Cancer_de_Colon");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Cancer_de_Colon", "Page");
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { ParameterName.ItemId, 37 },
                    { ParameterName.ItemName, "CHKT_Cuestionario_Cancer_de_Colon" }

                };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            LoadPage();
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            this.inavigation = navigation;
            ContinuarCommand = new Command(Continuar);

            // Opens the portions image modally. It uses the constructor argument, which is the
            // same object stored in inavigation.
            ImagenPorcionesCommand = new Command(async () =>
            {
                await navigation.PushModalAsync(new ChktImagenPorciones(navigation));
            });

            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        /// <summary>
        /// Returns null at once when the server gives nothing. The retry dialog runs afterwards,
        /// and a retry reloads the whole page through LoadPage.
        /// </summary>
        async Task<ChktCuestionario> CargaCuestionario(string id)
        {
            Task<ChktCuestionario> task = ChktServices.GetCuestionario(id);
            ChktCuestionario cuestionario = await task;
            if (cuestionario == null)
            {
                // The dialog is posted to the main thread after null has already been returned.
                // Retry reruns LoadPage, and Volver pops this page.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        "CHKT En línea",
                        "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.",
                        "Reintentar", "Volver"))
                    {
                        LoadPage();
                    }
                    else
                    {
                        await inavigation.PopAsync();
                    }
                });
            }
            return cuestionario;
        }

        async void LoadPage()
        {
            // Only the side effects of this call are used, which set edad and App.edad; this
            // page's cross query does not send the age.
            calcularEdad(App.global.paciente.fecha_nacimiento, System.DateTime.Now);

            SetPageState(AppEnumerators.PageStateEnum.Processing);
            //Cargar Cuestionario
            icuestionario = await CargaCuestionario("000000000000000000000013");
            // When the fetch fails, the page stays in Processing and the form stays hidden until
            // the retry dialog reloads it or leaves the page.
            if (icuestionario == null)
            {
                return;
            }

            Descripcion = icuestionario.data.descripcion;

            // The questions are taken by position, 0 to 4: relatives, intestinal diagnosis,
            // vegetables, meats and drinks. The list must hold at least five items or this throws.
            tfamiliaresCCR = icuestionario.data.preguntas[0].contenido;
            tintestinoCCR = icuestionario.data.preguntas[1].contenido;
            tverdurasCCR = icuestionario.data.preguntas[2].contenido;
            tcarnesCCR = icuestionario.data.preguntas[3].contenido;
            tbebidasCCR = icuestionario.data.preguntas[4].contenido;

            CancerColon = true;
            Continuarvisible = true;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        async void Continuar()
        {

            // A single unanswered question blocks the submit with an alert, so no server call is
            // made and the page state stays unchanged.
            if (pbebidasCCR == -1 ||
                pcarnesCCR == -1 ||
                pintestinoCCR == -1 ||
                pfamiliaresCCR == -1 ||
                pverdurasCCR == -1)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        "CHKT En Línea",
                        "Conteste todas las preguntas",
                        "Aceptar");
                return;
            }

            // This writes the backing field directly, so no change notification is raised for
            // CancerColon here.
            CancerColon_vm = false;

            PacienteCuestionario pc = new PacienteCuestionario
            {
                paciente_id = App.global.paciente.getId(),
                cuestionario_id = "000000000000000000000013",
                ultimo_completado = System.DateTime.Now.ToString("u")
            };
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;
            Task<ChktPacienteCuestionario> tpc = ChktServices.PostPacienteCuestionario(pc);
            // The result is kept so it can be checked for null together with the cross result
            // below.
            ChktPacienteCuestionario rpc = await tpc;
            //Cruzar
            String parameters = string.Format("?cancercr_alcohol={0}&cancercr_carnes={1}&cancercr_diagnosticado={2}&cancercr_familiares={3}&cancercr_verduras={4}&calcular=1",
                pbebidasCCR, pcarnesCCR, pintestinoCCR, pfamiliaresCCR, pverdurasCCR);
            Task<BaseCruce> tbc = ChktServices.GetCruceResponses(
                    App.global.paciente.getId(),
                    App.global.paciente.base_cruce.id,
                    parameters);
            BaseCruce rbc = await tbc;
            IsRunning = false;
            // A null from either call counts as a failed save. The form flag and the Waiting state
            // are restored so the user can press Continuar again.
            if (rpc == null || rbc == null)
            {
                CancerColon_vm = true;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        "CHKT En Línea",
                        "No se pudieron guardar sus respuestas. Verifique su conexión a internet o intente más tarde.",
                        "Aceptar");
                return;
            }

            // Clearing ContinuarCuestionarios marks the questionnaire sequence as finished in the
            // shared App.global state.
            App.global.ContinuarCuestionarios = false;

            Descripcion = "No hay más cuestionarios";

            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        "CHKT En Línea",
                        "Sus respuestas se han almacenado correctamente.",
                        "Aceptar");
            // The result page is pushed only after the user has dismissed the success alert.
            await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
        }

        /// <summary>
        /// This is the same arithmetic as on the history page: born on day 20 of month 5, today day
        /// 10 of month 3, with a year difference of 24, gives 23 years and 9 months.
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int subanio = hoy.Year - fnacimiento.Year;
            int submes = hoy.Month - fnacimiento.Month;
            if (submes < 0 || (submes == 0 && hoy.Day < fnacimiento.Day))
                subanio--;
            submes = 12 + submes;
            if (hoy.Day < fnacimiento.Day)
                submes = submes - 1;
            submes = submes % 12;
            String txta1 = (subanio == 1) ? " año " : " años ";
            String txtm1 = (submes == 1) ? " mes " : " meses";
            edad = subanio;
            App.edad = subanio.ToString();
            return subanio.ToString() + txta1 + submes.ToString() + txtm1;
        }

        public bool Mujer
        {
            get
            {
                return App.global.paciente != null ? App.global.paciente.sexo == "Mujer" : false;
            }
        }

        public bool Hombre
        {
            get
            {
                return App.global.paciente != null ? App.global.paciente.sexo == "Hombre" : false;
            }
        }

        public String Descripcion
        {
            get { return Descripcion_vm; }
            set { Descripcion_vm = value; OnPropertyChanged("Descripcion"); }
        }

        public bool CancerColon
        {
            get { return CancerColon_vm; }
            set { CancerColon_vm = value; OnPropertyChanged("CancerColon"); }
        }

        public string tfamiliaresCCR
        {
            get { return tfamiliaresCCR_vm; }
            set { tfamiliaresCCR_vm = value; OnPropertyChanged("tfamiliaresCCR"); }
        }
        /// <summary>
        /// Each p* property is set from the view's answer binding. It raises no validation of its
        /// own, so any integer other than -1 counts as answered.
        /// </summary>
        public int pfamiliaresCCR
        {
            get { return pfamiliaresCCR_vm; }
            set { pfamiliaresCCR_vm = value; OnPropertyChanged("pfamiliaresCCR"); }
        }

        public string tintestinoCCR
        {
            get { return tintestinoCCR_vm; }
            set { tintestinoCCR_vm = value; OnPropertyChanged("tintestinoCCR"); }
        }
        public int pintestinoCCR
        {
            get { return pintestinoCCR_vm; }
            set { pintestinoCCR_vm = value; OnPropertyChanged("pintestinoCCR"); }
        }

        public string tverdurasCCR
        {
            get { return tverdurasCCR_vm; }
            set { tverdurasCCR_vm = value; OnPropertyChanged("tverdurasCCR"); }
        }
        public int pverdurasCCR
        {
            get { return pverdurasCCR_vm; }
            set { pverdurasCCR_vm = value; OnPropertyChanged("pverdurasCCR"); }
        }

        public string tcarnesCCR
        {
            get { return tcarnesCCR_vm; }
            set { tcarnesCCR_vm = value; OnPropertyChanged("tcarnesCCR"); }
        }
        public int pcarnesCCR
        {
            get { return pcarnesCCR_vm; }
            set { pcarnesCCR_vm = value; OnPropertyChanged("pcarnesCCR"); }
        }

        public string tbebidasCCR
        {
            get { return tbebidasCCR_vm; }
            set { tbebidasCCR_vm = value; OnPropertyChanged("tbebidasCCR"); }
        }
        public int pbebidasCCR
        {
            get { return pbebidasCCR_vm; }
            set { pbebidasCCR_vm = value; OnPropertyChanged("pbebidasCCR"); }
        }


        public string bContinuarTexto
        {
            get { return bContinuarTexto_vm; }
            set { bContinuarTexto_vm = value; OnPropertyChanged("bContinuarTexto"); }
        }

        public string bGuardarTexto
        {
            get { return bGuardarTexto_vm; }
            set { bGuardarTexto_vm = value; OnPropertyChanged("bGuardarTexto"); }
        }

        public bool CuestionariosPendientes
        {
            get { return CuestionariosPendientes_vm; }
            set
            {
                CuestionariosPendientes_vm = value;
                OnPropertyChanged("CuestionariosPendientes");
            }
        }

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
        /// DHVigente returns the patient's vigencia flag, or false when no patient is loaded.
        /// </summary>
        public bool DHVigente
        {
            get
            {
                return App.global.paciente != null ? App.global.paciente.vigencia : false;
            }
        }

        public bool Continuarvisible
        {
            get { return ContinuarVisible_vm; }
            set
            {
                ContinuarVisible_vm = value;
                OnPropertyChanged("Continuarvisible");
            }
        }
    }
}
