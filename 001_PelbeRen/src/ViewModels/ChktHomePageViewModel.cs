/*
 * Drives the CHKT home menu for the patient held in App.global. Setup, called from the
 * constructor, loads the stored AppModel, shows the CURP and rights status, works out the
 * patient's age into the edad field and decides btnAgendarVisible. The Cuestionarios command
 * fetches the patient's questionnaire records, turns their completion dates into day counts, sets
 * shared flags on App.global, and then opens one of three pages based on the ValidacionesCHKT
 * checks. AgendarCitaPageCommand checks benefit validity before opening the appointment page,
 * reusing a result cached in the AppModel for the day. The remaining commands are plain
 * navigation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
using PelbeRen.Classes;
using ValidacionesCHKT = PelbeRen.Classes.ValidacionesCHKT;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.CHKT;
using PelbeRen.Pages.CHKTCuestionarios;
using System.Collections.Generic;

namespace PelbeRen.ViewModels
{
    public class ChktHomePageViewModel : ObservableObject
    {
        INavigation inavigation;

        public ICommand RecordatorioPageCommand { get; set; }
        public ICommand CuestionariosPageCommand { get; set; }
        public ICommand GraficasPageCommand { get; set; }
        public ICommand MensajePageCommand { get; set; }
        public ICommand CloseSessionCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        public ICommand AgendarCitaPageCommand { get; set; }

        #region Propiedades...

        string curp_vm;

        /// <summary>
        /// Whole years of age, set as a side effect of calcularEdad during Setup. Cuestionarios
        /// reads it for the cancer age ranges, so Setup must run before it.
        /// </summary>
        int edad;
        /// <summary>
        /// Days elapsed since base_cruce.fecha_calculo, or since the fixed fallback date when that
        /// value is "0" or not eight characters long.
        /// </summary>
        int fecha_calculo_cruce;
        bool dhvigente_vm;
        bool m_btnagendarvisible;

        private PelbeRen.Interfaces.ILocalStorage _localStorage;

        /// <summary>
        /// Loaded once in Setup from local storage. AgendarCitaPageCommand updates its EsVigente
        /// cache and writes it back.
        /// </summary>
        private AppModel _appModel;
        public string curp
        {
            get { return curp_vm; }
            set
            {
                curp_vm = value;
                OnPropertyChanged("curp");
            }
        }
        public bool DHVigente
        {
            get { return dhvigente_vm; }
            set
            {
                dhvigente_vm = value;
                OnPropertyChanged("DHVigente");
            }
        }
        public bool btnAgendarVisible
        {
            get { return m_btnagendarvisible; }
            set
            {
                m_btnagendarvisible = value;
                OnPropertyChanged("btnAgendarVisible");
            }
        }
        #endregion
        /// <summary>
        /// Analytics and command wiring run inside one try. An exception is caught and dropped, and
        /// any command not yet assigned stays null.
        /// </summary>
        public ChktHomePageViewModel(INavigation navigation)
        {
            try
            {
                DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Menu_Home");
                CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Menu_Home", "Page");
                var Datatobeshared = new System.Collections.Generic.Dictionary<string, object>
            {
                { ParameterName.ItemId, 26 },
                { ParameterName.ItemName, "CHKT_Menu_Home" }
            };
                CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, Datatobeshared);

                Setup(navigation);

                RecordatorioPageCommand = new Command(() =>
                {
                    inavigation.PushAsync(new ChktRecordatorioPage());

                });

                HomePageCommand = new Command(async () =>
                {
                    // The push is awaited, so HomePage is on the stack before RemoveAllPages runs
                    // on the same navigation.
                    await inavigation.PushAsync(new HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);
                });

                // Cuestionarios is async void, so running the command returns at its first await
                // while the requests carry on.
                CuestionariosPageCommand = new Command(Cuestionarios);

                GraficasPageCommand = new Command(() =>
                {
                    inavigation.PushAsync(new ChktGraficasPage());
                });

                // Both flags are set on App.global before the push, and the result page gets true
                // here. ChktEmbarazadaPageViewModel opens the same page with false.
                MensajePageCommand = new Command(() =>
                {
                    App.global.ProcedenciaHome = true;
                    App.global.CuestionariosHome = true;
                    inavigation.PushAsync(new ChktMensajeResultadoPage(true));
                });

                CloseSessionCommand = new Command(async () =>
                {
                    // Clears the global session, then goes home as HomePageCommand does.
                    App.global = null;
                    await inavigation.PushAsync(new HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);
                });

                AgendarCitaPageCommand = new Command(async() =>
                {
                    // Without a stored NSS, the user is sent to identify by CURP first. Otherwise
                    // NSS, CURP and Correo are passed on in that order, and TimeOutTask reads the
                    // NSS from index 0.
                    if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                    {
                        await inavigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.AgendarCita, AppEnumerators.Acceso.CHKT));

                    }
                    else
                    {
                        List<string> DatosPersonaNSS = new List<string>();
                        DatosPersonaNSS.Add(_appModel.InfoSesion.NSS);
                        DatosPersonaNSS.Add(_appModel.InfoSesion.CURP);
                        DatosPersonaNSS.Add(_appModel.InfoSesion.Correo);

                        bool respNull = false;
                        bool noData = false;
                        RespuestaValidity respValidity = new RespuestaValidity();
                        var ctd = new CancellationTokenSource();
                        var task = TimeOutTask(DatosPersonaNSS);

                        // Races the validity lookup against a 90,000 ms delay. If the delay wins,
                        // task is still incomplete and noData is set. A null result sets respNull.
                        // Otherwise the result is kept.
                        await Task.WhenAny(task, Task.Delay(90000, ctd.Token)).ContinueWith(task1 =>
                        {
                            if (!task.IsCompleted)
                            {
                                noData = true;
                            }
                            else if (task.Result == null)
                            {
                                respNull = true;
                            }
                            else
                            {
                                respValidity = task.Result;

                                if (respValidity != null)
                                {
                                    if (respValidity.respuesta.status)
                                    {
                                        // Stamping today's date lets TimeOutTask reuse this result
                                        // for the rest of the day without another service call.
                                        // Only results with respuesta.status true are cached.
                                        _appModel.EsVigente = respValidity;
                                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                                    }
                                    // The model is saved whether or not status was true.
                                    _localStorage.SaveLocalData(_appModel);
                                }
                            }
                        });
                        // After a timeout or a null result, respValidity is still the instance
                        // created above, so the outcome rests on that object's default
                        // ConDerechoSm. Only the exact string "SI" opens the appointment page.
                        if (respValidity.ConDerechoSm == "SI")
                        {
                            await inavigation.PushAsync(new AgendarCitaPage(AppEnumerators.ModoLogin.AgendarCita, DatosPersonaNSS, AppEnumerators.Acceso.CHKT));
                        }
                        else
                        {
                            Utils.ShowMessageAsync("Tu situación de vigencia de derechos no permite realizar la solicitud.");
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Caught exceptions end here, and only their message is read.
                var message = ex.Message;
            }
        }

        /// <summary>
        /// Declared async void but has no await, so it runs to completion synchronously inside the
        /// constructor, before any command is created.
        /// </summary>
        async void Setup(INavigation navigation)
        {
            this._localStorage = DependencyService.Get<PelbeRen.Interfaces.ILocalStorage>();
            // ReadLocalData supplies the AppModel that AgendarCitaPageCommand and TimeOutTask use
            // later.
            this._appModel = _localStorage.ReadLocalData();
            this.SetPageState(AppEnumerators.PageStateEnum.Processing);
            this.inavigation = navigation;

            // Assigns the backing field directly, so no change is raised for curp. DHVigente below
            // goes through its setter instead.
            this.curp_vm = "CURP: " + App.global.paciente.curp;
            this.DHVigente = App.global.paciente.vigencia;

            // The returned text lands in this local, which hides the edad field. What matters is
            // the side effect: calcularEdad sets this.edad and App.edad.
            var edad = calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);

            var fcalculo = App.global.paciente.base_cruce.fecha_calculo.ToString();
            var strfecha = "";

            // An eight-character value "abcdefgh" becomes "abcd-ef-gh". Inserting at 6 before 4
            // keeps the second index pointing at the original character. A value of "0", or of any
            // other length, falls back to the fixed date below.
            if (fcalculo != "0" && fcalculo.Length == 8)
            {
                strfecha = fcalculo.Insert(6, "-");
                strfecha = strfecha.Insert(4, "-");
            }
            else
            {
                strfecha = "1900-01-01";
            }
            // Convert.ToDateTime parses the dashed string with current-culture rules. Text that
            // does not parse throws here, before the try below.
            DateTime fcal = Convert.ToDateTime(strfecha);
            this.fecha_calculo_cruce = DiasTranscurridos(fcal);

            try
            {
                // The button is visible when the first message's title starts with one of the
                // listed five-character codes, or when that title is not null. A null or empty
                // data list, a null first entry, a null title, or a title shorter than five
                // characters throws inside this try, and the catch also makes the button visible.
                if (this._appModel.mensajesCHKT.data != null && (this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI016" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI023" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI195"
                    || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI196" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI197" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI198" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI199" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI200" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI201" ||
                    this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI202" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI203" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI204" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI205" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI206" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI207" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI208" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI209" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI210" || 
                    this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI275" || this._appModel.mensajesCHKT.data[0].titulo.Substring(0, 5) == "MI281"))
                {
                    this.btnAgendarVisible = true;
                }
                else
                {
                    if (this._appModel.mensajesCHKT.data[0].titulo != null)
                    {
                        this.btnAgendarVisible = true;
                    }
                    else if (this._appModel.mensajesCHKT.data[0] == null)
                    {
                        this.btnAgendarVisible = true;
                    }
                    else
                    {
                        this.btnAgendarVisible = false;
                    }
                }

                // The page returns to Waiting here on the success path; the catch also returns it
                // to Waiting.
                this.SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                btnAgendarVisible = true;
                this.SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }

        async void Cuestionarios()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            // Day counts default high when no record exists. 100 is past every 30-day test below,
            // and 365 is past the 182-day test, so a missing capillary record still sets
            // Deteccion6Meses.
            int ultimo_antecedentes = 100;
            int ultimo_diabetes = 100;
            int ultimo_hipertension = 100;
            int ultimo_previocancermama = 100;
            int ultimo_previocancerprostata = 100;
            int ultimo_cancermama = 100;
            int ultimo_cancerprostata = 100;
            int ultimo_gcapilar = 365;

            // One request per identifier, each awaited in turn. ConfigureAwait(false) lets the
            // rest of the method continue off the UI thread, which is why every UI step below goes
            // through Device.BeginInvokeOnMainThread.
            var pca = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000002").ConfigureAwait(false);
            var pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
            var pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
            var pcg = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000006").ConfigureAwait(false);
            var pcpcm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000008").ConfigureAwait(false);
            var pcpcp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000010").ConfigureAwait(false);
            var pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
            var pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);
            var cccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000013").ConfigureAwait(false);
            var cnutri = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000014").ConfigureAwait(false);
            // Only the first eight responses are checked for null; cccr and cnutri are not. If any
            // checked response is null, an alert is shown, and the page returns to Waiting only
            // after the alert is dismissed.
            if (pca != null && pcd != null && pch != null && pcg != null && pcpcm != null && pcpcp != null && pccm != null && pccp != null)
            {
                // Each record is taken from data[0]. An empty array stores null, which replaces
                // any record left on App.global by an earlier run.
                if (pca.data.Length != 0)
                {
                    App.global.pca = pca.data[0];
                }
                else
                {
                    App.global.pca = null;
                }
                if (pcd.data.Length != 0)
                {
                    App.global.pcd = pcd.data[0];
                }
                else
                {
                    App.global.pcd = null;
                }
                if (pch.data.Length != 0)
                {
                    App.global.pch = pch.data[0];
                }
                else
                {
                    App.global.pch = null;
                }
                if (pcg.data.Length != 0)
                {
                    App.global.pcg = pcg.data[0];
                }
                else
                {
                    App.global.pcg = null;
                }
                if (pcpcm.data.Length != 0)
                {
                    App.global.pcpcm = pcpcm.data[0];
                }
                else
                {
                    App.global.pcpcm = null;
                }
                if (pcpcp.data.Length != 0)
                {
                    App.global.pcpcp = pcpcp.data[0];
                }
                else
                {
                    App.global.pcpcp = null;
                }
                if (pccm.data.Length != 0)
                {
                    App.global.pccm = pccm.data[0];
                }
                else
                {
                    App.global.pccm = null;
                }
                if (pccp.data.Length != 0)
                {
                    App.global.pccp = pccp.data[0];
                }
                else
                {
                    App.global.pccp = null;
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>    // Invokes method on Main Thread for UI Updates
                {
                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
                return;
            }

            // Days since each stored record's ultimo_completado, computed by DiasTranscurridos.
            // Records that stayed null keep the defaults above.
            if (App.global.pca != null)
            {
                ultimo_antecedentes = DiasTranscurridos(Convert.ToDateTime(App.global.pca.ultimo_completado));
            }
            if (App.global.pcd != null)
            {
                ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(App.global.pcd.ultimo_completado));
            }
            if (App.global.pch != null)
            {
                ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(App.global.pch.ultimo_completado));
            }
            if (App.global.pcg != null)
            {
                ultimo_gcapilar = DiasTranscurridos(Convert.ToDateTime(App.global.pcg.ultimo_completado));
            }
            if (App.global.pcpcm != null)
            {
                ultimo_previocancermama = DiasTranscurridos(Convert.ToDateTime(App.global.pcpcm.ultimo_completado));
            }
            if (App.global.pcpcp != null)
            {
                ultimo_previocancerprostata = DiasTranscurridos(Convert.ToDateTime(App.global.pcpcp.ultimo_completado));
            }
            if (App.global.pccm != null)
            {
                ultimo_cancermama = DiasTranscurridos(Convert.ToDateTime(App.global.pccm.ultimo_completado));
            }
            if (App.global.pccp != null)
            {
                ultimo_cancerprostata = DiasTranscurridos(Convert.ToDateTime(App.global.pccp.ultimo_completado));
            }


            #region check

            // This test is inclusive (<= 30), while the later per-record tests are strict (< 30).
            // A count of exactly 30 passes here but not there.
            if (ultimo_antecedentes <= 30)
            {
                if (App.global.paciente.pd == true)
                {
                    App.global.CuestionarioDiabetesPrevio = true;
                    App.global.pRiesgoAltoDiabetes = true;
                };
                if (App.global.paciente.ph == true)
                {
                    App.global.CuestionarioHipertensionPrevio = true;
                    App.global.pRiesgoAltoHipertension = true;
                };
                // Age bounds are inclusive and use the edad field set in Setup: 20 to 69 here, and
                // 40 to 74 for the prostate case.
                if ((App.global.paciente.sel_cancer_mama == true || App.global.paciente.base_cruce.ind_cancer_mama == "1") && (edad >= 20 && edad <= 69))
                {
                    App.global.CuestionarioCancerMamaPrevio = true;
                    App.global.CuestionarioCancerMama = true;
                    App.global.iCancerMama = true;
                }
                if ((App.global.paciente.sel_cancer_prostata == true || App.global.paciente.base_cruce.ind_cancer_prostata == "1") && (edad >= 40 && edad <= 74))
                {
                    App.global.CuestionarioCancerProstataPrevio = true;
                    App.global.CuestionarioCancerProstata = true;
                    App.global.iCancerProstata = true;
                };
            }
            else
            {
                // An antecedentes record older than 30 days, or no record at all (count 100),
                // clears pd and ph on the shared patient.
                App.global.paciente.pd = App.global.paciente.ph = false;
            }


            // Each flag is set when its own record is under 30 days old or the matching base_cruce
            // indicator equals "1". This method only sets these App.global flags to true and never
            // clears one left by an earlier run.
            if ((ultimo_diabetes < 30 || App.global.paciente.base_cruce.t == "1"))
            {
                App.global.CuestionarioDiabetesPrevio = true;
            }
            if ((ultimo_hipertension < 30 || App.global.paciente.base_cruce.riesgo_presionalta == "1"))
            {
                App.global.CuestionarioHipertensionPrevio = true;
            }
            // The test is strict: 183 days sets Deteccion6Meses, and 182 does not.
            if (ultimo_gcapilar > 182)
            {
                App.global.Deteccion6Meses = true;
            }
            if ((ultimo_previocancermama < 30 || App.global.paciente.base_cruce.ind_cancer_mama == "1"))
            {
                App.global.CuestionarioCancerMamaPrevio = true;
            }
            if ((ultimo_previocancerprostata < 30 || App.global.paciente.base_cruce.ind_cancer_prostata == "1"))
            {
                App.global.CuestionarioCancerProstataPrevio = true;
            }

            if ((ultimo_cancermama < 30 || App.global.paciente.base_cruce.ind_cancer_mama == "1"))
            {
                App.global.CuestionarioCancerMama = true;
            }
            if ((ultimo_cancerprostata < 30 || App.global.paciente.base_cruce.ind_cancer_prostata == "1"))
            {
                App.global.CuestionarioCancerProstata = true;
            }

            #endregion

            var ert = new ValidacionesCHKT.IsResultado();
            var eww = new ValidacionesCHKT.IsDiagnostico();
            var eww2 = new ValidacionesCHKT.IsRiesgo();
            var ess = new ValidacionesCHKT.IsEmbarazada();
            var res = new ValidacionesCHKT.IsCuestionario();

            // The checks run in this order, so IsCuestionario takes priority over IsEmbarazada,
            // and the antecedentes questionnaire is the fallback. Each push runs on the main
            // thread, and the page returns to Waiting after the push completes.
            if (res.Resultado())
            {
                Device.BeginInvokeOnMainThread(async () => {
                    // This page receives the full responses, including cccr, rather than the
                    // single records stored on App.global.
                    await inavigation.PushAsync(new ChktMensajeCuestionariosPage(false,pcd, pch, pccm, pccp, cccr));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
              
            }
            else if (ess.Resultado())
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await inavigation.PushAsync(new ChktEmbarazadaPage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () => {
                    await inavigation.PushAsync(new ChktCuestionarioAntecedentes());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }

        }


        /// <summary>
        /// Returns age as text such as "30 años 2 meses" and, as side effects, stores whole years
        /// in this.edad and App.edad. Example: born on the 20th of month 5, today the 10th of month
        /// 8, 30 years apart. months = 3 and years stays 30; then months becomes 15, minus one for
        /// the day gives 14, and 14 % 12 = 2.
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int years = hoy.Year - fnacimiento.Year;

            int months = hoy.Month - fnacimiento.Month;
            // Takes a year off when this year's birthday has not come yet, either in an earlier
            // month or earlier in the same month.
            if (months < 0 || (months == 0 && hoy.Day < fnacimiento.Day))
            {
                years--;
            }
            // Adding 12 turns a negative month difference positive before the modulo. For example,
            // born month 8 day 10 with today month 5 day 20 gives -3 + 12 = 9 months.
            months = 12 + months;
            if (hoy.Day < fnacimiento.Day)
            {
                months--;
            }
            months %= 12;
            String anios = (years == 1) ? " año " : " años ";
            String meses = (months == 1) ? " mes " : " meses";
            this.edad = years;

            App.edad = "" + years;

            return years.ToString() + anios + months.ToString() + meses;
        }
        /// <summary>
        /// Whole days between fecha and now, truncated toward zero. A date 36 hours ago gives 1,
        /// and one 36 hours ahead gives -1.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            // Converts ticks to milliseconds, then seconds, minutes, hours and days, with each
            // step an integer division.
            var diastrans = (DateTime.Now.Ticks - fecha.Ticks) / TimeSpan.TicksPerMillisecond / 1000 / 60 / 60 / 24;
            return (int)diastrans;
        }
        /// <summary>
        /// Returns the EsVigente result cached in the AppModel when it was fetched today and has an
        /// Nss. Otherwise it calls ServiceClient.ValidityAsync.
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask(List<string> datosPersona)
        {
            RespuestaValidity resp = new RespuestaValidity();

            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date || _appModel.EsVigente.Nss == null)
            {
                // Sends only the first ten characters of the NSS at index 0. A shorter NSS makes
                // Substring throw, which faults the returned task.
                resp = await ServiceClient.ValidityAsync(datosPersona[0].Substring(0, 10)).ConfigureAwait(true);
            }
            else
            {
                resp = _appModel.EsVigente;
            }
            return resp;
        }
    }
}
