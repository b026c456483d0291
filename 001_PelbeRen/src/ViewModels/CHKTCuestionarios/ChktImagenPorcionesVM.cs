/*
 * Backs a modal page whose only action is closing: the constructor reports the screen to the
 * registered analytics service and to Firebase Analytics, and CerrarCommand dismisses the modal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;


namespace PelbeRen.ViewModels.CHKTCuestionarios
{
    public class ChktImagenPorcionesVM : ObservableObject
    {
        #region Attributes
        
        private INavigation inavigation;
        #endregion
        #region Properties
        
        public ICommand CerrarCommand { get; set; }

        #endregion

        #region Constructor
        public ChktImagenPorcionesVM(INavigation navigation)
        {

            IAnalyticsService analyticsService = DependencyService.Get<IAnalyticsService>();
            // ?. skips this log when no IAnalyticsService is registered, since
            // DependencyService.Get then returns null.
            analyticsService?.LogEvent("CHKT_Imagen_Porciones");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Imagen_Porciones", "Page");
            var data = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 45 },
                { ParameterName.ItemName, "CHKT_Imagen_Porciones" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, data);

            // Pops with animation from the navigation passed to the constructor, so the page must
            // have been shown modally on that same stack.
            CerrarCommand = new Command(async () =>
            {
                await navigation.PopModalAsync(true);
            });
        }
        #endregion
    }
}
