/*
 * Drives a questionnaire screen of up to five questions taken from the patient data kept in local
 * storage, then submits the chosen answers so the patient can move to the next screen. Setup loads
 * the stored AppModel once. It fills the title, the description and the question texts, hides the
 * rows for positions that have no question, and builds the picker list for the question at index
 * 1. The view writes the chosen indexes into r0 to r4. Continuar checks them, turns them into
 * answer entries, saves the model and sends it through ServiceClient.ChktNavegacion. When the
 * reply carries a patient, Continuar stores it and pushes the page that NavegacionCHKT.Navegacion
 * returns. Setup must run before either command, because both commands read the _appModel,
 * _localStorage and inavigation fields that Setup sets.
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
    /// <summary>
    /// View model for the screen. _appModel is read from local storage once in Setup, then changed
    /// and saved again by Continuar, so the stored copy and this instance stay in step.
    /// </summary>
    public class CuestionarioAlcoholismoViewModel : ObservableObject
    {
        /// <summary>
        /// Set by Setup from the constructor argument. HomePageCommand and Continuar both push
        /// pages through it.
        /// </summary>
        INavigation inavigation;
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        private ILocalStorage _localStorage;
        private AppModel _appModel;
        bool IsRunning_vm = false;

        #region Properties
        /// <summary>
        /// Backing field of respuestas1. It is the only answer list this class builds, so only the
        /// question at index 1 receives options from here.
        /// </summary>
        private List<PickerItem> _Items; 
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

        private string _tTitulo;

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
        /// p0 to p4 hold the question texts. Each stays null until Setup finds a question at that
        /// position.
        /// </summary>
        private string _p0 = null;

        public string p0
        {
            get { return _p0; }
            set
            {
                _p0 = value;
                OnPropertyChanged("p0");
            }
        }

        private string _p1 = null;

        public string p1
        {
            get { return _p1; }
            set
            {
                _p1 = value;
                OnPropertyChanged("p1");
            }
        }

        public List<PickerItem> respuestas1
        {
            get { return _Items; }
            set
            {
                _Items = value;
                OnPropertyChanged("respuestas1");
            }
        }

        /// <summary>
        /// -1 marks an unanswered question. Continuar refuses to submit while any of r0 to r4 is
        /// -1. Otherwise it uses the value as an index into that question's sdMultirespuesta.
        /// </summary>
        private int _r0 = -1;

        public int r0
        {
            get { return _r0; }
            set
            {
                _r0 = value;
                OnPropertyChanged("r0");
            }
        }

        private int _r1 = -1;

        public int r1
        {
            get { return _r1; }
            set
            {
                _r1 = value;
                OnPropertyChanged("r1");
            }
        }
        private string _p2 = null;

        public string p2
        {
            get { return _p2; }
            set
            {
                _p2 = value;
                OnPropertyChanged("p2");
            }
        }
        private string _p3 = null;

        public string p3
        {
            get { return _p3; }
            set
            {
                _p3 = value;
                OnPropertyChanged("p3");
            }
        }

        private int _r2 = -1;

        public int r2
        {
            get { return _r2; }
            set
            {
                _r2 = value;
                OnPropertyChanged("r2");
            }
        }

        private int _r3 = -1;

        public int r3
        {
            get { return _r3; }
            set
            {
                _r3 = value;
                OnPropertyChanged("r3");
            }
        }
        private string _p4 = null;

        public string p4
        {
            get { return _p4; }
            set
            {
                _p4 = value;
                OnPropertyChanged("p4");
            }
        }

        private int _r4 = -1;

        public int r4
        {
            get { return _r4; }
            set
            {
                _r4 = value;
                OnPropertyChanged("r4");
            }
        }

        /// <summary>
        /// Every question and answer row starts visible. Setup turns off the rows past the number
        /// of questions received.
        /// </summary>
        private bool _vP0 = true;
        public bool visibleP0
        {
            get { return _vP0; }
            set
            {
                _vP0 = value;
                OnPropertyChanged("visibleP0");
            }
        }
        private bool _vP1 = true;
        public bool visibleP1
        {
            get { return _vP1; }
            set
            {
                _vP1 = value;
                OnPropertyChanged("visibleP1");
            }
        }
        private bool _vP2 = true;
        public bool visibleP2
        {
            get { return _vP2; }
            set
            {
                _vP2 = value;
                OnPropertyChanged("visibleP2");
            }
        }
        private bool _vP3 = true;
        public bool visibleP3
        {
            get { return _vP3; }
            set
            {
                _vP3 = value;
                OnPropertyChanged("visibleP3");
            }
        }
        private bool _vP4 = true;

        public bool visibleP4
        {
            get { return _vP4; }
            set
            {
                _vP4 = value;
                OnPropertyChanged("visibleP4");
            }
        }

        private bool _vR1 = true;
        public bool visibleR1
        {
            get { return _vR1; }
            set
            {
                _vR1 = value;
                OnPropertyChanged("visibleR1");
            }
        }
        private bool _vR2 = true;
        public bool visibleR2
        {
            get { return _vR2; }
            set
            {
                _vR2 = value;
                OnPropertyChanged("visibleR2");
            }
        }
        private bool _vR3 = true;
        public bool visibleR3
        {
            get { return _vR3; }
            set
            {
                _vR3 = value;
                OnPropertyChanged("visibleR3");
            }
        }
        private bool _vR4 = true;
        public bool visibleR4
        {
            get { return _vR4; }
            set
            {
                _vR4 = value;
                OnPropertyChanged("visibleR4");
            }
        }
        private bool _vR0 = true;

        public bool visibleR0
        {
            get { return _vR0; }
            set
            {
                _vR0 = value;
                OnPropertyChanged("visibleR0");
            }
        }

        #endregion
        /// <summary>
        /// Records the screen view, loads the stored state through Setup, then creates the two
        /// commands.
        /// </summary>
        public CuestionarioAlcoholismoViewModel(INavigation navigation)
        {

            // An exception thrown here is swallowed below, and only its message is kept, so
            // construction never fails. If the exception comes from the analytics calls, Setup and
            // the command assignments are skipped and both commands stay null.
            try
            {
                //registar Analytics
                var analyticsService = DependencyService.Get<IAnalyticsService>();
                analyticsService?.LogEvent("Cuesitonario_Alcoholismo_CHKT_F4");
                // Besides the optional analytics service, the screen is reported to Firebase
                // Analytics, both as the current screen and as a SelectContent event with a fixed
                // item id and name.
                Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Cuesitonario_Alcoholismo", "Page");
                var paramsDic = new Dictionary<string, Object>(){
                  {Plugin.FirebaseAnalytics.ParameterName.ItemId, 46},
                  {Plugin.FirebaseAnalytics.ParameterName.ItemName,"CHKT_F4_Cuesitonario_Alcoholismo"}
                };
                Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsDic);
                
                //inicio de datos                                         
                Setup(navigation);

                // Pushes the home page first. The original navigation is handed to
                // GarbagePageCollector.RemoveAllPages only after that push completes.
                HomePageCommand = new Command(async () =>
                {
                    await inavigation.PushAsync(new Pages.HomePage());
                     GarbagePageCollector.RemoveAllPages(navigation);
                });
                // Continuar is async void, so the command starts it without waiting for it to
                // finish.
                ContinuarCommand = new Command(Continuar);

            }
            catch (Exception e)
            {
                var exception = e.Message;

            }
        }
        /// <summary>
        /// Reads the stored AppModel and fills the bound properties. An exception, such as a
        /// missing part of the pacienteCHKT.pantalla.cuestionario chain, is caught, and only its
        /// message is kept. Properties set before the failure keep their values, and the rest keep
        /// their defaults.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            try
            {
                _localStorage = DependencyService.Get<ILocalStorage>();
                _appModel = _localStorage.ReadLocalData();
                inavigation = navigation;

                Titulo = _appModel.pacienteCHKT.pantalla.cuestionario.nomEncabezado;
                tDescripcion = _appModel.pacienteCHKT.pantalla.cuestionario.desTituloWeb;

                // Rows past the question count are hidden, and their answers are preset to 0 so
                // the -1 check in Continuar passes for them. Example: with 3 questions, case 3
                // hides rows 3 and 4 and sets r3 = r4 = 0, so the user only has to choose r0, r1
                // and r2. The 0s are never used as indexes, because Continuar only visits
                // questions that exist. A count of 0, or of 5 and more, matches no case, so every
                // row stays visible and every answer stays at -1.
                int cPreguntas = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta.Count;
                switch (cPreguntas)
                {
                    case 1:

                        visibleP1 = false;
                        visibleR1 = false;
                        r1 = 0;
                        visibleP2 = false;
                        visibleR2 = false;
                        r2 = 0;
                        visibleP3 = false;
                        visibleR3 = false;
                        r3 = 0;
                        visibleP4 = false;
                        visibleR4 = false;
                        r4 = 0;
                        break;
                    case 2:
                        visibleP2 = false;
                        visibleR2 = false;
                        r2 = 0;
                        visibleP3 = false;
                        visibleR3 = false;
                        r3 = 0;
                        visibleP4 = false;
                        visibleR4 = false;
                        r4 = 0;
                        break;
                    case 3:
                        visibleP3 = false;
                        visibleR3 = false;
                        r3 = 0;
                        visibleP4 = false;
                        visibleR4 = false;
                        r4 = 0;
                        break;
                    case 4:
                        visibleP4 = false;
                        visibleR4 = false;
                        r4 = 0;
                        break;
                }

                // i is the question's position as the loop walks sdPregunta in order. Questions
                // past index 4 match no case and get no text.
                int i = 0;
                PelbeRen.Entities.PacienteChkt.SdRespuesta RespChkt = new Entities.PacienteChkt.SdRespuesta();
                // Only question 1 gets a picker list. Each picker item's key is its position j, which is the index Continuar later
                // uses in sdMultirespuesta.
                foreach (var item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
                {
                    // Restarts at 0 for each question, so picker keys are positions within that
                    // question's own answer list.
                    int j = 0;
                    switch (i)
                    {
                        case 0:
                            var respuestasP0 = new List< PickerItem>();
                            p0 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            break;
                        case 1:
                            var respuestasP1 = new List<PickerItem>();
                            p1 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            foreach (var item2 in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta)
                            {
                                // Each item is built from its position as the key, plus the
                                // answer's refRespuesta and refValor. Example: the third answer
                                // gets the key "2", and selecting it gives index 2 in
                                // sdMultirespuesta.
                                respuestasP1.Add(new PickerItem(j.ToString(), _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[j].refRespuesta, _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[j].refValor));
                                j++;
                            }
                            // Assigned only after the list is complete, so a single change
                            // notification carries the whole list.
                            respuestas1 = respuestasP1;
                            break;
                        case 2:
                            var respuestasP2 = new List<PickerItem>();
                            p2 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            break;
                        case 3:
                            p3 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            break;
                        case 4:
                            p4 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            break;

                    }
                    i++;
                }


            }
            catch (Exception e)
            {
                var c = e.Message;
            }
        }

        /// <summary>
        /// async void: exceptions cannot reach the caller. They are caught below, the page state is
        /// reset and the user is told to try again.
        /// </summary>
        public async void Continuar()
        {
            try
            {
                // Set before validation, so the page is in the Processing state during both the
                // alert and the network call. Every path below sets it back to Waiting.
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                if (r0 != -1 && r1 != -1 && r2 != -1 && r3 != -1 && r4 != -1)
                {

                    // The answer set is named after the automaton's current view. It gets one
                    // entry per question, in sdPregunta order, so the i-th entry matches the i-th
                    // question.
                    int i = 0;
                    PelbeRen.Entities.PacienteChkt.cuestionarioContestados cuestionarioContestado = new Entities.PacienteChkt.cuestionarioContestados();
                    cuestionarioContestado.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
                    cuestionarioContestado.sdRespuesta = new List<Entities.PacienteChkt.SdRespuesta>();
                    foreach (var item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
                    {

                        switch (i)
                        {
                            case 0:


                                // The selected index goes straight into sdMultirespuesta, so r0 to
                                // r4 must be valid positions in that question's answer list.
                                // Otherwise the indexer throws and the catch stops the whole
                                // submit.
                                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                                {
                                    refValor =  _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta= _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r0].refValor
                                });

                                break;
                            case 1:

                                // Follows the same pattern as case 0: the question's field name
                                // goes in refValor, and the value of the chosen option goes in
                                // refRespuesta.
                                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r1].refValor
                                });

                                break;
                            case 2:


                                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r2].refValor
                                });
                                break;
                            case 3:
                                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r3].refValor
                                });
                                break;
                            case 4:
                                cuestionarioContestado.sdRespuesta.Add(new PelbeRen.Entities.PacienteChkt.SdRespuesta
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r4].refValor
                                });
                                break;

                        }
                        i++;
                    }

                    // Saved before the request, so the stored model already holds the answers even
                    // if the request or the navigation fails.
                    _appModel.pacienteCHKT.cuestionarioContestado = cuestionarioContestado;
                    _localStorage.SaveLocalData(_appModel);

                    // A reply without the patient (a failed call) keeps the stored pacienteCHKT;
                    // the check below decides whether to move to the next step.
                    var resp = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);

                    if (resp?.paciente != null)
                    {
                        //load data in model
                        _appModel.pacienteCHKT = resp;
                        _localStorage.SaveLocalData(_appModel);

                        // The next page comes from NavegacionCHKT.Navegacion. It is called only
                        // after the reply has been stored.
                        Page npPage1 = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                       await inavigation.PushAsync(npPage1);
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                }
                else
                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Verifique que todas las preguntas han sido contestadas.", "Aceptar");
                // Reached after the alert and after a reply with no patient, so every path that
                // does not throw leaves the Processing state. On success, Waiting is set twice.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);

            }
            catch (Exception e)
            {
                var error = e.Message;
                // The state is reset before the alert, so the page is back in Waiting while the
                // user reads the error message.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Ocurrió un error, intente de nuevo.", "Aceptar");
            }
            
        }
    }

}
