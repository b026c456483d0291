/*
 * Backs the main menu and builds six navigation commands over the page stack it is given. Five of
 * them, for NSS, validity, unit change, appointments and booking, each push a new
 * CambiaClinicaResultadoPage in AltaCambioClinica mode, so they lead to the same screen.
 * HomePageCommand pops the current page instead of pushing a new home page, so it goes back to the
 * page beneath this menu.
 */
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;

namespace PelbeRen.ViewModels.MainMenu
{
    public class MainMenuViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;

        public ICommand NSSPageCommand { get; set; }
        public ICommand VigenciaPageCommand { get; set; }
        public ICommand AltaCambioPageCommand { get; set; }
        public ICommand MisCitasPageCommand { get; set; }
        public ICommand AgendarCitaPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        public MainMenuViewModel(INavigation navigation)
        {
            _navigation = navigation;
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Main Menu");
            Setup(navigation);
        }

        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            bool recordarSesion = false;

            // Both _appModel and its InfoSesion are checked, so recordarSesion stays false instead
            // of throwing when there is no stored model or no session.
            if (_appModel != null && _appModel.InfoSesion != null)
            {
                recordarSesion = _appModel.InfoSesion.RecordarSesion;
            }

            HomePageCommand = new Command(async () =>
            {
                // Unlike the home commands in the other view models, this one returns by popping.
                // No new home page is created, and the pages below stay on the stack.
                await _navigation.PopAsync();
            });

            NSSPageCommand = new Command(async () =>
            {
                // Each tap creates a fresh page instance, so pressing twice pushes two pages.
                await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.AltaCambioClinica));
            });

            VigenciaPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.AltaCambioClinica));
            });

            AltaCambioPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.AltaCambioClinica));
            });

            MisCitasPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.AltaCambioClinica));
            });

            AgendarCitaPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.AltaCambioClinica));
            });
        }
    }
}
