/*
 * Builds the patient-selection step of appointment scheduling. On construction it reads the stored
 * AppModel and gets the holder's rights-validity record, either from a same-day cache or from
 * ServiceClient.ValidityAsync, racing the query against a 90-second delay. When the record grants
 * service, the picker is filled with the holder and, if there are dependents, one BENEFICIARIOS
 * entry. Choosing an entry toggles a CURP field, which is prefilled with the holder's CURP or left
 * empty so a dependent's can be typed. NextPageCommand checks the choice, copies the chosen
 * person's unit, office, shift and name data into AppModel.beneficiario, saves it through
 * ILocalStorage and pushes FechaCitaPage, while failure paths show a message instead.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CitaMedica
{
    public class AgendarCitaViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;
        /// <summary>
        /// Sentinel used as both Id and Name of the single picker entry that stands for any
        /// dependent; SelectedBeneficiario is compared with it to choose between the holder path
        /// and the typed-CURP path.
        /// </summary>
        private string beneficiario_CONST = "BENEFICIARIOS";

        private string m_SelectedBeneficiario;
        public List<PickerItem> m_Beneficiarios;
        public ICommand NextPageCommand { get; set; }
        public ICommand CerrarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        /// <summary>
        /// Set by ValidateCURP to the matched dependent, with the name in paternal, maternal, given
        /// order; NextPage reads its Id and Name only after a successful match.
        /// </summary>
        private PickerItem CURPSelected;
        /// <summary>
        /// Indexes 0, 1 and 2 hold NSS, CURP and email: index 0 feeds the validity query, index 1
        /// prefills CURP for the holder and index 2 is copied into InfoSesion.Correo.
        /// </summary>
        private List<string> DatosPersonaNSS;
        public List<PickerItem> Beneficiarios
        {
            get { return m_Beneficiarios; }
            set
            {
                m_Beneficiarios = value;
                OnPropertyChanged("Beneficiarios");
            }
        }



        private string _CURP;
        public string CURP
        {
            get { return _CURP; }
            set { _CURP = value; OnPropertyChanged("CURP"); }
        }

        private string _txtTitulo;
        public string txtTitulo
        {
            get { return _txtTitulo; }
            set { _txtTitulo = value; OnPropertyChanged("txtTitulo"); }
        }

        private string _pageTitulo;
        public string pageTitulo
        {
            get { return _pageTitulo; }
            set { _pageTitulo = value; OnPropertyChanged("pageTitulo"); }
        }

        private string _txtDescripcion;
        public string txtDescripcion
        {
            get { return _txtDescripcion; }
            set { _txtDescripcion = value; OnPropertyChanged("txtDescripcion"); }
        }

        private bool _CURPVisible;
        public bool CURPVisible
        {
            get { return _CURPVisible; }
            set { _CURPVisible = value; OnPropertyChanged("CURPVisible"); }
        }

        public string SelectedBeneficiario
        {
            get
            {
                return m_SelectedBeneficiario;
            }

            // OnBeneficiarioChanged runs before the change notification, so CURP, CURPVisible and
            // BotonVisible are already updated when bindings refresh SelectedBeneficiario.
            set
            {
                m_SelectedBeneficiario = value;
                OnBeneficiarioChanged();
                OnPropertyChanged("SelectedBeneficiario");
            }
        }

        private bool _BotonVisible;
        public bool BotonVisible
        {
            get { return _BotonVisible; }
            set { _BotonVisible = value; OnPropertyChanged("BotonVisible"); }
        }



        /// <summary>
        /// Holder's validity record, kept by Setup once its respuesta is non-null; ValidateCURP and
        /// NextPage read dependents and unit data from it, so they rely on Setup having reached
        /// that point.
        /// </summary>
        private RespuestaValidity val;
        /// <summary>
        /// Access kind chosen by the caller; the constructor picks the titles from it and NextPage
        /// passes it on to FechaCitaPage.
        /// </summary>
        public AppEnumerators.Acceso CitaAcceso;

        /// <summary>
        /// Sets titles by access kind, logs the screen, stores the caller's list and only then
        /// starts Setup; that order matters because Setup runs synchronously up to its first await,
        /// and TimeOutTask can read DatosPersonaNSS[0] in that stretch.
        /// </summary>
        public AgendarCitaViewModel(INavigation navigation, List<string> DatosPersonaNSS, AppEnumerators.ModoLogin modo, IUserDialogs dialogs, AppEnumerators.Acceso acceso)
        : base(dialogs)
        {
            _navigation = navigation;
            CitaAcceso = acceso;
            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("Seleccion_Titular_Beneficiario");
            //Registro de analytics
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("Seleccion_Titular_Beneficiario", "Page");
            var parameters = new Dictionary<string, object>
            {
                { Plugin.FirebaseAnalytics.ParameterName.ItemId, 58 },
                { Plugin.FirebaseAnalytics.ParameterName.ItemName, "Seleccion_Titular_Beneficiario" }
            };
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, parameters);
            this.DatosPersonaNSS = DatosPersonaNSS;
            // An access kind not listed here leaves all three titles null.
            switch (acceso)
            {
                case AppEnumerators.Acceso.CHKT:
                    pageTitulo = "Agendar Cita Médica Preventiva";
                    txtTitulo = "Cita de enfermería";
                    txtDescripcion = "Indica la persona para quien deseas hacer la cita:";
                    break;
                case AppEnumerators.Acceso.Normal:
                    pageTitulo = "Agendar Cita Con Médico Familiar";
                    txtTitulo = "Con Médico Familiar";
                    txtDescripcion = "Elige la persona para quien deseas hacer la cita";
                    break;
                case AppEnumerators.Acceso.estomatologia:
                    pageTitulo = "Agendar Cita Dental";
                    txtTitulo = "Cita dental";
                    txtDescripcion = "Indica la persona para quien deseas hacer la cita:";
                    break;
                case AppEnumerators.Acceso.Carnet:
                    pageTitulo = "Selección persona Carnet";
                    txtTitulo = "Carnet";
                    txtDescripcion = "Indica la persona para quien deseas ver el carnet:";
                    break;
            }

            Setup(navigation);

            // In AgendarCitaNSS mode, closing replaces the cached validity and patient with new
            // empty objects and persists them.
            CerrarCommand = new Command(obj =>
            {
                    if (modo == AppEnumerators.ModoLogin.AgendarCitaNSS)
                    {
                        _appModel.EsVigente = new RespuestaValidity();
                        _appModel.EsVigente.respuesta = new Entities.Validity();
                        _appModel.paciente = new Paciente();
                        _localStorage.SaveLocalData(_appModel);
                    }

                // Inside this lambda the name binds to the constructor parameter, which shadows
                // the field, so this assignment changes the captured parameter and not
                // this.DatosPersonaNSS.
                DatosPersonaNSS = null;
            });
        }


        /// <summary>
        /// This overload takes DatosPersonaNSS from the stored session, in the order the other
        /// callers pass it: NSS, ID code, email.
        /// </summary>
        public AgendarCitaViewModel(INavigation navigation, AppEnumerators.ModoLogin modo, IUserDialogs dialogs, AppEnumerators.Acceso acceso) : base(dialogs)
        {
            // Unlike the overload above it sets no titles and logs no SelectContent event; the
            // session list is still built before Setup for the same ordering reason.
            _navigation = navigation;
            CitaAcceso = acceso;
            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("Seleccion_Titular_Beneficiario");
            //Registro de analytics
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("Seleccion_Titular_Beneficiario", "Page");
            var sesion = DependencyService.Get<ILocalStorage>().ReadLocalData().InfoSesion;
            DatosPersonaNSS = new List<string> { sesion.NSS, sesion.CURP, sesion.Correo };

            Setup(navigation);

            CerrarCommand = new Command(obj =>
            {
                if (modo == AppEnumerators.ModoLogin.AgendarCitaNSS)
                {
                    _appModel.EsVigente = new RespuestaValidity();
                    _appModel.EsVigente.respuesta = new Entities.Validity();
                    _localStorage.SaveLocalData(_appModel);
                }
                // No parameter shadows the field here, so this assignment clears
                // this.DatosPersonaNSS itself.
                DatosPersonaNSS = null;
            });
        }

        /// <summary>
        /// Reads the stored model, wires both commands, then fetches the validity record and runs a
        /// chain of checks; the picker is filled only when codigoError is neither 2 nor 1,
        /// respuesta.status is true, AgregadoMedico starts with 1 or 5 and ConDerechoSm is SI.
        /// Being async void it cannot be awaited, so the constructor returns while the query is
        /// still pending and the page stays in Processing state meanwhile.
        /// </summary>
        public async void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            var items = new List<PickerItem>();


            HomePageCommand = new Command(async () =>
            {
                // The home page is pushed first and the stack is then pruned through the
                // navigation passed to Setup.
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NextPageCommand = new Command(async () =>
              {
                  // NextPage is async void and is not awaited, so the command returns as soon as
                  // NextPage reaches its first await.
                  NextPage(CitaAcceso);
              });
               

            SetPageState(AppEnumerators.PageStateEnum.Processing);

            // noData marks a timeout and respNull a null result; both are reported in finally,
            // after the try body has skipped the validity checks.
            var noData = false;
            var respNull = false;

            try
            {
                var funtion = new RespuestaValidity();
                var cancellationTokenSource = new CancellationTokenSource();
                var firstTask = TimeOutTask();
                // The wait ends when either task finishes; if the 90000 ms delay wins, TimeOutTask
                // keeps running but its result is ignored. A faulted TimeOutTask also counts as
                // completed, so reading Result on the next lines rethrows its exception into the
                // catch below.
                await Task.WhenAny(firstTask, Task.Delay(90000, cancellationTokenSource.Token));
                if (!firstTask.IsCompleted)
                {
                    noData = true;
                }
                else if (firstTask.Result != null)
                {
                    funtion = await firstTask;
                }
                else
                {
                    respNull = true;
                }

                // When no result was taken or respuesta is null, none of the checks run and the
                // page goes straight to Waiting.
                if (funtion.respuesta != null)
                {
                    val = funtion;

                    // Code 2 leads to the no-clinic message and code 1 to the unit-query error
                    // message; any other code goes on to the status check.
                    if (funtion.codigoError != "2")
                    {
                        if (funtion.codigoError != "1")
                        {
                            if (funtion.respuesta.status == true)  // consulta se obtuvo exitosamente.
                            {
                                   // Only records whose AgregadoMedico begins with 1 or 5
                                   // continue; any other first character shows mensajeError and
                                   // returns to HomePage.
                                   if (funtion.AgregadoMedico.Substring(0, 1) == "1" || funtion.AgregadoMedico.Substring(0, 1) == "5") // Cuando es agregado de medico familiar (consulta medica).
                                {

                                if (funtion.ConDerechoSm == "SI")
                                    {
                                        // Caching the record with today's date lets TimeOutTask
                                        // reuse it for the rest of the day; the else branch below
                                        // caches it the same way, so a holder without rights is
                                        // not queried again that day either.
                                        _appModel.EsVigente = funtion;
                                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                                        _localStorage.SaveLocalData(_appModel);


                                        if (funtion.respuesta.status == true)
                                        {

                                            // The holder's entry uses the CURP as Id and the name
                                            // in given, paternal, maternal order.
                                            items.Add(new PickerItem(funtion.Curp, funtion.Nombre + " " + funtion.Paterno + " " + funtion.Materno));
                                            // A holder with two dependents still gets only two
                                            // entries, the holder and the single sentinel; with
                                            // none, only the holder's entry is added.
                                            if (funtion.beneficiarios.Count > 0)
                                            {
                                                items.Add(new PickerItem(beneficiario_CONST, beneficiario_CONST));
                                            }
                                            else
                                            {
                                                CURPVisible = false;
                                            }
                                            Beneficiarios = items;
                                        }
                                    }
                                    else
                                    {
                                        Utils.ShowMessageAsync("Tu situación de vigencia de derechos no permite realizar la solicitud.");
                                        await _navigation.PushAsync(new HomePage());
                                        _appModel.EsVigente = funtion;
                                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                                        _localStorage.SaveLocalData(_appModel);
                                    }
                                }
                                else
                                {
                                    Utils.ShowMessageAsync(funtion.mensajeError);
                                    await _navigation.PushAsync(new HomePage());
                                }
                            }
                            else
                            {
                                Utils.ShowMessageAsync(funtion.mensajeError);
                                await _navigation.PushAsync(new HomePage());
                            }

                        }
                        else
                        {
                            Utils.ShowMessageAsync("Ha ocurrido un error al consultar tu información en tu Unidad de Medicina Familiar. Intenta más tarde.");
                            await _navigation.PushAsync(new HomePage());
                        }
                    }
                    else
                    {
                        Utils.ShowMessageAsync("No tienes clínica asignada. Realiza el trámite Alta de Clínica por este medio para continuar.");
                        await _navigation.PushAsync(new HomePage());
                    }

                }


                SetPageState(AppEnumerators.PageStateEnum.Waiting);

            }
            catch
            {
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                await _navigation.PushAsync(new HomePage());
            }
            finally
            {
                if (noData)
                {
                    Utils.ShowMessageAsync("El servidor esta tardando mas de lo normal. Intenta más tarde.");
                    await _navigation.PushAsync(new HomePage());

                }
                else if (respNull)
                {
                    Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                    await _navigation.PushAsync(new HomePage());

                }
            }

        }

        /// <summary>
        /// Returns the cached EsVigente when it was consulted today and has an Nss; otherwise it
        /// queries ServiceClient.ValidityAsync with the first 10 characters of DatosPersonaNSS[0].
        /// A cache dated yesterday gives fechaConsulta &lt; today and triggers a query, while one
        /// dated today is returned as it is. It throws if EsVigente is null or DatosPersonaNSS[0]
        /// has fewer than 10 characters.
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask()
        {
            var miniFuntion = new RespuestaValidity();

            if (_appModel.EsVigente.fechaConsulta < DateTime.Today.Date || _appModel.EsVigente.Nss == null)
            {
                var miniTask = await ServiceClient.ValidityAsync(DatosPersonaNSS[0].Substring(0, 10)).ConfigureAwait(true);
                miniFuntion = miniTask;
            }
            else
            {
                miniFuntion = _appModel.EsVigente;
            }
            return miniFuntion;
        }

        private async Task<bool> Await()
        {
            Thread.Sleep(3000);
            return true;
        }

        /// <summary>
        /// Looks up the typed CURP among val.beneficiarios by exact, case-sensitive match. On a hit
        /// it copies the dependent's unit, office, shift, names, rights and validation fields into
        /// AppModel.beneficiario, sets InfoSesion.Correo from DatosPersonaNSS[2], saves and returns
        /// true, replacing the holder defaults NextPage set just before. On a miss it changes
        /// nothing and returns false.
        /// </summary>
        private bool ValidateCURP(string CURP)
        {
            var resultado = val.beneficiarios.Find(x => x.Curp == CURP);
            if (resultado != null)
            {
                CURPSelected = new PickerItem(resultado.Curp, resultado.Paterno + " " + resultado.Materno + " " + resultado.Nombre);
            _appModel.beneficiario.cvePresupuestal = resultado.ClavePresupuestal;
            _appModel.beneficiario.consultorio = resultado.Consultorio;
            _appModel.beneficiario.turno = resultado.Turno;
            _appModel.beneficiario.idee = resultado.Idee;
            _appModel.beneficiario.Nombre = resultado.Nombre;
            _appModel.beneficiario.ApellidoPat = resultado.Paterno;
            _appModel.beneficiario.ApellidoMat = resultado.Materno;
            _appModel.beneficiario.Derechos = resultado.ConDerechoSm;
            _appModel.beneficiario.CURP = resultado.Curp;
            _appModel.beneficiario.NSS = resultado.Nss;
            _appModel.beneficiario.UMF = resultado.unidad;
            _appModel.InfoSesion.Correo = DatosPersonaNSS[2];
            _appModel.beneficiario.codigoVal = resultado.codigoVal;
            _appModel.beneficiario.mensajeVal = resultado.mensajeVal;
            _appModel.beneficiario.fecha_nacimiento = resultado.FechaNacimiento;
            _appModel.beneficiario.AgregadoMedico = resultado.AgregadoMedico;
            _localStorage.SaveLocalData(_appModel);
            return true;

            }
            else
            {
                return false;
            }



        }

        private void OnBeneficiarioChanged()
        {
            // Any selection reveals the next button.
            BotonVisible = true;
            // For the sentinel the CURP entry is shown empty for the user to type; any other value
            // hides it and fills CURP with the holder's CURP.
            if (SelectedBeneficiario == beneficiario_CONST)
            {
                CURP = "";
                CURPVisible = true;
            }
            else
            {
                CURPVisible = false;
                // Throws if DatosPersonaNSS is null, as after CerrarCommand.
                CURP = DatosPersonaNSS[1].ToString();
            }
        }

        private void ValidaBeneficiariosCeros()
        {
            Beneficiarios newBenef = new Beneficiarios();
            var resultado = val.beneficiarios.Find(x => x.Curp == "000000000000000000");
            if (resultado != null)
            {
                Utils.ShowMessageAsync("La CURP de alguno de tus beneficiarios presenta inconsistencias, acude a tu Subdelegación para corregirla");
            }

        }

        /// <summary>
        /// Checks run in order: CURP non-empty, then for a dependent length 18, format, presence in
        /// the dependents list, Derechos SI and codigoVal 0, and for the holder only
        /// EsVigente.codigoVal 0. The first failing step shows its own message and stops. Success
        /// saves the model and pushes FechaCitaPage with the access kind.
        /// </summary>
        private async void NextPage(AppEnumerators.Acceso acceso)
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            // The pattern spans exactly 18 characters: 4 letters, 2 digits, month 01-12, day
            // 01-31, H or M, one of the listed two-letter codes, 3 consonants, one letter or digit
            // and one digit. It is anchored only at the end, but the length check before IsMatch
            // makes a match cover the whole string. Only uppercase letters match, so lowercase
            // input gets the format message.
            Regex rx = new Regex(@"[A-Z]{4}[0-9]{2}(0[1-9]|1[0-2])(0[1-9]|1[0-9]|2[0-9]|3[0-1])[HM]{1}(AS|BC|BS|CC|CS|CH|CL|CM|DF|DG|GT|GR|HG|JC|MC|MN|MS|NT|NL|OC|PL|QT|QR|SP|SL|SR|TC|TS|TL|VZ|YN|ZS|NE)[B-DF-HJ-NP-TV-Z]{3}[0-9A-Z]{1}[0-9]{1}$");
            if (!String.IsNullOrEmpty(CURP))
            {
                // The holder's unit, budget key, office, shift, IDEE and birth date are copied
                // first as defaults; on the dependent path ValidateCURP overwrites all six with
                // the dependent's values.
                _appModel.beneficiario.UMF = val.unidad;
                _appModel.beneficiario.cvePresupuestal = val.ClavePresupuestal;
                _appModel.beneficiario.consultorio = val.Consultorio;
                _appModel.beneficiario.turno = val.Turno;
                _appModel.beneficiario.idee = val.Idee;
                _appModel.beneficiario.fecha_nacimiento = val.FechaNacimiento;

                if (SelectedBeneficiario == beneficiario_CONST)
                {
                    if (CURP.Length == 18)
                    {
                        if (rx.IsMatch(CURP))
                        {
                            if (ValidateCURP(CURP))
                            {
                                if (_appModel.beneficiario.Derechos == "SI")
                                {
                                if (_appModel.beneficiario.codigoVal == "0")
                                {
                                    _appModel.beneficiario.UMF = _appModel.beneficiario.UMF;
                                    _appModel.beneficiario.CURP = CURPSelected.Id.ToString();
                                    _appModel.beneficiario.nombre = CURPSelected.Name.ToString();
                                    _appModel.InfoSesion.Correo = DatosPersonaNSS[2];
                                    _appModel.beneficiario.fecha_nacimiento = _appModel.beneficiario.fecha_nacimiento;
                                    _localStorage.SaveLocalData(_appModel);

                                    await _navigation.PushAsync(new FechaCitaPage(acceso));
                                }
                                else
                                {
                                    Utils.ShowMessage("Error " + _appModel.beneficiario.codigoVal + "\n" + _appModel.beneficiario.mensajeVal);
                                }
                                }
                                else
                                {
                                    Utils.ShowMessage("Tu beneficiario se encuentra sin derecho a servicio médico.");
                                }
                            }
                            else
                            {
                                Utils.ShowMessageAsync("La CURP no es correcta, por favor verifícala.");
                            }
                        }
                        else
                        {
                            Utils.ShowMessageAsync("La CURP no cumple con el formato correcto.");
                        }

                    }
                    else
                    {
                        Utils.ShowMessageAsync("La CURP debe tener 18 caracteres.");
                    }
                }
                else
                {
                    // The holder path checks codigoVal on _appModel.EsVigente but copies the
                    // identity fields from val.
                    if (_appModel.EsVigente.codigoVal == "0")
                    {
                        _appModel.beneficiario.CURP = val.Curp;
                        _appModel.beneficiario.nombre = val.Nombre + " " + val.Paterno + " " + val.Materno;
                        _appModel.beneficiario.Nombre = val.Nombre;
                        _appModel.beneficiario.ApellidoPat = val.Paterno;
                        _appModel.beneficiario.ApellidoMat = val.Materno;
                        _appModel.beneficiario.NSS = val.Nss;
                        _appModel.beneficiario.UMF = val.unidad;
                        _appModel.beneficiario.fecha_nacimiento = val.FechaNacimiento;
                        _appModel.beneficiario.AgregadoMedico = val.AgregadoMedico;
                        _appModel.InfoSesion.Correo = DatosPersonaNSS[2];
                        _localStorage.SaveLocalData(_appModel);
                        await _navigation.PushAsync(new FechaCitaPage(acceso));
                    }
                    else
                    {
                        Utils.ShowMessage("Error " + _appModel.EsVigente.codigoVal + "\n" + _appModel.EsVigente.mensajeVal);
                    }

                }
                SetPageState(AppEnumerators.PageStateEnum.Waiting);

            }
            else
            {
                Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
            }
            // Waiting is set here as well, so the empty-CURP branch also leaves Processing state.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
    }
}
