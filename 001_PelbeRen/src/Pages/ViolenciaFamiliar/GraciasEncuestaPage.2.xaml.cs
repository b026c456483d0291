/*
 * Shows the result page for a family-violence questionnaire. When the page appears, it reads
 * configuration section 7 from the local database and the rated answers from the violence proxy.
 * With that input it either fills four two-bar charts from specific answers and options, or counts
 * answers equal to 1 and shows one of three chest images with a matching message. The remaining
 * handlers respond to taps: one returns to the root page, two open the phone dialer, and two open
 * web pages.
 */
using Acr.UserDialogs;
using PelbeRen.DataBase;
using PelbeRen.Proxy;
using PelbeRen.Proxy.ViolenciaFamiliar;
using PelbeRen.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using PelbeRen.Classes.Entities;
using PelbeRen.Proxy.Entities.Response.ViolenciaFamiliar;
using PelbeRen.Proxy.Entities.Response;
using Microcharts;
using Entry = Microcharts.Entry;


namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GraciasEncuestaPage : ContentPage
    {
        /// <summary>
        /// Only loads the XAML. The named controls used below (gridGraficas, R1 to R4, L1 to L4,
        /// grafica1 to grafica4, imagenResultadoEncuesta, labelMensaje) come from the XAML partial,
        /// so they exist only after InitializeComponent.
        /// </summary>
        public GraciasEncuestaPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every appearance, so the result view is rebuilt each time the page comes back
        /// into view rather than once at construction.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The encontroResultados flag on this section chooses the path. When it is set, the
            // chart or chest view appears only if the answer dictionary is non-empty and the
            // option list has at least 13 items. Otherwise nothing below is made visible. When it
            // is not set, the code goes straight to chest scoring.
            var configurationSection = BaseDatos.GetCurrentInstance().DBInstance.configurationSectionWithFilter(7);

            if (configurationSection.encontroResultados)
            {

                var dictionaryPreguntas = ViolenciaFamiliarProxy.GetIntance().getPreguntasValoradas();

                if (dictionaryPreguntas.Count > 0)
                {
                    // Guarantees that indexes 1, 7, 9 and 10 of optionList exist before they are
                    // read below.
                    if (configurationSection.optionList.Count >= 13)
                    {
                        // An option 1 value of exactly "1" selects chart mode. Any other value,
                        // including "0" or an empty string, falls to the chest scoring in the else
                        // branch.
                        if (configurationSection.optionList[1].value.Equals("1"))
                        {
                            gridGraficas.IsVisible = true;

                            // R1 is assigned only when the dictionary has at least 8 entries.
                            // Otherwise it keeps its XAML text, which graficaDouble turns into 0
                            // when empty.
                            if (dictionaryPreguntas.Count >= 8)
                            {
                                // Keys 3, 4 and 7 are dictionary keys, not positions. For example,
                                // a value of 1 under key 4 alone gives R1 "2", and none equal to 1
                                // gives "1".
                                if (dictionaryPreguntas[3] == 1 || dictionaryPreguntas[4] == 1 || dictionaryPreguntas[7] == 1)
                                {
                                    R1.Text = "2";
                                }
                                else
                                {
                                    R1.Text = "1";
                                }
                            }

                            // Each branch sets only some labels of pairs 1 and 2. "yes" writes L1
                            // and R2, while any other value writes L1 and L2. A label that is not
                            // written keeps its current text.
                            if (configurationSection.optionList[7].value.Equals("yes"))
                            {
                                L1.Text = "1";
                                R2.Text = "2";
                            }
                            else
                            {
                                L1.Text = "2";
                                L2.Text = "1";
                            }

                            if (configurationSection.optionList.Count >= 13)
                            {
                                // Pairs 3 and 4 likewise get only one side each. Option 9 "no"
                                // writes L3 "1", otherwise R3 "2". Option 10 "yes" writes R4 "1",
                                // otherwise L4 "2".
                                if (configurationSection.optionList[9].value.Equals("no"))
                                {
                                    L3.Text = "1";
                                }
                                else
                                {
                                    R3.Text = "2";
                                }

                                if (configurationSection.optionList[10].value.Equals("yes"))
                                {
                                    R4.Text = "1";
                                }
                                else
                                {
                                    L4.Text = "2";
                                }
                            }

                            // Each chart reads its pair's current label texts, so the labels must
                            // be set before this point. A side left empty becomes a zero-height
                            // bar.
                            grafica1.Chart = graficaDouble(R1.Text, L1.Text);
                            grafica2.Chart = graficaDouble(R2.Text, L2.Text);
                            grafica3.Chart = graficaDouble(R3.Text, L3.Text);
                            grafica4.Chart = graficaDouble(R4.Text, L4.Text);

                            // The charts and their labels are shown only after all four charts are
                            // assigned.
                            grafica1.IsVisible = true;
                            grafica2.IsVisible = true;
                            grafica3.IsVisible = true;
                            grafica4.IsVisible = true;

                            R1.IsVisible = true;
                            R2.IsVisible = true;
                            R3.IsVisible = true;
                            R4.IsVisible = true;

                            L1.IsVisible = true;
                            L2.IsVisible = true;
                            L3.IsVisible = true;
                            L4.IsVisible = true;
                        }
                        else
                        {
                            // In chest mode the score is the number of answers whose value is
                            // exactly 1. Any other value adds nothing.
                            int preguntasRespondidas = 0;

                            foreach (var item in dictionaryPreguntas)
                            {
                                if (item.Value == 1)
                                {
                                    preguntasRespondidas += 1;
                                }
                            }

                            // Seven or more risk answers selects chest_3. Three to six selects chest_2.
                            // Zero to two falls through to the default chest.
                            // For example, 5 gives chest_2 and 2 gives the default.
                            if (preguntasRespondidas >= 7)
                            {
                                imagenResultadoEncuesta.Source = "ve_detector_treasure_chest_3.png";
                                labelMensaje.Text = "Si alguna vez la estás pasando mal acércate con personal de salud, no vayas sola y en caso de creerlo prudente puedes llamar o pedirles te los apuntén en caso de no contar con eso por el momento.";
                            } 
                            else if (preguntasRespondidas > 2 && preguntasRespondidas < 7)
                            {
                                imagenResultadoEncuesta.Source = "ve_detector_treasure_chest_2.png";
                                labelMensaje.Text = "Cuida mucho tu salud, si llegaras  a sentirte lastimada o incómoda puedes acercarte con tu doctora para tratar de buscar alguna ayuda.";
                            }
                            else
                            {
                                imagenResultadoEncuesta.Source = "ve_detector_treasure_chest.png";
                                labelMensaje.Text = "Recuerda que la violencia hacia las mujeres no es un problema, es un delito, actúa con precaución y no temas a pedir ayuda pues al hacerlo no estaras clasificando ni mucho menos para bien o para mal, serás respaldada(o) por tu doctora(o) para encontrar señales de que en algún lado se este viviendo violencia y así, actuar inmediatamente apegados a nuestro protocolo.";
                            }

                            // The image and message are revealed only after both are set. This
                            // happens in every branch, so one of the three results is always
                            // shown.
                            imagenResultadoEncuesta.IsVisible = true;

                            labelMensaje.IsVisible = true;
                        }
                    }
                }
            } else {

                // This path has no dictionary size checks. An empty dictionary gives a count of 0,
                // which shows the default chest.
                var dictionaryPreguntas = ViolenciaFamiliarProxy.GetIntance().getPreguntasValoradas();

                int preguntasRespondidas = 0;

                foreach (var item in dictionaryPreguntas)
                {
                    if (item.Value == 1)
                    {
                        preguntasRespondidas += 1;
                    }
                }

                // These are the same thresholds as above. For example, a count of 7 gives chest_3,
                // 3 gives chest_2, and 0 gives the default.
                if (preguntasRespondidas >= 7)
                {
                    imagenResultadoEncuesta.Source = "ve_detector_treasure_chest_3.png";
                    labelMensaje.Text = "Si alguna vez la estás pasando mal acércate con personal de salud, no vayas sola y en caso de creerlo prudente puedes llamar o pedirles te los apuntén en caso de no contar con eso por el momento.";
                } 
                else if (preguntasRespondidas > 2 && preguntasRespondidas < 7)
                {
                    imagenResultadoEncuesta.Source = "ve_detector_treasure_chest_2.png";
                    labelMensaje.Text = "Cuida mucho tu salud, si llegaras  a sentirte lastimada o incómoda puedes acercarte con tu doctora para tratar de buscar alguna ayuda.";
                }
                else
                {
                    imagenResultadoEncuesta.Source = "ve_detector_treasure_chest.png";
                    labelMensaje.Text = "Recuerda que la violencia hacia las mujeres no es un problema, es un delito, actúa con precaución y no temas a pedir ayuda pues al hacerlo no estaras clasificando ni mucho menos para bien o para mal, serás respaldada(o) por tu doctora(o) para encontrar señales de que en algún lado se este viviendo violencia y así, actuar inmediatamente apegados a nuestro protocolo.";
                }

                imagenResultadoEncuesta.IsVisible = true;

                labelMensaje.IsVisible = true;
            }
        }

        /// <summary>
        /// Pops the whole navigation stack back to the first page. The returned task is not
        /// awaited, so the handler returns at once.
        /// </summary>
        private void BotonFinalizar_Clicked(object sender, EventArgs e)
        {
            Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Builds a two-bar chart: the first value as an accent-coloured bar, the second as a
        /// primary-coloured bar. Null or empty text becomes height 0 while the raw text stays as
        /// the label. For example, "2" and "" give bars of 2 and 0. Convert.ToSingle uses the
        /// current culture and throws on non-numeric text.
        /// </summary>
        public Chart graficaDouble(string _valor1, String _valor2)
        {
            float valorConvertidoAFloat1 = string.IsNullOrEmpty(_valor1) ? 0 : Convert.ToSingle(_valor1);
            float valorConvertidoAFloat2 = string.IsNullOrEmpty(_valor2) ? 0 : Convert.ToSingle(_valor2);

            List < Entry > Entrys = new List<Entry>();
            Entrys.Add(new Entry
            {
                Value = valorConvertidoAFloat1,
                Color = SkiaSharp.SKColor.Parse(ApplicationResource.ChartAccent),
                ValueLabel = _valor1,
                ValueLabelColor = SkiaSharp.SKColor.Parse(ApplicationResource.ChartAccent)
            });

            Entrys.Add(new Entry
            {
                Value = valorConvertidoAFloat2,
                Color = SkiaSharp.SKColor.Parse(ApplicationResource.ChartPrimary),
                ValueLabel = _valor2,
                ValueLabelColor = SkiaSharp.SKColor.Parse(ApplicationResource.ChartPrimary)
            });

            // Entry labels are drawn horizontally and value labels vertically above the bars.
            BarChart chart = new BarChart() { Entries = Entrys };

            chart.LabelOrientation = Orientation.Horizontal;

            chart.ValueLabelOrientation = Orientation.Vertical;

            // The chart background is white so both bars stand out.
            chart.BackgroundColor = SkiaSharp.SKColors.White;

            return chart;
        }

        /// <summary>
        /// Opens the platform dialer with a fixed number. Every exception is caught and ignored, so
        /// on a device without a dialer the tap does nothing visible.
        /// </summary>
        void LlamarTelefono_Tapped(object sender, EventArgs args)
        {
            try
            {
                PhoneDialer.Open("+525550000000");
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// Same pattern as the other dialer handler, with the emergency number 911 and every
        /// exception ignored.
        /// </summary>
        void Llamar911_Tapped(object sender, EventArgs args)
        {
            try
            {
                PhoneDialer.Open("911");
            }
            catch (ArgumentNullException anEx)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// Device.OpenUri passes the help-centre page to the system handler, usually the browser,
        /// and leaves the app.
        /// </summary>
        void DirectorioCentrosAyuda_Tapped(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri("http://www.salud.gob.mx/unidades/cdi/nom046.html"));
        }

        /// <summary>
        /// Opens the chat assistance page the same way, outside the app.
        /// </summary>
        void AsistenciaChat_Tapped(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri("https://asistencia.example/chat/"));
        }
    }
}
