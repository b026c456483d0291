/*
 * Fetches facilities from the server and shows only those whose kind the user saved on the filter
 * page. Setup hooks the page's Appearing event, so the list is fetched again each time the page
 * comes into view. This picks up filter changes the user saved on the filter page. FilterCommand
 * opens that filter page and HomePageCommand returns home.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages.InstalacionesDRARONO;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels.InstalacionesDRARONO
{
    public class InstalacionesPageViewModel : ObservableObject
    {
        private Page _page;
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;


        public ICommand FilterCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        public InstalacionesPageViewModel(Page page, INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Mapa_Instalaciones");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Mapa_Instalaciones", "Page");
            var parameters = new Dictionary<string, object> {
                { ParameterName.ItemId, 75 },
                { ParameterName.ItemName, "Mapa_Instalaciones" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            Setup(page, navigation);
            HomePageCommand = new Command(async () =>
           {
               await _navigation.PushAsync(new PelbeRen.Pages.HomePage());
               GarbagePageCollector.RemoveAllPages(navigation);
           });
            FilterCommand = new Command(() =>
            {
                // The push is not awaited, so the command returns while the filter page is still
                // opening.
                _navigation.PushAsync(new InstalacionesFilterPage());
            });

        }

        private void Setup(Page page, INavigation navigation)
        {
            _page = page;
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            // Both facility pages (InstalacionesPage, MapaPorFiltros) reload on each appearance.
            page.Appearing += (sender, e) => CargarInstalaciones();
        }

        /// <summary>
        /// The list starts empty, so bindings show no items until the first load finishes.
        /// </summary>
        private List<ItemsInmueble> _instalaciones = new List<ItemsInmueble>();
        public List<ItemsInmueble> Instalaciones
        {
            get { return _instalaciones; }
            set { _instalaciones = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The facilities around the device whose kind is in the saved filter. Every entry opens
        /// the same filter page, which saves InstalacionesFilters.
        /// </summary>
        private async void CargarInstalaciones()
        {
            // The stored model is read again on every load instead of once, so the filter ids used
            // below are the latest saved ones.
            _appModel = _localStorage.ReadLocalData();
            var respuesta = await ServiceClient.GetInstalacionesAsync();
            // The list is kept only when the call succeeded and returned at least one item.
            // Otherwise the server's descripcion or a fallback text is shown, and Instalaciones
            // keeps whatever the previous load put there. Worked example: with saved filters 3 and
            // 7, an item with categoria 3 is kept and one with categoria 5 is dropped. With no
            // saved filters, every item is dropped and the list becomes empty.
            if (respuesta.status && respuesta.respuesta.inmuebles?.Count > 0)
                Instalaciones = respuesta.respuesta.inmuebles.FindAll(i => _appModel.InstalacionesFilters.Contains(i.categoria));
            else
                Utils.ShowMessageAsync(respuesta.respuesta?.descripcion ?? "El servidor esta tardando más de lo normal. Intenta más tarde.");
        }
    }
}
