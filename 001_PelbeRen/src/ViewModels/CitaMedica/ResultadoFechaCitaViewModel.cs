/*
 * Shows the open appointment times for the stored beneficiary and books the one the user taps. The
 * constructor logs analytics, sets the title from the access kind and starts Setup without
 * awaiting it. Setup loads the app model, gets availability within 90 seconds and turns each slot
 * into a CalendarItem in DataList, and CargaLista picks the HorasCita shown around
 * SelectedFechaCita. HoraCommand matches the tapped item to its slot in task2, saves it on the
 * beneficiary, asks for confirmation and calls AppointmentUMFAsync. Load failures show a message
 * and pop the page; booking failures show the list again.
 */
using PelbeRen.Classes;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;


namespace PelbeRen.ViewModels.CitaMedica
{
    /// <summary>
    /// Properties whose setters call OnPropertyChanged notify bound views; plain public fields such
    /// as SelectedFechaCita and UMF raise nothing when changed.
    /// </summary>
    public class ResultadoFechaCitaViewModel : ObservableObject
    {
        ILocalStorage _localStorage;
        Xamarin.Forms.INavigation _navigation;
        AppModel _appModel;
        public ICommand HoraCommand { get; set; }
        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        /// <summary>
        /// Hidden while a booking request runs, and set back to true when CargaLista fills the list
        /// or a booking attempt fails.
        /// </summary>
        private bool _listVisible;
        public bool ListVisible
        {
            get { return _listVisible; }
            set
            {
                _listVisible = value;
                OnPropertyChanged("ListVisible");
            }
        }

        public string UMF = "";
        public string NameBeneficiario
        {
            get
            {
                return m_nameBeneficiario;
            }
            set
            {
                m_nameBeneficiario = value;
                OnPropertyChanged("NameBeneficiario");
            }
        }

        public string CURPBeneficiario
        {
            get
            {
                return m_CURPBeneficiario;
            }
            set
            {
                m_CURPBeneficiario = value;
                OnPropertyChanged("CURPBeneficiario");
            }
        }

        private List<PickerItem> m_Fechas = new List<PickerItem>();

        public List<PickerItem> Fechas2
        {
            get
            {
                return this.m_Fechas;
            }
            set
            {
                this.m_Fechas = value;
                OnPropertyChanged("Fechas2");
            }
        }

        /// <summary>
        /// Every slot from the availability response, built once in Setup; CargaLista only reads
        /// and filters it, so it stays null until a response with status true arrives.
        /// </summary>
        private List<CalendarItem> DataList;

        /// <summary>
        /// The tapped slot rebuilt as "date time", in the same shape as sFecha, so it can be
        /// matched against listaDisponibles and sent to the booking service.
        /// </summary>
        private string fecha_hora;
        private List<CalendarItem> m_HorasList;

        /// <summary>
        /// List&lt;T&gt; raises no change events itself, so code that edits this list in place then
        /// reassigns it with ToList() so this setter fires and the view sees the new contents.
        /// </summary>
        public List<CalendarItem> HorasCita
        {
            get
            {
                return this.m_HorasList;
            }
            set
            {
                this.m_HorasList = value;
                OnPropertyChanged("HorasCita");
            }
        }

        /// <summary>
        /// The day chosen before this page opened; assigned by the constructor and read by
        /// CargaLista and by the booking check in HoraCommand.
        /// </summary>
        public string SelectedFechaCita;

        private string m_nameBeneficiario;
        private string m_CURPBeneficiario;

        public string _mensaje = "";
        public string Mensaje
        {
            get
            {
                return this._mensaje;
            }
            set
            {
                this._mensaje = value;
                OnPropertyChanged("Mensaje");
            }
        }

        string _pageTitulo;
        public string pageTitulo
        {
            get { return _pageTitulo; }
            set
            {
                _pageTitulo = value;
                OnPropertyChanged("pageTitulo");
            }
        }

        /// <summary>
        /// Set to true once a booking succeeds, so the next tap skips the confirmation dialog; that
        /// tap leaves result false and resets this flag to false.
        /// </summary>
        bool _Confirm;

