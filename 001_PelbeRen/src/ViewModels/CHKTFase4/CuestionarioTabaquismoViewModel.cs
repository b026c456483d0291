/*
 * Shows a questionnaire of up to five questions taken from the stored patient record, and sends
 * the chosen answers to the service. The constructor logs the screen to analytics. Setup then
 * loads AppModel from local storage, fills the title, the description and the question texts p0 to
 * p4, and hides the unused slots. Continuar checks that every slot has an answer and builds a
 * cuestionarioContestados from the questions and the selected indexes r0 to r4. It saves the
 * result locally, posts the patient to ServiceClient.ChktNavegacion and, on a reply that carries a
 * patient, stores it and opens the page NavegacionCHKT builds. Setup sets _appModel, _localStorage
 * and inavigation, and both commands rely on them.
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
    /// <summary>
    /// Holds one text (p) and one selected answer index (r) for each of five question slots, plus
    /// visibility flags for both. Every property raises OnPropertyChanged with its own name, so a
    /// bound view refreshes when a value is set.
    /// </summary>
    public class CuestionarioTabaquismoViewModel : ObservableObject
    {
        INavigation inavigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        bool IsRunning_vm;
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        private string _tDescripcion;
        public string tDescripcion { get { return _tDescripcion; } set { _tDescripcion = value; OnPropertyChanged("tDescripcion"); } }
        private string _tTitulo;
        public string Titulo { get { return _tTitulo; } set { _tTitulo = value; OnPropertyChanged("Titulo"); } }


        private string _p0;
        public string p0 { get { return _p0; } set { _p0 = value; OnPropertyChanged("p0"); } }
        private string _p1;
        public string p1 { get { return _p1; } set { _p1 = value; OnPropertyChanged("p1"); } }
        /// <summary>
        /// An r value of -1 means no answer is chosen yet, and Continuar refuses to go on while any
        /// of r0 to r4 is -1. Any other value is used as an index into that question's
        /// sdMultirespuesta list.
        /// </summary>
        private int _r0 = -1;
        public int r0 { get { return _r0; } set { _r0 = value; OnPropertyChanged("r0"); } }
        private int _r1 = -1;
        public int r1 { get { return _r1; } set { _r1 = value; OnPropertyChanged("r1"); } }
        private string _p2;
        public string p2 { get { return _p2; } set { _p2 = value; OnPropertyChanged("p2"); } }
        private string _p3;
        public string p3 { get { return _p3; } set { _p3 = value; OnPropertyChanged("p3"); } }
        private int _r2 = -1;
        public int r2 { get { return _r2; } set { _r2 = value; OnPropertyChanged("r2"); } }
        private int _r3 = -1;
        public int r3 { get { return _r3; } set { _r3 = value; OnPropertyChanged("r3"); } }
        private string _p4;
        public string p4 { get { return _p4; } set { _p4 = value; OnPropertyChanged("p4"); } }
        private int _r4 = -1;
        public int r4 { get { return _r4; } set { _r4 = value; OnPropertyChanged("r4"); } }

        /// <summary>
        /// All ten visibility flags start true. Setup turns off the pairs for question slots that
        /// the loaded questionnaire does not fill.
        /// </summary>
        private bool _vP0 = true;
        public bool visibleP0 { get { return _vP0; } set { _vP0 = value; OnPropertyChanged("visibleP0"); } }
        private bool _vP1 = true;
        public bool visibleP1 { get { return _vP1; } set { _vP1 = value; OnPropertyChanged("visibleP1"); } }
        private bool _vP2 = true;
        public bool visibleP2 { get { return _vP2; } set { _vP2 = value; OnPropertyChanged("visibleP2"); } }
        private bool _vP3 = true;
        public bool visibleP3 { get { return _vP3; } set { _vP3 = value; OnPropertyChanged("visibleP3"); } }
        private bool _vP4 = true;
        public bool visibleP4 { get { return _vP4; } set { _vP4 = value; OnPropertyChanged("visibleP4"); } }
        private bool _vR1 = true;
        public bool visibleR1 { get { return _vR1; } set { _vR1 = value; OnPropertyChanged("visibleR1"); } }
        private bool _vR2 = true;
        public bool visibleR2 { get { return _vR2; } set { _vR2 = value; OnPropertyChanged("visibleR2"); } }
        private bool _vR3 = true;
        public bool visibleR3 { get { return _vR3; } set { _vR3 = value; OnPropertyChanged("visibleR3"); } }
        private bool _vR4 = true;
        public bool visibleR4 { get { return _vR4; } set { _vR4 = value; OnPropertyChanged("visibleR4"); } }
        private bool _vR0 = true;
        public bool visibleR0 { get { return _vR0; } set { _vR0 = value; OnPropertyChanged("visibleR0"); } }
        string _value0;

        /// <summary>
        /// Setup runs before the commands are created, so inavigation and _appModel are already set
        /// when either command fires. Any exception in the constructor is caught and discarded.
        /// </summary>
        public CuestionarioTabaquismoViewModel(INavigation navigation)
        {
            try
            {
                // DependencyService.Get returns null when no implementation is registered, which
                // the null-conditional call tolerates. The Firebase plugin is called directly as
                // well.
                var analytics = DependencyService.Get<IAnalyticsService>();
                analytics?.LogEvent("CHKT_F4_Cuesitonario_Tabaquismo");
                Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Cuesitonario_Tabaquismo", "Page");
                var paramsss = new System.Collections.Generic.Dictionary<string, object>
{
    [Plugin.FirebaseAnalytics.ParameterName.ItemId] = 52,
    [Plugin.FirebaseAnalytics.ParameterName.ItemName] = "CHKT_F4_Cuesitonario_Tabaquismo"
};
                Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, paramsss);
                Setup(navigation);
                // Pushes the home page first, then passes the original navigation to
                // GarbagePageCollector.RemoveAllPages.
                HomePageCommand = new Command(async () =>
                {
                    await inavigation.PushAsync(new HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);
                });
                ContinuarCommand = new Command(() => Continuar());
            }
            catch (Exception exp)
            {
                var messageEx = exp.Message;
            }
        }

        private void Setup(INavigation navigation)
        {
            try
            {
                // Reads the AppModel once. Continuar later changes and saves this same instance
                // rather than reading storage again.
                _localStorage = DependencyService.Get<ILocalStorage>(DependencyFetchTarget.GlobalInstance);

                _appModel = _localStorage.ReadLocalData();
                inavigation = navigation;


                Titulo = _appModel.pacienteCHKT.pantalla.cuestionario.nomEncabezado;

                tDescripcion = _appModel.pacienteCHKT.pantalla.cuestionario.desTituloWeb;

                // The question count decides which slots are hidden. Each slot from n to 4 gets
                // its text and answer hidden and its r set to 0, so the -1 check in Continuar
                // passes for slots with no question. For example, n = 3 hides slots 3 and 4 and
                // leaves r0 to r2 at -1 until answered. With n = 0, or with 5 or more, no case
                // matches and every slot stays visible; with n = 0 all r values stay -1, so
                // Continuar only ever shows the alert.
                int n = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta.Count;
                switch (n)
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

                // i tracks the position of item. Each of the first five questions copies its
                // refContenido into the matching p slot, and questions past index 4 fall into
                // default and are not shown.
                int i = 0;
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
                        case 2:
                            p2 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            break;
                        case 3:
                            p3 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            break;
                        case 4:
                            p4 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refContenido;
                            break;
                        default:

                            break;
                    }

                    i++;

                }

            }
            catch (Exception exp)
            {
                var messageEx = exp.Message;
            }
        }

        /// <summary>
        /// Keeps the page in Processing for the whole round trip, and turns any exception into an
        /// alert instead of letting it escape.
        /// </summary>
        public async void Continuar()
        {
            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // Slots hidden by Setup already hold 0, so this checks only the questions actually
                // shown. A single unanswered shown question sends control to the alert branch.
                if (r0 != -1 && r1 != -1 && r2 != -1 && r3 != -1 && r4 != -1)
                {

                    int i = 0;

                    // nomCuestionario takes the automaton's current view name from
                    // posicionEnAutomata.viewActual.
                    cuestionarioContestados cuestionarioContestados = new cuestionarioContestados();
                    cuestionarioContestados.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
                    cuestionarioContestados.sdRespuesta = new System.Collections.Generic.List<SdRespuesta>();


                    // Walks the questions in order and pairs each question's refNombreCampo with
                    // the refValor of the option at that slot's index. For example, r1 = 2 sends
                    // sdPregunta[1].sdMultirespuesta[2].refValor. An index outside that list
                    // throws, which lands in the catch and its error alert. Questions after index
                    // 4 add nothing.
                    foreach (var item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
                    {


                        switch (i)
                        {
                            case 0:

                                cuestionarioContestados.sdRespuesta.Add(new SdRespuesta()
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r0].refValor
                                });
                                break;
                            case 1:

                                cuestionarioContestados.sdRespuesta.Add(new SdRespuesta()
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r1].refValor
                                });
                                break;
                            case 2:
                                cuestionarioContestados.sdRespuesta.Add(new SdRespuesta()
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r2].refValor
                                });
                                break;
                            case 3:
                                cuestionarioContestados.sdRespuesta.Add(new SdRespuesta()
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r3].refValor
                                });
                                break;
                            case 4:
                                cuestionarioContestados.sdRespuesta.Add(new SdRespuesta()
                                {
                                    refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].refNombreCampo,
                                    refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[i].sdMultirespuesta[r4].refValor
                                });
                                break;
                            default:

                                break;
                        }

                        i++;

                    }


                    // The answers are attached to the patient and saved before the network call,
                    // so they stay in local storage even if the call fails or returns no patient.
                    _appModel.pacienteCHKT.cuestionarioContestado = cuestionarioContestados;

                    _localStorage.SaveLocalData(_appModel);

                    // The whole patient record is sent, including the new cuestionarioContestado.
                    var response = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);

                    // A reply without the patient (a failed call) keeps the stored pacienteCHKT.
                    if (response?.paciente != null)
                    {
                        _appModel.pacienteCHKT = response;
                        _localStorage.SaveLocalData(_appModel);
                        // NavegacionCHKT.Navegacion is called only after the reply has replaced
                        // pacienteCHKT and been saved.
                        var page = NavegacionCHKT.Navegacion();

                        await inavigation.PushAsync(page);

                        SetPageState(AppEnumerators.PageStateEnum.Waiting);


                    }


                }
                else
                {
                    // Nothing is saved or sent on this path, and the user stays on the page to
                    // finish answering.
                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Verifique que todas las preguntas han sido contestadas.", "Aceptar");

                }
                // The state goes back to Waiting on every path; after an exception, in the catch.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch (Exception exp)
            {
                // The exception message is read but not used. The user sees only a generic error
                // alert.
                var messageEx = exp.Message;
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Ocurrió un error, intente de nuevo.", "Aceptar");
            }
        }



    }
}
