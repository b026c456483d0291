using FFImageLoading.Forms;
using Microcharts;
using Plugin.FirebaseAnalytics;
using SkiaSharp;
using SlideOverKit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Image = Xamarin.Forms.Image;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GraciasEncuestaPage : ContentPage
    {
		#region [-- Attributes --]

		int NumeroResultados = 0;
		Task _tareaMensaje;
		readonly HttpHelper<CatVFResultadosModel> _httpHelperResultados;
		readonly HttpHelper<CatVFPreguntasModel> _httpHelperPreguntas;

		readonly SwipeImage _swipeImage;

		#endregion

		#region [-- Constructor --] 

		public GraciasEncuestaPage()
        {
            InitializeComponent();
			_httpHelperResultados = new HttpHelper<CatVFResultadosModel>();
			_httpHelperPreguntas = new HttpHelper<CatVFPreguntasModel>();


			// The initial image is GetBytes32 until GenerarGraficaResultados replaces the streams.
			// The image is added next to grafica3's layout only if that grandparent is a
			// Layout<View>.
			_swipeImage = new SwipeImage
			{
				Source = new StreamImageSource { Stream = (token) => Task.FromResult(Generic.ByteArrayToStream(Generic.GetBytes32()))},
			};
			(grafica3.Parent.Parent as Layout<View>)?.Children.Add(_swipeImage);

			MainThread.BeginInvokeOnMainThread(() =>
			{
				_tareaMensaje = ObtenerMensajeConsejos();
				_ = GenerarGraficaResultados(gridGraficas);
			});
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            //Datos para Analytics
            FirebaseAnalytics.Current.LogEvent("GraciasEncuestaPage", Constants.EventsVFAnalytics.TestVFOpen, Parameters.Instance.GetParameters());
        }

		#endregion

		#region [-- Methods --]

		//Obtiene el mensaje que se mostrará a los usuarios 
		private async Task ObtenerMensajeConsejos()
		{
			var resultadosEncuesta = Generic.convertStringToList(Constants.PREGRESULTADO);
			// Throws if the "Id" property was never set, and this method runs as a fire-and-forget
			// task, so the exception goes unobserved and no message is shown.
			var requestString = Constants.REQUEST_USER_URL + Application.Current.Properties["Id"].ToString();

			var resultados = await _httpHelperResultados.GetArrayAsync(requestString);
			if (resultados != null)
			{
				// Counts the answers from the survey's result-question list that score as risk: an
				// option-0 answer with the checkbox ticked, or an option-1 answer with it
				// unticked. For example, three of the first kind and two of the second give 5.
				NumeroResultados = resultados.Where(x => resultadosEncuesta.Contains(x.id_pregunta.ToString()))
												.Where(x => x.respuesta_rb == 0 && x.respuesta_cb == true).Count();

				NumeroResultados += resultados.Where(x => resultadosEncuesta.Contains(x.id_pregunta.ToString()))
												.Where(x => x.respuesta_rb == 1 && x.respuesta_cb == false).Count();
			}

			// NumeroResultados is also read by GenerarGraficaResultados, which waits for this
			// task before picking the risk image.
			var nivelRiesgo = await _httpHelperPreguntas.GetArrayAsync(Constants.URL_BASE_VF + "preguntas");

			// Chooses the message whose numero_respuestas equals the count exactly, so a count
			// with no matching row leaves the label empty. This text is set on the main thread.
			labelMensaje.Text = nivelRiesgo?.Where(x => x.numero_respuestas == NumeroResultados).Select(x => x.mensaje).FirstOrDefault();
		}
		//Genera las graficas de simbolos con los datos de la API
		private async Task GenerarGraficaResultados(Grid gridGraficas)
		{
			var entries = new List<ChartEntry>();
			// PREGRESULTADO is a comma-separated list of question ids. The loops stop at Length -
			// 1, so the last element is never used; with a trailing comma, that skipped element is
			// the empty one.
			string[] resultados = Constants.PREGRESULTADO.Split(',');
			var preguntasTestVF = await VFTestService.Current.ObtenerUrlVFTest(Constants.PREGUNTAS_URL);

			// Inicializar gridGraficas si es nulo
			if (gridGraficas == null)
			{
				gridGraficas = new Grid();
			}

			if (resultados != null)
			{
				// Agregar las filas necesarias a gridGraficas
				for (int i = 0; i < (resultados.Length - 1); i++)
				{
					gridGraficas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				}

				// Inicializar los labels si son nulos
				if (R1 == null || R2 == null || R3 == null || R4 == null)
				{
					R1 = new Label();
					R2 = new Label();
					R3 = new Label();
					R4 = new Label();
				}

				if (L1 == null || L2 == null || L3 == null || L4 == null)
				{
					L1 = new Label();
					L2 = new Label();
					L3 = new Label();
					L4 = new Label();
				}

				SKColor colorFondoGrafica = SKColors.Transparent;

				for (int i = 0; i < (resultados.Length - 1); i++)
				{

					// One request per question. A null result (HTTP error, bad JSON or no body) is
					// drawn as a grey unanswered symbol.
					var datosRespuestasAPI = await _httpHelperResultados.GetObjectAsync(Constants.RESPUESTAS_URL + Application.Current.Properties["Id"].ToString() + "&id_pregunta=eq." + resultados[i]);

					if (datosRespuestasAPI != null)
					{
						string currentHastag = Constants.SignosGraficaGracias;

						var imagenHastag = Generic.ChangeHastagColor(currentHastag, colorFondoGrafica);

						byte[] imageBytes = Convert.FromBase64String(imagenHastag);

						// imageBytes is decoded only to check that the Base64 is valid; an invalid
						// string throws FormatException here. The entry itself is the same teal
						// symbol every time, and an empty byte array makes First() throw.
						entries.Add(imageBytes.Select(x => new ChartEntry(15) { Label = "", ValueLabel = "", Color = SKColor.Parse("#009999"), ValueLabelTextSize = 8, TextColor = SKColor.Parse("#bcd3c9"), Value = 10 }).First());
					}
					else
					{
						//Simbolo gris (Pregunta NO CONTESTADA)
						entries.Add(new ChartEntry(15) { Label = "", ValueLabel = "", Color = SKColor.Parse("#bcd3c9"), ValueLabelTextSize = 8, TextColor = SKColor.Parse("#000000"), Value = 10 });
						
					}
					
					//Carga las etiquetas que indican la pregunta que corresponde a la gráfica en las graficas de resultados
					var pregunta = preguntasTestVF.Where(x => x.sec_preguntas == resultados[i]).Select(x => x.pregunta).FirstOrDefault();
					// The ClassId values set in XAML tie each label to its loop index. The i > 0
					// checks mean only R1 can match index 0.
					if (R1.ClassId == $"{i}")
					{
						R1.Text = "Autoestima. " + pregunta;
					}
					else if (R2.ClassId == $"{i}" && i > 0)
					{
						R2.Text = "Control. " + pregunta;
						L2.IsVisible = false;

					}
					else if (R3.ClassId == $"{i}" && i > 0)
					{
						R3.Text = "Poder. " + pregunta;
						L3.IsVisible = false;
					}
					else if (R4.ClassId == $"{i}" && i > 0)
					{
						R4.Text = "Conducta. " + pregunta;
						L4.IsVisible = false;
					}
				}

				// Asignar las etiquetas y gráficas a gridGraficas
				gridGraficas.Children.Add(R1, 1, 0);
				gridGraficas.Children.Add(R2, 1, 1);
				gridGraficas.Children.Add(R3, 1, 2);
				gridGraficas.Children.Add(R4, 1, 3);
				gridGraficas.Children.Add(L1, 1, 0);
				gridGraficas.Children.Add(L2, 1, 1);
				gridGraficas.Children.Add(L3, 1, 2);
				gridGraficas.Children.Add(L4, 1, 3);

				// This adds one chart row per answered question, up to four. Four or more entries
				// place all four charts.
				if (entries.Count() >= 4)
				{
					gridGraficas.Children.Add(grafica1, 0, 0);
					gridGraficas.Children.Add(grafica2, 0, 1);
					gridGraficas.Children.Add(grafica3, 0, 2);
					gridGraficas.Children.Add(grafica4, 0, 3);
				}
				else
				{
					if (entries.Count() > 0)
					{
						//Grafica para la pregunta 1
						gridGraficas.Children.Add(grafica1, 0, 0);
					}
					if (entries.Count() > 1)
					{
						//Grafica para la pregunta 2
						gridGraficas.Children.Add(grafica2, 0, 1);
					}
					if (entries.Count() > 2)
					{
						//Grafica para la pregunta 3
						gridGraficas.Children.Add(grafica3, 0, 2);
					}
					if (entries.Count() > 3)
					{
						//Grafica para la pregunta 4
						gridGraficas.Children.Add(grafica4, 0, 3);
					}
				}
				//Le asignamos a las graficas de resultado sus datos
				grafica1.Chart = new SignChartAPI
				{
					Entries = entries.Take(10),
					Parent = this,
				};
				grafica2.Chart = new SignChartAPI
				{
					Entries = entries.Skip(10).Take(10),
					Parent = this,
				};
				grafica3.Chart = new SignChartAPI
				{
					Entries = entries.Skip(20).Take(10),
					Parent = this,
				};
				grafica4.Chart = new SignChartAPI
				{
					Entries = entries.Skip(30).Take(10),
					Parent = this,
				};

				//Dependiendo del grado de riesgo, mostrará la imagen que le corresponde 
				await Task.WhenAny(_tareaMensaje);
				if (NumeroResultados >= 32)
				{
					byte[] newSource=Generic.GetBytes31();
					//Actualiza los datos del Swipe Image
					_swipeImage.Stream = () => Generic.ByteArrayToStreamAlternative(newSource);
					// Each call writes a new temporary file named by tick count, so every page
					// load leaves one more file behind.
					_swipeImage.Path = Generic.SaveBytesTemporaly(newSource, DateTime.Now.Ticks + ".svg");
					_swipeImage.StreamEnd = () => Generic.ByteArrayToStreamAlternative(Generic.GetBytes32());
				}
				else if (NumeroResultados >= 20 && NumeroResultados <= 31)
				{
					byte[] newSource = Generic.GetBytes31();
					//Actualiza los datos del Swipe Image
					_swipeImage.Stream = () => Generic.ByteArrayToStreamAlternative(newSource);
					_swipeImage.Path = Generic.SaveBytesTemporaly(newSource, DateTime.Now.Ticks + ".svg");
					_swipeImage.StreamEnd = () => Generic.ByteArrayToStreamAlternative(Generic.GetBytes10());
				}
				else if (NumeroResultados >= 8 && NumeroResultados <= 19)
				{
					byte[] newSource = Generic.GetBytes21();
					//Actualiza los datos del Swipe Image
					_swipeImage.Stream = () => Generic.ByteArrayToStreamAlternative(newSource);
					_swipeImage.Path = Generic.SaveBytesTemporaly(newSource, DateTime.Now.Ticks + ".svg");
					_swipeImage.StreamEnd = () => Generic.ByteArrayToStreamAlternative(Generic.GetBytes10());
				}
				else
				{
					byte[] newSource = Generic.GetBytes20();
					//Actualiza los datos del Swipe Image
					_swipeImage.Stream = () => Generic.ByteArrayToStreamAlternative(newSource);
					_swipeImage.Path = Generic.SaveBytesTemporaly(newSource, DateTime.Now.Ticks + ".svg");
					_swipeImage.StreamEnd = () => Generic.ByteArrayToStreamAlternative(Generic.GetBytes10());
				}
			}
		}

		private async void Button_Clicked(object sender, EventArgs e)
		{
			//Datos para Analytics
			var _params = Parameters.Instance.GetParameters();
			// Origen is set on the dictionary returned by Parameters.Instance; whether that
			// dictionary is shared with other events depends on GetParameters.
			_params[Constants.ParameterName.Origen] = "GraciasEncuestaPage";
			FirebaseAnalytics.Current.LogEvent("GraciasEncuestaPage", Constants.EventsVFAnalytics.TestVFOpen, _params);

			//Redirige a la página de las preguntas de las encuestas
			await Navigation.PopToRootAsync();
		}

		#endregion
	}
}
