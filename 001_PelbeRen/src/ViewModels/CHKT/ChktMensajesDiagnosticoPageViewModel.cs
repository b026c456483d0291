/*
 * Builds the diagnosis-message screen. The constructor logs the screen to analytics. Init then
 * loads the saved app model and the patient's age, reads four questionnaire dates, and requests
 * the diagnosis message from ChktServices using vigencia, sex and base_cruce indicators. A reply
 * with messages is stored in local storage and its first description is shown in lMensaje; an
 * empty reply opens ChktBienvenidaPage, and a null reply shows a connection alert. The Aceptar
 * command re-reads five questionnaires and sends the user to the first page whose validation check
 * applies, with a risk check placed between the result check and the questionnaire check.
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
    public class ChktMensajesDiagnosticoPageViewModel : ObservableObject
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
        /// Days since each questionnaire was last completed, kept at 100 when no record comes back.
        /// </summary>
        private int ultimo_diabetes = 100;
        private int ultimo_hipertension = 100;
        private int ultimo_cancermama = 100;
        private int ultimo_cancerprostata = 100;
        private int edad;

        public ChktMensajesDiagnosticoPageViewModel(INavigation navigation, bool home)
        {
            // Same analytics pattern as the risk screen, here with item id 32 and the diagnosis
            // screen name.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Mensaje_Diagnosticos");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Mensaje_Diagnosticos", "Page");

            var screen = new Dictionary<string, object> {
                    {ParameterName.ItemId, 32 },
                    {ParameterName.ItemName, "CHKT_Mensaje_Diagnosticos" }
                };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, screen);

            // Init returns here at its first incomplete await, so Setup assigns inavigation and
            // the commands while the requests are still pending; Init's navigation later depends
            // on that field.
            Init(home);
            Setup(navigation);

            // The push completes before GarbagePageCollector runs with the constructor's
            // navigation, so HomePage is already on the stack at that point.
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

            // calcularEdad runs before the first await, so edad and App.edad are set on the
            // constructor's thread.
            calcularEdad(App.global.paciente.fecha_nacimiento, System.DateTime.Now);

            bAceptarVisible = true;
            bProgramaRecordatorioVisible = false;
            bContinuarCuestionariosVisible = false;
            IsRunning = true;

            // ConfigureAwait(false) lets Init resume off the UI thread, so its page changes and
            // alert are marshalled with Device.BeginInvokeOnMainThread. The four lookups run one
            // after another.
            ChktPacienteCuestionarioL pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
            ChktPacienteCuestionarioL pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);

            // Only the first record's date counts; a null reply or empty data keeps the default of
            // 100.
            if (pcd != null && pcd.data.Length != 0)
            {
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

            ChktMensaje mensaje;

            // The two calls differ only in which cancer slot takes a base_cruce indicator: men
            // send ind_cancer_prostata with "N" for mama, and women the reverse. In this call the
            // vigencia flag comes before the sex flag, the opposite order from the risk screen's
            // GetMensajeV2Riesgos call.
            if (App.global.paciente.sexo == "Hombre")
            {
                mensaje = await ChktServices.GetMensajeV2Diagnosticos("diagnostico",
                    App.global.paciente.vigencia ? "1" : "0",// vigencia,
                    App.global.paciente.sexo == "Hombre" ? "1" : "0", //Sexo
                    App.global.paciente.base_cruce.t,
                    App.global.paciente.base_cruce.riesgo_presionalta,
                    "N",
                    App.global.paciente.base_cruce.ind_cancer_prostata,
                    App.global.paciente.base_cruce.ind_cancer_cr);
                mensajes = mensaje;
            }
            else
            {
                mensaje = await ChktServices.GetMensajeV2Diagnosticos("diagnostico",
                    App.global.paciente.vigencia ? "1" : "0",// vigencia,
                    App.global.paciente.sexo == "Hombre" ? "1" : "0", //Sexo
                    App.global.paciente.base_cruce.t,
                    App.global.paciente.base_cruce.riesgo_presionalta,
                    App.global.paciente.base_cruce.ind_cancer_mama,
                    "N",
                    App.global.paciente.base_cruce.ind_cancer_cr);
                mensajes = mensaje;
            }

            // A reply with messages is cached, persisted and its first description displayed; an
            // empty reply queues a page change; a null reply only shows the connection alert.
            if (mensajes != null)
            {
                if (mensajes.data.Length != 0)
                {
                    _appModel.mensajesCHKT = mensajes;
                    _localStorage.SaveLocalData(_appModel);
                    lMensaje = mensajes.data[0].descripcion;
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // An empty diagnosis reply leads to ChktBienvenidaPage with true, where
                        // the risk screen goes to ChktHomePage.
                        await inavigation.PushAsync(new ChktBienvenidaPage(true));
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
            // This runs on every path, clearing the busy indicator even when navigation has only
            // been queued.
            IsRunning = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;

            // The push is not awaited, so the command completes before the reminder page appears.
            RecordatorioCommand = new Command(() => { inavigation.PushAsync(new ChktProgramarRecordatorioPage()); });

            AceptarCommand = new Command(btnAceptarAsync);

            ContinuarCommand = new Command(
             async () =>
             {
                 await inavigation.PopAsync();
             });
        }

        /// <summary>
        /// Same age calculation as the risk screen: whole years, less one before this year's
        /// birthday, plus months modulo 12. For birth month 8 and current month 3, the result is
        /// one year less and 7 months (6 if today's day is before the birth day). edad and App.edad
        /// are written as side effects.
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int anos = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;

            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
                anos--;

            meses = 12 + meses;

            if (hoy.Day < fnacimiento.Day)
                meses--;

            meses = meses % 12;

            string _anos = anos == 1 ? " año " : " años ";
            string _meses = meses == 1 ? " mes " : " meses";

            edad = anos;
            App.edad = anos.ToString();
            return anos + _anos + meses + _meses;
        }

        /// <summary>
        /// Checks run in order, and the first true one decides the page: result, then risk
        /// (awaited), then questionnaires with the five records fetched here, then pregnancy, else
        /// the antecedents questionnaire. Because the risk check comes before the questionnaire
        /// check, a patient for whom both apply sees ChktMensajesRiesgosPage.
        /// </summary>
        private async void btnAceptarAsync()
        {
            ChktPacienteCuestionarioL pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
            ChktPacienteCuestionarioL pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);
            ChktPacienteCuestionarioL cccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000013").ConfigureAwait(false);

            IsResultado getIsResultado = new IsResultado();
            IsDiagnostico getIsDiagnostico = new IsDiagnostico();
            IsRiesgo getIsRiesgo = new IsRiesgo();
            IsEmbarazada getIsEmbarazada = new IsEmbarazada();
            IsCuestionario getIsCuestionario = new IsCuestionario();

            if ((await getIsResultado.Resultado()))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else if (await getIsRiesgo.ResultadoAsync())
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajesRiesgosPage(false));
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
        /// Whole days from fecha to now, from the tick difference divided by TicksPerDay and
        /// truncated toward zero; a future date gives zero or less.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            return (int)((DateTime.Now.Ticks - fecha.Ticks) / TimeSpan.TicksPerDay);
        }
    }
}
