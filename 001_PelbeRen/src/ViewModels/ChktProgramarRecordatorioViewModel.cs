/*
 * Backs the screen where the patient picks a date and an hour slot for a reminder, then hands the
 * reminder on to the confirmation page. The constructor logs analytics and calls Setup, which
 * reads the shared App.global state to choose the visible shift (morning, afternoon or a single
 * lab slot), the reminder text, and the latest allowed moment kept in maxdate_locvar. Programar,
 * run by AceptarCommand, turns the bound date and slot index into a yyyy-MM-ddTHH:mm:00 string and
 * rejects it when it is later than that limit. Otherwise it fills the shared App.recordatorio
 * object and pushes the confirmation page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

using PelbeRen.Classes;
using static PelbeRen.Classes.Enumerators;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels
{
    public class ChktProgramarRecordatorioViewModel : ObservableObject
    {
        #region Fields
        /// <summary>
        /// Navigation stack passed to the constructor; Setup stores it, and both HomePageCommand
        /// and Programar push pages onto it.
        /// </summary>
        INavigation inavigation;
        private DateTime fecha_vm;
        private bool salertas_vm;
        private bool IsRunning_vm;
        private DateTime mindate_vm;
        /// <summary>
        /// Latest moment a reminder may use, computed once in Setup for the current notification
        /// status and checked in Programar; it is separate from the bound maxdate property.
        /// </summary>
        DateTime maxdate_locvar;
        /// <summary>
        /// Chooses between the status-specific limit and the ten-year fallback in each Setup
        /// branch; as a bool field it starts false, which picks the fallback.
        /// </summary>
        bool restriccion_fechas;
        #endregion

        #region Bindable Commands
        public ICommand AceptarCommand { get; set; }
        public ICommand ConsultarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        #endregion
        #region Properties
        private string lubicacion_vm = "";
        /// <summary>
        /// Index of the chosen hour slot; -1 means nothing has been picked, and Programar will not
        /// continue while it stays -1.
        /// </summary>
        private int phorario_vm = -1;
        private string ltextorecordatorio_vm = "";
        /// <summary>
        /// Last reminder timestamp built by Programar, in the form yyyy-MM-ddTHH:mm:00.
        /// </summary>
        public string date = "";
        public string lturno_vm = "";
        private bool turnoMatutinoVisible_vm = true;
        private bool turnoVespertinoVisible_vm = true;
        private bool turnoLabVisible_vm = true;
        private string lhorario = "";
        /// <summary>
        /// Field initializers run before the constructor, so Setup already sees this value; the
        /// fallback limit it derives is this plus one day, about ten years and one day from today.
        /// </summary>
        private DateTime maxdate_vm = DateTime.Today.AddYears(10);
        #endregion

        public ChktProgramarRecordatorioViewModel(INavigation navigation)
        {
            // The null-conditional call skips this log when no IAnalyticsService implementation is
            // registered; the Firebase screen and SelectContent events below are sent either way.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Programar_Recordatorio");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Programar_Recordatorio", "Page");
            Dictionary<string, object> values = new()
            {
                [ParameterName.ItemId] = 33,
                [ParameterName.ItemName] = "CHKT_Programar_Recordatorio"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, values);
            Setup(navigation);
            // Pushes the home page first and then calls GarbagePageCollector.RemoveAllPages with
            // the constructor's navigation argument.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);

            });

        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            // Assigned through the property so the page gets a change notification; the 30-day
            // limits below are counted from this value.
            mindate = DateTime.Today;

            // A patient flagged for the morning shift, or not flagged for the afternoon one, gets
            // the morning slots; only turno_mat other than "1" together with turno_ves other than
            // "0" gives the afternoon slots. The assignment after this block makes the afternoon
            // flag the opposite of the morning one.
            if (App.global.paciente.base_cruce.turno_mat == "1" || App.global.paciente.base_cruce.turno_ves == "0")
            {
                lturno_vm = "Matutino";
                turnoMatutinoVisible_vm = true;
            }
            else
            {
                lturno_vm = "Vespertino";
                turnoMatutinoVisible_vm = false;
            }
            turnoVespertinoVisible_vm = turnoMatutinoVisible_vm ? false : true;



            // When no nursing appointment is held yet, a placeholder is created with the patient's
            // office, empty details and the current local time, so the date reads below have a
            // string to parse.
            if (App.global.cita_enfermeria.data == null)
            {
                App.global.cita_enfermeria = new Entities.ChktCitaData();
                App.global.cita_enfermeria.data = new Entities.ChktCita();
                App.global.cita_enfermeria.data.consultorio = App.global.paciente.consultorio;
                App.global.cita_enfermeria.data.detalles = "";
                App.global.cita_enfermeria.data.fecha = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
            // Added to a date's midnight so the limit covers the whole of its last day.
            TimeSpan horaFinalDiaLocal = new(23, 59, 59);
            switch (App.global.status_notificacion)
            {
                case NotificacionStatusEnum.StatusInicial:
                    ltextorecordatorio_vm = "Programe un recordatorio para visita a PrevenDRARONO";
                    // Limit is 30 days after today, moved to 23:59:59 of that day.
                    maxdate_locvar = mindate.AddDays(30);
                    maxdate_locvar = maxdate_locvar.Date + horaFinalDiaLocal;
                    maxdate_locvar = restriccion_fechas ? maxdate_locvar : maxdate_vm.AddDays(1);
                    turnoLabVisible_vm = false;
                    break;
                case NotificacionStatusEnum.ProgramarCitaLaboratorio:

                    // The earliest lab reminder is 06:30; once the clock is past 06:30 it moves to
                    // tomorrow, so at 07:15 the minimum becomes tomorrow at 06:30, while at 06:00
                    // it stays today.
                    DateTime hoyMasSeisHoras = new DateTime(mindate.Year, mindate.Month, mindate.Day, 6, 30, 0);

                    DateTime horaActual = DateTime.Now.ToLocalTime();
                    TimeSpan horaActualCompleto = horaActual.TimeOfDay;
                    TimeSpan horaLimitUso = TimeSpan.Parse("06:30:00");

                    if (horaActualCompleto.Ticks > horaLimitUso.Ticks)
                    {
                        hoyMasSeisHoras = hoyMasSeisHoras.AddDays(1);
                    }
                    // Keeps the yyyy-MM-ddT prefix of the appointment string and appends
                    // 23:59:59Z, so the parse reads the end of that day as UTC and returns it in
                    // local time; subtracting two days gives the last moment a lab reminder may
                    // use when the restriction applies. The stored fecha must be at least 11
                    // characters long.
                    DateTime fechaCita48HorasAntes = Convert.ToDateTime(App.global.cita_enfermeria.data.fecha.Substring(0, 11) + "23:59:59Z");
                    fechaCita48HorasAntes = fechaCita48HorasAntes.AddDays(-2);
                    mindate = hoyMasSeisHoras;
                    maxdate_locvar = restriccion_fechas ? fechaCita48HorasAntes : maxdate_vm.AddDays(1);
                    ltextorecordatorio_vm = "Programe un recordatorio para cita a laboratorio";
                    // Lab reminders have one fixed slot, so both shift lists are hidden and
                    // Programar takes its lab branch.
                    lturno_vm = "Matutino";
                    turnoLabVisible_vm = true;
                    turnoMatutinoVisible_vm = false;
                    turnoVespertinoVisible_vm = false;

                    break;
                case NotificacionStatusEnum.ProgramarCitaMedico:
                    // For a doctor appointment reminder, the limit is the end of the fifth day
                    // after the nursing appointment date.
                    maxdate_locvar = Convert.ToDateTime(App.global.cita_enfermeria.data.fecha).AddDays(5);
                    maxdate_locvar = maxdate_locvar.Date + horaFinalDiaLocal;
                    maxdate_locvar = restriccion_fechas ? maxdate_locvar : maxdate_vm.AddDays(1);


                    ltextorecordatorio_vm = "Programe un recordatorio para su cita con el médico familiar";
                    turnoLabVisible_vm = false;
                    break;
                // Any other status uses the same 30-day rule as the initial status.
                default:
                    maxdate_locvar = mindate.AddDays(30);
                    maxdate_locvar = maxdate_locvar.Date + horaFinalDiaLocal;
                    maxdate_locvar = restriccion_fechas ? maxdate_locvar : maxdate_vm.AddDays(1);
                    ltextorecordatorio_vm = "Programe un recordatorio para visita a PrevenDRARONO";
                    turnoLabVisible_vm = false;
                    break;
            }

            // Bound location label; Programar does not read it and copies the office directly from
            // App.global.
            lubicacion_vm = App.global.paciente.consultorio;

            ConsultarCommand = new Command(() =>
            {
                Application.Current.MainPage.DisplayAlert("CHKT En línea", "En construcción...", "Aceptar");
            });


            AceptarCommand = new Command(Programar);

        }

        /// <summary>
        /// Checks the lab flag first, then morning, then afternoon, so the lab slot wins even if a
        /// shift flag is also true; indexes 0 to 5 map to consecutive hours starting at 08:00 or
        /// 14:00, and any other index falls back to the first hour. For example, afternoon index 3
        /// gives 17:00.
        /// </summary>
        private void Programar()
        {
            // Copies the choice into the shared App.horario before testing it, so the stored value
            // changes even when the user is asked to pick again.
            App.horario = phorario_vm;

            if (App.horario != -1)
            {
                if (turnoLabVisible_vm)
                {
                    switch (App.horario)
                    {
                        default:
                            lhorario = "06:30";
                            break;
                    }
                }
                else if (turnoMatutinoVisible_vm)
                {
                    switch (App.horario)
                    {
                        case 0:
                            lhorario = "08:00";
                            break;
                        case 1:
                            lhorario = "09:00";
                            break;
                        case 2:
                            lhorario = "10:00";
                            break;
                        case 3:
                            lhorario = "11:00";
                            break;
                        case 4:
                            lhorario = "12:00";
                            break;
                        case 5:
                            lhorario = "13:00";
                            break;
                        default:
                            lhorario = "08:00";
                            break;
                    }

                }
                else if (turnoVespertinoVisible_vm)
                {
                    switch (App.horario)
                    {
                        case 0:
                            lhorario = "14:00";
                            break;
                        case 1:
                            lhorario = "15:00";
                            break;
                        case 2:
                            lhorario = "16:00";
                            break;
                        case 3:
                            lhorario = "17:00";
                            break;
                        case 4:
                            lhorario = "18:00";
                            break;
                        case 5:
                            lhorario = "19:00";
                            break;
                        default:
                            lhorario = "14:00";
                            break;
                    }
                }
                // The "u" format begins with yyyy-MM-dd, so Remove(10) keeps only the date and
                // drops the bound date's time; with morning index 2 this yields
                // yyyy-MM-ddT10:00:00.
                date = fecha_vm.ToString("u").Remove(10) + "T" + lhorario + ":00";

                // The string is parsed back as local time and compared with the limit; anything
                // later shows the limit in Spanish day/month/year form and returns without
                // touching App.recordatorio or navigating.
                if (DateTime.Compare(Convert.ToDateTime(date), maxdate_locvar) > 0)

                {
                    Application.Current.MainPage.DisplayAlert("CHKT En línea", "Fecha no disponible, seleccione una fecha igual o anterior al " + maxdate_locvar.ToString("dd'/'MMM'/'yyyy", new System.Globalization.CultureInfo("es-ES")), "Aceptar");
                    return;
                }


                // The shared reminder object is filled only after the limit check;
                // ChktRecordatorioPageViewModel.init reads it later.
                App.recordatorio.fecha = date;
                App.recordatorio.detalles = "";
                // A null or empty office is stored as "Sin Información".
                App.recordatorio.consultorio = String.IsNullOrEmpty(App.global.paciente.consultorio) ? "Sin Información" : App.global.paciente.consultorio; ;
                App.recordatorio.paciente_id = App.global.paciente.getId();
                App.recordatorio.alertas = salertas_vm;

                inavigation.PushAsync(new ChktConfirmaRecordatorioPage());
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("CHKT En línea", "Introduzca el horario del recordatorio.", "Aceptar");
            }
        }
        #region BindEntryProperties
        public string lTextoRecordatorio
        {
            get { return ltextorecordatorio_vm; }
            set
            {
                ltextorecordatorio_vm = value;
                OnPropertyChanged("lTextoRecordatorio");
            }
        }

        public string lUbicacion
        {
            get { return lubicacion_vm; }
            set
            {
                lubicacion_vm = value;
                OnPropertyChanged("lUbicacion");
            }
        }

        public string lTurno
        {
            get { return lturno_vm; }
            set
            {
                lturno_vm = value;
                OnPropertyChanged("lTurno");
            }
        }

        public bool sAlertas
        {
            get { return salertas_vm; }
            set
            {
                salertas_vm = value;
                OnPropertyChanged("sAlertas");
            }
        }
        /// <summary>
        /// Bound slot index; Programar reads the backing field, where -1 means no slot has been
        /// chosen.
        /// </summary>
        public int RecordatorioHorario
        {
            get { return phorario_vm; }
            set
            {
                phorario_vm = value;
                OnPropertyChanged("RecordatorioHorario");
            }
        }
        public bool IsRunning { get { return IsRunning_vm; } set { IsRunning_vm = value; OnPropertyChanged("IsRunning"); } }

        public bool pTurnoMatutinoVisible
        {
            get { return turnoMatutinoVisible_vm; }
            set
            {
                turnoMatutinoVisible_vm = value;
                OnPropertyChanged("pTurnoMatutinoVisible");
            }
        }

        public bool pTurnoVespertinoVisible
        {
            get { return turnoVespertinoVisible_vm; }
            set
            {
                turnoVespertinoVisible_vm = value;
                OnPropertyChanged("pTurnoVespertinoVisible");
            }
        }

        public bool pTurnoLabVisible
        {
            get { return turnoLabVisible_vm; }
            set
            {
                turnoLabVisible_vm = value;
                OnPropertyChanged("pTurnoLabVisible");
            }
        }

        public DateTime RecordatorioFecha
        {
            get { return fecha_vm; }
            set
            {
                fecha_vm = value;
                OnPropertyChanged("RecordatorioFecha");
            }
        }

        /// <summary>
        /// Lower bound for the date picker, which Setup sets to today or, for lab reminders, to the
        /// next 06:30.
        /// </summary>
        public DateTime mindate
        {
            get { return mindate_vm; }
            set { mindate_vm = value; OnPropertyChanged("mindate"); }
        }

        /// <summary>
        /// Upper bound for the date picker; Setup only reads it, so it stays ten years from today,
        /// independent of the stricter maxdate_locvar checked in Programar.
        /// </summary>
        public DateTime maxdate
        {
            get { return maxdate_vm; }
            set { maxdate_vm = value; OnPropertyChanged("maxdate"); }
        }
        #endregion
    }

}
