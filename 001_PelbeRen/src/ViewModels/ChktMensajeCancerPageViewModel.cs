/*
 * Shows the patient a screening message and, once it is accepted, sends them on to the next page.
 * The constructor logs the screen to analytics. Init then picks a message code from the patient's
 * sex, computed age, vigencia flag and the respuesta argument, fetches that message, stores it
 * locally and binds its text to lMensaje. Setup wires the commands, and AceptarBtn fetches four
 * patient questionnaires and pushes either ChktHomePage or ChktMensajeResultadoPage. State is
 * shared through App.global, App.edad and the edad field, which calcularEdad must set before any
 * branch reads it.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Pages;
using PelbeRen.Entities;
using PelbeRen.Classes;
using Plugin.FirebaseAnalytics;
using System.Collections.Generic;
using System.Linq;
using PelbeRen.Interfaces;

namespace PelbeRen.ViewModels
{
    public class ChktMensajeCancerPageViewModel : ObservableObject
    {
        INavigation inavigation;
        private ChktMensaje mensaje;
        private ChktMensaje mensajes;   
        private bool bAceptarVisible_vm;
        private bool bProgramaRecordatorioVisible_vm;
        private bool bContinuarCuestionariosVisible_vm;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        private bool IsRunning_vm;
        /// <summary>
        /// Whole years of age, set by calcularEdad during Init. Both Init's message choice and
        /// AceptarBtn's routing read it.
        /// </summary>
        private int edad;
        public ICommand RecordatorioCommand { get; set; }
        public ICommand AceptarCommand { get; set; }
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        private string lmensaje_vm = "";
        /// <summary>
        /// Days since each questionnaire was last completed. The value 100 stays when the matching
        /// request returns null or an empty data array.
        /// </summary>
        int ultimo_diabetes = 100;
        int ultimo_hipertension = 100;
        int ultimo_cancermama = 100;
        int ultimo_cancerprostata = 100;
        public ChktMensajeCancerPageViewModel(INavigation navigation, bool previocancer, bool respuesta)
        {
            // The null-conditional call skips the log when no IAnalyticsService is registered. The
            // Firebase calls below record the same screen name.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Mensaje_Cancer");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Mensaje_Cancer", "Page");
            Dictionary<string, object> parametros = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 28 },
                { ParameterName.ItemName, "CHKT_Mensaje_Cancer" },
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parametros);
            // Init is async void and is not awaited, so Setup runs as soon as Init reaches an
            // await that is still pending. Commands and inavigation can therefore be set before
            // the message arrives.
            Init(respuesta);
            Setup(navigation);
            // The push is awaited before RemoveAllPages is called on the same navigation stack.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        private async void Init(bool respuesta)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // This must run before the branches below, because they compare against the edad field
            // that it assigns.
            calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);
            bAceptarVisible = false;
            bProgramaRecordatorioVisible = false;
            bContinuarCuestionariosVisible = false;
            IsRunning = true;
            // Only the exact string "Mujer" takes this branch. Any other value, including
            // "Hombre", falls to the else branch.
            if (App.global.paciente.sexo == "Mujer")
            {
                // For women older than 69, only vigencia decides the code. respuesta is ignored
                // and BolitaMama is left unchanged.
                if (edad > 69)
                {
                    if (App.global.paciente.vigencia)
                    {
                        App.global.msj = "MG020";
                    }
                    else
                    {
                        App.global.msj = "MG033";
                    }
                }
                else if (respuesta)
                {
                    // Only this path sets BolitaMama to true. The other paths for women 69 or
                    // younger clear it.
                    App.global.msj = "MG021";
                    App.global.BolitaMama = true;
                }
                else
                {
                    if (App.global.paciente.vigencia)
                    { 
                        App.global.msj = "MG020";
                        App.global.BolitaMama = false;
                    }
                    else
                    {
                        App.global.msj = "MG033";
                        App.global.BolitaMama = false;
                    }
                }
            }
            else
            {
                // For everyone else, vigencia alone chooses between the two codes.
                if (App.global.paciente.vigencia)
                {
                    App.global.msj = "MG025";
                }
                else
                {
                    App.global.msj = "MG032";
                }
            }
            // Only the accept button is shown. The reminder and continue flags stay false on every
            // path.
            bAceptarVisible = true;
            bProgramaRecordatorioVisible = false;
            bContinuarCuestionariosVisible = false;
            mensaje = await ChktServices.GetMensaje(App.global.msj);
            if (mensaje != null && mensaje.data.Any())
            {
                // The text is cached and shown only when the first entry exists. An empty data
                // array goes to the alert below.
                if (mensaje.data[0] != null)
                {
                    _appModel.mensajesCHKT = mensaje;
                    _localStorage.SaveLocalData(_appModel);
                    lMensaje = mensaje.data[0].descripcion;
                }
            }
            else
            {
                // Reached when the service returns null or a message with no entries.
                await App.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el " +
                        "servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
            }
            // Runs after both the success path and the alert, so the busy indicator always clears.
            IsRunning = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            AceptarCommand = new Command(AceptarBtn);
            RecordatorioCommand = new Command(() =>
            {
                // The push is not awaited, so the command returns before navigation finishes.
                inavigation.PushAsync(new ChktProgramarRecordatorioPage());
            });
            ContinuarCommand = new Command(() =>
            {
                inavigation.PopAsync();
            });
        }

        public string lMensaje
        {
            get { return lmensaje_vm; }
            set
            {
                lmensaje_vm = value;
                OnPropertyChanged("lMensaje");
            }
        }

        public bool bAceptarVisible
        {
            get { return bAceptarVisible_vm; }
            set
            {
                bAceptarVisible_vm = value;
                OnPropertyChanged("bAceptarVisible");
            }
        }

        public bool bContinuarCuestionariosVisible
        {
            get { return bContinuarCuestionariosVisible_vm; }
            set
            {
                bContinuarCuestionariosVisible_vm = value;
                OnPropertyChanged("bContinuarCuestionariosVisible");
            }
        }

        public bool bProgramaRecordatorioVisible
        {
            get { return bProgramaRecordatorioVisible_vm; }
            set
            {
                bProgramaRecordatorioVisible_vm = value;
                OnPropertyChanged("bProgramaRecordatorioVisible");
            }
        }

        /// <summary>
        /// Subtracts years and months and then corrects for a birthday not yet reached. For
        /// example, birth 15 March 1980 and today 10 March 2024 give años 44 and meses 0. The
        /// earlier day lowers años to 43 and gives "43 años 11 meses".
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int años = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;

            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
            {
                años--;
            }
            // Adding 12 turns a negative month difference into a positive one. One month is then
            // removed if the day has not been reached, and % 12 brings the value back into the
            // range 0 to 11.
            meses = 12 + meses;
            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }
            meses = meses % 12;
            string ast = "";
            string astm = "";
            if (años == 1) { ast = " año "; } else { ast = " años "; }
            if (meses == 1) { astm = " mes "; } else { astm = " meses"; }
            edad = años;
            App.edad = años.ToString();

            return años.ToString() + ast + meses.ToString() + astm;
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
        /// Fetches four questionnaires one after another, then picks the next page from base_cruce,
        /// sex and age.
        /// </summary>
        private async void AceptarBtn()
        {
            ChktPacienteCuestionarioL pcd = new ChktPacienteCuestionarioL();
            ChktPacienteCuestionarioL pch = new ChktPacienteCuestionarioL();
            ChktPacienteCuestionarioL pccm = new ChktPacienteCuestionarioL();
            ChktPacienteCuestionarioL pccp = new ChktPacienteCuestionarioL();
            // With ConfigureAwait(false), the code after these awaits may run off the UI thread.
            // That is why each navigation below is sent through Device.BeginInvokeOnMainThread.
            pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
            pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
            pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
            pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);

            // Only the first data entry's ultimo_completado is used for each questionnaire.
            if (pcd != null && pcd.data.Length != 0) { ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(pcd.data[0].ultimo_completado)); }
            if (pch != null && pch.data.Length != 0) { ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(pch.data[0].ultimo_completado)); }
            if (pccm != null && pccm.data.Length != 0) { ultimo_cancermama = DiasTranscurridos(Convert.ToDateTime(pccm.data[0].ultimo_completado)); }
            if (pccp != null && pccp.data.Length != 0) { ultimo_cancerprostata = DiasTranscurridos(Convert.ToDateTime(pccp.data[0].ultimo_completado)); }

            // Only the first two questionnaires count toward tieneCuestionarios. The other two
            // only update their day counters.
            bool tieneCuestionarios = (pcd != null && pcd.data.Length != 0) || (pch != null && pch.data.Length != 0);

            // When base_cruce.t and riesgo_presionalta are both "1", a man aged 45 or under or
            // over 74, or a woman over 69, goes to ChktHomePage even if he or she has
            // questionnaires. A man of 30 with t "0" and questionnaires would reach the next
            // branch instead.
            if ((App.global.paciente.base_cruce.t == "1" && App.global.paciente.base_cruce.riesgo_presionalta == "1") && ((App.global.paciente.sexo == "Hombre" && (edad <= 45 || edad > 74)) || (App.global.paciente.sexo == "Mujer" && edad > 69)))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktHomePage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else if (App.global.paciente.sexo == "Hombre" && ((edad >= 20 && edad <= 45) || edad > 74) && tieneCuestionarios)
            {
                // Men aged 20 to 45 or over 74 who have questionnaires see the result page. A man
                // under 20 falls through to ChktHomePage.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else if (App.global.paciente.sexo == "Mujer" && ((edad >= 20 && edad <= 39) || edad > 69) && tieneCuestionarios)
            {
                // Same rule for women, with the age ranges 20 to 39 and over 69.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(false));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else
            {
                // Every other case, including patients without questionnaires, goes to
                // ChktHomePage.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktHomePage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
        }
        private int DiasTranscurridos(DateTime fecha)
        {
            // One tick is 100 nanoseconds, so dividing by 10000 gives milliseconds and the later
            // divisions give days. Integer division drops partial days, so 36 hours becomes 1, and
            // a date in the future gives a negative count.
            return Convert.ToInt32((DateTime.Now.Ticks - fecha.Ticks) / 10000 / 1000 / 60 / 60 / 24);
        }
    }
}
