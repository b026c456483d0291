/*
 * Runs a nine-question family-violence detection survey. On construction it fetches the questions
 * and the list of federal entities to fill the page. Separately it makes sure the session user,
 * identified by CURP, exists on the user service, then opens a new questionnaire record whose id
 * is kept in _id_nuevo_cuestionario. Choosing an entity loads that entity's municipalities into
 * the second picker. On submit the page checks both pickers and all nine answers, waits for the
 * questionnaire record, posts the answers, saves the record id locally and requests the result,
 * then pops itself and tells the next page what to show through a MessagingCenter message.
 */
using PelbeRen.Classes;
using PelbeRen.Constants;
using PelbeRen.Entities;
using PelbeRen.Hepers;
using PelbeRen.Interfaces;
using PelbeRen.Pages.ViolenciaFamiliar.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViolenciaFamiliarC1Page : ContentPage
    {
        /// <summary>
        /// Id of the questionnaire record returned by the start call; 0 means no record has been
        /// obtained yet, and submission is refused while it stays 0.
        /// </summary>
        int _id_nuevo_cuestionario = 0;
        /// <summary>
        /// Starts as an already completed task so that awaiting it is harmless before the
        /// constructor replaces it; Button_Clicked awaits it and may replace it again with a retry.
        /// </summary>
        Task _tareaIniciarEncuesta = Task.CompletedTask;
        private ILocalStorage _localStorage;
        /// <summary>
        /// Local session data read once in the constructor; its InfoSesion supplies the CURP and
        /// contact fields used to build the user and questionnaire requests.
        /// </summary>
        AppModel _appModel;

        /// <summary>
        /// Each endpoint is passed through AppConstants.Url; the ones that take a path value are
        /// later trimmed of a trailing slash and joined with exactly one slash before the CURP,
        /// entity id or record id.
        /// </summary>
        String URL_ENTIDADES = Classes.AppConstants.Url("https://directorio.example/msv-evaluacion-directorio/v1/directorio/entidadesConCentrosVictimas");
        String URL_LOCALIDADES = Classes.AppConstants.Url("https://directorio.example/msv-evaluacion-directorio/v1/directorio/localidades/");
        String URL_ENCUESTA = Classes.AppConstants.Url("https://cuestionario.example/msv-cuestionario/v1/encuesta/deteccion-violencia");
        String URL_VALIDAR_USUARIO = Classes.AppConstants.Url("https://usuario.example/msv-usuario/v1/usuario/");
        String URL_INSERTAR_USUARIO = Classes.AppConstants.Url("https://usuario.example/msv-usuario/v1/usuario/alta");
        String URL_INICIAR_ENCUESTA = Classes.AppConstants.Url("https://cuestionario.example/msv-cuestionario/v1/encuesta/deteccion-violencia/iniciarCuestionario/");
        String URL_ENVIAR_RESPUESTAS = Classes.AppConstants.Url("https://cuestionario.example/msv-cuestionario/v1/encuesta/deteccion-violencia/enviarRespuestas");
        String URL_FINALIZAR_ENCUESTA = Classes.AppConstants.Url("https://directorio.example/msv-evaluacion-directorio/v1/evaluacion/deteccion-violencia/finalizar/");

        /// <summary>
        /// Replaced by the result of ObtenerEncuesta, which may be null when loading fails.
        /// </summary>
        Encuesta _encuesta = new Encuesta();
        /// <summary>
        /// The constructor starts loading the questions, and in parallel registers the user and then
        /// starts the questionnaire, in that order. The submit button waits for the second chain.
        /// </summary>
        public ViolenciaFamiliarC1Page()
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            InitializeComponent();

            // Runs asynchronously and its task is not kept, so the constructor returns while the
            // questions and entity list are still loading.
            CargarDatosIniciales();

            // The questionnaire starts only after PrepararUsuario has finished. If the start call
            // fails or returns null, _id_nuevo_cuestionario stays 0 and submission is refused.
            _tareaIniciarEncuesta = PrepararEIniciarEncuesta();
        }

        private async Task PrepararEIniciarEncuesta()
        {
            try
            {
                // User registration must complete before the start call because the questionnaire
                // is opened for the same CURP.
                await PrepararUsuario();
                await InciarEncuesta();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Metodo para preparar usuario, validacion de usuario
        /// </summary>
        /// <returns></returns>
        private async Task PrepararUsuario()
        {
            // For a URL ending in "/", TrimEnd removes the slash and one is added back, giving
            // ".../usuario/" followed by the CURP with a single separator.
            String URL_ENDPOINT_VALIDAR = URL_VALIDAR_USUARIO.TrimEnd('/') + "/" + _appModel.InfoSesion.CURP;
            var httpHelper = new HttpHelper<UsuarioViolenciaFamiliar>();

            var sincro = await httpHelper.GetObjectAsync(URL_ENDPOINT_VALIDAR);
            // A null reply from the lookup is taken to mean the user is not registered, so a new
            // one is posted built from the session data.
            if (sincro == null)
            {
                UsuarioViolenciaFamiliar entidad = new UsuarioViolenciaFamiliar();
                entidad.curp = _appModel.InfoSesion.CURP;
                entidad.correo = _appModel.InfoSesion.Correo;
                entidad.nombre = _appModel.InfoSesion?.PersonaNombre;
                entidad.telefonoCasa = _appModel.InfoSesion?.numTel;
                entidad.telefonoCelular = _appModel.InfoSesion?.numTelNew;

                // The session holds no sex or age, so the request is sent with an empty sex, age 0
                // and derechoHabiente set to 1.
                entidad.sexo = "";
                entidad.edad = 0;
                entidad.derechoHabiente = 1;
                var httpHelper2 = new HttpHelper<UsuarioViolenciaFamiliar>();
                var xsyncronizado = await httpHelper2.PostObjectAsync(URL_INSERTAR_USUARIO, entidad);
                // A failed registration only shows an alert and does not throw, so InciarEncuesta
                // still runs afterwards.
                if (xsyncronizado == null)
                {
                    await this.DisplayAlert("DRARONO Digital", "No se pudo procesar la solicitud", "Aviso");
                }
            }
        }

        private async Task InciarEncuesta()
        {
            String URL_ENDPOINT_VALIDAR = URL_INICIAR_ENCUESTA.TrimEnd('/') + "/" + _appModel.InfoSesion.CURP;
            var httpHelper = new HttpHelper<IniciarEncuesta>();

            // The reply carries idRegistroCuestionario, the record id later sent with the answers
            // and used to fetch the result.
            IniciarEncuesta objIniciarEncuesta = await httpHelper.GetObjectAsync(URL_ENDPOINT_VALIDAR);
            // On a null reply the field keeps its previous value, which is 0 unless an earlier
            // attempt succeeded.
            if (objIniciarEncuesta != null)
            {
                _id_nuevo_cuestionario = objIniciarEncuesta.idRegistroCuestionario;
            }
        }

        /// <summary>
        /// Metodo para cargar las preguntas de la encuesta y el combo de entidades
        /// </summary>
        /// <returns></returns>
        private async Task CargarDatosIniciales()
        {
            //obtenemos la encuesta..
            this._encuesta = await ObtenerEncuesta(URL_ENCUESTA);

            // Titles are filled only when the survey has exactly three question groups, one per
            // violence type; otherwise the rows keep their default titles but the entity list is
            // still loaded.
            if (_encuesta != null && _encuesta.cuestionarioViolencia.Count == 3)
            {
                //Tipo violencia 1 Psicologica
                var CuestionariosViolencia1 = _encuesta.cuestionarioViolencia.Where(x => x.tipoViolencia.idTipoViolencia == 1).OrderBy(x => x.preguntas[0].idCuestionario).ToList();

                if (CuestionariosViolencia1 != null)
                {
                    if (CuestionariosViolencia1[0].preguntas[0] != null)
                    {
                        pregunta1.PonerTitulo(CuestionariosViolencia1[0].preguntas[0].pregunta);
                        pregunta2.PonerTitulo(CuestionariosViolencia1[0].preguntas[1].pregunta);
                        pregunta3.PonerTitulo(CuestionariosViolencia1[0].preguntas[2].pregunta);
                    }
                }

                //Tipo violencia 2 Fisica
                var CuestionariosViolencia2 = _encuesta.cuestionarioViolencia.Where(x => x.tipoViolencia.idTipoViolencia == 2).OrderBy(x => x.preguntas[1].idCuestionario).ToList();

                if (CuestionariosViolencia2 != null)
                {
                    if (CuestionariosViolencia2[0].preguntas[0] != null)
                    {
                        pregunta4.PonerTitulo(CuestionariosViolencia2[0].preguntas[0].pregunta);
                        pregunta5.PonerTitulo(CuestionariosViolencia2[0].preguntas[1].pregunta);
                        pregunta6.PonerTitulo(CuestionariosViolencia2[0].preguntas[2].pregunta);
                    }
                }

                //Tipo violencia 3 Sexual
                var CuestionariosViolencia3 = _encuesta.cuestionarioViolencia.Where(x => x.tipoViolencia.idTipoViolencia == 3).OrderBy(x => x.preguntas[2].idCuestionario).ToList();

                if (CuestionariosViolencia3 != null)
                {
                    if (CuestionariosViolencia3[0].preguntas[0] != null)
                    {
                        // Only the type 3 question texts are trimmed of surrounding whitespace
                        // before being shown.
                        pregunta7.PonerTitulo(CuestionariosViolencia3[0].preguntas[0].pregunta.Trim());
                        pregunta8.PonerTitulo(CuestionariosViolencia3[0].preguntas[1].pregunta.Trim());
                        pregunta9.PonerTitulo(CuestionariosViolencia3[0].preguntas[2].pregunta.Trim());
                    }
                }
            }

            // Loaded after the survey titles; when null, the picker keeps its current binding
            // context and offers nothing new.
            List<ComboItemModel> entidadesList = await LlenarComboEntidades(URL_ENTIDADES);
            if (entidadesList != null)
            {
                this.comboEntidades.BindingContext = new ComboViewModel(entidadesList);
            }
        }

        /// <summary>
        /// Volver a la pantalla principal
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ToolbarItemCerrar_Clicked(object sender, EventArgs e)
        {
            // Pushes the home page first, then hands the navigation stack to
            // GarbagePageCollector.RemoveAllPages.
            await Navigation.PushAsync(new HomePage2());
            GarbagePageCollector.RemoveAllPages(Navigation);
        }

        /// <summary>
        /// Validar una respuesta de acuerdo a la pregunta
        /// </summary>
        /// <param name="pregunta"></param>
        private async Task<RespuestaTipo2Model> ValidarRepuesta(RenglonTipo2 pregunta)
        {
            // Maps a row's selection to an answer. No selection gives RESPUESTA_ERROR, and No
            // gives RESPUESTA_NO. Yes is accepted only when the row's combo id is above 0, and any
            // other case also gives RESPUESTA_ERROR.
            var SeleccionPregunta = pregunta.ObtenerSeleccion();
            RespuestaTipo2Model Respuesta = new RespuestaTipo2Model();

            if (SeleccionPregunta == CTE.SIN_RESPUESTA)
            {
                Respuesta = new RespuestaTipo2Model
                {
                    idRespuesta = CTE.RESPUESTA_ERROR,
                };
            }
            else if (SeleccionPregunta == CTE.RESPUESTA_SI && pregunta.ObtenerIdComboRespuesta() > 0)
            {
                // A Yes answer also carries the row's combo value in idValorCombo; a Yes with
                // combo id 0 falls through to the error branch.
                Respuesta = new RespuestaTipo2Model
                {
                    idRespuesta = CTE.RESPUESTA_SI,
                    idValorCombo = pregunta.ObtenerIdComboRespuesta(), //la respuesta del combo
                };
            }
            else if (SeleccionPregunta == CTE.RESPUESTA_NO)
            {
                Respuesta = new RespuestaTipo2Model
                {
                    idRespuesta = CTE.RESPUESTA_NO,
                };
            }
            else
            {
                Respuesta = new RespuestaTipo2Model
                {
                    idRespuesta = CTE.RESPUESTA_ERROR,
                };
            }

            return Respuesta;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {

            //VALIDAMOS EL COMBO DE ENTIDAD
            if (comboEntidades.SelectedItem == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Aviso", "Selecciona la entidad federativa", "Ok");
                return;
            }

            //VALIDAMOS EL COMBO DE LOCALIDAD
            if (comboLocalidades.SelectedItem == null)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Aviso", "Selecciona el municipio", "Ok");
                return;
            }

            //VALIDAR LA RESPUESTA..
            RespuestaTipo2Model Respuesta1 = await ValidarRepuesta(pregunta1);
            RespuestaTipo2Model Respuesta2 = await ValidarRepuesta(pregunta2);
            RespuestaTipo2Model Respuesta3 = await ValidarRepuesta(pregunta3);

            RespuestaTipo2Model Respuesta4 = await ValidarRepuesta(pregunta4);
            RespuestaTipo2Model Respuesta5 = await ValidarRepuesta(pregunta5);
            RespuestaTipo2Model Respuesta6 = await ValidarRepuesta(pregunta6);

            RespuestaTipo2Model Respuesta7 = await ValidarRepuesta(pregunta7);
            RespuestaTipo2Model Respuesta8 = await ValidarRepuesta(pregunta8);
            RespuestaTipo2Model Respuesta9 = await ValidarRepuesta(pregunta9);

            // Submission continues only when all nine answers have a positive idRespuesta, so a
            // single unanswered or incomplete row stops it with one alert.
            if (Respuesta1.idRespuesta <= 0 || Respuesta2.idRespuesta <= 0 || Respuesta3.idRespuesta <= 0 || Respuesta4.idRespuesta <= 0
                || Respuesta5.idRespuesta <= 0 || Respuesta6.idRespuesta <= 0 || Respuesta7.idRespuesta <= 0 || Respuesta8.idRespuesta <= 0
                || Respuesta9.idRespuesta <= 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Aviso", "Es necesario completar toda la información", "Ok");
                return;
            }

            // The retry below runs at most once per tap. Because PrepararEIniciarEncuesta catches
            // every exception, awaiting this task does not throw, and success is judged only by
            // _id_nuevo_cuestionario.
            await _tareaIniciarEncuesta;
            if (_id_nuevo_cuestionario == 0)
            {
                // Repeats both registration and start, since either step may have failed on the
                // first attempt.
                _tareaIniciarEncuesta = PrepararEIniciarEncuesta();
                await _tareaIniciarEncuesta;
            }
            if (_id_nuevo_cuestionario == 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Aviso", "No se pudo procesar la solicitud", "Ok");
                return;
            }

            // These locals shadow the fields and reread local storage, so the PacienteEncuesta
            // saved below is written onto the freshly read data.
            var _localStorage = DependencyService.Get<ILocalStorage>();
            var _appModel = _localStorage.ReadLocalData();
            //ENVIAR RESPUESTAS...
            EnviarEncuesta objEnviarEncuesta = new EnviarEncuesta();
            objEnviarEncuesta.curp = _appModel.InfoSesion.CURP;
            objEnviarEncuesta.idEntidad = ((ComboItemModel)this.comboEntidades.SelectedItem).Id;
            objEnviarEncuesta.idLocalidad = ((ComboItemModel)this.comboLocalidades.SelectedItem).Id;
            // Links the answers to the record opened by InciarEncuesta.
            objEnviarEncuesta.idRegistroCuestionario = _id_nuevo_cuestionario;

            //armamos las respuestas..
            List<ListRespuestaInDTO> respuestas = new List<ListRespuestaInDTO>();

            // Answer ids are fixed by row position: row N is sent as idCuestionario N, so rows 1
            // to 3 are the type 1 questions, 4 to 6 type 2 and 7 to 9 type 3.
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 1, idRespuesta = (int)Respuesta1.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 2, idRespuesta = (int)Respuesta2.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 3, idRespuesta = (int)Respuesta3.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 4, idRespuesta = (int)Respuesta4.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 5, idRespuesta = (int)Respuesta5.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 6, idRespuesta = (int)Respuesta6.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 7, idRespuesta = (int)Respuesta7.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 8, idRespuesta = (int)Respuesta8.idRespuesta });
            respuestas.Add(new ListRespuestaInDTO { idCuestionario = 9, idRespuesta = (int)Respuesta9.idRespuesta });

            objEnviarEncuesta.listRespuestaInDTO = respuestas;

            var httpHelper = new HttpHelper<EnviarEncuesta>();
            var enviarEncuesta = await httpHelper.PostObjectAsync(URL_ENVIAR_RESPUESTAS, objEnviarEncuesta);

            // The post counts as successful only when the reply echoes a non-empty CURP; otherwise
            // nothing is saved, no message is shown and the page stays open.
            if (enviarEncuesta != null && !string.IsNullOrEmpty(enviarEncuesta.curp))
            {
                //SE GUARDA LA RESPUESTA DE LA ENCUESTA
                _appModel.PacienteEncuesta.idRegistroCuestionario = _id_nuevo_cuestionario;
                _appModel.PacienteEncuesta.curp = _appModel.InfoSesion.CURP;

                // Persists the record id and CURP locally before the result is requested, so they
                // are kept even if the result request fails.
                _localStorage.SaveLocalData(_appModel);

                //SE OBTIENE EL RESULTADO DE LA ENCUESTA.
                String URL_ENDPOINT_VALIDAR = URL_FINALIZAR_ENCUESTA.TrimEnd('/') + "/" + _id_nuevo_cuestionario.ToString();

                var httpHelper2 = new HttpHelper<FinalizarEncuesta>();
                // The record id is appended to the finalize URL; for a record id of 57, the
                // request goes to ".../finalizar/57".
                FinalizarEncuesta objFinalizarEncuesta = await httpHelper2.GetObjectAsync(URL_ENDPOINT_VALIDAR);

                // A score of exactly 0 leads to the final page without details. Any other score,
                // or a null reply, leads to the second part of the survey instead.
                if (objFinalizarEncuesta != null && objFinalizarEncuesta.puntosDeteccionViolencia == 0)
                {
                    // Shared through PassData.Instance so the page opened by the message can read
                    // what to display.
                    PassData.Instance = new RespuestasViolencia { MostrarDatos = false, Imagen = "vf_grupo_4348.png" };

                    await Navigation.PopAsync(false);
                    MessagingCenter.Send<string>("mostrar_pagina_violencia_final", "mostrar_pagina_violencia_final");
                }
                else
                {
                    // The page is popped without animation before the message is sent, in both
                    // branches.
                    await Navigation.PopAsync(false);
                    MessagingCenter.Send<string>("mostrar_iniciar_encuesta_2", "mostrar_iniciar_encuesta_2");
                }
            }
        }

        /// <summary>
        /// Metodo para llenar el combo de entidades federativas
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private async Task<List<ComboItemModel>> LlenarComboEntidades(string endPoint)
        {
            try
            {
                var httpHelper = new HttpHelper<EntidadFederativaModel>();
                // The reply is a JSON array of entities; each is mapped to a picker item with its
                // id and name.
                List<EntidadFederativaModel> entidades = await httpHelper.GetArrayAsync(endPoint);

                if (entidades != null)
                {
                    var items = new List<ComboItemModel>();
                    foreach (var ent in entidades)
                    {
                        items.Add(new ComboItemModel
                        {
                            Id = ent.idEntidad,
                            Descripcion = ent.nombreEntidad
                        });
                    }

                    return items;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, like a null reply, is reported to the caller as null.
                return null;
            }
        }

        /// <summary>
        /// Metodo para llenar el combo de localidades
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private async Task<List<ComboItemModel>> LlenarComboLocalidades(string endPoint)
        {
            try
            {
                var httpHelper = new HttpHelper<LocalidadModel>();
                // Same mapping as for entities, but each item's Id is the municipality id, which
                // Button_Clicked sends as idLocalidad.
                List<LocalidadModel> localidades = await httpHelper.GetArrayAsync(endPoint);

                if (localidades != null)
                {
                    var items = new List<ComboItemModel>();
                    foreach (var loc in localidades)
                    {
                        items.Add(new ComboItemModel
                        {
                            Id = loc.idMunicipio,
                            Descripcion = loc.nombreMunicipio
                        });
                    }

                    return items;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Metodo para obtener la encuesta
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private async Task<Encuesta> ObtenerEncuesta(string endPoint)
        {
            try
            {
                var httpHelper = new HttpHelper<Encuesta>();
                // The endpoint returns an array, and only its first element is used as the survey.
                List<Encuesta> resultados = await httpHelper.GetArrayAsync(endPoint);

                if (resultados != null)
                {
                    // An empty array makes this index throw, which the catch below turns into a
                    // null result.
                    return resultados[0];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private async void comboEntidades_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs whenever the entity picker changes; a selection that is not a ComboItemModel is
            // ignored.
            var entidad = comboEntidades.SelectedItem as ComboItemModel;

            if (entidad != null)
            {
                // Builds the municipality URL from the entity id; for entity 9 it ends in
                // "/localidades/9".
                String URL_ENDPOINT_NUEVO = URL_LOCALIDADES.TrimEnd('/') + "/" + entidad.Id.ToString();

                List<ComboItemModel> localidadFederativaList = await LlenarComboLocalidades(URL_ENDPOINT_NUEVO);
                if (localidadFederativaList != null)
                {
                    // A new view model replaces the municipality list; when loading returns null,
                    // the previous entity's list stays bound.
                    this.comboLocalidades.BindingContext = new ComboViewModel(localidadFederativaList);
                }
            }
        }
    }
}
