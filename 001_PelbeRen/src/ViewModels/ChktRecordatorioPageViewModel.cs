using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using System.IO;
using System.Reflection;

using PelbeRen.Pages;
using PelbeRen.Classes;
using static PelbeRen.Classes.Enumerators;
using Plugin.FirebaseAnalytics;
using PelbeRen.Interfaces;

namespace PelbeRen.ViewModels
{
    public class ChktRecordatorioPageViewModel : ObservableObject
    {
        #region Fields
        /// <summary>
        /// Stored by Setup and used by all three commands.
        /// </summary>
        INavigation inavigation;

        #endregion

        #region Commands

        public ICommand ConfirmarCommand { get; set; }
        public ICommand AgregarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        #endregion
        #region Properties
        /// <summary>
        /// Timeline value between 0 and 1 that init sets for each status, from 0 at the first visit
        /// step up to 1 at the doctor appointment or when the first visit is not offered.
        /// </summary>
        private double plineatiempo_vm;
        private string lfecha_vm = "";
        private string lhorario_vm = "";
        private string lubicacion_vm = "";
        private string ldetalles_vm = "";
        private string ltitulo_vm = "";
        bool isAvailable_vm;
        /// <summary>
        /// Read only in the lab-scheduling case; as a bool field it starts false, which keeps
        /// scheduling available whatever the appointment date.
        /// </summary>
        bool restriccion_fechas;

        /// <summary>
        /// Created here so the binding has a source from the start; init only replaces its Html.
        /// </summary>
        private HtmlWebViewSource wCalendario_vm = new HtmlWebViewSource();
        #endregion
        public ChktRecordatorioPageViewModel(INavigation navigation)
        {
            // Skipped when no IAnalyticsService is registered; the Firebase calls run either way.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Recordatorio");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Recordatorio", "Page");
            Dictionary<string, object> values = new()
            {
                [ParameterName.ItemId] = 34,
                [ParameterName.ItemName] = "CHKT_Recordatorio"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, values);
            Setup(navigation);
            // Runs once per view model, after Setup and before the commands exist, so the screen
            // reflects the shared state at construction time.
            init();

            ConfirmarCommand = new Command(() =>
            {
                // Returns to the previous page without changing any shared state.
                inavigation.PopAsync();
            });
            AgregarCommand = new Command(() =>
            {
                // Opens the scheduling page, whose view model sets its limits from
                // App.global.status_notificacion and fills App.recordatorio.
                inavigation.PushAsync(new ChktProgramarRecordatorioPage());
            });
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                // Pushes the home page first, then calls RemoveAllPages with the constructor's
                // navigation.
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }


        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
        }

