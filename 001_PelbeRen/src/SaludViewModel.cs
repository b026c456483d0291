/*
 * Backs a screen with no bound data. Construction logs the screen, stores the navigation, loads
 * the saved app model and creates a command that returns to a new home page.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelbeRen
{
    public class SaludViewModel: ObservableObject
    {
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }
        

        public SaludViewModel(INavigation navigation)
        {
            // This service call is skipped when no IAnalyticsService is registered. The Firebase
            // screen name and select-content event are sent in every case.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Salud");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Salud", "Page");
            Dictionary<string, object> vParameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId,       90},
                { ParameterName.ItemName,     "Salud"},
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, vParameters);

            Setup(navigation);
            // The push is awaited first, so GarbagePageCollector.RemoveAllPages runs only after
            // the new HomePage is on the stack.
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
