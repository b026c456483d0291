/*
 * Backs a page that shows the session's current UMF and lets the user change it or, when none is
 * assigned, request one. The constructor logs analytics and calls Setup, which reads the AppModel
 * from local storage, fills the name and CURP fields and asks ServiceClient for the current UMF.
 * That reply decides which Tramite and tipoTramite are saved back to storage. NextPageCommand
 * later sends that Tramite to ServiceClient.ValidateUMFAsync, stores the returned ids and pushes
 * CambiaClinica1Page. The stored AppModel is the state shared across these steps, so it is saved
 * before each navigation.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using static PelbeRen.Classes.AppEnumerators;
using Acr.UserDialogs;
using System.Collections.Generic;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels.AltaCambioUMF
{
    /// <summary>
    /// Every public property setter raises OnPropertyChanged with its own name so bound controls
    /// refresh, and the dialogs service is handed to the ObservableObject base.
    /// </summary>
    public class InfoUMFActualPageViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;
        String m_Variable = string.Empty;
        /// <summary>
        /// Latitude and longitude are set only when GetUMFActualAsync reports success, the same
        /// case that sets MostrarComoLlegar to true; otherwise they keep their empty initial
        /// values.
        /// </summary>
        String m_latitud = string.Empty;
        String m_longitud = string.Empty;

        #region Properties

        public ICommand NextPageCommand { get; set; }
        public ICommand ComoLlegarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        /// <summary>
        /// Starts false and becomes true only when a current UMF with coordinates was returned.
        /// </summary>
        public bool m_MostrarComoLlegar = false;
        public bool MostrarComoLlegar
        {
            get => m_MostrarComoLlegar;
            set
            {
                m_MostrarComoLlegar = value;
                OnPropertyChanged(nameof(MostrarComoLlegar));
            }
        }
        public bool m_Cambiar = false;
        public bool Cambiar
        {
            get => m_Cambiar;
            set
            {
                m_Cambiar = value;
                OnPropertyChanged(nameof(Cambiar));
            }
        }

        public bool m_IsWaiting = true;
        public bool IsWaiting
        {
            get => m_IsWaiting;
            set
            {
                m_IsWaiting = value;
                OnPropertyChanged(nameof(IsWaiting));
            }
        }

        String m_UMFActualNombre = string.Empty;
        public String UMFActualNombre
        {
            get => m_UMFActualNombre;
            set
            {
                m_UMFActualNombre = value;
                OnPropertyChanged(nameof(UMFActualNombre));
            }
        }

        String m_UMFActualDireccion = string.Empty;
        public String UMFActualDireccion
        {
            get => m_UMFActualDireccion;
            set
            {
                m_UMFActualDireccion = value;
                OnPropertyChanged(nameof(UMFActualDireccion));
            }
        }

        String m_CURP = string.Empty;
        public String CURP
        {
            get => m_CURP;
            set
            {
                m_CURP = value;
                OnPropertyChanged(nameof(CURP));
            }
        }

        string m_PersonaNombre = string.Empty;
        public string PersonaNombre
        {
            get => m_PersonaNombre;
            set
            {
                m_PersonaNombre = value;
                OnPropertyChanged(nameof(PersonaNombre));
            }
        }

        /// <summary>
        /// Starts as the change label and is switched to "Asignar clínica" when the service reports
        /// no assigned UMF.
        /// </summary>
        string m_EtiquetaClinica = "Cambiar clínica";
        public string EtiquetaClinica
        {
            get => m_EtiquetaClinica;
            set
            {
                m_EtiquetaClinica = value;
                OnPropertyChanged(nameof(EtiquetaClinica));
            }
        }

        /// <summary>
        /// Copied into InfoAltaCambioUMF by NextPageCommand just before the model is saved.
        /// </summary>
        public AppEnumerators.ModoLogin modoLogin;
        #endregion Properties

        public InfoUMFActualPageViewModel(INavigation navigation, AppEnumerators.ModoLogin modo, IUserDialogs dialogs) : base(dialogs)
        {
            // DependencyService.Get returns null when no implementation is registered, so the
            // null-conditional call skips logging instead of throwing.
            var analyticsService = DependencyService.Get<IAnalyticsService>();

            analyticsService?.LogEvent("Resumen_del_Usuario_Cambio_de_Clinica");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Resumen_del_Usuario_Cambio_de_Clinica", "Page");
            var parametros = new Dictionary<string, object> { { ParameterName.ItemId, 9 }, { ParameterName.ItemName, "Resumen_del_Usuario_Cambio_de_Clinica" } };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parametros);

            // Setup runs synchronously up to its first await, so _navigation, _localStorage and
            // _appModel are already assigned when the NSS check below reads _appModel.
            Setup(navigation);
            modoLogin = modo;

            try
            {
                // The menu is rebuilt with a flag that depends on whether the session has an NSS;
                // the empty catch lets construction continue if this fails.
                if (_appModel.InfoSesion.NSS != null)
                {
                    MenuPage menuPage = new MenuPage(true);
                    menuPage.Menu.BeginRefresh();
                }
                else
                {
                    MenuPage menuPage = new MenuPage(false);
                    menuPage.Menu.BeginRefresh();
                }
            }
            catch { }

            #region Commands
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            // Device.OS selects the maps service, and the coordinate strings are inserted
            // unchanged as "lat,long". For example, latitud "19.4" and longitud "-99.1" give the
            // destination "19.4,-99.1".
            ComoLlegarCommand = new Command(() =>
            {
                switch (Device.OS)
                {
                    case TargetPlatform.iOS:
                        Device.OpenUri(new Uri(string.Format("http://maps.apple.com/?daddr={0},{1}", m_latitud, m_longitud)));
                        break;
                    case TargetPlatform.Android:
                        Device.OpenUri(new Uri(string.Format("https://www.google.com/maps/dir/Current+Location/{0},{1}", m_latitud, m_longitud)));
                        break;
                    case TargetPlatform.WinPhone:
                    case TargetPlatform.Windows:
                        Device.OpenUri(new Uri(string.Format("http://www.bing.com/maps/default.aspx?rtp={0},{1}", m_latitud, m_longitud)));
                        break;
                    default:
                        Device.OpenUri(new Uri(string.Format("https://www.google.com/maps/dir/Current+Location/{0},{1}", m_latitud, m_longitud)));
                        break;
                }
            });
            // The page is in the Processing state for the whole request and returns to Waiting
            // afterwards.
            NextPageCommand = new Command(async () =>
            {
                try
                {
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    // The displayed values are copied into InfoAltaCambioUMF so the same saved
                    // model carries them to the following pages.
                    _appModel.InfoAltaCambioUMF.UMFActualNombre = UMFActualNombre;
                    _appModel.InfoAltaCambioUMF.UMFActualDireccion = UMFActualDireccion;
                    _appModel.InfoAltaCambioUMF.PersonaNombre = PersonaNombre;
                    _appModel.InfoAltaCambioUMF.CURP = CURP;
                    // Tramite was chosen by Setup as either "validarTramiteCambioClinica" or
                    // "validarTramiteAltaClinica", so this one call validates either a change or a
                    // new assignment.
                    RespuestaValidaTramite respuestaTramite = await ServiceClient.ValidateUMFAsync(_appModel.InfoSesion.CURP, _appModel.InfoSesion.Correo, _appModel.InfoAltaCambioUMF.Tramite);
                    if (respuestaTramite.status)
                    {
                        _appModel.InfoAltaCambioUMF.idAsignacionNSS = respuestaTramite.idAsignacionNss;
                        _appModel.InfoAltaCambioUMF.idParentesco = respuestaTramite.idParentesto;
                        _appModel.InfoAltaCambioUMF.idPersona = respuestaTramite.idPersona;
                        _appModel.InfoAltaCambioUMF.modoLogin = modoLogin;
                        // The model is saved before CambiaClinica1Page is created, so storage
                        // already holds the returned ids and modoLogin when that page loads.
                        _localStorage.SaveLocalData(_appModel);
                        await _navigation.PushAsync(new CambiaClinica1Page(AppEnumerators.ModoLogin.AltaCambioClinica));
                    }
                    else
                    {
                        // When the status is false, the server's mensajeError is shown and the
                        // user stays on this page.
                        Utils.ShowMessageAsync(respuestaTramite.respuesta.mensajeError);
                    }
                }
                catch
                {
                    // Any exception from the request or from reading its reply ends here with a
                    // generic slow-server message.
                    Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                }
                // This runs after success, a rejected status and an exception alike, so the page
                // always leaves the Processing state.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
            #endregion
        }

        /// <summary>
        /// The lines before the try are outside its catch, so a failure while reading local storage
        /// is not handled by this method.
        /// </summary>
        async void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            PersonaNombre = _appModel.InfoSesion.PersonaNombre;
            CURP = _appModel.InfoSesion.CURP;

            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // The continuation is scheduled on the caller's synchronization context, so the property
                // setters below raise change notifications on the UI thread. A faulted request makes response.Result
                // throw inside the continuation, and the await surfaces that to the catch block
                // below.
                await ServiceClient.GetUMFActualAsync(_appModel.InfoSesion.NSS).ContinueWith(response =>
                {
                    // On success the page shows the UMF's name and address, stores its
                    // coordinates, enables both actions and saves the change procedure into
                    // storage.
                    if (response.Result.status)
                    {
                        UMFActualNombre = response.Result.respuesta.inmuebles.nombre;
                        UMFActualDireccion = response.Result.respuesta.inmuebles.domicilio;
                        m_latitud = response.Result.respuesta.inmuebles.latitud;
                        m_longitud = response.Result.respuesta.inmuebles.longitud;
                        MostrarComoLlegar = true;
                        Cambiar = true;
                        // tipoTramite and Tramite are always written as a pair, 36 with the change
                        // procedure here and 44 with the assignment procedure in the else branch.
                        _appModel.InfoAltaCambioUMF.tipoTramite = 36;
                        _appModel.InfoAltaCambioUMF.Tramite = "validarTramiteCambioClinica";
                        _localStorage.SaveLocalData(_appModel);
                    }
                    else
                    {
                        // The service description is shown unless estatus is "FAIL". In both cases
                        // the page switches to assignment mode, hides the route action and keeps
                        // Cambiar enabled.
                        if (response.Result.respuesta.estatus != "FAIL")
                        {
                            Utils.ShowMessageAsync(response.Result.respuesta.descripcion);
                        }
                        UMFActualNombre = "No cuenta con UMF Asignada";
                        UMFActualDireccion = "";
                        EtiquetaClinica = "Asignar clínica";
                        MostrarComoLlegar = false;
                        Cambiar = true;
                        _appModel.InfoAltaCambioUMF.tipoTramite = 44;
                        _appModel.InfoAltaCambioUMF.Tramite = "validarTramiteAltaClinica";
                        _localStorage.SaveLocalData(_appModel);

                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch
            {
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
            // This is reached after the continuation finishes or after the catch, so Waiting is
            // set only once the UMF reply has been handled.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
    }
}