        public void init()
        {
            // Resource names are the default namespace plus the folder path, so the HTML must be
            // embedded under WebFiles; a missing resource returns a null stream, which the
            // StreamReader constructor rejects with an exception.
            Stream stream = typeof(ChktRecordatorioPage).GetTypeInfo().Assembly.GetManifestResourceStream("PelbeRen.WebFiles.datePicker.html");

            string text = "";
            using (StreamReader reader = new(stream))
            {
                text = reader.ReadToEnd();
            }
            String fecha = "";
            var fecha2 = "";
            var hora = "";
            // Expects the yyyy-MM-ddTHH:mm layout written by the scheduling page: fecha2 is
            // day/month/year for display, hora is HH:mm, and fecha is month/day/year for the
            // calendar marker. When the stored fecha is null, all three stay empty.
            if (App.recordatorio.fecha != null)
            {
                fecha2 = App.recordatorio.fecha.Substring(8, 2) + "/" + App.recordatorio.fecha.Substring(5, 2) + "/" + App.recordatorio.fecha.Substring(0, 4);
                hora = App.recordatorio.fecha.Substring(11, 5);

                fecha = App.recordatorio.fecha.Substring(5, 2) + "/" + App.recordatorio.fecha.Substring(8, 2) + "/" + App.recordatorio.fecha.Substring(0, 4);

                lfecha_vm = fecha2;

                ldetalles_vm = App.recordatorio.detalles;
                lubicacion_vm = App.recordatorio.consultorio;
                lhorario_vm = hora;
            }



            // hoyMasSeisHoras is today at 06:30; the lab case moves it forward a day once 06:30
            // has passed.
            DateTime hoy = DateTime.Now;
            DateTime hoyMasSeisHorasLocal = hoy.ToLocalTime();
            DateTime hoyMasSeisHoras = new DateTime(hoyMasSeisHorasLocal.Year, hoyMasSeisHorasLocal.Month, hoyMasSeisHorasLocal.Day, 6, 30, 0);
            DateTime fechaCita48HorasAntes;
            // With no nursing appointment, or an empty date, the cutoff is 15 days from now at the
            // current time of day; otherwise it is 06:30 two days before the appointment day,
            // parsed as local time.
            if (App.global.cita_enfermeria.data == null)
            {
                fechaCita48HorasAntes = hoyMasSeisHorasLocal.AddDays(15);
            }
            else if (String.IsNullOrEmpty(App.global.cita_enfermeria.data.fecha))
            {
                fechaCita48HorasAntes = hoyMasSeisHorasLocal.AddDays(15);
            }
            else
            {
                fechaCita48HorasAntes = Convert.ToDateTime(App.global.cita_enfermeria.data.fecha.Substring(0, 11) + "06:30:00");
                fechaCita48HorasAntes = fechaCita48HorasAntes.AddDays(-2);
            }
            #region reemplazamos etiquietas por datos de primera visita: visita 1,visita 2,Cita Lab y Cita Medico
            switch (App.global.status_notificacion)
            {
                // A first visit is offered only when paciente.vigencia is true, diabetes or
                // hypertension risk is high, and Deteccion6Meses is true; every other combination
                // hides the add option and sets the timeline to 1.
                case NotificacionStatusEnum.StatusInicial:

                    if (App.global.paciente.vigencia)
                    {
                        if (App.global.RiesgoAltoDiabetes || App.global.RiesgoAltoHipertension)
                        {
                            if (App.global.Deteccion6Meses)
                            {
                                ltitulo_vm = "Programa tu primer visita a PREVENIMSS";
                                isAvailable_vm = true;
                                plineatiempo_vm = 0;
                            }
                            else
                            {
                                ltitulo_vm = "";
                                isAvailable_vm = false;
                                plineatiempo_vm = 1;
                            }
                        }
                        else
                        {
                            ltitulo_vm = "";
                            isAvailable_vm = false;
                            plineatiempo_vm = 1;

                        }
                    }
                    else
                    {
                        ltitulo_vm = "";
                        isAvailable_vm = false;
                        plineatiempo_vm = 1;

                    }

                    // Clears what the reminder block may have filled, so no date or place shows
                    // before the first visit is scheduled.
                    lubicacion_vm = "";
                    lfecha_vm = "";
                    lhorario_vm = "";

                    break;

                case NotificacionStatusEnum.PrimeraVisita:

                    ltitulo_vm = "1ra visita a PREVENIMSS";

                    // Marks the stored reminder date on the calendar; when App.recordatorio.fecha
                    // is null, the marker becomes an empty quoted string.
                    text = text.Replace("/**Aqui**/", '"' + fecha + '"');
                    isAvailable_vm = false;
                    plineatiempo_vm = 0.13;

                    break;
                case NotificacionStatusEnum.ProgramarCitaLaboratorio:
                    DateTime horaActual = DateTime.Now;
                    horaActual = horaActual.ToLocalTime();
                    TimeSpan horaActualCompleto = horaActual.TimeOfDay;
                    TimeSpan horaLimitUso = TimeSpan.Parse("06:30:00");
                    // Same rule as the scheduling page: after 06:30, the earliest lab reminder is
                    // tomorrow.
                    if (horaActualCompleto.Ticks > horaLimitUso.Ticks)
                    {
                        hoyMasSeisHoras = hoyMasSeisHoras.AddDays(1);
                    }
                    // Scheduling stays open while that earliest slot is no later than the cutoff,
                    // or whenever the restriction is off; otherwise the nursing appointment is
                    // shown as the second visit.
                    if ((DateTime.Compare(hoyMasSeisHoras, fechaCita48HorasAntes) <= 0) || (!restriccion_fechas))
                    {
                        ltitulo_vm = "Programar recordatorio cita a laboratorio";
                        lubicacion_vm = "";
                        lfecha_vm = "";
                        lhorario_vm = "";
                        isAvailable_vm = true;
                        plineatiempo_vm = 0.25;
                    }
                    else
                    {
                        DateTime fechaLaboratoreConvertida = Convert.ToDateTime(App.global.cita_enfermeria.data.fecha);
                        string fechaLaboratoreConvertidaString = fechaLaboratoreConvertida.ToString("u");
                        // Adding back the two days recovers the appointment day, written as
                        // month/day/year without leading zeros; the labels use the "u" form of the
                        // appointment, so fecha2 is dd/MM/yyyy, and the time label shows the
                        // appointment details.
                        fecha = (fechaCita48HorasAntes.AddDays(2).Month).ToString() + "/" + (fechaCita48HorasAntes.AddDays(2).Day).ToString() + "/" + (fechaCita48HorasAntes.AddDays(2).Year).ToString();
                        ltitulo_vm = "2da visita a PREVENIMSS";
                        text = text.Replace("/**Aqui**/", '"' + fecha + '"');
                        isAvailable_vm = false;
                        fecha2 = fechaLaboratoreConvertidaString.Substring(8, 2) + "/" + fechaLaboratoreConvertidaString.Substring(5, 2) + "/" + fechaLaboratoreConvertidaString.Substring(0, 4);
                        hora = fechaLaboratoreConvertidaString.Substring(11, 5);
                        lfecha_vm = fecha2;
                        lhorario_vm = App.global.cita_enfermeria.data.detalles;
                        lubicacion_vm = App.global.cita_enfermeria.data.consultorio;
                        plineatiempo_vm = 0.25;
                    }

                    break;



                case NotificacionStatusEnum.CitaLaboratorio:
                    DateTime fechaCitaLaboratorioConvertida = Convert.ToDateTime(App.recordatorio.fecha);
                    DateTime fechaCitaLaboratorioConvertidaLocal = fechaCitaLaboratorioConvertida.ToLocalTime();
                    // The reminder string carries no offset, so its Kind is Unspecified and
                    // ToLocalTime treats it as UTC before the comparison with local now. Until
                    // that moment passes, the lab appointment is shown; afterwards the screen
                    // moves on to the second visit at timeline 0.5.
                    if (DateTime.Compare(hoy, fechaCitaLaboratorioConvertidaLocal) <= 0)
                    {
                        ltitulo_vm = "Cita a laboratorio";
                        text = text.Replace("/**Aqui**/", '"' + fecha + '"');
                        isAvailable_vm = false;
                        plineatiempo_vm = 0.25;
                    }
                    else
                    {
                        DateTime fechaLaboratoreConvertida = Convert.ToDateTime(App.global.cita_enfermeria.data.fecha);
                        string fechaLaboratoreConvertidaString = fechaLaboratoreConvertida.ToString("u");
                        fecha = (fechaCita48HorasAntes.AddDays(2).Month).ToString() + "/" + (fechaCita48HorasAntes.AddDays(2).Day).ToString() + "/" + (fechaCita48HorasAntes.AddDays(2).Year).ToString();
                        ltitulo_vm = "2da visita a PREVENIMSS";
                        text = text.Replace("/**Aqui**/", '"' + fecha + '"');
                        fecha2 = fechaLaboratoreConvertidaString.Substring(8, 2) + "/" + fechaLaboratoreConvertidaString.Substring(5, 2) + "/" + fechaLaboratoreConvertidaString.Substring(0, 4);
                        hora = fechaLaboratoreConvertidaString.Substring(11, 5);
                        lfecha_vm = fecha2;
                        lhorario_vm = App.global.cita_enfermeria.data.detalles;
                        lubicacion_vm = App.global.cita_enfermeria.data.consultorio;
                        isAvailable_vm = false;
                        plineatiempo_vm = 0.5;
                    }
                    break;

                case NotificacionStatusEnum.SegundaVisita:
                    ltitulo_vm = "2da visita a PREVENIMSS";
                    text = text.Replace("/**Aqui**/", '"' + fecha + '"');
                    isAvailable_vm = false;
                    // Time and place come from the nursing appointment, while the date label keeps
                    // the reminder value set before the switch.
                    lhorario_vm = App.global.cita_enfermeria.data.detalles;
                    lubicacion_vm = App.global.cita_enfermeria.data.consultorio;
                    plineatiempo_vm = 0.5;

                    break;

                case NotificacionStatusEnum.ProgramarCitaMedico:
                    ltitulo_vm = "Programar recordatorio cita a médico familiar";
                    lubicacion_vm = "";
                    lfecha_vm = "";
                    lhorario_vm = "";
                    // Besides this status, only the first-visit and lab-scheduling cases can set
                    // IsAvailable to true, and only under their conditions.
                    isAvailable_vm = true;
                    plineatiempo_vm = 0.75;
                    break;

                case NotificacionStatusEnum.CitaMedico:
                    ltitulo_vm = "Cita médico familiar";

                    text = text.Replace("/**Aqui**/", '"' + fecha + '"');
                    isAvailable_vm = false;
                    plineatiempo_vm = 1;

                    break;



                // Unlisted statuses keep the labels from the reminder block and the calendar HTML
                // without its marker replaced, with IsAvailable false and timeline 0 from the
                // field defaults.
                default:


                    break;
            }

            #endregion
            // The calendar receives the HTML whether or not the marker was replaced.
            wCalendario_vm.Html = text;
        }


