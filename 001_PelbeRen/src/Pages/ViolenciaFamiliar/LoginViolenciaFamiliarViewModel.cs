/*
 * Drives the family-violence login screen: it fills CURP and email from a remembered session and,
 * on Next, checks registration and looks up the person. If `ValidaResgistroArco` returns anything
 * other than 1, it goes to `HomePage`. Otherwise it fetches the person by CURP and email and
 * stores the identity in the shared `AppModel`. When an NSS comes back, it also stores the phone
 * number, saves locally, rebuilds the menu and opens the first questionnaire page if a
 * subscription exists. Name and email changes are published through `OnPropertyChanged` so bound
 * fields refresh.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Xamarin.Forms;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    public class LoginViolenciaFamiliarViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;



        private string m_CURP;
        private string m_CorreoElectronico;
        private bool m_IsRunning = false;

        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Cast when the view model is created, so the app's main page must already be a
        /// `MasterPage` at that point.
        /// </summary>
        public MasterPage master = (MasterPage)Application.Current.MainPage;
        LoginValidacionArco res = new LoginValidacionArco();
        public LoginViolenciaFamiliarViewModel(INavigation navigation, Acr.UserDialogs.IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;
            // The null-conditional call skips the analytics event when no service is registered.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso Servicios Digitales Violencia Familiar");
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            // A missing stored model is replaced by a fresh one, so `_appModel` is not null after
            // this line.
            _appModel = _localStorage.ReadLocalData() ?? new AppModel();
            // Pre-fills the fields only when the user chose to keep the session; the setters raise
            // change events so the form shows them.
            if (_appModel != null && _appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion)
            {
                CURP = _appModel.InfoSesion.CURP;
                CorreoElectronico = _appModel.InfoSesion.Correo;
            }

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage2());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NextPageCommand = new Command(async () =>
            {
                // Both fields are required; an empty or null value shows a message and leaves the
                // page state unchanged.
                if (string.IsNullOrEmpty(CURP) || string.IsNullOrEmpty(CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }
                SetPageState(PageStateEnum.Processing);

                //<-------------Evaluación email arco------------------>//
                var vArco = await res.ValidaResgistroArco(CURP, CorreoElectronico);

                //<-------------Fin Evaluación vArco------------------>//
                if (vArco != 1)
                {
                    await navigation.PushAsync(new HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);
                }
                else
                {

                    ResPersona result = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);
                    // Success needs a true status and no description text; otherwise the
                    // description is shown as the error message.
                    if (result.persona.status && string.IsNullOrEmpty(result.descripcion))
                    {


                        _appModel.InfoSesion.CURP = CURP;
                        _appModel.InfoSesion.Correo = CorreoElectronico;
                        _appModel.InfoSesion.NSS = result.persona.nss;
                        // Full name joined with spaces, for example "Ana", "Ruiz", "Gómez" gives
                        // "Ana Ruiz Gómez"; a null part becomes empty.
                        _appModel.InfoSesion.PersonaNombre = $"{result.persona.nombre} {result.persona.primerApellido} {result.persona.segundoApellido}";
                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                        _appModel.RespuestaPersona.respuesta.persona = result.persona;
                        _appModel.InfoAltaCambioUMF.modoLogin = ModoLogin.ObtenConsultaNSS;
                        _appModel.paciente = new Paciente();
                        if (!string.IsNullOrEmpty(result.persona.nss))
                        {
                            //Valida suscripción si es adscrito o no, y guarda el núemro celular en el appModel

                            var registro = await ServiceClient.ValidaResgistro(CURP);
                            if (!string.IsNullOrEmpty(registro.numTelefono))
                            {
                                _appModel.InfoSesion.numTel = registro.numTelefono;
                            }
                            else
                            {
                                // Cleared explicitly so a number saved in an earlier session is
                                // not kept.
                                _appModel.InfoSesion.numTel = "";
                            }


                            // Saved before the menu rebuild and subscription check, so the session
                            // is stored even if those later steps throw.
                            _localStorage.SaveLocalData(_appModel);
                            master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);

                            var suscripcion = await ServiceClient.ValidaSuscripcion(result.persona.nss);

                            if (suscripcion != null)
                            {
                                // Navigation happens only when a subscription is returned;
                                // otherwise the user stays on this page.
                                await _navigation.PushAsync(new ViolenciaFamiliarC1Page());

                            }

                        }

                        // Saves again on every successful lookup, including one without an NSS,
                        // where nothing was saved earlier.
                        _localStorage.SaveLocalData(_appModel);
                    }
                    else
                    {
                        Utils.ShowMessageAsync(result.descripcion);

                    }

                    // Restores the waiting state after both the success and the error message of
                    // the person lookup.
                    SetPageState(PageStateEnum.Waiting);
                }
            });
        }

        #region Public Properties

        public string CURP
        {
            get { return m_CURP; }
            set
            {
                m_CURP = value;
                // Raises the change with the literal property name, which must match the property
                // for bindings to update.
                OnPropertyChanged("CURP");
            }
        }
        public string CorreoElectronico
        {
            get { return m_CorreoElectronico; }
            set
            {
                m_CorreoElectronico = value;
                OnPropertyChanged("CorreoElectronico");
            }
        }
        public bool IsRunning
        {
            get { return m_IsRunning; }
            set
            {
                m_IsRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        #endregion
    }


}
