/*
 * Shows a reminder held in App.recordatorio for confirmation and saves it to the CHKT service. The
 * constructor logs the screen, stores the navigation and calls init. Init fills the embedded
 * date-picker HTML and the date, time, place and detail labels from App.recordatorio; only after
 * that are the commands created. Confirmar posts a new reminder or puts over the patient's
 * existing one, and may send the lab appointment date. It then copies the server's answer into
 * App.global.paciente.recordatorio and advances App.global.status_notificacion. App.recordatorio
 * must be set before this view model is built, because init reads it at once.
 */
using System.Windows.Input;
using System.Reflection;
using System.IO;
using System;

using Xamarin.Forms;

using PelbeRen.Pages;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;

namespace PelbeRen.ViewModels
{
    public class ChktConfirmaRecordatorioPageViewModel : ObservableObject
    {
        Xamarin.Forms.INavigation inavigation { get; set; }

        private HtmlWebViewSource wCalendario_vm = new HtmlWebViewSource();

        private bool IsRunning_vm = false;

        public ICommand ConfirmarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        string lfecha_vm = "";
        string lhorario_vm = "";
        string lubicacion_vm = "";
        string ldetalles_vm = "";
        string ltitulo_vm = "";

        public ChktConfirmaRecordatorioPageViewModel(Xamarin.Forms.INavigation navigation)
        {
            var Analytics = DependencyService.Get<IAnalyticsService>( DependencyFetchTarget.GlobalInstance );
            Analytics?.LogEvent("CHKT_Confirma_Recordatorio");

            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Confirmar_Recordatorio", "Page");
            var _params = new System.Collections.Generic.Dictionary<string, object> { { Plugin.FirebaseAnalytics.ParameterName.ItemId, 22}, { Plugin.FirebaseAnalytics.ParameterName.ItemName, "CHKT_Confirmar_Recordatorio"} };
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, _params);

            Setup(navigation);
            init();
            ConfirmarCommand = new Command(Confirmar);
            // Pushes HomePage first, then passes the constructor's navigation, the same object
            // kept in inavigation, to GarbagePageCollector.RemoveAllPages.
            HomePageCommand = new Command(async () => { await inavigation.PushAsync(new HomePage()); PelbeRen.Classes.GarbagePageCollector.RemoveAllPages(navigation); });
        }

        private void Setup(Xamarin.Forms.INavigation navigation)
        {
            inavigation = navigation;
        }

        /// <summary>
        /// Being async void, the command returns at the first await, so IsRunning and SetPageState
        /// are what carry the busy state to the page while the service calls run.
        /// </summary>
        private async void Confirmar()
        {
            ChktRecordatorioData result = new ChktRecordatorioData();

            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;

            // A patient with no stored reminder gets a POST. Otherwise a PUT addresses the stored
            // reminder by its paciente_id and id. Both calls send App.recordatorio as the body.
            if (App.global.paciente.recordatorio == null)
            {
                // An empty reminder is created after a successful POST so the lines that copy the
                // server result have an object to fill.
                result = await ChktServices.PostRecordatorio(App.recordatorio.paciente_id, App.recordatorio);
                if (result.data != null)
                    App.global.paciente.recordatorio = new Recordatorio();
            }
            else
            {
                result = await ChktServices.PutRecordatorio(App.global.paciente.recordatorio.paciente_id, App.global.paciente.recordatorio.id, App.recordatorio);
            }

            // The status is read before the update further down, so the lab date goes out only
            // while the step is ProgramarCitaLaboratorio. It is sent whether or not the save above
            // succeeded.
            if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.ProgramarCitaLaboratorio)
            {
                // Takes the date part of fecha and removes its separators, so yyyy-MM-dd or
                // yyyy/MM/dd becomes yyyyMMdd for the query string.
                String solicitarCita = App.recordatorio.fecha.Substring(0, 10);
                solicitarCita = solicitarCita.Replace("/", "");
                solicitarCita = solicitarCita.Replace("-", "");
                await ChktServices.SendDate(App.global.paciente.getId(), "?solicitar=0&fecha_atencion="+ solicitarCita);
            }

            IsRunning = false;

