/*
 * View model for the login screen that opens the clinic registration or change flow. The
 * constructor loads the stored AppModel, starts a fresh InfoAltaCambioUMF record, logs analytics
 * and prefills CURP and email through Setup when the saved session asks to be remembered.
 * NextPageCommand checks both fields, asks LoginValidacionArco for a verdict, and then looks the
 * person up by CURP and email. On success it fills the session, fetches the phone number, saves
 * the model, rebuilds the side menu and pushes InfoUMFActualPage. SetPageState marks Processing at
 * the start of the command and Waiting at the end.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using PelbeRen.Entities;
using System.Collections.Generic;
using Plugin.FirebaseAnalytics;
using PelbeRen.Pages.AltaCambioUMF;

namespace PelbeRen
{
    /// <summary>
    /// SetPageState and OnPropertyChanged, used below, come from ObservableObject, whose
    /// constructor receives the dialogs service.
    /// </summary>
    public class LoginAltaCambioUMFPageViewModel : ObservableObject
    {
        
        public ICommand NextPageCommand { get;  set; }
        public ICommand HomePageCommand { get; set; }

        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;


        string m_CURP;
        /// <summary>
        /// The setter raises no OnPropertyChanged, so values assigned from code, as in Setup, are
        /// not announced to bindings.
        /// </summary>
        public string CURP
        {
            get { return m_CURP; }
            set
            {
                m_CURP = value;
            }
        }

        string m_CorreoElectronico;
        public string CorreoElectronico
        {
            get { return m_CorreoElectronico; }
            set
            {
                m_CorreoElectronico = value;
            }
        }

        bool m_IsRunning;
        /// <summary>
        /// Set to true just before the person lookup and back to false once the lookup returns or
        /// throws.
        /// </summary>
        public bool IsRunning
        {
            get { return m_IsRunning; }
            set
            {
                m_IsRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// The cast runs when the view model is built and throws InvalidCastException if the main
        /// page is not a MasterPage. After a successful lookup its menu items are replaced.
        /// </summary>
        public Pages.MasterPage master = (Pages.MasterPage)Application.Current.MainPage;

        LoginValidacionArco res = new LoginValidacionArco();

        public LoginAltaCambioUMFPageViewModel(INavigation navigation, IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();
            // The stored model is read first, and its InfoAltaCambioUMF is then replaced with an
            // empty instance, so each visit starts a new registration record.
            _appModel = _localStorage.ReadLocalData();
            _appModel.InfoAltaCambioUMF = new InfoAltaCambioUMF();
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Alta_Cambio_de_Clinica");

            //Firebase
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Alta_Cambio_de_Clinica", "Page");
            // This Firebase SelectContent event carries the item id and item name shown.
            var parameters = new Dictionary<string, object>{
                   { ParameterName.ItemId, 16 },
                   { ParameterName.ItemName, "Ingreso_Servicios_Digitales_Alta_Cambio_de_Clinica" }
               };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            // Runs after _appModel is loaded because Setup reads InfoSesion from it.
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                // Runs after the push completes, on the same navigation object the view model was
                // built with.
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NextPageCommand = new Command(async () =>
            {
                // A null or empty value in either field shows a message and returns before the
                // page state changes.
                if (string.IsNullOrEmpty(CURP) || string.IsNullOrEmpty(CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }

                SetPageState(AppEnumerators.PageStateEnum.Processing);

                // A result of 1 sends the user to HomePage and ends the command there. Any other
                // value continues to the person lookup.
                int resp = await res.ValidaResgistroArco(CURP, CorreoElectronico);

                if (resp == 1)
                {
                    await navigation.PushAsync(new Pages.HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);

                    return;
                }
                #region obtenerNSS
                IsRunning = true;
                // The typed values, a new Paciente and the AltaCambioClinica mode are stored
                // first. The mode is later passed to InfoUMFActualPage.
                _appModel.InfoAltaCambioUMF.CURP = CURP;
                _appModel.InfoAltaCambioUMF.correo = CorreoElectronico;
                _appModel.paciente = new Paciente();
                _appModel.InfoAltaCambioUMF.modoLogin = AppEnumerators.ModoLogin.AltaCambioClinica;
                
                try
                {
                ResPersona nssRes = await ServiceClient.GetNSSAsync(_appModel.InfoAltaCambioUMF.CURP, _appModel.InfoAltaCambioUMF.correo);
                IsRunning = false;

                // Success needs persona.status to be true and an empty descripcion. The full name
                // is joined with single spaces, so "Ana", "Ruiz", "Paz" becomes "Ana Ruiz Paz",
                // and the same string goes to both InfoAltaCambioUMF and InfoSesion.
                if (nssRes.persona.status && string.IsNullOrEmpty(nssRes.descripcion))
                {
                    _appModel.InfoAltaCambioUMF.PersonaNombre = string.Format("{0} {1} {2}", nssRes.persona.nombre, nssRes.persona.primerApellido, nssRes.persona.segundoApellido);
                    _appModel.InfoAltaCambioUMF.NSS = nssRes.persona.nss;
                    _appModel.InfoSesion.CURP = CURP;
                    _appModel.InfoSesion.Correo = CorreoElectronico;
                    _appModel.InfoSesion.NSS = nssRes.persona.nss;
                    _appModel.RespuestaPersona.respuesta = new ResPersona();
                    _appModel.RespuestaPersona.respuesta.persona = nssRes.persona;
                    _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", nssRes.persona.nombre, nssRes.persona.primerApellido, nssRes.persona.segundoApellido);


                    ValidaResgistro resgistro = new ValidaResgistro();

                    // Only a non-empty NSS leads on to the phone lookup and navigation. Otherwise
                    // the command falls through to the final save and Waiting.
                    if (!string.IsNullOrEmpty(nssRes.persona.nss))
                    {
                        ValidaResgistro resgistroRes = await ServiceClient.ValidaResgistro(CURP);
                        // A null or empty phone number from the registration check is stored as an
                        // empty string.
                        if (!string.IsNullOrEmpty(resgistroRes.numTelefono))
                        {
                            _appModel.InfoSesion.numTel = resgistroRes.numTelefono;
                        }
                        else
                        {
                            _appModel.InfoSesion.numTel = "";
                        }
                        // The model is saved before the menu is rebuilt with MenuListData(true)
                        // and the next page is pushed.
                        _localStorage.SaveLocalData(_appModel);
                        master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);
                        await _navigation.PushAsync(new Pages.AltaCambioUMF.InfoUMFActualPage(_appModel.InfoAltaCambioUMF.modoLogin));
                    }
                }
                else if (nssRes.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                {
                    Utils.ShowMessageAsync("Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu Subdelegación. Más información al 800 000 00 00");
                }
                else
                {
                    Utils.ShowMessageAsync(nssRes.descripcion);
                }
                #endregion
                }
                catch (Exception)
                {
                    // Any exception from the lookup, the phone check or the navigation ends here
                    // with a generic message.
                    IsRunning = false;
                    Utils.ShowMessageAsync("No fue posible completar la operación. Intenta más tarde.");
                }
                // Runs after the success, message and exception paths alike, but not after the
                // early return for a result of 1.
                _localStorage.SaveLocalData(_appModel);
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });

        }
#region Metodos
        /// <summary>
        /// Prefill happens only when both the model and InfoSesion exist and RecordarSesion is set.
        /// </summary>
        void Setup(INavigation navigation)
        {
            if(_appModel != null && _appModel.InfoSesion != null)
                if (_appModel.InfoSesion.RecordarSesion)
                {
                    CURP = _appModel.InfoSesion.CURP;
                    CorreoElectronico = _appModel.InfoSesion.Correo;
                }
        }
#endregion
    }
}
