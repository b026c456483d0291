/*
 * Loads the entity list, then fetches the member's last location by CURP and keeps it in
 * _datosLocalizacion, which both loaders read to choose that entity and, once its municipalities
 * arrive, that municipality. Choosing an entity clears the municipality and starts a new
 * municipality load. Choosing a municipality shows the continue button. Continuar checks both
 * choices, asks the server for a record id, then finds or adds the member's InfoViolencia in the
 * stored AppModel, resets it, saves the model and pushes the questionnaire page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages.NuevoViolenciaFamiliar;
using PelbeRen.Pages.ViolenciaFamiliar;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.NuevoViolenciaFamiliar
{
    /// <summary>
    /// First step of the detection questionnaire: the member picks the entity and the municipality
    /// where they are. Continuar opens a questionnaire record on the server, keeps the location
    /// with it on the device and goes on to the questions.
    /// </summary>
    public class ViolenciaEntidadesViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        /// <summary>
        /// Read once in the constructor. Continuar changes it in place and writes the whole model
        /// back.
        /// </summary>
        private AppModel _appModel;
        private INavigation _navigation;

        private string URL_ENTIDADES = AppConstants.Url("https://directorio.example/msv-evaluacion-directorio/v1/directorio/entidadesConCentrosVictimas");
        /// <summary>
        /// CargarLocalidades appends the entity id to this base, so entity 9 is requested as this
        /// string followed by 9.
        /// </summary>
        private string URL_LOCALIDADES = AppConstants.Url("https://directorio.example/msv-evaluacion-directorio/v1/directorio/localidades/");

        /// <summary>
        /// Location of the member's last questionnaire, chosen again once its lists have loaded.
        /// </summary>
        private DatosLocalizacion _datosLocalizacion;

        public ICommand ContinuarCommand { get; set; }

        /// <summary>
        /// CargarEntidades is async void and not awaited, so the constructor returns before any
        /// list arrives. The bindings see the data later through OnPropertyChanged.
        /// </summary>
        public ViolenciaEntidadesViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            ContinuarCommand = new Command(async () => await Continuar());

            CargarEntidades();
        }

        private List<PickerItem> _itemsEntidades = new List<PickerItem>();
        public List<PickerItem> ItemsEntidades
        {
            get { return _itemsEntidades; }
            set
            {
                _itemsEntidades = value;
                OnPropertyChanged("ItemsEntidades");
            }
        }

        private List<PickerItem> _itemsLocalidades = new List<PickerItem>();
        public List<PickerItem> ItemsLocalidades
        {
            get { return _itemsLocalidades; }
            set
            {
                _itemsLocalidades = value;
                OnPropertyChanged("ItemsLocalidades");
            }
        }

        /// <summary>
        /// Starts at -1, meaning no row is chosen. The same holds for selectedLocalidades.
        /// </summary>
        private int _selectedEntidades = -1;
        public int selectedEntidades
        {
            get { return _selectedEntidades; }
            set
            {
                _selectedEntidades = value;
                OnPropertyChanged("selectedEntidades");
            }
        }

        private int _selectedLocalidades = -1;
        public int selectedLocalidades
        {
            get { return _selectedLocalidades; }
            set
            {
                _selectedLocalidades = value;
                OnPropertyChanged("selectedLocalidades");
            }
        }

        /// <summary>
        /// Id of the chosen entity. Each new entity reloads the municipalities and clears the
        /// municipality chosen before.
        /// </summary>
        private string _selectItemEntidad;
        public string selectItemEntidad
        {
            get { return _selectItemEntidad; }
            set
            {
                // The comparison is taken before assigning, so setting the same id again neither
                // clears the municipality nor fetches the list again.
                bool cambio = _selectItemEntidad != value;
                _selectItemEntidad = value;
                OnPropertyChanged("selectItemEntidad");

                if (cambio)
                {
                    // Clearing first also hides the button through the municipality setter, so
                    // Continuar can't pair a municipality with a different entity.
                    selectItemLocalidad = null;
                    CargarLocalidades(value);
                }
            }
        }

        /// <summary>
        /// Id of the chosen municipality. The continue button shows once there is one.
        /// </summary>
        private string _selectItemLocalidad;
        public string selectItemLocalidad
        {
            get { return _selectItemLocalidad; }
            set
            {
                _selectItemLocalidad = value;
                OnPropertyChanged("selectItemLocalidad");
                // Both null and empty hide the button.
                visibleButton = !string.IsNullOrEmpty(value);
            }
        }

        private bool _visibleLocalidad;
        public bool visibleLocalidad
        {
            get { return _visibleLocalidad; }
            set
            {
                _visibleLocalidad = value;
                OnPropertyChanged("visibleLocalidad");
            }
        }

        private bool _visibleButton;
        public bool visibleButton
        {
            get { return _visibleButton; }
            set
            {
                _visibleButton = value;
                OnPropertyChanged("visibleButton");
            }
        }

        /// <summary>
        /// Loads the entities, then chooses the entity of the member's last questionnaire when the
        /// service knows one.
        /// </summary>
        private async void CargarEntidades()
        {
            // Processing covers both calls. Waiting is restored after the try block whether the
            // calls succeed or fail.
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            try
            {
                var entidades = await new Hepers.HttpHelper<EntidadFederativaModel>().GetArrayAsync(URL_ENTIDADES);

                if (entidades != null)
                {
                    // Ids become strings so they can be compared with PickerItem.Id and
                    // selectItemEntidad. For example, idEntidad 9 becomes "9".
                    ItemsEntidades = entidades.Select(x => new PickerItem(x.idEntidad.ToString(), x.nombreEntidad)).ToList();
                }

                // This is fetched after the list so the check below sees the loaded items. It is
                // stored in the field so CargarLocalidades can restore the municipality.
                _datosLocalizacion = await ServiceClient.ObtenerDatosLocalizacion(_appModel.InfoSesion.CURP);

                // The saved entity is chosen only if it appears in the list. If the list came back
                // null, ItemsEntidades stays empty and nothing is chosen.
                if (_datosLocalizacion != null && ItemsEntidades.Any(x => x.Id == _datosLocalizacion.idEntidad.ToString()))
                {
                    // Going through the setter starts CargarLocalidades for this entity.
                    selectItemEntidad = _datosLocalizacion.idEntidad.ToString();
                }
            }
            catch (Exception ex)
            {
                var e = ex.Message;
            }
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Loads the municipalities of the entity; a failed load leaves the list empty.
        /// </summary>
        private async void CargarLocalidades(string idEntidad)
        {
            // The old list is cleared before awaiting, so the previous entity's municipalities
            // never show while the load runs or after it fails.
            ItemsLocalidades = new List<PickerItem>();
            visibleLocalidad = false;

            // An empty id comes from clearing the entity. The list stays empty and hidden.
            if (string.IsNullOrEmpty(idEntidad))
            {
                return;
            }

            try
            {
                var localidades = await new Hepers.HttpHelper<LocalidadModel>().GetArrayAsync(URL_LOCALIDADES + idEntidad);

                // An answer for an entity that is no longer the chosen one is dropped.
                if (localidades != null && idEntidad == selectItemEntidad)
                {
                    ItemsLocalidades = localidades.Select(x => new PickerItem(x.idMunicipio.ToString(), x.nombreMunicipio)).ToList();
                    visibleLocalidad = true;

                    // The saved municipality is restored only for its own entity. With a saved
                    // entity 9 and municipality 15, choosing 9 selects 15, while choosing 5 leaves
                    // the municipality empty.
                    if (_datosLocalizacion != null && _datosLocalizacion.idEntidad.ToString() == idEntidad
                        && ItemsLocalidades.Any(x => x.Id == _datosLocalizacion.idLocalidad.ToString()))
                    {
                        selectItemLocalidad = _datosLocalizacion.idLocalidad.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                var e = ex.Message;
            }
        }

        private async System.Threading.Tasks.Task Continuar()
        {
            // The entity is checked before the municipality, so only one message shows at a time.
            if (string.IsNullOrEmpty(selectItemEntidad))
            {
                Utils.ShowMessage("Selecciona la entidad federativa");
                return;
            }

            if (string.IsNullOrEmpty(selectItemLocalidad))
            {
                Utils.ShowMessage("Selecciona el municipio");
                return;
            }

            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);

                // The CURP both opens the server record and finds the member's local record.
                var curp = _appModel.InfoSesion.CURP;

                // The server opens the questionnaire record; its id ties the answers to it.
                var registro = await ServiceClient.IniciarEncuestaVF(curp);

                // Without a record id the answers can't be tied to anything. Waiting is reset by
                // hand because there is no finally block.
                if (registro == null || registro.idRegistroCuestionario == null)
                {
                    Utils.ShowMessage("Ocurrió un error interno al procesar los datos, intente nuevamente.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    return;
                }

                // There is one InfoViolencia per CURP. A repeat questionnaire reuses the entry and
                // overwrites it.
                var infoViolencia = _appModel.InfoViolencia.FirstOrDefault(x => x.curp == curp);
                if (infoViolencia == null)
                {
                    infoViolencia = new InfoViolencia() { curp = curp };
                    _appModel.InfoViolencia.Add(infoViolencia);
                }

                // Both ids were taken from these lists, so First finds them. If it did not, the
                // exception would land in the catch below.
                var entidad = ItemsEntidades.First(x => x.Id == selectItemEntidad);
                var localidad = ItemsLocalidades.First(x => x.Id == selectItemLocalidad);

                infoViolencia.idRegistroCuestionario = registro.idRegistroCuestionario;
                infoViolencia.idEstatus = registro.idEstatus;
                infoViolencia.fechaHora = registro.fechaHora;
                // Ids were built from ints with ToString, so parsing gives back the same numbers.
                infoViolencia.idEntidad = int.Parse(entidad.Id);
                infoViolencia.nombreEntidad = entidad.Name;
                infoViolencia.idLocalidad = int.Parse(localidad.Id);
                infoViolencia.nombreLocalidad = localidad.Name;
                // The location is stored twice: as int ids with names, and as string ids inside
                // Ubicacion.
                infoViolencia.ubicacion = new Ubicacion()
                {
                    idEntidad = entidad.Id,
                    nombreEntidad = entidad.Name,
                    idMunicipio = localidad.Id,
                    nombreMunicipio = localidad.Name
                };

                // A new record starts with no detection answers.
                infoViolencia.cuestionarioViolenciaPsicologica = new CuestionarioViolenciaPsicologica() { listRespuestaInDTO = new List<RespuestasDTO>() };
                infoViolencia.cuestionarioViolenciaFisica = new CuestionarioViolenciaFisica() { listRespuestaInDTO = new List<RespuestasDTO>() };
                infoViolencia.cuestionarioViolenciaSexual = new CuestionarioViolenciaSexual() { listRespuestaInDTO = new List<RespuestasDTO>() };
                // This is reset together with the answer lists, so the new record starts as
                // incomplete.
                infoViolencia.cuestionarioDeteccionCompleto = false;

                // The model is saved before navigating, so the new record is kept even if the push
                // throws.
                _localStorage.SaveLocalData(_appModel);

                await _navigation.PushAsync(new ViolenciaCuestionarioPage());

                // This runs after the push returns, so the state resets while this page sits under
                // the pushed one.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                // A failure in the server call, in parsing, in saving or in the push all shows
                // this generic message and restores Waiting.
                Utils.ShowMessage("Ocurrió un error interno al procesar los datos, intente nuevamente.");
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }
    }
}
