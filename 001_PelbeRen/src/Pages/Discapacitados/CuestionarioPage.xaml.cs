/*
 * Runs a disability-census questionnaire one question at a time over the shared
 * App.censoDiscapacidadViewModel, keeping the 1-based position of the shown question in
 * numeroPregunta and binding the page to that question's PreguntaViewModel. Each answer is held
 * twice on a question: as picker codes (RespuestaDificultad, RespuestaOrigenDificultad) and as one
 * boolean flag per option. MarcarRespuesta turns flags into codes before a question is shown, and
 * VerificarRespuesta turns codes back into flags and decides whether the question is answered.
 * Moving forward saves through RegistrarEncuesta, which creates the survey on the first save and
 * updates single answers once it has an Id; moving back saves nothing, and the last question's
 * save opens EncuestaFinalizadaPage.
 */
using PelbeRen.DataServices;
using PelbeRen.ViewModels.Discapacitados;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using PelbeRen.Model.Discapacitados;

using Plugin.FirebaseAnalytics;
using  PelbeRen.Interfaces;

using System.Collections.Generic;

namespace PelbeRen.Pages.Discapacitados
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CuestionarioPage : ContentPage
    {
        /// <summary>
        /// 1-based position of the bound question; every lookup into Preguntas uses numeroPregunta
        /// - 1, and the buttons move it by one.
        /// </summary>
        int numeroPregunta;

        public CuestionarioPage()
        {
            InitializeComponent();

            // Two analytics events are sent: one through a platform service resolved with
            // DependencyService, skipped by the null-conditional call when none is registered, and
            // one straight to Firebase as a SelectContent event.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Discapacidad_Cuestionarios");
            var analyticsParameters = new Dictionary<string, object> {
                    { ParameterName.ItemId, 99 },
                    { ParameterName.ItemName, "Discapacidad_Cuestionrios" }
                };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, analyticsParameters);

            // Must run after InitializeComponent, since it sets AnteriorButton and
            // SiguienteButton, and before the lookup below, which needs the position it returns.
            numeroPregunta = DeterminarPreguntaPendiente();

            var pregunta = App.censoDiscapacidadViewModel.Preguntas[numeroPregunta - 1];

            // Rebuilds the picker codes from the stored flags so a resumed question shows its
            // earlier answer once it is bound.
            MarcarRespuesta(pregunta);

            BindingContext = pregunta;

            // On iOS the navigation bar stays but its back button is hidden, leaving
            // AnteriorButton as the way to the earlier question.
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        /// <summary>
        /// Determina si existen preguntas pendientes de responder para mostrarlas
        /// y determina si se habilita la opción de ir a la anterior pregunta
        /// </summary>
        private int DeterminarPreguntaPendiente()
        {
            // Default when every question is already answered: the last one, so a resumed survey
            // lands on it with Finalizar.
            var preguntaSeleccionada = App.censoDiscapacidadViewModel.Preguntas.Count;

            // A nonzero Id means the survey was already registered with the service, so the first
            // question with EsRespondida false is resumed; with no Id the survey starts at
            // question 1.
            if (App.censoDiscapacidadViewModel.Id != 0)
            {
                foreach (var item in App.censoDiscapacidadViewModel.Preguntas)
                {
                    if (!item.EsRespondida)
                    {
                        // The caller indexes Preguntas with this value minus one, so
                        // NumeroPregunta is read as the question's 1-based position.
                        preguntaSeleccionada = item.NumeroPregunta;
                        break;
                    }
                }

                // Buttons follow the position: no back button on question 1, and Finalizar instead
                // of Siguiente on the last.
                if (preguntaSeleccionada == 1)
                {
                    AnteriorButton.IsVisible = false;
                    SiguienteButton.Text = "Siguiente";
                }
                else
                {
                    AnteriorButton.IsVisible = true;

                    if (preguntaSeleccionada == App.censoDiscapacidadViewModel.Preguntas.Count)
                    {
                        SiguienteButton.Text = "Finalizar";
                    }
                    else
                    {
                        SiguienteButton.Text = "Siguiente";
                    }

                }
            }
            else
            {
                AnteriorButton.IsVisible = false;
                SiguienteButton.Text = "Siguiente";
                preguntaSeleccionada = 1;
            }

            return preguntaSeleccionada;
        }

        /// <summary>
        /// Validates the shown answer, saves it and, only when the save succeeded, advances or, on
        /// the last question, opens the closing page. An unanswered question leaves the page where
        /// it is, without a message.
        /// </summary>
        private async void SiguienteButton_Clicked(object sender, EventArgs e)
        {
            // A tap while the indicator runs (the answer is still being saved) is ignored. The
            // indicator is hidden again at the end of the handler, whichever branch ran.
            if (activityBTN.IsRunning) return;
            activityBTN.IsVisible = true;
            activityBTN.IsRunning = true;

            var pregunta = this.BindingContext as PreguntaViewModel;

            // Any position before the last advances; the last one finishes the survey.
            if (numeroPregunta < App.censoDiscapacidadViewModel.Preguntas.Count)
            {

                // VerificarRespuesta also rewrites the flags from the picker codes, so the object
                // stored below carries the answer that gets saved.
                if (VerificarRespuesta(pregunta))
                {

                    // Shown here because after the step the user is at least on question 2.
                    AnteriorButton.IsVisible = true;

                    App.censoDiscapacidadViewModel.Preguntas[numeroPregunta - 1] = pregunta;

                    //para que en este caso la id institucion no tenga el valor por default, afecta el primer registro
                    App.censoDiscapacidadViewModel.InstitucionSeleccionada += 1;

                    // Awaited before the decrement below so the raised value is in place for the
                    // whole save; when the survey has no Id yet, this call creates it and stores
                    // the returned Id.
                    var guardada = await RegistrarEncuesta();

                    App.censoDiscapacidadViewModel.InstitucionSeleccionada -= 1;

                    // An answer the service did not store keeps the user on its question.
                    if (guardada)
                    {
                        numeroPregunta = numeroPregunta + 1;

                        var preguntaSiguiente = App.censoDiscapacidadViewModel.Preguntas[numeroPregunta - 1];

                        MarcarRespuesta(preguntaSiguiente);

                        BindingContext = preguntaSiguiente;

                        // Swapping the pickers' ItemsSource pushed -1 into the question just left;
                        // its saved flags give its answer back.
                        MarcarRespuesta(pregunta);

                        // Reaching the last position relabels the button; the next tap then takes
                        // the else branch below.
                        if (numeroPregunta == App.censoDiscapacidadViewModel.Preguntas.Count)
                        {
                            SiguienteButton.Text = "Finalizar";
                        }
                    }
                }
            }
            else
            {
                // On the last question an unanswered choice does nothing; a valid one is stored
                // and saved like the others.
                var respondida = VerificarRespuesta(pregunta);

                if (respondida)
                {
                    App.censoDiscapacidadViewModel.Preguntas[numeroPregunta - 1] = pregunta;

                    //para que en este caso la id institucion no tenga el valor por default, afecta el primer registro
                    App.censoDiscapacidadViewModel.InstitucionSeleccionada += 1;

                    var guardada = await RegistrarEncuesta();

                    App.censoDiscapacidadViewModel.InstitucionSeleccionada -= 1;

                    // The closing page is pushed only after the final answer is stored.
                    if (guardada)
                        await Navigation.PushAsync(new EncuestaFinalizadaPage());

                }
            }

            // Reached after every branch, including an unanswered question or a failed save, so
            // the button responds again.
            activityBTN.IsVisible = false;
            activityBTN.IsRunning = false;

        }

        /// <summary>
        /// Saves the current answer; false when the service refused it, after the user was told.
        /// </summary>
        private async Task<bool> RegistrarEncuesta()
        {
            EncuestasDataService dataService;

            // Once the survey has an Id only the bound question is sent as an update; without one,
            // the whole census view model is registered as a new survey.
            if (App.censoDiscapacidadViewModel.Id != 0)
            {
                var pregunta = this.BindingContext as PreguntaViewModel;

                ItemModeloResponse<PreguntaViewModel> respuesta = null;

                // The using block disposes the data service as soon as the call returns.
                using (dataService = new EncuestasDataService())
                {
                    respuesta = await dataService.ActualizarRespuesta(pregunta, App.censoDiscapacidadViewModel.Id);
                }

                // On failure the user is alerted and the method returns false without throwing.
                if (respuesta.IsError)
                {
                    await this.DisplayAlert("DRARONO Digital", "Se identificó un problema al intentar registrar su respuesta.", "Aceptar");

                    return false;
                }

            }
            else
            {
                // Set on the model before it is sent, so the flag travels with the registration.
                App.censoDiscapacidadViewModel.EsEncuestaPendiente = true;

                ItemModeloResponse<CensoDiscapacidadViewModel> respuesta = null;

                using (dataService = new EncuestasDataService())
                {
                    //si la encuesta es del usuario de sesión se copian sus datos a los del discapacitado
                    if (!App.censoDiscapacidadViewModel.EsEncuestaDeOtraPersona)
                    {
                        // Example: a survey the session user fills for themselves gets their Curp,
                        // Email and Nombre values as the disabled person's, overwriting whatever
                        // those fields held.
                        App.censoDiscapacidadViewModel.CurpDiscapacitado = App.censoDiscapacidadViewModel.CurpUsuarioSesion;
                        App.censoDiscapacidadViewModel.EmailDiscapacitado = App.censoDiscapacidadViewModel.EmailUsuarioSesion;
                        App.censoDiscapacidadViewModel.NombreDiscapacitado = App.censoDiscapacidadViewModel.NombreUsuarioSesion;
                    }

                    respuesta = await dataService.RegistrarEncuesta(App.censoDiscapacidadViewModel);

                    if (respuesta.IsError)
                    {
                        await this.DisplayAlert("DRARONO Digital", "Se identificó un problema al intentar continuar con el registro.", "Aceptar");

                        return false;
                    }
                    else
                    {
                        // Keeping the returned Id sends every later save through the update branch
                        // above and lets DeterminarPreguntaPendiente resume this survey.
                        App.censoDiscapacidadViewModel.Id = respuesta.Modelo.Id;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Turns a question's stored flags into picker codes: origin 1 enfermedad to 6 otra causa,
        /// difficulty 1 no puede hacerlo to 4 sin dificultad, 0 meaning none. Codes and
        /// EsRespondida are reset first, so a question with no flag set shows empty pickers. Checks
        /// run in order and a later flag overwrites an earlier code; for example
        /// RespuestaMuchaDificultad plus RespuestaOrigenAccidente give RespuestaDificultad 2,
        /// RespuestaOrigenDificultad 4 and EsRespondida true. An origin flag alone also marks the
        /// question answered.
        /// </summary>
        private void MarcarRespuesta(PreguntaViewModel pregunta)
        {
            pregunta.EsRespondida = false;
            pregunta.RespuestaOrigenDificultad = 0;
            pregunta.RespuestaDificultad = 0;

            if (pregunta.RespuestaOrigenPorEnfermedad)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaOrigenDificultad = 1;
            }

            if (pregunta.RespuestaOrigenPorEdadAvanzada)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaOrigenDificultad = 2;
            }

            if (pregunta.RespuestaOrigenPorNacimiento)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaOrigenDificultad = 3;
            }

            if (pregunta.RespuestaOrigenAccidente)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaOrigenDificultad = 4;
            }

            if (pregunta.RespuestaOrigenViolencia)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaOrigenDificultad = 5;
            }

            if (pregunta.RespuestaOrigenOtraCausa)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaOrigenDificultad = 6;
            }

            if (pregunta.RespuestaNoPuedeHacerlo)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaDificultad = 1;
            }

            if (pregunta.RespuestaMuchaDificultad)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaDificultad = 2;
            }

            if (pregunta.RespuestaPocaDificultad)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaDificultad = 3;
            }

            if (pregunta.RespuestaSinDificultad)
            {
                pregunta.EsRespondida = true;
                pregunta.RespuestaDificultad = 4;
            }
        }

        /// <summary>
        /// Inverse of MarcarRespuesta: accepts the answer when a difficulty code above 0 is chosen
        /// and, if the question shows the origin picker, an origin code above 0 too. Example:
        /// difficulty 3 with MostrarOrigenDificultad true and origin 0 is rejected, so every flag
        /// is cleared and false is returned; with MostrarOrigenDificultad false the same input
        /// passes and only RespuestaPocaDificultad is set.
        /// </summary>
        private bool VerificarRespuesta(PreguntaViewModel pregunta)
        {

            if ((pregunta.RespuestaDificultad > 0 && !pregunta.MostrarOrigenDificultad) ||
                (pregunta.RespuestaDificultad > 0 && pregunta.MostrarOrigenDificultad && pregunta.RespuestaOrigenDificultad > 0))
            {
                // All flags are cleared first so only the options matching the current codes end
                // up true, whatever the question held before.
                pregunta.EsRespondida = true;
                pregunta.RespuestaNoPuedeHacerlo = false;
                pregunta.RespuestaMuchaDificultad = false;
                pregunta.RespuestaPocaDificultad = false;
                pregunta.RespuestaSinDificultad = false;
                pregunta.RespuestaOrigenPorEnfermedad = false;
                pregunta.RespuestaOrigenPorEdadAvanzada = false;
                pregunta.RespuestaOrigenPorNacimiento = false;
                pregunta.RespuestaOrigenAccidente = false;
                pregunta.RespuestaOrigenViolencia = false;
                pregunta.RespuestaOrigenOtraCausa = false;

                // An origin code outside 1 to 6, such as 0 when the origin picker is hidden, sets
                // no origin flag.
                switch (pregunta.RespuestaOrigenDificultad)
                {
                    case 1:
                        pregunta.RespuestaOrigenPorEnfermedad = true;
                        break;
                    case 2:
                        pregunta.RespuestaOrigenPorEdadAvanzada = true;
                        break;
                    case 3:
                        pregunta.RespuestaOrigenPorNacimiento = true;
                        break;
                    case 4:
                        pregunta.RespuestaOrigenAccidente = true;
                        break;
                    case 5:
                        pregunta.RespuestaOrigenViolencia = true;
                        break;
                    case 6:
                        pregunta.RespuestaOrigenOtraCausa = true;
                        break;
                }

                switch (pregunta.RespuestaDificultad)
                {
                    case 1:
                        pregunta.RespuestaNoPuedeHacerlo = true;
                        break;
                    case 2:
                        pregunta.RespuestaMuchaDificultad = true;
                        break;
                    case 3:
                        pregunta.RespuestaPocaDificultad = true;
                        break;
                    // Sin dificultad drops any origin flag set just above, even when an origin
                    // code was picked; RespuestaOrigenDificultad itself is left as it is.
                    case 4:
                        pregunta.RespuestaSinDificultad = true;
                        pregunta.RespuestaOrigenPorEnfermedad = false;
                        pregunta.RespuestaOrigenPorEdadAvanzada = false;
                        pregunta.RespuestaOrigenPorNacimiento = false;
                        pregunta.RespuestaOrigenAccidente = false;
                        pregunta.RespuestaOrigenViolencia = false;
                        pregunta.RespuestaOrigenOtraCausa = false;
                        break;
                }
            }
            else
            {
                // A rejected answer loses all its flags, so MarcarRespuesta will later show this
                // question with empty pickers.
                pregunta.EsRespondida = false;
                pregunta.RespuestaNoPuedeHacerlo = false;
                pregunta.RespuestaMuchaDificultad = false;
                pregunta.RespuestaPocaDificultad = false;
                pregunta.RespuestaSinDificultad = false;
                pregunta.RespuestaOrigenPorEnfermedad = false;
                pregunta.RespuestaOrigenPorEdadAvanzada = false;
                pregunta.RespuestaOrigenPorNacimiento = false;
                pregunta.RespuestaOrigenAccidente = false;
                pregunta.RespuestaOrigenViolencia = false;
                pregunta.RespuestaOrigenOtraCausa = false;
            }

            return pregunta.EsRespondida;
        }

        /// <summary>
        /// Steps back without calling the service: the shown answer is only turned into flags and
        /// kept in the list. The result of VerificarRespuesta is ignored, so an incomplete answer
        /// is stored with every flag cleared.
        /// </summary>
        private void AnteriorButton_Clicked(object sender, EventArgs e)
        {
            SiguienteButton.Text = "Siguiente";

            var pregunta = this.BindingContext as PreguntaViewModel;

            VerificarRespuesta(pregunta);

            App.censoDiscapacidadViewModel.Preguntas[numeroPregunta - 1] = pregunta;

            numeroPregunta -= 1;

            var preguntaAnterior = App.censoDiscapacidadViewModel.Preguntas[numeroPregunta - 1];

            // Rebuilds the earlier question's codes from the flags left on it when it was last
            // validated.
            MarcarRespuesta(preguntaAnterior);

            // Should the pickers write into the question just left during this swap, its flags,
            // already set by VerificarRespuesta, are what MarcarRespuesta reads when it is shown
            // again.
            BindingContext = preguntaAnterior;

            // The back button hides on question 1, so the position is not stepped below 1 from
            // here.
            if (numeroPregunta == 1)
            {
                AnteriorButton.IsVisible = false;
            }

        }


        /// <summary>
        /// On Android, when the first page in the navigation stack has a ToString text containing
        /// RegistroInstitucionPage, GarbagePageCollector.RemoveCurrentPage is called with this
        /// page's Navigation.
        /// </summary>
        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                if (Navigation.NavigationStack.Count > 0 && Navigation.NavigationStack[0].ToString().Contains("RegistroInstitucionPage"))
                {
                    GarbagePageCollector.RemoveCurrentPage(Navigation);
                }
            }
        }
    }
}
