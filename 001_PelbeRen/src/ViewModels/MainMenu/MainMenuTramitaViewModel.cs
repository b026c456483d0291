/*
 * Backs the procedures menu: it logs an analytics event, loads the stored app model once, and
 * wires commands that route each procedure by session state. A user without a session NSS goes to
 * the CURP lookup page in the chosen procedure's mode, and one with a session NSS goes straight to
 * that procedure's page. The null-conditional checks treat a missing model or session the same as
 * a missing NSS.
 */
using System;
using System.Windows.Input;
using PelbeRen.ViewModels.Discapacitados;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.Pages.COVID;
using PelbeRen.Pages.Discapacitados;
using PelbeRen.Pages.RPCI;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace PelbeRen.ViewModels.MainMenu
{
    public class MainMenuTramitaViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }
        public ICommand ConsultaNSSPageCommand { get; set; }
        public ICommand VigenciaPageCommand { get; set; }
        public ICommand AltaClinicaPageCommand { get; set; }
        public ICommand RPCIPageCommand { get; set; }

        public MainMenuTramitaViewModel(INavigation navigation)
        {
            _navigation = navigation;
            
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menú Tramita");

            Setup(navigation);
        }


        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            // The model is read once here, and the commands below test this snapshot rather than
            // reading storage again.
            _appModel = _localStorage.ReadLocalData();


            // The home page push is awaited before GarbagePageCollector runs on the navigation
            // object given to the constructor.
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });


            // The NSS and validity commands open the same result page; the login mode passed in is
            // the only thing that tells it which procedure was chosen.
            ConsultaNSSPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel?.InfoSesion?.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.ObtenConsultaNSS, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ObtenConsultaNSS));
                }
            });
            VigenciaPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel?.InfoSesion?.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.ConsultaVigencia, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ConsultaVigencia));
                }
            });
            AltaClinicaPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel?.InfoSesion?.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.AltaCambioClinica, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    await _navigation.PushAsync(new InfoUMFActualPage(AppEnumerators.ModoLogin.AltaCambioClinica));
                }
            });

            // With a session NSS, the full NSS, not cut to 10 characters, is checked for
            // subscription. Subscribed users get the report page, and a response whose message
            // exactly equals the not-subscribed text opens registration; any other response leaves
            // the user on this menu.
            RPCIPageCommand = new Command(async () =>
            {
                if (string.IsNullOrEmpty(_appModel?.InfoSesion?.NSS))
                {
                    await _navigation.PushAsync(new ConsultaCURPPage(AppEnumerators.ModoLogin.RPCI, AppEnumerators.Acceso.Normal));
                }
                else
                {
                    RECISuscrito respSus = await ServiceClient.ValidaSuscripcion(_appModel.InfoSesion.NSS);
                    if (respSus.suscrito)
                    {
                        await _navigation.PushAsync(new ReporteRPCIPage(false));
                    }
                    else if (respSus.message == "El trabajador no se encuentra suscrito al programa RECI")
                    {
                        await _navigation.PushAsync(new RegistroRPCIPage());
                    }
                }
            });

        }
    }
}
