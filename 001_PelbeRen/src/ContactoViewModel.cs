/*
 * Backs a contact screen. After it logs analytics and loads the stored app model, it builds
 * commands that pass a phone number, a social page link or a profile link to the system launcher,
 * plus the shared home command. When a launch call throws, the exception is either ignored or
 * answered by opening the web address instead.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections.Generic;

namespace PelbeRen
{
	public class ContactoViewModel : ObservableObject
    {
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand NumeroContacto { get; set; }
        public ICommand Face { get; set; }
        public ICommand Twitter { get; set; }
        public ICommand HomePageCommand { get; set; }
       
        public ContactoViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Contacto");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Contacto", "Page");
            Dictionary<string, object> vParameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId,       73},
                { ParameterName.ItemName,     "Contacto"},
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, vParameters);

            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NumeroContacto = new Command(() =>
            {
                try
                {
                    // If this launch call throws, the empty catch ignores it and the user gets no
                    // message.
                    Launcher.OpenAsync(new Uri("tel:5550100000"));
                }
                catch (Exception) { }

            });

            Face = new Command(() =>
            {
                try
                {
                    // The app-link format depends on the platform. iOS receives the page id as a
                    // query parameter, and other platforms receive it as a path segment.
                    if (Device.RuntimePlatform == "iOS")
                    {
                        Launcher.OpenAsync(new Uri("fb://page/?id=100000000000000"));
                    }
                    else
                    {
                        Launcher.OpenAsync(new Uri("fb://page/100000000000000"));
                    }
                        
                }
                catch (Exception) {
                    // If the app-link OpenAsync call throws, the page's web address is opened
                    // instead.
                    Launcher.OpenAsync(new Uri("https://www.facebook.com/exampleinstitucion/"));
                }
            });

            Twitter = new Command(() =>
            {
                try
                {
                    Launcher.OpenAsync(new Uri("twitter://user?user_id=100000000000000000"));
                }
                catch (Exception) {
                    // The profile uses the same fallback: its web address opens when the app-link
                    // call throws.
                    Launcher.OpenAsync(new Uri("https://twitter.com/exampleinstitucion"));
                }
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
