/*
 * Drives the mental-health questionnaire screen. The user ticks any of five topics or a "none"
 * option, and Continuar turns those six flags into one response per option of the first question.
 * The answer is saved, sent to ServiceClient.ChktNavegacion, and the returned state is stored
 * before the next page from NavegacionCHKT is pushed. The six boolean properties keep "none" and
 * the topics mutually exclusive through their setters. The AppModel is read once in Setup, shared
 * with Continuar, and written back through the same local storage.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Classes.CHKTFase4;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKTFase4
{
    /// <summary>
    /// Each flag property raises PropertyChanged under its own name, so ticking one box can visibly
    /// clear others.
    /// </summary>
    public class CuestionarioSaludMentalViewModel : ObservableObject
    {
        private INavigation inavigation;
        ILocalStorage   _localStorage;
        AppModel _appModel;
        public ICommand ContinuarCommand { get; set; }

        public ICommand HomePageCommand { get; set; }

        bool IsRunning_vm;

	    /// <summary>
	    /// Logs the screen to analytics with item id 51, then loads the stored data through Setup
	    /// before the commands that use it are created.
	    /// </summary>
	    public CuestionarioSaludMentalViewModel(INavigation navigation)
        {
            /* Firebase Analytics */
            
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_F4_Cuesitonario_Sauld_Mental");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Cuesitonario_Sauld_Mental", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 51,
                [ParameterName.ItemName] = "CHKT_F4_Cuesitonario_Sauld_Mental"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            /* Firebase Analytics */
            Setup(navigation);
            
            // Awaits the push of the home page before calling GarbagePageCollector.RemoveAllPages
            // on the same navigation.
            HomePageCommand = new Command(async () =>
            {
               
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            ContinuarCommand = new Command(Continuar);
        }

        /// <summary>
        /// Reads the AppModel and fills Titulo from nomEncabezado and Descripcion from
        /// desTituloWeb. It assumes the stored screen carries a questionnaire.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel =  _localStorage.ReadLocalData();
            inavigation = navigation;
            Titulo  = _appModel.pacienteCHKT.pantalla.cuestionario.nomEncabezado;
            Descripcion = _appModel.pacienteCHKT.pantalla.cuestionario.desTituloWeb;
        }
        /// <summary>
        /// Checks the selection, asks for confirmation when "none" is chosen, then builds and sends
        /// the answer.
        /// </summary>
        public async void Continuar()
        { 
            bool continuar = true;
            // Because sNinguna starts true, this message only appears after the user has cleared
            // every option.
            if (!sAlcoholismo && !sAnsiedad && !sDepresion && !sDrogas && !sNinguna && !sTabaquismo)
            {
                Utils.ShowMessage("Debes elegir una opción");
            }
            else
            {
                // Choosing Cancel in the confirmation makes continuar false, and nothing is saved
                // or sent.
                if (sNinguna)
                {
                    continuar = await App.Current.MainPage.DisplayAlert("CHKT En línea",
                        "¿Estás seguro de que no deseas contestar ningún cuestionario para evaluación de Salud Mental?", "Confirmar", "Cancelar");
                }
                if (continuar)
                { 
                    var count = 0;
                    Entities.PacienteChkt.cuestionarioContestados respuestaC = new Entities.PacienteChkt.cuestionarioContestados();
                    respuestaC.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
                    respuestaC.sdRespuesta = new List<Entities.PacienteChkt.SdRespuesta>();
                    
                  

                    // The options of question 0 are matched by position: 0 depression, 1 anxiety,
                    // 2 alcoholism, 3 smoking, 4 drugs, 5 none. Each position gets "1" when ticked
                    // and "0" otherwise, keyed by that option's refRespuesta. For example, with
                    // anxiety and drugs ticked the responses read 0, 1, 0, 0, 1, 0.
                    foreach (var item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].sdMultirespuesta)
                    {
                        switch (count)
                        {
                            case 0:
                                respuestaC.sdRespuesta.Add(new Entities.PacienteChkt.SdRespuesta
                                {
                                refRespuesta = sDepresion == true ? "1" : "0",
                                refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].sdMultirespuesta[count].refRespuesta
                            });
                                break;
                            case 1:
                                respuestaC.sdRespuesta.Add(new Entities.PacienteChkt.SdRespuesta
                                {
                                refRespuesta = sAnsiedad == true ? "1" : "0",
                                refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].sdMultirespuesta[count].refRespuesta
                            });
                                break;
                            case 2:
                                respuestaC.sdRespuesta.Add(new Entities.PacienteChkt.SdRespuesta
                                {
                                refRespuesta = sAlcoholismo == true ? "1" : "0",
                                refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].sdMultirespuesta[count].refRespuesta
                            });
                                break;
                            case 3:
                                respuestaC.sdRespuesta.Add(new Entities.PacienteChkt.SdRespuesta
                                {
                                refRespuesta = sTabaquismo == true ? "1" : "0",
                                refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].sdMultirespuesta[count].refRespuesta
                            });
                                break;
                            case 4:
                                respuestaC.sdRespuesta.Add(new Entities.PacienteChkt.SdRespuesta
                                {
                                refRespuesta = sDrogas == true ? "1" : "0",
                                refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].sdMultirespuesta[count].refRespuesta
                            });
                                break;
                            case 5:
                                respuestaC.sdRespuesta.Add(new Entities.PacienteChkt.SdRespuesta
                                {
                                refRespuesta = sNinguna == true ? "1" : "0",
                                refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].sdMultirespuesta[count].refRespuesta
                            });
                                break;
                            // Options past the sixth get no response, and with fewer than six
                            // options the missing flags are simply not sent.
                            default:
                                break;
                        }
                        
                        count++;
                    }
                    
                    _appModel.pacienteCHKT.cuestionarioContestado = respuestaC;
                    // Saved before the network call, so the answer is kept locally even when the
                    // call fails.
                    _localStorage.SaveLocalData(_appModel);
                    
	                PacienteChkt paciente = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);
                    // A reply without the patient (a failed call) keeps the stored state, and in
                    // that case the screen does not navigate.
                    if (paciente?.paciente != null)
                    {
                        _appModel.pacienteCHKT = paciente;
                        _localStorage.SaveLocalData(_appModel);
                        
                        var navCHKT = NavegacionCHKT.Navegacion();
                        await inavigation.PushAsync(navCHKT);
                        
                        // Runs only after the next page has been pushed, putting this page into
                        // the Waiting state.
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                }
            }
        }
        
        string _tDescripcion;
        public string Descripcion
        {
            get { return _tDescripcion; }
            set
            {
                _tDescripcion = value;
                OnPropertyChanged("Descripcion");
            }
        }

        string _tTitulo;
        public string Titulo
        {
            get { return _tTitulo; }
            set
            {
                _tTitulo = value;
                OnPropertyChanged("Titulo");
            }
        }
        
        /// <summary>
        /// Starts true, so the screen opens with "none" selected and every topic cleared.
        /// </summary>
        bool _sNinguna = true;
        public bool sNinguna
        {
            get { return _sNinguna; }
            set
            {
                _sNinguna = value;
                // Setting "none" clears all five topics. Those setters receive false and leave
                // sNinguna alone, so the calls do not recurse.
                if (_sNinguna)
                {
                    sDepresion = false;
                    sAnsiedad = false;
                    sTabaquismo = false;
                    sDrogas = false;
                    sAlcoholismo = false;
                }
                OnPropertyChanged("sNinguna");
            }
        }

        bool _sDepresion;
        public bool sDepresion
        {
            get { return _sDepresion; }
            set
            {
                _sDepresion = value;
                // Ticking any topic clears "none". That setter receives false and leaves the other
                // topics as they are. The same rule holds for the four topic setters below.
                if (_sDepresion)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sDepresion");
            }
        }

        bool _sAnsiedad;
        public bool sAnsiedad
        {
            get { return _sAnsiedad; }
            set
            {
                _sAnsiedad = value;
                if (_sAnsiedad)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sAnsiedad");
            }
        }

        bool _sAlcoholismo;
        public bool sAlcoholismo
        {
            get { return _sAlcoholismo; }
            set
            {
                _sAlcoholismo = value;
                if (_sAlcoholismo)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sAlcoholismo");
            }
        }

        bool _sDrogas;
        public bool sDrogas
        {
            get { return _sDrogas; }
            set
            {
                _sDrogas = value;
                if (_sDrogas)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sDrogas");
            }
        }

        bool _sTabaquismo;
        public bool sTabaquismo
        {
            get { return _sTabaquismo; }
            set
            {
                _sTabaquismo = value;
                if (_sTabaquismo)
                {
                    sNinguna = false;
                }
                OnPropertyChanged("sTabaquismo");
		    }
	    }
    }
}
