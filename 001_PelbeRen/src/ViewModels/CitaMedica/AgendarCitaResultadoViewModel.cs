/*
 * Builds the confirmation screen shown after an appointment is booked. At construction it logs
 * analytics, reads the saved AppModel from local storage and fills the display properties from its
 * beneficiario. The acceso value then chooses the consultorio label, whether VisibleMP is on, and
 * the txtCitaen wording. Three commands act on that state: going home, emailing the confirmation
 * through ServiceClient, and saving the appointment to the device calendar. The email and calendar
 * commands set the page to Processing and rely on their async void helpers to set it back to
 * Waiting when they finish.
 */
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CitaMedica
{
    /// <summary>
    /// The text properties are filled once in Setup, before any command can run. Only VisibleMP and
    /// txtCitaen raise PropertyChanged.
    /// </summary>
    public class AgendarCitaResultadoViewModel : ObservableObject
    {
        #region Atributos
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        /// <summary>
        /// Read once in Setup and reused by SendEmail and AgendarCalendario rather than read again,
        /// so both helpers work from the same beneficiario and InfoSesion values.
        /// </summary>
        private AppModel _appModel;
        #endregion

        #region Propiedades
        private string _tituloPageResultado;
        private string _nombreCompleto;
        private string _Fecha;
        private string _Hora;
        private string _UMF;
        private string _Consultorio;
        public string umf;
        /// <summary>
        /// The plain properties from here through Consultorio raise no PropertyChanged, so a
        /// binding shows whatever value is present when it reads them.
        /// </summary>
        public string TituloPageResultado
        {
            get => _tituloPageResultado;
            set => _tituloPageResultado = value;
        }

        public string NombreCompleto
        {
            get => _nombreCompleto;
            set => _nombreCompleto = value;
        }

        public string Fecha
        {
            get => _Fecha;
            set => _Fecha = value;
        }

        public string Hora
        {
            get => _Hora;
            set => _Hora = value;
        }

        public string UnidadMedica
        {
            get => _UMF;
            set => _UMF = value;
        }

        public string Consultorio
        {
            get => _Consultorio;
            set => _Consultorio = value;
        }

        /// <summary>
        /// True for the CHKT and estomatologia accesses and false for Normal. An acceso matching
        /// none of the cases leaves it at its default, false.
        /// </summary>
        public bool m_visiblemp;
        public bool VisibleMP
        {
            get { return m_visiblemp; }
            set
            {
                m_visiblemp = value;
                OnPropertyChanged("VisibleMP");
            }
        }
        /// <summary>
        /// Starts empty and stays empty for Normal access. The two other accesses set it to the
        /// service wording.
        /// </summary>
        public string m_txtcita = "";
        public string txtCitaen
        {
            get { return m_txtcita; }
            set
            {
                m_txtcita = value;
                OnPropertyChanged("txtCitaen");
            }
        }

        public ICommand CorreoCommand { get; set; }

        public ICommand CalendarCommand { get; set; }

        public ICommand HomePageCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The consultorio argument is shown only for non-Normal access; Normal takes the office
        /// from the stored beneficiario. Analytics are logged before Setup runs, so they fire even
        /// if reading local data throws.
        /// </summary>
        public AgendarCitaResultadoViewModel(INavigation navigation, AppEnumerators.Acceso acceso, string consultorio)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Confirmacion_de_Cita");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Confirmación_de_Cita", "Page");
            Setup(navigation, acceso, consultorio);
        }
        #endregion

        #region Métodos
        private void Setup(INavigation navigation, AppEnumerators.Acceso acceso,string consultorio)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            NombreCompleto = _appModel.beneficiario.nombre;
            // fecha_hora is split at its first space. For "x y", Fecha becomes "x".
            Fecha = _appModel.beneficiario.fecha_hora.Substring(0, _appModel.beneficiario.fecha_hora.IndexOf(" "));
            // The substring starts at the space itself, so for "x y", Hora becomes " y horas",
            // with the leading space kept.
            Hora = _appModel.beneficiario.fecha_hora.Substring(_appModel.beneficiario.fecha_hora.IndexOf(" ")) + " horas";
            UnidadMedica = _appModel.beneficiario.UMF;

            // An acceso outside these three cases leaves Consultorio null and VisibleMP false.
            switch(acceso)
            {
                case AppEnumerators.Acceso.Normal:
                Consultorio = "Consultorio: " + _appModel.beneficiario.consultorio;
                VisibleMP = false;
                    break;
                case AppEnumerators.Acceso.CHKT:
                    Consultorio = "Consultorio/Módulo: " + consultorio;
                    VisibleMP = true;
                    txtCitaen = "en medicina preventiva";
                    break;
                case AppEnumerators.Acceso.estomatologia:
                    Consultorio = "Consultorio/Módulo: " + consultorio;
                    VisibleMP = true;
                    txtCitaen = "en servicio dental";
                    break;
            }

            // The push is awaited before RemoveAllPages runs, so the new HomePage is already on
            // the stack when the collector is handed the navigation.
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // Processing is set here. SendEmail sets Waiting again once it finishes, whether the
            // request succeeded, failed or threw.
            CorreoCommand = new Command(() => {
                SetPageState(AppEnumerators.PageStateEnum.Processing);

                SendEmail(acceso,consultorio);
            });

            // Processing is set here. AgendarCalendario sets Waiting again on both its iOS cancel
            // path and its normal end.
            CalendarCommand = new Command(() => {
                SetPageState(AppEnumerators.PageStateEnum.Processing);

                AgendarCalendario(acceso,consultorio);
            });
        }

        /// <summary>
        /// Runs as async void, so the command does not wait for it. Any exception inside the try is
        /// shown as a slow-server message instead of escaping.
        /// </summary>
        async void SendEmail(AppEnumerators.Acceso acceso, string consultorio)
        {
            try
            {
                string tipoCita = "";
                string asunto = "";
                EnvioCorreoCitaMedica envioCorreo;

                // tipoCita is "1" only for Normal; preventive and dental appointments both send
                // "2" and differ only in the subject.
                switch (acceso)
                {
                    case AppEnumerators.Acceso.Normal:
                        tipoCita = "1";
                        asunto = "Confirmación de Cita Médica";
                        break;
                    case AppEnumerators.Acceso.CHKT:
                        tipoCita = "2";
                        asunto = "Confirmación de Cita Médica Preventiva";
                        break;
                    case AppEnumerators.Acceso.estomatologia:
                        tipoCita = "2";
                        asunto = "Confirmación de Cita Dental";
                        break;
                }

                envioCorreo = new EnvioCorreoCitaMedica();

                // Normal access sends the stored beneficiario office, while the other accesses
                // send the constructor's consultorio. The date text doubles the space: for Fecha
                // "x" and Hora " y horas" it is "x  y horas".
                if (acceso == AppEnumerators.Acceso.Normal)
                    envioCorreo = await ServiceClient.sendAppointmenEmail(tipoCita, _appModel.InfoSesion.NSS, _appModel.beneficiario.Nombre,
                                                                       _appModel.beneficiario.ApellidoPat, _appModel.beneficiario.ApellidoMat,
                                                                       _appModel.InfoSesion.Correo, asunto, UnidadMedica, _appModel.beneficiario.consultorio,
                                                                       Fecha + " " + Hora);
                else
                    envioCorreo = await ServiceClient.sendAppointmenEmail(tipoCita, _appModel.InfoSesion.NSS, _appModel.beneficiario.Nombre,
                                                                       _appModel.beneficiario.ApellidoPat, _appModel.beneficiario.ApellidoMat,
                                                                       _appModel.InfoSesion.Correo, asunto, UnidadMedica, consultorio,
                                                                       Fecha + " " + Hora);

                // When status is true, the message confirms the session's email address. Otherwise
                // the service's own mensaje is shown.
                if (envioCorreo.status)
                    Utils.ShowMessageAsync("Se ha enviado la información a tu correo electrónico: \n" + _appModel.InfoSesion.Correo);
                else
                    Utils.ShowMessageAsync(envioCorreo.mensaje);
            }
            catch
            {
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }

            // Reached after both the success path and the catch, so the page always leaves
            // Processing.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Adds the appointment through the iAgendaEvento dependency, using fecha_hora as given.
        /// The title and notes differ by access type.
        /// </summary>
        async void AgendarCalendario(AppEnumerators.Acceso acceso, string consultorio)
        {

            // Only iOS asks for confirmation first. Declining resets the page to Waiting and
            // returns before anything is saved.
            if (Device.OS == TargetPlatform.iOS)
                if (!await App.Current.MainPage.DisplayAlert("DRARONO Digital", "Tu cita se guardará en tu calendario.", "Agendar", "Cancelar"))
                {
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    return;
                }

            // Normal notes use the stored office under CONSULTORIO; the other accesses use the
            // consultorio argument under MÓDULO. An unmatched acceso saves nothing but still
            // resets the state.
            switch (acceso)
            {
                case AppEnumerators.Acceso.Normal:
                    DependencyService.Get<iAgendaEvento>().Agendar(_appModel.beneficiario.fecha_hora, "Cita Médica", _appModel.beneficiario.nombre + "\n" + _appModel.beneficiario.UMF + "\nCONSULTORIO: " + _appModel.beneficiario.consultorio);
                    break;
                case AppEnumerators.Acceso.CHKT:
                    DependencyService.Get<iAgendaEvento>().Agendar(_appModel.beneficiario.fecha_hora, "Cita de enfermería", _appModel.beneficiario.nombre + "\n" + _appModel.beneficiario.UMF + "\nMÓDULO: " + consultorio);
                    break;
                    
                case AppEnumerators.Acceso.estomatologia:
                    DependencyService.Get<iAgendaEvento>().Agendar(_appModel.beneficiario.fecha_hora, "Cita dental", _appModel.beneficiario.nombre + "\n" + _appModel.beneficiario.UMF + "\nMÓDULO: " + consultorio);
                    break;
            }
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        #endregion

        void OnTapGestureRecognizerTapped()
        {
            Utils.ShowMessageAsync("Test");
        }
    }
}
