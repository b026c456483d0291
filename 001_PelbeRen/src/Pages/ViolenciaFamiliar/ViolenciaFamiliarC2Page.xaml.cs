/*
 * Shows a questionnaire of nineteen answer rows, sends the chosen answers and then shows the
 * scored result. On construction the page starts downloading the questionnaire and fills the row
 * titles, grouped by violence type, once the download finishes. The submit handler reads every
 * row, stops with an alert if any row has no valid answer, and otherwise posts the answers paired
 * with each row's IdCuestionario. If the post returns a CURP, the page requests the final
 * evaluation, stores the data to show in Models.PassData.Instance, closes itself, and sends a
 * MessagingCenter message naming which result page should appear next.
 */
using PelbeRen.Constants;
using PelbeRen.Entities;
using PelbeRen.Hepers;
using PelbeRen.Interfaces;
using PelbeRen.Pages.ViolenciaFamiliar.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViolenciaFamiliarC2Page : ContentPage
    {
        /// <summary>
        /// Platform storage resolved through DependencyService; it is read once in the constructor
        /// and again when answers are submitted.
        /// </summary>
        private ILocalStorage _localStorage;
        /// <summary>
        /// Session snapshot read at construction; its CURP is the one sent with the answers, even
        /// though the submit handler re-reads storage.
        /// </summary>
        private AppModel _appModel;
        /// <summary>
        /// Endpoint that returns the questionnaire as an array; only its first element is used.
        /// </summary>
        private string URL_ENCUESTA = Classes.AppConstants.Url("https://msvfam-cuestionario.drarono.gob.mx/msv-cuestionario/v1/encuesta/grado-violencia");
        private string URL_ENVIAR_ENCUESTA_VIOLENCIA = Classes.AppConstants.Url("https://msvfam-cuestionario.drarono.gob.mx/msv-cuestionario/v1/encuesta/grado-violencia/enviarRespuestas");
        /// <summary>
        /// Base of the finalize endpoint; the registro id is appended to it per request.
        /// </summary>
        private string URL_FINALIZAR_ENCUESTA_VIOLENCIA = Classes.AppConstants.Url(@"https://msvfam-evaluacion-directorio.drarono.gob.mx/msv-evaluacion-directorio/v1/evaluacion/grado-violencia/finalizar/");
        /// <summary>
        /// Replaced by the downloaded questionnaire, which is null when the download fails or
        /// returns nothing.
        /// </summary>
        private Encuesta _encuesta = new Encuesta();

        /// <summary>
        /// Storage is read before InitializeComponent, so _appModel is ready before any UI code
        /// runs.
        /// </summary>
        public ViolenciaFamiliarC2Page()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            InitializeComponent();
            // Not awaited, so the constructor returns at once and the row titles appear only after
            // the download completes.
            CargarDatosIniciales();
        }

        /// <summary>
        /// Fills row titles only when the download succeeded and has exactly four violence-type
        /// groups; any other count leaves every title unset. Each group's first match supplies its
        /// questions in order, so type 1 fills rows 1-5, type 2 rows 6-10, type 3 rows 11-13 and
        /// type 4 rows 14-19.
        /// </summary>
        private async Task CargarDatosIniciales()
        {
            _encuesta = await ObtenerEncuesta(URL_ENCUESTA);
            if(_encuesta != null &&_encuesta.cuestionarioViolencia.Count == 4)
            {//tipificiacion = 1
                var _preguntitasTipificacion = _encuesta.cuestionarioViolencia.Where(x => x.tipoViolencia.idTipoViolencia == 1).OrderBy(x => x.preguntas[0].idCuestionario).ToList();
                if (_preguntitasTipificacion != null && _preguntitasTipificacion[0].preguntas[0] != null)
                {
                    // Each title gets its display number as a prefix, e.g. question text "X" in
                    // row 1 becomes "1. X", and the row keeps the question's idCuestionario for
                    // use at submit time.
                    pregunta1.PonerTitulo("1. " + _preguntitasTipificacion[0].preguntas[0].pregunta, _preguntitasTipificacion[0].preguntas[0].idCuestionario);
                    pregunta2.PonerTitulo("2. " + _preguntitasTipificacion[0].preguntas[1].pregunta, _preguntitasTipificacion[0].preguntas[1].idCuestionario);
                    pregunta3.PonerTitulo("3. " + _preguntitasTipificacion[0].preguntas[2].pregunta, _preguntitasTipificacion[0].preguntas[2].idCuestionario);
                    pregunta4.PonerTitulo("4. " + _preguntitasTipificacion[0].preguntas[3].pregunta, _preguntitasTipificacion[0].preguntas[3].idCuestionario);
                    pregunta5.PonerTitulo("5. " + _preguntitasTipificacion[0].preguntas[4].pregunta, _preguntitasTipificacion[0].preguntas[4].idCuestionario);
                }

                var _cuestionarioViolenciaDos = _encuesta.cuestionarioViolencia.Where(x => x.tipoViolencia.idTipoViolencia == 2).OrderBy(x => x.preguntas[1].idCuestionario).ToList();
                if (_cuestionarioViolenciaDos != null && _cuestionarioViolenciaDos[0].preguntas[0] != null)
                {
                    pregunta6.PonerTitulo("6. "+ _cuestionarioViolenciaDos[0].preguntas[0].pregunta, _cuestionarioViolenciaDos[0].preguntas[0].idCuestionario);
                    pregunta7.PonerTitulo("7. "+ _cuestionarioViolenciaDos[0].preguntas[1].pregunta, _cuestionarioViolenciaDos[0].preguntas[1].idCuestionario);
                    pregunta8.PonerTitulo("8. " + _cuestionarioViolenciaDos[0].preguntas[2].pregunta, _cuestionarioViolenciaDos[0].preguntas[2].idCuestionario);
                    pregunta9.PonerTitulo("9. " + _cuestionarioViolenciaDos[0].preguntas[3].pregunta, _cuestionarioViolenciaDos[0].preguntas[3].idCuestionario);
                    pregunta10.PonerTitulo("10. " + _cuestionarioViolenciaDos[0].preguntas[4].pregunta, _cuestionarioViolenciaDos[0].preguntas[4].idCuestionario);
                }

                var _cuestionarioViolenciaTres = _encuesta.cuestionarioViolencia.Where(x => x.tipoViolencia.idTipoViolencia == 3).OrderBy(x => x.preguntas[2].idCuestionario).ToList();
                if (_cuestionarioViolenciaTres != null && _cuestionarioViolenciaTres[0].preguntas[0] != null)
                {
                    // From this group on the question text is trimmed before the number is
                    // prefixed.
                    pregunta11.PonerTitulo("11. " + _cuestionarioViolenciaTres[0].preguntas[0].pregunta.Trim(), _cuestionarioViolenciaTres[0].preguntas[0].idCuestionario);
                    pregunta12.PonerTitulo("12. " + _cuestionarioViolenciaTres[0].preguntas[1].pregunta.Trim(), _cuestionarioViolenciaTres[0].preguntas[1].idCuestionario);
                    pregunta13.PonerTitulo("13. " + _cuestionarioViolenciaTres[0].preguntas[2].pregunta.Trim(), _cuestionarioViolenciaTres[0].preguntas[2].idCuestionario);
                }

                var _cuestionarioViolenciaFisica = _encuesta.cuestionarioViolencia.Where(x => x.tipoViolencia.idTipoViolencia == 4).OrderBy(x => x.preguntas[3].idCuestionario).ToList();
                if (_cuestionarioViolenciaFisica != null && _cuestionarioViolenciaFisica[0].preguntas[0] != null)
                {
                    pregunta14.PonerTitulo("14. " + _cuestionarioViolenciaFisica[0].preguntas[0].pregunta.Trim(), _cuestionarioViolenciaFisica[0].preguntas[0].idCuestionario);
                    pregunta15.PonerTitulo("15. " + _cuestionarioViolenciaFisica[0].preguntas[1].pregunta.Trim(), _cuestionarioViolenciaFisica[0].preguntas[1].idCuestionario);
                    pregunta16.PonerTitulo("16. " + _cuestionarioViolenciaFisica[0].preguntas[2].pregunta.Trim(), _cuestionarioViolenciaFisica[0].preguntas[2].idCuestionario);
                    pregunta17.PonerTitulo("17. " + _cuestionarioViolenciaFisica[0].preguntas[3].pregunta.Trim(), _cuestionarioViolenciaFisica[0].preguntas[3].idCuestionario);
                    pregunta18.PonerTitulo("18. " + _cuestionarioViolenciaFisica[0].preguntas[4].pregunta.Trim(), _cuestionarioViolenciaFisica[0].preguntas[4].idCuestionario);
                    pregunta19.PonerTitulo("19. " + _cuestionarioViolenciaFisica[0].preguntas[5].pregunta.Trim(), _cuestionarioViolenciaFisica[0].preguntas[5].idCuestionario);
                }
            }
        }

        /// <summary>
        /// Turns a row's selection into a model: CTE.SIN_RESPUESTA becomes CTE.RESPUESTA_ERROR, and
        /// any other selection is passed through unchanged. The method runs synchronously despite
        /// returning a Task.
        /// </summary>
        private async Task<RespuestaTipo4Model> ValidarRepuesta(RenglonTipo4 pregunta)
        {
            var _respuesta = pregunta.ObtenerSeleccion();

            if (_respuesta == CTE.SIN_RESPUESTA)
            {
                return new RespuestaTipo4Model
                {
                    idRespuesta = CTE.RESPUESTA_ERROR
                };
            }          

            return new RespuestaTipo4Model
            {
                idRespuesta = _respuesta
            };
        }

        /// <summary>
        /// Returns the first questionnaire of the array response, or null when the response is null
        /// or any exception is raised. An empty array also ends as null, because indexing element 0
        /// throws and the catch swallows it.
        /// </summary>
        private async Task<Encuesta> ObtenerEncuesta(string endPoint)
        {
            try
            {
                var _http = new HttpHelper<Encuesta>();
                List<Encuesta> _response = await _http.GetArrayAsync(endPoint);

                if (_response != null)
                {
                    return _response[0];
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Validates all nineteen rows, posts the answers, requests the evaluation and routes to
        /// one of two result pages. The rows are read one after another before any check.
        /// </summary>
        private async void Button_Clicked(object sender, EventArgs e)
        {

            var Respuesta1 = await ValidarRepuesta(pregunta1);
            var Respuesta2 = await ValidarRepuesta(pregunta2);
            var Respuesta3 = await ValidarRepuesta(pregunta3);
            var Respuesta4 = await ValidarRepuesta(pregunta4);
            var Respuesta5 = await ValidarRepuesta(pregunta5);
            var Respuesta6 = await ValidarRepuesta(pregunta6);
            var Respuesta7 = await ValidarRepuesta(pregunta7);
            var Respuesta8 = await ValidarRepuesta(pregunta8);
            var Respuesta9 = await ValidarRepuesta(pregunta9);
            var Respuesta10 = await ValidarRepuesta(pregunta10);
            var Respuesta11 = await ValidarRepuesta(pregunta11);
            var Respuesta12 = await ValidarRepuesta(pregunta12);
            var Respuesta13 = await ValidarRepuesta(pregunta13);
            var Respuesta14 = await ValidarRepuesta(pregunta14);
            var Respuesta15 = await ValidarRepuesta(pregunta15);
            var Respuesta16 = await ValidarRepuesta(pregunta16);
            var Respuesta17 = await ValidarRepuesta(pregunta17);
            var Respuesta18 = await ValidarRepuesta(pregunta18);
            var Respuesta19 = await ValidarRepuesta(pregunta19);

            // Any id at or below zero blocks submission, so a single unanswered row stops the
            // whole send.
            if (Respuesta1.idRespuesta <= 0 
                || Respuesta2.idRespuesta <= 0
                || Respuesta3.idRespuesta <= 0 
                || Respuesta4.idRespuesta <= 0
                || Respuesta5.idRespuesta <= 0
                || Respuesta6.idRespuesta <= 0 
                || Respuesta7.idRespuesta <= 0
                || Respuesta8.idRespuesta <= 0
                || Respuesta9.idRespuesta <= 0
                || Respuesta10.idRespuesta <= 0
                || Respuesta11.idRespuesta <= 0
                || Respuesta12.idRespuesta <= 0
                || Respuesta13.idRespuesta <= 0
                || Respuesta14.idRespuesta <= 0
                || Respuesta15.idRespuesta <= 0
                || Respuesta16.idRespuesta <= 0
                || Respuesta17.idRespuesta <= 0
                || Respuesta18.idRespuesta <= 0
                || Respuesta19.idRespuesta <= 0
                )
            {
                // Shown on the current main page, not on this page; the user stays here to finish
                // the form.
                await Application.Current.MainPage.DisplayAlert("Aviso"
                                                                , "Es necesario completar toda la información"
                                                                , "Ok");
                return;
            }

            // Built in row order 1 to 19, each entry pairing the row's stored idCuestionario with
            // its chosen answer id.
            var _listRespuestas = new List<ListRespuestaInDTO>();

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta1.IdCuestionario,
                idRespuesta = Respuesta1.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta2.IdCuestionario,
                idRespuesta = Respuesta2.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta3.IdCuestionario,
                idRespuesta = Respuesta3.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta4.IdCuestionario,
                idRespuesta = Respuesta4.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta5.IdCuestionario,
                idRespuesta = Respuesta5.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta6.IdCuestionario,
                idRespuesta = Respuesta6.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta7.IdCuestionario,
                idRespuesta = Respuesta7.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta8.IdCuestionario,
                idRespuesta = Respuesta8.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta9.IdCuestionario,
                idRespuesta = Respuesta9.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta10.IdCuestionario,
                idRespuesta = Respuesta10.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta11.IdCuestionario,
                idRespuesta = Respuesta11.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta12.IdCuestionario,
                idRespuesta = Respuesta12.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta13.IdCuestionario,
                idRespuesta = Respuesta13.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta14.IdCuestionario,
                idRespuesta = Respuesta14.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta15.IdCuestionario,
                idRespuesta = Respuesta15.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta16.IdCuestionario,
                idRespuesta = Respuesta16.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta17.IdCuestionario,
                idRespuesta = Respuesta17.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta18.IdCuestionario,
                idRespuesta = Respuesta18.idRespuesta
            });

            _listRespuestas.Add(new ListRespuestaInDTO()
            {
                idCuestionario = pregunta19.IdCuestionario,
                idRespuesta = Respuesta19.idRespuesta
            });

            // Fresh read from storage, used for idRegistroCuestionario; this local hides the
            // field, so the CURP below comes from the field loaded at construction.
            var _appModel = _localStorage.ReadLocalData();

            // This local request object is separate from the _encuesta field that holds the
            // downloaded questionnaire.
            var _encuesta = new EnviarEncuesta();
            _encuesta.curp = this._appModel.InfoSesion.CURP;
            _encuesta.idRegistroCuestionario = _appModel.PacienteEncuesta.idRegistroCuestionario;
            _encuesta.listRespuestaInDTO = _listRespuestas;

            // With an empty answer list the page closes and the thank-you message is sent without
            // posting anything.
            if (_listRespuestas.Count == 0) 
            {
                await this.Navigation.PopAsync();
                MessagingCenter.Send("mostrar_pagina_de_agradecimiento_encuesta", "mostrar_pagina_de_agradecimiento_encuesta");
                return;
            }

            var _http = new HttpHelper<EnviarEncuesta>();
            // The post response is read as an EnviarEncuesta; its curp and idRegistroCuestionario
            // decide whether and how the evaluation is requested.
            var _respuesta_envio_encuesta = await _http.PostObjectAsync(URL_ENVIAR_ENCUESTA_VIOLENCIA, _encuesta);

            if(_respuesta_envio_encuesta != null) 
            {
                // Only a response carrying a non-empty CURP continues; otherwise the handler ends
                // with no message and the page stays open.
                if (!String.IsNullOrEmpty(_respuesta_envio_encuesta.curp)) 
                {
                    var _http_resultado = new HttpHelper<ResultadoViolencia>();
                    // The base's trailing slash is trimmed and exactly one is re-added, so
                    // registro id 57 yields the base followed by "/57" with a single separator.
                    var _resultado = await _http_resultado.GetObjectAsync(URL_FINALIZAR_ENCUESTA_VIOLENCIA.TrimEnd('/') + '/' + _respuesta_envio_encuesta.idRegistroCuestionario);
                    if (_resultado != null)
                    {
                        // A severity index of zero selects the page without charts, so no score
                        // data is filled.
                        if (_resultado.indiceSeveridadViolenciaPareja == 0)
                        {
                            // Set before closing and before the message goes out, so the data is
                            // already in place when the message is sent.
                            Models.PassData.Instance = new Models.RespuestasViolencia()
                            {
                                MostrarDatos = false,
                                Imagen = "vf_grupo_4348.png"                            
                            };

                            // Closed without animation in this branch; the chart branch below uses
                            // the default animated pop.
                            await this.Navigation.PopAsync(false);
                            MessagingCenter.Send("mostrar_pagina_violencia_final", "mostrar_pagina_violencia_final");

                        }
                        else
                        {
                            // Copies the first four result entries in order: R1 to R4 get their
                            // point totals converted to int, L1 to L4 their type labels.
                            Models.RespuestasViolencia _Data = new Models.RespuestasViolencia();
                            _Data.R1 = Convert.ToInt32(_resultado.resultados[0].totalPuntos);
                            _Data.R2 = Convert.ToInt32(_resultado.resultados[1].totalPuntos);
                            _Data.R3 = Convert.ToInt32(_resultado.resultados[2].totalPuntos);
                            _Data.R4 = Convert.ToInt32(_resultado.resultados[3].totalPuntos);
                            _Data.L1 = _resultado.resultados[0].tipoViolencia.tipoViolencia;
                            _Data.L2 = _resultado.resultados[1].tipoViolencia.tipoViolencia;
                            _Data.L3 = _resultado.resultados[2].tipoViolencia.tipoViolencia;
                            _Data.L4 = _resultado.resultados[3].tipoViolencia.tipoViolencia;
                            _Data.Mensaje = _resultado.mensaje;
                            _Data.IndiceSeveridad = _resultado.indiceSeveridadViolenciaPareja;
                            _Data.MostrarDatos = true;
                            // Index 3 or higher selects one image and any other non-zero index
                            // another, e.g. index 2 gives vf_grupo_4344.png and index 3 gives
                            // vf_grupo_4345.png.
                            if (_resultado.indiceSeveridadViolenciaPareja >= 3)
                            {
                                _Data.Imagen = "vf_grupo_4345.png";
                            }
                            else
                            {
                                _Data.Imagen = "vf_grupo_4344.png";
                            }
                            // Stored before the pop and the message, the same order as in the
                            // zero-severity branch.
                            Models.PassData.Instance = _Data;
                            await this.Navigation.PopAsync();
                            MessagingCenter.Send("mostrar_pagina_violencia_final_con_graficas", "mostrar_pagina_violencia_final_con_graficas");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the page without animation and without sending answers; the returned Task is not
        /// awaited, so the handler exits at once.
        /// </summary>
        private void ToolbarItemCerrar_Clicked(object sender, EventArgs e)
        {
            this.Navigation.PopAsync(false);
        }
    }
}
