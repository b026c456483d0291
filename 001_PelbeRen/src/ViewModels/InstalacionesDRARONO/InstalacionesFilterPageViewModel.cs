/*
 * Lets the user choose which kinds of facilities to show and stores that choice in the locally
 * saved app model. Setup reads the model once, builds a fixed list of fifteen facility kinds, and
 * ticks those whose id is among the saved InstalacionesFilters. SaveChangesCommand,
 * SaveChangesCommand2 and SaveFilter all replace the saved list with the ids of the ticked
 * entries. Only SaveChangesCommand then opens the facilities page and shows a distance notice. The
 * facilities page reads the same stored list and keeps only items whose categoria equals one of
 * these ids.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages.InstalacionesDRARONO;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels.InstalacionesDRARONO
{
    public class InstalacionesFilterPageViewModel : ObservableObject
    {
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }

        public ICommand SaveChangesCommand { get; set; }

        public ICommand SaveChangesCommand2 { get; set; }

        private List<InstalacionesFilter> m_Filters = new List<InstalacionesFilter>();

        public InstalacionesFilterPageViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Filtro_Inmuebles");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Filtro_Inmuebles", "Page");
            var parameters = new Dictionary<string, object> {
                { ParameterName.ItemId, 74 },
                { ParameterName.ItemName, "Filtro_Inmuebles" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);


            // Setup has to run before any command executes, because the commands use the _appModel
            // and _localStorage that it assigns.
            Setup(navigation);

            SaveChangesCommand = new Command(async () =>
            {
                // List.FindAll returns an empty list rather than null when nothing is ticked. The
                // null check below therefore always passes, so an empty selection is saved and the
                // page still opens.
                List<InstalacionesFilter> result = Filters.FindAll(x => x.IsSelected);

                // The model is written twice: first with the list emptied, then with the selected
                // ids. The second write is the one that holds the selection.
                _appModel.InstalacionesFilters.Clear();
                _localStorage.SaveLocalData(_appModel);

                if (result != null)
                {
                    // Worked example: ticking Hospitales and Farmacias stores ids 3 and 7, in list
                    // order.
                    foreach (InstalacionesFilter d in result)
                        _appModel.InstalacionesFilters.Add(d.Id);

                    _localStorage.SaveLocalData(_appModel);

                    await _navigation.PushAsync(new InstalacionesPage(""));
                    // The notice is queued on the main thread after the push has completed. It is
                    // shown on Application.Current.MainPage rather than through _navigation.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert("DRARONO Digital", "Los inmuebles mostrados son los disponibles en 40 kms a la redonda desde tu ubicación actual y se encuentran en constante actualización.", "Aceptar");

                    });


                }
            });
            // Saves the selection the same way as SaveChangesCommand, but does not navigate or
            // show the notice.
            SaveChangesCommand2 = new Command(async () =>
            {
                List<InstalacionesFilter> result = Filters.FindAll(x => x.IsSelected);

                _appModel.InstalacionesFilters.Clear();
                _localStorage.SaveLocalData(_appModel);

                if (result != null)
                {
                    foreach (InstalacionesFilter d in result)
                        _appModel.InstalacionesFilters.Add(d.Id);

                    _localStorage.SaveLocalData(_appModel);
                }
            });

        }
        /// <summary>
        /// Saves the selection the same way as SaveChangesCommand2, but is called directly from
        /// code instead of through a binding.
        /// </summary>
        public void SaveFilter()
        {
            List<InstalacionesFilter> result = Filters.FindAll(x => x.IsSelected);
            _appModel.InstalacionesFilters.Clear();
            _localStorage.SaveLocalData(_appModel);
            if (result != null)
            {
                foreach (InstalacionesFilter d in result)
                    _appModel.InstalacionesFilters.Add(d.Id);

                _localStorage.SaveLocalData(_appModel);
            }

        }

        private void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new PelbeRen.Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });



            // The ids skip 9, 16 and 17. A saved id with one of those values matches no entry and
            // is never ticked. It is dropped on the next save, because saving rebuilds the list
            // only from ticked entries.
            Filters.Clear();
            Filters.Add(new InstalacionesFilter(1, "Código Infarto", false, "codigo_infarto.png"));
            Filters.Add(new InstalacionesFilter(2, "Unidades de Medicina Familiar", false, "clinicas.png"));
            Filters.Add(new InstalacionesFilter(3, "Hospitales", false, "hospitales.png"));
            Filters.Add(new InstalacionesFilter(4, "Centros de Seguridad Social", false, "ic_css.png"));
            Filters.Add(new InstalacionesFilter(5, "Centros Vacacionales", false, "centro_vacacional.png"));
            Filters.Add(new InstalacionesFilter(6, "Delegaciones", false, "delegaciones.png"));
            Filters.Add(new InstalacionesFilter(7, "Farmacias", false, "farmacias.png"));
            Filters.Add(new InstalacionesFilter(8, "Guarderías", false, "guarderias.png"));
            Filters.Add(new InstalacionesFilter(10, "Subdelegaciones", false, "subdelegacion.png"));
            Filters.Add(new InstalacionesFilter(11, "Teatros", false, "teatros.png"));
            Filters.Add(new InstalacionesFilter(12, "Tiendas", false, "tiendas.png"));
            Filters.Add(new InstalacionesFilter(13, "Unidad de Congresos", false, "ic_congresos.png"));
            Filters.Add(new InstalacionesFilter(14, "Unidad Deportiva", false, "ic_deportivo.png"));
            Filters.Add(new InstalacionesFilter(15, "Velatorios", false, "velatorios.png"));
            Filters.Add(new InstalacionesFilter(18, "Hemodinamia", false, "Hemo.png"));
            
            // Every saved id is compared with every entry. A saved id that appears twice just
            // ticks the same entry again.
            foreach (int f in _appModel.InstalacionesFilters)
            {
                foreach (InstalacionesFilter g in Filters)
                {
                    if (g.Id == f)
                        g.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Assigning a new list raises Filters. Adding, clearing or ticking entries in place, as
        /// Setup does, does not.
        /// </summary>
        public List<InstalacionesFilter> Filters
        {
            get { return m_Filters; }
            set { m_Filters = value; OnPropertyChanged("Filters"); }
        }
    }
}
