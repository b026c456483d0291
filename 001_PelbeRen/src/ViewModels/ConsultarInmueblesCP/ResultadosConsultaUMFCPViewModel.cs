/*
 * Backs the results page for a medical-unit lookup. It holds the UMF passed in and offers two
 * commands: one to return home and one to get directions. The directions command receives an
 * ItemsUMF from the page and opens a maps URL built from that item's coordinates. The URL format
 * depends on the running platform.
 */
using System;
using System.Collections.Generic;
using PelbeRen.Interfaces;
using System.Windows.Input;
using Plugin.FirebaseAnalytics;
using PelbeRen.Classes;
using PelbeRen.Entities;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.ConsultarInmueblesCP
{
    /// <summary>
    /// Logs its analytics, prepares the commands, then exposes the UMF.
    /// </summary>
    public class ResultadosConsultaUMFCPViewModel : ObservableObject
    {
        #region Atributos
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        #endregion


        #region Propiedades
        public ICommand HomePageCommand { get; set; }
        public ICommand ComoLlegarCommand { get; set; }

        public UMF UMF { get; set; }
        #endregion


        #region Constructores
        /// <summary>
        /// Setup runs before UMF is assigned. The commands therefore exist before the property is
        /// set, and ComoLlegarCommand reads its item from the command parameter rather than from
        /// UMF.
        /// </summary>
        public ResultadosConsultaUMFCPViewModel(INavigation navigation, UMF umf)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Lista_inmuebles_por_CP");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Lista_inmuebles_por_CP", "Page");
            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 68 },
                { ParameterName.ItemName, "Lista_inmuebles_por_CP" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            this.Setup(navigation);

            // A null argument is replaced by an empty UMF, so the UMF property is never null after
            // construction.
            if (umf == null)
            {
                umf = new UMF();
            }

            UMF = umf;
        }
        #endregion


        #region Métodos
        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            _navigation = navigation;

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // The parameter is cast with as, so a null or non-ItemsUMF value falls to the error
            // message instead of throwing.
            ComoLlegarCommand = new Command<object>((parameter) =>
            {
                ItemsUMF itemsUMF = parameter as ItemsUMF;
                if (itemsUMF != null)
                {
                    // Device.OS picks the URL form. Windows is the only branch that supplies an
                    // explicit origin.
                    switch (Device.OS)
                    {
                        case TargetPlatform.iOS:
                           // iOS passes only the destination coordinates and leaves the start
                           // point to the maps app.
                           Device.OpenUri(new Uri(String.Format("http://maps.apple.com/?daddr={0},{1}",itemsUMF.latitud, itemsUMF.longitud)));
                            break;
                        case TargetPlatform.Android:
                            // Android asks for a route from "Current Location" to the item's
                            // latitude and longitude.
                            Device.OpenUri(new Uri(String.Format("https://www.google.com/maps/dir/Current+Location/{0},{1}", itemsUMF.latitud, itemsUMF.longitud)));
                            break;
                        case TargetPlatform.Windows:
                            // The origin comes from App.CurrentLocationLat and
                            // App.CurrentLocationLong, and the destination from the item. Both are
                            // joined by underscores into the route parameter.
                            Device.OpenUri(new Uri($"bingmaps:?rtp=pos.{App.CurrentLocationLat}_{App.CurrentLocationLong}~pos.{itemsUMF.latitud}_{itemsUMF.longitud}"));
                            break;
                        default:
                            // Any other platform gets the same URL as Android.
                            Device.OpenUri(new Uri(String.Format("https://www.google.com/maps/dir/Current+Location/{0},{1}", itemsUMF.latitud, itemsUMF.longitud)));
                            break;
                    }
                }
                else
                {
                    // Reached for a null or non-ItemsUMF parameter. No URL is opened.
                    Utils.ShowMessageAsync("Error...");
                }

            });
        }

        #endregion
    }
}
