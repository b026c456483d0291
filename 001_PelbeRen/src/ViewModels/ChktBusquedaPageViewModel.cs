/*
 * Checks a patient's identity before the CHKT flow. The constructor logs the screen to the
 * injected analytics service and to Firebase. Setup then prefills curp and nss from
 * App.global.paciente and turns the patient's text status into App.global.status_notificacion.
 * Running BusquedaCommand compares the bound fields with the stored patient, then either shows an
 * alert or pushes ChktBienvenidaPage. Setup creates the command and stores the navigation it uses,
 * so the command is only usable after construction.
 */
using System.Windows.Input;

using Xamarin.Forms;
using PelbeRen.Pages;
using PelbeRen.Interfaces;
using PelbeRen.Classes;

namespace PelbeRen.ViewModels
{
    public class ChktBusquedaPageViewModel : ObservableObject
    {
        Xamarin.Forms.INavigation inavigation { get; set; }

        private bool IsRunning_vm = false;

        public ICommand BusquedaCommand { get; set; }

        string curp_vm = "";
        string nss_vm = "";

        public ChktBusquedaPageViewModel(Xamarin.Forms.INavigation navigation)
        {
            var Analytics = DependencyService.Get<IAnalyticsService>( DependencyFetchTarget.GlobalInstance );
            // The ?. skips logging when Get returned null, as it does when no IAnalyticsService is
            // registered.
            Analytics?.LogEvent("CHKT_Busqueda");

            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Busqueda", "Page");
            // ItemId 21 with ItemName labels this screen's SelectContent event in Firebase; the
            // confirm-reminder view model below sends 22.
            var _params = new System.Collections.Generic.Dictionary<string, object> { { Plugin.FirebaseAnalytics.ParameterName.ItemId, 21}, { Plugin.FirebaseAnalytics.ParameterName.ItemName, "CHKT_Busqueda"} };
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, _params);

            Setup(navigation);
        }

        void Setup(Xamarin.Forms.INavigation navigation)
        {
            inavigation = navigation;
            curp_vm = App.global.paciente.curp;
            nss_vm = App.global.paciente.nss;
            // Maps the patient's status text onto the enum that the CHKT view models test. Text
            // matching no case leaves App.global.status_notificacion at its previous value.
            switch (App.global.paciente.estatus_notificacion)
            {
                case "statusInicial":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.StatusInicial;
                    break;
                case "primeraVisita":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.PrimeraVisita;
                    break;
                case "programarCitaLaboratorio":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.ProgramarCitaLaboratorio;
                    break;
                case "citaLaboratorio":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.CitaLaboratorio;
                    break;
                case "segundaVisita":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.SegundaVisita;
                    break;
                case "programarCitaMedico":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.ProgramarCitaMedico;
                    break;
                case "citaMedico":
                    App.global.status_notificacion = Enumerators.NotificacionStatusEnum.CitaMedico;
                    break;
            }

            BusquedaCommand = new Command(Busqueda);
        }

        private void Busqueda()
        {
            // Alerts only when both fields differ from the stored patient, so one matching field
            // is enough to continue. Because Setup prefills both, an untouched form navigates, and
            // so does a form where only curp was edited.
            if (curp_vm != App.global.paciente.curp && nss_vm != App.global.paciente.nss)
            {
                Application.Current.MainPage.DisplayAlert("CHKT En línea", "Verifique su información.", "Aceptar");
            }
            else
            {
                // PushAsync is not awaited, so Busqueda returns before the page is shown.
                inavigation.PushAsync(new ChktBienvenidaPage(false));
            }
        }

        public string curp
        {
            get { return curp_vm; }
            set
            {
                curp_vm = value;
                // The string must match the property name or bound views will not refresh.
                OnPropertyChanged("curp");
            }
        }

        public string nss
        {
            get { return nss_vm; }
            set
            {
                nss_vm = value;
                OnPropertyChanged("nss");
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
