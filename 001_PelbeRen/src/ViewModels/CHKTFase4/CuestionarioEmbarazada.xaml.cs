/*
 * Shows one yes/no question, taken from the first entry of the stored questionnaire, and submits
 * the answer to move the patient on. Setup reads the AppModel from local storage and the question
 * text. The Yes and No commands each build one answer entry for that question, with "1.0" or
 * "0.0". Each then saves the model, sends it through ServiceClient.ChktNavegacion and, when the
 * reply carries a patient, stores it and pushes the page that NavegacionCHKT.Navegacion returns.
 * The constructor's flag only sets vTextoExtra.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKTFase4
{
    public class CuestionarioEmbarazadaViewModel : ObservableObject
    {
        INavigation inavigation;
        public ICommand SiPageCommand { get; set; }
        public ICommand NoPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        bool IsRunning_vm = false;

        #region Properties

        private string _txtPregunta = "";

        public string txtPregunta
        {
            get { return _txtPregunta; }
            set 
            {
                _txtPregunta = value;
                OnPropertyChanged("txtPregunta");
            }
        }
        /// <summary>
        /// A bound flag that starts false and is set from the constructor argument.
        /// </summary>
        public bool _vTextoExtra = false;

        public bool vTextoExtra
        {
            get { return _vTextoExtra; }
            set
            {
                _vTextoExtra = value;
                OnPropertyChanged("vTextoExtra");
            }
        }

        #endregion
        /// <summary>
        /// No try/catch here. A failure in the analytics calls or in Setup, such as an empty
        /// sdPregunta list, throws out of the constructor.
        /// </summary>
        public CuestionarioEmbarazadaViewModel(INavigation navigation,bool bTextoExtra)
        {
            //registar Analytics
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("CHKT_F4_Cuesitonario_Embarazada");
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Cuesitonario_Embarazada", "Page");
            var paramsDic = new Dictionary<string, Object>(){
                  {Plugin.FirebaseAnalytics.ParameterName.ItemId, 47},
                  {Plugin.FirebaseAnalytics.ParameterName.ItemName,"CHKT_F4_Cuesitonario_Embarazada"}
            };
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsDic);

            vTextoExtra = bTextoExtra;

            // Must run before any command executes, because the commands read the _appModel,
            // _localStorage and inavigation fields that Setup sets.
            Setup(navigation);
            // "Yes" sends the answer "1.0" for the first question's field name. If the call fails
            // or the reply is empty, the stored patient is kept and the page stays where it is.
            SiPageCommand = new Command(async () =>
            {
                //contestar a cuestionario
                //RespuestaChkt
                PelbeRen.Entities.PacienteChkt.cuestionarioContestados cuestionarioContestado = new Entities.PacienteChkt.cuestionarioContestados();
                cuestionarioContestado.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
                cuestionarioContestado.sdRespuesta = new List<Entities.PacienteChkt.SdRespuesta>();
                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                {
                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].refNombreCampo,
                    refRespuesta = "1.0"
                });
                // Saved before the request, so the stored model already holds the answer if the
                // request fails.
                _appModel.pacienteCHKT.cuestionarioContestado = cuestionarioContestado;
                _localStorage.SaveLocalData(_appModel);
                //enviar respuesta
                var resp = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);
                if (resp?.paciente == null) return;
                _appModel.pacienteCHKT = resp;
                _localStorage.SaveLocalData(_appModel);

                Page npPage1 = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                await inavigation.PushAsync(npPage1);

            });
            // Mirrors SiPageCommand, but sends "0.0" for the same field name.
            NoPageCommand = new Command(async () => 
            {
                //RespuestaChkt
                PelbeRen.Entities.PacienteChkt.cuestionarioContestados cuestionarioContestado = new Entities.PacienteChkt.cuestionarioContestados();
                cuestionarioContestado.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
                cuestionarioContestado.sdRespuesta = new List<Entities.PacienteChkt.SdRespuesta>();
                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                {
                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].refNombreCampo,
                    refRespuesta = "0.0"
                });
                _appModel.pacienteCHKT.cuestionarioContestado = cuestionarioContestado;
                _localStorage.SaveLocalData(_appModel);
                //enviar respuesta
                var resp = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);
                if (resp?.paciente == null) return;
                _appModel.pacienteCHKT = resp;
                _localStorage.SaveLocalData(_appModel);

                Page npPage1 = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                await inavigation.PushAsync(npPage1);

            });
            // Pushes the home page first. It then hands the constructor's navigation, not the
            // field, to GarbagePageCollector.RemoveAllPages.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new Pages.HomePage());
                 GarbagePageCollector.RemoveAllPages(navigation);
            });
        }
        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            inavigation = navigation;
            
            // Only the first question is read. An empty sdPregunta list throws here.
            txtPregunta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].refContenido;
        }
    }

}
