/*
 * Drives the date-selection step of scheduling. The date picker is limited to tomorrow through one
 * month ahead, the dependent's name and CURP come from the stored AppModel, and a list of weekday
 * dates for the next 30 days is built. Changing DateSelect or SelectedFechaCita reveals the list
 * once the date is after today. NextPageCommand turns DateSelect into a short date string and
 * pushes ResultadoFechaCitaPage with it and the access kind. Both the constructor and Setup
 * swallow any exception, keeping whatever state was set before it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using PelbeRen.Entities;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Classes;
using Xamarin.Essentials;

namespace PelbeRen.ViewModels.CitaMedica
{
    public class FechaAgendarCitaViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;

        private DateTime _mindate;
        private DateTime _maxdate;
        public DateTime dateSelect;
        private List<PickerItem> m_Fechas = new List<PickerItem>();

        private string m_SelectedFechaCita;
        private string m_SelectedHoraCita;
        private List<CalendarItem> m_HorasList;

        public ICommand NextPageCommand { get; set; }
        public ICommand HoraCommand { get; set; }

        public ICommand HomePageCommand { get; set; }

        List<PickerItem> pickerList;
        PickerItem item;
        /// <summary>
        /// A new es-MX CultureInfo is created on every read; the date strings built below do not
        /// use it and follow the current culture.
        /// </summary>
        public CultureInfo Culture => new CultureInfo("es-MX");

        public DateTime DateSelect
        {
            get => dateSelect;
            set
            {
                // OnFechaCitaChanged runs before the notification, so ListVisible is already
                // updated when bindings refresh DateSelect.
                dateSelect = value;
                OnFechaCitaChanged();
                OnPropertyChanged("DateSelect");
            }
        }
        public DateTime maxdate
        {
            get { return _maxdate; }
            set { _maxdate = value; OnPropertyChanged("maxdate"); }
        }
        public DateTime mindate
        {
            get { return _mindate; }
            set { _mindate = value; OnPropertyChanged("mindate"); }
        }

        public string SelectedFechaCita
        {
            get
            {
                return m_SelectedFechaCita;
            }

            set
            {
                m_SelectedFechaCita = value;
                OnFechaCitaChanged();
                OnPropertyChanged("SelectedFechaCita");
            }
        }

        private string _pageTitulo;
        public string pageTitulo
        {
            get { return _pageTitulo; }
            set { _pageTitulo = value; OnPropertyChanged("pageTitulo"); }
        }

        string m_appointment;
        string m_nameBeneficiario;
        string m_CURPBeneficiario;
        bool _listVisible;
        bool _calendarvisible;
        public string NameBeneficiario
        {
            get { return m_nameBeneficiario; }
            set { m_nameBeneficiario = value; OnPropertyChanged("NameBeneficiario"); }
        }
        public bool ListVisible
        {
            get { return _listVisible; }
            set { _listVisible = value;  OnPropertyChanged("ListVisible"); }
        }

        public bool calendarVisible
        {
            get { return _calendarvisible; }
            set { _calendarvisible = value; OnPropertyChanged("calendarVisible"); }
        }
        public string CURPBeneficiario
        {
            get { return m_CURPBeneficiario; }
            set { m_CURPBeneficiario = value; OnPropertyChanged("CURPBeneficiario"); }
        }
        public string SelectedHoraCita
        {
            get
            {
                return m_SelectedHoraCita;
            }
            set
            {
                m_SelectedHoraCita = value;
                OnPropertyChanged("SelectedHoraCita");
            }
        }
        /// <summary>
        /// This property raises no change notification, so bindings do not see updates to it.
        /// </summary>
        public string ClickedAppointment {
            get
            {
                return this.m_appointment;
            }

            set
            {
                this.m_appointment = value;
            }
        }
        public List<PickerItem> Fechas
        {
            get
            {
                return m_Fechas;
            }

            set
            {
                m_Fechas = value;
                OnPropertyChanged("Fechas");
            }
        }

        public List<CalendarItem> HorasCita
        {
            get
            {
                return m_HorasList;
            }

            set
            {
                m_HorasList = value;
                OnPropertyChanged("HorasCita");
            }
        }


        /// <summary>
        /// Sets the picker bounds, logs the screen, picks the title and runs Setup. Setup has no
        /// await outside its command lambda, so it completes synchronously and Fechas and
        /// DateSelect are ready before NextPageCommand is created.
        /// </summary>
        public FechaAgendarCitaViewModel(INavigation navigation, AppEnumerators.Acceso acceso)
        {

            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // Both bounds are at midnight: today plus one day, and today plus one calendar
                // month.
                mindate = DateTime.Today.AddDays(1);
                maxdate = DateTime.Today.AddMonths(1);

                _navigation = navigation;

                var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("Elegir_Fecha_Cita");
            //Registro de analytics
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("Elegir_Fecha_Cita", "Page");
            var parameters = new Dictionary<string, object>
            {
                { Plugin.FirebaseAnalytics.ParameterName.ItemId, 59 },
                { Plugin.FirebaseAnalytics.ParameterName.ItemName, "Elegir_Fecha_Cita" }
            };
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, parameters);

            switch (acceso)
                {
                    case AppEnumerators.Acceso.CHKT:
                        pageTitulo = "Seleccionar Cita Medica Preventiva";
                        break;
                    case AppEnumerators.Acceso.Normal:
                        pageTitulo = "Seleccionar Cita Con Médico Familiar";
                        break;
                    case AppEnumerators.Acceso.estomatologia:
                        pageTitulo = "Seleccionar Cita Dental";
                        break;
                    case AppEnumerators.Acceso.Carnet:
                        pageTitulo = "Selección persona Carnet";
                        break;
                }

            Setup(navigation);

            NextPageCommand = new Command(async () =>
            {
            if (Fechas != null)
            {
                // Setting SelectedFechaCita also runs OnFechaCitaChanged; the string follows the
                // current culture's short date pattern, and the page gets it with null as its
                // third argument.
                SelectedFechaCita = Convert.ToString(DateSelect.ToShortDateString());
                await _navigation.PushAsync(new ResultadoFechaCitaPage(SelectedFechaCita, acceso, null));
            }
        });
        SetPageState(AppEnumerators.PageStateEnum.Waiting);

            }
            catch (Exception ex)
            {
                var temp = ex.Message;
            }
        }


        private async void Setup(INavigation navigation)
        {
            try
            {
                _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            NameBeneficiario = _appModel.beneficiario.nombre;
            CURPBeneficiario = _appModel.beneficiario.CURP;

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            CargarCalendario();
        }
        catch (Exception ex)
            {
                var temp = ex.Message;
            }

        }

        /// <summary>
        /// Checks the next 30 days starting tomorrow and keeps only Monday to Friday, since
        /// DayOfWeek value 0 is Sunday. If today is a Friday, i = 1 and i = 2 fall on Saturday and
        /// Sunday and are skipped, and i = 3, a Monday, becomes the first entry. Each Id is
        /// dd/MM/yyyy and each Name holds month name, day and year separated by runs of spaces.
        /// </summary>
        private void CargarCalendario()
        {

            pickerList = new List<PickerItem>();
            DateTime newDate = System.DateTime.Today;

            for (int i = 1; i <= 30; i++)
            {
                // DateTime.Now keeps the time of day, but only the formatted strings are stored,
                // so the time does not reach the list.
                newDate = DateTime.Now.AddDays(i);
                if (newDate.DayOfWeek != DayOfWeek.Saturday && (int)newDate.DayOfWeek != 0)
                {
                    pickerList.Add(new PickerItem(newDate.ToString("dd/MM/yyyy"), newDate.ToString("MMMM     dd     yyyy")));
                }
            }
            Fechas = pickerList;
            // Tomorrow at the current time is later than today, so OnFechaCitaChanged makes the
            // list visible right away.
            DateSelect = DateTime.Now.AddDays(1);
            calendarVisible = true;
        }

        /// <summary>
        /// Only ever sets ListVisible to true; a date on or before today leaves it as it was.
        /// </summary>
        void OnFechaCitaChanged()
        {
            if (DateSelect> System.DateTime.Today)
            {
                ListVisible = true;
            }
            
        }
    }
}
