/*
 * Logs a screen view to the analytics service and to Firebase, then pushes the next page chosen by
 * the login mode. Setup switches on modoLogin and calls one navigation method per handled mode; a
 * mode without a case pushes nothing. The navigation methods are async void, so Setup returns
 * before the push completes.
 */
using System;
//Forms
using Xamarin.Forms;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Classes;
using PelbeRen.Entities;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.CitaMedica;
using PelbeRen.Pages.MainMenu;
using Plugin.FirebaseAnalytics;
using System.Windows.Input;

namespace PelbeRen.ViewModels
{
    public class LoadingServiciosPageViewModel : ObservableObject
    {
        #region Properties

        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        /// <summary>
        /// Set in the constructor before Setup, which switches on it and passes it to the pushed
        /// page.
        /// </summary>
        public ModoLogin modoLogin;

        public ICommand NextPageCommand { get; set; }

        #endregion

        public LoadingServiciosPageViewModel(INavigation navigation, ModoLogin modo, Page pagina, Acceso acceso)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Loading_servicios");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Loading_servicios", "Page");
            modoLogin = modo;
            // Setup runs before NextPageCommand is created; that command does nothing when
            // executed.
            Setup(navigation, pagina, acceso);

            #region *** COMMAND DEFINITIONS ***
            NextPageCommand = new Command(() =>
            {

            });
            #endregion

        }

        #region *** EVENTS ***

        /// <summary>
        /// Description of Setup for the Class LoadingServiciosPageViewModel.cs
        /// Setup class manage all the variables from the page
        /// </summary>

        private void Setup(INavigation navigation, Page page, Acceso acceso)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            switch (modoLogin)
            {
                case ModoLogin.AltaCambioClinica:
                    AltaCambioClinica();
                    break;

                case ModoLogin.ConsultaVigencia:
                    ConsultaVigencia();
                    break;

                case ModoLogin.ObtenConsultaNSS:
                    ObtenNSS();
                    break;

                case ModoLogin.AgendarCita:
                    AgendarCita(acceso);
                    break;

               case ModoLogin.Tramita:
                    Tramita();
                    break;

                default:
                    // No code needed at this point
                    break;
            }
        }


        public async void AltaCambioClinica()
        {
            // AltaCambioClinica mode opens the current clinic info page first.
            await _navigation.PushAsync(new InfoUMFActualPage(modoLogin));
        }

        public async void ConsultaVigencia()
        {
            // Pushes the same result page as ObtenNSS; only the modoLogin value handed to it
            // differs.
            await _navigation.PushAsync(new CambiaClinicaResultadoPage(modoLogin));
        }

        public async void ObtenNSS()
        {
            await _navigation.PushAsync(new CambiaClinicaResultadoPage(modoLogin));
        }

        public async void AgendarCita(Acceso acceso) {
            // Acceso.Normal is passed through; any other access value becomes Acceso.CHKT.
            if (acceso == Acceso.Normal)
            {
                await _navigation.PushAsync(new AgendarCitaPage(modoLogin, Acceso.Normal));
            }
            else
            {
                await _navigation.PushAsync(new AgendarCitaPage(modoLogin, Acceso.CHKT));
            }
        }

        public async void Tramita()
        {
            // Tramita mode goes to the main menu page with the mode passed along.
            await _navigation.PushAsync(new MainMenuPage(modoLogin));
        }

        #endregion
    }
}
