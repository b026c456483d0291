/*
 * Backs a page that shows one web address in url and, optionally, an info section controlled by
 * infoVisible. Each constructor logs a screen view, stores the address and the navigation, and
 * builds the same two commands: one returns to the home page, the other opens a fixed COVID-19 web
 * page outside the app. The two-argument constructor also sends a Firebase screen name and a
 * select-content event. The three-argument one only logs through IAnalyticsService and sets
 * infoVisible.
 */
using System;
using System.Windows.Input;
using PelbeRen.Pages;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Plugin.FirebaseAnalytics;
using System.Collections.Generic;

namespace PelbeRen.ViewModels.COVID
{
    public class WebViewViewModel : ObservableObject
    {
        public string _url = string.Empty;
        public bool _infoVisible;
        public bool _visibleCuest = true;

        public string url
        {
            get { return _url; }
            set
            {
                _url = value;
                // The change is raised under the name "url", which has to match the property name
                // so that a binding on url refreshes.
                OnPropertyChanged("url");
            }
        }

        public bool infoVisible
        {
            get { return _infoVisible; }
            set
            {
                _infoVisible = value;
                OnPropertyChanged("infoVisible");
            }

        }
        private INavigation _navigation;

        public ICommand HomePageCommand { get; set; }

        public ICommand infoCommand { get; set; }

        public WebViewViewModel(INavigation navigation, string url)
        {
            // DependencyService.Get returns null when no IAnalyticsService is registered, and the
            // ?. then skips the log instead of throwing.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("WebView");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("WebView", "Page");
            var parameters = new Dictionary<string, object> {
                { ParameterName.ItemId, 70 },
                { ParameterName.ItemName, "WebView" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            this.url = url;
            _navigation = navigation;

            // HomePage is pushed before RemoveAllPages runs, so the new page is already on the
            // stack when the navigation is handed over.
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            infoCommand = new Command(() =>
            {
                Device.OpenUri(new Uri("http://www.drarono.gob.mx/covid-19"));
            });

        }
        /// <summary>
        /// This constructor leaves out the Firebase screen and event calls. The other constructor
        /// never sets infoVisible, so there it stays at its default of false.
        /// </summary>
        public WebViewViewModel(INavigation navigation, string url, bool infovisible)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("WebView");
            this.infoVisible = infovisible;
            this.url = url;
            _navigation = navigation;

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            infoCommand = new Command(() =>
            {
                Device.OpenUri(new Uri("http://www.drarono.gob.mx/covid-19"));
            });

        }
    }
}
