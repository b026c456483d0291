/*
 * Collects two free-text answers for the first two questions of the stored questionnaire and
 * submits them to move the patient on. Setup reads the AppModel from local storage and sets the
 * description and the two question texts. r0 and r1 hold the answers as plain strings.
 * ContinuarCommand requires both to be non-empty, builds one answer entry per question with the
 * text as typed, and saves the model. It then sends the model through ServiceClient.ChktNavegacion
 * and, when the reply carries a patient, stores it and pushes the page that
 * NavegacionCHKT.Navegacion returns.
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
    public class CuestionarioIMCViewModel : ObservableObject
    {
        INavigation inavigation;
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        bool IsRunning_vm = false;

        #region Properties

        private string _tDescripcion;

        public string tDescripcion
        {
            get { return _tDescripcion; }
            set
            {
                _tDescripcion = value;
                OnPropertyChanged("tDescripcion");
            }
        }

        private string _p0;

        public string p0
        {
            get { return _p0; }
            set
            {
                _p0 = value;
                OnPropertyChanged("p0");
            }
        }

        private string _p1;

        public string p1
        {
            get { return _p1; }
            set
            {
                _p1 = value;
                OnPropertyChanged("p1");
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null, so the Length check in ContinuarCommand can
        /// run before anything is typed.
        /// </summary>
        private string _r0 = "";

        public string r0
        {
            get { return _r0; }
            set
            {
                _r0 = value;
                OnPropertyChanged("r0");
            }
        }

        private string _r1 = "";

        public string r1
        {
            get { return _r1; }
            set
            {
                _r1 = value;
                OnPropertyChanged("r1");
            }
        }

        #endregion
        /// <summary>
        /// No try/catch here or in the commands. A failure in the analytics calls or in Setup
        /// propagates out of the constructor.
        /// </summary>
        public CuestionarioIMCViewModel(INavigation navigation)
        {
            //registar Analytics
            var analyticsService = DependencyService.Get<IAnalyticsService>();
            analyticsService?.LogEvent("CHKT_F4_Cuesitonario_IMC");
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Cuesitonario_IMC", "Page");
            var paramsDic = new Dictionary<string, Object>(){
                  {Plugin.FirebaseAnalytics.ParameterName.ItemId, 48},
                  {Plugin.FirebaseAnalytics.ParameterName.ItemName,"CHKT_F4_Cuesitonario_IMC"}
            };
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsDic);
            
            Setup(navigation);
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            ContinuarCommand = new Command(async () =>
            {
                // Only emptiness is checked, so any non-empty text is sent exactly as typed.
                // Example: r0 = "70" and r1 = "" shows the alert and sends nothing, while r0 =
                // "70" and r1 = "1.70" builds two entries.
                if (r0.Length !=0 && r1.Length!= 0 )
                {
                    int i = 0;
                    PelbeRen.Entities.PacienteChkt.cuestionarioContestados cuestionarioContestado = new Entities.PacienteChkt.cuestionarioContestados();
                    cuestionarioContestado.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
                    cuestionarioContestado.sdRespuesta = new List<Entities.PacienteChkt.SdRespuesta>();
                    // Walks sdPregunta in order. Only positions 0 and 1 get entries, so a third
                    // question would be sent with no answer.
                    foreach (var item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
                    {

                        switch (i)
                        {
                            case 0:


                                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = r0
                                });

                                break;
                            case 1:

                                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = r1
                                });

                                break;
                        }
                        i++;
                    }

                    // Saved before the request, so the stored model already holds the typed
                    // answers if the request fails.
                    _appModel.pacienteCHKT.cuestionarioContestado = cuestionarioContestado;
                    _localStorage.SaveLocalData(_appModel);

                    // The reply replaces the stored patient only when it carries one (a failed
                    // call brings an empty reply); the screen only moves on then.
                    var resp = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);

                    if (resp?.paciente != null)
                    {
                        //load data in model
                        _appModel.pacienteCHKT = resp;
                        _localStorage.SaveLocalData(_appModel);

                        Page npPage1 = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                        await inavigation.PushAsync(npPage1);
                        // The only path that sets a page state. The alert path and a reply without
                        // a patient leave the state as it was.
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                }
                else
                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Verifique que todas las preguntas han sido contestadas.", "Aceptar");

            });
        }
        /// <summary>
        /// Reads the stored AppModel and fills the description and the question texts. A missing
        /// part of the pacienteCHKT.pantalla.cuestionario chain throws out of the constructor.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            inavigation = navigation;

            tDescripcion = _appModel.pacienteCHKT.pantalla.cuestionario.desTituloWeb;
            int i = 0;
            PelbeRen.Entities.PacienteChkt.SdRespuesta RespChkt = new Entities.PacienteChkt.SdRespuesta();
            // Fills p0 and p1 from the first two questions. With fewer questions, the missing text
            // stays null. Questions past index 1 are ignored.
            foreach (var item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
            {
                switch (i)
                {
                    case 0:
                        p0 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                       
                        break;
                    case 1:
                        p1 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                        break;
                    
                }
                i++;
            }
        }
    }

}
