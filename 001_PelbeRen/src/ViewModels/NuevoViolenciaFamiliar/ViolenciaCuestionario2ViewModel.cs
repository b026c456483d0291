/*
 * Runs a questionnaire screen with up to nineteen frequency questions and restores, saves and
 * submits its answers. The constructor loads the stored record for the session CURP, takes the
 * questions of the first survey, sorts them by idCuestionario and fills the numbered per-position
 * properties, setting a selection flag for each answer already saved. Each answer picked
 * afterwards goes through SeleccionarOpcion, which updates or appends a RespuestasDTO on the
 * shared infoViolencia record, writes the whole AppModel back to local storage and reveals the
 * next question or the continue button. ContinuarCommand sends the collected answers, asks the
 * service to finalize and turns the result into a RespuestasViolencia in PassData.Instance. It
 * then deletes the local record and opens the thanks page.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using FFImageLoading.Svg.Forms;
using PelbeRen.Interfaces;
using PelbeRen.Pages.ViolenciaFamiliar;
using PelbeRen.Pages.ViolenciaFamiliar.Models;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.NuevoViolenciaFamiliar
{
    /// <summary>
    /// Exposes each of nineteen question positions as its own set of bindable properties: a text,
    /// an id string, four selection flags and, from position 2 on, a visibility flag. Positions are
    /// assigned by sorted question id in LlenarLista. Visibility advances as answers arrive, one
    /// question at a time.
    /// </summary>
    public class ViolenciaCuestionario2ViewModel : ObservableObject
    {
        /// <summary>
        /// Resolved once in the constructor through DependencyService. The constructor then uses it
        /// for the initial read, and the answer handler and the command use it for every save.
        /// </summary>
        private ILocalStorage _localStorage;
        /// <summary>
        /// The in-memory copy of all local data. It is read once and then mutated in place, so
        /// every SaveLocalData call here writes the whole model as currently held, not only this
        /// screen's record.
        /// </summary>
        private AppModel _appModel;
        /// <summary>
        /// Used only to push the thanks page after a successful finalize.
        /// </summary>
        private INavigation _navigation;

        /// <summary>
        /// The survey list handed to the constructor. ObtenerEncuesta reads only its first element
        /// and skips all work when the list is null.
        /// </summary>
        List<Encuesta> _encuesta = new List<Encuesta>();
        /// <summary>
        /// Backing store of listEncuesta: each question text prefixed with its 1-based position,
        /// for example "3. " for the third sorted question. Only LlenarLista adds to it, one entry
        /// per item in listaEncuesta.
        /// </summary>
        private List<EncuestaItem> _listEncuesta = new List<EncuestaItem>();
        /// <summary>
        /// Flat list of every question taken from the first survey, re-sorted by idCuestionario.
        /// Its order alone decides which position, 1 to 19, each question occupies.
        /// </summary>
        private List<EncuestaItem> listaEncuesta = new List<EncuestaItem>();
        /// <summary>
        /// Backing store of listRespuestas, the four answer choices built in the constructor.
        /// </summary>
        private List<Res> _listRespuestas = new List<Res>();

        /// <summary>
        /// Per-position state: the four select flags mirror a restored answer (Nunca is id 3,
        /// Algunas 4, Varias 5, Muchas 6), and visibleN reveals position N. No visible1 exists, so
        /// the first question has no visibility flag in this class. These are public fields, and
        /// writing one directly bypasses OnPropertyChanged, so only assignments made through the
        /// matching property reach bindings.
        /// </summary>
        public bool _selectNunca1, _selectVarias1, _selectAlgunas1, _selectMuchas1;
        public bool _selectNunca2, _selectVarias2, _selectAlgunas2, _selectMuchas2, _visible2;
        public bool _selectNunca3, _selectVarias3, _selectAlgunas3, _selectMuchas3, _visible3;
        public bool _selectNunca4, _selectVarias4, _selectAlgunas4, _selectMuchas4, _visible4;
        public bool _selectNunca5, _selectVarias5, _selectAlgunas5, _selectMuchas5, _visible5;
        public bool _selectNunca6, _selectVarias6, _selectAlgunas6, _selectMuchas6, _visible6;
        public bool _selectNunca7, _selectVarias7, _selectAlgunas7, _selectMuchas7, _visible7;
        public bool _selectNunca8, _selectVarias8, _selectAlgunas8, _selectMuchas8, _visible8;
        public bool _selectNunca9, _selectVarias9, _selectAlgunas9, _selectMuchas9, _visible9;
        public bool _selectNunca10, _selectVarias10, _selectAlgunas10, _selectMuchas10, _visible10;
        public bool _selectNunca11, _selectVarias11, _selectAlgunas11, _selectMuchas11, _visible11;
        public bool _selectNunca12, _selectVarias12, _selectAlgunas12, _selectMuchas12, _visible12;
        public bool _selectNunca13, _selectVarias13, _selectAlgunas13, _selectMuchas13, _visible13;
        public bool _selectNunca14, _selectVarias14, _selectAlgunas14, _selectMuchas14, _visible14;
        public bool _selectNunca15, _selectVarias15, _selectAlgunas15, _selectMuchas15, _visible15;
        public bool _selectNunca16, _selectVarias16, _selectAlgunas16, _selectMuchas16, _visible16;
        public bool _selectNunca17, _selectVarias17, _selectAlgunas17, _selectMuchas17, _visible17;
        public bool _selectNunca18, _selectVarias18, _selectAlgunas18, _selectMuchas18, _visible18;
        public bool _selectNunca19, _selectVarias19, _selectAlgunas19, _selectMuchas19, _visible19;
        /// <summary>
        /// Backing field for visibleButton, the flag after question 19.
        /// </summary>
        public bool _visibleButton;

        /// <summary>
        /// The questionnaire record for the signed-in CURP. It starts as a blank instance, and the
        /// constructor replaces it when a stored record matches. SeleccionarOpcion adds answers to
        /// it and ContinuarCommand sends its curp, idRegistroCuestionario and answer list.
        /// </summary>
        InfoViolencia infoViolencia = new InfoViolencia();

        /// <summary>
        /// Display text and id string for position 1. The same pair repeats for positions 2 to 19,
        /// and both start as empty strings until LlenarLista fills them.
        /// </summary>
        public string _pregunta1 = string.Empty;
        public string _IdCuestionario1 = string.Empty;

        public string _pregunta2 = string.Empty;
        public string _IdCuestionario2 = string.Empty;

        public string _pregunta3 = string.Empty;
        public string _IdCuestionario3 = string.Empty;

        public string _pregunta4 = string.Empty;
        public string _IdCuestionario4 = string.Empty;

        public string _pregunta5 = string.Empty;
        public string _IdCuestionario5 = string.Empty;

        public string _pregunta6 = string.Empty;
        public string _IdCuestionario6 = string.Empty;

        public string _pregunta7 = string.Empty;
        public string _IdCuestionario7 = string.Empty;

        public string _pregunta8 = string.Empty;
        public string _IdCuestionario8 = string.Empty;

        public string _pregunta9 = string.Empty;
        public string _IdCuestionario9 = string.Empty;

        public string _pregunta10 = string.Empty;
        public string _IdCuestionario10 = string.Empty;

        public string _pregunta11 = string.Empty;
        public string _IdCuestionario11 = string.Empty;

        public string _pregunta12 = string.Empty;
        public string _IdCuestionario12 = string.Empty;

        public string _pregunta13 = string.Empty;
        public string _IdCuestionario13 = string.Empty;

        public string _pregunta14 = string.Empty;
        public string _IdCuestionario14 = string.Empty;

        public string _pregunta15 = string.Empty;
        public string _IdCuestionario15 = string.Empty;

        public string _pregunta16 = string.Empty;
        public string _IdCuestionario16 = string.Empty;

        public string _pregunta17 = string.Empty;
        public string _IdCuestionario17 = string.Empty;

        public string _pregunta18 = string.Empty;
        public string _IdCuestionario18 = string.Empty;

        public string _pregunta19 = string.Empty;
        public string _IdCuestionario19 = string.Empty;

        /// <summary>
        /// One answer choice. Id is the number written to RespuestasDTO.idRespuesta and matched by
        /// the switch in LlenarLista, and Name is the label shown for it.
        /// </summary>
        public class Res
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Null until Setup assigns it. The property raises no change notification, so the
        /// constructor must create the command before anything binds to it.
        /// </summary>
        public ICommand ContinuarCommand { get; set; }

        /// <summary>
        /// The order of steps matters. Stored data is read first to pick infoViolencia, the answer
        /// choices are built, the questions are loaded and restored (which needs infoViolencia),
        /// screen analytics are logged, and the command is created last.
        /// </summary>
        public ViolenciaCuestionario2ViewModel(INavigation navigation, List<Encuesta> encuesta)
        {
            _encuesta = encuesta;
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            // Read once here. Later saves write this same instance back, including any changes
            // made to other records in it since it was read.
            _appModel = _localStorage.ReadLocalData();
            // With no stored records at all, infoViolencia keeps the blank instance from its
            // initializer. With records but none for the session CURP, FirstOrDefault yields null
            // and a new blank instance is used instead. That new instance is not added to
            // _appModel.InfoViolencia.
            if (_appModel.InfoViolencia.Count > 0)
            {
                infoViolencia = _appModel.InfoViolencia.FirstOrDefault(x => x.curp == _appModel.InfoSesion.CURP);
                if (infoViolencia == null)
                {
                    infoViolencia = new InfoViolencia();
                }
            }


            // These Id values must match the case labels 3 to 6 in LlenarLista and the ids passed
            // to SeleccionarOpcion. For example, an answer saved with id 5 comes back on reload as
            // selectVariasN set to true for that question's position.
            listRespuestas = new List<Res>()
            {
                new Res(){ Id = 3, Name = "Nunca"},
                new Res(){ Id = 4, Name = "Algunas veces"},
                new Res(){ Id = 5, Name = "Varias veces"},
                new Res(){ Id = 6, Name = "Muchas veces"}
            };

            // Must follow the infoViolencia lookup above, because LlenarLista reads the saved
            // answers in that record to restore flags and visibility.
            ObtenerEncuesta();
            // The null-conditional call skips this event when no IAnalyticsService is registered
            // with DependencyService.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Violencia_Familiar_Cuestionario_2");
            var crossFirebaseAnalytics = CrossFirebaseAnalytics.Current;
            crossFirebaseAnalytics.SetCurrentScreen("Violencia_Familiar_Cuestionario_2", "Page");

            // Parameters for a SelectContent event. ItemName repeats the screen name and ItemId is
            // passed unchanged.
            var parameters = new Dictionary<string, object> {
                    { ParameterName.ItemId, 81 },
                    { ParameterName.ItemName, "Violencia_Familiar_Cuestionario_2" }
                };
            crossFirebaseAnalytics.LogEvent(EventName.SelectContent, parameters);
            // Runs last, so the command exists before the constructor returns.
            Setup();
        }

        /// <summary>
        /// Only assigns ContinuarCommand; the method itself awaits nothing. The awaits are inside
        /// the command's lambda, which runs again on each execution of the command.
        /// </summary>
        public async void Setup()
        {
            ContinuarCommand = new Command(async () =>
            {
                try
                {
                    // Processing covers both service calls. Each way out below (success, null
                    // response or exception) sets Waiting again.
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    // Sends every answer collected on infoViolencia, keyed by the record's curp
                    // and idRegistroCuestionario. If no answer was chosen in this or an earlier
                    // session, cuestionarioGradoViolencia is null, reading listRespuestaInDTO
                    // throws, and control goes to the catch with the generic message.
                    await ServiceClient.EnviarRespuestasVF(new CuestionarioGradoViolencia()
                    {
                        curp = infoViolencia.curp,
                        idRegistroCuestionario = infoViolencia.idRegistroCuestionario,
                        listRespuestaInDTO = infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO
                    });

                    // Finalizing is called with only the registration id, so the answers must
                    // already have been sent. That is why this await follows the send.
                    var response = await ServiceClient.FinalizarGradoViolenciaVF(infoViolencia.idRegistroCuestionario);
                    // A null response skips the result, the cleanup and the navigation. The page
                    // just returns to Waiting and the local record with its answers stays saved.
                    if (response != null)
                    {
                        // An overall index of exactly 0 produces a result without scores or
                        // labels, with MostrarDatos false and a fixed image.
                        if (response.indiceSeveridadViolenciaPareja == 0)
                        {
                            PassData.Instance = new RespuestasViolencia()
                            {
                                MostrarDatos = false,
                                Imagen = "vf_grupo_4348.png"
                            };

                            // The stored record for this CURP is deleted only after a non-null
                            // finalize response. A failure before this point leaves the saved
                            // answers in place for another attempt.
                            _appModel.InfoViolencia.RemoveAll(x => x.curp == _appModel.InfoSesion.CURP);

                            _localStorage.SaveLocalData(_appModel);

                            // The thanks page is pushed only after the cleanup has been saved.
                            await _navigation.PushAsync(new GraciasEncuestaPage());
                        }
                        else
                        {
                            // Any non-zero overall index reads four per-type results. Entries 0 to
                            // 3 of resultados feed R1 to R4 and L1 to L4 in that order, so fewer
                            // than four entries throws and ends in the catch.
                            var tempRes = new RespuestasViolencia();

                            // The point totals go through Convert.ToInt32 and are stored as whole
                            // numbers for display.
                            tempRes.R1 = Convert.ToInt32(response.resultados[0].totalPuntos);
                            tempRes.R2 = Convert.ToInt32(response.resultados[1].totalPuntos);
                            tempRes.R3 = Convert.ToInt32(response.resultados[2].totalPuntos);
                            tempRes.R4 = Convert.ToInt32(response.resultados[3].totalPuntos);

                            // A per-type severity of 2 or more appends " severa" to the type name.
                            // For example, indices 1, 2, 0 and 3 leave L1 and L3 as the bare type
                            // names and give L2 and L4 the suffix.
                            if ((response.resultados[0].indiceSeveridad) >= 2)
                            {
                                tempRes.L1 = response.resultados[0].tipoViolencia.tipoViolencia + " severa";
                            }
                            else
                            {
                                tempRes.L1 = response.resultados[0].tipoViolencia.tipoViolencia;
                            }

                            // Same severity rule as above, applied to the second result.
                            if ((response.resultados[1].indiceSeveridad) >= 2)
                            {
                                tempRes.L2 = response.resultados[1].tipoViolencia.tipoViolencia + " severa";
                            }
                            else
                            {
                                tempRes.L2 = response.resultados[1].tipoViolencia.tipoViolencia;
                            }

                            // Same rule, applied to the third result.
                            if ((response.resultados[2].indiceSeveridad) >= 2)
                            {
                                tempRes.L3 = response.resultados[2].tipoViolencia.tipoViolencia + " severa";
                            }
                            else
                            {
                                tempRes.L3 = response.resultados[2].tipoViolencia.tipoViolencia;
                            }

                            // Same rule, applied to the fourth result.
                            if ((response.resultados[3].indiceSeveridad) >= 2)
                            {
                                tempRes.L4 = response.resultados[3].tipoViolencia.tipoViolencia + " severa";
                            }
                            else
                            {
                                tempRes.L4 = response.resultados[3].tipoViolencia.tipoViolencia;
                            }

                            // The overall message and index are copied unchanged. MostrarDatos
                            // true marks this result as carrying scores and labels, unlike the
                            // zero-index branch.
                            tempRes.Mensaje = response.mensaje;
                            tempRes.IndiceSeveridad = response.indiceSeveridadViolenciaPareja;
                            tempRes.MostrarDatos = true;

                            // Image choice by overall index. Values of 3 or more take one image
                            // and anything lower takes the other, so index 2 gives
                            // "vf_grupo_4344.png" and index 4 gives "vf_grupo_4345.png". Index 0
                            // never reaches here.
                            if (response.indiceSeveridadViolenciaPareja >= 3)
                            {
                                tempRes.Imagen = "vf_grupo_4345.png";
                            }
                            else
                            {
                                tempRes.Imagen = "vf_grupo_4344.png";
                            }

                            // The result reaches the next screen through the static
                            // PassData.Instance rather than a constructor argument, so it is set
                            // before navigation.
                            PassData.Instance = tempRes;

                            // Same cleanup as the zero-index branch: the record is removed and the
                            // model saved before the page change.
                            _appModel.InfoViolencia.RemoveAll(x => x.curp == _appModel.InfoSesion.CURP);

                            _localStorage.SaveLocalData(_appModel);

                            await _navigation.PushAsync(new GraciasEncuestaPage());
                        }
                    }

                    // Reached after navigation finishes or straight away when the response was
                    // null.
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                catch (Exception ex)
                {
                    // Any failure in either service call or while reading the response lands here.
                    // The user sees a generic retry message and the local record is left as it
                    // was.
                    var e = ex.Message;
                    Utils.ShowMessage("Ocurrió un error interno al procesar los datos, intente nuevamente.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
        }

        /// <summary>
        /// Builds listaEncuesta from the first survey and then fills the positions. A null list
        /// leaves every position empty. An empty list makes _encuesta[0] throw, and the catch
        /// resets listaEncuesta to an empty list.
        /// </summary>
        public void ObtenerEncuesta()
        {
            try
            {
                if (_encuesta != null)
                {
                    // Only the first survey is used. The questions of each of its
                    // cuestionarioViolencia groups are appended in group order, and that order is
                    // discarded by the sort below.
                    foreach (var cuestionario in _encuesta[0].cuestionarioViolencia)
                    {
                        for (var i = 0; i < cuestionario.preguntas.Count; i++)
                        {
                            // Each question is copied into a new EncuestaItem with its id, text
                            // and respuestas as given; no numbering is added yet.
                            listaEncuesta.Add(
                                new EncuestaItem(cuestionario.preguntas[i].idCuestionario,
                                cuestionario.preguntas[i].pregunta,
                                cuestionario.preguntas[i].respuestas));
                        }
                    }

                    // Sorting by idCuestionario fixes each question's position: ids 10, 11 and 12
                    // land in positions 1, 2 and 3. OrderBy is stable, so questions sharing an id
                    // keep the order in which they were appended.
                    listaEncuesta = listaEncuesta.OrderBy(x => x.idCuestionario).ToList();

                    // Runs only if flattening and sorting succeeded. LlenarLista catches its own
                    // exceptions, so the catch below is never reached from inside it.
                    LlenarLista();
                }
            }
            catch (Exception)
            {
                // Reached only before LlenarLista ran, so no position is filled and the page shows
                // no questions.
                listaEncuesta = new List<EncuestaItem>();
            }
        }

        /// <summary>
        /// Records one answer for question idCuestionario. It updates the existing entries for that
        /// id or appends a new one, copies the answers onto the stored record for the session CURP,
        /// saves the whole AppModel and reveals the next step. txtRespuesta is written to
        /// descRespuestaAbierta, idRespuestaAbierta is set to null, and exceptions are caught
        /// inside.
        /// </summary>
        public void SeleccionarOpcion(int idCuestionario, string txtRespuesta, int idRespuesta)
        {
            try
            {
                // An update rewrites every entry already holding this id, so answering the same
                // question again never adds an entry. For example, choosing 4 and then 6 for id 12
                // leaves one entry with idRespuesta 6.
                if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == idCuestionario).Count() > 0)
                {
                    // ToList forces the lazy Select to run. Without it the lambda, and so the
                    // assignment, would never execute.
                    infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == idCuestionario).Select(x =>
                    {
                        x.idRespuesta = idRespuesta;
                        return x;
                    }).ToList();

                    // Three passes over the same filter each set one field. They touch different
                    // fields, so their order does not change the outcome.
                    infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == idCuestionario).Select(x =>
                    {
                        x.idRespuestaAbierta = null;
                        return x;
                    }).ToList();

                    // The free text passed in replaces any earlier description for this id.
                    infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == idCuestionario).Select(x =>
                    {
                        x.descRespuestaAbierta = txtRespuesta;
                        return x;
                    }).ToList();
                }
                else
                {
                    // The first answer for the record creates the container and its list, which
                    // later calls and ContinuarCommand rely on.
                    if (infoViolencia.cuestionarioGradoViolencia == null)
                    {
                        infoViolencia.cuestionarioGradoViolencia = new CuestionarioGradoViolencia();
                        infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO = new List<RespuestasDTO>();
                    }

                    // New entries start with no idRespuestaAbierta, the same state the update path
                    // leaves behind.
                    infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Add(new RespuestasDTO
                    {
                        idCuestionario = idCuestionario,
                        idRespuesta = idRespuesta,
                        idRespuestaAbierta = null,
                        descRespuestaAbierta = txtRespuesta
                    });
                }

                // Attaches the current answers to the stored record whose curp equals the session
                // CURP, again run through ToList. If no stored record has that CURP, nothing is
                // attached and the save below keeps no answers from this screen.
                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                {
                    x.cuestionarioGradoViolencia = infoViolencia.cuestionarioGradoViolencia;
                    return x;
                }).ToList();

                // Saving on every answer keeps partial progress, which the constructor and
                // LlenarLista restore the next time this screen opens.
                _localStorage.SaveLocalData(_appModel);

                // Reveals by question id, not by position: id 10 shows question 2, id 11 question
                // 3, and so on up to 27 for question 19 (id minus 8 gives the position revealed).
                // Id 28 shows the continue button. Any other id is saved but reveals nothing, and
                // flags are only ever set to true here.
                switch (idCuestionario)
                {
                    case 10: visible2 = true; break;
                    case 11: visible3 = true; break;
                    case 12: visible4 = true; break;
                    case 13: visible5 = true; break;
                    case 14: visible6 = true; break;
                    case 15: visible7 = true; break;
                    case 16: visible8 = true; break;
                    case 17: visible9 = true; break;
                    case 18: visible10 = true; break;
                    case 19: visible11 = true; break;
                    case 20: visible12 = true; break;
                    case 21: visible13 = true; break;
                    case 22: visible14 = true; break;
                    case 23: visible15 = true; break;
                    case 24: visible16 = true; break;
                    case 25: visible17 = true; break;
                    case 26: visible18 = true; break;
                    case 27: visible19 = true; break;
                    case 28: visibleButton = true; break;
                }
            }
            catch (Exception ex)
            {
                var e = ex.Message;
            }
        }

        /// <summary>
        /// Walks listaEncuesta in sorted order, appends a numbered copy of each item to
        /// listEncuesta and fills the properties for positions 1 to 19; items after the nineteenth
        /// only reach listEncuesta. The listEncuesta[numPregunta - 1] reads assume listEncuesta was
        /// empty on entry, so that index is the item just added. ObtenerEncuesta is the only caller
        /// here.
        /// </summary>
        public void LlenarLista()
        {

            try
            {

                // The 1-based position of the current item. It selects the case below and supplies
                // the "N. " prefix on the text.
                int numPregunta = 1;

                foreach (var item in listaEncuesta)
                {
                    // Adding through the getter changes the existing list in place, so no
                    // listEncuesta notification is raised for these additions.
                    listEncuesta.Add(new EncuestaItem(item.idCuestionario, numPregunta.ToString()+". "+ item.pregunta, item.respuestas));
                    // Each case copies the numbered text and id to its position's properties. If
                    // an answer is saved for that question id, it sets the matching select flag
                    // and reveals the next position.
                    switch (numPregunta)
                    {
                        case 1:
                            pregunta1 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario1 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            // Uses the first saved entry for this question id. idRespuesta.Value
                            // throws when that entry has no idRespuesta, and the catch at the end
                            // then stops the loop, leaving later positions unfilled.
                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                // Answer ids 3 to 6 map to Nunca, Algunas, Varias and Muchas,
                                // matching listRespuestas. Any other id sets no flag, yet the next
                                // position is still revealed. For example, a saved answer with
                                // idCuestionario 10 and idRespuesta 5, sorted first, sets
                                // selectVarias1 and visible2.
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca1 = true; break;
                                    case 4: selectAlgunas1 = true; break;
                                    case 5: selectVarias1 = true; break;
                                    case 6: selectMuchas1 = true; break;
                                }

                                // Here reveals go by position, while SeleccionarOpcion reveals by
                                // id. The two agree when the sorted ids run from 10 to 28.
                                visible2 = true;
                            }
                            break;
                        // Same steps as position 1. A saved answer here reveals position 3.
                        case 2:
                            pregunta2 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario2 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca2 = true; break;
                                    case 4: selectAlgunas2 = true; break;
                                    case 5: selectVarias2 = true; break;
                                    case 6: selectMuchas2 = true; break;
                                }

                                visible3 = true;
                            }
                            break;
                        case 3:
                            pregunta3 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario3 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca3 = true; break;
                                    case 4: selectAlgunas3 = true; break;
                                    case 5: selectVarias3 = true; break;
                                    case 6: selectMuchas3 = true; break;
                                }

                                visible4 = true;
                            }
                            break;
                        case 4:
                            pregunta4 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario4 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca4 = true; break;
                                    case 4: selectAlgunas4 = true; break;
                                    case 5: selectVarias4 = true; break;
                                    case 6: selectMuchas4 = true; break;
                                }

                                visible5 = true;
                            }
                            break;
                        case 5:
                            pregunta5 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario5 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca5 = true; break;
                                    case 4: selectAlgunas5 = true; break;
                                    case 5: selectVarias5 = true; break;
                                    case 6: selectMuchas5 = true; break;
                                }

                                visible6 = true;
                            }
                            break;
                        case 6:
                            pregunta6 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario6 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca6 = true; break;
                                    case 4: selectAlgunas6 = true; break;
                                    case 5: selectVarias6 = true; break;
                                    case 6: selectMuchas6 = true; break;
                                }

                                visible7 = true;
                            }
                            break;
                        case 7:
                            pregunta7 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario7 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca7 = true; break;
                                    case 4: selectAlgunas7 = true; break;
                                    case 5: selectVarias7 = true; break;
                                    case 6: selectMuchas7 = true; break;
                                }

                                visible8 = true;
                            }
                            break;
                        case 8:
                            pregunta8 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario8 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca8 = true; break;
                                    case 4: selectAlgunas8 = true; break;
                                    case 5: selectVarias8 = true; break;
                                    case 6: selectMuchas8 = true; break;
                                }

                                visible9 = true;
                            }
                            break;
                        case 9:
                            pregunta9 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario9 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca9 = true; break;
                                    case 4: selectAlgunas9 = true; break;
                                    case 5: selectVarias9 = true; break;
                                    case 6: selectMuchas9 = true; break;
                                }

                                visible10 = true;
                            }
                            break;
                        // From this position on the prefix has two digits, so labels read "10. ",
                        // "11. " and so on.
                        case 10:
                            pregunta10 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario10 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca10 = true; break;
                                    case 4: selectAlgunas10 = true; break;
                                    case 5: selectVarias10 = true; break;
                                    case 6: selectMuchas10 = true; break;
                                }

                                visible11 = true;
                            }
                            break;
                        case 11:
                            pregunta11 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario11 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca11 = true; break;
                                    case 4: selectAlgunas11 = true; break;
                                    case 5: selectVarias11 = true; break;
                                    case 6: selectMuchas11 = true; break;
                                }

                                visible12 = true;
                            }
                            break;
                        case 12:
                            pregunta12 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario12 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca12 = true; break;
                                    case 4: selectAlgunas12 = true; break;
                                    case 5: selectVarias12 = true; break;
                                    case 6: selectMuchas12 = true; break;
                                }

                                visible13 = true;
                            }
                            break;
                        case 13:
                            pregunta13 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario13 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca13 = true; break;
                                    case 4: selectAlgunas13 = true; break;
                                    case 5: selectVarias13 = true; break;
                                    case 6: selectMuchas13 = true; break;
                                }

                                visible14 = true;
                            }
                            break;
                        case 14:
                            pregunta14 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario14 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca14 = true; break;
                                    case 4: selectAlgunas14 = true; break;
                                    case 5: selectVarias14 = true; break;
                                    case 6: selectMuchas14 = true; break;
                                }

                                visible15 = true;
                            }
                            break;
                        case 15:
                            pregunta15 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario15 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca15 = true; break;
                                    case 4: selectAlgunas15 = true; break;
                                    case 5: selectVarias15 = true; break;
                                    case 6: selectMuchas15 = true; break;
                                }

                                visible16 = true;
                            }
                            break;
                        case 16:
                            pregunta16 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario16 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca16 = true; break;
                                    case 4: selectAlgunas16 = true; break;
                                    case 5: selectVarias16 = true; break;
                                    case 6: selectMuchas16 = true; break;
                                }

                                visible17 = true;
                            }
                            break;
                        case 17:
                            pregunta17 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario17 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca17 = true; break;
                                    case 4: selectAlgunas17 = true; break;
                                    case 5: selectVarias17 = true; break;
                                    case 6: selectMuchas17 = true; break;
                                }

                                visible18 = true;
                            }
                            break;
                        case 18:
                            pregunta18 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario18 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca18 = true; break;
                                    case 4: selectAlgunas18 = true; break;
                                    case 5: selectVarias18 = true; break;
                                    case 6: selectMuchas18 = true; break;
                                }

                                visible19 = true;
                            }
                            break;
                        // The last position with its own properties. A saved answer here shows the
                        // continue button instead of another question.
                        case 19:
                            pregunta19 = listEncuesta[numPregunta - 1].pregunta;
                            IdCuestionario19 = listEncuesta[numPregunta - 1].idCuestionario.ToString();

                            if (infoViolencia.cuestionarioGradoViolencia != null && infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).Count() > 0)
                            {
                                switch (infoViolencia.cuestionarioGradoViolencia.listRespuestaInDTO.Where(x => x.idCuestionario == item.idCuestionario).FirstOrDefault().idRespuesta.Value)
                                {
                                    case 3: selectNunca19 = true; break;
                                    case 4: selectAlgunas19 = true; break;
                                    case 5: selectVarias19 = true; break;
                                    case 6: selectMuchas19 = true; break;
                                }

                                visibleButton = true;
                            }

                            break;
                        // Questions after the nineteenth have no properties, so they appear only
                        // in listEncuesta and cannot reveal anything.
                        default:
                            break;
                    }
                    // Advanced for every item, including those handled by the default case.
                    numPregunta++;
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the walk. Positions already filled keep their values and
                // later ones stay empty.
                var e = ex.Message;
            }


        }


        /// <summary>
        /// The numbered question items. Assigning a new list raises a notification, while adding to
        /// the current list does not.
        /// </summary>
        public List<EncuestaItem> listEncuesta
        {
            get { return _listEncuesta; }
            set
            {
                _listEncuesta = value;
                OnPropertyChanged("listEncuesta");
            }
        }

        /// <summary>
        /// The four answer choices, assigned once in the constructor, with a notification on each
        /// assignment.
        /// </summary>
        public List<Res> listRespuestas
        {
            get { return _listRespuestas; }
            set
            {
                _listRespuestas = value;
                OnPropertyChanged("listRespuestas");
            }
        }

        /// <summary>
        /// Shows the continue control. It is set by a restored answer at position 19 or by a fresh
        /// answer to id 28, and nothing in this class clears it.
        /// </summary>
        public bool visibleButton
        {
            get { return _visibleButton; }
            set
            {
                _visibleButton = value;
                OnPropertyChanged("visibleButton");
            }
        }

        #region Section_step_1
        /// <summary>
        /// The four select flags of position 1 are set only by LlenarLista while restoring a saved
        /// answer with ids 3 to 6. Nothing here sets them back to false, and SeleccionarOpcion does
        /// not touch them.
        /// </summary>
        public bool selectNunca1
        {
            get { return _selectNunca1; }
            set
            {
                _selectNunca1 = value;
                OnPropertyChanged("selectNunca1");
            }
        }

        /// <summary>
        /// True after a restore when the first question's saved answer id is 4.
        /// </summary>
        public bool selectAlgunas1
        {
            get { return _selectAlgunas1; }
            set
            {
                _selectAlgunas1 = value;
                OnPropertyChanged("selectAlgunas1");
            }
        }

        public bool selectVarias1
        {
            get { return _selectVarias1; }
            set
            {
                _selectVarias1 = value;
                OnPropertyChanged("selectVarias1");
            }
        }

        public bool selectMuchas1
        {
            get { return _selectMuchas1; }
            set
            {
                _selectMuchas1 = value;
                OnPropertyChanged("selectMuchas1");
            }
        }

        /// <summary>
        /// Text already carries the "1. " prefix added by LlenarLista.
        /// </summary>
        public string pregunta1
        {
            get { return _pregunta1; }
            set
            {
                _pregunta1 = value;
                OnPropertyChanged("pregunta1");
            }
        }

        /// <summary>
        /// String form of the first sorted question id, for example "10". It stays empty when no
        /// questions were loaded.
        /// </summary>
        public string IdCuestionario1
        {
            get { return _IdCuestionario1; }
            set
            {
                _IdCuestionario1 = value;
                OnPropertyChanged("IdCuestionario1");
            }
        }

        #endregion

        #region  Section_step_2

        /// <summary>
        /// True when the saved answer for the position-2 question has idRespuesta 3.
        /// </summary>
        public bool selectNunca2
        {
            get { return _selectNunca2; }
            set
            {
                _selectNunca2 = value;
                OnPropertyChanged("selectNunca2");
            }
        }

        public bool selectAlgunas2
        {
            get { return _selectAlgunas2; }
            set
            {
                _selectAlgunas2 = value;
                OnPropertyChanged("selectAlgunas2");
            }
        }

        public bool selectVarias2
        {
            get { return _selectVarias2; }
            set
            {
                _selectVarias2 = value;
                OnPropertyChanged("selectVarias2");
            }
        }

        public bool selectMuchas2
        {
            get { return _selectMuchas2; }
            set
            {
                _selectMuchas2 = value;
                OnPropertyChanged("selectMuchas2");
            }
        }

        /// <summary>
        /// Filled only when at least two questions were loaded, and then labelled "2. ".
        /// </summary>
        public string pregunta2
        {
            get { return _pregunta2; }
            set
            {
                _pregunta2 = value;
                OnPropertyChanged("pregunta2");
            }
        }

        /// <summary>
        /// Holds the id as text; compare it as an int with RespuestasDTO.idCuestionario after
        /// converting it back.
        /// </summary>
        public string IdCuestionario2
        {
            get { return _IdCuestionario2; }
            set
            {
                _IdCuestionario2 = value;
                OnPropertyChanged("IdCuestionario2");
            }
        }

        /// <summary>
        /// Becomes true through a restored answer at position 1 or a fresh answer to id 10. No code
        /// in this class hides it again.
        /// </summary>
        public bool visible2
        {
            get { return _visible2; }
            set
            {
                _visible2 = value;
                OnPropertyChanged("visible2");
            }
        }

        #endregion

        #region  Section_step_3
        public bool selectNunca3
        {
            get { return _selectNunca3; }
            set
            {
                _selectNunca3 = value;
                OnPropertyChanged("selectNunca3");
            }
        }

        /// <summary>
        /// Maps to answer id 4, "Algunas veces", for the third sorted question.
        /// </summary>
        public bool selectAlgunas3
        {
            get { return _selectAlgunas3; }
            set
            {
                _selectAlgunas3 = value;
                OnPropertyChanged("selectAlgunas3");
            }
        }

        public bool selectVarias3
        {
            get { return _selectVarias3; }
            set
            {
                _selectVarias3 = value;
                OnPropertyChanged("selectVarias3");
            }
        }

        public bool selectMuchas3
        {
            get { return _selectMuchas3; }
            set
            {
                _selectMuchas3 = value;
                OnPropertyChanged("selectMuchas3");
            }
        }

        public string pregunta3
        {
            get { return _pregunta3; }
            set
            {
                _pregunta3 = value;
                OnPropertyChanged("pregunta3");
            }
        }

        public string IdCuestionario3
        {
            get { return _IdCuestionario3; }
            set
            {
                _IdCuestionario3 = value;
                OnPropertyChanged("IdCuestionario3");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 11 or by a restored answer at position 2.
        /// </summary>
        public bool visible3
        {
            get { return _visible3; }
            set
            {
                _visible3 = value;
                OnPropertyChanged("visible3");
            }
        }
        #endregion

        #region  Section_step_4
        public bool selectNunca4
        {
            get { return _selectNunca4; }
            set
            {
                _selectNunca4 = value;
                OnPropertyChanged("selectNunca4");
            }
        }

        public bool selectAlgunas4
        {
            get { return _selectAlgunas4; }
            set
            {
                _selectAlgunas4 = value;
                OnPropertyChanged("selectAlgunas4");
            }
        }

        /// <summary>
        /// Maps to answer id 5, "Varias veces", for the fourth sorted question.
        /// </summary>
        public bool selectVarias4
        {
            get { return _selectVarias4; }
            set
            {
                _selectVarias4 = value;
                OnPropertyChanged("selectVarias4");
            }
        }

        public bool selectMuchas4
        {
            get { return _selectMuchas4; }
            set
            {
                _selectMuchas4 = value;
                OnPropertyChanged("selectMuchas4");
            }
        }

        public string pregunta4
        {
            get { return _pregunta4; }
            set
            {
                _pregunta4 = value;
                OnPropertyChanged("pregunta4");
            }
        }

        public string IdCuestionario4
        {
            get { return _IdCuestionario4; }
            set
            {
                _IdCuestionario4 = value;
                OnPropertyChanged("IdCuestionario4");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 12 or by a restored answer at position 3.
        /// </summary>
        public bool visible4
        {
            get { return _visible4; }
            set
            {
                _visible4 = value;
                OnPropertyChanged("visible4");
            }
        }

        #endregion

        #region  Section_step_5
        public bool selectNunca5
        {
            get { return _selectNunca5; }
            set
            {
                _selectNunca5 = value;
                OnPropertyChanged("selectNunca5");
            }
        }

        public bool selectAlgunas5
        {
            get { return _selectAlgunas5; }
            set
            {
                _selectAlgunas5 = value;
                OnPropertyChanged("selectAlgunas5");
            }
        }

        public bool selectVarias5
        {
            get { return _selectVarias5; }
            set
            {
                _selectVarias5 = value;
                OnPropertyChanged("selectVarias5");
            }
        }

        /// <summary>
        /// Maps to answer id 6, "Muchas veces", for the fifth sorted question.
        /// </summary>
        public bool selectMuchas5
        {
            get { return _selectMuchas5; }
            set
            {
                _selectMuchas5 = value;
                OnPropertyChanged("selectMuchas5");
            }
        }

        public string pregunta5
        {
            get { return _pregunta5; }
            set
            {
                _pregunta5 = value;
                OnPropertyChanged("pregunta5");
            }
        }

        public string IdCuestionario5
        {
            get { return _IdCuestionario5; }
            set
            {
                _IdCuestionario5 = value;
                OnPropertyChanged("IdCuestionario5");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 13 or by a restored answer at position 4.
        /// </summary>
        public bool visible5
        {
            get { return _visible5; }
            set
            {
                _visible5 = value;
                OnPropertyChanged("visible5");
            }
        }
        #endregion

        #region  Section_step_6
        public bool selectNunca6
        {
            get { return _selectNunca6; }
            set
            {
                _selectNunca6 = value;
                OnPropertyChanged("selectNunca6");
            }
        }

        public bool selectAlgunas6
        {
            get { return _selectAlgunas6; }
            set
            {
                _selectAlgunas6 = value;
                OnPropertyChanged("selectAlgunas6");
            }
        }

        public bool selectVarias6
        {
            get { return _selectVarias6; }
            set
            {
                _selectVarias6 = value;
                OnPropertyChanged("selectVarias6");
            }
        }

        public bool selectMuchas6
        {
            get { return _selectMuchas6; }
            set
            {
                _selectMuchas6 = value;
                OnPropertyChanged("selectMuchas6");
            }
        }

        /// <summary>
        /// Raises a notification on every assignment, even when the text is unchanged.
        /// </summary>
        public string pregunta6
        {
            get { return _pregunta6; }
            set
            {
                _pregunta6 = value;
                OnPropertyChanged("pregunta6");
            }
        }

        public string IdCuestionario6
        {
            get { return _IdCuestionario6; }
            set
            {
                _IdCuestionario6 = value;
                OnPropertyChanged("IdCuestionario6");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 14 or by a restored answer at position 5.
        /// </summary>
        public bool visible6
        {
            get { return _visible6; }
            set
            {
                _visible6 = value;
                OnPropertyChanged("visible6");
            }
        }
        #endregion

        #region  Section_step_7
        public bool selectNunca7
        {
            get { return _selectNunca7; }
            set
            {
                _selectNunca7 = value;
                OnPropertyChanged("selectNunca7");
            }
        }

        public bool selectAlgunas7
        {
            get { return _selectAlgunas7; }
            set
            {
                _selectAlgunas7 = value;
                OnPropertyChanged("selectAlgunas7");
            }
        }

        public bool selectVarias7
        {
            get { return _selectVarias7; }
            set
            {
                _selectVarias7 = value;
                OnPropertyChanged("selectVarias7");
            }
        }

        public bool selectMuchas7
        {
            get { return _selectMuchas7; }
            set
            {
                _selectMuchas7 = value;
                OnPropertyChanged("selectMuchas7");
            }
        }

        public string pregunta7
        {
            get { return _pregunta7; }
            set
            {
                _pregunta7 = value;
                OnPropertyChanged("pregunta7");
            }
        }

        /// <summary>
        /// Empty string until LlenarLista reaches the seventh sorted question.
        /// </summary>
        public string IdCuestionario7
        {
            get { return _IdCuestionario7; }
            set
            {
                _IdCuestionario7 = value;
                OnPropertyChanged("IdCuestionario7");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 15 or by a restored answer at position 6.
        /// </summary>
        public bool visible7
        {
            get { return _visible7; }
            set
            {
                _visible7 = value;
                OnPropertyChanged("visible7");
            }
        }
        #endregion

        #region  Section_step_8
        /// <summary>
        /// Only a restore makes this true; picking an answer later updates infoViolencia and
        /// visibility, not this flag.
        /// </summary>
        public bool selectNunca8
        {
            get { return _selectNunca8; }
            set
            {
                _selectNunca8 = value;
                OnPropertyChanged("selectNunca8");
            }
        }

        public bool selectAlgunas8
        {
            get { return _selectAlgunas8; }
            set
            {
                _selectAlgunas8 = value;
                OnPropertyChanged("selectAlgunas8");
            }
        }

        public bool selectVarias8
        {
            get { return _selectVarias8; }
            set
            {
                _selectVarias8 = value;
                OnPropertyChanged("selectVarias8");
            }
        }

        public bool selectMuchas8
        {
            get { return _selectMuchas8; }
            set
            {
                _selectMuchas8 = value;
                OnPropertyChanged("selectMuchas8");
            }
        }

        public string pregunta8
        {
            get { return _pregunta8; }
            set
            {
                _pregunta8 = value;
                OnPropertyChanged("pregunta8");
            }
        }

        public string IdCuestionario8
        {
            get { return _IdCuestionario8; }
            set
            {
                _IdCuestionario8 = value;
                OnPropertyChanged("IdCuestionario8");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 16 or by a restored answer at position 7.
        /// </summary>
        public bool visible8
        {
            get { return _visible8; }
            set
            {
                _visible8 = value;
                OnPropertyChanged("visible8");
            }
        }
        #endregion

        #region  Section_step_9
        public bool selectNunca9
        {
            get { return _selectNunca9; }
            set
            {
                _selectNunca9 = value;
                OnPropertyChanged("selectNunca9");
            }
        }

        public bool selectAlgunas9
        {
            get { return _selectAlgunas9; }
            set
            {
                _selectAlgunas9 = value;
                OnPropertyChanged("selectAlgunas9");
            }
        }

        public bool selectVarias9
        {
            get { return _selectVarias9; }
            set
            {
                _selectVarias9 = value;
                OnPropertyChanged("selectVarias9");
            }
        }

        public bool selectMuchas9
        {
            get { return _selectMuchas9; }
            set
            {
                _selectMuchas9 = value;
                OnPropertyChanged("selectMuchas9");
            }
        }

        public string pregunta9
        {
            get { return _pregunta9; }
            set
            {
                _pregunta9 = value;
                OnPropertyChanged("pregunta9");
            }
        }

        public string IdCuestionario9
        {
            get { return _IdCuestionario9; }
            set
            {
                _IdCuestionario9 = value;
                OnPropertyChanged("IdCuestionario9");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 17 or by a restored answer at position 8.
        /// </summary>
        public bool visible9
        {
            get { return _visible9; }
            set
            {
                _visible9 = value;
                OnPropertyChanged("visible9");
            }
        }
        #endregion

        #region  Section_step_10
        public bool selectNunca10
        {
            get { return _selectNunca10; }
            set
            {
                _selectNunca10 = value;
                OnPropertyChanged("selectNunca10");
            }
        }

        public bool selectAlgunas10
        {
            get { return _selectAlgunas10; }
            set
            {
                _selectAlgunas10 = value;
                OnPropertyChanged("selectAlgunas10");
            }
        }

        public bool selectVarias10
        {
            get { return _selectVarias10; }
            set
            {
                _selectVarias10 = value;
                OnPropertyChanged("selectVarias10");
            }
        }

        public bool selectMuchas10
        {
            get { return _selectMuchas10; }
            set
            {
                _selectMuchas10 = value;
                OnPropertyChanged("selectMuchas10");
            }
        }

        /// <summary>
        /// Label starts with the two-digit prefix "10. ".
        /// </summary>
        public string pregunta10
        {
            get { return _pregunta10; }
            set
            {
                _pregunta10 = value;
                OnPropertyChanged("pregunta10");
            }
        }

        public string IdCuestionario10
        {
            get { return _IdCuestionario10; }
            set
            {
                _IdCuestionario10 = value;
                OnPropertyChanged("IdCuestionario10");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 18 or by a restored answer at position 9.
        /// </summary>
        public bool visible10
        {
            get { return _visible10; }
            set
            {
                _visible10 = value;
                OnPropertyChanged("visible10");
            }
        }
        #endregion

        #region  Section_step_11
        public bool selectNunca11
        {
            get { return _selectNunca11; }
            set
            {
                _selectNunca11 = value;
                OnPropertyChanged("selectNunca11");
            }
        }

        public bool selectAlgunas11
        {
            get { return _selectAlgunas11; }
            set
            {
                _selectAlgunas11 = value;
                OnPropertyChanged("selectAlgunas11");
            }
        }

        public bool selectVarias11
        {
            get { return _selectVarias11; }
            set
            {
                _selectVarias11 = value;
                OnPropertyChanged("selectVarias11");
            }
        }

        public bool selectMuchas11
        {
            get { return _selectMuchas11; }
            set
            {
                _selectMuchas11 = value;
                OnPropertyChanged("selectMuchas11");
            }
        }

        public string pregunta11
        {
            get { return _pregunta11; }
            set
            {
                _pregunta11 = value;
                OnPropertyChanged("pregunta11");
            }
        }

        public string IdCuestionario11
        {
            get { return _IdCuestionario11; }
            set
            {
                _IdCuestionario11 = value;
                OnPropertyChanged("IdCuestionario11");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 19 or by a restored answer at position 10.
        /// </summary>
        public bool visible11
        {
            get { return _visible11; }
            set
            {
                _visible11 = value;
                OnPropertyChanged("visible11");
            }
        }
        #endregion

        #region  Section_step_12
        public bool selectNunca12
        {
            get { return _selectNunca12; }
            set
            {
                _selectNunca12 = value;
                OnPropertyChanged("selectNunca12");
            }
        }

        public bool selectAlgunas12
        {
            get { return _selectAlgunas12; }
            set
            {
                _selectAlgunas12 = value;
                OnPropertyChanged("selectAlgunas12");
            }
        }

        public bool selectVarias12
        {
            get { return _selectVarias12; }
            set
            {
                _selectVarias12 = value;
                OnPropertyChanged("selectVarias12");
            }
        }

        public bool selectMuchas12
        {
            get { return _selectMuchas12; }
            set
            {
                _selectMuchas12 = value;
                OnPropertyChanged("selectMuchas12");
            }
        }

        public string pregunta12
        {
            get { return _pregunta12; }
            set
            {
                _pregunta12 = value;
                OnPropertyChanged("pregunta12");
            }
        }

        public string IdCuestionario12
        {
            get { return _IdCuestionario12; }
            set
            {
                _IdCuestionario12 = value;
                OnPropertyChanged("IdCuestionario12");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 20 or by a restored answer at position 11.
        /// </summary>
        public bool visible12
        {
            get { return _visible12; }
            set
            {
                _visible12 = value;
                OnPropertyChanged("visible12");
            }
        }
        #endregion

        #region  Section_step_13
        public bool selectNunca13
        {
            get { return _selectNunca13; }
            set
            {
                _selectNunca13 = value;
                OnPropertyChanged("selectNunca13");
            }
        }

        public bool selectAlgunas13
        {
            get { return _selectAlgunas13; }
            set
            {
                _selectAlgunas13 = value;
                OnPropertyChanged("selectAlgunas13");
            }
        }

        public bool selectVarias13
        {
            get { return _selectVarias13; }
            set
            {
                _selectVarias13 = value;
                OnPropertyChanged("selectVarias13");
            }
        }

        public bool selectMuchas13
        {
            get { return _selectMuchas13; }
            set
            {
                _selectMuchas13 = value;
                OnPropertyChanged("selectMuchas13");
            }
        }

        public string pregunta13
        {
            get { return _pregunta13; }
            set
            {
                _pregunta13 = value;
                OnPropertyChanged("pregunta13");
            }
        }

        public string IdCuestionario13
        {
            get { return _IdCuestionario13; }
            set
            {
                _IdCuestionario13 = value;
                OnPropertyChanged("IdCuestionario13");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 21 or by a restored answer at position 12.
        /// </summary>
        public bool visible13
        {
            get { return _visible13; }
            set
            {
                _visible13 = value;
                OnPropertyChanged("visible13");
            }
        }
        #endregion

        #region  Section_step_14
        public bool selectNunca14
        {
            get { return _selectNunca14; }
            set
            {
                _selectNunca14 = value;
                OnPropertyChanged("selectNunca14");
            }
        }

        public bool selectAlgunas14
        {
            get { return _selectAlgunas14; }
            set
            {
                _selectAlgunas14 = value;
                OnPropertyChanged("selectAlgunas14");
            }
        }

        public bool selectVarias14
        {
            get { return _selectVarias14; }
            set
            {
                _selectVarias14 = value;
                OnPropertyChanged("selectVarias14");
            }
        }

        public bool selectMuchas14
        {
            get { return _selectMuchas14; }
            set
            {
                _selectMuchas14 = value;
                OnPropertyChanged("selectMuchas14");
            }
        }

        public string pregunta14
        {
            get { return _pregunta14; }
            set
            {
                _pregunta14 = value;
                OnPropertyChanged("pregunta14");
            }
        }

        public string IdCuestionario14
        {
            get { return _IdCuestionario14; }
            set
            {
                _IdCuestionario14 = value;
                OnPropertyChanged("IdCuestionario14");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 22 or by a restored answer at position 13.
        /// </summary>
        public bool visible14
        {
            get { return _visible14; }
            set
            {
                _visible14 = value;
                OnPropertyChanged("visible14");
            }
        }
        #endregion

        #region  Section_step_15
        public bool selectNunca15
        {
            get { return _selectNunca15; }
            set
            {
                _selectNunca15 = value;
                OnPropertyChanged("selectNunca15");
            }
        }

        public bool selectAlgunas15
        {
            get { return _selectAlgunas15; }
            set
            {
                _selectAlgunas15 = value;
                OnPropertyChanged("selectAlgunas15");
            }
        }

        public bool selectVarias15
        {
            get { return _selectVarias15; }
            set
            {
                _selectVarias15 = value;
                OnPropertyChanged("selectVarias15");
            }
        }

        public bool selectMuchas15
        {
            get { return _selectMuchas15; }
            set
            {
                _selectMuchas15 = value;
                OnPropertyChanged("selectMuchas15");
            }
        }

        public string pregunta15
        {
            get { return _pregunta15; }
            set
            {
                _pregunta15 = value;
                OnPropertyChanged("pregunta15");
            }
        }

        public string IdCuestionario15
        {
            get { return _IdCuestionario15; }
            set
            {
                _IdCuestionario15 = value;
                OnPropertyChanged("IdCuestionario15");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 23 or by a restored answer at position 14.
        /// </summary>
        public bool visible15
        {
            get { return _visible15; }
            set
            {
                _visible15 = value;
                OnPropertyChanged("visible15");
            }
        }
        #endregion

        #region  Section_step_16
        public bool selectNunca16
        {
            get { return _selectNunca16; }
            set
            {
                _selectNunca16 = value;
                OnPropertyChanged("selectNunca16");
            }
        }

        public bool selectAlgunas16
        {
            get { return _selectAlgunas16; }
            set
            {
                _selectAlgunas16 = value;
                OnPropertyChanged("selectAlgunas16");
            }
        }

        public bool selectVarias16
        {
            get { return _selectVarias16; }
            set
            {
                _selectVarias16 = value;
                OnPropertyChanged("selectVarias16");
            }
        }

        public bool selectMuchas16
        {
            get { return _selectMuchas16; }
            set
            {
                _selectMuchas16 = value;
                OnPropertyChanged("selectMuchas16");
            }
        }

        public string pregunta16
        {
            get { return _pregunta16; }
            set
            {
                _pregunta16 = value;
                OnPropertyChanged("pregunta16");
            }
        }

        public string IdCuestionario16
        {
            get { return _IdCuestionario16; }
            set
            {
                _IdCuestionario16 = value;
                OnPropertyChanged("IdCuestionario16");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 24 or by a restored answer at position 15.
        /// </summary>
        public bool visible16
        {
            get { return _visible16; }
            set
            {
                _visible16 = value;
                OnPropertyChanged("visible16");
            }
        }
        #endregion

        #region  Section_step_17
        public bool selectNunca17
        {
            get { return _selectNunca17; }
            set
            {
                _selectNunca17 = value;
                OnPropertyChanged("selectNunca17");
            }
        }

        public bool selectAlgunas17
        {
            get { return _selectAlgunas17; }
            set
            {
                _selectAlgunas17 = value;
                OnPropertyChanged("selectAlgunas17");
            }
        }

        public bool selectVarias17
        {
            get { return _selectVarias17; }
            set
            {
                _selectVarias17 = value;
                OnPropertyChanged("selectVarias17");
            }
        }

        public bool selectMuchas17
        {
            get { return _selectMuchas17; }
            set
            {
                _selectMuchas17 = value;
                OnPropertyChanged("selectMuchas17");
            }
        }

        public string pregunta17
        {
            get { return _pregunta17; }
            set
            {
                _pregunta17 = value;
                OnPropertyChanged("pregunta17");
            }
        }

        public string IdCuestionario17
        {
            get { return _IdCuestionario17; }
            set
            {
                _IdCuestionario17 = value;
                OnPropertyChanged("IdCuestionario17");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 25 or by a restored answer at position 16.
        /// </summary>
        public bool visible17
        {
            get { return _visible17; }
            set
            {
                _visible17 = value;
                OnPropertyChanged("visible17");
            }
        }
        #endregion

        #region  Section_step_18
        public bool selectNunca18
        {
            get { return _selectNunca18; }
            set
            {
                _selectNunca18 = value;
                OnPropertyChanged("selectNunca18");
            }
        }

        public bool selectAlgunas18
        {
            get { return _selectAlgunas18; }
            set
            {
                _selectAlgunas18 = value;
                OnPropertyChanged("selectAlgunas18");
            }
        }

        public bool selectVarias18
        {
            get { return _selectVarias18; }
            set
            {
                _selectVarias18 = value;
                OnPropertyChanged("selectVarias18");
            }
        }

        public bool selectMuchas18
        {
            get { return _selectMuchas18; }
            set
            {
                _selectMuchas18 = value;
                OnPropertyChanged("selectMuchas18");
            }
        }

        public string pregunta18
        {
            get { return _pregunta18; }
            set
            {
                _pregunta18 = value;
                OnPropertyChanged("pregunta18");
            }
        }

        public string IdCuestionario18
        {
            get { return _IdCuestionario18; }
            set
            {
                _IdCuestionario18 = value;
                OnPropertyChanged("IdCuestionario18");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 26 or by a restored answer at position 17.
        /// </summary>
        public bool visible18
        {
            get { return _visible18; }
            set
            {
                _visible18 = value;
                OnPropertyChanged("visible18");
            }
        }
        #endregion

        #region  Section_step_19
        /// <summary>
        /// Last position with select flags; a restore that sets one of them also sets
        /// visibleButton.
        /// </summary>
        public bool selectNunca19
        {
            get { return _selectNunca19; }
            set
            {
                _selectNunca19 = value;
                OnPropertyChanged("selectNunca19");
            }
        }

        public bool selectAlgunas19
        {
            get { return _selectAlgunas19; }
            set
            {
                _selectAlgunas19 = value;
                OnPropertyChanged("selectAlgunas19");
            }
        }

        public bool selectVarias19
        {
            get { return _selectVarias19; }
            set
            {
                _selectVarias19 = value;
                OnPropertyChanged("selectVarias19");
            }
        }

        public bool selectMuchas19
        {
            get { return _selectMuchas19; }
            set
            {
                _selectMuchas19 = value;
                OnPropertyChanged("selectMuchas19");
            }
        }

        public string pregunta19
        {
            get { return _pregunta19; }
            set
            {
                _pregunta19 = value;
                OnPropertyChanged("pregunta19");
            }
        }

        /// <summary>
        /// Text form of the nineteenth sorted id; later ids have no property of their own.
        /// </summary>
        public string IdCuestionario19
        {
            get { return _IdCuestionario19; }
            set
            {
                _IdCuestionario19 = value;
                OnPropertyChanged("IdCuestionario19");
            }
        }

        /// <summary>
        /// Set by a fresh answer to id 27 or by a restored answer at position 18. It is the last
        /// question visibility flag before the continue button.
        /// </summary>
        public bool visible19
        {
            get { return _visible19; }
            set
            {
                _visible19 = value;
                OnPropertyChanged("visible19");
            }
        }
        #endregion


    }
}