            if (result.data != null)
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Se guardó su recordatorio.", "Aceptar");
                // The reminder is non-null here: it either existed before the PUT or was created
                // after a POST that returned data. The server's fecha text is parsed with
                // Convert.ToDateTime, and a null detalles is stored as an empty string.
                App.global.paciente.recordatorio.id = result.data.id;
                App.global.paciente.recordatorio.fecha = Convert.ToDateTime(result.data.fecha);
                App.global.paciente.recordatorio.consultorio = result.data.consultorio;
                App.global.paciente.recordatorio.detalles = result.data.detalles == null ? "" : result.data.detalles;
                await inavigation.PushAsync(new ChktHomePage());
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo comunicar con el servidor. Intente más tarde.", "Aceptar");
            }

            // =======================================
            // Actualizar estatus de herramienta CHKT
            // =======================================
            if (result.data == null)
            {
                // A failed save keeps the current step so a retry repeats it.
            }
            else if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.StatusInicial)
            {
                // The step moves on only when the save worked. Each "programar" step goes to its
                // appointment step, and every other step returns to PrimeraVisita.
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
            }
            else if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.ProgramarCitaLaboratorio)
            {
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.CitaLaboratorio;
            }
            else if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.ProgramarCitaMedico)
            {
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.CitaMedico;
            }
            else if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.PrimeraVisita)
            {
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
            }
            else if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.SegundaVisita)
            {
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
            }
            else if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.CitaLaboratorio)
            {
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
            }
            else if (App.global.status_notificacion == Enumerators.NotificacionStatusEnum.CitaMedico)
            {
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
            }
            else
            {
                App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
            }

            // Runs after both the success and the failure branch, so the page leaves Processing
            // even when the save failed.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        public void init()
        {
            // The resource name is the assembly's namespace, folder and file name joined by dots.
            // A wrong name yields a null stream, and the StreamReader constructor then throws.
            Stream stream = typeof(ChktRecordatorioPage).GetTypeInfo().Assembly.GetManifestResourceStream("PelbeRen.WebFiles.datePicker.html");
            String JScript = "";
            using (var reader = new System.IO.StreamReader(stream))
            {
                JScript = reader.ReadToEnd();
            }
            // Puts the reminder date, wrapped in double quotes, where the HTML has its
            // placeholder, so the page's script receives it as a string literal.
            JScript = JScript.Replace("/**Aqui**/", "\"" +  App.recordatorio.fecha + "\"");
            // Sets Html on the existing source without going through the wCalendario setter, so no
            // change notification is raised.
            wCalendario.Html = JScript;

            // Relies on fecha being yyyy-MM-dd, one separator, then HH:mm. Positions 0-3 give the
            // year, 5-6 the month, 8-9 the day and 11-15 the time, which produces dd/MM/yyyy and
            // HH:mm. A string shorter than 16 characters throws ArgumentOutOfRangeException.
            String fecha = App.recordatorio.fecha.Substring(8, 2) + "/" + App.recordatorio.fecha.Substring(5, 2) + "/" + App.recordatorio.fecha.Substring(0, 4);
            String horario = App.recordatorio.fecha.Substring(11, 5);

            // Writes the backing fields directly, so these labels raise no change notification;
            // the values are in place before the constructor returns.
            lfecha_vm = fecha;
            ldetalles_vm = App.recordatorio.detalles;
            lubicacion_vm = App.recordatorio.consultorio;
            lhorario_vm = horario;

            // Only the three statuses that schedule a visit get a title. Any other status leaves
            // ltitulo_vm as an empty string.
            switch (App.global.status_notificacion)
            {
                case Enumerators.NotificacionStatusEnum.StatusInicial:
                    ltitulo_vm = "1ra VISITA A PREVENIMSS";
                    break;
                case Enumerators.NotificacionStatusEnum.ProgramarCitaLaboratorio:
                    ltitulo_vm = "CITA A LABORATORIO";
                    break;
                case Enumerators.NotificacionStatusEnum.ProgramarCitaMedico:
                    ltitulo_vm = "CITA MÉDICO FAMILIAR";
                    break;
            }
            
        }

        public HtmlWebViewSource wCalendario
        {
            get
            {
                return wCalendario_vm;
            }
            set
            {
                wCalendario_vm = value;
                // Each name string must match its property name or bound views will not refresh.
                OnPropertyChanged("wCalendario");
            }
        }

        public String lfecha
        {
            get { return lfecha_vm; }
            set
            {
                lfecha_vm = value;
                OnPropertyChanged("lfecha");
            }
        }

        public String lhorario
        {
            get { return lhorario_vm; }
            set
            {
                lhorario_vm = value;
                OnPropertyChanged("lhorario");
            }
        }

        public String lubicacion
        {
            get { return lubicacion_vm; }
            set
            {
                lubicacion_vm = value;
                OnPropertyChanged("lubicacion");
            }
        }

        public String ldetalles
        {
            get { return ldetalles_vm; }
            set
            {
                ldetalles_vm = value;
                OnPropertyChanged("ldetalles");
            }
        }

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
    }
}
