/*
 * Drives the confirmation step of a clinic registration or change. It loads the saved AppModel and
 * shows the chosen clinic along with the session's CURP and name. On accept, it submits the
 * request to the service. InfoAltaCambioUMF.tipoTramite decides which request is sent. On success,
 * the current clinic is refreshed from the server, the model is saved to local storage and
 * CambiaClinicaResultadoPage is pushed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using Acr.UserDialogs;
using PelbeRen.Pages.AltaCambioUMF;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.ViewModels.AltaCambioUMF
{
    public class CambiaClinica3PageViewModel : ObservableObject
    {
        INavigation _navigation;
        ILocalStorage _localStorage;
        private AppModel _appModel;

        /// <summary>
        /// Setup runs inside the constructor and overwrites this and DatosConsultorio with the
        /// stored clinic name and address, so these initial strings are replaced before the object
        /// is returned.
        /// </summary>
        string _nombreConsultorio = "Consultorio de prueba";
        public string NombreConsultorio
        {
            get => _nombreConsultorio;
            set
            {
                _nombreConsultorio = value;
                OnPropertyChanged(nameof(NombreConsultorio));
            }
        }

        string _datosConsultorio = "Datos del consultorio";
        public string DatosConsultorio
        {
            get => _datosConsultorio;
            set
            {
                _datosConsultorio = value;
                OnPropertyChanged(nameof(DatosConsultorio));
            }
        }

        private string m_CURP = string.Empty;
        public string CURP
        {
            get => m_CURP;
            set
            {
                m_CURP = value;
                OnPropertyChanged(nameof(CURP));
            }
        }
        private string m_PersonaNombre = string.Empty;
        public string PersonaNombre
        {
            get => m_PersonaNombre;
            set
            {
                m_PersonaNombre = value;
                OnPropertyChanged(nameof(PersonaNombre));
            }
        }
        #region Commands
        public ICommand AcceptCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Records the screen view through IAnalyticsService, which is skipped when no
        /// implementation is registered, and through Firebase, then runs Setup.
        /// </summary>
        public CambiaClinica3PageViewModel(INavigation navigation)
        {
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("Cambio_de_Clinica_3");
            CrossFirebaseAnalytics.Current.SetCurrentScreen($"Cambio_de_Clinica_3", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 14,
                [ParameterName.ItemName] = "Cambio_de_Clinica_3"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            Setup(navigation);
        }
        #endregion

        #region HelperMethods
        private void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // The clinic name and address are the ones chosen earlier in the flow and kept in
            // InfoAltaCambioUMF, while CURP and name come from the session.
            NombreConsultorio = _appModel.InfoAltaCambioUMF.UMFNuevaNombre;
            DatosConsultorio = _appModel.InfoAltaCambioUMF.UMFNuevaDireccion;
            CURP = _appModel.InfoSesion.CURP;
            PersonaNombre = _appModel.InfoSesion.PersonaNombre;
            // After HomePage is pushed, the navigation object given to the constructor is handed
            // to GarbagePageCollector.RemoveAllPages.
            HomePageCommand = new Command(async () => { await _navigation.PushAsync(new HomePage()); ; GarbagePageCollector.RemoveAllPages(navigation); });
            CancelCommand = new Command(CancelCommandAction);
            // Page state is Processing for the whole accept flow. On failure the server's error
            // description is shown and no navigation happens.
            AcceptCommand = new Command(async () =>
            {
                SetPageState(PageStateEnum.Processing);
                RespuestaAsignacionUMF respuestaServerAsigancion = null;
                string textoDespliega = String.Empty;
                // DSSIFAlta sends an assignment and ActualizarUMF sends an update. Both replies
                // carry the folio that goes into the message text.
                switch (_appModel.InfoAltaCambioUMF.tipoTramite)
                {
                    case (int)OperationEnum.DSSIFAlta:
                        respuestaServerAsigancion = await ServiceClient.AsignacionUMFAsync(_appModel.InfoAltaCambioUMF);
                        textoDespliega = $"El folio de Alta de la clínica es: {respuestaServerAsigancion.respuesta.folio}";
                        break;
                    case (int)OperationEnum.ActualizarUMF:
                        respuestaServerAsigancion = await ServiceClient.ActualizarUMFAsync(_appModel.InfoAltaCambioUMF);
                        textoDespliega = $"El folio de Cambio de la clínica es: {respuestaServerAsigancion.respuesta.folio}";
                        break;
                    default:
                        break;
                }

                if (respuestaServerAsigancion.status)
                {
                    /* Actualizamos consultorio para la página posterior */
                    RespuestaUMFActual respuestaUMFActual = await ServiceClient.GetUMFActualAsync(_appModel.InfoSesion.NSS);
                    // The clinic the server now holds for the NSS replaces the locally chosen name
                    // and address. The save must come before the push, because
                    // CambiaClinicaResultadoPageViewModel reads its AppModel back from local
                    // storage.
                    if (respuestaUMFActual.status)
                    {
                        _appModel.InfoAltaCambioUMF.UMFNuevaNombre = respuestaUMFActual.respuesta.inmuebles.nombre;
                        _appModel.InfoAltaCambioUMF.UMFNuevaDireccion = respuestaUMFActual.respuesta.inmuebles.domicilio;
                        _localStorage.SaveLocalData(_appModel);
                    }
                    Utils.ShowMessageAsync(textoDespliega);
                    // modoLogin from the stored request selects which result layout the next page
                    // fills.
                    await _navigation.PushAsync(new CambiaClinicaResultadoPage(_appModel.InfoAltaCambioUMF.modoLogin));
                }
                else
                {
                    Utils.ShowMessageAsync(respuestaServerAsigancion.respuesta.descripcionError);
                }
                // Reached after both the accepted and the rejected outcome, so the page returns to
                // Waiting in either case.
                SetPageState(PageStateEnum.Waiting);

            });
        }
        #endregion
        #region Command Functions
        void CancelCommandAction(object sender)
        {
        }
        #endregion
    }
}
