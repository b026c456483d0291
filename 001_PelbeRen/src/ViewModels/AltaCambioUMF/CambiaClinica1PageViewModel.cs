/*
 * Runs the first step of the clinic sign-up or change flow. It takes a postal code and a street
 * address, looks up the neighborhoods for that postal code, and fills the state, municipality and
 * neighborhood pickers. It then stores the address, together with the person's data, in the shared
 * AppModel. The constructor logs analytics, runs Setup to load the saved AppModel and the state
 * list, and builds the commands. VerificarCommand loads neighborhoods, then the municipalities of
 * the first neighborhood's state; choosing a neighborhood key fills in the state and municipality
 * keys from that neighborhood's record. NextPageCommand checks the fields, saves the AppModel and
 * opens the second page, which reads the model back from local storage.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.AltaCambioUMF
{
    /// <summary>
    /// Clase <see cref="CambiaClinica1PageViewModel" />
    /// </summary>
    public class CambiaClinica1PageViewModel : ObservableObject
    {
        /// <summary>
        /// Set by Setup, which the constructor calls before the commands are built, so every
        /// command can use these three fields.
        /// </summary>
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;

        #region Bindings

        /// <summary>
        /// Ejecución Verificar CommanD
        /// </summary>
        public ICommand VerificarCommand { get; set; }
        /// <summary>
        /// Ejecución NextPageCommand
        /// </summary>
        public ICommand NextPageCommand { get; set; }
        /// <summary>
        /// Ejecución HomePageCommand
        /// </summary>
        public ICommand HomePageCommand { get; set; }

        private bool m_IsRunning;

        private string m_CodigoPostal = String.Empty;
        private string m_Calle = String.Empty;
        private string m_NoExterior = String.Empty;
        private string m_NoInterior = String.Empty;
        private List<PickerItem> m_Estados = new List<PickerItem>();
        private string m_SelectedEstadoClave = String.Empty;
        private string m_SelectedEstado = String.Empty;
        private List<PickerItem> m_Municipios = new List<PickerItem>();
        private string m_SelectedMunicipioClave = String.Empty;
        private string m_SelectedMunicipio = String.Empty;
        /// <summary>
        /// Raw neighborhood records from the last lookup. OnColoniaIdChanged reads their state and
        /// municipality keys, which the PickerItem entries in m_Colonias do not carry.
        /// </summary>
        private List<ItemsNeighborhoods> m_ColoniasItems = new List<ItemsNeighborhoods>();
        private List<PickerItem> m_Colonias = new List<PickerItem>();
        private string m_SelectedColoniaClave = String.Empty;
        private string m_SelectedColonia = String.Empty;
        /// <summary>
        /// ClearDataInView sets this to false and a successful lookup sets it back to true, so the
        /// neighborhood picker stays off until a postal code has been checked.
        /// </summary>
        private bool m_IsEnabledColonia = true;

        private string m_Titulo = String.Empty;

        public CambiaClinica1PageViewModel(INavigation navigation)
        {
            #region Send Firebase Analytics
            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("Alta_de_Clinica_1");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Alta_Cambio_Clinica_1", "Page");

            var items = new Dictionary<string, object>
            {
                {ParameterName.ItemId, 10},
                {ParameterName.ItemName, "Alta_Cambio_Clinica_1" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, items);
            #endregion
            Setup(navigation);
            // The home page is pushed before GarbagePageCollector removes the earlier pages, so
            // the stack never goes empty while it is cleared.
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            VerificarCommand = new Command(async () =>
            {
                if (!string.IsNullOrEmpty(CodigoPostal))
                {
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    // A code is rejected if it has fewer than five characters, contains a dot, or
                    // is "00000". For example, "1234" and "12.45" are both rejected. Longer codes
                    // are not rejected by this check.
                    if (CodigoPostal.Length < 5 || CodigoPostal.Contains(".") || CodigoPostal == "00000")
                    {
                        ClearDataInView();
                        await Utils.ShowMessageAsync("Introduce un código postal válido.");
                    }
                    else
                    {
                        IsRunning = true;

                        try
                        {
                        // The continuation runs on the captured UI context because it assigns
                        // bound properties. Unwrap makes the await wait for the async lambda
                        // itself, not just for its start. If GetColoniasAsync faults, reading
                        // Result throws inside the lambda, and that exception surfaces through
                        // Unwrap into the catch below.
                        await ServiceClient.GetColoniasAsync(CodigoPostal).ContinueWith(async (respuesta) =>
                        {
                            if (respuesta.Result.status)
                            {
                                m_ColoniasItems = respuesta.Result.respuesta.items;
                                var coloniasItems = new List<PickerItem>();

                                // Each neighborhood becomes a picker item keyed by cveColonia.
                                // Because the two lists keep the same order, index 0 in Colonias
                                // matches m_ColoniasItems[0].
                                foreach (var item in m_ColoniasItems)
                                {
                                    coloniasItems.Add(new PickerItem(item.cveColonia, item.descripcion));
                                }

                                Colonias = coloniasItems;

                                if (Colonias.Count == 0)
                                {
                                    IsRunning = false;
                                    await Utils.ShowMessageAsync("No hay colonias disponibles.");
                                }
                                else
                                {
                                    IsEnabledColonia = true;
                                    // Municipalities are requested for the state of the first
                                    // neighborhood only. All neighborhoods returned for one postal
                                    // code are treated as sharing that state.
                                    await ServiceClient.GetMunicipiosAsync(m_ColoniasItems[0].cveEstado).ContinueWith((respuesta) =>
                                    {
                                        if (respuesta.Result.status)
                                        {
                                            List<PickerItem> items = new List<PickerItem>();
                                            foreach (var item in respuesta.Result.respuesta.items)
                                            {
                                                items.Add(new PickerItem(item.cveMunicipio, item.descripcion));
                                            }
                                            // Municipios must be filled before
                                            // SelectedColoniaClave is set on the next line. That
                                            // setter's handler looks the municipality key up in
                                            // Municipios, and with an empty list the key would
                                            // come out null.
                                            Municipios = items;
                                            // Preselects the first neighborhood. For example, if
                                            // the first record has cveColonia "A", cveEstado "E"
                                            // and cveMunicipio "M", OnColoniaIdChanged sets
                                            // SelectedEstadoClave to "E" and
                                            // SelectedMunicipioClave to "M", provided those keys
                                            // are in Estados and Municipios.
                                            SelectedColoniaClave = m_ColoniasItems[0].cveColonia;
                                            IsRunning = false;
                                        }
                                        else
                                        {
                                            IsRunning = false;
                                        } // error 
                                    });
                                }

                            }
                            else
                            {
                                // On a failed service status, the pickers are reset and the
                                // service's own description is shown to the user.
                                ClearDataInView();
                                IsRunning = false;
                                await Utils.ShowMessageAsync(respuesta.Result.respuesta.descripcion);
                            }
                        }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
                        }
                        catch (Exception)
                        {
                            IsRunning = false;
                            await Utils.ShowMessageAsync("Se presentó un problema al consultar la información del servicio.");
                        }
                    }
                    // Runs after the lookup, after a failure, and after the invalid-code message,
                    // so the page never stays in the processing state. It is skipped only when the
                    // postal code is empty.
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                else
                {
                    await Utils.ShowMessageAsync("Es necesario capturar un código postal.");
                }
            });

            // The interior number is the only optional field; every key and the remaining text
            // fields must be non-empty.
            NextPageCommand = new Command(async () =>
            {
                // validate inputs
                if (string.IsNullOrEmpty(SelectedEstadoClave) || string.IsNullOrEmpty(SelectedMunicipioClave) ||
                    string.IsNullOrEmpty(SelectedColoniaClave) || string.IsNullOrEmpty(CodigoPostal) ||
                    string.IsNullOrEmpty(NoExterior) || string.IsNullOrEmpty(Calle))
                {
                    await Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }
                SetPageState(AppEnumerators.PageStateEnum.Processing);

                _appModel.InfoAltaCambioUMF.cveEstado = SelectedEstadoClave;
                _appModel.InfoAltaCambioUMF.cveMunicipio = SelectedMunicipioClave;
                _appModel.InfoAltaCambioUMF.cveColonia = SelectedColoniaClave;
                _appModel.InfoAltaCambioUMF.cp = CodigoPostal;
                _appModel.InfoAltaCambioUMF.numExterior = NoExterior;
                // An empty interior number is stored as "SN".
                _appModel.InfoAltaCambioUMF.numInterior = string.IsNullOrEmpty(NoInterior) ? "SN" : NoInterior;
                _appModel.InfoAltaCambioUMF.calle = Calle;
                // The email comes from the session, and the name, sex and birth date come from the
                // saved person response. Both must already be in the AppModel read by Setup.
                _appModel.InfoAltaCambioUMF.correo = _appModel.InfoSesion.Correo;
                _appModel.InfoAltaCambioUMF.primerApellido = _appModel.RespuestaPersona.respuesta.persona.primerApellido;
                _appModel.InfoAltaCambioUMF.segundoApellido = _appModel.RespuestaPersona.respuesta.persona.segundoApellido;
                _appModel.InfoAltaCambioUMF.nombre = _appModel.RespuestaPersona.respuesta.persona.nombre;
                _appModel.InfoAltaCambioUMF.sexo = _appModel.RespuestaPersona.respuesta.persona.sexo;
                _appModel.InfoAltaCambioUMF.fecnac = _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento;

                // Saving happens before navigation because CambiaClinica2PageViewModel builds its
                // request from the copy it reads out of local storage.
                _localStorage.SaveLocalData(_appModel);
                await _navigation.PushAsync(new CambiaClinica2Page());
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
        }

        /// <summary>
        /// Resets the postal-code-dependent pickers. The neighborhood list is left holding one
        /// "[INIT]" item with a blank label. OnColoniaIdChanged ignores "[INIT]", so selecting it
        /// does not derive a state or municipality.
        /// </summary>
        private void ClearDataInView()
        {
            SelectedEstadoClave = "[INIT]";
            List<PickerItem> colonias = new List<PickerItem>();
            colonias.Add(new PickerItem("[INIT]", " "));
            Colonias = colonias;
            SelectedColoniaClave = "[INIT]";
            m_ColoniasItems = new List<ItemsNeighborhoods>();
            IsEnabledColonia = false;
            Municipios = new List<PickerItem>();
        }
        #endregion


        /// <summary>
        /// The constructor does not wait for this method. Everything before the first await,
        /// including loading _appModel, finishes before the commands are created, but Estados is
        /// only filled once GetEstadosAsync completes.
        /// </summary>
        async void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            List<PickerItem> colonias = new List<PickerItem>();
            colonias.Add(new PickerItem("[INIT]", " "));
            Colonias = colonias;
            SelectedColoniaClave = "[INIT]";

            // Only the two listed login modes set a title; any other mode leaves Titulo empty.
            switch (_appModel.InfoAltaCambioUMF.modoLogin)
            {
                case AppEnumerators.ModoLogin.AltaCambioClinica:
                    Titulo = "Alta / Cambio de clínica";
                    break;
                case AppEnumerators.ModoLogin.ObtenConsultaNSS:
                    Titulo = "Obtén o consulta NSS";
                    break;
                default:
                    break;
            }

            await ServiceClient.GetEstadosAsync().ContinueWith((respuesta) =>
            {
                if (respuesta.Result.status)
                {
                    var lista = new List<PickerItem>();
                    // The state list starts with an "[INIT]" placeholder with a blank label,
                    // followed by one item per state keyed by cveEstado.
                    lista.Add(new PickerItem("[INIT]", " "));
                    foreach (var item in respuesta.Result.respuesta.items)
                    {
                        lista.Add(new PickerItem(item.cveEstado, item.descripcion));
                    }
                    Estados = lista;
                }
                else
                {
                    Utils.ShowMessageAsync("Se presentó un problema al consultar la información del servicio.");
                }
            });
        }

        #region Bindings

        /// <summary>
        /// Every change to the postal code runs ClearDataInView before the change is announced.
        /// This drops any neighborhoods, municipalities and selections loaded for an earlier code,
        /// so a new code must be checked again.
        /// </summary>
        public string CodigoPostal { get { return m_CodigoPostal; } set { m_CodigoPostal = value; ClearDataInView(); OnPropertyChanged("CodigoPostal"); } }
        public string Calle { get { return m_Calle; } set { m_Calle = value; OnPropertyChanged("Calle"); } }

        public bool IsRunning { get { return m_IsRunning; } set { m_IsRunning = value; OnPropertyChanged("IsRunning"); } }
        public string NoExterior { get { return m_NoExterior; } set { m_NoExterior = value; OnPropertyChanged("NoExterior"); } }
        public string NoInterior { get { return m_NoInterior; } set { m_NoInterior = value; OnPropertyChanged("NoInterior"); } }

        public List<PickerItem> Estados { get { return m_Estados; } set { m_Estados = value; OnPropertyChanged("Estados"); } }
        public string SelectedEstado { get { return m_SelectedEstado; } set { m_SelectedEstado = value; OnPropertyChanged("SelectedEstado"); } }
        /// <summary>
        /// OnEstadoIdChanged runs before the change notification. It has no body, so setting the
        /// key only raises the notification.
        /// </summary>
        public string SelectedEstadoClave { get { return m_SelectedEstadoClave; } set { m_SelectedEstadoClave = value; OnEstadoIdChanged(); OnPropertyChanged("SelectedEstadoClave"); } }

        public List<PickerItem> Colonias { get { return m_Colonias; } set { m_Colonias = value; OnPropertyChanged("Colonias"); } }
        public string SelectedColonia { get { return m_SelectedColonia; } set { m_SelectedColonia = value; OnPropertyChanged("SelectedColonia"); } }
        /// <summary>
        /// OnColoniaIdChanged runs before the notification. Setting this key can therefore also set
        /// SelectedColonia, SelectedEstadoClave and SelectedMunicipioClave.
        /// </summary>
        public string SelectedColoniaClave { get { return m_SelectedColoniaClave; } set { m_SelectedColoniaClave = value; OnColoniaIdChanged(); OnPropertyChanged("SelectedColoniaClave"); } }
        public bool IsEnabledColonia { get { return m_IsEnabledColonia; } set { m_IsEnabledColonia = value; OnPropertyChanged("IsEnabledColonia"); } }

        public List<PickerItem> Municipios { get { return m_Municipios; } set { m_Municipios = value; OnPropertyChanged("Municipios"); } }
        public string SelectedMunicipio { get { return m_SelectedMunicipio; } set { m_SelectedMunicipio = value; OnPropertyChanged("SelectedMunicipio"); } }
        public string SelectedMunicipioClave { get { return m_SelectedMunicipioClave; } set { m_SelectedMunicipioClave = value; OnMunicipioIdChanged(); OnPropertyChanged("SelectedMunicipioClave"); } }

        public string Titulo { get { return m_Titulo; } set { m_Titulo = value; OnPropertyChanged("Titulo"); } }
    #endregion

        #region Events for Binding
        void OnEstadoIdChanged()
        {
        }

        /// <summary>
        /// Derives the neighborhood name, the state key and the municipality key from the chosen
        /// neighborhood. Empty, null and "[INIT]" keys are ignored. The state and municipality keys
        /// are taken from the matching m_ColoniasItems record and kept only if Estados or
        /// Municipios contains them; otherwise the "?." lookups set them to null.
        /// </summary>
        void OnColoniaIdChanged()
        {
            if(SelectedColoniaClave != null && SelectedColoniaClave != "" && SelectedColoniaClave != "[INIT]")
            {
                var coloniaSeleccionado = Colonias.Find(x => x.Id == SelectedColoniaClave);
                SelectedColonia = coloniaSeleccionado.Name;

                // Picker items carry only an id and a name, so the raw record is searched again to
                // get the state key.
                var estadoClave = m_ColoniasItems.Find(x => x.cveColonia == SelectedColoniaClave)?.cveEstado;
                var estadoSeleccionado = Estados.Find(x => x.Id == estadoClave);
                SelectedEstadoClave = estadoSeleccionado?.Id;

                var municipioClave = m_ColoniasItems.Find(x => x.cveColonia == SelectedColoniaClave)?.cveMunicipio;
                var municpioSelecciondo = Municipios.Find(x => x.Id == municipioClave);
                SelectedMunicipioClave = municpioSelecciondo?.Id;
            }
        }

        void OnMunicipioIdChanged()
        {
        }
        #endregion
    }
}
