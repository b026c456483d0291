/*
 * Handles the basic-information step of the CHKT questionnaire chain. It downloads a questionnaire
 * to get the weight, height and waist prompts, checks what the user types, sends the numbers to
 * the server and then picks the next page. The constructor logs analytics, then starts LoadPage,
 * then calls Setup. LoadPage runs up to its first await before Setup runs, so inavigation and the
 * commands get assigned while the download is still pending. Patient data, risk flags and "already
 * answered" flags come from App.global, and the age from calcularEdad drives the age-range routing
 * in Continuar.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKTCuestionarios;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    /// <summary>
    /// View model bound to the basic-information page. Every public property setter calls
    /// OnPropertyChanged with its own name as a string, so renaming a property means changing that
    /// string and the view binding together.
    /// </summary>
    public class ChktCuestionarioInfoBasicaVM : ObservableObject
    {
        private INavigation inavigation;
        private bool IsRunning_vm;
        /// <summary>
        /// Whole years of age, set by calcularEdad at the start of LoadPage. Continuar uses it for
        /// the cancer and colon age ranges.
        /// </summary>
        private int edad;
        private bool CuestionariosPendientes_vm;
        private bool ContinuarVisible_vm;
        private bool SiVisible_vm;
        private bool NoVisible_vm;
        private bool MensajeCancer;
        /// <summary>
        /// True when the user marks the waist as not measured. It exempts eCintura from the empty
        /// and format checks in Continuar and makes the request send cintura=0.
        /// </summary>
        private bool sCintura_vm;
        //Respuesta del diagnóstico previo
        private int respuestaPrevio;

        //Mapeo de comandos para botones
        public ICommand ContinuarCommand { get; set; }
        public ICommand GuardarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        //Cuestionario localmente
        ChktCuestionario icuestionario = new ChktCuestionario();

        //Cadenas de texto que cambiarán por datos del cuestionario de servidor
        string Descripcion_vm = "";
        string bContinuarTexto_vm = "Continuar";
        string bGuardarTexto_vm = "Guardar";


        //Textos variables en vista
        string tPeso_vm = "";
        string ePeso_vm = "";
        string tEstatura_vm = "";
        string eEstatura_vm = "";
        string tCintura_vm = "";
        string eCintura_vm = "";

        /// <summary>
        /// Bound visibility of the waist entry. The sCintura setter turns it off when the waist is
        /// skipped and back on otherwise.
        /// </summary>
        bool esCintura_vm = true;

        private bool infobasica_vm = true;

        //Constructor de la clase
        public ChktCuestionarioInfoBasicaVM(INavigation navigation)
        {
            // Three analytics calls run on each construction. The DependencyService one is skipped
            // when no IAnalyticsService implementation is registered, because Get returns null and
            // the ?. stops the call. The other two set the Firebase screen name and log a
            // select-content event.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Cuestionario_Informacion_Basica");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Cuestionario_Informacion_Basica", "Page");
            Dictionary<string, object> paramt = new Dictionary<string, object>()
                {
                    { ParameterName.ItemId, 42 },
                    { ParameterName.ItemName, "CHKT_Cuestionario_Informacion_Basica" }
                };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, paramt);
            //Cargamos cuestionario del Back - Esto incluye descripciones, preguntas, y respuestas posibles
            LoadPage();
            //Hacemos un Setup de comandos
            Setup(navigation);
        }
        /// <summary>
        /// Stores the navigation object used by every later push and pop. HomePageCommand pushes
        /// the home page first and only then clears the stack through GarbagePageCollector.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            ContinuarCommand = new Command(Continuar);
            HomePageCommand = new Command(async () => { await inavigation.PushAsync(new HomePage()); GarbagePageCollector.RemoveAllPages(navigation); });
        }
        //Descarga del cuestionario con las preguntas correspondientes
        private async Task<ChktCuestionario> CargaCuestionario(string id)
        {
            // Whatever the service returns, including null, is handed back; LoadPage checks for
            // null.
            var cuestionario = await ChktServices.GetCuestionario(id);

            if (cuestionario == null)
            {
                // The alert is queued and not awaited, so this call returns null at once. A
                // retry reloads the whole page, which assigns the new result to icuestionario.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // DisplayAlert returns true for the accept button, Reintentar, and false for
                    // Volver.
                    if (await App.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Reintentar", "Volver"))
                    {
                        // If the download fails again, a fresh alert is queued, so the user can
                        // retry as often as needed.
                        LoadPage();
                    }
                    else
                    {
                        // Volver removes this page from the navigation stack.
                        await inavigation.PopAsync();
                    }
                });
            }
            return cuestionario;
        }
        //Cargar Pagina
        private async void LoadPage()
        {
            // Runs synchronously before the download, so edad and App.edad are set even when the
            // download fails.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);

            //Cambiamos estado de publicación

            SetPageState(PageStateEnum.Processing);
            // Continuar uses the same questionnaire id again when it records completion.
            icuestionario = await CargaCuestionario("000000000000000000000003");

            // A null here means the first download failed and the retry/back alert was only
            // queued. The page stays in Processing until a retry reloads it.
            if (icuestionario == null)
            {
                return;
            }

            //De ChktCuestionario local, agarramos los datos y los cargamos en esta vista:

            Descripcion = icuestionario.data.descripcion;

            // The prompts are read by position: index 0 is weight, 1 is height and 2 is waist. A
            // questionnaire with fewer than three questions throws here.
            tPeso = icuestionario.data.preguntas[0].contenido;
            tEstatura = icuestionario.data.preguntas[1].contenido;
            tCintura = icuestionario.data.preguntas[2].contenido;

            // The continue button appears only once the prompts have been filled in.
            Continuarvisible = true;

            SetPageState(PageStateEnum.Waiting);
        }

        private async void Continuar()
        {
            // Pattern for weight and waist: one to three digits, optionally followed by a dot and
            // one or two decimals. "78.50" and "67.3" match; "78." and "1234" do not.
            string cadena = "^[0-9]{1,3}(\\.[0-9]{1,2})?$";
            // Pattern for height: one to three digits with no decimal part, such as "172".
            string cadena2 = "^[0-9]{1,3}?$";

            // The checks run in order, and the first one that fails shows its alert and stops. The
            // waist is required only when sCintura is false.
            if (ePeso_vm == "" || eEstatura_vm == "" || (eCintura_vm == "" && !sCintura_vm))
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Conteste todas las preguntas", "Aceptar");
                return;
            }

            else if ((ePeso_vm.Length > 6) || (!Regex.IsMatch(ePeso_vm, cadena, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300))))
            {
                // Weight is also limited to 6 characters, the same cap the ePeso setter uses. Each
                // IsMatch call has a 300 ms timeout, and if it runs out the call throws
                // RegexMatchTimeoutException.
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Verifique que el campo de peso sea correcto. Ejemplo: 78.50", "Aceptar");
                return;
            }

            else if ((eEstatura_vm.Length > 3) || (!Regex.IsMatch(eEstatura_vm, cadena2, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300))))
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Verifique que el campo de estatura sea correcto. Ejemplo: 172", "Aceptar");
                return;
            }

            else if (((eCintura_vm.Length > 6) || (!Regex.IsMatch(eCintura_vm, cadena, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(300)))) && !sCintura_vm)
            {
                // The trailing !sCintura_vm in the condition skips this whole check when the waist
                // is marked as not measured.
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Verifique que el campo de cintura sea correcto. Ejemplo: 67.31", "Aceptar");
                return;
            }

            // The button state is reset before any server work begins.
            bContinuarTexto = "Continuar";
            Continuarvisible = true;
            CuestionariosPendientes = false;

            // Records questionnaire 3 as completed now. The "u" format gives the universal
            // sortable pattern yyyy-MM-dd HH:mm:ssZ.
            PacienteCuestionario respuestaInfoBasica = new PacienteCuestionario
            {
                paciente_id = App.global.paciente.getId(),
                cuestionario_id = "000000000000000000000003",
                ultimo_completado = DateTime.Now.ToString("u"),
            };

            SetPageState(PageStateEnum.Processing);
            IsRunning = true;


            // Each request is awaited before the next one starts: first the completion record,
            // then the measurements. The measurement query carries the raw entry strings, e.g.
            // "?peso=78.50&estatura=172&cintura=0&calcular=0" when the waist is skipped.
            await ChktServices.PostPacienteCuestionario(respuestaInfoBasica);

            //Enviamos respuestas para hacer cálculos relacionados a los datos que acaba de meter el usuario
            await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, String.Format("?peso={0}&estatura={1}&cintura={2}&calcular=0", ePeso_vm, eEstatura_vm, sCintura_vm ? "0" : eCintura_vm));

            IsRunning = false;
            //Si no hay riesgo alto de diabetes y no ha respondido el cuestionario previo, mandamos a Cuestionario de Diabetes

            if (!App.global.pRiesgoAltoDiabetes && !App.global.CuestionarioDiabetesPrevio)
            {
                // Diabetes comes first whenever high diabetes risk is not flagged and its previous
                // questionnaire is unanswered.
                await inavigation.PushAsync(new ChktCuestionarioDiabetes());

            }
            //Si no, checamos que no haya respondido el cuestionario previo de Hipertensión
            else if (!App.global.pRiesgoAltoHipertension && !App.global.CuestionarioHipertensionPrevio)
            {
                // Hypertension is reached only after the diabetes condition fails.
                await inavigation.PushAsync(new ChktCuestionarioHipertension());
            }
            //Si no, checamos que no haya respondido el cuestionario previo Cáncer de Próstata / cáncer de mama
            else if (!App.global.CuestionarioCancerProstataPrevio && !App.global.CuestionarioCancerMamaPrevio)
            {
                // Screening ranges, inclusive at both ends: men 40 to 74, women 20 to 69. A
                // 69-year-old woman goes to the previous-cancer page; a 70-year-old does not.
                if ((App.global.paciente.sexo == "Hombre" && edad >= 40 && edad <= 74) || (App.global.paciente.sexo == "Mujer" && edad >= 20 && edad <= 69))
                {
                    await inavigation.PushAsync(new ChktCuestionarioPrevioCancer());
                }

                else
                {
                    // Outside those ranges the server is sent answers set to 0 for the prostate or
                    // breast items, and then the result page follows.
                    if (App.global.paciente.sexo == "Hombre" && edad >= 40 && edad <= 45)
                    {

                        //Guardar cuestionario para encuesta pre-examen
                        PacienteCuestionario pacienteEncuesta = new PacienteCuestionario
                        {
                            paciente_id = App.global.paciente.getId(),
                            cuestionario_id = "000000000000000000000010",
                            ultimo_completado = DateTime.Now.ToString("u"),
                        };

                        //Mandamos respuesta
                        SetPageState(PageStateEnum.Processing);
                        IsRunning = true;
                        // This request sends familiaresCPR=0 without calcular. The server
                        // calculation waits for the next request, which ends with calcular=1.
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?familiaresCPR=0");

                        //Guardar encuesta salud por default
                        PacienteCuestionario pacienteEncuestaSalud = new PacienteCuestionario
                        {
                            paciente_id = App.global.paciente.getId(),
                            cuestionario_id = "000000000000000000000011",
                            ultimo_completado = DateTime.Now.ToString("u"),
                        };

                        //Mandamos respuesta
                        SetPageState(PageStateEnum.Processing);
                        IsRunning = true;
                        // Every remaining prostate item is sent as 0, and calcular=1 asks the
                        // server to calculate from both requests.
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?vaciarCPR=0&horasCPR=0&noconstanteCPR=0&demorarCPR=0&urinarioCPR=0&esfuerzoCPR=0&levantadoCPR=0&calcular=1");
                        IsRunning = false;

                    }

                    else if (App.global.paciente.sexo == "Mujer" && edad < 69)
                    {

                        //Guardar cuestionario para encuesta pre-examen
                        PacienteCuestionario pacienteEncuesta = new PacienteCuestionario
                        {
                            paciente_id = App.global.paciente.getId(),
                            cuestionario_id = "000000000000000000000008",
                            ultimo_completado = DateTime.Now.ToString("u"),
                        };

                        //Mandamos respuesta
                        SetPageState(PageStateEnum.Processing);
                        IsRunning = true;
                        // Same two-step pattern for women: bolitaCMA goes alone first, then the
                        // remaining breast items with calcular=1.
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?bolitaCMA=0");

                        //Guardar encuesta salud por default
                        PacienteCuestionario pacienteEncuestaSalud = new PacienteCuestionario
                        {
                            paciente_id = App.global.paciente.getId(),
                            cuestionario_id = "000000000000000000000009",
                            ultimo_completado = DateTime.Now.ToString("u"),
                        };

                        //Mandamos respuesta
                        SetPageState(PageStateEnum.Processing);
                        IsRunning = true;
                        await ChktServices.GetCruceResponses(App.global.paciente.getId(), App.global.paciente.base_cruce.id, "?familiaresCMA=0&estudiosCMA=0&mastografiaCMA=0&menstruacionCMA=0&hormonasCMA=0&calcular=1");
                        IsRunning = false;

                        // Waiting is set here and again after the result page push, so the men's
                        // branch also ends in Waiting.
                        SetPageState(PageStateEnum.Waiting);

                    }

                    //Mensaje de diagnóstico alto
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(true, respuestaPrevio == 1 ? true : false));
                    // Runs after the result page push, whichever inner branch ran, including none.
                    // This class never assigns respuestaPrevio, so that push passes false as its
                    // second argument.
                    SetPageState(PageStateEnum.Waiting);
                }
            }

            //Si ya respondieron el de prostata y mama, check colon   
            else if (!App.global.CuestionarioCancerColonPrevio)
            {

                //Si en rango, mandar a cuestionario cáncer de colon
                if (edad >= 50 && edad <= 74)
                {
                    // The colon range is 50 to 74, inclusive.
                    await inavigation.PushAsync(new ChktCuestionarioPrevioCancerCR());
                }

                //Si no, mensaje de no hay más cuestionarios  
                else
                {
                    // Marks the chain as finished before the confirmation alert and the result
                    // page.
                    App.global.ContinuarCuestionarios = false;
                    Descripcion = "No hay más cuestionarios";
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Sus respuestas se han almacenado correctamente.", "Aceptar");
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                }
            }

            //Si no hay más cuestionarios, termina
            else
            {
                // Every previous-questionnaire flag checked above is already set, so only the
                // result page remains.
                await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            }

        }

        /// <summary>
        /// Counts whole years plus leftover months. LoadPage uses only the side effects, edad and
        /// App.edad, not the returned text.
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
                // Example: birthday on day 15 of month 8, today day 10 of month 3, year gap 44.
                // The current month is earlier, so years become 43.
                anyos--;
            }

            // meses para el cumpleaños
            meses = 12 + (hoy.Month - fnacimiento.Month);

            // una vez restados los años nos queda la cantidad de meses extra, que al sumarlos con el cumpleaños da lugar a meses de mas, por ello se restan el mes actual.
            if (hoy.Day < fnacimiento.Day)
            {
                // Continuing the example: 12 + (3 − 8) = 7, minus 1 because day 10 is before day
                // 15, gives 6, so the text reads "43 años 6 meses".
                meses--;
            }

            // Brings months back into 0 to 11. On the birthday itself, 12 + 0 = 12 becomes 0; an
            // earlier day in the birthday month gives 12 − 1 = 11.
            meses %= 12;
            // A count of 1 takes the singular word; any other count, including 0, takes the
            // plural.
            string sa = (anyos == 1) ? " año " : " años ";
            string sm = (meses == 1) ? " mes " : " meses";

            edad = anyos;
            // Also stored app-wide as a string.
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

        //Public entries basicas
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
                // Input longer than 6 characters is dropped and the old value kept. The change is
                // still announced, so the bound entry reads back the stored text.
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
                // Height is capped at 3 characters the same way: typing a fourth digit after "172"
                // leaves "172".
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
                // Same 6-character cap as weight.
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
                // Skipping the waist hides the entry and clears its text through the eCintura
                // setter, so that notification also fires. Unticking only shows the entry again,
                // and it stays empty.
                if (value == true)
                {
                    esCintura = false;
                    eCintura = "";
                }
                else
                {
                    esCintura = true;
                }
                // The flag is stored after esCintura and eCintura change, so their notifications
                // fire before this one.
                sCintura_vm = value;
                OnPropertyChanged("sCintura");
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
        /// Bound busy indicator; Continuar turns it on and off around its server calls.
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

        public bool DHVigente
        {
            get
            {
                return (App.global.paciente != null && App.global.paciente.vigencia);
            }
        }

        /// <summary>
        /// Set true when LoadPage has the prompts, and again in Continuar after validation passes.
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