        #region BindEntryProperties

        /// <summary>
        /// Bound flag that tells the page whether a new reminder can be scheduled; only init sets
        /// it.
        /// </summary>
        public bool IsAvailable { get { return isAvailable_vm; } set { isAvailable_vm = value; OnPropertyChanged("IsAvailable"); } }
        public string lTitulo
        {
            get { return ltitulo_vm; }
            set
            {
                ltitulo_vm = value;
                OnPropertyChanged("lTitulo");
            }
        }
        public string lfecha
        {
            get { return lfecha_vm; }
            set
            {
                lfecha_vm = value;
                OnPropertyChanged("lfecha");
            }
        }

        public string lhorario
        {
            get { return lhorario_vm; }
            set
            {
                lhorario_vm = value;
                OnPropertyChanged("lhorario");
            }
        }

        public string lubicacion
        {
            get { return lubicacion_vm; }
            set
            {
                lubicacion_vm = value;
                OnPropertyChanged("lubicacion");
            }
        }

        public string ldetalles
        {
            get { return ldetalles_vm; }
            set
            {
                ldetalles_vm = value;
                OnPropertyChanged("ldetalles");
            }
        }

        public double pLineatiempo
        {
            get { return plineatiempo_vm; }
            set
            {
                plineatiempo_vm = value;
                OnPropertyChanged("pLineatiempo");
            }
        }

        public HtmlWebViewSource wCalendario
        {
            get { return wCalendario_vm; }
            set
            {
                wCalendario_vm = value;
                OnPropertyChanged("wCalendario");
            }
        }



        #endregion
    }

}
