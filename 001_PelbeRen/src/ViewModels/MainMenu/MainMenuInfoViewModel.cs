/*
 * Backs the information menu: on construction it logs an analytics event and loads the stored app
 * model, then wires five commands that each push one page onto the navigation stack passed in.
 */
using System;
using System.Dynamic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.Tutorial;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelbeRen.ViewModels.MainMenu
{
    public class MainMenuInfoViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }
        public ICommand AcercaPageCommand { get; set; }
        public ICommand ContactoPageCommand { get; set; }
        public ICommand TutorialPageCommand { get; set; }
        public ICommand AvisoPageCommand { get; set; }
        


        public MainMenuInfoViewModel(INavigation navigation)
        {
            _navigation = navigation;

            // The null-conditional call lets a platform with no analytics service registered skip
            // logging instead of failing.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menú Información");

            Setup(navigation);
        }


        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            
            // The push is awaited before GarbagePageCollector is handed the same navigation
            // object, so the new home page is already on the stack when that cleanup runs.
            HomePageCommand = new Command(async () =>
                        {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            AcercaPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new AcercaContenidoPage());
            });

            ContactoPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new ContactoPage());
            });

            TutorialPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new TutorialPage());
            });

            AvisoPageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new AvisoPrivacidadPage());
            });

        }

    }
}
