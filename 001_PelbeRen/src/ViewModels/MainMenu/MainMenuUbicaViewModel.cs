/*
 * Backs the locate menu, where each command pushes one facility-search page onto the navigation
 * stack it is given. Setup reads the local app model and builds the commands. HomePageCommand
 * differs from the rest: it pushes a new home page and then passes the stack to
 * GarbagePageCollector.RemoveAllPages.
 */
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.InstalacionesDRARONO;

namespace PelbeRen.ViewModels.MainMenu
{
    public class MainMenuUbicaViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;
        public ICommand HomePageCommand { get; set; }
        public ICommand InstalacionesPageCommand { get; set; }
        public ICommand ClinicaPageCommand { get; set; }
        public ICommand InmuebleNombrePageCommand { get; set; }
        public MainMenuUbicaViewModel(INavigation navigation)
        {
            // _navigation is set before Setup because the commands built there read this field
            // when they run.
            _navigation = navigation;
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menú Ubica");
            Setup(navigation);
        }
        
        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            InstalacionesPageCommand = new Command(async () =>
            {
               // The empty argument opens the facilities page with the same value that the filter
               // page passes after saving.
               await _navigation.PushAsync(new InstalacionesPage(""));
            });


            ClinicaPageCommand = new Command(async () =>
            {
              await _navigation.PushAsync(new PelbeRen.Pages.ConsultaInmueblesCP.ConsultaInmueblesCpPage());
            });

            InmuebleNombrePageCommand = new Command(async () =>
            {
              await _navigation.PushAsync(new PelbeRen.Pages.ConsultaInmueblesCP.ConsultaInmueblesNombre());
            });
        }
    }
}
