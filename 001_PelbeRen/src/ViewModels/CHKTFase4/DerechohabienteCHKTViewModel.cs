/*
 * Shows the patient's stored NSS number and, on continue, advances the CHKT flow through the
 * service. Setup loads AppModel from local storage, copies numNss into txtNSS and creates
 * ContinuarCommand. The constructor logs the screen to analytics first, and adds HomePageCommand
 * after Setup has set inavigation.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Entities;
using static PelbeRen.Entities.PacienteChkt;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Classes.CHKTFase4;

namespace PelbeRen.ViewModels.CHKTFase4
{
    public class DerechohabienteCHKTViewModel : ObservableObject
    {
        INavigation inavigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        bool IsRunning_vm;
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        private string _txtNSS;
        public string txtNSS { get { return _txtNSS; } set { _txtNSS = value; OnPropertyChanged("txtNSS"); } }

        bool m_IsRunning; public bool IsRunning { get { return m_IsRunning; } set { m_IsRunning = value; OnPropertyChanged("IsRunning"); } }

        public DerechohabienteCHKTViewModel(INavigation navigation)
        {

            var analytics = DependencyService.Get<IAnalyticsService>();
            analytics?.LogEvent("CHKT_F4_Derechohabiente");
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Derechohabiente", "Page");
            var paramsss = new System.Collections.Generic.Dictionary<string, object>
{
    [Plugin.FirebaseAnalytics.ParameterName.ItemId] = 53,
    [Plugin.FirebaseAnalytics.ParameterName.ItemName] = "CHKT_F4_Derechohabiente"
};
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsss);
            Setup(navigation);


            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);

            _appModel = _localStorage.ReadLocalData();
            inavigation = navigation;


            ContinuarCommand = new Command(() => Continuar());

            txtNSS = _appModel.pacienteCHKT.paciente.numNss;




        }

        /// <summary>
        /// Calls the service only when the automaton's current view is exactly "nss_encontrado".
        /// From any other view it just returns the page to Waiting.
        /// </summary>
        private async void Continuar()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            if (_appModel.pacienteCHKT.posicionEnAutomata.viewActual == "nss_encontrado")
            {

               var response = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);

                // Any non-null reply is accepted here, without checking for a paciente. The reply
                // replaces pacienteCHKT and is saved before the next page is built.
                if(response != null)
                {
                    _appModel.pacienteCHKT = response;
                    _localStorage.SaveLocalData(_appModel);
                    var page = NavegacionCHKT.Navegacion();

                    await inavigation.PushAsync(page);

                    SetPageState(AppEnumerators.PageStateEnum.Waiting);


                }

            }


            // Runs on every path, so after a successful push Waiting is set twice.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }




    }
}
