/*
 * Backs a screen that shows the app version. Construction records the screen with analytics, keeps
 * the navigation and loads the stored app model, copies App.version into the bindable Version, and
 * builds three commands. The home command pushes a new home page and then calls
 * GarbagePageCollector.RemoveAllPages. The other two pass a web link and a mail link to the system
 * launcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Plugin.FirebaseAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelbeRen
{
    public class AcercaContenidoViewModel : ObservableObject
    {
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        public ICommand HomePageCommand { get; set; }
        public ICommand ClickCommandDRARONO { get; set; }
        public ICommand ClickCommandEMAIL { get; set; }
        /// <summary>
        /// Backing field for Version. Because it is public, writing it directly skips the
        /// PropertyChanged event that the property setter raises.
        /// </summary>
        public string version = "";

        public AcercaContenidoViewModel(INavigation navigation)
        {
            // The null-conditional call skips this log when no IAnalyticsService implementation is
            // registered. The Firebase screen and select-content calls below run either way.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Acerca_de");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Acerca_de", "Page");
            Dictionary<string, object> vParameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId,       71},
                { ParameterName.ItemName,     "Acerca_de"},
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, vParameters);

            Setup(navigation);
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                // Runs only after the awaited push has finished. It uses the constructor's
                // navigation argument, which Setup also stores in _navigation.
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            ClickCommandDRARONO = new Command(async () =>
            {
                await Launcher.OpenAsync(new Uri("http://www.institucion.example"));
            });
            ClickCommandEMAIL = new Command(async () =>
            {
                string email = "contacto@institucion.example";
                await Launcher.OpenAsync(new Uri("mailto:" + email));
			});

        }

        void Setup(INavigation navigation)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // Assigned through the property rather than the field so that bound views receive the
            // change notification.
            Version = App.version;
        }

        public string Version
        {
            get => version;
            set
            {
                 version = value;
                 OnPropertyChanged();
            }
        }
    }
}