        /// <summary>
        /// Starts as an empty response so that, when the availability task faults, Setup can still
        /// set status to false on it and take the error branches; after a successful load it holds
        /// the slots HoraCommand looks up.
        /// </summary>
        RespuestaAvailabilityUMF task2 = new RespuestaAvailabilityUMF();
        public ResultadoFechaCitaViewModel(INavigation navigation, string Fecha, AppEnumerators.Acceso acceso, RespuestaAvailabilityUMF disponibilidad)
        {
            _navigation = navigation;

            //FIREBASE
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Lista_Disponibilidad_Citas");
            // Records the screen view with both the dependency-service analytics and Firebase
            // under the same event name.
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Lista_Disponibilidad_Citas", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 64,
                [ParameterName.ItemName] = "Lista_Disponibilidad_Citas"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            //FIREBASE
            switch (acceso)
            {
                // Any access kind not listed leaves pageTitulo unset.
                case AppEnumerators.Acceso.CHKT:
                    pageTitulo = "Agendar Cita Medica Preventiva";
                    break;
                case AppEnumerators.Acceso.Normal:
                    pageTitulo = "Agendar Cita Con Médico Familiar";
                    break;
                case AppEnumerators.Acceso.estomatologia:
                    pageTitulo = "Agendar Cita Dental";
                    break;
                case AppEnumerators.Acceso.Carnet:
                    pageTitulo = "Selección persona Carnet";
                    break;
                default:
                    break;
            }


            // Setup is async void and not awaited: it sets _localStorage and _appModel before its
            // first await, then returns here while availability loads. SelectedFechaCita is
            // assigned after that return, and CargaLista, which Setup reaches only after its
            // awaits, reads it.
            Setup(navigation, disponibilidad, acceso);
            SelectedFechaCita = Fecha;

            // The home page is pushed first; GarbagePageCollector.RemoveAllPages runs on the same
            // navigation only after the push completes.
            HomePageCommand = new Command(async () =>
            {

                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // The parameter is expected to be a List<object> whose first element is the tapped
            // CalendarItem.
            HoraCommand = new Command(obj =>
            {
                try
                {
                    CalendarItem info = ((List<object>)obj)[0] as CalendarItem;

                    // Name holds the date part (CargaLista matches it against dd/MM/yyyy) and Id
                    // the time part, which Setup cut with a leading space; trimming both and
                    // joining with one space reproduces the slot's original sFecha.
                    fecha_hora = info.Name.Trim() + " " + info.Id.Trim();



                    // When nothing matches, myFecha2 is empty, indexing [0] throws, and the outer
                    // catch ends the command without showing anything.
                    var myFecha2 = task2.listaDisponibles.FindAll(x => x.sFecha == fecha_hora);

                    // The slot's consultorio and turno are stored and saved to local storage
                    // before any confirmation, so they persist even if the user cancels.
                    _appModel.beneficiario.consultorioCita = myFecha2[0].iConsRel;
                    _appModel.beneficiario.turnoCita = myFecha2[0].iConsTurn;
                    _appModel.beneficiario.fecha_hora = fecha_hora;
                    // Only family-medicine bookings overwrite the beneficiary's own consultorio
                    // with the slot's.
                    if (acceso == AppEnumerators.Acceso.Normal)
                    {
                        _appModel.beneficiario.consultorio = myFecha2[0].consultorio;
                    }

                    _localStorage.SaveLocalData(_appModel);

                    if (HorasCita.Count > 0)
                    {
                        bool result = false;

                        // result is captured by this lambda; it stays false for Carnet or any
                        // unlisted access kind, which therefore fall through to the else branch
                        // and clear _Confirm.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                        {
                            if (!_Confirm)
                            {
                                switch (acceso)
                                {
                                    case AppEnumerators.Acceso.Normal:
                                        // The two Substring pieces split fecha_hora at its first
                                        // space and join it back unchanged, so the text shows the
                                        // full date and time followed by " horas".
                                        result = await Application.Current.MainPage.DisplayAlert("Confirma tu cita:", _appModel.beneficiario.nombre + "\n"
                                       + _appModel.beneficiario.UMF + "\nConsultorio: " + _appModel.beneficiario.consultorio + "\nFecha: " + fecha_hora.Substring(0, fecha_hora.IndexOf(" ")) + fecha_hora.Substring(fecha_hora.IndexOf(" ")) + " horas" + "\n", "Agendar", "Cancelar");
                                        break;
                                    case AppEnumerators.Acceso.CHKT:
                                        result = await Application.Current.MainPage.DisplayAlert("Cita elegida:", _appModel.beneficiario.nombre + "\n"
                                      + _appModel.beneficiario.UMF + "\nMEDICINA PREVENTIVA\nFECHA: " + fecha_hora.Substring(0, fecha_hora.IndexOf(" ")) + fecha_hora.Substring(fecha_hora.IndexOf(" ")) + " horas" + "\n", "Agendar", "Cancelar");
                                        break;
                                    case AppEnumerators.Acceso.estomatologia:
                                        result = await Application.Current.MainPage.DisplayAlert("Cita elegida:", _appModel.beneficiario.nombre + "\n"
                                       + _appModel.beneficiario.UMF + "\nDENTAL\nFECHA: " + fecha_hora.Substring(0, fecha_hora.IndexOf(" ")) + fecha_hora.Substring(fecha_hora.IndexOf(" ")) + " horas" + "\n", "Agendar", "Cancelar");
                                        break;
                                    default:
                                        break;
                                }

                            }
                            if (result)
                            {
                                Mensaje = "Tu cita se está agendando, este proceso puede tardar algunos segundos.";
                                if (SelectedFechaCita != null)
                                {
                                    if (fecha_hora != null)
                                    {
                                        // The list is hidden while the request runs; each failure
                                        // path below shows it again.
                                        SetPageState(AppEnumerators.PageStateEnum.Processing);

                                        ListVisible = false;
                                        try
                                        {
                                            var NSS = "";
                                            // Only the first ten characters of the NSS are sent,
                                            // preferring the session's value and falling back to
                                            // the beneficiary's when the session has none.
                                            if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                                            {
                                                NSS = _appModel.beneficiario.NSS.Substring(0, 10);
                                            }
                                            else
                                            {
                                                NSS = _appModel.InfoSesion.NSS.Substring(0, 10);
                                            }
                                            // Any exception in this block, such as an NSS shorter
                                            // than ten characters or a failed service call, lands
                                            // in the catch below with a generic message.
                                            var appointment = await ServiceClient.AppointmentUMFAsync(_appModel.beneficiario.idee, _appModel.beneficiario.cvePresupuestal
                                                        , _appModel.beneficiario.consultorioCita, _appModel.beneficiario.turnoCita, fecha_hora, _appModel.beneficiario.idee, NSS, _appModel.beneficiario.CURP);

                                            // A codigoError of "0" counts as success: _Confirm is
                                            // set, the result page is pushed and the list stays
                                            // hidden.
                                            if (appointment.codigoError == "0")
                                            {
                                                _Confirm = true;
                                                if (acceso == AppEnumerators.Acceso.estomatologia || acceso == AppEnumerators.Acceso.Normal)
                                                {
                                                    // Only dental and family-medicine results pass the
                                                    // consultorio returned by the service; other kinds
                                                    // pass an empty string.
                                                    await _navigation.PushAsync(new AgendarCitaResultadoPage(acceso, appointment.consultorio));
                                                }
                                                else
                                                {
                                                    await _navigation.PushAsync(new AgendarCitaResultadoPage(acceso, ""));
                                                }
                                            }
                                            else if (appointment.codigoError != null)
                                            {
                                                // A non-zero top-level code shows mensajeError and
                                                // reopens the list.
                                                Utils.ShowMessageAsync(appointment.mensajeError);
                                                ListVisible = true;
                                                _Confirm = false;
                                            }
                                            else if (appointment.respuesta.codigoError != null)
                                            {
                                                // Reached only when the top-level codigoError is
                                                // null, in which case the nested respuesta supplies
                                                // the code and description.
                                                Utils.ShowMessageAsync(appointment.respuesta.descripcion);
                                                ListVisible = true;
                                                _Confirm = false;
                                            }
                                        }
                                        catch
                                        {
                                            Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                                            ListVisible = true;
                                            _Confirm = false;
                                        }
                                        // Waiting is restored after every outcome of the request,
                                        // success or failure.
                                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                                    }
                                    else
                                    {
                                        PelbeRen.Classes.Utils.ShowMessageAsync("Debe seleccionar un horario");
                                    }
                                }

                            }
                            else
                            {
                                // Cancelling, a non-booking access kind, or a tap right after a
                                // successful booking all end here and clear _Confirm.
                                _Confirm = false;
                            }


                        });
                    }



                }
                catch (Exception e)
                {
                    // The exception is caught and its message kept only in a local, so the command
                    // ends with no message.
                    var l = e.Message;

                }

            });
        }

