/*
 * Runs the second step of the clinic change. It reads the address saved by the first step from
 * local storage, requests the available clinics (UMFs) for that address, NSS and parentesco, and
 * lists them. Choosing a clinic by index finds its Building record and lists its turnos, and
 * choosing a turno by index picks the matching Turno from that Building. _selectedUMF and
 * _selectedTurno hold these choices, so a clinic must be chosen before a turno. ContinueCommand
 * checks both, writes the clinic name, address and consultorio id into the AppModel, saves it and
 * opens the third page.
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
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.AltaCambioUMF
{
    /// <summary>
    /// Clase <see cref="CambiaClinica2PageViewModel" />
    /// </summary>
    public class CambiaClinica2PageViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;
        /// <summary>
        /// The full clinic records returned by the service. ItemsUMF is built from them in the same
        /// order, and SelectedUMFIndex searches them by id.
        /// </summary>
        List<Building> _settlementsResponse;
        List<PickerItem> _itemsUMF;
        Building _selectedUMF;
        int _selectedUMFIndex;
        List<PickerItem> _itemsTurnos;
        Turno _selectedTurno;
        int _selectedTurnoIndex;

        /// <summary>
        /// Ejecución HomePageCommand
        /// </summary>
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Recibe o asigna ItemsUMF
        /// </summary>
        public List<PickerItem> ItemsUMF
        {
            get
            {
                return _itemsUMF;
            }
            set
            {
                _itemsUMF = value;
                // HasItemsUMF is computed from ItemsUMF, so its change is raised here as well.
                OnPropertyChanged("ItemsUMF");
                OnPropertyChanged("HasItemsUMF");
            }
        }
        /// <summary>
        /// Recibe o asigna SelectedUMFIndex
        /// </summary>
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
                // An index of -1 means no selection and clears _selectedUMF. Any other index is
                // turned into an Id through ItemsUMF, and SingleOrDefault then finds the Building
                // with that id.
                if (_selectedUMFIndex >= 0)
                {
                    var umfId = ItemsUMF[_selectedUMFIndex].Id;
                    _selectedUMF = _settlementsResponse.Where(item => item.id == umfId).SingleOrDefault();

                    if (_selectedUMF.turnos != null)
                    {
                        // Each turno label joins consultorio and descripcion with a dash. For
                        // example, consultorio "3" and descripcion "Matutino" give "3-Matutino".
                        // The item id is idTurno.
                        ItemsTurnos = _selectedUMF.turnos.Select(item => new PickerItem(item.idTurno, item.consultorio + "-" + item.descripcion)).ToList();
                    }
                    else
                    {
                        ItemsTurnos = null;
                        Utils.ShowMessageAsync("No hay consultorios. Seleccione otra UMF.");
                    }

                    // Resetting the turno index clears _selectedTurno, so a turno chosen for the
                    // previous clinic cannot be carried over.
                    SelectedTurnoIndex = -1;
                }
                else
                {
                    _selectedUMF = null;
                }
            }
        }
        /// <summary>
        /// Recibe o asigna ItemsTurnos
        /// </summary>
        public List<PickerItem> ItemsTurnos
        {
            get
            {
                return _itemsTurnos;
            }
            set
            {
                _itemsTurnos = value;
                OnPropertyChanged("ItemsTurnos");
                OnPropertyChanged("HasItemsTurnos");
            }
        }
        /// <summary>
        /// Recibe o asigna SelectedTurnoIndex
        /// </summary>
        public int SelectedTurnoIndex
        {
            get
            {
                return _selectedTurnoIndex;
            }
            set
            {
                _selectedTurnoIndex = value;

                // The index maps straight into _selectedUMF.turnos, because ItemsTurnos was built
                // from that list in the same order. An index of -1, or one past the end, leaves no
                // turno selected. This reads _selectedUMF, so a clinic must be chosen first.
                if (_selectedUMF.turnos != null && _selectedTurnoIndex != -1 && _selectedUMF.turnos.Count > _selectedTurnoIndex)
                {
                    _selectedTurno = _selectedUMF.turnos[_selectedTurnoIndex];
                }
                else
                {
                    _selectedTurno = null;
                }

                OnPropertyChanged("SelectedTurnoIndex");
            }
        }

        /// <summary>
        /// Ejecución ContinueCommand
        /// </summary>
        public ICommand ContinueCommand { get; set; }

        /// <summary>
        /// Recibe ItemsUMF
        /// </summary>
        public bool HasItemsUMF
        {
            get
            {
                // False both when ItemsUMF is null, as it stays when the service returns no
                // clinics, and when the list is empty.
                return ItemsUMF != null && ItemsUMF.Count > 0;
            }
        }

        /// <summary>
        /// Recibe ItemsTurnos
        /// </summary>
        public bool HasItemsTurnos
        {
            get
            {
                return ItemsTurnos != null && ItemsTurnos.Count > 0;
            }
        }
        public CambiaClinica2PageViewModel(INavigation navigation)
        {
            #region Send Firebase Analytics
            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("Cambio_de_Clinica_2");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Cambio_de_Clinica_2", "Page");

            var items = new Dictionary<string, object>
            {
                {ParameterName.ItemId, 13},
                {ParameterName.ItemName, "Cambio_de_Clinica_2" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, items);
            #endregion
            Setup(navigation);
        }

        /// <summary>
        /// The commands are created before the first await. They therefore exist once the
        /// constructor returns, while the clinic list arrives later.
        /// </summary>
        async void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            ContinueCommand = new Command(ContinueCommandAction);

            // Every request parameter comes from the AppModel saved by the first step, except the
            // NSS, which comes from the session data.
            var cp = _appModel.InfoAltaCambioUMF.cp;
            var settlement = _appModel.InfoAltaCambioUMF.cveColonia;
            var municip = _appModel.InfoAltaCambioUMF.cveMunicipio;
            var state = _appModel.InfoAltaCambioUMF.cveEstado;
            var nss = _appModel.InfoSesion.NSS;
            var parentesco = _appModel.InfoAltaCambioUMF.idParentesco;
            var errorMessage = "Esta UMF no cuenta con consultorios disponibles.";


            _settlementsResponse = await ServiceClient.GetUMFSettlements(cp, settlement, municip, state, nss, parentesco);

            // With no clinics, ItemsUMF stays null and only the message is shown.
            if (_settlementsResponse.Count > 0)
            {
                ItemsUMF = _settlementsResponse.Select(item => new PickerItem(item.id, item.nombre)).ToList();
            }
            else
            {
                Utils.ShowMessageAsync(errorMessage);
            }
        }

        private void ContinueCommandAction(object sender)
        {
            // The AppModel is read again from storage, so the selections are written into the
            // latest saved copy, not the one loaded in Setup.
            _appModel = _localStorage.ReadLocalData();

            if (_selectedUMF == null)
            {
                Utils.ShowMessageAsync("Selecciona una clínica para continuar.");
                return;
            }

            if (_selectedTurno == null)
            {
                Utils.ShowMessageAsync("Debes elegir un turno.");
                return;
            }

            _appModel.InfoAltaCambioUMF.UMFNuevaNombre = _selectedUMF.nombre;
            _appModel.InfoAltaCambioUMF.UMFNuevaDireccion = _selectedUMF.direccion;
            // The consultorio id saved for the next step is idUmfConsultorioTurnoMedico from the
            // chosen Turno, not the idTurno shown as the picker item id.
            _appModel.InfoAltaCambioUMF.idConsultorio = _selectedTurno.idUmfConsultorioTurnoMedico;

            _localStorage.SaveLocalData(_appModel);
            _navigation.PushAsync(new CambiaClinica3Page());
        }
    }
}
