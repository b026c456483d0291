/*
 * Two view models drive consecutive steps of a clinic assignment flow. The first reads the stored
 * postal code and asks the service for local medical units to fill a picker. On continue it writes
 * the chosen unit's name and key to local storage and pushes the third page. The second reads that
 * stored state back and shows the CURP, full name, birth date, gender and target unit. On continue
 * it sends the person and unit data to the NSS service, reports the outcome and, on success, opens
 * the result page; local storage is the only link between the two classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Model.Discapacitados;
using PelbeRen.Models;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;


namespace PelbeRen.ViewModels.AltaCambioUMF
{
    public class AltaClinica2PageViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage = null;
        AppModel _appModel = null;
        /// <summary>
        /// Full service response; the picker holds only id and name pairs, so the selection is
        /// mapped back through this to the complete unit.
        /// </summary>
        RespuestaUMF _respuestaInmueble;

        private List<PickerItem> _itemsUMF;

        public ICommand HomePageCommand { get; set; }

        //despliega las unidades médidas locales
        //formato para la lista
        public List<PickerItem> ItemsUMF
        {
            get
            {
                return _itemsUMF;
            }
            set
            {
                _itemsUMF = value;
                // HasItemsUMF is derived from this list, so its change is raised too and bindings
                // that depend on it refresh.
                OnPropertyChanged("ItemsUMF");
                OnPropertyChanged("HasItemsUMF");
            }
        }

        private int _selectedUMFIndex;

        public int SelectedUMFIndex
        {
            get
            {
                return _selectedUMFIndex;
            }
            set
            {
                _selectedUMFIndex = value;
                OnPropertyChanged("SelectedUMFIndex");

                // Precondition: ItemsUMF is set and the index is in range. For example, index 2
                // takes the id of the third picker item and looks it up among the response's
                // units; FirstOrDefault leaves _selectedUMF null when no id matches.
                var selected = ItemsUMF[_selectedUMFIndex].Id;
                //asigna la umf seleccionada
                _selectedUMF = _respuestaInmueble.respuesta.inmuebles.FirstOrDefault(item => item.id == selected);
            }
        }

        public bool HasItemsUMF
        {
            get
            {
                return ItemsUMF != null && ItemsUMF.Count > 0;
            }
        }

        /// <summary>
        /// Unit chosen in the picker; it stays null until a selection maps to a response entry, and
        /// continuing is refused while it is null.
        /// </summary>
        ItemsUMF _selectedUMF;


        //Comandos

        public ICommand ContinueCommand { get; set; }



        public AltaClinica2PageViewModel(INavigation navigation)
        {
            // Registrarse en el log de interacciones de la aplicación
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Alta_Clinica_2");
           
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Alta_Clinica_2", "Page");
            var trackItem = new Dictionary<string, object>
            {
                { ParameterName.ItemId,  11 },
                { ParameterName.ItemName, "Alta_Clinica_2" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, trackItem);

            // Setup is async void, so the constructor returns before the unit list arrives;
            // ItemsUMF is filled later and its change notification updates the picker.
            Setup(navigation);
        }

        async void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            HomePageCommand = new Command(async () =>
            {
                // The home page is pushed before RemoveAllPages is called on the navigation stack.
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            
            // Both commands are assigned before the first await, so they already exist when the
            // constructor returns and the page binds to them.
            ContinueCommand = new Command(ContinueCommandAction);

            string strCP = _appModel.InfoAltaCambioUMF.cp;
            string strErrorMsg = "Esta UMF no cuenta con consultorios disponibles.";
            //consulta en el servicio las unidades médicas locales según el código postal seleccionado
            var respuestaUMF = await ServiceClient.GetUMFCodigoPostal(strCP);
            _respuestaInmueble = respuestaUMF;

        
            // When status is false no message is shown and ItemsUMF stays unset, so HasItemsUMF
            // remains false.
            if (_respuestaInmueble.status)
            {
                if (_respuestaInmueble.respuesta.inmuebles != null && _respuestaInmueble.respuesta.inmuebles.Count > 0)
                {
                    //convierte la lista en un objeto PickerItem
                    ItemsUMF = _respuestaInmueble.respuesta.inmuebles.Select(item => new PickerItem(item.id, item.nombre)).ToList();

                    if (ItemsUMF.Count == 0)
                    {
                        Utils.ShowMessageAsync(strErrorMsg);
                    }
                }
                else
                {
                    Utils.ShowMessageAsync(strErrorMsg);
                }
            }
        }

        void ContinueCommandAction(object sender)
        {
            // Reread so the save below writes over the latest stored copy rather than the one
            // loaded in Setup.
            _appModel = _localStorage.ReadLocalData();

            // Null when nothing was picked or the picked id had no match in the response.
            if (_selectedUMF == null)
            {
                Utils.ShowMessageAsync("Selecciona una clínica para continuar.");
                return;
            }

            _appModel.InfoAltaCambioUMF.UMFNuevaNombre = _selectedUMF.nombre;
            _appModel.InfoAltaCambioUMF.UMFNuevaClave = _selectedUMF.id;
            _localStorage.SaveLocalData(_appModel);

            // The navigation task is discarded, not awaited.
            _ = _navigation.PushAsync(new AltaClinica3Page());
        }
    }


    /// <summary>
    /// Shows a summary of the person and the chosen unit, then asks the service to assign the
    /// social security number.
    /// </summary>
    public class AltaClinica3PageViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage = null;
        AppModel _appModel = null;

        private string _curp;
        public string CURP
        {
            get
            {
                return _curp;
            }
            set
            {
                _curp = value;
                OnPropertyChanged("CURP");
            }
        }


        private string _fullName;
        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                _fullName = value;
                OnPropertyChanged("FullName");
            }
        }

        private string _birthDate;
        public string BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                _birthDate = value;
                OnPropertyChanged("BirthDate");
            }
        }

        private string _gender;
        public string Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                _gender = value;
                OnPropertyChanged("Gender");
            }
        }

        private string _targetSettlement;
        public string TargetSettlement
        {
            get
            {
                return _targetSettlement;
            }
            set
            {
                _targetSettlement = value;
                OnPropertyChanged("TargetSettlement");
            }
        }

        public ICommand ContinueCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        public AltaClinica3PageViewModel(INavigation navigation)
        {
            // Registrarse en el log de interacciones de la aplicación
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Alta_Clinica_3");
            
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Alta_Clinica_3", "Page");
            var trackItem = new Dictionary<string, object>
            {
                { ParameterName.ItemId,  12 },
                { ParameterName.ItemName, "Alta_Clinica_3" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, trackItem);
           
            Setup(navigation);
        }

        /// <summary>
        /// Runs synchronously; it depends on the previous step having saved UMFNuevaNombre and on
        /// RespuestaPersona already being stored.
        /// </summary>
        void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            
            ContinueCommand = new Command(ContinueCommandAction);

            _appModel = _localStorage.ReadLocalData();

            //llena los datos con los obtenidos anteriormente
            _appModel.InfoAltaCambioUMF.CURP = _appModel.InfoSesion.CURP;
            // The CURP is set only on the in-memory flow data, which is later passed to
            // AsignarNSS; it is not saved back to storage here.
            CURP = _appModel.InfoSesion.CURP;
            //nombre
            Persona oPersona = _appModel.RespuestaPersona.respuesta.persona;
            // The name is built in two steps with each part trimmed: " Ana ", "Ruiz", "Paz" gives
            // "Ana Ruiz" and then "Ana Ruiz Paz".
            FullName = string.Format("{0} {1}", oPersona.nombre.Trim(), oPersona.primerApellido.Trim());
            FullName = string.Format("{0} {1}", FullName, oPersona.segundoApellido.Trim());

            // Parsing uses the current culture; if it fails BirthDate stays unset. A value such as
            // "1990-05-17" becomes "17/05/1990", with "/" replaced by the culture's date
            // separator.
            if (DateTime.TryParse(oPersona.fechaNacimiento, out DateTime fecNac))
            {
                BirthDate = fecNac.ToString("dd/MM/yyyy");
            }
            
            //género
            if (oPersona.sexo == "H")
            {
                // Any sexo value other than "H" or "M" leaves Gender unset.
                Gender = "MASCULINO";
            }
            else if (oPersona.sexo == "M")
            {
                Gender = "FEMENINO";
            }
            
            //recupera en el nombre de la unidad seleccionada en la página anterior
            TargetSettlement = _appModel.InfoAltaCambioUMF.UMFNuevaNombre;
        }

        async void ContinueCommandAction(object sender)
        {
            // The page stays in Processing for the whole service call and returns to Waiting after
            // every outcome below.
            SetPageState(AppEnumerators.PageStateEnum.Processing);

            NSSServiceResult respuestaNSS = null;
            //Se envían tanto los datos de persona como los de la unidad seleccionada

            respuestaNSS = await ServiceClient.AsignarNSS(_appModel.RespuestaPersona.respuesta.persona, _appModel.InfoAltaCambioUMF);

            if (respuestaNSS != null)
            {
                if (respuestaNSS.status)
                {
                    Utils.ShowMessageAsync("Se ha generado el número de seguro social satisfactoriamente.");
                    // The stored login mode is handed to the result page.
                    await _navigation.PushAsync(new CambiaClinicaResultadoPage(_appModel.InfoAltaCambioUMF.modoLogin));
                }
                else
                {
                    // On a failed status the service's own description is shown and the user stays
                    // on this page.
                    Utils.ShowMessageAsync(respuestaNSS.respuesta.descripcion);
                }
            }
            else
            {
                // A null result is reported as a communications error.
                Utils.ShowMessageAsync("Error de comunicaciones.");
            }

            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
    }
}
