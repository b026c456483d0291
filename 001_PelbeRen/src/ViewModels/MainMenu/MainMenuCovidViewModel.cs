/*
 * Exposes the commands of a COVID menu. One command returns to HomePage and clears the navigation
 * stack. Three open fixed web addresses in WebViewPage, and one opens InstalacionesPage with the
 * argument "COVID". All of them push onto the INavigation passed to the constructor.
 */
using System;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.COVID;
using PelbeRen.Pages.InstalacionesDRARONO;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.MainMenu
{
    public class MainMenuCovidViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        INavigation _navigation;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }
        public ICommand CovidPageCommand { get; set; }
        public ICommand PacientePageCommand { get; set; }
        public ICommand CalculadoraPageCommand { get; set; }
        public ICommand InstalacionesCovidPageCommand { get; set; }
        public MainMenuCovidViewModel(INavigation navigation)
        {
            _navigation = navigation;
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menú COVID");
            Setup(navigation);
        }

        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());

                // Removal runs after the push completes and uses the same navigation object that
                // _navigation holds.
                GarbagePageCollector.RemoveAllPages(navigation);

            });

            // These three pushes are not awaited, so the command returns as soon as the push
            // starts; each WebViewPage gets true as its second argument.
            CovidPageCommand = new Command(() =>
            {
                _navigation.PushAsync(new WebViewPage("https://covid-test.example/covid19", true));
            });

            PacientePageCommand = new Command(() =>
            {
                _navigation.PushAsync(new WebViewPage("https://covid-family.example/infcovid-movil", true));
            });

            CalculadoraPageCommand = new Command(() =>
            {
                _navigation.PushAsync(new WebViewPage("https://covid-calculator.example/covid-calculadora/indexApp.html", true));
            });

            InstalacionesCovidPageCommand = new Command(async () =>
            {

                await _navigation.PushAsync(new InstalacionesPage("COVID"));
            });
        }
    }
}
