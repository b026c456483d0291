/*
 * Backs a privacy-notice page: when built, it reports the screen to the registered analytics
 * service and to Firebase Analytics, then offers a command that opens any URL string it is given
 * with the system launcher.
 */
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using PelbeRen.Classes;
using PelbeRen.Interfaces;

namespace PelbeRen.ViewModels.CHKT
{
    public class ChktAvisoPrivacidadViewModel : ObservableObject
    {
        public ICommand ClickCommand { get; set; }

        public ChktAvisoPrivacidadViewModel()
        {
            IAnalyticsService analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("Aviso_Privacidad_CHKT");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Aviso_Privacidad_CHKT", "Page");
            var data = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 19 },
                { ParameterName.ItemName, "Aviso_Privacidad_CHKT" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, data);

            // The parameter must be an absolute URI; new Uri throws for a relative or malformed
            // string before the launcher is reached.
            ClickCommand = new Command<string>((url) =>
            {
                Launcher.OpenAsync(new Uri(url));
            });
        }
    }
}
