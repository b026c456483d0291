/*
 * Backs a screen that holds no data of its own. Construction logs the screen to analytics, stores
 * the navigation, loads the saved app model and builds the home command.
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
    public class AvisoPrivacidadViewModel : ObservableObject
    {
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        public ICommand HomePageCommand { get; set; }

        public AvisoPrivacidadViewModel(INavigation navigation)
        {
            // Logging goes through the optional registered service, which is skipped when none is
            // registered, and then the screen name and a select-content event go to Firebase
            // Analytics.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Aviso_de_Privacidad");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Aviso_de_Privacidad", "Page");
            Dictionary<string, object> vParameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId,       72},
                { ParameterName.ItemName,     "Aviso_de_Privacidad"},
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, vParameters);

            Setup(navigation);
            // Awaits the push of a new HomePage before calling GarbagePageCollector.RemoveAllPages
            // on the same navigation.
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        void Setup(INavigation navigation)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
        }

    }
}
