/*
 * Runs the start screen of a disability survey: it loads three catalogs into the shared
 * App.censoDiscapacidadViewModel, lets the user say whether the survey is about someone else, and
 * on the start button resolves whose CURP to use. For another person it looks up their record
 * through the NSS service and, for one specific failure message, through RENAPO, copying name, NSS
 * and birth date into the shared view model. IniciarEncuesta then builds the eight questions and
 * checks the server for an existing survey, either refusing, reloading a pending one into the
 * questions, or moving on to institution registration. Every step reads and writes the same
 * App-level view model, so later pages see what this page left there.
 */
using PelbeRen.Behaviors;
using PelbeRen.Classes;
using PelbeRen.DataServices;
using PelbeRen.Model.Discapacitados;
using PelbeRen.ViewModels.Discapacitados;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.Discapacitados
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InicioRegistroPage : ContentPage
    {        
        /// <summary>
        /// Logs the screen view twice, once through the platform analytics service and once as a
        /// Firebase SelectContent event, then starts loading the catalogs and sets up the
        /// navigation bar.
        /// </summary>
        public InicioRegistroPage()
        {
            InitializeComponent();

            //Registro de la vista en base de datos con FirebaseAnalytics
            DependencyService.Get<Interfaces.IAnalyticsService>()?.LogEvent("Discapacidad_Inicio_encuesta");
            var parameters = new Dictionary<string, object>()
        {
            { Plugin.FirebaseAnalytics.ParameterName.ItemId, 101 },
            { Plugin.FirebaseAnalytics.ParameterName.ItemName, "Discapacidad_Inicio_Encuesta" }
        };
            Plugin.FirebaseAnalytics.CrossFirebaseAnalytics.Current.LogEvent(Plugin.FirebaseAnalytics.EventName.SelectContent, parameters);

            // Runs as async void and is not awaited, so the constructor returns and the page can
            // show before the catalogs arrive; the bindings only attach once InicializarFormulario
            // finishes.
            InicializarFormulario();
            // The bar stays visible but without a back button, so leaving this page has to go
            // through the app's own navigation.
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
        }

        /// <summary>
        /// Fills the three catalog lists one after another, then resets the selections and binds
        /// the page to the shared view model. The BindingContext is set last, after the awaits, so
        /// the pickers see the lists already in place.
        /// </summary>
        async void InicializarFormulario()
        {
            try
            {
                // The three calls run in order; if any throws, the later ones are not attempted
                // and the lists not yet assigned keep whatever value they had before.
                App.censoDiscapacidadViewModel.Instituciones = await ObtenerCatalogoInstituciones();
                App.censoDiscapacidadViewModel.Escolaridad = await ObtenerCatalogoEscolaridad();
                App.censoDiscapacidadViewModel.Parentesco = await ObtenerCatalogoParentesco();
            }
            catch (Exception)
            {
                await DisplayAlert("DRARONO Digital", "No fue posible obtener los catálogos. Verifica tu conexión e intenta de nuevo.", "Aceptar");
            }
            // These resets and the binding run whether or not the catalogs loaded, so the page is
            // still usable after the error alert.
            App.censoDiscapacidadViewModel.InstitucionSeleccionada = 0;
            App.censoDiscapacidadViewModel.ParentescoSeleccionado = 0;
            App.censoDiscapacidadViewModel.EscolaridadSeleccionada = 0;

            BindingContext = App.censoDiscapacidadViewModel;            
        }
        /// <summary>
        /// Handler for the switch that marks the survey as being filled in for another person; it
        /// shows or hides the extra fields according to the switch's new state.
        /// </summary>
        async void ActivaDesactiva(Object sender, ToggledEventArgs e)
        {
            if (switchReg.IsToggled == true)
            {
                ActivaCajas();
            }
            else if (switchReg.IsToggled == false)
            {
                DesactivaCajas();
            }
        }
        /// <summary>
        /// Hides the label, CURP, email and relationship fields for the other person and clears
        /// EsEncuestaDeOtraPersona, which later makes the questions use second-person wording and
        /// the start button use the session CURP.
        /// </summary>
        public void DesactivaCajas()
        {
            etqIngre.IsVisible = false;
            etqCurp.IsVisible = false;
            CurpDiscapacitado.IsVisible = false;
            etqCorreo.IsVisible = false;
            EmailDiscapacitado.IsVisible = false;
            pickerParentesco.IsVisible = false;
            App.censoDiscapacidadViewModel.EsEncuestaDeOtraPersona = false;

        }
        /// <summary>
        /// Mirror of DesactivaCajas: shows the same six controls and sets EsEncuestaDeOtraPersona,
        /// switching IniciarButton_Clicked to the CURP and email typed here and the questions to
        /// third-person wording.
        /// </summary>
        public void ActivaCajas()
        {
            etqIngre.IsVisible = true;
            etqCurp.IsVisible = true;
            CurpDiscapacitado.IsVisible = true;
            etqCorreo.IsVisible = true;
            EmailDiscapacitado.IsVisible = true;
            pickerParentesco.IsVisible = true;
            App.censoDiscapacidadViewModel.EsEncuestaDeOtraPersona = true;
        }

        /// <summary>
        /// Opens a data service for this single request and disposes it once the await completes,
        /// keeping only the Descripcion of each catalog entry in the order the service returned
        /// them; the picker index therefore maps to that position in the catalog.
        /// </summary>
        private async System.Threading.Tasks.Task<List<string>> ObtenerCatalogoInstituciones()
        {
            List<string> listadoInstituciones = null;
            using (CatalogoDataService dataService = new CatalogoDataService())
            {
                var catalogoInstituciones = await dataService.GetCatalogoInstituciones();
                listadoInstituciones = catalogoInstituciones.Select((item, indice) => item.Descripcion).ToList();
            }
            return listadoInstituciones != null ? listadoInstituciones : new List<string>();
        }

        /// <summary>
        /// Same pattern as ObtenerCatalogoInstituciones, applied to the schooling catalog.
        /// </summary>
        private async System.Threading.Tasks.Task<List<string>> ObtenerCatalogoEscolaridad()
        {
            List<string> listadoEscolaridad = null;
            using (CatalogoDataService dataService = new CatalogoDataService())
            {
                var catalogoEscolaridades = await dataService.GetCatalogoEscolaridades();
                listadoEscolaridad = catalogoEscolaridades.Select((item, indice) => item.Descripcion).ToList();
            }
            return listadoEscolaridad != null ? listadoEscolaridad : new List<string>();
        }

        /// <summary>
        /// Same pattern as ObtenerCatalogoInstituciones, applied to the relationship catalog.
        /// </summary>
        private async System.Threading.Tasks.Task<List<string>> ObtenerCatalogoParentesco()
        {
            List<string> listadoParentescos = null;
            using (CatalogoDataService dataService = new CatalogoDataService())
            {
                var catalogoParentescos = await dataService.GetCatalogoParentescos();
                listadoParentescos = catalogoParentescos.Select((item, indice) => item.Descripcion).ToList();
            }
            return listadoParentescos != null ? listadoParentescos : new List<string>();
        }

        /// <summary>
        /// Builds the eight fixed questions, numbered 1 to 8, so question N sits at list index N −
        /// 1, which ArmarEncuestaPendiente relies on when it maps stored answers back. Each one
        /// starts unanswered with both answers at 0, the placeholder entry of its option lists.
        /// </summary>
        private List<PreguntaViewModel> ObtenerEstructuraPreguntas()
        {
            // Read once here; the titles and difficulty options are chosen from this flag at build
            // time, so changing the switch afterwards does not reword questions already built.
            bool opcionesParentesco = App.censoDiscapacidadViewModel.EsEncuestaDeOtraPersona;
            return new List<PreguntaViewModel>{
                new PreguntaViewModel{
                    NumeroPregunta = 1,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "¿Cuánta dificultad tiene para caminar, subir o bajar usando sus piernas?" : "¿Cuánta dificultad tienes para caminar, subir o bajar usando tus piernas?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                },
                new PreguntaViewModel{
                    NumeroPregunta = 2,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "¿Cuánta dificultad tiene para ver (aunque use lentes)?" : "¿Cuánta dificultad tienes para ver (aunque uses lentes)?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                },
                new PreguntaViewModel{
                    NumeroPregunta = 3,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "¿Cuánta dificultad tiene para mover o usar brazos o manos?" : "¿Cuánta dificultad tienes para mover o usar brazos o manos?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                },
                new PreguntaViewModel{
                    NumeroPregunta = 4,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "¿Cuánta dificultad tiene para aprender, recordar o concentrarse?" : "¿Cuánta dificultad tienes para aprender, recordar o concentrarte?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                },
                new PreguntaViewModel{
                    NumeroPregunta = 5,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "¿Cuánta dificultad tiene para escuchar (aunque use aparato auditivo)?" : "¿Cuánta dificultad tienes para escuchar (aunque uses aparato auditivo)?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                },
                new PreguntaViewModel{
                    NumeroPregunta = 6,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "¿Cuánta dificultad tiene para bañarse, vestirse o comer?" : "¿Cuánta dificultad tienes para bañarte, vestirte o comer?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                },
                new PreguntaViewModel{
                    NumeroPregunta = 7,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "¿Cuánta dificultad tiene para hablar o comunicarse (por ejemplo entender o ser entendido por otros)?" : "¿Cuánta dificultad tienes para hablar o comunicarte (por ejemplo entender o ser entendido por otros)?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                },
                new PreguntaViewModel{
                    NumeroPregunta = 8,                    
                    EsRespondida = false,
                    Titulo = opcionesParentesco ? "Por problemas emocionales o mentales,¿Cuánta dificultad tiene para realizar sus actividades diarias?" : "Por problemas emocionales o mentales, ¿Cuánta dificultad tienes para realizar tus actividades diarias?",
                    OpcionesDificultad = ObtenerOpcionesDificultad(),
                    OpcionesOrigenDificultad = ObtenerOpcionesOrigenDificultad(),
                    RespuestaDificultad = 0,
                    RespuestaOrigenDificultad = 0
                }
            };
        }

        /// <summary>
        /// Index 0 is the placeholder, so a difficulty answer of 0 means nothing chosen; indexes 1
        /// to 4 run from "cannot do it" to "no difficulty", the same numbering
        /// ArmarEncuestaPendiente uses for TipoDificultad.
        /// </summary>
        private List<string> ObtenerOpcionesDificultad()
        {
            bool opcionesParentesco = App.censoDiscapacidadViewModel.EsEncuestaDeOtraPersona;
            return new List<string>{
                "--Seleccione--",
                opcionesParentesco ? "No puede hacerlo" : "No puedo hacerlo",
                opcionesParentesco ? "Lo hace con mucha dificultad" : "Lo hago con mucha dificultad",
                opcionesParentesco ? "Lo hace con poca dificultad" : "Lo hago con poca dificultad",
                opcionesParentesco ? "No tiene dificultad" : "No tengo dificultad"
            };
        }

        /// <summary>
        /// Index 0 is the placeholder; indexes 1 to 6 are illness, old age, born with it, accident,
        /// violence and other cause, matching the OrigenDificultad cases 1 to 6 in
        /// ArmarEncuestaPendiente.
        /// </summary>
        private List<string> ObtenerOpcionesOrigenDificultad()
        {
            return new List<string>{
                "--Seleccione--",
                "Enfermedad",
                "Edad Avanzada",
                "Nació así",
                "Accidente",
                "Violencia",
                "Otra Causa"
            };
        }

        /// <summary>
        /// Decides which CURP the survey is for and which identity data to store before calling
        /// IniciarEncuesta. For the session user it just copies the session name; for another
        /// person it validates the input and queries the NSS service, falling back to RENAPO for
        /// one failure message.
        /// </summary>
        async void IniciarButton_Clicked(object sender, EventArgs e)
        {
            // Defaults to the session user's CURP; only the other-person branch replaces it with
            // the typed CURP.
            var curpConsulta = App.censoDiscapacidadViewModel.CurpUsuarioSesion;
            waitActivity.IsRunning = true;
            waitActivity.IsVisible = true;
            // Disabling the button while the lookups run keeps a second tap from starting a
            // parallel query and navigation.
            btnIniciar.IsEnabled = false;


            try
            {
            if (App.censoDiscapacidadViewModel.EsEncuestaDeOtraPersona)
            {
                // An exact, case-sensitive string comparison, so "abc" and "ABC" count as
                // different CURPs.
                var valoresIguales = App.censoDiscapacidadViewModel.CurpDiscapacitado == App.censoDiscapacidadViewModel.CurpUsuarioSesion;
                if (valoresIguales)
                {
                    await DisplayAlert("DRARONO Digital", "La CURP debe ser diferente a la que se ocupó para iniciar sesión.", "Aceptar");
                }
                else
                {
                    
                    curpConsulta = App.censoDiscapacidadViewModel.CurpDiscapacitado;
                    // The email is checked after trimming, so an email of only spaces counts as
                    // missing; the CURP is not trimmed.
                    if (string.IsNullOrEmpty(curpConsulta) || string.IsNullOrEmpty(App.censoDiscapacidadViewModel.EmailDiscapacitado?.Trim()))
                    {
                        await DisplayAlert("DRARONO Digital", "Verifica que la información se encuentre completa.", "Aceptar");
                    }
                    else
                    {
                        // The trimmed email is sent, matching the check just above.
                        ServicioNSS nssConsulta = await ObtenerNSS(curpConsulta, App.censoDiscapacidadViewModel.EmailDiscapacitado?.Trim());
                        // A FAIL status can still carry a person record; in that case the survey
                        // goes ahead with name and birth date but no NSS.
                        if (nssConsulta.respuesta.estatus == "FAIL")
                        {
                            if (nssConsulta.respuesta.persona != null)
                            {
                                // Joins the three name parts with single spaces, so nombre "Ana",
                                // primerApellido "Ruiz" and an empty segundoApellido give "Ana
                                // Ruiz " with a trailing space.
                                App.censoDiscapacidadViewModel.NombreDiscapacitado = nssConsulta.respuesta.persona.nombre + " " + nssConsulta.respuesta.persona.primerApellido + " " + nssConsulta.respuesta.persona.segundoApellido;
                                App.censoDiscapacidadViewModel.NSS = string.Empty;
                                App.censoDiscapacidadViewModel.FechaNacimiento = nssConsulta.respuesta.persona.fechaNacimiento;
                                await IniciarEncuesta(curpConsulta);
                            }
                            else
                            {
                                App.censoDiscapacidadViewModel.NombreDiscapacitado = string.Empty;
                                App.censoDiscapacidadViewModel.NSS = string.Empty;
                                // The match is on the upper-cased description containing this
                                // fixed phrase; only this failure text leads to the RENAPO lookup,
                                // any other FAIL message without a person is shown to the user as
                                // is.
                                if (nssConsulta.respuesta.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                                {
                                    //Consultar RENAPO
                                    Model.Discapacitados.Renapo renapoConsulta = null;
                                    using (ServicioNSSDataService dataService = new ServicioNSSDataService())
                                    {
                                        // Uses CurpDiscapacitado, which at this point is the same
                                        // value as curpConsulta.
                                        renapoConsulta = await dataService.GetRenapo(App.censoDiscapacidadViewModel.CurpDiscapacitado);
                                    }
                                    if (renapoConsulta.estatus == "OK")
                                    {
                                        // Only this path stores the RENAPO record on the view
                                        // model; NSS stays empty as set just above.
                                        App.censoDiscapacidadViewModel.Renapo = renapoConsulta;
                                        App.censoDiscapacidadViewModel.NombreDiscapacitado = renapoConsulta.persona.nombre + " " + renapoConsulta.persona.primerApellido + " " + renapoConsulta.persona.segundoApellido;
                                        App.censoDiscapacidadViewModel.FechaNacimiento = renapoConsulta.persona.fechaNacimiento;
                                        await IniciarEncuesta(curpConsulta);
                                    }
                                    else
                                    {
                                        // Shows the service's own description when it gave one,
                                        // otherwise a fixed "CURP not found" message.
                                        if (!string.IsNullOrEmpty(renapoConsulta.descripcion))
                                        {
                                            await DisplayAlert("DRARONO Digital", renapoConsulta.descripcion, "Aceptar");
                                        }
                                        else
                                        {
                                            await DisplayAlert("DRARONO Digital", "La CURP no se encuentra en la base de datos", "Aceptar");
                                        }
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("DRARONO Digital", nssConsulta.respuesta.descripcion, "Aceptar");
                                }
                            }
                        }
                        else
                        {
                            if (nssConsulta.respuesta.persona != null)
                            {
                                App.censoDiscapacidadViewModel.NombreDiscapacitado = nssConsulta.respuesta.persona.nombre + " " + nssConsulta.respuesta.persona.primerApellido + " " + nssConsulta.respuesta.persona.segundoApellido;
                                // Only a non-FAIL response with a person fills the NSS, trimmed of
                                // surrounding spaces.
                                App.censoDiscapacidadViewModel.NSS = nssConsulta.respuesta.persona.nss.Trim();
                                App.censoDiscapacidadViewModel.FechaNacimiento = nssConsulta.respuesta.persona.fechaNacimiento;
                                await IniciarEncuesta(curpConsulta);
                            }
                            else
                            {
                                App.censoDiscapacidadViewModel.NombreDiscapacitado = string.Empty;
                                App.censoDiscapacidadViewModel.NSS = string.Empty;
                                await DisplayAlert("DRARONO Digital", "La CURP de la persona no pudo ser localizada", "Aceptar");
                            }
                        }
                    }
                }
            }
            else
            {
                // For the session user no lookup is made; the session name and CURP are used
                // directly.
                App.censoDiscapacidadViewModel.NombreDiscapacitado = App.censoDiscapacidadViewModel.NombreUsuarioSesion;
                await IniciarEncuesta(curpConsulta);
            }
            }
            catch (Exception)
            {
                // Any exception from the lookups, the survey check or navigation ends up here as
                // one generic alert.
                await DisplayAlert("DRARONO Digital", "No fue posible completar la consulta. Intenta de nuevo más tarde.", "Aceptar");
            }

            // This reset runs after every branch, including when an await above throws.
            waitActivity.IsRunning = false;
            waitActivity.IsVisible = false;
            btnIniciar.IsEnabled = true;
        }
        /// <summary>
        /// Rebuilds the questions first, then asks the server for a survey under this CURP. An
        /// error shows its message; a finished survey only shows a notice and stays here; a pending
        /// one is loaded and opens the questionnaire; no survey at all opens institution
        /// registration.
        /// </summary>
        private async System.Threading.Tasks.Task IniciarEncuesta(string curpConsulta)
        {
            // Must run before ArmarEncuestaPendiente, which writes stored answers into this list
            // by position; building fresh questions also drops answers from an earlier attempt and
            // picks up the current wording flag.
            App.censoDiscapacidadViewModel.Preguntas = ObtenerEstructuraPreguntas();

            Model.Discapacitados.ItemModeloResponse<Model.Discapacitados.Encuesta> responseEncuestaExistente = await BuscarEncuestaExistente(curpConsulta);
            
            if (responseEncuestaExistente.IsError)
            {
                await DisplayAlert("DRARONO Digital", responseEncuestaExistente.MensajeError, "Aceptar");
            }
            else if (responseEncuestaExistente.Modelo != null)
            {
                var encuestaPendiente = responseEncuestaExistente.Modelo;

                // A survey that is not pending counts as already complete, so nothing is loaded
                // and no navigation happens.
                if (encuestaPendiente.EsEncuestaPendiente == false)
                {
                    await DisplayAlert("Aviso", "Esta CURP ya tiene un registro previo, cualquier duda comunícate al 01-800-555-0100", "Aceptar");
                }
                else
                {
                    //Continuar y cargar los datos del modelo encontrado
                    ArmarEncuestaPendiente(encuestaPendiente);

                    await DisplayAlert("Aviso", "Esta CURP ya tiene un registro previo sin terminar, favor de completarlo.", "Aceptar");
                    // The questionnaire opens only after the user dismisses the notice, since the
                    // alert is awaited first.
                    await Navigation.PushAsync(new CuestionarioPage());
                }
            }
            else
            {
                // With no existing survey, the user starts from institution registration using the
                // fresh questions built above.
                await Navigation.PushAsync(new RegistroInstitucionPage());
            }
        }

        /// <summary>
        /// Copies a stored, unfinished survey into the shared view model and marks each stored
        /// answer on the matching question. Null text fields become empty strings so bound entries
        /// never receive null.
        /// </summary>
        private void ArmarEncuestaPendiente(Encuesta encuestaPendiente)
        {
            App.censoDiscapacidadViewModel.Id = encuestaPendiente.Id;
            App.censoDiscapacidadViewModel.CodigoPostal = encuestaPendiente.CodigoPostal ?? string.Empty;
            App.censoDiscapacidadViewModel.CurpDiscapacitado = encuestaPendiente.CurpDiscapacitado ?? string.Empty;
            App.censoDiscapacidadViewModel.EmailDiscapacitado = encuestaPendiente.EmailDiscapacitado ?? string.Empty;
            // Sent as the picker index + 1 (CuestionarioPage), so the stored value is one higher.
            App.censoDiscapacidadViewModel.InstitucionSeleccionada = encuestaPendiente.InstitucionSeleccionada - 1;
            App.censoDiscapacidadViewModel.NombreDiscapacitado = encuestaPendiente.NombreDiscapacitado ?? string.Empty;
            // Unlike the institution, the relationship value is copied without subtracting 1.
            App.censoDiscapacidadViewModel.ParentescoSeleccionado = encuestaPendiente.ParentescoSeleccionado;
            App.censoDiscapacidadViewModel.RespuestaDependiente = encuestaPendiente.RespuestaDependiente;
            App.censoDiscapacidadViewModel.RespuestaHablaOtraLengua = encuestaPendiente.RespuestaHablaOtraLengua;
            App.censoDiscapacidadViewModel.RespuestaLaboraActualmente = encuestaPendiente.RespuestaLaboraActualmente;
            App.censoDiscapacidadViewModel.RespuestaUsaAlgunAparato = encuestaPendiente.RespuestaUsaAlgunAparato;
            // When the survey has no answer list, all eight questions keep their unanswered state
            // from ObtenerEstructuraPreguntas.
            if (encuestaPendiente.EncuestaRespuestas != null)
            {
                foreach (EncuestaRespuestas itemPreguntaRespondida in encuestaPendiente.EncuestaRespuestas)
                {
                    // Pregunta is 1-based, so Pregunta 3 lands at index 2. A TipoDificultad of 0
                    // is the placeholder and leaves the question unanswered.
                    App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].EsRespondida = itemPreguntaRespondida.TipoDificultad != 0;
                    if (App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].EsRespondida)
                    {
                        // Both numeric answers are restored first; the switches below only add the
                        // matching boolean flag for each.
                        App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaDificultad = itemPreguntaRespondida.TipoDificultad;
                        App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenDificultad = itemPreguntaRespondida.OrigenDificultad;
                        // Sets the one flag for the stored origin, e.g. OrigenDificultad 4 sets
                        // RespuestaOrigenAccidente; values outside 1 to 6 set no flag but the
                        // numeric answer above is still kept.
                        switch (itemPreguntaRespondida.OrigenDificultad)
                        {
                            case 1:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenPorEnfermedad = true;
                                break;
                            case 2:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenPorEdadAvanzada = true;
                                break;
                            case 3:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenPorNacimiento = true;
                                break;
                            case 4:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenAccidente = true;
                                break;
                            case 5:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenViolencia = true;
                                break;
                            case 6:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenOtraCausa = true;
                                break;
                            default:
                                break;
                        }
                        // Same idea for difficulty, e.g. TipoDificultad 2 sets
                        // RespuestaMuchaDificultad, matching option 2 of
                        // ObtenerOpcionesDificultad.
                        switch (itemPreguntaRespondida.TipoDificultad)
                        {
                            case 1:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaNoPuedeHacerlo = true;
                                break;
                            case 2:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaMuchaDificultad = true;
                                break;
                            case 3:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaPocaDificultad = true;
                                break;
                            case 4:
                                App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaSinDificultad = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // An unanswered stored entry puts both answers back to the placeholder,
                        // even if an origin was stored for it.
                        App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaDificultad = 0;
                        App.censoDiscapacidadViewModel.Preguntas[(itemPreguntaRespondida.Pregunta - 1)].RespuestaOrigenDificultad = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single NSS lookup by CURP and email in a data service that is disposed once the
        /// call completes; the response is returned unchanged for IniciarButton_Clicked to inspect.
        /// </summary>
        private async System.Threading.Tasks.Task<ServicioNSS> ObtenerNSS(string curp, string correo)
        {
            ServicioNSS nssConsulta = null;
            using (ServicioNSSDataService dataService = new ServicioNSSDataService())
            {
                nssConsulta = await dataService.GetNSS(curp, correo);
            }
            return nssConsulta;
        }

        /// <summary>
        /// Wraps a single existing-survey lookup for the CURP in its own disposed data service and
        /// returns the service's response unchanged for IniciarEncuesta to inspect.
        /// </summary>
        private async System.Threading.Tasks.Task<ItemModeloResponse<Encuesta>> BuscarEncuestaExistente(string curpConsulta)
        {            
            ItemModeloResponse<Encuesta> responseEncuestaExistente = null;
            //Consultar si ya existe una encuesta pendiente
            using (EncuestasDataService dataService = new EncuestasDataService())
            {
                responseEncuestaExistente = await dataService.GetEncuestaExistente(curpConsulta);
            }
            return responseEncuestaExistente;
        }

        /// <summary>
        /// On iOS only, removes the page at stack position 1 when its ToString text contains
        /// "LoginModuloPage", so that page is no longer reachable by going back from here.
        /// </summary>
        protected override void OnAppearing()
        {
            //Eliminar el menu de Cerrar sesion en iOS
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Checking Count > 1 first keeps the index-1 access within the stack's bounds.
                if (Navigation.NavigationStack.Count > 1 && Navigation.NavigationStack[1].ToString().Contains("LoginModuloPage"))
                {
                    GarbagePageCollector.RemoveCurrentPage(Navigation, 1);
                }
            }
        }
       
    }
}
