/*
 * Lists a person's VPH test results by sample date and shows the detail of the one picked. Setup
 * loads the saved app model and calls CargarResultados with the stored NSS. That method fetches
 * the result list and turns each entry into a picker item of folio and formatted date. It sorts
 * the items newest first, saves the list back to local storage and shows the detail of the first
 * item. MuestraResultado fetches one folio's detail and fills either the Android or the iOS
 * message field, depending on the running platform. Setting SelectedFechaCita shows the detail for
 * the row at selectedIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.VPH
{
    public class ResultadosVPHViewModel : ObservableObject
    {
        List<PickerItem> m_Fechas = new List<PickerItem>();
        public List<PickerItem> Fechas
        {
            get
            {
                return m_Fechas;
            }
            set
            {
                m_Fechas = value;
                OnPropertyChanged("Fechas");
            }
        }
        public string _txtResultado = String.Empty;
        public string txtResultado
        {
            get
            {
                return _txtResultado;
            }
            set
            {
                _txtResultado = value;
                OnPropertyChanged("txtResultado");
            }
        }
        public string _txtMensajeiOS = String.Empty;
        public string txtMensajeiOS
        {
            get
            {
                return _txtMensajeiOS;
            }
            set
            {
                _txtMensajeiOS = value;
                OnPropertyChanged("txtMensajeiOS");
            }
        }
        public string _txtMensajeDroid = String.Empty;
        public string txtMensajeDroid
        {
            get
            {
                return _txtMensajeDroid;
            }
            set
            {
                _txtMensajeDroid = value;
                OnPropertyChanged("txtMensajeDroid");
            }
        }
        public string _txtIndicaciones = String.Empty;
        public string txtIndicaciones
        {
            get
            {
                return _txtIndicaciones;
            }
            set
            {
                _txtIndicaciones = value;
                OnPropertyChanged("txtIndicaciones");
            }
        }
        public string _txtNombre = String.Empty;
        public string txtNombre
        {
            get
            {
                return _txtNombre;
            }
            set
            {
                _txtNombre = value;
                OnPropertyChanged("txtNombre");
            }
        }
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;
        public List<VPHResultados> resultadosVPH = new List<VPHResultados>();

        public ResultadosVPHViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Detección VPH Resultados");
            Setup(navigation);
        }

        void Setup(INavigation navigation)
        {
            try
            {
                _navigation = navigation;
                _localStorage = DependencyService.Get<ILocalStorage>();
                _appModel = _localStorage.ReadLocalData();
                // CargarResultados is async void and returns here at its first await, so the
                // Waiting set on the next line happens before the results arrive; CargarResultados
                // sets the final state itself.
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                CargarResultados(_appModel.resultadosVPH.NSS);
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch (Exception Message)
            {
                // Errors here, such as a missing saved model, are swallowed and no message is
                // shown.
                var msj = Message.Message;
            }

        }

        public async void CargarResultados(string nss)
        {
            string fecha;
            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                resultadosVPH = await ServiceClient.ObtenerResultadosVPH(nss);
                pickerList = new List<PickerItem>();
                foreach (var results in resultadosVPH)
                {
                    // Convert.ToDateTime parses fecTomaMuestra using the current culture; the
                    // dd/MM/yyyy format drops any time part.
                    fecha = Convert.ToDateTime(results.fecTomaMuestra).ToString("dd/MM/yyyy");
                    pickerList.Add(new PickerItem(results.numFolio, fecha));
                }

                var culture = new System.Globalization.CultureInfo("es-MX");
                // Parsing with es-MX reads the day first, which matches the dd/MM/yyyy text built
                // above, so items sort by real date, newest first, rather than by string order.
                pickerList = pickerList.OrderByDescending(x => DateTime.Parse(x.Name, culture)).ToList();
                Fechas = pickerList;

                // Index 0 is the newest sample after the sort; an empty result list makes
                // pickerList[0] throw, and the catch says the service failed.
                selectedIndex = 0;
                // The full result list is stored in the saved model before the detail request is
                // made.
                _appModel.resultadosVPH.resultadosVPH = resultadosVPH;
                _localStorage.SaveLocalData(_appModel);
                // The newest sample's detail is requested right away; MuestraResultado is async
                // void, so this method goes on without waiting for it.
                MuestraResultado(pickerList[selectedIndex].Id);
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch (Exception)
            {
                Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }

        /// <summary>
        /// A failed detail request (an empty detail has no message) is said, as in CargarResultados.
        /// </summary>
        public async void MuestraResultado(string folio)
        {
            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                var detalle = await ServiceClient.ObtenerDetalleResultado(folio);
                txtResultado = "Resultado: " + detalle.resultado;
                // Android uses the HTML-spaced field, and every other platform uses the iOS field
                // unchanged; the visibility flags are only ever set to true here.
                if (Device.RuntimePlatform == "Android")
                {
                    txtMensajeDroid = detalle.resultadoStr;
                    // Adds an empty paragraph after each paragraph, so "<p>A</p><p>B</p>" becomes
                    // "<p>A</p><p>&nbsp;</p><p>B</p><p>&nbsp;</p>", giving visible space between
                    // paragraphs.
                    txtMensajeDroid = txtMensajeDroid.Replace("</p>", "</p><p>&nbsp;</p>");
                    visibleMensajeDroid = true;
                }
                else
                {
                    txtMensajeiOS = detalle.resultadoStr;
                    visibleMensajeiOS = true;
                }
                visibleResultado = true;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch (Exception)
            {
                Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.");
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }

        /// <summary>
        /// Built only by CargarResultados; it stays null until the first load reaches that point,
        /// and it is the same list that is assigned to Fechas.
        /// </summary>
        List<PickerItem> pickerList;
        bool _visibleMensajeiOS;
        public bool visibleMensajeiOS
        {
            get
            {
                return _visibleMensajeiOS;
            }
            set
            {
                _visibleMensajeiOS = value;
                OnPropertyChanged("visibleMensajeiOS");
            }
        }

        bool _visibleMensajeDroid;
        public bool visibleMensajeDroid
        {
            get
            {
                return _visibleMensajeDroid;
            }
            set
            {
                _visibleMensajeDroid = value;
                OnPropertyChanged("visibleMensajeDroid");
            }
        }

        string _SelectedFechaCita = null;
        public string SelectedFechaCita
        {
            get
            {
                return _SelectedFechaCita;
            }
            set
            {
                _SelectedFechaCita = value;
                // The folio comes from pickerList at selectedIndex, not from the value being set,
                // so selectedIndex must already point at the chosen row when this setter runs.
                MuestraResultado(pickerList[selectedIndex].Id);
                OnPropertyChanged("SelectedFechaCita");
            }
        }

        /// <summary>
        /// Starts at 0 and is set to 0 again on each load, which after sorting is the newest
        /// sample.
        /// </summary>
        private int _selectedIndex = 0;
        public int selectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                OnPropertyChanged("selectedIndex");
            }
        }

        bool _visibleResultado;
        public bool visibleResultado
        {
            get
            {
                return _visibleResultado;
            }
            set
            {
                _visibleResultado = value;
                OnPropertyChanged("visibleResultado");
            }
        }
    }
}
