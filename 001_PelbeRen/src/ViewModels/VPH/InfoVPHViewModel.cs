/*
 * Checks an NSS entered for the VPH service. The NSS setter enables the continue button only for
 * plausible numbers, and ContinuarCommand sends the NSS to ServiceClient.ValidaNSSVPH. A result of
 * 0 stores a new ResultadosVPH with the NSS and validation, shows the service message, opens
 * VPHMenuPage and clears the entry. Any other result only shows the message. The page is in
 * Processing while the call runs and in Waiting afterwards, errors included.
 */
using System;
//Forms
using Xamarin.Forms;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Entities;
using PelbeRen.Pages.MainMenu;
using PelbeRen.Pages.VPH;
using System.Windows.Input;

namespace PelbeRen.ViewModels.VPH
{
    public class InfoVPHViewModel : ObservableObject
    {
        #region *** PROPIEDADES ***
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        public ICommand ContinuarCommand { get; set; }

        private string _nss = string.Empty;
        bool _enableContinuar;
        #region *** NSS ***
        public string NSS
        {
            get { return _nss; }
            set
            {
                _nss = value;
                OnPropertyChanged("NSS");
                // The button stays disabled below 11 characters or when eleven zeros appear. For
                // example, "1234567890" and "00000000000" disable it, while "12345678901" enables
                // it.
                if (NSS.Length < 11 || NSS.Contains("00000000000"))
                {
                    enableContinuar = false;
                }
                else
                {
                    enableContinuar = true;
                }
            }
        }
        public bool enableContinuar
        {
            get { return _enableContinuar; }
            set { _enableContinuar = value; OnPropertyChanged("enableContinuar"); }
        }
        #endregion

        #endregion

        #region *** CONSTRUCTOR ***


        public InfoVPHViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Detección VPH");

            Setup(navigation);
        }

        #endregion

        #region *** EVENTOS ***

        /// <summary>
        /// Descripción de Setup para la clase InfoVPH.cs
        /// Aqui se definen los datos cuando carga la ventana, como eventos, conexiones etc.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            #region *** SERVICIO ***
            // Processing and Waiting bracket the synchronous setup, so the page ends in Waiting.
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            #endregion

            #region *** COMMAND DEFINITIONS ***

            ContinuarCommand = new Command(() =>
            {
                // ContinuarVPH is async void, so the command returns at once; ContinuarVPH sets
                // Waiting itself when it ends.
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                ContinuarVPH();
            });

            #endregion
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        private async void ContinuarVPH()
        {
            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // An empty NSS skips the service and shows the incorrect-NSS message.
                if (!String.IsNullOrEmpty(NSS))
                {
                    Entities.ValidacionVPH validacionVPH = await ServiceClient.ValidaNSSVPH(NSS);
                    // Built with an empty result list and an empty detail object, so the stored
                    // ResultadosVPH has non-null parts.
                    Entities.ResultadosVPH resultadosVPH = new ResultadosVPH();
                    resultadosVPH.validacionVPH = new ValidacionVPH();
                    resultadosVPH.resultadosVPH = new System.Collections.Generic.List<VPHResultados>();
                    resultadosVPH.detalleResultadoVPH = new VPHDetalleResultado();
                    // Codificación de errores
                    if (validacionVPH.resultado == 0)
                    {
                        resultadosVPH.NSS = NSS;
                        resultadosVPH.validacionVPH = validacionVPH;
                        _appModel.resultadosVPH = resultadosVPH;
                        _localStorage.SaveLocalData(_appModel);
                        Utils.ShowMessageAsync(validacionVPH.resultadoStr);
                        await _navigation.PushAsync(new VPHMenuPage());
                        // Clearing NSS after the push also disables the continue button through
                        // the setter.
                        NSS = string.Empty;
                    }else
                    {
                        Utils.ShowMessageAsync(validacionVPH.resultadoStr);
                    }
                }else{
                    Utils.ShowMessageAsync("El NSS que proporcionaste no es correcto. Por favor verifica.");
                }
            }
            catch(Exception ex)
            {
                String message = ex.Message;
                // Any exception, from the service call or from navigation, shows the same
                // slow-server message.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }
        #endregion
    }
}