        /// <summary>
        /// Loads the stored app model, shows the loading text, obtains availability within 90
        /// seconds, and either builds DataList and calls CargaLista or shows a message and pops the
        /// page.
        /// </summary>
        private async void Setup(INavigation navigation, RespuestaAvailabilityUMF disponibilidad, AppEnumerators.Acceso acceso)
        {
            // These two fields are set before the first await, so HoraCommand and TimeOutTask can
            // rely on them once the constructor returns.
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            Mensaje = "Esta consulta puede demorar algunos segundos. \nSe está obteniendo la disponibilidad de horarios.";
            NameBeneficiario = _appModel.beneficiario.nombre;
            CURPBeneficiario = _appModel.beneficiario.CURP;


            SetPageState(AppEnumerators.PageStateEnum.Processing);
            try
            {
                bool noData = false;
                CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

                // TimeOutTask itself has no time limit; the limit is this race against a 90000 ms
                // (90 second) delay, and if the delay wins, noData is set and the page is popped.
                Task<RespuestaAvailabilityUMF> task = TimeOutTask(disponibilidad, acceso);
                await Task.WhenAny(task,
                        Task.Delay(90000, cancellationTokenSource.Token))
                    .ContinueWith(t =>
                    {
                        // The outcome is recorded in task2: the task's result when it finished
                        // without faulting, or status false on the default task2 when it faulted.
                        if (!task.IsCompleted)
                        { noData = true; }
                        else if (task.Status != TaskStatus.Faulted)
                        {
                            task2 = task.Result;
                        }
                        else
                        {
                            task2.status = false;
                        }
                    });


                // Each branch below except the successful one shows a message and pops this page.
                if (noData)
                {
                    Utils.ShowMessageAsync("No hay comunicación con tu Unidad de Medicina Familiar. Intenta más tarde.");
                    await navigation.PopAsync();

                }
                else if (task2.status)
                {
                    DataList = new List<CalendarItem>();
                    // Each sFecha is split at its first space: the time part (starting with the
                    // space), the date part, the uppercased month abbreviation and the first two
                    // characters of sFecha go into the CalendarItem. With the day-first dates
                    // CargaLista compares, those two characters are the day of the month.
                    foreach (var p in task2.listaDisponibles)
                    {

                        // Only the parse uses es-MX; ToString("MMM") on the next line formats the
                        // month with the current culture.
                        DateTime d = Convert.ToDateTime(p.sFecha, new CultureInfo("es-MX"));
                        string month = d.ToString("MMM").ToUpper();

                        DataList.Add(new CalendarItem(p.sFecha.Substring(p.sFecha.IndexOf(" ")), p.sFecha.Substring(0, p.sFecha.IndexOf(" ")),
                            month, p.sFecha.Substring(0, 2)));
                    }

                    CargaLista(acceso);

                }
                else if ((task2.respuesta != null && task2.respuesta.descripcion == "El servidor esta tardando más de lo normal. Intenta más tarde."))
                {
                    // The description is recognised by this exact text and shown as received.
                    Classes.Utils.ShowMessageAsync(task2.respuesta.descripcion);
                    await navigation.PopAsync();
                }
                else if (task2.mensajeError == null)
                {
                    // A null mensajeError gets a generic unavailable-service message; otherwise
                    // the service's own mensajeError is shown.
                    Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                    await navigation.PopAsync();
                }
                else
                {
                    Classes.Utils.ShowMessageAsync(task2.mensajeError);
                    await navigation.PopAsync();
                }
            }
            catch
            {
                // Unlike the error branches above, this catch shows a message but does not pop the
                // page.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
            // Waiting is restored in every case, including after a pop.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
        /// <summary>
        /// Chooses the slots to show by how many the selected day has: more than five are trimmed
        /// or kept, fewer than five are filled from later days, exactly five are shown as they are.
        /// Does nothing while SelectedFechaCita is null.
        /// </summary>
        private async void CargaLista(AppEnumerators.Acceso acceso)
        {
            if ((SelectedFechaCita != null))
            {
                DateTime fecha = default(DateTime);
                // SelectedFechaCita is parsed with the current culture, then reformatted as
                // dd/MM/yyyy to compare with CalendarItem.Name.
                fecha = Convert.ToDateTime(SelectedFechaCita);
                HorasCita = DataList.FindAll(x => x.Name == fecha.ToString("dd/MM/yyyy"));



                if (HorasCita.Count > 5)
                {
                    // Family medicine keeps at most ten slots sorted by Id, since the later
                    // OrderBy by Id replaces the order by Dia; other access kinds keep every slot
                    // of that day.
                    if (acceso == AppEnumerators.Acceso.Normal)
                    {
                        HorasCita.Clear();
                        var lista = DataList.FindAll(x => x.Name == fecha.ToString("dd/MM/yyyy")).OrderBy(x => x.Dia).ToList();
                        foreach (CalendarItem l in lista.OrderBy(x => x.Id).ToList())
                        {
                            HorasCita.Add(l);
                            if (HorasCita.Count == 10)
                            {
                                break;
                            }
                        }

                    }

                    // A new list instance is assigned so the HorasCita setter raises its change
                    // notification for the edits made in place.
                    HorasCita = HorasCita.ToList();
                    ListVisible = true;
                }
                else if (HorasCita.Count < 5)
                {
                    // The following days are scanned one at a time, up to 30, adding slots until
                    // five are shown. Example: two slots on the chosen day and four on the next
                    // give the two plus the next day's first three, and the loop stops with count
                    // at 1.
                    int count = 0;
                    do
                    {
                        fecha = fecha.AddDays(1);
                        foreach (CalendarItem l in DataList.FindAll(x => x.Name == fecha.ToString("dd/MM/yyyy")))
                        {
                            HorasCita.Add(l);
                            if (HorasCita.Count == 5)
                            {
                                break;
                            }
                        }
                        count++;
                    } while (count != 30 && HorasCita.Count < 5);
                    HorasCita = HorasCita.ToList();
                    ListVisible = true;

                    // If 30 days pass with no slot found, the message is shown and the page is
                    // popped.
                    if (HorasCita.Count == 0)
                    {
                        Classes.Utils.ShowMessageAsync("No se han encontrado horarios disponibles.");
                        await _navigation.PopAsync();
                    }
                    else
                    {
                        ListVisible = true;
                    }

                }
                else if (HorasCita.Count == 0)
                {
                    ListVisible = false;
                    Classes.Utils.ShowMessageAsync("No se han encontrado horarios disponibles.");
                    await _navigation.PopAsync();
                }
                else
                {
                    // Exactly five slots on the chosen day are shown unchanged.
                    ListVisible = true;
                }
            }
        }

        /// <summary>
        /// Availability passed by the caller is returned unchanged with no service call; otherwise
        /// it is requested from tomorrow's date in dd/MM/yyyy, through AvailabilityUMFAsync for
        /// family medicine and ObtenerDisponibilidadMP for every other access kind.
        /// </summary>
        private async Task<RespuestaAvailabilityUMF> TimeOutTask(RespuestaAvailabilityUMF disponibilidad, AppEnumerators.Acceso acceso)
        {
            RespuestaAvailabilityUMF result = new RespuestaAvailabilityUMF();

            if (disponibilidad == null)
            {
                if (acceso == AppEnumerators.Acceso.Normal)
                {
                    // Family medicine asks with the beneficiary's cvePresupuestal, consultorio and
                    // turno.
                    var cveP = _appModel.beneficiario.cvePresupuestal;
                    var cons = _appModel.beneficiario.consultorio;
                    var turno = _appModel.beneficiario.turno;
                    DateTime fecha = DateTime.Now;
                    fecha = fecha.AddDays(1);
                    result = await ServiceClient.AvailabilityUMFAsync(cveP, cons, turno, fecha.ToString("dd/MM/yyyy"));
                }
                else
                {
                    var cveP = _appModel.beneficiario.cvePresupuestal;
                    DateTime fecha = DateTime.Now;
                    fecha = fecha.AddDays(1);
                    result = await ServiceClient.ObtenerDisponibilidadMP(cveP, fecha.ToString("dd/MM/yyyy"), _appModel.beneficiario.consultorio, _appModel.beneficiario.turno, "207", acceso);
                }

            }
            else
            {
                result = disponibilidad;
            }
            return result;
        }


    }
}
