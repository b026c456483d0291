/*
 * Shows one appointment's details and lets the user email them, add them to the device calendar,
 * or cancel the appointment. The email, calendar and cancellation paths all cut fixed positions
 * out of Consultorio, UMF, Fecha and Hora. Two characters of Consultorio at index 20 choose the
 * appointment kind, and with it the email type, subject or event title. Email and calendar set the
 * page state to Processing in their commands, cancellation sets it in its own method, and each
 * method sets Waiting again at its end.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelbeRen
{
    public class MisCitasResultadoViewModel : Classes.ObservableObject
    {
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        /// <summary>
        /// Login mode received from the caller. It is only forwarded to MisCitasPage after a
        /// cancellation.
        /// </summary>
        private AppEnumerators.ModoLogin Modo;

        public ICommand NextPageCommand { get; set; }
        /// <summary>
        /// Nombre, Fecha, Hora, UMF and Consultorio are bindable copies of the appointment. The
        /// action methods also cut substrings from them, so any value shorter than the cut
        /// positions makes those calls throw.
        /// </summary>
        string m_Nombre = string.Empty;
        public string Nombre
        {
            get { return m_Nombre; }
            set
            {
                m_Nombre = value;
                OnPropertyChanged("Nombre");
            }
        }

        string m_Fecha = string.Empty;
        public string Fecha
        {
            get { return m_Fecha; }
            set
            {
                m_Fecha = value;
                OnPropertyChanged("Fecha");
            }
        }

        string m_Hora = string.Empty;
        public string Hora
        {
            get { return m_Hora; }
            set
            {
                m_Hora = value;
                OnPropertyChanged("Hora");
            }
        }

        string m_UMF = string.Empty;
        public string UMF
        {
            get { return m_UMF; }
            set
            {
                m_UMF = value;
                OnPropertyChanged("UMF");
            }
        }

        string m_Consultorio = string.Empty;
        public string Consultorio
        {
            get { return m_Consultorio; }
            set
            {
                m_Consultorio = value;
                OnPropertyChanged("Consultorio");
            }
        }
        public ICommand CancelarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        public ICommand CorreoCommand { get; set; }
        public ICommand CalendarCommand { get; set; }
        #region Initializer

        /// <summary>
        /// Values copied from the appointment that are not shown as properties. They are sent to
        /// ServiceClient or placed into dialog and email text.
        /// </summary>
        string idCita = string.Empty;
        string cvePresupuestal = string.Empty;
        string sPac = string.Empty;
        string NSS = string.Empty;
        string nombre = string.Empty;
        string Paterno = string.Empty;
        string Materno = string.Empty;
        string Correo = string.Empty;

        /// <summary>
        /// Public flag that is passed back into MisCitasPage after a cancellation. The constructor
        /// overwrites the true default with the titular argument.
        /// </summary>
        public bool Titular = true;

        public MisCitasResultadoViewModel(INavigation navigation, MisCitasItem Cita, bool titular, AppEnumerators.ModoLogin modo, IUserDialogs dialogs) : base(dialogs)
        {
            Titular = titular;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Detalles_Cita");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Detalles_Cita", "Page");
            Dictionary<string, object> vParameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId,       62},
                { ParameterName.ItemName,     "Detalles_Cita"},
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, vParameters);

            // Setup builds the commands before the fields below are filled. This works because
            // each command reads those fields only when it runs.
            Setup(navigation);
            Nombre = Cita.Paciente;
            Fecha = Cita.Dia;
            Hora = Cita.Hora;
            UMF = Cita.UMF;
            Consultorio = Cita.Consultorio;
            idCita = Cita.IdCita;
            cvePresupuestal = Cita.CvePresupuestal;
            sPac = Cita.SPac;
            NSS = Cita.NSS;
            nombre = Cita.Nombre;
            Paterno = Cita.Paterno;
            Materno = Cita.Materno;
            Correo = Cita.Correo;
            Modo = modo;
        }

        void Setup(INavigation navigation)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // The arguments false and true mean the reason list is a regular action sheet rather
            // than a bottom sheet, and it gets a Cancelar button.
            CancelarCommand = CreateActionSheetCommand(false, true, "Selecciona uno de los siguientes motivos:");

            // Processing is set here, before the async void call, so the state changes at once.
            // SendEmail sets it back to Waiting.
            CorreoCommand = new Command(() =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                SendEmail();
            });

            CalendarCommand = new Command(() =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                AgendarCalendario();
            });
            
        }
        

        #endregion
        #region Actions

        /// <summary>
        /// Because the method is async void, the command cannot await it. The try/catch is its only
        /// error handling, and any exception, whether from the service or from an out-of-range
        /// Substring, ends in the generic server-slow message.
        /// </summary>
        private async void SendEmail()
        {
            try
            {
                var EMAILDATARESPONSE = new EnvioCorreoCitaMedica();
                // Characters 20 and 21 exist only when Length is at least 22, so this check keeps
                // Substring(20, 2) in range.
                if (Consultorio.Length >= 22)
                {
                    // The two-letter code picks the request. "Es" sends type "2" with the dental
                    // subject, "Me" or "En" sends type "2" with the preventive subject, and
                    // anything else sends type "1" with the general subject. For example, a
                    // 24-character Consultorio whose characters 20–21 are "Me" takes the second
                    // branch and sends its last four characters.
                    if (Consultorio.Substring(20, 2) == "Es")
                    {
                        // Arguments after the subject are: UMF without its first 7 characters;
                        // Consultorio from index 20 on; and Fecha without its first 6 characters
                        // joined directly, with no separator, to the 6 characters of Hora that
                        // start at index 8. Hora therefore needs at least 14 characters.
                        EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("2", NSS, nombre, Paterno, Materno, Correo,
                        "Confirmación de Cita Dental", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + Hora.Substring(8, 6));
                    }
                    else if (Consultorio.Substring(20, 2) == "Me" || Consultorio.Substring(20, 2) == "En")
                    {
                        EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("2", NSS, nombre, Paterno, Materno, Correo,
                        "Confirmación de Cita Médica Preventiva", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + Hora.Substring(8, 6));
                    }
                    else
                    {
                        EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("1", NSS, nombre, Paterno, Materno, Correo,
                        "Confirmación de Cita Médica", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + Hora.Substring(8, 6));
                    }
                    // The status flag decides the message. Success repeats the address the mail
                    // went to, and failure shows the service's own mensaje.
                    if (EMAILDATARESPONSE.status)
                    {
                        Utils.ShowMessageAsync("Se ha enviado la información a tu correo electrónico: \n" + Correo);
                    }
                    else
                    {
                        Utils.ShowMessageAsync(EMAILDATARESPONSE.mensaje);
                    }
                }
                else
                {
                    // Consultorio.Substring(20) still needs at least 20 characters; a shorter
                    // value throws and is reported by the catch below as a slow server.
                    EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("1", NSS, nombre, Paterno, Materno, Correo,
                        "Confirmación de Cita Médica", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + Hora.Substring(8, 6));
                    if (EMAILDATARESPONSE.status)
                    {
                        Utils.ShowMessageAsync("Se ha enviado la información a tu correo electrónico: \n" + Correo);
                    }
                    else
                    {
                        Utils.ShowMessageAsync(EMAILDATARESPONSE.mensaje);
                    }
                }
            }
            catch
            {
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
            
            // Reached after both the try and the catch paths, so the page leaves Processing once
            // the email attempt ends.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
        /// <summary>
        /// Adds the appointment through the platform iAgendaEvento service. The event title follows
        /// the code at Consultorio index 20: "Me" or "En" gives the nursing title, "Es" gives the
        /// dental title, and any other code or a short Consultorio gives the general title. The
        /// description is Nombre, UMF and Consultorio on separate lines, with the last two
        /// upper-cased.
        /// </summary>
        private async void AgendarCalendario()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                // Only iOS asks for confirmation first. If the user picks Cancelar, nothing is
                // scheduled, but the state is still reset at the end. Other platforms schedule
                // without asking.
                if (await Application.Current.MainPage.DisplayAlert("DRARONO Digital", "Tu cita se guardará en tu calendario.", "Agendar", "Cancelar"))
                {
                    if (Consultorio.Length >= 22)
                    {
                        if (Consultorio.Substring(20, 2) == "Me" || Consultorio.Substring(20, 2) == "En")
                        {
                            // The start value is the same date-plus-time string that the
                            // confirmation email uses: Fecha from index 6 joined to six characters
                            // of Hora from index 8.
                            DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita de enfermería", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                        }
                        else if (Consultorio.Substring(20, 2) == "Es")
                        {
                            DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita dental", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                        }
                        else
                        {
                            DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita Médica", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                        }
                    }
                    else
                    {
                        DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita Médica", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                    }
                }
            }
            else
            {
                if (Consultorio.Length >= 22)
                {
                    if (Consultorio.Substring(20, 2) == "Me" || Consultorio.Substring(20, 2) == "En")
                    {
                        DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita de enfermería", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                    }
                    else if (Consultorio.Substring(20, 2) == "Es")
                    {
                        DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita dental", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                    }
                    else
                    {
                        DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita Médica", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                    }
                }
                else
                {
                    DependencyService.Get<iAgendaEvento>().Agendar((Fecha.Substring(6) + Hora.Substring(8, 6)), "Cita Médica", Nombre + "\n" + UMF.ToUpper() + "\n" + Consultorio.ToUpper());
                }
            }
            // Reached on both platforms, including after a declined iOS prompt, and returns the
            // page to Waiting.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
        #endregion
        #region Configurar Acción cancelar cita

        /// <summary>
        /// Defaults to false. Only when it is true does the action sheet close itself after three
        /// seconds. The setter also keeps cancelSrc in step with the flag.
        /// </summary>
        public bool AutoCancel
        {
            get => autoCancel;
            set
            {
                // Returning on an unchanged value avoids a redundant PropertyChanged event and
                // keeps an existing token source from being replaced.
                if (autoCancel == value)
                    return;

                autoCancel = value;
                OnPropertyChanged();
                if (value)
                    this.cancelSrc = new System.Threading.CancellationTokenSource();
                else
                    this.cancelSrc = null;
            }
        }

        /// <summary>
        /// Created when AutoCancel turns true and cleared when it turns false.
        /// </summary>
        System.Threading.CancellationTokenSource cancelSrc;
        bool autoCancel;

        /// <summary>
        /// Builds the cancel command: a yes/no confirmation, then an action sheet that lists six
        /// reasons. Each reason's handler reads its own label back from cfg.Options by index and
        /// passes it to CancelarCitaRes. The index in each handler must therefore match the order
        /// of the Add calls; adding, removing or reordering options without updating the indexes
        /// sends the wrong reason.
        /// </summary>
        private ICommand CreateActionSheetCommand(bool useBottomSheet, bool cancel, string message = null)
        {
            return new Command(async () =>
            {
                // Answering "No" ends the command without showing the reasons.
                if (await Dialogs.ConfirmAsync("¿Está seguro (a) que desea cancelar su cita?", "Aviso", okText: "Sí", cancelText: "No"))
                {

                    var cfg = new ActionSheetConfig()
                        .SetTitle("DRARONO Digital")
                        .SetMessage(message)
                        .SetUseBottomSheet(useBottomSheet);

                    // cfg.Options is read only when an option is tapped, which is after all six
                    // Add calls, so every index used here exists by then.
                    cfg.Add("Contratiempo",async () => await CancelarCitaRes(cfg.Options[0].Text));

                    cfg.Add("Hospitalizado",async () => await CancelarCitaRes(cfg.Options[1].Text));

                    cfg.Add("Cambio de cita",async () => await CancelarCitaRes(cfg.Options[2].Text));

                    cfg.Add("Cita en otro servicio",async () => await CancelarCitaRes(cfg.Options[3].Text));

                    cfg.Add("Ya recibió atención",async () => await CancelarCitaRes(cfg.Options[4].Text));

                    cfg.Add("Otro", async () => await CancelarCitaRes(cfg.Options[5].Text));
                    if (cancel)
                        cfg.SetCancel("Cancelar");

                    var disp = this.Dialogs.ActionSheet(cfg);
                    // Disposing the handle that ActionSheet returns closes the sheet. With
                    // AutoCancel on, the sheet therefore closes three seconds after it opens.
                    if (this.AutoCancel)
                        System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(3)).ContinueWith(x => disp.Dispose());
                }
            });
        }

        #endregion

        /// <summary>
        /// Sends the cancellation with the chosen reason and returns true only when the service
        /// answers with codigoError "0". A null or empty codigoError is treated as no answer and
        /// shows the server-slow message, and any other code shows mensajeError. The action-sheet
        /// handlers await the result but do not use it.
        /// </summary>
        private async Task<bool> CancelarCitaRes(string motivo)
        {
            bool respuesta = false;
            // This method sets Processing itself, because the action-sheet handlers that call it
            // do not.
            SetPageState(AppEnumerators.PageStateEnum.Processing);

            Citas CANCELACITADATARESPONSE = await ServiceClient.CancelarCitas(idCita, (cvePresupuestal), (sPac), (motivo), (sPac));
            if (!(string.IsNullOrEmpty(CANCELACITADATARESPONSE.codigoError)))
            {
                if (CANCELACITADATARESPONSE.codigoError == "0")
                {

                    // On success, the cached list of available appointments is replaced with an
                    // empty list and the model is saved before the summary dialog appears.
                    _appModel.misCitas.listaDisponibles = new List<MisCitas>();
                    _localStorage.SaveLocalData(_appModel);
                    // The summary text is: surnames then name, Fecha from index 6, Hora from index
                    // 8 to the end, UMF from index 7, and the full Consultorio. "Enviar" sends the
                    // cancellation email, and "No enviar" goes straight to the appointment list.
                    if (await Application.Current.MainPage.DisplayAlert("Aviso", "Cita cancelada con éxito.\n\n" + Paterno + " " + Materno + " " + nombre + "\n" + Fecha.Substring(6) + "\n" + Hora.Substring(8) + "\n" + UMF.Substring(7) + "\n"
                         + Consultorio + "\nSi deseas recibir correo de confirmación a la dirección: \n" + Correo + " selecciona enviar. \n" , "Enviar", "No enviar"))
                    {
                        EnvioCorreoCitaMedica EMAILDATARESPONSE = new EnvioCorreoCitaMedica();

                        // Uses the same Length check and two-letter code as SendEmail, but every
                        // branch sends type "2". Only the subject changes, and the date and time
                        // are joined with a space.
                        if (Consultorio.Length >= 22)
                        {
                            if((Consultorio.Substring(20,2) == "Es"))
                            {
                                EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("2", NSS, nombre, Paterno, Materno, Correo,
                                    "Confirmación de que la siguiente cita dental ha sido cancelada:", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + " " + Hora.Substring(8));
                            }
                            else if (Consultorio.Substring(20, 2) == "Me" || Consultorio.Substring(20, 2) == "En")
                            {
                                EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("2", NSS, nombre, Paterno, Materno, Correo,
                                    "Confirmación de que la siguiente cita médica preventiva ha sido cancelada:", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + " " + Hora.Substring(8));
                            }
                            else
                            {
                                EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("2", NSS, nombre, Paterno, Materno, Correo,
                                    "Confirmación de que la siguiente cita médica ha sido cancelada:", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + " " + Hora.Substring(8));
                            }
                            if (EMAILDATARESPONSE.status)
                            {
                                Utils.ShowMessageAsync("Se ha enviado la información a tu correo electrónico.");
                                // Whether the email succeeded or not, the user is taken to a new
                                // MisCitasPage with the same Modo and Titular, true, and the
                                // session's email.
                                await _navigation.PushAsync(new MisCitasPage(Modo, Titular, true, _appModel.InfoSesion.Correo));
                            }
                            else
                            {
                                Utils.ShowMessageAsync(EMAILDATARESPONSE.mensaje);
                                await _navigation.PushAsync(new MisCitasPage(Modo, Titular, true, _appModel.InfoSesion.Correo));
                            }
                        }
                        else
                        {
                            EMAILDATARESPONSE = await ServiceClient.sendAppointmenEmail("2", NSS, nombre, Paterno, Materno, Correo,
                                    "Confirmación de que la siguiente cita médica ha sido cancelada:", UMF.Substring(7), Consultorio.Substring(20), Fecha.Substring(6) + " " + Hora.Substring(8));
                            if (EMAILDATARESPONSE.status)
                            {
                                Utils.ShowMessageAsync("Se ha enviado la información a tu correo electrónico.");
                                await _navigation.PushAsync(new MisCitasPage(Modo, Titular, true, _appModel.InfoSesion.Correo));
							}
							else
							{
                                Utils.ShowMessageAsync(EMAILDATARESPONSE.mensaje);
                                await _navigation.PushAsync(new MisCitasPage(Modo, Titular, true, _appModel.InfoSesion.Correo));
                            }
                        }
                    }
					else
					{
                        await _navigation.PushAsync(new MisCitasPage(Modo, Titular, true, _appModel.InfoSesion.Correo));
                    }
                    // Set after the navigation, so true means the service accepted the
                    // cancellation regardless of how the email turned out.
                    respuesta = true;
                }
                else
                {
                    // For a non-zero codigoError, the service's mensajeError is shown and the
                    // method reports false.
                    Utils.ShowMessageAsync(CANCELACITADATARESPONSE.mensajeError);
                    respuesta = false;
                }
            }
            else
            {
                // respuesta keeps its initial false value on this path.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
            // Runs on every path that reaches the end of the method, including both failure
            // branches.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
            return respuesta;
        }
    }
}
