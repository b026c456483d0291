/*
 * Lets a signed-in user choose between viewing appointments for themselves or for a beneficiary,
 * then opens the matching appointment page. Setup starts from the constructor without being
 * awaited. It loads the cached AppModel, reuses its stored validity response or requests one with
 * a 20-second limit, and on success fills the picker with the titular and, when beneficiaries
 * exist, a BENEFICIARIOS entry. Picking an entry runs OnBeneficiarioChanged, which fills or clears
 * the CURP field. NextPageCommand then checks a typed beneficiary CURP against the list kept in
 * val before opening MisCitasPage, and any failing validity check shows a message and pushes
 * HomePage.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CitaMedica
{
    public class ObtenerCitasViewModel : ObservableObject
    {
        #region Getter & Setter
        public List<PickerItem> Beneficiarios
        {
            get => m_Beneficiarios;
            set
            {
                m_Beneficiarios = value;
                OnPropertyChanged(nameof(Beneficiarios));
            }
        }
       public string CURP
        {
            get => _CURP;
            set
            {
                _CURP = value;
                OnPropertyChanged(nameof(CURP));
            }

        }
        
        public bool CURPVisible
        {
            get => _CURPVisible;
            set
            {
                _CURPVisible = value;
                OnPropertyChanged(nameof(CURPVisible));
            }

        }
        /// <summary>
        /// Setting a value runs OnBeneficiarioChanged before the change notification, so CURP,
        /// CURPVisible and BotonVisible are already updated when bindings re-read
        /// SelectedBeneficiario.
        /// </summary>
        public string SelectedBeneficiario
        {
            get => m_SelectedBeneficiario;
            set
            {
                m_SelectedBeneficiario = value;
                OnBeneficiarioChanged();
                OnPropertyChanged(nameof(SelectedBeneficiario));
            }
        }
        public bool BotonVisible
        {
            get => _BotonVisible;
            set
            {
                _BotonVisible = value;
                OnPropertyChanged(nameof(BotonVisible));
            }
        }
        #endregion
        /// <summary>
        /// Sentinel used as both key and label of the picker entry that stands for the
        /// beneficiaries; NextPageCommand and OnBeneficiarioChanged compare SelectedBeneficiario
        /// with it to choose the beneficiary path.
        /// </summary>
        string beneficiario_CONST = "BENEFICIARIOS";
        #region Variables
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;
        private string m_SelectedBeneficiario;
        public List<PickerItem> m_Beneficiarios;
        PickerItem CURPSelected;
        private string _CURP;
        private bool _CURPVisible;
        private bool _BotonVisible;
        /// <summary>
        /// Validity response kept by Setup only on its success path. That same path is the only one
        /// that adds the BENEFICIARIOS entry, so selecting that entry implies val is set when
        /// ValidateCURP searches it.
        /// </summary>
        RespuestaValidity val;

        #endregion
        #region Comandos
        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        public ICommand CommandCitaMF { get; set; }
        public ICommand CommandCitaD { get; set; }
        #endregion

        #region Constructor
        public ObtenerCitasViewModel(INavigation navigation)
        {
            _navigation = navigation;
            // The DependencyService lookup is null-conditional, so this event is skipped when no
            // IAnalyticsService is registered; Firebase then records the screen and a
            // select-content event with item id 65.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Seleccionar_Titular_Beneficiari_ Mi_ Citas");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Seleccionar_Titular_Beneficiario_Mis_Citas", "Page");
            var parameters = new Dictionary<string, object>
                {
                    {ParameterName.ItemId, 65},
                    {ParameterName.ItemName, "Seleccionar_Titular_Beneficiari_ Mi_ Citas"}
                };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            // Setup is async void, so the constructor carries on while validity data loads; the
            // picker fills later through the Beneficiarios change notification.
            Setup(navigation);
            // Four letters, two digits, a month 01-12, a day 01-31, H or M, a two-letter code from
            // the listed set, three consonants, one letter or digit and a final digit:
            // 4+2+2+2+1+2+3+1+1 = 18 characters, so with the trailing $ and the 18-length check
            // the whole input must match.
            string CURPPattern = @"[A-Z]{4}[0-9]{2}(0[1-9]|1[0-2])(0[1-9]|1[0-9]|2[0-9]|3[0-1])[HM]{1}(AS|BC|BS|CC|CS|CH|CL|CM|DF|DG|GT|GR|HG|JC|MC|MN|MS|NT|NL|OC|PL|QT|QR|SP|SL|SR|TC|TS|TL|VZ|YN|ZS|NE)[B-DF-HJ-NP-TV-Z]{3}[0-9A-Z]{1}[0-9]{1}$";
            var regexCurp = new Regex(CURPPattern);            
            HomePageCommand = new Command(async () =>
            {
                // HomePage is pushed and awaited before RemoveAllPages runs on the same navigation
                // stack.
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            NextPageCommand = new Command(async () =>
            {
                // The page stays busy for the whole check; every branch, including the error
                // messages, falls through to the Waiting state at the end.
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // Any selection other than the sentinel, including no selection, takes the titular
                // path, which relies only on the cached EsVigente codes.
                if (SelectedBeneficiario != beneficiario_CONST)
                {
                    // A codigoVal of "0" lets the titular continue; any other code is shown with
                    // mensajeVal and the page stays.
                    if (_appModel.EsVigente.codigoVal != "0")
                    {
                        Utils.ShowMessage("Error " + _appModel.EsVigente.codigoVal + "\n" + _appModel.EsVigente.mensajeVal);
                    }
                    else
                    {
                        // The second argument is true for the titular here and false on the
                        // beneficiary path; the session e-mail is passed on both.
                        await _navigation.PushAsync(new MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, true, _appModel.InfoSesion.Correo));    
                    }
                    
                }
                else
                {
                    // Checks run cheapest first: length, then format, then membership in the
                    // validity response, each with its own message. A 17-character entry, for
                    // example, stops here with the 18-character message.
                    if (!String.IsNullOrEmpty(CURP) && CURP.Length == 18)
                    {
                        if (regexCurp.IsMatch(CURP))
                        {
                            // ValidateCURP copies the matched beneficiary's codigoVal and
                            // mensajeVal into _appModel.beneficiario and saves them, so the check
                            // below reads the values just written.
                            if (ValidateCURP(CURP))
                            {
                                if (_appModel.beneficiario.codigoVal == "0")
                                {
                                    await _navigation.PushAsync(new MisCitasPage(AppEnumerators.ModoLogin.MisCitas, false, true, _appModel.InfoSesion.Correo));
                                }
                                else
                                {
                                    Utils.ShowMessage("Error " + _appModel.beneficiario.codigoVal + "\n" + _appModel.beneficiario.mensajeVal);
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
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
            // Both scheduling commands pass the session NSS, CURP and e-mail in that order and
            // differ only in the Acceso value given to AgendarCitaPage.
            CommandCitaMF = new Command( async () =>
            {
                List<string> parametros = new List<string>();
                parametros.Add(_appModel.InfoSesion.NSS);
                parametros.Add(_appModel.InfoSesion.CURP);
                parametros.Add(_appModel.InfoSesion.Correo);
                await _navigation.PushAsync(new AgendarCitaPage(AppEnumerators.ModoLogin.AgendarCita, parametros, AppEnumerators.Acceso.Normal));
            });
            CommandCitaD = new Command(async () =>
            {
                List<string> parametros = new List<string>();
                parametros.Add(_appModel.InfoSesion.NSS);
                parametros.Add(_appModel.InfoSesion.CURP);
                parametros.Add(_appModel.InfoSesion.Correo);
                await _navigation.PushAsync(new AgendarCitaPage(AppEnumerators.ModoLogin.AgendarCita, parametros, AppEnumerators.Acceso.estomatologia));
            });

        }
        #endregion
        #region Setup
        private async void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            RespuestaValidity task2;
            List<PickerItem> items = new List<PickerItem>();
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            bool noData = false;
            bool respNull = false;
            try
            {
                task2 = new RespuestaValidity();
                Task<RespuestaValidity> task;
                // A stored response with a non-null respuesta is reused, so the service is called
                // only when no validity result has been cached.
                if (_appModel.EsVigente.respuesta == null)
                {
                    var timeoutlimit = new System.Threading.CancellationTokenSource();
                    task = TimeOutTask();
                    // Races the service call against a 20000 ms delay. If the delay wins, noData
                    // is set and a null result sets respNull. A faulted call throws from
                    // task.Result inside the continuation, which faults the awaited task and lands
                    // in the catch.
                    await Task.WhenAny(task, Task.Delay(20000, timeoutlimit.Token))
                        .ContinueWith(completed =>
                        {
                            if (!(task.IsCompleted))
                            {
                                noData = true;
                            }
                            else
                            {
                                if (task.Result == null)
                                {
                                    respNull = true;
                                    
                                }
                                else
                                { task2 = task.Result; }

                            }
                        });
                }
                else
                {
                    task2 = _appModel.EsVigente;
                }
                // Error codes are checked in order: "2" gives the no-assigned-clinic message, "1"
                // the family-medicine-unit error, and a false respuesta.status the service's
                // mensajeError; each of these ends by pushing HomePage.
                if (task2.respuesta != null)
                    {
                        if (task2.codigoError != "2")
                        {
                            if (task2.codigoError != "1")
                            {
                                if (task2.respuesta.status)
                                {
                                    //Solo se puede agendar o reagendar a partir de la segunda opción de la cadena
                                    //5000000000 - Vigente
                                    //5111111110 - Agregado Médico Vigente, el beneficiario no tiene agregado médico vigente pero el titular si
                                    if (task2.AgregadoMedico.Substring(0, 1) == "1" || task2.AgregadoMedico.Substring(0, 1) == "5")
                                    {
                                        // Reached only when the first AgregadoMedico character is
                                        // "1" or "5"; the response is cached in EsVigente and
                                        // saved, so later visits skip the service call.
                                        _appModel.EsVigente = task2;
                                        _localStorage.SaveLocalData(_appModel);
                                        val = task2;

                                        if (task2.respuesta.status)
                                        {
                                            items.Add(new PickerItem(task2.Curp, task2.Paterno + " " + task2.Materno + " " + task2.Nombre));
                                            // The sentinel entry is added only when at least one
                                            // beneficiary is listed; with zero, only the titular
                                            // can be picked and the CURP entry is hidden.
                                            if (task2.beneficiarios.Count > 0)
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
                                        Utils.ShowMessageAsync(task2.mensajeError);
                                        await _navigation.PushAsync(new HomePage());
                                    }
                                }
                                else
                                {
                                    Utils.ShowMessageAsync(task2.mensajeError);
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
                    else if (!noData && !respNull)
                    {
                        // Reached when respuesta is null without a timeout or a null result;
                        // timeout and null results are reported only by the finally block.
                        Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                        await _navigation.PushAsync(new HomePage());
                    }
               
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch
            {
                // Catches exceptions from the service call, from task.Result in the continuation,
                // or from the accesses above, such as Substring on an empty AgregadoMedico.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                await _navigation.PushAsync(new HomePage());
            }
            finally
            {
                // Runs after the body as well; a timeout or null result shows its message and
                // pushes HomePage only here.
                if (noData)
                {
                    Utils.ShowMessageAsync("El servidor esta tardando mas de lo normal. Intenta más tarde.");
                    await _navigation.PushAsync(new HomePage());
                }
                else if(respNull)
                {
                    Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                    await _navigation.PushAsync(new HomePage());
                }
            }
        }

        #endregion
        #region TaskTimeouts
        /// <summary>
        /// Sends the first ten characters of the session NSS; a shorter NSS throws inside this
        /// async method, which faults the task that Setup awaits.
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask()
        {
            return await ServiceClient.ValidityAsync(_appModel.InfoSesion.NSS.Substring(0, 10));
        }
        /// <summary>
        /// Looks the typed CURP up in val's beneficiary list by exact match. A match copies its
        /// code and message into _appModel.beneficiario and saves the model before returning true;
        /// no match returns false and leaves stored data unchanged.
        /// </summary>
        private bool ValidateCURP(string CURP)
        {
            Beneficiarios cur = new Beneficiarios();
            cur = val.beneficiarios.Find(x => x.Curp == CURP);
            if (cur != null)
            {
                _appModel.beneficiario.codigoVal = cur.codigoVal;
                _appModel.beneficiario.mensajeVal = cur.mensajeVal;
                _localStorage.SaveLocalData(_appModel);
                return true;
            }
            return false;
        }
        #endregion
        #region ActionOnBeneficiarioChanged
        /// <summary>
        /// Any selection shows the button. For the titular, the field is hidden and holds the
        /// session CURP, or the validity response's CURP when the session has none; the sentinel
        /// clears CURP and shows the field for typing.
        /// </summary>
        private void OnBeneficiarioChanged()
        {
            BotonVisible = true;

            if (SelectedBeneficiario != beneficiario_CONST)
            {
                CURPVisible = false;
                if (_appModel.InfoSesion.CURP == null)
                {
                    CURP = _appModel.EsVigente.Curp;
                }
                else
                {
                    CURP = _appModel.InfoSesion.CURP;
                }
            }
            else {
               
                CURP = "";
                CURPVisible = true;
            }
        }

        private void ValidaBeneficiariosCeros()
        {
            Beneficiarios cur = new Beneficiarios();
            if (val.beneficiarios.Find(x => x.Curp == "000000000000000000") != null)
            {
                 Utils.ShowMessageAsync("La CURP de alguno de tus beneficiarios presenta inconsistencias, acude a tu Subdelegación para corregirla");
            }
        }
        #endregion
    }
}
