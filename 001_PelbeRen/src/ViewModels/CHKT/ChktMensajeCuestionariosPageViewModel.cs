/*
 * Shows the message that comes before the screening questionnaires and decides which page the
 * patient sees next. The constructor logs the screen, then starts Init. Init computes the age and
 * asks ChktServices for a message chosen by sex, the vigencia flag and which questionnaire lists
 * are empty. It then caches that message in local storage and shows its first description. Setup
 * stores the navigation and builds the commands. AceptarCommand fetches the patient's five
 * questionnaire records again and pushes one of four pages, depending on which records have
 * entries and on the patient's sex.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKTCuestionarios;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKT
{
    public class ChktMensajeCuestionariosPageViewModel : ObservableObject
    {
        #region Attributes
        private INavigation inavigation;
        private string lmensaje_vm = "";
        private ChktMensaje mensaje;
        private ChktMensaje mensajes;

        /// <summary>
        /// Days since each questionnaire was last completed; 100 stays in place when the matching
        /// App.global record is null.
        /// </summary>
        private int ultimo_diabetes = 100;
        private int ultimo_hipertension = 100;
        private int ultimo_cancermama = 100;
        private int ultimo_cancerprostata = 100;
        private int ultimo_cancercolon = 100;

        private bool bAceptarVisible_vm;
        private bool bProgramaRecordatorioVisible_vm;
        private bool bContinuarCuestionariosVisible_vm;

        private ILocalStorage _localStorage;
        private AppModel _appModel;

        private bool IsRunning_vm;
        private int edad;
        #endregion


        #region Properties
        public ICommand RecordatorioCommand { get; set; }

        public ICommand AceptarCommand { get; set; }
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        #endregion

        #region Constructor

        public ChktMensajeCuestionariosPageViewModel(INavigation navigation, bool home, ChktPacienteCuestionarioL pcd, ChktPacienteCuestionarioL pch, ChktPacienteCuestionarioL pccm, ChktPacienteCuestionarioL pccp, ChktPacienteCuestionarioL cccr)
        {
            IAnalyticsService analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("CHKT_Mensaje_Cuestionarios");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Mensaje_Cuestionarios", "Page");
            var data = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 29 },
                { ParameterName.ItemName, "CHKT_Mensaje_Cuestionarios" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, data);

            // Init is async void and not awaited. Everything before its first await (age, button
            // flags, day counts) runs now, and the rest finishes after the constructor has
            // returned and Setup has run.
            Init(home, pcd, pch, pccm, pccp, cccr);

            Setup(navigation);


            // RemoveAllPages gets the constructor's navigation, the same object Setup stores in
            // inavigation, and is called only after the home page push has completed.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }
        #endregion

        #region Methods
        /// <summary>
        /// Needs non-null pcd, pch and cccr with non-null data, plus pccp for a man or pccm for
        /// anyone else; the other one of those two is never read. Each list maps to "0" when it has
        /// entries and "1" when it is empty.
        /// </summary>
        async void Init(bool respuesta, ChktPacienteCuestionarioL pcd, ChktPacienteCuestionarioL pch, ChktPacienteCuestionarioL pccm, ChktPacienteCuestionarioL pccp, ChktPacienteCuestionarioL cccr)
        {


            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            //Usa la fecha de la variable global de nacimiento, en caso de que el paciente sea nuevo se calcula la edad
            calcularEdad(App.global.paciente.fecha_nacimiento, System.DateTime.Now);

            // Only the accept button starts visible; nothing in this class turns the reminder or
            // continue buttons on.
            bAceptarVisible = true;
            bProgramaRecordatorioVisible = false;
            bContinuarCuestionariosVisible = false;



            // IsRunning stays true across the server request and is cleared whether or not a
            // message came back.
            IsRunning = true;

            if (App.global.pcd != null)
            {
                ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(App.global.pcd.ultimo_completado));
            }
            if (App.global.pch != null)
            {
                ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(App.global.pch.ultimo_completado));
            }
            if (App.global.pccm != null)
            {
                ultimo_cancermama = DiasTranscurridos(Convert.ToDateTime(App.global.pccm.ultimo_completado));
            }
            if (App.global.pccp != null)
            {
                ultimo_cancerprostata = DiasTranscurridos(Convert.ToDateTime(App.global.pccp.ultimo_completado));
            }
            if (App.global.cccr != null)
            {
                ultimo_cancercolon = DiasTranscurridos(Convert.ToDateTime(App.global.cccr.ultimo_completado));
            }

            // The second argument is "1" for "Hombre" and "0" for any other value, and the slot of
            // the questionnaire that does not apply to that sex gets the literal "N". Example: a
            // man with vigencia true, entries for pcd and pch and none for pccp or cccr sends
            // ("cuestionario", "1", "1", "0", "0", "N", "1", "1").
            if (App.global.paciente.sexo == "Hombre")
            {
                mensaje = await ChktServices.GetMensajeV2Cuestionarios(
                    "cuestionario", "1",
                    App.global.paciente.vigencia ? "1" : "0",
                    pcd.data.Length != 0 ? "0" : "1",
                    pch.data.Length != 0 ? "0" : "1",
                    "N",
                    pccp.data.Length != 0 ? "0" : "1",
                    cccr.data.Length != 0 ? "0" : "1"
                    );

                mensajes = mensaje;
            }
            else
            {
                mensaje = await ChktServices.GetMensajeV2Cuestionarios(
                    "cuestionario", "0",
                    App.global.paciente.vigencia ? "1" : "0",
                    pcd.data.Length != 0 ? "0" : "1",
                    pch.data.Length != 0 ? "0" : "1",
                    pccm.data.Length != 0 ? "0" : "1",
                    "N",
                    cccr.data.Length != 0 ? "0" : "1"
                    );

                mensajes = mensaje;
            }

            // A null reply is treated as a failed connection and only the alert is shown; a reply
            // with an empty data array changes nothing at all.
            if (mensajes != null)
            {
                // data[0] is read only when the data array has at least one element.
                if (mensajes.data.Length != 0 && mensajes.data[0] != null)
                {
                    // The local model is overwritten only when the reply has a first entry, so
                    // previously cached messages survive an empty reply.
                    _appModel.mensajesCHKT = mensajes;
                    _localStorage.SaveLocalData(_appModel);

                    lMensaje = mensajes.data[0].descripcion;
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
            }

            IsRunning = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);

        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            RecordatorioCommand = new Command(() =>
            {
                inavigation.PushAsync(new ChktProgramarRecordatorioPage());
            });
            AceptarCommand = new Command(btnAceptarAsync);
            ContinuarCommand = new Command(() =>
            {
                inavigation.PopAsync();
            });
        }

        /// <summary>
        /// Computes whole years and leftover months between the two dates, stores the years in edad
        /// and App.edad, and returns text such as "23 años 11 meses"; Init relies only on the
        /// stored years. Example: year difference 24, birth month 5 day 20, today month 5 day 10:
        /// anios drops to 23, and meses goes 0 → 12 → 11, which stays 11 after % 12.
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int anios = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;
            // && binds tighter than ||, so a birthday month not yet reached, or reached with the
            // day still ahead, takes one year off.
            if ((meses < 0) || (meses == 0) && (hoy.Day < fnacimiento.Day))
            {
                anios--;
            }
            // Adding 12 makes a negative month difference positive; the modulo below folds a full
            // 12 back to 0, so a birthday falling exactly today gives 0 months.
            meses = 12 + meses;
            if (hoy.Day < fnacimiento.Day)
            {
                meses--;
            }
            meses %= 12;

            string L1, L2;
            L1 = (anios == 1) ? " año " : " años ";
            L2 = (meses == 1) ? " mes " : " meses";
            edad = anios;
            App.edad = anios.ToString();
            return (anios.ToString() + L1 + meses.ToString() + L2);
        }

        /// <summary>
        /// Reads the five records from the server again instead of using the constructor's
        /// arguments, so the routing reflects the current state. Each reply must be non-null with
        /// non-null data.
        /// </summary>
        async void btnAceptarAsync()
        {
            // ConfigureAwait(false) lets the rest of this method run off the UI thread, which is
            // why every push below is sent back through Device.BeginInvokeOnMainThread.
            ChktPacienteCuestionarioL pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000004").ConfigureAwait(false);
            ChktPacienteCuestionarioL pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000005").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccm = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000009").ConfigureAwait(false);
            ChktPacienteCuestionarioL pccp = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000011").ConfigureAwait(false);
            ChktPacienteCuestionarioL cccr = await ChktServices.GetPacienteCuestionario(App.global.paciente.getId(), "000000000000000000000013").ConfigureAwait(false);

            PacienteCuestionario pccpc = App.global.pcpcp;
            PacienteCuestionario pccmc = App.global.pcpcm;



            // Branches are checked in order. The first needs entries in pcd, pch and cccr plus at
            // least one of pccm or pccp. Example: a woman with entries for pcd, pch and pccm but
            // none for cccr fails this test and goes to ChktHomePage. The sex test is reached only
            // when pcd or pch is still empty.
            if (pcd.data.Length != 0 && pch.data.Length != 0 && ((pccm.data.Length != 0 || pccp.data.Length != 0) && cccr.data.Length != 0))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(true));
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else if (pcd.data.Length != 0 && pch.data.Length != 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktHomePage());
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            else if (App.global.paciente.sexo == "Mujer")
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
        /// Whole days between fecha and now, from the tick difference. Integer division truncates,
        /// so 36 hours gives 1, and a fecha later than now gives 0 or a negative count.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            var end_date = (DateTime.Now.Ticks - fecha.Ticks) / TimeSpan.TicksPerDay;
            return (int)end_date;
        }

        #endregion

        #region Properties
        public string lMensaje
        {
            get => this.lmensaje_vm;
            set
            {
                this.lmensaje_vm = value;
                OnPropertyChanged(nameof(lMensaje));
            }
        }


        /// <summary>
        /// These four properties are declared with new, so they hide any same-named members
        /// inherited from ObservableObject; bindings and code that reach them through this class
        /// use these backing fields.
        /// </summary>
        public new bool bAceptarVisible
        {
            get => this.bAceptarVisible_vm;
            set
            {
                this.bAceptarVisible_vm = value;
                OnPropertyChanged(nameof(bAceptarVisible));
            }
        }

        public new bool bContinuarCuestionariosVisible
        {
            get => this.bContinuarCuestionariosVisible_vm;
            set
            {
                this.bContinuarCuestionariosVisible_vm = value;
                OnPropertyChanged(nameof(bContinuarCuestionariosVisible));
            }
        }

        public new bool bProgramaRecordatorioVisible
        {
            get => this.bProgramaRecordatorioVisible_vm;
            set
            {
                this.bProgramaRecordatorioVisible_vm = value;
                OnPropertyChanged(nameof(bProgramaRecordatorioVisible));
            }
        }

        public new bool IsRunning
        {
            get { return IsRunning_vm; }
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged(nameof(IsRunning));
            }
        }
        #endregion
    }
}
