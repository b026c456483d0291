/*
 * Runs the breast cancer screening questionnaire screen. On construction it logs analytics,
 * computes the patient's age, loads the questionnaire through ChktServices and copies its
 * description and five question texts into bindable properties. The view binds pickers to the p*
 * integer properties, where -1 means unanswered. Choosing answer 1 on the menstruation question
 * reveals the hormonal question. Continuar checks the answers, posts a patient-questionnaire
 * record, then posts a result record under the id the server returns, and sends the answers as a
 * query string to GetCruceResponses. It then updates flags on App.global and opens either the
 * colorectal pre-questionnaire or the result message page, depending on
 * App.global.CuestionarioCancerColonPrevio and the patient's age.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKTCuestionarios;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    /// <summary>
    /// View model for ChktCuestionarioCancerMamaVM
    /// </summary>
    public class ChktCuestionarioCancerMamaVM : ObservableObject
    {
        /// <summary>
        /// LoadPage replaces this with the loaded questionnaire; it becomes null when the user
        /// gives up on loading.
        /// </summary>
        ChktCuestionario icuestionario = new ChktCuestionario();
        private INavigation inavigation;
        private bool IsRunning_vm;
        /// <summary>
        /// Whole years, written by calcularEdad; Continuar reads it to choose the next page.
        /// </summary>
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
        private string tfamiliaresCM_vm = "";
        /// <summary>
        /// Each p* field holds the selected picker index for its question; -1 means no answer yet,
        /// and Continuar refuses to save while a required one is still -1.
        /// </summary>
        private int pfamiliaresCM_vm = -1;
        private string testudioCM_vm = "";
        private int pestudioCM_vm = -1;
        private string tmastografiaCM_vm = "";
        private int pmastografiaCM_vm = -1;
        private string tmenstruandoCM_vm = "";
        private int pmenstruandoCM_vm = -1;
        private string thormonalCM_vm = "";
        private int phormonalCM_vm = -1;
        /// <summary>
        /// Backing field for HormonalVisible; it starts false, so the hormonal question is hidden
        /// until the menstruation answer is 1.
        /// </summary>
        private bool vhormonalCM_VM = false;
        private bool cancermama_vm = false;
        #endregion

        #region CONTRUCTOR
        /// <summary>
        /// LoadPage is async void and is not awaited. The constructor moves on to Setup as soon as
        /// loading reaches a pending await, so the commands and the navigation field are assigned
        /// while the questionnaire may still be loading.
        /// </summary>
        public ChktCuestionarioCancerMamaVM(INavigation navigation)
        {
            DependencyService.Get<PelbeRen.Interfaces.IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Cancer_de_Mama");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Cancer_de_Mama", "Page");
            var parameters = new Dictionary<string, object> {
            { ParameterName.ItemId, 38 },
            { ParameterName.ItemName, "CHKT_Cuestionario_Cancer_de_Mama" }
        };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            LoadPage();
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            this.inavigation = navigation;
            ContinuarCommand = new Command(Continuar);

            // Pushes HomePage first and then clears the stack through GarbagePageCollector, using
            // the navigation object passed to Setup.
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
            // Only a null response counts as a failure here; a non-null questionnaire is returned
            // unchanged.
            ChktCuestionario resultado = await ChktServices.GetCuestionario(id);
            if (resultado == null)
            {
                // Dialogs must be shown on the UI thread. This call waits for the user's choice.
                var eleccion = new TaskCompletionSource<ChktCuestionario>();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool answer = await Application.Current.MainPage.DisplayAlert(
                        "CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.",
                        "Reintentar", "Volver"
                    );
                    if (answer)
                    {
                        // Reintentar recurses: the outcome of the new attempt, which may show this
                        // dialog again, completes the current one. Retries nest until a load
                        // succeeds or the user picks Volver.
                        eleccion.SetResult(await CargaCuestionario(id));
                    }
                    else
                    {
                        // Volver pops this page before resolving with null, so LoadPage returns
                        // without filling any property.
                        await this.inavigation.PopAsync();
                        eleccion.SetResult(null);
                    }
                });
                resultado = await eleccion.Task;
            }
            return resultado;
        }

        private async void LoadPage()
        {
            // Called for its side effect of setting edad and App.edad; the returned age text is
            // discarded.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            icuestionario = await CargaCuestionario("000000000000000000000009");
            if (icuestionario == null)
            {
                return;
            }
            Descripcion = icuestionario.data.descripcion;
            // Indexes 0 to 4 of preguntas are mapped to the five text properties by position, so a
            // questionnaire with fewer than five questions throws here.
            tFamiliaresCM = icuestionario.data.preguntas[0].contenido;
            testudioCM = icuestionario.data.preguntas[1].contenido;
            tmastografiaCM = icuestionario.data.preguntas[2].contenido;
            tmenstruandoCM = icuestionario.data.preguntas[3].contenido;
            thormonalCM = icuestionario.data.preguntas[4].contenido;
            // CancerMama and Continuarvisible become true only after a successful load; until then
            // they keep their initial false.
            CancerMama = true;
            Continuarvisible = true;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Accion al presionar el boton Continuar
        /// </summary>
        private async void Continuar()
        {
            // The hormonal answer is required only while HormonalVisible is true. When the
            // question is hidden, OnSelectedIndexChange has preset it to 1. Before any
            // menstruation answer it is still -1, but then the menstruation check already fails.
            if (pFamiliaresCM == -1 || pestudioCM == -1 || pmastografiaCM == -1 || pmenstruandoCM == -1 || (HormonalVisible == true && phormonalCM == -1))
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea",
                    "Conteste todas las preguntas", "Aceptar");
                return;
            }
            // Cleared for the length of the save; only the failure path below sets it back to
            // true.
            CancerMama = false;

            PacienteCuestionario pacuestionario = new PacienteCuestionario();
            pacuestionario.paciente_id = App.global.paciente.getId();
            pacuestionario.cuestionario_id = "000000000000000000000009";
            // The "u" format writes the local time with a trailing Z and does not convert it to
            // UTC.
            pacuestionario.ultimo_completado = DateTime.Now.ToString("u");

            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;

            // The result record needs the id the server gives the new patient-questionnaire, so it
            // must be posted after this call. A null response stops the save here.
            ChktPacienteCuestionario pcuestionario = await ChktServices.PostPacienteCuestionario(pacuestionario);
            if (pcuestionario == null)
            {
                CancerMama = true;
                IsRunning = false;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea",
                    "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                return;
            }
            // resultado is always 0. The new patient-questionnaire id goes both in the body and as
            // the second argument, and the response of this call is not read.
            await ChktServices.PostResultados(new Resultados
            {
                fecha_completado = DateTime.Now.ToString("u"),
                resultado = 0,
                paciente_cuestionario_id = pcuestionario.data.getId()
            }, pcuestionario.data.getId());

            // Each answer becomes a flag: picker index 0 sends "1" and any other index sends "0".
            // For example, pFamiliaresCM 0 and pestudioCM 1 give familiaresCMA=1&estudiosCMA=0. A
            // hidden hormonal question holds 1, so it sends hormonasCMA=0.
            await ChktServices.GetCruceResponses(App.global.paciente.getId(),
                App.global.paciente.base_cruce.id,
                $"?familiaresCMA={(pFamiliaresCM == 0 ? "1" : "0")}&estudiosCMA={(pestudioCM == 0 ? "1" : "0")}&mastografiaCMA={(pmastografiaCM == 0 ? "1" : "0")}&menstruacionCMA={(pmenstruandoCM == 0 ? "1" : "0")}&hormonasCMA={(phormonalCM == 0 ? "1" : "0")}&calcular=1");
            IsRunning = false;

            SetPageState(AppEnumerators.PageStateEnum.Waiting);

            // When this flag is false, the next page depends on age. Otherwise the sequence ends
            // with the stored-answers alert and ChktMensajeResultadoPage.
            if (!App.global.CuestionarioCancerColonPrevio)
            {
                App.global.CuestionarioDiabetesPrevio = false;
                App.global.CuestionarioHipertensionPrevio = false;
                App.global.ContinuarCuestionarios = true;
                CuestionariosPendientes = false;
                // Both bounds are inclusive: ages 50 and 74 open the colorectal pre-questionnaire,
                // while 49 or 75 end the sequence.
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
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await this.inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
            }
            else
            {
                App.global.ContinuarCuestionarios = false;
                Descripcion = "No hay más cuestionarios";
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                await this.inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            }
        }

        /// <summary>
        /// Calcula la edad en años y meses a partir de una fecha de nacimiento
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            // Years drop by one when this year's birthday has not come yet. Months wrap through 12
            // plus the difference and then % 12, losing one more when the day of the month has not
            // been reached. Example: birth month 8 day 20, today month 3 day 10, year difference
            // 54. Then meses -5 lowers anios to 53, 12 + (-5) gives 7, the day check gives 6, and
            // the result is "53 años 6 meses".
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

            // Both values are whole years; Continuar's 50 to 74 check reads edad.
            edad = anios;
            App.edad = anios.ToString();

            return anios.ToString() + subTextoANios + meses.ToString() + subTextoMeses;
        }

        /// <summary>
        /// Called from the pmenstruandoCM setter. Answer 1 shows the hormonal question and resets
        /// it to -1 so it must be answered. Any other value hides it and presets 1, which the query
        /// later sends as hormonasCMA=0.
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

        public bool CancerMama
        {
            set
            {
                cancermama_vm = value;
                OnPropertyChanged("CancerMama");
            }
            get
            {
                return cancermama_vm;
            }
        }

        public string tFamiliaresCM
        {
            set
            {
                tfamiliaresCM_vm = value;
                OnPropertyChanged("tFamiliaresCM");
            }
            get
            {
                return tfamiliaresCM_vm;
            }
        }

        public int pFamiliaresCM
        {
            set
            {
                pfamiliaresCM_vm = value;
                OnPropertyChanged("pFamiliaresCM");
            }
            get
            {
                return pfamiliaresCM_vm;
            }
        }

        public string testudioCM
        {
            set
            {
                testudioCM_vm = value;
                OnPropertyChanged("testudioCM");
            }
            get
            {
                return testudioCM_vm;
            }
        }

        public int pestudioCM
        {
            set
            {
                pestudioCM_vm = value;
                OnPropertyChanged("pestudioCM");
            }
            get
            {
                return pestudioCM_vm;
            }
        }

        public string tmastografiaCM
        {
            set
            {
                tmastografiaCM_vm = value;
                OnPropertyChanged("tmastografiaCM");
            }
            get
            {
                return tmastografiaCM_vm;
            }
        }

        public int pmastografiaCM
        {
            set
            {
                pmastografiaCM_vm = value;
                OnPropertyChanged("pmastografiaCM");
            }
            get
            {
                return pmastografiaCM_vm;
            }
        }

        public string tmenstruandoCM
        {
            set
            {
                tmenstruandoCM_vm = value;
                OnPropertyChanged("tmenstruandoCM");
            }
            get
            {
                return tmenstruandoCM_vm;
            }
        }

        /// <summary>
        /// The setter runs OnSelectedIndexChange before raising its own change, so HormonalVisible
        /// and phormonalCM notify the view first.
        /// </summary>
        public int pmenstruandoCM
        {
            set
            {
                pmenstruandoCM_vm = value;
                OnSelectedIndexChange();
                OnPropertyChanged("pmenstruandoCM");
            }
            get
            {
                return pmenstruandoCM_vm;
            }
        }

        public string thormonalCM
        {
            set
            {
                thormonalCM_vm = value;
                OnPropertyChanged("thormonalCM");
            }
            get
            {
                return thormonalCM_vm;
            }
        }

        /// <summary>
        /// Written by the view and by OnSelectedIndexChange; Continuar reads it both for validation
        /// and for hormonasCMA.
        /// </summary>
        public int phormonalCM
        {
            set
            {
                phormonalCM_vm = value;
                OnPropertyChanged("phormonalCM");
            }
            get
            {
                return phormonalCM_vm;
            }
        }

        /// <summary>
        /// Only OnSelectedIndexChange changes it, and Continuar uses it to decide whether the
        /// hormonal answer is required.
        /// </summary>
        public bool HormonalVisible
        {
            set
            {
                vhormonalCM_VM = value;
                OnPropertyChanged("HormonalVisible");
            }
            get
            {
                return vhormonalCM_VM;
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
        /// Set true before Continuar's server calls and set false on both the failure path and the
        /// success path.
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
