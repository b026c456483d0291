/*
 * Drives the home screen. It loads the stored AppModel, shows the version text and the
 * questionnaire flag, and opens any pending notification link once. It also exposes three
 * navigation commands: InstalacionesCommand opens the map after a location-permission check, and
 * HomeCommand pushes a new home page. SaludCommand refreshes the validity answer through
 * TimeOutTask within a 25-second wait, caches a usable answer dated today, and then picks an
 * appointment page from the stored lists. The commands rely on Setup having assigned _navigation,
 * _localStorage and _appModel during construction.
 */
using System;
//Forms
using Xamarin.Forms;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Pages;
using PelbeRen.Pages.InstalacionesDRARONO;
using PelbeRen.Models;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using static PelbeRen.Classes.AppEnumerators;
using System.Collections.Generic;
// Estos usings son necesario para solicitar los permiso de uso de internet
using Plugin.Permissions;
using Microcharts;
using SkiaSharp;
using PelbeRen.Pages.AltaCambioUMF;
using System.Threading.Tasks;
using PelbeRen.Pages.CitaMedica;
using System.Threading;
using System.Linq;
using System.Windows.Input;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace PelbeRen.ViewModels
{
    public class HomePageViewModel : ObservableObject
    {
        #region Propiedades

        private INavigation _navigation;
        private ILocalStorage _localStorage;
        /// <summary>
        /// Setup loads this copy of the stored model; TimeOutTask and ObtenerCitas reload it from
        /// storage and replace this reference.
        /// </summary>
        private AppModel _appModel;

        public ICommand InstalacionesCommand { get; set; }

        public ICommand HomeCommand { get; set; }
        public ICommand SaludCommand { get; set; }

        #endregion

        private string m_Variable = string.Empty;
        private string m_Version = string.Empty;
        public HomePageViewModel(INavigation navigation)
        {
            // Reset first; Setup then overwrites it with App.activoTestCovid.
            visibleCuest = false;

            // Setup is async void and not awaited. Its assignments run synchronously before its
            // first await, so the fields exist when the commands below are built.
            Setup(navigation);

            #region *** COMMAND DEFINITIONS ***
            InstalacionesCommand = new Command(async () =>
            {
                // Without granted location permission nothing is pushed.
                if (await Utils.CheckPermissions(Permission.Location) != PermissionStatus.Granted) return;

                // The push is not awaited, so the stack check below runs right after the push
                // starts.
                _navigation.PushAsync(new MapaPorFiltros(ACCESOS.NONE));
                // The stack is cleared through GarbagePageCollector only when the root page is
                // InstalacionesPage on Android. It uses the constructor's navigation argument, the
                // same object Setup stored in _navigation.
                if(_navigation.NavigationStack[0].ToString() == "PelbeRen.Pages.InstalacionesDRARONO.InstalacionesPage" && Device.RuntimePlatform == Device.Android)
                {
                    GarbagePageCollector.RemoveAllPages(navigation);
                }
                return;
            });

            HomeCommand = new Command(() =>
            {
                _navigation.PushAsync(new HomePage());
                if (_navigation.NavigationStack[0].ToString() == "PelbeRen.Pages.InstalacionesDRARONO.InstalacionesPage" && Device.RuntimePlatform == Device.Android)
                {
                    GarbagePageCollector.RemoveAllPages(navigation);
                }
            });

            SaludCommand = new Command(async () =>
            {
                if (_navigation.NavigationStack[0].ToString() == "PelbeRen.Pages.InstalacionesDRARONO.InstalacionesPage" && Device.RuntimePlatform == Device.Android)
                {
                    GarbagePageCollector.RemoveAllPages(navigation);
                }
                // With no NSS in the session, the user goes to the CURP lookup page in MisCitas
                // mode instead of the appointment pages.
                if (string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                {

                    await _navigation.PushAsync(new Pages.AltaCambioUMF.ConsultaCURPPage(ModoLogin.MisCitas, Acceso.Normal));
                }
                else
                {
                    SetPageState(PageStateEnum.Processing);
                    bool noData = false;
                    bool respNull = false;
                    RespuestaValidity r = new RespuestaValidity();
                    CancellationTokenSource timeoutToken = new CancellationTokenSource();

                    Task<RespuestaValidity> taskSearch = TimeOutTask();

                    // Whichever task finishes first wins. After 25 seconds the lookup is abandoned
                    // and r stays the new RespuestaValidity made above. r is replaced only when
                    // the lookup completed with a non-null result.
                    await Task.WhenAny(taskSearch, Task.Delay(25000, timeoutToken.Token)).
                            ContinueWith(task =>
                            {
                                if (!taskSearch.IsCompleted)
                                {
                                    noData = true;
                                }
                                else
                                {
                                    if (taskSearch.Result == null)
                                        respNull = true;
                                    else
                                        r = taskSearch.Result;
                                }
                            });

                    // An answer with respuesta set is cached with today's date, so TimeOutTask
                    // reuses it without a service call for the rest of the day.
                    if (r.respuesta != null)
                    {
                        _appModel.EsVigente = r;
                        _appModel.EsVigente.fechaConsulta = DateTime.Today.Date;
                        _localStorage.SaveLocalData(_appModel);
                    }

                    // With no available appointments, the beneficiaries list decides: none leads
                    // to MisCitasPage, any leads to ObtenerCitasPage. With available appointments,
                    // MisCitasPage is shown directly.
                    if (_appModel.misCitas.listaDisponibles == null || _appModel.misCitas.listaDisponibles.Count == 0)
                    {
                        if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                        {
                            await _navigation.PushAsync(new MisCitasPage(ModoLogin.MisCitas, true, false, _appModel.InfoSesion.Correo));
                        }
                        else
                        {

                            await _navigation.PushAsync(new ObtenerCitasPage(ModoLogin.MisCitas));
                        }
                    }
                    else
                    {
                        await _navigation.PushAsync(new MisCitasPage(ModoLogin.MisCitas, true, false, _appModel.InfoSesion.Correo));
                    }

                    // Returns to Waiting after the push; Processing was set before the lookup.
                    SetPageState(PageStateEnum.Waiting);
                }
            });

            #endregion
        }

        #region *** EVENTS ***

        /// <summary>
        /// Description of Setup for the Class HomePageViewModel.cs
        /// Setup class manage all the variables from the page
        /// </summary>
        private async void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // The text is "Ver. " plus App.version, e.g. "Ver. 2.1" for a version of "2.1".
            Version = "Ver. " + App.version;
            visibleCuest = App.activoTestCovid;

            // A pending notification link is opened in the system browser; errors, such as no
            // browser being installed, are caught and ignored.
            if (!string.IsNullOrEmpty(App.urlNotification))
            {
                try
                {
                    await Browser.OpenAsync(App.urlNotification, new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        TitleMode = BrowserTitleMode.Show,
                        PreferredToolbarColor = System.Drawing.Color.White,
                        PreferredControlColor = System.Drawing.Color.Black,
                    });
                }
                catch (Exception ex)
                {
                    // An unexpected error occured. No browser may be installed on the device.
                }
                // The link is cleared whether or not opening succeeded, so a later home page does
                // not open it again.
                App.urlNotification = string.Empty;
            }
        }

        /// <summary>
        /// Re-reads the model, then returns the stored EsVigente when fechaConsulta is today or
        /// later. Otherwise it calls ServiceClient.ValidityAsync with the first 10 characters of
        /// the NSS, so a fechaConsulta of yesterday forces the call. The NSS must have at least 10
        /// characters for Substring(0, 10).
        /// </summary>
        private async Task<RespuestaValidity> TimeOutTask()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            RespuestaValidity r = new RespuestaValidity();
            List<string> parameters = new List<string>();
            parameters.Add(_appModel.InfoSesion.NSS);
            parameters.Add(_appModel.InfoSesion.CURP);
            parameters.Add(_appModel.InfoSesion.Correo);
            if(_appModel.EsVigente.fechaConsulta < DateTime.Today.Date)
            {
                r = await ServiceClient.ValidityAsync(parameters[0].Substring(0, 10));
            }
            else
            {
                r = _appModel.EsVigente;
            }
            return r;
        }
        /// <summary>
        /// Fetches appointments for the first 10 characters of the NSS with the argument "2". It
        /// stores them as citasCarnet, stamped with today's date as a string, and saves the model
        /// before returning them.
        /// </summary>
        private async Task<Citas> ObtenerCitas()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            Citas citasCarnet =  await ServiceClient.CitasAsync(_appModel.InfoSesion.NSS.Substring(0, 10), "2");

            _appModel.citasCarnet = citasCarnet;
            _appModel.citasCarnet.fechaupdt = DateTime.Today.ToString();
            _localStorage.SaveLocalData(_appModel);
            return citasCarnet;
        }
        public string Variable
        {
            get { return m_Variable; }
            set { m_Variable = value; OnPropertyChanged("Variable"); }
        }
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; OnPropertyChanged("Version"); }
        }


        public bool _visibleCuest = true;

        public bool visibleCuest
        {
            get { return _visibleCuest; }
            set { _visibleCuest = value; OnPropertyChanged("visibleCuest"); }
        }

        #region Regex

        protected string MakeLink(string txt)
        {
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("http(s)?://([\\w+?\\.\\w+])+([a-zA-Z0-9\\~\\!\\@\\#\\$\\%\\^\\&amp;\\*\\(\\)_\\-\\=\\+\\\\\\/\\?\\.\\:\\;\\'\\,]*)?", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            foreach (var m in r.Matches(txt))
            {
                txt = m.ToString();
            }
            return txt;
        }

        #endregion
        #endregion
    }
}
