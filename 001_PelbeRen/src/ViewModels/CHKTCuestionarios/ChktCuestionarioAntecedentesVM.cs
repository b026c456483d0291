/*
 * Runs the medical-history checklist screen. On construction it logs analytics and loads a
 * questionnaire from the server, whose first seven questions fill the condition labels. Continuar
 * then merges the ticked boxes with the patient's stored base_cruce flags into App.global, posts a
 * completion record, requests a cross calculation and pushes the next page. The setters of
 * sNinguna and the six condition flags keep "none" exclusive with the others. LoadPage also runs
 * calcularEdad, which puts the age into App.edad, the value Continuar's cross query sends.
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
    /// <summary>
    /// Bindable state for the checklist. Each t* property holds a question label from the server
    /// and each s* property holds a tick box. Continuar reads the s* values and writes their
    /// results into App.global, where later pages can read them.
    /// </summary>
    public class ChktCuestionarioAntecedentesVM : ObservableObject
    {

        /// <summary>
        /// Assigned in Setup. It is read by HomePageCommand, by the Volver branch of the retry
        /// dialog and by both pushes in Continuar.
        /// </summary>
        INavigation inavigation;

        public ICommand ContinuarCommand { set; get; }
        public ICommand GuardarCommand { set; get; }
        public ICommand HomePageCommand { get; set; }

        private bool IsRunning_vm = false;
        /// <summary>
        /// Whole years from the last calcularEdad call. The same number is also stored as a string
        /// in App.edad, which is the copy the cross query uses.
        /// </summary>
        private int edad = 0;
        private bool CuestionariosPendientes_vm = false;

        private ChktCuestionario icuestionario = new ChktCuestionario();
        String Descripcion_vm = "";
        private string bContinuarTexto_vm = "Continuar";
        private string bGuardarTexto_vm = "Guardar";

        private string tDiabetes_vm = "";
        private string tHipertension_vm = "";
        private string tProstata_vm = "";
        private string tMama_vm = "";
        private string tCervix_vm = "";
        private string tColonrecto_vm = "";
        private string tNinguna_vm = "";

        private bool ContinuarVisible_vm = false;
        private bool SiVisible_vm = false;
        private bool NoVisible_vm = false;


        /// <summary>
        /// Starts true, so the page opens with "none" ticked and every condition cleared. After
        /// that, only the property setters keep the boxes exclusive.
        /// </summary>
        private bool sNinguna_vm = true;
        private bool sDiabetes_vm = false;
        private bool sHipertension_vm = false;
        private bool sProstata_vm = false;
        private bool sMama_vm = false;
        private bool sCervix_vm = false;
        private bool sColonrecto_vm = false;
        private bool antecedentes_vm = true;
        private bool MensajeCancer = false;

        /// <summary>
        /// LoadPage is async void and is started before Setup, so it runs only up to its first
        /// await before Setup assigns inavigation and the commands. The constructor never waits for
        /// the questionnaire to arrive.
        /// </summary>
        public ChktCuestionarioAntecedentesVM(INavigation navigation)
        {
            // DependencyService.Get returns null when no implementation is registered, and the
            // null-conditional call then skips this log entry.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Antecedentes");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Antecedentes", "Page");
            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { ParameterName.ItemId, 36 },
                    { ParameterName.ItemName, "CHKT_Cuestionario_Antecedentes" }

                };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            LoadPage();
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            this.inavigation = navigation;


            ContinuarCommand = new Command(Continuar);
            // Pushes HomePage first and only then passes the navigation stack to
            // GarbagePageCollector, so the new page is already on the stack when that helper runs.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        /// <summary>
        /// Returns null at once when the server gives nothing. The retry dialog runs later on the
        /// main thread, and a retry reloads the whole page through LoadPage, so the caller must
        /// handle null itself.
        /// </summary>
        async Task<ChktCuestionario> CargaCuestionario(string id)
        {
            Task<ChktCuestionario> task = ChktServices.GetCuestionario(id);
            ChktCuestionario cuestionario = await task;
            if (cuestionario == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                        "CHKT En línea",
                        "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.",
                        "Reintentar", "Volver"))
                    {
                        // Retry reruns all of LoadPage, including the age calculation and the
                        // Processing state, rather than only the fetch.
                        LoadPage();
                    }
                    else
                    {
                        // Volver leaves the checklist by popping this page off the stack.
                        await inavigation.PopAsync();
                    }
                });
            }
            return cuestionario;
        }

        async void LoadPage()
        {

            // The age text that comes back is discarded; the call matters only because it stores
            // the age in edad and App.edad.
            calcularEdad(App.global.paciente.fecha_nacimiento, System.DateTime.Now);

            // The page stays in Processing until the labels are filled. If the fetch fails, the
            // early return below leaves it there while the retry dialog is showing.
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;
            //Cargar Cuestionario
            icuestionario = await CargaCuestionario("000000000000000000000002");
            if (icuestionario == null)
            {
                return;
            }

            IsRunning = false;
            Descripcion = icuestionario.data.descripcion;
            // Questions are taken by fixed position: 0 diabetes, 1 hypertension, 2 prostate, 3
            // breast, 4 cervix, 5 colorectal, 6 none. The list must hold at least 7 items or this throws.
            tDiabetes = icuestionario.data.preguntas[0].contenido;
            tHipertension = icuestionario.data.preguntas[1].contenido;
            tProstata = icuestionario.data.preguntas[2].contenido;
            tMama = icuestionario.data.preguntas[3].contenido;
            tCervix = icuestionario.data.preguntas[4].contenido;
            tColonrecto = icuestionario.data.preguntas[5].contenido;
            tNinguna = icuestionario.data.preguntas[6].contenido;


            // The Continuar button is shown only after every label has been assigned, so it cannot
            // be pressed before the questionnaire has loaded.
            Continuarvisible = true;

            SetPageState(AppEnumerators.PageStateEnum.Waiting);

        }

        async void Continuar()
        {
            // Each condition block follows one pattern. The flag is true if its box is ticked or
            // base_cruce already holds "1", and a true flag writes "1" back, so answers only add
            // risk. For example, with sDiabetes false and t equal to "1", pRiesgoAltoDiabetes is
            // true and t stays "1".
            App.global.pRiesgoAltoDiabetes = (sDiabetes == true || App.global.paciente.base_cruce.t == "1");
            App.global.paciente.base_cruce.t = App.global.pRiesgoAltoDiabetes ? "1" : App.global.paciente.base_cruce.t;
            // This flag also ORs in its own previous value, so once it is true it stays true
            // across visits to the checklist.
            App.global.CuestionarioDiabetesPrevio = (sDiabetes == true || App.global.paciente.base_cruce.t == "1" || App.global.CuestionarioDiabetesPrevio);
            App.global.sel_Diabetes = sDiabetes;

            // The hypertension block uses the same merge rule, with riesgo_presionalta as its
            // stored base_cruce flag.
            App.global.pRiesgoAltoHipertension = (sHipertension == true || App.global.paciente.base_cruce.riesgo_presionalta == "1");
            App.global.paciente.base_cruce.riesgo_presionalta = App.global.pRiesgoAltoHipertension ? "1" : App.global.paciente.base_cruce.riesgo_presionalta;
            App.global.CuestionarioHipertensionPrevio = (sHipertension == true || App.global.paciente.base_cruce.riesgo_presionalta == "1" || App.global.CuestionarioHipertensionPrevio);
            App.global.sel_Hipertension = sHipertension;

            App.global.iCancerMama = (sMama == true || App.global.paciente.base_cruce.ind_cancer_mama == "1");
            App.global.paciente.base_cruce.ind_cancer_mama = App.global.iCancerMama ? "1" : App.global.paciente.base_cruce.ind_cancer_mama;
            // This line reads CuestionarioCancerMama before the next line updates it. Both
            // expressions are therefore identical, and the two flags end with the same value.
            App.global.CuestionarioCancerMamaPrevio = (sMama == true || App.global.paciente.base_cruce.ind_cancer_mama == "1" || App.global.CuestionarioCancerMama);
            App.global.CuestionarioCancerMama = (sMama == true || App.global.paciente.base_cruce.ind_cancer_mama == "1" || App.global.CuestionarioCancerMama);
            App.global.sel_CancerMama = sMama;

            // The prostate block follows the same pattern as breast cancer, and both of its flags
            // end equal for the same reason.
            App.global.iCancerProstata = (sProstata == true || App.global.paciente.base_cruce.ind_cancer_prostata == "1");
            App.global.paciente.base_cruce.ind_cancer_prostata = App.global.iCancerProstata ? "1" : App.global.paciente.base_cruce.ind_cancer_prostata;
            App.global.CuestionarioCancerProstataPrevio = (sProstata == true || App.global.paciente.base_cruce.ind_cancer_prostata == "1" || App.global.CuestionarioCancerProstata);
            App.global.CuestionarioCancerProstata = (sProstata == true || App.global.paciente.base_cruce.ind_cancer_prostata == "1" || App.global.CuestionarioCancerProstata);
            App.global.sel_CancerProstata = sProstata;

            // The colorectal block uses ind_cancer_cr. The cervix box has no matching App.global
            // flag in this method and only counts in the check that at least one box is ticked.
            App.global.iCancerColon = (sColonrecto == true || App.global.paciente.base_cruce.ind_cancer_cr == "1");
            App.global.paciente.base_cruce.ind_cancer_cr = App.global.iCancerColon ? "1" : App.global.paciente.base_cruce.ind_cancer_cr;
            App.global.CuestionarioCancerColonPrevio = (sColonrecto == true || App.global.paciente.base_cruce.ind_cancer_cr == "1" || App.global.CuestionarioCancerColon);
            App.global.CuestionarioCancerColon = (sColonrecto == true || App.global.paciente.base_cruce.ind_cancer_cr == "1" || App.global.CuestionarioCancerColon);
            App.global.sel_CancerColon = sColonrecto;

            // The questionnaire id must match the one LoadPage fetched. The "u" format writes the
            // time as year-month-day hours:minutes:seconds followed by a Z.
            PacienteCuestionario pc = new PacienteCuestionario
            {
                paciente_id = App.global.paciente.getId(),
                cuestionario_id = "000000000000000000000002",
                ultimo_completado = System.DateTime.Now.ToString("u")
            };
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;
            // The returned record is never read, so the flow goes on to the cross request whatever
            // the post returns.
            Task<ChktPacienteCuestionario> tpc = ChktServices.PostPacienteCuestionario(pc);
            await tpc;
            //Cruzar
            String parameters = string.Format("?calcular=0&sexo={0}&edad={1}&diabetes={2}&hipertension={3}&cancermama={4}&cancerprostata={5}",
                App.global.paciente.sexo, App.edad, App.global.pRiesgoAltoDiabetes, App.global.pRiesgoAltoHipertension,
                App.global.iCancerMama, App.global.iCancerProstata);
            Task<BaseCruce> tbc = ChktServices.GetCruceResponses(
                    App.global.paciente.getId(),
                    App.global.paciente.base_cruce.id,
                    parameters);
            // The BaseCruce result is not used here; the choice of page below depends only on the
            // App.global flags set above.
            await tbc;
            IsRunning = false;

            // This passes when any box is ticked. Because the setters keep "none" exclusive, it
            // fails only when every box has been cleared.
            if (sNinguna || sMama || sProstata || sHipertension || sCervix || sColonrecto || sDiabetes)
            {
                // The result page opens only when diabetes, hypertension and colorectal are all
                // flagged and at least one of breast or prostate is flagged. If colorectal is
                // missing, for example, the basic-information page opens instead.
                if (App.global.pRiesgoAltoDiabetes == true && App.global.pRiesgoAltoHipertension == true &&
                 (App.global.iCancerMama == true || App.global.iCancerProstata == true) && App.global.iCancerColon == true)
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
                else
                {
                    // Antecedentes is cleared just before the basic-information page is pushed;
                    // the result-page branch leaves it unchanged.
                    Antecedentes = false;

                    await inavigation.PushAsync(new ChktCuestionarioInfoBasica());
                }

                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            else
            {
                Utils.ShowMessage("Elige al menos una opción.");

                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }

        }

        /// <summary>
        /// Worked example: born on day 20 of month 5, today is day 10 of month 3, with a year
        /// difference of 24. The month difference is -2, so the years drop to 23. The months become
        /// 10, then 9 because day 10 is before day 20, and 9 % 12 is 9, giving "23 años 9 meses".
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int subanio = hoy.Year - fnacimiento.Year;
            int submes = hoy.Month - fnacimiento.Month;
            if (submes < 0 || (submes == 0 && hoy.Day < fnacimiento.Day))
                subanio--;
            // Adding 12 and then taking % 12 turns a negative month difference into its complement
            // and maps 12 back to 0.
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

        /// <summary>
        /// Mujer and Hombre compare sexo against exact strings, and both return false when there is
        /// no patient.
        /// </summary>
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

        public bool Antecedentes
        {
            get { return antecedentes_vm; }
            set { antecedentes_vm = value; OnPropertyChanged("Antecedentes"); }
        }

        public string tDiabetes
        {
            get { return tDiabetes_vm; }
            set { tDiabetes_vm = value; OnPropertyChanged("tDiabetes"); }
        }
        /// <summary>
        /// Ticking this box clears sNinguna, and unticking it leaves the other boxes alone. The
        /// same rule holds for the other five condition setters.
        /// </summary>
        public bool sDiabetes
        {
            get { return sDiabetes_vm; }
            set { sDiabetes_vm = value; if (sDiabetes_vm) { sNinguna = false; } OnPropertyChanged("sDiabetes"); }
        }

        public string tHipertension
        {
            get { return tHipertension_vm; }
            set { tHipertension_vm = value; OnPropertyChanged("tHipertension"); }
        }
        public bool sHipertension
        {
            get { return sHipertension_vm; }
            set { sHipertension_vm = value; if (sHipertension_vm) { sNinguna = false; } OnPropertyChanged("sHipertension"); }
        }

        public string tProstata
        {
            get { return tProstata_vm; }
            set { tProstata_vm = value; OnPropertyChanged("tProstata"); }
        }
        public bool sProstata
        {
            get { return sProstata_vm; }
            set { sProstata_vm = value; if (sProstata_vm) { sNinguna = false; } OnPropertyChanged("sProstata"); }
        }

        public string tMama
        {
            get { return tMama_vm; }
            set { tMama_vm = value; OnPropertyChanged("tMama"); }
        }
        public bool sMama
        {
            get { return sMama_vm; }
            set { sMama_vm = value; if (sMama_vm) { sNinguna = false; } OnPropertyChanged("sMama"); }
        }

        public string tCervix
        {
            get { return tCervix_vm; }
            set { tCervix_vm = value; OnPropertyChanged("tCervix"); }
        }
        public bool sCervix
        {
            get { return sCervix_vm; }
            set { sCervix_vm = value; if (sCervix_vm) { sNinguna = false; } OnPropertyChanged("sCervix"); }
        }

        public string tColonrecto
        {
            get { return tColonrecto_vm; }
            set { tColonrecto_vm = value; OnPropertyChanged("tColonrecto"); }
        }
        public bool sColonrecto
        {
            get { return sColonrecto_vm; }
            set { sColonrecto_vm = value; if (sColonrecto_vm) { sNinguna = false; } OnPropertyChanged("sColonrecto"); }
        }

        public string tNinguna
        {
            get { return tNinguna_vm; }
            set { tNinguna_vm = value; OnPropertyChanged("tNinguna"); }
        }
        /// <summary>
        /// Setting true clears all six conditions. Each of them is set to false, which never
        /// touches sNinguna, so the setters cannot call each other in a loop. Setting false leaves
        /// the conditions unchanged.
        /// </summary>
        public bool sNinguna
        {
            get { return sNinguna_vm; }
            set
            {
                sNinguna_vm = value; if (sNinguna_vm)
                {
                    sDiabetes = false; sHipertension = false; sProstata = false; sCervix = false; sMama = false; sColonrecto = false;
                }
                OnPropertyChanged("sNinguna");
            }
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
