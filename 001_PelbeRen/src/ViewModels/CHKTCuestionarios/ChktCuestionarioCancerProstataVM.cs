/*
 * Runs the prostate screening questionnaire screen on the same pattern as the breast cancer
 * screen. On construction it logs analytics, computes the age and loads the questionnaire, whose
 * description and seven question texts fill bindable properties. Answers are picker indexes in the
 * p* properties, with -1 meaning unanswered, and all seven must be set before saving. Continuar
 * posts the patient-questionnaire record and then sends the indexes themselves to
 * GetCruceResponses, posting no separate result record. Navigation afterwards follows the same
 * App.global and age rules, with an extra advice alert whenever the sequence ends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.Entities;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;
using PelbeRen.Pages;
using PelbeRen.Classes;

namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    /// <summary>
    /// View model for ChktCuestionarioCancerProstataVM
    /// </summary>
    public class ChktCuestionarioCancerProstataVM : ObservableObject
    {
        /// <summary>
        /// LoadPage replaces this with the loaded questionnaire; it is null after a failed load.
        /// </summary>
        ChktCuestionario icuestionario = new ChktCuestionario();
        private INavigation inavigation;
        private bool IsRunning_vm;
        private int edad;
        private bool CuestionariosPendientes_vm;
        private bool ContinuarVisible_vm;
        private bool SiVisible_vm;
        private bool NoVisible_vm;
        private bool MensajeCancer;

        #region VIEW MODEL
        private string Descripcion_vm = "";
        private string bContinuarTexto_vm = "Continuar";
        private string bGuardarTexto_vm = "Guardar";
        private string tvejigaCP_vm = "";
        /// <summary>
        /// Each p* field holds the selected picker index for its question; -1 means unanswered and
        /// blocks Continuar.
        /// </summary>
        private int pvejigaCP_vm = -1;
        private string torinarCP_vm = "";
        private int porinarCP_vm = -1;
        private string tdetenerCP_vm = "";
        private int pdetenerCP_vm = -1;
        private string tdemorarCP_vm = "";
        private int pdemorarCP_vm = -1;
        private string tdebilCP_vm = "";
        private int pdebilCP_vm = -1;
        private string tesforzarseCP_vm = "";
        private int pesforzarseCP_vm = -1;
        private string tlevantadoCP_vm = "";
        private int plevantadoCP_vm = -1;
        private bool cancerprostata_vm = false;
        #endregion

        #region CONTRUCTOR
        /// <summary>
        /// LoadPage is async void and is not awaited, so Setup runs once loading reaches a pending
        /// await, possibly before the questionnaire arrives.
        /// </summary>
        public ChktCuestionarioCancerProstataVM(INavigation navigation)
        {
            DependencyService.Get<PelbeRen.Interfaces.IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Cancer_de_Prostata");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Cancer_de_Prostata", "Page");
            var parameters = new Dictionary<string, object> {
    { ParameterName.ItemId, 39 },
    { ParameterName.ItemName, "CHKT_Cuestionario_Cancer_de_Prostata" }
};
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            LoadPage();
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            this.inavigation = navigation;
            ContinuarCommand = new Command(Continuar);

            // Pushes HomePage and then clears the stack through GarbagePageCollector, using the
            // navigation object passed to Setup.
            HomePageCommand = new Command(async () => {
                await this.inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }
        #endregion
        #region COMANDOS
        public ICommand ContinuarCommand
        {
            get;
            set;
        }
        public ICommand GuardarCommand
        {
            get;
            set;
        }
        public ICommand HomePageCommand
        {
            get;
            set;
        }
        #endregion COMANDOS


        /// <summary>
        /// Carga ChktCuestionario
        /// </summary>
        private async Task<ChktCuestionario> CargaCuestionario(string id)
        {
            // On a null response the alert is queued on the main thread and null is returned at
            // once, without waiting for the user's choice.
            ChktCuestionario resultado = await ChktServices.GetCuestionario(id);
            if (resultado == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool answer = await Application.Current.MainPage.DisplayAlert(
                        "CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.",
                        "Reintentar", "Volver"
                    );
                    if (answer)
                    {
                        // Reintentar starts a fresh LoadPage, which reloads and fills the
                        // properties on its own; the call that got null has returned without
                        // filling anything.
                        LoadPage();
                    }
                    else
                    {
                        await this.inavigation.PopAsync();
                    }
                });
            }
            return resultado;
        }

        private async void LoadPage()
        {
            // Called for its side effect of setting edad and App.edad; the returned text is
            // discarded.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            icuestionario = await CargaCuestionario("000000000000000000000011");
            if (icuestionario == null)
            {
                return;
            }
            Descripcion = icuestionario.data.descripcion;
            // Indexes 0 to 6 of preguntas map to the seven text properties by position, so fewer
            // than seven questions throws here.
            tvejigaCP = icuestionario.data.preguntas[0].contenido;
            torinarCP = icuestionario.data.preguntas[1].contenido;
            tdetenerCP = icuestionario.data.preguntas[2].contenido;
            tdemorarCP = icuestionario.data.preguntas[3].contenido;
            tdebilCP = icuestionario.data.preguntas[4].contenido;
            tesforzarseCP = icuestionario.data.preguntas[5].contenido;
            tlevantadoCP = icuestionario.data.preguntas[6].contenido;
            // CancerProstata and Continuarvisible become true only after a successful load.
            CancerProstata = true;
            Continuarvisible = true;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Accion al presionar el boton Continuar
        /// </summary>
        private async void Continuar()
        {
            // All seven questions are always required; no question here is conditional.
            if (pvejigaCP == -1 || porinarCP == -1 || pdetenerCP == -1 || pdemorarCP == -1 || pdebilCP == -1 || pesforzarseCP == -1 || plevantadoCP == -1)
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                return;
            }

            // Writes the backing field directly, so no CancerProstata change notification is
            // raised at this point.
            cancerprostata_vm = false;

            PacienteCuestionario pacuestionario = new PacienteCuestionario();
            pacuestionario.paciente_id = App.global.paciente.getId();
            pacuestionario.cuestionario_id = "000000000000000000000011";
            // The "u" format writes the local time with a trailing Z and does not convert it to
            // UTC.
            pacuestionario.ultimo_completado = DateTime.Now.ToString("u");

            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;

            // The returned record is not read, so the cross call below runs whatever this call
            // returns.
            await ChktServices.PostPacienteCuestionario(pacuestionario);
            // Each value is the raw picker index rather than a 0/1 flag; for example, pvejigaCP 2
            // sends vaciarCPR=2. None of the values can be -1 here, because the check above
            // returned early on -1.
            await ChktServices.GetCruceResponses(App.global.paciente.getId(),
                App.global.paciente.base_cruce.id,
                $"?vaciarCPR={pvejigaCP}&horasCPR={porinarCP}&noconstanteCPR={pdetenerCP}&demorarCPR={pdemorarCP}&urinarioCPR={pdebilCP}&esfuerzoCPR={pesforzarseCP}&levantadoCPR={plevantadoCP}&calcular=1");
            IsRunning = false;

            // When this flag is false, the next page depends on age. Otherwise the sequence ends
            // with the two alerts and ChktMensajeResultadoPage.
            if (!App.global.CuestionarioCancerColonPrevio)
            {
                App.global.CuestionarioDiabetesPrevio = false;
                App.global.CuestionarioHipertensionPrevio = false;
                App.global.ContinuarCuestionarios = true;
                CuestionariosPendientes = false;
                // Both bounds are inclusive: ages 50 and 74 open the colorectal pre-questionnaire,
                // while other ages end the sequence.
                if (edad >= 50 && edad <= 74)
                {
                    await this.inavigation.PushAsync(new PelbeRen.Pages.CHKTCuestionarios.ChktCuestionarioPrevioCancerCR());
                }
                else
                {
                    // This undoes the true set just above, so ContinuarCuestionarios stays true
                    // only when the colorectal page is opened.
                    App.global.ContinuarCuestionarios = false;
                    Descripcion = "No hay más cuestionarios";
                    // Both ending branches await this advice alert before the stored-answers
                    // alert, and only then push the result page.
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Acude con tu médico familiar, para que te realice una exploración clínica y estudios complementarios.", "Aceptar");
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await this.inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }

            }
            else
            {
                App.global.ContinuarCuestionarios = false;
                Descripcion = "No hay más cuestionarios";
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Acude con tu médico familiar, para que te realice una exploración clínica y estudios complementarios.", "Aceptar");
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                await this.inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            }
        }

        /// <summary>
        /// Calcula la edad en años y meses a partir de una fecha de nacimiento
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            // Same age arithmetic as the breast cancer screen. Example: birth month 5 day 15,
            // today month 5 day 3, year difference 40. meses 0 with an earlier day lowers anios to
            // 39, 12 + 0 gives 12, the day check gives 11, 11 % 12 stays 11, and the result is "39
            // años 11 meses".
            int anios = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;

            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
            {
                anios--;
            }

            meses = 12 + meses;

            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }

            meses = meses % 12;

            string subTextoANios = (anios == 1) ? " año " : " años ";
            string subTextoMeses = (meses == 1) ? " mes " : " meses";

            // edad is what Continuar compares against 50 and 74; App.edad keeps the same years as
            // text.
            edad = anios;
            App.edad = anios.ToString();

            return anios.ToString() + subTextoANios + meses.ToString() + subTextoMeses;
        }

        #region GETTER&SETTER
        /// <summary>
        /// Propiedad para la vista saber si el paciente es mujer
        /// </summary>
        public bool Mujer
        {
            get
            {
                // Compares against the exact string "Mujer"; with no patient loaded it returns
                // false.
                return App.global.paciente != null && App.global.paciente.sexo == "Mujer";
            }
        }

        /// <summary>
        /// Propiedad para la vista saber si el paciente es hombre
        /// </summary>
        public bool Hombre
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.sexo == "Hombre";
            }
        }

        /// <summary>
        /// Holds the server description after loading; Continuar replaces it with a fixed message
        /// when the sequence ends.
        /// </summary>
        public string Descripcion
        {
            set
            {
                Descripcion_vm = value;
                OnPropertyChanged("Descripcion");
            }
            get
            {
                return Descripcion_vm;
            }
        }

        /// <summary>
        /// Set true by LoadPage through this setter; Continuar clears only the backing field.
        /// </summary>
        public bool CancerProstata
        {
            set
            {
                cancerprostata_vm = value;
                OnPropertyChanged("CancerProstata");
            }
            get
            {
                return cancerprostata_vm;
            }
        }

        public string tvejigaCP
        {
            set
            {
                tvejigaCP_vm = value;
                OnPropertyChanged("tvejigaCP");
            }
            get
            {
                return tvejigaCP_vm;
            }
        }

        /// <summary>
        /// The p* setters only store and notify; Continuar reads all seven, first to check them and
        /// then to build the query.
        /// </summary>
        public int pvejigaCP
        {
            set
            {
                pvejigaCP_vm = value;
                OnPropertyChanged("pvejigaCP");
            }
            get
            {
                return pvejigaCP_vm;
            }
        }

        public string torinarCP
        {
            set
            {
                torinarCP_vm = value;
                OnPropertyChanged("torinarCP");
            }
            get
            {
                return torinarCP_vm;
            }
        }

        public int porinarCP
        {
            set
            {
                porinarCP_vm = value;
                OnPropertyChanged("porinarCP");
            }
            get
            {
                return porinarCP_vm;
            }
        }

        public string tdetenerCP
        {
            set
            {
                tdetenerCP_vm = value;
                OnPropertyChanged("tdetenerCP");
            }
            get
            {
                return tdetenerCP_vm;
            }
        }

        public int pdetenerCP
        {
            set
            {
                pdetenerCP_vm = value;
                OnPropertyChanged("pdetenerCP");
            }
            get
            {
                return pdetenerCP_vm;
            }
        }

        public string tdemorarCP
        {
            set
            {
                tdemorarCP_vm = value;
                OnPropertyChanged("tdemorarCP");
            }
            get
            {
                return tdemorarCP_vm;
            }
        }

        public int pdemorarCP
        {
            set
            {
                pdemorarCP_vm = value;
                OnPropertyChanged("pdemorarCP");
            }
            get
            {
                return pdemorarCP_vm;
            }
        }

        public string tdebilCP
        {
            set
            {
                tdebilCP_vm = value;
                OnPropertyChanged("tdebilCP");
            }
            get
            {
                return tdebilCP_vm;
            }
        }

        public int pdebilCP
        {
            set
            {
                pdebilCP_vm = value;
                OnPropertyChanged("pdebilCP");
            }
            get
            {
                return pdebilCP_vm;
            }
        }

        public string tesforzarseCP
        {
            set
            {
                tesforzarseCP_vm = value;
                OnPropertyChanged("tesforzarseCP");
            }
            get
            {
                return tesforzarseCP_vm;
            }
        }

        public int pesforzarseCP
        {
            set
            {
                pesforzarseCP_vm = value;
                OnPropertyChanged("pesforzarseCP");
            }
            get
            {
                return pesforzarseCP_vm;
            }
        }

        public string tlevantadoCP
        {
            set
            {
                tlevantadoCP_vm = value;
                OnPropertyChanged("tlevantadoCP");
            }
            get
            {
                return tlevantadoCP_vm;
            }
        }

        public int plevantadoCP
        {
            set
            {
                plevantadoCP_vm = value;
                OnPropertyChanged("plevantadoCP");
            }
            get
            {
                return plevantadoCP_vm;
            }
        }

        public string bContinuarTexto
        {
            set
            {
                bContinuarTexto_vm = value;
                OnPropertyChanged("bContinuarTexto");
            }
            get
            {
                return bContinuarTexto_vm;
            }
        }

        public string bGuardarTexto
        {
            set
            {
                bGuardarTexto_vm = value;
                OnPropertyChanged("bGuardarTexto");
            }
            get
            {
                return bGuardarTexto_vm;
            }
        }

        public bool CuestionariosPendientes
        {
            set
            {
                CuestionariosPendientes_vm = value;
                OnPropertyChanged("CuestionariosPendientes");
            }
            get
            {
                return CuestionariosPendientes_vm;
            }
        }

        /// <summary>
        /// Set true before Continuar's server calls and false after GetCruceResponses returns.
        /// </summary>
        public bool IsRunning
        {
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged("IsRunning");
            }
            get
            {
                return IsRunning_vm;
            }
        }

        /// <summary>
        /// True only when a patient is loaded and its vigencia is true.
        /// </summary>
        public bool DHVigente
        {
            get
            {
                return App.global.paciente != null && App.global.paciente.vigencia == true;
            }
        }

        /// <summary>
        /// LoadPage sets it true after a successful load; nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool Continuarvisible
        {
            set
            {
                ContinuarVisible_vm = value;
                OnPropertyChanged("Continuarvisible");
            }
            get
            {
                return ContinuarVisible_vm;
            }
        }
        #endregion GETTER&SETTER
    }
}
