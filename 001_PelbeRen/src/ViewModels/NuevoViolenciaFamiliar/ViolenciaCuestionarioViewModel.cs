/*
 * The constructor finds or creates the InfoViolencia record for the session CURP, then
 * CargarEncuesta fetches the questions, picks the type to resume at and lets MostrarPaso fill the
 * bound labels. ContinuarCommand runs Continuar: the three answers are built from the check and
 * picker properties, stored through GuardarRespuestas, sent through EnviarRespuestas, and then
 * either _paso advances or FinalizarEncuesta reads the detection result. _paso, _cuestionarios and
 * infoViolencia are shared by these steps. infoViolencia is an object inside
 * _appModel.InfoViolencia, so every change to it persists whenever _appModel is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Constants;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages.NuevoViolenciaFamiliar;
using PelbeRen.Pages.ViolenciaFamiliar;
using PelbeRen.Pages.ViolenciaFamiliar.Models;
using Xamarin.Forms;
using Pregunta = PelbeRen.Pages.ViolenciaFamiliar.Pregunta;

namespace PelbeRen.ViewModels.NuevoViolenciaFamiliar
{
    /// <summary>
    /// Detection questionnaire: three Sí/No questions for each type of violence (psychological,
    /// physical, sexual), one type at a time, with "¿Quién lo hizo?" for each Sí. Each type's
    /// answers are kept on the device and sent as it is completed, so an interrupted questionnaire
    /// resumes at the first unanswered type. After the third type the detection points decide
    /// between the second questionnaire and the result page.
    /// </summary>
    public class ViolenciaCuestionarioViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        private INavigation _navigation;

        /// <summary>
        /// The questions are fetched once, in CargarEncuesta.
        /// </summary>
        private string URL_ENCUESTA = AppConstants.Url("https://cuestionario.example/msv-cuestionario/v1/encuesta/deteccion-violencia");

        private InfoViolencia infoViolencia;

        /// <summary>
        /// The violence types of the questionnaire in id order (1 psychological, 2 physical, 3
        /// sexual), and the index of the one on screen.
        /// </summary>
        private List<CuestionarioViolencia> _cuestionarios = new List<CuestionarioViolencia>();
        /// <summary>
        /// Ranges over 0 to 2; Respuestas, GuardarRespuestas and MostrarPaso all index by it.
        /// </summary>
        private int _paso;

        public ICommand ContinuarCommand { get; set; }

        public ViolenciaCuestionarioViewModel(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // One record per CURP is expected; if there are duplicates, FirstOrDefault takes the
            // first.
            infoViolencia = _appModel.InfoViolencia.FirstOrDefault(x => x.curp == _appModel.InfoSesion.CURP);
            if (infoViolencia == null)
            {
                infoViolencia = new InfoViolencia() { curp = _appModel.InfoSesion.CURP };
                // The new record joins the list but is written to storage only on the next
                // SaveLocalData, in GuardarRespuestas.
                _appModel.InfoViolencia.Add(infoViolencia);
            }

            // The lambda awaits a Task, so exceptions inside Continuar reach its own catch.
            ContinuarCommand = new Command(async () => await Continuar());

            // CargarEncuesta is async void, so the constructor returns before the questions
            // arrive; Continuar returns early while _cuestionarios is still empty, or after a
            // failed load.
            CargarEncuesta();
        }

        /// <summary>
        /// Who did it: the same options for the three questions, with the ids the old
        /// questionnaire used.
        /// </summary>
        private static List<PickerItem> Personas()
        {
            // A new list is built on each call, so each picker gets its own instance and
            // MostrarPaso can reset a picker by replacing its list.
            return new List<PickerItem>()
            {
                new PickerItem("1", "Pareja actual"),
                new PickerItem("2", "Pareja anterior"),
                new PickerItem("3", "Novio(a) actual o último"),
                new PickerItem("4", "Padre, madre o hermanos(as)"),
                new PickerItem("5", "Hijos(as)"),
                new PickerItem("6", "Otro Familiar"),
                new PickerItem("7", "En la Escuela"),
                new PickerItem("8", "En el trabajo"),
                new PickerItem("9", "En la calle"),
                new PickerItem("10", "Otro no señalado")
            };
        }

        /// <summary>
        /// Loads the questions and shows the first type that has no stored answers.
        /// </summary>
        private async void CargarEncuesta()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            try
            {
                var encuestas = await new Hepers.HttpHelper<Encuesta>().GetArrayAsync(URL_ENCUESTA);

                // An empty or missing reply leaves _cuestionarios empty, so Continuar does
                // nothing.
                if (encuestas == null || encuestas.Count == 0)
                {
                    Utils.ShowMessage("Ocurrió un error interno al procesar los datos, intente nuevamente.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    return;
                }

                // Only the first Encuesta is used; the title is null when tipoCuestionario is
                // missing.
                lblTituloDesc = encuestas[0].tipoCuestionario?.tipoCuestionario;
                // Sorting by idTipoViolencia makes indexes 0, 1 and 2 match the psychological,
                // physical and sexual cases of Respuestas and GuardarRespuestas; three types are
                // expected.
                _cuestionarios = encuestas[0].cuestionarioViolencia.OrderBy(x => x.tipoViolencia.idTipoViolencia).ToList();

                _paso = 0;
                // Skips the types that already have answers. Example: psychological and physical
                // stored gives _paso 0 → 1 → 2. The loop stops at 2 even when the sexual answers
                // are stored as well, so the third type is shown again.
                while (_paso < 2 && Respuestas(_paso).Count > 0)
                {
                    _paso++;
                }

                MostrarPaso();
            }
            catch (Exception ex)
            {
                // The message is read but not shown; the user sees the generic text.
                var e = ex.Message;
                Utils.ShowMessage("Ocurrió un error interno al procesar los datos, intente nuevamente.");
            }
            // Reached after both success and failure, so the page leaves Processing either way.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// The stored answers of a type (0 psychological, 1 physical, 2 sexual); an empty list when
        /// there are none yet.
        /// </summary>
        private List<RespuestasDTO> Respuestas(int paso)
        {
            List<RespuestasDTO> lista = null;
            switch (paso)
            {
                case 0: lista = infoViolencia.cuestionarioViolenciaPsicologica?.listRespuestaInDTO; break;
                case 1: lista = infoViolencia.cuestionarioViolenciaFisica?.listRespuestaInDTO; break;
                case 2: lista = infoViolencia.cuestionarioViolenciaSexual?.listRespuestaInDTO; break;
            }
            // A missing type object or a null list both come back as an empty list, so callers can
            // test Count safely.
            return lista ?? new List<RespuestasDTO>();
        }

        private void GuardarRespuestas(int paso, List<RespuestasDTO> lista)
        {
            switch (paso)
            {
                // The whole type object is replaced rather than its list being changed, and each
                // call saves the entire AppModel.
                case 0: infoViolencia.cuestionarioViolenciaPsicologica = new CuestionarioViolenciaPsicologica() { listRespuestaInDTO = lista }; break;
                case 1: infoViolencia.cuestionarioViolenciaFisica = new CuestionarioViolenciaFisica() { listRespuestaInDTO = lista }; break;
                case 2: infoViolencia.cuestionarioViolenciaSexual = new CuestionarioViolenciaSexual() { listRespuestaInDTO = lista }; break;
            }
            _localStorage.SaveLocalData(_appModel);
        }

        /// <summary>
        /// Shows the questions of the current type with no answer chosen.
        /// </summary>
        private void MostrarPaso()
        {
            var cuestionario = _cuestionarios[_paso];
            // Sorting by idCuestionario ties preguntas[0], [1] and [2] to Pregunta1–3 here and in
            // Continuar; at least three questions are needed.
            var preguntas = cuestionario.preguntas.OrderBy(x => x.idCuestionario).ToList();

            lblTipoViolencia = "Violencia " + cuestionario.tipoViolencia.tipoViolencia;
            lblPregunta1 = preguntas[0].pregunta;
            lblPregunta2 = preguntas[1].pregunta;
            lblPregunta3 = preguntas[2].pregunta;

            // These go through the setters, so setting each Sí to false also hides its person
            // picker.
            chkSi1 = chkNo1 = chkSi2 = chkNo2 = chkSi3 = chkNo3 = false;
            // New lists clear the pickers' previous choice as well.
            pkrPersona1 = Personas();
            pkrPersona2 = Personas();
            pkrPersona3 = Personas();
            // Clearing the chosen ids as well means Respuesta cannot reuse a choice left over from
            // the previous type.
            selectedPersona1 = selectedPersona2 = selectedPersona3 = null;

            visibleCuestionario = true;
            visibleButton = true;
        }

        /// <summary>
        /// One question's answer: Sí needs the person chosen; null when it is incomplete.
        /// </summary>
        private RespuestasDTO Respuesta(Pregunta pregunta, bool si, bool no, string persona, List<PickerItem> personas)
        {
            // Sí without a chosen person falls through, and since Sí clears No, the result is
            // null. Example: Sí with persona "3" gives idRespuestaAbierta 3 and "Novio(a) actual o
            // último" as its text.
            if (si && !string.IsNullOrEmpty(persona))
            {
                return new RespuestasDTO()
                {
                    idCuestionario = pregunta.idCuestionario,
                    idRespuesta = CTE.RESPUESTA_SI,
                    idRespuestaAbierta = int.Parse(persona),
                    descRespuestaAbierta = personas.First(x => x.Id == persona).Name
                };
            }

            // A No answer sends no open-answer id or text.
            if (no)
            {
                return new RespuestasDTO()
                {
                    idCuestionario = pregunta.idCuestionario,
                    idRespuesta = CTE.RESPUESTA_NO,
                    idRespuestaAbierta = null,
                    descRespuestaAbierta = null
                };
            }

            return null;
        }

        private async Task Continuar()
        {
            try
            {
                if (_cuestionarios.Count == 0)
                {
                    return;
                }

                var preguntas = _cuestionarios[_paso].preguntas.OrderBy(x => x.idCuestionario).ToList();

                var respuestas = new List<RespuestasDTO>()
                {
                    Respuesta(preguntas[0], chkSi1, chkNo1, selectedPersona1, pkrPersona1),
                    Respuesta(preguntas[1], chkSi2, chkNo2, selectedPersona2, pkrPersona2),
                    Respuesta(preguntas[2], chkSi3, chkNo3, selectedPersona3, pkrPersona3)
                };

                // One incomplete question blocks the whole type: nothing is stored or sent.
                if (respuestas.Any(x => x == null))
                {
                    Utils.ShowMessage("Es necesario completar toda la información");
                    return;
                }

                // Stored before sending, so if the send throws, this type still counts as answered
                // when the questionnaire is resumed.
                GuardarRespuestas(_paso, respuestas);

                await EnviarRespuestas(respuestas);

                // Types 0 and 1 move to the next type; after type 2 the questionnaire is
                // finalized.
                if (_paso < 2)
                {
                    _paso++;
                    MostrarPaso();
                    return;
                }

                await FinalizarEncuesta();
            }
            catch (Exception ex)
            {
                var e = ex.Message;
                Utils.ShowMessage("Ocurrió un error interno al procesar los datos, intente nuevamente.");
                // EnviarRespuestas or FinalizarEncuesta may have left the page in Processing when
                // they threw.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }

        /// <summary>
        /// Sends one type's answers with the record and its location, so the service keeps the
        /// questionnaire in progress (status 1, with its location) and it can be resumed.
        /// </summary>
        private async Task EnviarRespuestas(List<RespuestasDTO> respuestas)
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);

            var curp = _appModel.InfoSesion.CURP;
            // Location ids held as text are parsed first, falling back to the stored ints; a null
            // ubicacion fails TryParse and takes the fallback. Example: idEntidad "09" becomes 9.
            int? idEntidad = int.TryParse(infoViolencia.ubicacion?.idEntidad, out int entidad) ? entidad : infoViolencia.idEntidad;
            int? idLocalidad = int.TryParse(infoViolencia.ubicacion?.idMunicipio, out int localidad) ? localidad : infoViolencia.idLocalidad;

            // A questionnaire resumed on another device has no location here; the service keeps
            // the one it was started with.
            if (idEntidad == null || idLocalidad == null)
            {
                var datos = await ServiceClient.ObtenerDatosLocalizacion(curp);
                idEntidad = datos?.idEntidad;
                idLocalidad = datos?.idLocalidad;
            }

            // Every type is sent with the same idRegistroCuestionario; the reply is not read here.
            await ServiceClient.EnviarEncuestaVF(new RespuestasCuestionario()
            {
                curp = curp,
                idRegistroCuestionario = infoViolencia.idRegistroCuestionario,
                idEntidad = idEntidad,
                idLocalidad = idLocalidad,
                listRespuestaInDTO = respuestas
            });

            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Once the three types are sent, reads the detection points: none ends at the result
        /// page, any opens the second questionnaire.
        /// </summary>
        private async Task FinalizarEncuesta()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);

            var curp = _appModel.InfoSesion.CURP;
            // The CURP is kept so that the zero-points branch can remove this person's records.
            var resultado = await ServiceClient.FinalizarEncuestaVF(infoViolencia.idRegistroCuestionario);

            if (resultado == null || resultado.puntosDeteccionViolencia == null)
            {
                Utils.ShowMessage("Ocurrió un error interno al procesar los datos, intente nuevamente.");
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
                return;
            }

            // Zero points ends the flow; any other value is kept for the second questionnaire.
            if (resultado.puntosDeteccionViolencia == 0)
            {
                // MostrarDatos false and the image name are put in the shared PassData.Instance
                // before the page is pushed.
                PassData.Instance = new RespuestasViolencia()
                {
                    MostrarDatos = false,
                    Imagen = "vf_grupo_4348.png"
                };

                // The questionnaire is over, so its stored answers go.
                _appModel.InfoViolencia.RemoveAll(x => x.curp == curp);
                _localStorage.SaveLocalData(_appModel);

                await _navigation.PushAsync(new GraciasEncuestaPage());
            }
            else
            {
                // Unlike the zero case, the record stays, marked complete and carrying the points
                // and status the service returned.
                infoViolencia.cuestionarioDeteccionCompleto = true;
                infoViolencia.puntosDeteccionViolencia = resultado.puntosDeteccionViolencia;
                infoViolencia.idEstatus = resultado.idEstatus;
                _localStorage.SaveLocalData(_appModel);

                await _navigation.PushAsync(new FinalizaCuestionario1Page());
            }

            // The error branch returns earlier with its own Waiting; both navigation branches end
            // here.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        #region Properties

        private string _lblTipoViolencia;
        public string lblTipoViolencia
        {
            get { return _lblTipoViolencia; }
            set { _lblTipoViolencia = value; OnPropertyChanged("lblTipoViolencia"); }
        }

        private string _lblTituloDesc;
        public string lblTituloDesc
        {
            get { return _lblTituloDesc; }
            set { _lblTituloDesc = value; OnPropertyChanged("lblTituloDesc"); }
        }

        private bool _visibleCuestionario;
        public bool visibleCuestionario
        {
            get { return _visibleCuestionario; }
            set { _visibleCuestionario = value; OnPropertyChanged("visibleCuestionario"); }
        }

        private bool _visibleButton;
        public bool visibleButton
        {
            get { return _visibleButton; }
            set { _visibleButton = value; OnPropertyChanged("visibleButton"); }
        }

        private string _lblPregunta1;
        public string lblPregunta1
        {
            get { return _lblPregunta1; }
            set { _lblPregunta1 = value; OnPropertyChanged("lblPregunta1"); }
        }

        private string _lblPregunta2;
        public string lblPregunta2
        {
            get { return _lblPregunta2; }
            set { _lblPregunta2 = value; OnPropertyChanged("lblPregunta2"); }
        }

        private string _lblPregunta3;
        public string lblPregunta3
        {
            get { return _lblPregunta3; }
            set { _lblPregunta3 = value; OnPropertyChanged("lblPregunta3"); }
        }

        /// <summary>
        /// Sí and No of a question exclude each other; Sí shows who did it.
        /// </summary>
        private bool _chkSi1;
        public bool chkSi1
        {
            get { return _chkSi1; }
            set
            {
                _chkSi1 = value;
                OnPropertyChanged("chkSi1");
                // Setting No to false runs its setter, which clears Sí only when given true, so
                // the two setters do not loop. The picker's visibility follows Sí, but unchecking
                // Sí keeps selectedPersona1, which Respuesta then ignores.
                if (value) chkNo1 = false;
                visiblePersona1 = value;
            }
        }

        private bool _chkNo1;
        public bool chkNo1
        {
            get { return _chkNo1; }
            set
            {
                _chkNo1 = value;
                OnPropertyChanged("chkNo1");
                // Checking No clears Sí, whose setter hides the person picker.
                if (value) chkSi1 = false;
            }
        }

        private bool _chkSi2;
        public bool chkSi2
        {
            get { return _chkSi2; }
            set
            {
                _chkSi2 = value;
                OnPropertyChanged("chkSi2");
                if (value) chkNo2 = false;
                visiblePersona2 = value;
            }
        }

        private bool _chkNo2;
        public bool chkNo2
        {
            get { return _chkNo2; }
            set
            {
                _chkNo2 = value;
                OnPropertyChanged("chkNo2");
                if (value) chkSi2 = false;
            }
        }

        private bool _chkSi3;
        public bool chkSi3
        {
            get { return _chkSi3; }
            set
            {
                _chkSi3 = value;
                OnPropertyChanged("chkSi3");
                if (value) chkNo3 = false;
                visiblePersona3 = value;
            }
        }

        private bool _chkNo3;
        public bool chkNo3
        {
            get { return _chkNo3; }
            set
            {
                _chkNo3 = value;
                OnPropertyChanged("chkNo3");
                if (value) chkSi3 = false;
            }
        }

        private bool _visiblePersona1;
        public bool visiblePersona1
        {
            get { return _visiblePersona1; }
            set { _visiblePersona1 = value; OnPropertyChanged("visiblePersona1"); }
        }

        private bool _visiblePersona2;
        public bool visiblePersona2
        {
            get { return _visiblePersona2; }
            set { _visiblePersona2 = value; OnPropertyChanged("visiblePersona2"); }
        }

        private bool _visiblePersona3;
        public bool visiblePersona3
        {
            get { return _visiblePersona3; }
            set { _visiblePersona3 = value; OnPropertyChanged("visiblePersona3"); }
        }

        /// <summary>
        /// Replaced by MostrarPaso on each type, which also drops the picker's previous choice.
        /// </summary>
        private List<PickerItem> _pkrPersona1;
        public List<PickerItem> pkrPersona1
        {
            get { return _pkrPersona1; }
            set { _pkrPersona1 = value; OnPropertyChanged("pkrPersona1"); }
        }

        private List<PickerItem> _pkrPersona2;
        public List<PickerItem> pkrPersona2
        {
            get { return _pkrPersona2; }
            set { _pkrPersona2 = value; OnPropertyChanged("pkrPersona2"); }
        }

        private List<PickerItem> _pkrPersona3;
        public List<PickerItem> pkrPersona3
        {
            get { return _pkrPersona3; }
            set { _pkrPersona3 = value; OnPropertyChanged("pkrPersona3"); }
        }

        /// <summary>
        /// Id of the person chosen for each question (the picker's SelectedItem).
        /// </summary>
        private string _selectedPersona1;
        public string selectedPersona1
        {
            get { return _selectedPersona1; }
            set { _selectedPersona1 = value; OnPropertyChanged("selectedPersona1"); }
        }

        private string _selectedPersona2;
        public string selectedPersona2
        {
            get { return _selectedPersona2; }
            set { _selectedPersona2 = value; OnPropertyChanged("selectedPersona2"); }
        }

        private string _selectedPersona3;
        public string selectedPersona3
        {
            get { return _selectedPersona3; }
            set { _selectedPersona3 = value; OnPropertyChanged("selectedPersona3"); }
        }

        #endregion
    }
}
