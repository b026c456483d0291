using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.RPCI;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.RPCI
{
    /// <summary>
    /// Report screen built from the report and session data already stored locally; it also lets
    /// the user download the PDF or have it e-mailed.
    /// </summary>
    public class ConsultaReporteRPCIViewModel : ObservableObject
    {
        #region VARIABLES
        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;
        public ICommand HomePageCommand { get; set; }
        public ICommand DescargarCommand { get; set; }
        public ICommand EnviarCommand { get; set; }
        #endregion
        #region Constructor
        public ConsultaReporteRPCIViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Consulta_Reporte_RPCI");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Consulta_Reporte_RPCI", "Page");

            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 86 },
                { ParameterName.ItemName, "Consulta_Reporte_RPCI" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            // Setup is async void and runs without being awaited, so the constructor returns
            // before it finishes and any exception it throws is not caught here.
            Setup(navigation);
        }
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
            DescargarCommand = new Command(async () =>
            {
                // Processing is set before opening the link and Waiting after it; a failure inside
                // the call skips the reset and leaves the page in Processing.
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // The PDF address is built from the session NSS, so downloading needs a signed-in
                // session with an NSS.
                var url = new Uri(Classes.AppConstants.Url("https://reports.example/msreci-reportes/api/reporte/pdf/") + _appModel.InfoSesion.NSS);

                // Android hands the link to the system launcher; other platforms open it in the
                // in-app browser with the given toolbar colors.
                if (Device.RuntimePlatform == Device.Android)
                    await Launcher.OpenAsync(url);
                else
                    await Browser.OpenAsync(url, new BrowserLaunchOptions
                    {
                        LaunchMode = BrowserLaunchMode.SystemPreferred,
                        TitleMode = BrowserTitleMode.Hide,
                        PreferredToolbarColor = Color.Black,
                        PreferredControlColor = Color.MediumBlue
                    });
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
            EnviarCommand = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                var res = await ServiceClient.EnviarCorreoRPCI(_appModel.InfoSesion.NSS);
                // An empty message counts as success; any text from the service is shown to the
                // user and the page stays put.
                if (string.IsNullOrEmpty(res.message))
                {
                    await navigation.PushAsync(new ConfirmacionRPCIPage("Confirmacion"));
                }
                else
                {
                    Utils.ShowMessage(res.message);
                }
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
          
            // Every report field is read in one block, so a missing report, missing origin data or
            // an empty labor list throws and switches the whole page to the fallback message.
            try
            {
                fecEmision = _appModel.RECIreporte.datosOriginacion.fechaEmisionReporte;
                txtNombre = _appModel.RECIreporte.nombre;
                txtApePat = _appModel.RECIreporte.apellidoPaterno;
                txtApeMat = _appModel.RECIreporte.apellidoMaterno;
                txtNSS = _appModel.RECIreporte.nss;
                txtCURP = _appModel.RECIreporte.curp;
                txtMesAno = _appModel.RECIreporte.datosOriginacion.mesOrigen + " " + _appModel.RECIreporte.datosOriginacion.anioOrigen;
                // Only the first labor record is shown; a report with none lands in the catch.
                txtPatron = _appModel.RECIreporte.informacionLaboral[0].razonSocial;
                txtRegistroPat = _appModel.RECIreporte.informacionLaboral[0].registroPatronal;
                txtEntidad = _appModel.RECIreporte.informacionLaboral[0].entidadFederativa;
                txtDias = _appModel.RECIreporte.informacionLaboral[0].dias;
                txtSalario = _appModel.RECIreporte.informacionLaboral[0].salarioBase;
            }
            catch (Exception ex)
            {
                _ = ex.Message;
                visibleDatosTrabajador = false;
                visibleMensajeDatosTrabajador = true;
                // The fallback text uses the session data, not the report, because the report
                // could not be read.
                txtMensaje = "Estimado(a) Aseguradp con NSS " + _appModel.InfoSesion.NSS + " y CURP " + _appModel.InfoSesion.CURP + ".";
                visibleDatosHistorial = false;
                visibleMensajeHistorial = true;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }
        /// <summary>
        /// Turns a Base64 string into bytes and saves them as "reporte" through the platform
        /// service, returning whatever that service gives back; invalid Base64 throws
        /// FormatException.
        /// </summary>
        public async Task<string> LoadAndDisplayPDF(string archivo)
        {
            var encoding = Convert.FromBase64String(archivo);
            var ret = await DependencyService.Get<ISaveFile>().SaveFiles("reporte", encoding);
            return ret;
        }
        #endregion
        public string _txtNombre = string.Empty;
        public string txtNombre
        {
            get { return _txtNombre; }
            set
            {
                _txtNombre = value;
                OnPropertyChanged("txtNombre");
            }
        }
        public string _txtApePat = string.Empty;
        public string txtApePat
        {
            get { return _txtApePat; }
            set
            {
                _txtApePat = value;
                OnPropertyChanged("txtApePat");
            }
        }
        public string _txtApeMat = string.Empty;
        public string txtApeMat
        {
            get { return _txtApeMat; }
            set
            {
                _txtApeMat = value;
                OnPropertyChanged("txtApeMat");
            }
        }
        public string _txtNSS = string.Empty;
        public string txtNSS
        {
            get { return _txtNSS; }
            set
            {
                _txtNSS = value;
                OnPropertyChanged("txtNSS");
            }
        }
        public string _txtCURP = string.Empty;
        public string txtCURP
        {
            get { return _txtCURP; }
            set
            {
                _txtCURP = value;
                OnPropertyChanged("txtCURP");
            }
        }
        public string _txtMesAno = string.Empty;
        public string txtMesAno
        {
            get { return _txtMesAno; }
            set
            {
                _txtMesAno = value;
                OnPropertyChanged("txtMesAno");
            }
        }
        public string _txtPatron = string.Empty;
        public string txtPatron
        {
            get { return _txtPatron; }
            set
            {
                _txtPatron = value;
                OnPropertyChanged("txtPatron");
            }
        }
        public string _txtRegistroPat = string.Empty;
        public string txtRegistroPat
        {
            get { return _txtRegistroPat; }
            set
            {
                _txtRegistroPat = value;
                OnPropertyChanged("txtRegistroPat");
            }
        }
        public string _txtEntidad = string.Empty;
        public string txtEntidad
        {
            get { return _txtEntidad; }
            set
            {
                _txtEntidad = value;
                OnPropertyChanged("txtEntidad");
            }
        }
        public string _txtDias = string.Empty;
        public string txtDias
        {
            get { return _txtDias; }
            set
            {
                _txtDias = value;
                OnPropertyChanged("txtDias");
            }
        }
        public string _txtSalario = string.Empty;
        public string txtSalario
        {
            get { return _txtSalario; }
            set
            {
                _txtSalario = value;
                OnPropertyChanged("txtSalario");
            }
        }
        public string _fecEmision = string.Empty;
        public string fecEmision
        {
            get { return _fecEmision; }
            set
            {
                _fecEmision = value;
                OnPropertyChanged("fecEmision");
            }
        }
        /// <summary>
        /// The worker data and history sections start visible and are hidden only when reading the
        /// report fails.
        /// </summary>
        public bool _visibleDatosTrabajador = true;
        public bool visibleDatosTrabajador
        {
            get { return _visibleDatosTrabajador; }
            set
            {
                _visibleDatosTrabajador = value;
                OnPropertyChanged("visibleDatosTrabajador");
            }
        }
        public bool _visibleMensajeDatosTrabajador;
        public bool visibleMensajeDatosTrabajador
        {
            get { return _visibleMensajeDatosTrabajador; }
            set
            {
                _visibleMensajeDatosTrabajador = value;
                OnPropertyChanged("visibleMensajeDatosTrabajador");
            }
        }
        public bool _visibleDatosHistorial = true;
        public bool visibleDatosHistorial
        {
            get { return _visibleDatosHistorial; }
            set
            {
                _visibleDatosHistorial = value;
                OnPropertyChanged("visibleDatosHistorial");
            }
        }
        public bool _visibleMensajeHistorial;
        public bool visibleMensajeHistorial
        {
            get { return _visibleMensajeHistorial; }
            set
            {
                _visibleMensajeHistorial = value;
                OnPropertyChanged("visibleMensajeHistorial");
            }
        }
        public string _txtMensaje = string.Empty;
        public string txtMensaje
        {
            get { return _txtMensaje; }
            set
            {
                _txtMensaje = value;
                OnPropertyChanged("txtMensaje");
            }
        }
    }
}
