/*
 * Runs the app's start-up. It loads the stored AppModel, or creates a new one when none exists,
 * and clears a session that has a name but no NSS. It then makes MasterPage the main page and
 * reads the device location. When no model was stored, the tutorial page replaces the main page
 * once the location attempt ends. SetupAsync and OnStartLocation are started without being
 * awaited, and each catches its own errors.
 */
using System;
using System.Threading.Tasks;
//Forms
using Xamarin.Forms;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Classes;
using PelbeRen.Entities;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Pages.Tutorial;
using System.Windows.Input;

namespace PelbeRen.ViewModels
{
    public class LoadingPageViewModel : ObservableObject
    {
        #region Propiedades

        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        private Position savedPosition;
        /// <summary>
        /// Set only when storage held no model; OnStartLocation checks it to decide whether to show
        /// the tutorial.
        /// </summary>
        private bool _sinModeloGuardado;

        public ICommand NextPageCommand { get; set; }

        #endregion

        public LoadingPageViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Carga_Inicial");

            // Not awaited; the constructor returns while start-up continues.
            SetupAsync(navigation);

            #region *** COMMAND DEFINITIONS ***
            NextPageCommand = new Command(() =>
            {

            });
            #endregion

        }

        #region *** EVENTS ***

        /// <summary>
        /// Description of Setup for the Class LoadingPageViewModel.cs
        /// Setup class manage all the variables from the page
        /// </summary>
        private async Task SetupAsync(INavigation navigation)
        {
            try
            {
                _navigation = navigation;
                _localStorage = DependencyService.Get<ILocalStorage>();
                // ReadLocalData is called once to test for null and again to keep the result.
                if (_localStorage.ReadLocalData() != null)
                {
                    _appModel = _localStorage.ReadLocalData();
                }
                else
                {
                    _appModel = new AppModel();
                    _sinModeloGuardado = true;
                }

                // A session with a person name but a null or empty NSS is reset through
                // CerrarSesion.
                if (_appModel.InfoSesion.NSS == null || _appModel.InfoSesion.NSS == "")
                {
                    if (_appModel.InfoSesion.PersonaNombre != null)
                    {
                        CerrarSesion();
                    }
                }
                // MasterPage becomes the main page before the location lookup starts; the tutorial
                // may replace it afterwards.
                Application.Current.MainPage = new MasterPage();
                OnStartLocation();
            }
            catch(Exception e)
            {
                string i = e.InnerException?.Message;
            }
        }

        private async void OnStartLocation()
        {
            try
            {
                if (await Utils.CheckPermissions(Permission.Location) != PermissionStatus.Granted) return;

                // Waits up to 10 seconds. A found position goes to App.CurrentLocationLat and
                // App.CurrentLocationLong, while a null position or any exception shows the same
                // request to turn on location.
                var position = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(10));
                if (position != null)
                {
                    App.CurrentLocationLat = position.Latitude;
                    App.CurrentLocationLong = position.Longitude;
                }
                else
                {
                    Utils.ShowMessageAsync("Es necesario que actives la localización desde tu dispositivo móvil para poder usar la funcionalidad de mapas y geolocalización.");
                }
            }
            // Anomalia de no localizar el Position
            catch (Exception ex)
            {
                Utils.ShowMessageAsync("Es necesario que actives la localización desde tu dispositivo móvil para poder usar la funcionalidad de mapas y geolocalización.");
            }
            finally
            {
                // The tutorial is shown only when no model was stored (the first start), replacing
                // the main page set earlier.
                if(_sinModeloGuardado)
                {
                    NavigationPage nav = new NavigationPage(new TutorialPage());
                    Application.Current.MainPage = nav;
                }
            }
        }

        private async void UltVer()
        {
        }

        /// <summary>
        /// Re-reads the stored model and replaces the session, validity answer, person answer, both
        /// appointment objects, clinic change info and patient with new empty instances. It then
        /// saves, leaving other stored data as it was.
        /// </summary>
        public void CerrarSesion()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            _appModel.InfoSesion = new Sesion();
            _appModel.EsVigente = new RespuestaValidity();
            _appModel.RespuestaPersona = new RespuestaPersona();
            _appModel.Citas = new MisCitas();
            _appModel.misCitas = new Citas();
            _appModel.InfoAltaCambioUMF = new InfoAltaCambioUMF();
            _appModel.paciente = new Paciente();
            _localStorage.SaveLocalData(_appModel);
        }

        #endregion
    }
}
