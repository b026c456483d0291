/*
 * Backs a menu of procedures in which each command picks its destination from the session that
 * Setup reads once from ILocalStorage. Commands that need an NSS send the user to ConsultaCURPPage
 * with their own ModoLogin value when InfoSesion.NSS is empty, and otherwise go straight to a
 * result or form page. Two commands decide on the CURP instead, and two open fixed web forms. The
 * model is not re-read, so a login saved after this view model was built affects only a new
 * instance.
 */
using System;
using PelbeRen.Classes;
using Xamarin.Forms;
using System.Windows.Input;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Interfaces;
using PelbeRen.Entities;

namespace PelbeRen.ViewModels.MenuNavegacion
{
    class menuTramitaViewModel
    {
        INavigation navigation;
        private ILocalStorage _localStorage;
        /// <summary>
        /// Read at construction; the commands branch on it but never refresh or save it.
        /// </summary>
        private AppModel _appModel;
        #region Commands
        public ICommand ConsultaNSSCommand { get; set; }

        public ICommand VigenciaDerechosCommand { get; set; }
        public ICommand AltaClinicaCommand { get; set; }
        public ICommand RPCICommand { get; set; }
        public ICommand IncapacidadMCommand { get; set; }
        public ICommand LicenciaCommand { get; set; }
        public ICommand ConstanciaSemanasCCommand { get; set; }
        public ICommand NoDerechohabienciaCommand { get; set; }
        #endregion

        //Constructor
        public menuTramitaViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menu tramita");
            this.navigation = navigation;
            Setup(navigation);
        }

        //Constructor de Eventos
        void Setup(INavigation navigation)
        {
            this.navigation = navigation;

            ConsultaNSSCommand = new Command(ConsultaNSS);
            VigenciaDerechosCommand = new Command(VigenciaDerechos);
            AltaClinicaCommand = new Command(AltaClinica);
            RPCICommand = new Command(RPCI);
            IncapacidadMCommand = new Command(IncapacidadM);
            LicenciaCommand = new Command(Licencia);
            ConstanciaSemanasCCommand = new Command(SemanasCotizadasC);
            NoDerechohabienciaCommand = new Command(NoDerechohabiencia);
            // Read after the commands are created, but commands only run later on user action, so
            // _appModel is set by the time any of them executes.
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

        }

        //Métodos
        async void ConsultaNSS()
        {
            // Goes to the CURP lookup only when a model exists and its NSS is empty; a null model
            // falls to the else branch. When a model exists, InfoSesion must be non-null.
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.ObtenConsultaNSS, AppEnumerators.Acceso.Normal));
            }
            else
            {
                // The same result page serves this command and the vigencia command; only the
                // ModoLogin value differs.
                await navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ObtenConsultaNSS));
            }

        }
        async void VigenciaDerechos()
        {
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.ConsultaVigencia, AppEnumerators.Acceso.Normal));
            }
            else
            {
                await navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ConsultaVigencia));
            }

        }

        async void AltaClinica()
        {
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.AltaCambioClinica, AppEnumerators.Acceso.Normal));
            }
            else
            {
                // With an NSS already stored, the CURP step is skipped and the current-clinic page
                // opens in AltaCambioClinica mode.
                await navigation.PushAsync(new InfoUMFActualPage(AppEnumerators.ModoLogin.AltaCambioClinica));
            }
        }
        async void RPCI()
        {
            // Unlike the commands above, a null model also leads to the CURP lookup, because the
            // subscription check below needs an NSS.
            if (_appModel == null || string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                await navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.RPCI, AppEnumerators.Acceso.Normal));
            }
            else
            {

                // A subscribed NSS opens the report page. A non-subscribed reply whose message
                // equals that exact text opens registration. Any other reply causes no navigation.
                var suscrito = await ServiceClient.ValidaSuscripcion(_appModel.InfoSesion.NSS);
                if (suscrito.suscrito)
                {
                    await navigation.PushAsync(new Pages.RPCI.ReporteRPCIPage(false));
                }
                else if (suscrito.message == "El trabajador no se encuentra suscrito al programa RECI")
                {
                    await navigation.PushAsync(new Pages.RPCI.RegistroRPCIPage());
                }
            }

        }

        async void IncapacidadM()
        {
            // Both web forms open in WebViewPage with only the address, unlike the COVID menu,
            // which also passes true.
            await navigation.PushAsync(new Pages.COVID.WebViewPage("https://procedures.example/maternidad-web-movil/incapacidad/registro"));
        }

        async void Licencia()
        {
            await navigation.PushAsync(new Pages.COVID.WebViewPage("https://procedures.example/licencia-140-bis-web/acceso"));
        }

        async void SemanasCotizadasC()
        {
            // These two commands branch on CURP rather than NSS and call ConsultaCURPPage without
            // an Acceso value, so a stored CURP with no NSS reaches the info page directly.
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.CURP))
            {
                await navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.SemanasCotizadas));
            }
            else
            {
                await navigation.PushAsync(new Pages.SemanasCotizadas.SemanasCotizadasInfoPage());
            }

        }

        async void NoDerechohabiencia()
        {
            if (_appModel != null && string.IsNullOrEmpty(_appModel.InfoSesion.CURP))
            {
                await navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.NoDerechohabiencia));
            }
            else
            {
                await navigation.PushAsync(new Pages.NoDerechohabiencia.NoDerechohabienciaInfoPage());
            }

        }
    }
}
