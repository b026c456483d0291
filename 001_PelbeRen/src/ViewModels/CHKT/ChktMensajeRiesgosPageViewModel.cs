/*
 * Builds the risk-message screen. On construction it logs the screen to analytics. Init then loads
 * the saved app model, the patient's age, a set of PPD cut-off values and the completion dates of
 * six questionnaires, turns them into one flag per condition, and asks ChktServices for the
 * matching message. A reply with messages is saved to local storage and its first description is
 * shown through lMensaje; an empty reply moves to ChktHomePage, and a null reply shows a
 * connection alert. The Aceptar command re-reads the questionnaires and tests an ordered chain of
 * validation checks to choose the next page.
 */
using PelbeRen.Classes;
using PelbeRen.Classes.ValidacionesCHKT;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKT;
using PelbeRen.Pages.CHKTCuestionarios;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKT
{
    public class ChktMensajeRiesgosPageViewModel : ObservableObject
    {
        INavigation inavigation;
        private string lmensaje_vm = "";
        public ICommand RecordatorioCommand { get; set; }
        public ICommand AceptarCommand { get; set; }
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        ChktMensaje mensaje;
        ChktMensaje mensajes;
        private bool bAceptarVisible_vm;
        private bool bProgramaRecordatorioVisible_vm;
        private bool bContinuarCuestionariosVisible_vm;
        ILocalStorage _localStorage;
        private AppModel _appModel;
        private bool IsRunning_vm;
        /// <summary>
        /// Days since the matching questionnaire was last completed. The start value 100 stays when
        /// the server returns no record, and because 100 is over the 30-day window used in Init,
        /// that condition's flag falls to "S" unless its base_cruce indicator is "1".
        /// </summary>
        private int ultimo_diabetes = 100;
        private int ultimo_hipertension = 100;
        private int ultimo_cancermama = 100;
        private int ultimo_cancerprostata = 100;
        private int ultimo_cancercolon = 100;
        private int ultimo_previocancercr = 100;
        /// <summary>
        /// Whole years of age, written by calcularEdad before Init's first await and read by the
        /// sex and age branches in Init.
        /// </summary>
        private int edad;

        public ChktMensajeRiesgosPageViewModel(INavigation navigation, bool home)
        {
            // The IAnalyticsService lookup is null-conditional, so a missing registration only
            // skips that event; the Firebase calls record the screen name with item id 31.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Mensaje_Riesgos");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Mensaje_Riesgos", "Page");

            var screen = new Dictionary<string, object> {
                    {ParameterName.ItemId, 31 },
                    {ParameterName.ItemName, "CHKT_Mensaje_Riesgos" }
                };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, screen);

            // Init is async void and hands control back here at its first incomplete await, so
            // Setup assigns inavigation and the commands while the server calls are still running;
            // Init's later navigation reads that field.
            Init(home);
            Setup(navigation);

            // The push is awaited before GarbagePageCollector is called with the constructor's
            // navigation, so that call runs only once HomePage is on the stack.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        public string lMensaje
        {
            get
            {
                return lmensaje_vm;
            }
            set
            {
                lmensaje_vm = value;
                this.OnPropertyChanged("lMensaje");
            }
        }

        public bool bAceptarVisible
        {
            get
            {
                return bAceptarVisible_vm;
            }
            set
            {
                bAceptarVisible_vm = value;
                this.OnPropertyChanged("bAceptarVisible");
            }
        }

        public bool bContinuarCuestionariosVisible
        {
            get
            {
                return bContinuarCuestionariosVisible_vm;
            }
            set
            {
                bContinuarCuestionariosVisible_vm = value;
                this.OnPropertyChanged("bContinuarCuestionariosVisible");
            }
        }

        public bool bProgramaRecordatorioVisible
        {
            get
            {
                return bProgramaRecordatorioVisible_vm;
            }
            set
            {
                bProgramaRecordatorioVisible_vm = value;
                this.OnPropertyChanged("bProgramaRecordatorioVisible");
            }
        }

        public bool IsRunning
        {
            get { return IsRunning_vm; }
            set
            {
                IsRunning_vm = value;
                this.OnPropertyChanged("IsRunning");
            }
        }

        private async void Init(bool respuesta)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            calcularEdad(App.global.paciente.fecha_nacimiento, System.DateTime.Now);

            // The PPD reply supplies the corte_* values that are sent in place of a condition's
            // flag when its questionnaire was completed within the last 30 days.
            ChktPPDData calculo_riesgo = await ChktServices.GetPPD(App.global.paciente.getId());

            // Only the Aceptar button starts visible, and the busy indicator stays on until the
            // end of Init.
            bAceptarVisible = true;
            bProgramaRecordatorioVisible = false;
            bContinuarCuestionariosVisible = false;
            IsRunning = true;

            // ConfigureAwait(false) lets the rest of Init continue off the UI thread, which is why
            // the navigation and alert further down go through Device.BeginInvokeOnMainThread.
            // Each lookup is awaited in turn, so the six requests run one after another.
            ChktPacienteCuestionarioL pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
            ChktPacienteCuestionarioL pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);
            ChktPacienteCuestionarioL cccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000013").ConfigureAwait(false);

            ChktPacienteCuestionarioL b = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000014").ConfigureAwait(false);

            // The null test is on each response just fetched, so a null response is skipped.
            if (pcd != null && pcd.data.Length != 0)
            {
                // Only the first record's ultimo_completado is used. DiasTranscurridos truncates
                // to whole days, so a completion 30 days and 20 hours ago gives 30 and still
                // counts as recent.
                ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(pcd.data[0].ultimo_completado));
            }
            if (pch != null && pch.data.Length != 0)
            {
                ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(pch.data[0].ultimo_completado));
            }
            if (pccm != null && pccm.data.Length != 0)
            {
                ultimo_cancermama = DiasTranscurridos(Convert.ToDateTime(pccm.data[0].ultimo_completado));
            }
            if (pccp != null && pccp.data.Length != 0)
            {
                ultimo_cancerprostata = DiasTranscurridos(Convert.ToDateTime(pccp.data[0].ultimo_completado));
            }
            if (cccr != null && cccr.data.Length != 0)
            {
                ultimo_cancercolon = DiasTranscurridos(Convert.ToDateTime(cccr.data[0].ultimo_completado));
            }

            // The previous colorectal questionnaire is stored in b, and the guard checks b.
            if (b != null && b.data.Length != 0)
            {
                ultimo_previocancercr = DiasTranscurridos(Convert.ToDateTime(b.data[0].ultimo_completado));
            }

            ChktMensaje mensaje;

            // The sex test is an exact string match. Any value other than "Hombre" takes the else
            // branch, which sends "0" as the second argument and fills the mama slots in place of
            // the prostate ones.
            if (App.global.paciente.sexo == "Hombre")
            {
                // && binds tighter than ||, so this reads as ages 20 to 39 inclusive, or over 74.
                if (edad >= 20 && edad <= 39 || edad > 74)
                {
                    // Each derived flag follows one rule. It is "N" when the base_cruce indicator
                    // is "1"; otherwise it is the PPD cut-off when the questionnaire is at most 30
                    // days old; otherwise it is "S". For example, t = "0" with ultimo_diabetes =
                    // 12 sends corte_diabetes, while t = "0" with no diabetes record (still 100)
                    // sends "S". The colorectal flag counts as recent if either the colon
                    // questionnaire or the previous-colorectal questionnaire is.
                    mensaje = await ChktServices.GetMensajeV2Riesgos("riesgo",
                        "1",
                        App.global.paciente.vigencia ? "1" : "0",
                        App.global.paciente.base_cruce.t,
                        App.global.paciente.base_cruce.riesgo_presionalta,
                        "N",
                        App.global.paciente.base_cruce.ind_cancer_prostata,
                        App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                        App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                        "N",
                        App.global.paciente.base_cruce.ind_cancer_prostata == "1" ? "N" : ultimo_cancerprostata <= 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                        App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                        App.global.paciente.base_cruce.ind_cancer_cr);
                    // The reply is copied to the field mensajes, which the checks after the
                    // branches read; the local mensaje declared above hides the field of the same
                    // name.
                    mensajes = mensaje;
                }
                else
                {
                    mensaje = await ChktServices.GetMensajeV2Riesgos("riesgo",
                        "1",
                        App.global.paciente.vigencia ? "1" : "0",
                        App.global.paciente.base_cruce.t,
                        App.global.paciente.base_cruce.riesgo_presionalta,
                        "N",
                        App.global.paciente.base_cruce.ind_cancer_prostata,
                        App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                        App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                        "N",
                        App.global.paciente.base_cruce.ind_cancer_prostata == "1" ? "N" : ultimo_cancerprostata <= 30 ? calculo_riesgo.data.corte_cancer_prostata : "S",
                        App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                        App.global.paciente.base_cruce.ind_cancer_cr);
                    mensajes = mensaje;
                }

            }
            else
            {
                // Women aged 39 or younger get the mama flag from the base indicator alone ("N" if
                // it is "1", otherwise "S"), with no 30-day cut-off lookup.
                if (edad <= 39)
                {
                    mensaje = await ChktServices.GetMensajeV2Riesgos("riesgo",
                        "0",
                        App.global.paciente.vigencia ? "1" : "0", //Vigencia CHKT
                        App.global.paciente.base_cruce.t,
                        App.global.paciente.base_cruce.riesgo_presionalta,
                        App.global.paciente.base_cruce.ind_cancer_mama,
                        "N",
                        App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                        App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                        App.global.paciente.base_cruce.ind_cancer_mama == "1" ? "N" : "S",
                        "N",
                        App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                        App.global.paciente.base_cruce.ind_cancer_cr);
                    mensajes = mensaje;
                }
                else
                {
                    // From age 40 on, the mama flag follows the same three-way rule as the other
                    // conditions, using ultimo_cancermama and corte_cancer_mama.
                    mensaje = await ChktServices.GetMensajeV2Riesgos("riesgo",
                        "0",
                        App.global.paciente.vigencia ? "1" : "0", //Vigencia CHKT
                        App.global.paciente.base_cruce.t,
                        App.global.paciente.base_cruce.riesgo_presionalta,
                        App.global.paciente.base_cruce.ind_cancer_mama,
                        "N",
                        App.global.paciente.base_cruce.t == "1" ? "N" : ultimo_diabetes <= 30 ? calculo_riesgo.data.corte_diabetes : "S",
                        App.global.paciente.base_cruce.riesgo_presionalta == "1" ? "N" : ultimo_hipertension <= 30 ? calculo_riesgo.data.corte_ht : "S",
                        App.global.paciente.base_cruce.ind_cancer_mama == "1" ? "N" : ultimo_cancermama <= 30 ? calculo_riesgo.data.corte_cancer_mama : "S",
                        "N",//No aplica este campo si es mujer
                        App.global.paciente.base_cruce.ind_cancer_cr == "1" ? "N" : ultimo_previocancercr <= 30 || ultimo_cancercolon <= 30 ? calculo_riesgo.data.corte_cancer_cr : "S",
                        App.global.paciente.base_cruce.ind_cancer_cr);
                    mensajes = mensaje;
                }
            }

            // There are three outcomes. A reply with messages is cached in the app model,
            // persisted and its first description displayed. An empty reply queues navigation to
            // ChktHomePage. A null reply only raises a connection alert and leaves the user on
            // this page.
            if (mensajes != null)
            {
                if (mensajes.data.Length > 0)
                {
                    _appModel.mensajesCHKT = mensajes;
                    _localStorage.SaveLocalData(_appModel);

                    lMensaje = mensajes.data[0].descripcion;
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await inavigation.PushAsync(new ChktHomePage());
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                });
            }
            // This runs on every path, so the busy indicator clears whether a message was shown, a
            // page change was queued or the alert was raised.
            IsRunning = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;

            // PushAsync is not awaited here, so the command returns before the reminder page is
            // shown.
            RecordatorioCommand = new Command(() => { inavigation.PushAsync(new ChktProgramarRecordatorioPage()); });

            AceptarCommand = new Command(btnAceptarAsync);

            ContinuarCommand = new Command(
             async () =>
             {
                 await inavigation.PopAsync();
             });
        }

        /// <summary>
        /// Computes age from the birth date and today. Years drop by one while this year's birthday
        /// is still ahead, and months are counted modulo 12. For birth month 8 and current month 3,
        /// meses starts at -5 and anos is lowered by one; 12 + -5 gives 7, reduced to 6 if today's
        /// day is before the birth day. Besides returning text such as "34 años 6 meses", it stores
        /// the whole years in edad and, as text, in App.edad.
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int anos = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;

            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
            {
                anos--;
            }

            // Adding 12 turns a negative month difference into the months since the last birthday.
            // The % 12 below folds a non-negative difference back: 0 becomes 12, then 0.
            meses = 12 + meses;

            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }

            meses = meses % 12;

            string _anos = anos == 1 ? " año " : " años ";
            string _meses = meses == 1 ? " mes " : " meses";

            edad = anos;
            App.edad = anos.ToString();
            return anos + _anos + meses + _meses;
        }

        /// <summary>
        /// Re-reads the questionnaires so the next page gets current records, then tests the
        /// validators in a fixed order and navigates to the first one that applies. The order is
        /// the result page, then the questionnaire message page (given five of the records), then
        /// the pregnancy page, else the antecedents questionnaire. Reordering the tests changes
        /// which page a patient sees when several apply.
        /// </summary>
        private async void btnAceptarAsync()
        {
            ChktPacienteCuestionarioL pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
            ChktPacienteCuestionarioL pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);
            ChktPacienteCuestionarioL cccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000013").ConfigureAwait(false);

            ChktPacienteCuestionarioL b = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000014").ConfigureAwait(false);

            IsResultado getIsResultado = new IsResultado();
            IsDiagnostico getIsDiagnostico = new IsDiagnostico();
            IsRiesgo getIsRiesgo = new IsRiesgo();
            IsEmbarazada getIsEmbarazada = new IsEmbarazada();
            IsCuestionario getIsCuestionario = new IsCuestionario();

            // IsResultado is awaited, while the later checks are synchronous; the first true
            // result ends the chain.
            if ((await getIsResultado.Resultado()))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else if (getIsCuestionario.Resultado())
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeCuestionariosPage(false, pcd, pch, pccm, pccp, cccr));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else if (getIsEmbarazada.Resultado())
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktEmbarazadaPage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktCuestionarioAntecedentes());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
        }

        /// <summary>
        /// Whole days from fecha to now: the tick difference is divided by TicksPerDay. Integer
        /// division truncates toward zero, so 2.9 days gives 2. A date later than now gives zero or
        /// a negative number, which passes the 30-day test in Init.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            return (int)((DateTime.Now.Ticks - fecha.Ticks) / TimeSpan.TicksPerDay);
        }
    }
}
