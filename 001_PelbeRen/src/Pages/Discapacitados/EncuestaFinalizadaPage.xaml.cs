/*
 * Closing page of a disability survey. The constructor logs a completion event to two analytics
 * channels, then scores the shared answers in App.censoDiscapacidadViewModel to pick the result
 * text. That scoring sets encuestaSinDiscapacidad, which the accept handler reads later. On
 * accept, the survey is marked not pending and closed through EncuestasDataService using the
 * shared Id. With no difficulties the user is sent home; otherwise they choose between an
 * additional questionnaire and going home.
 */
using PelbeRen.Classes;
using PelbeRen.Controls;
using PelbeRen.DataServices;
using PelbeRen.Interfaces;
using PelbeRen.Model.Discapacitados;
using PelbeRen.ViewModels.Discapacitados;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelbeRen.Pages.Discapacitados
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EncuestaFinalizadaPage : ContentPage
    {
        /// <summary>
        /// Set to true only by EvaluarEncuesta when every question has the no-difficulty answer; it
        /// decides whether AceptarButton_Clicked offers the additional questionnaire.
        /// </summary>
        private Boolean encuestaSinDiscapacidad = false;
        /// <summary>
        /// Compared with InstitucionSeleccionada in EvaluarEncuesta.
        /// </summary>
        private readonly Int32 Institucion_Default_Drarono = 2; // Default

        public EncuestaFinalizadaPage()
        {
            InitializeComponent();
            IAnalyticsService analyticsService = DependencyService.Get<IAnalyticsService>();
            // The null-conditional call means a missing service registration skips this event
            // without failing.
            analyticsService?.LogEvent("Discapacidad_encuesta_finalizada");


            // The item id and name are constants, so this event marks this page regardless of the
            // answers given.
            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 100 },
                { ParameterName.ItemName, "Discapacidad_Encuesta_Finalizada" }
            };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            // Runs after InitializeComponent because it writes EtiquetaRespuesta, and it reads the
            // shared view model, so the answers must be filled in before this page is built.
            EvaluarEncuesta();

        }

        private void EvaluarEncuesta()
        {
            Int32 nivelMediaDificultad = 0;
            Int32 nivelAltaDificultad = 0;
            Int32 nivelSinDificultad = 0;
            foreach (PreguntaViewModel pregunta in App.censoDiscapacidadViewModel.Preguntas)
            {
                // Each question adds to at most one of high or medium. Example: "cannot do it" or
                // "a lot of difficulty" adds 1 to high; "some difficulty" with neither of those
                // adds 1 to medium.
                if (pregunta.RespuestaNoPuedeHacerlo || pregunta.RespuestaMuchaDificultad)
                    nivelAltaDificultad++;
                else if(!pregunta.RespuestaNoPuedeHacerlo && !pregunta.RespuestaMuchaDificultad && pregunta.RespuestaPocaDificultad)
                    nivelMediaDificultad++;

                // Counted separately from the two levels above.
                if (pregunta.RespuestaSinDificultad)
                    nivelSinDificultad++;

            }

            // Example: 5 questions, all with the no-difficulty answer, gives 5 == 5. An empty list
            // gives 0 == 0 and also takes this branch.
            if(nivelSinDificultad == App.censoDiscapacidadViewModel.Preguntas.Count)
            {
                encuestaSinDiscapacidad = true;
                 
               
                EtiquetaRespuesta.Text = "Tu nivel de funcionalidad es óptimo, te sugerimos continuar con el cuidado de tu salud y prevención de enfermedades.";

            }
            else
            {
                // High difficulty is tested before medium. If both counts are zero, no branch runs
                // and the label is left unchanged.
                if (nivelAltaDificultad > 0 && App.censoDiscapacidadViewModel.InstitucionSeleccionada == Institucion_Default_Drarono )//DRARONO DEFAULT
                {
                
                    
                    EtiquetaRespuesta.Text = "Gracias por responder las preguntas, este registro tiene fines estadísticos y no genera ningún tipo de constancia";
                }
                else if (nivelAltaDificultad > 0 && App.censoDiscapacidadViewModel.InstitucionSeleccionada != Institucion_Default_Drarono)
                {
                    EtiquetaRespuesta.Text = "Gracias por responder las preguntas, este registro tiene fines estadísticos y no genera ningún tipo de constancia";
                }
                else if (nivelMediaDificultad > 0 && App.censoDiscapacidadViewModel.InstitucionSeleccionada == Institucion_Default_Drarono)
                {
                    EtiquetaRespuesta.Text = "Gracias por responder las preguntas, este registro tiene fines estadísticos y no genera ningún tipo de constancia";
                }
                else if (nivelMediaDificultad > 0 && App.censoDiscapacidadViewModel.InstitucionSeleccionada != Institucion_Default_Drarono)
                {
                    EtiquetaRespuesta.Text = "Gracias por responder las preguntas, este registro tiene fines estadísticos y no genera ningún tipo de constancia";
                }

            }

        }

        private async void AceptarButton_Clicked(object sender, EventArgs e)
        {
            if (encuestaSinDiscapacidad)
            {
              
                ItemModeloResponse<Boolean> respuesta = null;
                // The using block disposes the data service as soon as the close request finishes.
                using (var dataService = new EncuestasDataService())
                {
                    // The pending flag is cleared before the close request is sent, whatever its
                    // outcome.
                    App.censoDiscapacidadViewModel.EsEncuestaPendiente = false;
                    respuesta = await dataService.CerrarEncuesta(App.censoDiscapacidadViewModel.Id);
                    
                }

                // Shows the server's message on success or its error text otherwise. Navigation
                // happens either way.
                if (!respuesta.IsError)
                    await DisplayAlert("DRARONO Digital", respuesta.Mensaje, "Aceptar");
                else
                    await DisplayAlert("DRARONO Digital", respuesta.MensajeError, "Aceptar");



                await Navigation.PushAsync(new HomePage());
            }
            else
            {

                ItemModeloResponse<Boolean> respuesta = null;

                // DisplayAlert with two buttons returns true when "SI" is tapped.
                Boolean hacerEncuestaAdicional = await DisplayAlert("DRARONO Digital", "¿Quieres complementar tu información?", "SI", "NO");
                if (hacerEncuestaAdicional)
                {
                    using (var dataService = new EncuestasDataService())
                    {
                        // The survey is closed here before moving on to the additional
                        // questionnaire.
                        App.censoDiscapacidadViewModel.EsEncuestaPendiente = false;

                        respuesta = await dataService.CerrarEncuesta(App.censoDiscapacidadViewModel.Id);
                 
                    }

                    // On this path the close response is not shown to the user.
                    await Navigation.PushAsync(new CuestionarioAdicionalPage());
                }
                else
                {
                    using (var dataService = new EncuestasDataService())
                    {
                        App.censoDiscapacidadViewModel.EsEncuestaPendiente = false;

                        // The same close sequence as the no-difficulty path, followed by the
                        // message and navigation home.
                        respuesta = await dataService.CerrarEncuesta(App.censoDiscapacidadViewModel.Id);
                  
                    }


                    if (!respuesta.IsError)
                        await DisplayAlert("DRARONO Digital", respuesta.Mensaje, "Aceptar");
                    else
                        await DisplayAlert("DRARONO Digital", respuesta.MensajeError, "Aceptar");

                    await Navigation.PushAsync(new HomePage());
                }

            
            }



        }
    }
}
