/*
 * Shows a questionnaire of up to five picker questions read from the locally stored app model,
 * collects the chosen option for each, and submits them. Setup loads the model, fills question
 * texts p0–p4 and option lists respuestas0–respuestas4, and hides slots past the question count.
 * Continuar reuses that same _appModel: it checks every r0–r4 is set, builds the answer list,
 * saves it, calls ChktNavegacion and, if the reply carries a patient, stores it and opens the next
 * page. Setup must run before Continuar, because both commands depend on the navigation and model
 * it stores.
 */
using PelbeRen.Entities;
using static PelbeRen.Entities.PacienteChkt;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.ViewModels.CHKTFase4
{
	public class CuestionarioNutricionViewModel : Classes.ObservableObject
	{
		#region Fields

		/// <summary>
		/// Navigation stack used by both commands; assigned in Setup, so it stays null if Setup is
		/// never reached.
		/// </summary>
		private INavigation inavigation;
		ILocalStorage _localStorage;
		/// <summary>
		/// Loaded once in Setup and then changed and saved again by Continuar, so both steps work
		/// on the same object.
		/// </summary>
		AppModel _appModel;

		#endregion

		#region Properties

		/// <summary>
		/// The show Loading indicator state
		/// </summary>
		bool IsRunning_vm;

		string _tDescripcion;

		string _tTitulo;
		/// <summary>
		/// Texts of the questions shown in slots 0 to 4, taken from each question's refContenido.
		/// </summary>
		string _p0;
		string _p1;
		
		string _p2;
		string _p3;
		string _p4;
		
		
		/// <summary>
		/// Chosen option index for each slot, with -1 meaning unanswered. Continuar will not submit
		/// while any slot is -1, and it uses the value directly as an index into that question's
		/// sdMultirespuesta.
		/// </summary>
		int _r0 = -1;
		int _r1 = -1;
		
		int _r2 = -1;
		int _r3 = -1;
		int _r4 = -1;
		
		
		
		string _value0;

		/// <summary>
		/// Backs respuestas0; _Items1 to _Items4 back the lists for slots 1 to 4.
		/// </summary>
		List<PickerItem> _Items;

		List<PickerItem> _Itemscero;

		List<PickerItem> _Items1;
		List<PickerItem> _Items2;
		List<PickerItem> _Items3;
		List<PickerItem> _Items4;
		/// <summary>
		/// Every slot starts visible; Setup turns off the slots that have no question.
		/// </summary>
		bool _vP0 = true;
		bool _vP1 = true;
		bool _vP2 = true;
		bool _vP3 = true;
		bool _vP4 = true;

		bool _vR1 = true;
		bool _vR2 = true;
		bool _vR3 = true;
		bool _vR4 = true;
		bool _vR0 = true;

		/// <summary>
		/// Starts true and is set to false only when the current view is "Pregunta Filtro de
		/// Alcoholismo".
		/// </summary>
		bool _txtObligatorio=true;
		#endregion

		#region Commands

		/// <summary>
		/// Gets or sets the command is executed when the Continue button is pressed.
		/// </summary>
		public ICommand ContinuarCommand { get; set; }

		/// <summary>
		/// Gets or sets the command is executed when the Home button is pressed.
		/// </summary>
		public ICommand HomePageCommand { get; set; }


		// Constructors
		#endregion

		public CuestionarioNutricionViewModel(INavigation navigation)
		{
			// Analytics, Setup and command creation share one try, so an exception in an early
			// step skips the later ones and only its message is kept.
			try
			{
				var analyticsService = DependencyService.Get<PelbeRen.Interfaces.IAnalyticsService>();
				analyticsService?.LogEvent("CHKT_F4_Cuesitonarios");

				CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Cuesitonarios", "Page");

				var info = new Dictionary<string, object>
				{
					[ParameterName.ItemId] = 49,
					[ParameterName.ItemName] = "CHKT_F4_Cuesitonarios"
				};

				CrossFirebaseAnalytics.Current.LogEvent(
						EventName.SelectContent,
						info);

				Setup(navigation);

				// HomePage is pushed first, and only then is the stack handed to RemoveAllPages.
				HomePageCommand = new Command(async () => {

					await inavigation.PushAsync(new HomePage());
					PelbeRen.Classes.GarbagePageCollector.RemoveAllPages(navigation);
				});
				ContinuarCommand = new Command(Continuar);

			}
			catch (Exception ex)
			{
				var error = ex.Message;
			}
		}
		/// <summary>
		/// Reads the stored model and fills the bindable properties; any exception is caught here
		/// and only its message is kept.
		/// </summary>
		private void Setup(INavigation navigation)
		{try { 
			_localStorage = DependencyService.Get<ILocalStorage>();
			_appModel = _localStorage.ReadLocalData();
			inavigation = navigation;
			Titulo = _appModel.pacienteCHKT.pantalla.cuestionario.nomEncabezado;
			tDescripcion = _appModel.pacienteCHKT.pantalla.cuestionario.desTituloWeb;
			// Exact string comparison against the current view name; any other view keeps
			// txtObligatorio true.
			if (_appModel.pacienteCHKT.posicionEnAutomata.viewActual== "Pregunta Filtro de Alcoholismo"){
				txtObligatorio=false;
			}

				// Slots past the question count are hidden and their answer set to 0 so the
				// all-answered check in Continuar ignores them. Example: 2 questions hide slots
				// 2–4 and set r2–r4 to 0, leaving only r0 and r1 to be picked. A count of 5 or any
				// other value matches no case and changes nothing.
				switch (_appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta.Count)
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
				// Position of the current question; it selects which slot's properties the switch
				// fills.
				int con = 0;

			SdRespuesta rtemp = new SdRespuesta();

			foreach (SdPreguntas item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
			{

				// Reset for each question, so option keys restart at "0" for every picker.
				int contadorderespuetas = 0;


					switch (con)
					{
						case 0:
				var items = new List<PickerItem>();
				p0 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].refContenido;


							foreach (SdMultirespuesta jitem in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta)
							{
					
				
					// Each option gets its position as the key, refRespuesta as the shown text and
					// refValor as the value. The list is indexed by the counter, which follows the
					// foreach order. Example: the third option gets key "2".
					items.Add(new PickerItem(contadorderespuetas.ToString(), _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refRespuesta, _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refValor));
					
					
					contadorderespuetas = contadorderespuetas + 1;
								
							}

				// A new list is assigned rather than filled in place, so the setter raises a
				// change notification for respuestas0.
				respuestas0 = items;
							break;
						case 1:
				
				var items1 = new List<PickerItem>();
				p1 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].refContenido;
							foreach (SdMultirespuesta jitem in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta)
							{
					
					items1.Add(new PickerItem(contadorderespuetas.ToString(), _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refRespuesta, _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refValor));
					contadorderespuetas = contadorderespuetas + 1;
				}


				respuestas1 = items1;
							break;
						case 2:
							var items2 = new List<PickerItem>();
				p2 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].refContenido;
							foreach (SdMultirespuesta jitem in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta)
							{
					
					items2.Add(new PickerItem(contadorderespuetas.ToString(), _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refRespuesta, _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refValor));
					contadorderespuetas = contadorderespuetas + 1;
				}

				respuestas2 = items2;


							break;
						case 3:
							var items3 = new List<PickerItem>();
				p3 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].refContenido;
							foreach (SdMultirespuesta jitem in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta)
							{
					
					items3.Add(new PickerItem(contadorderespuetas.ToString(), _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refRespuesta, _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refValor));
					contadorderespuetas = contadorderespuetas + 1;
				}

				respuestas3 = items3;
							break;
						case 4:
							var items4 = new List<PickerItem>();
				p4 = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].refContenido;
							foreach (SdMultirespuesta jitem in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta)
							{
					
					items4.Add(new PickerItem(contadorderespuetas.ToString(), _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refRespuesta, _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[con].sdMultirespuesta[contadorderespuetas].refValor));
					contadorderespuetas = contadorderespuetas + 1;
				}

				respuestas4 = items4;
							break;
							
					}
					// Questions at positions 5 and beyond match no case and are never shown.
					con = con + 1;
			}
			}
			catch (Exception ex)
			{
				var error = ex.Message;
			}
		}





		/// <summary>
		/// Bound to ContinuarCommand. As async void, any exception that escapes it cannot be
		/// observed by the caller, so it is caught inside.
		/// </summary>
		public async void Continuar()
		{

			try { 

			// Marks the page as busy until one of the later Waiting calls.
			SetPageState(PageStateEnum.Processing);
			// Hidden slots were set to 0 in Setup, so this only requires the visible pickers to
			// have a choice.
			if (r0 != -1 && r1 != -1 && r2 != -1 && r3 != -1 && r4 != -1 )
			{
				int contador = 0;
				cuestionarioContestados obj = new cuestionarioContestados();
				// The questionnaire is named after the current view in the patient's position.
				obj.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
				obj.sdRespuesta=new List<SdRespuesta>();

// Loops only over the questions that exist, so the placeholder 0 in a hidden slot is never used as
// an index.
foreach (SdPreguntas item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
{
 
switch (contador)
					{
						case 0:

				// In the answer, refValor holds the question's refNombreCampo and refRespuesta
				// holds the chosen option's refValor. Example: r0 = 1 stores the second option's
				// refValor.
				obj.sdRespuesta.Add(new SdRespuesta()
							{
					refValor =_appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].refNombreCampo,
					refRespuesta= _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].sdMultirespuesta[r0].refValor
								
							});


							break;
						case 1:
				obj.sdRespuesta.Add(new SdRespuesta()
				{
					refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].refNombreCampo,
					refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].sdMultirespuesta[r1].refValor

				});
				break;
						case 2:
				obj.sdRespuesta.Add(new SdRespuesta()
				{
					refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].refNombreCampo,
					refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].sdMultirespuesta[r2].refValor
				});

				break;
						case 3:
							obj.sdRespuesta.Add(new SdRespuesta()
							{
					refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].refNombreCampo,
					refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].sdMultirespuesta[r3].refValor
							});
							break;
						case 4:
							obj.sdRespuesta.Add(new SdRespuesta()
							{
					refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].refNombreCampo,
					refRespuesta = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[contador].sdMultirespuesta[r4].refValor
							});
							break;

					}
					contador = contador + 1;
				}


				// The answers are saved locally before the network call, so they stay stored even
				// if the call fails.
				_appModel.pacienteCHKT.cuestionarioContestado = obj;
				
				_localStorage.SaveLocalData(_appModel);

				// The service receives the whole patient record, including cuestionarioContestado
				// just set.
				PacienteChkt navegacion = await Classes.ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);

				// A reply without the patient (a failed call) keeps the current pacienteCHKT;
				// then no page is opened and the screen stays where it is.
				if (navegacion?.paciente != null)
				{

					// The reply replaces the local patient and is saved before Navegacion() runs,
					// which picks the next page.
					_appModel.pacienteCHKT = navegacion;

					_localStorage.SaveLocalData(_appModel);

					Page navegar = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
					await inavigation.PushAsync(navegar);
					SetPageState(PageStateEnum.Waiting);
				}
			}
			else
			{
				//si esta mal contestado eso
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "Verifique que todas las preguntas han sido contestadas.", "Aceptar");
			}
			// Reached on every path without an exception: after a successful push, after a reply
			// with no patient, and after the unanswered alert.
			SetPageState(PageStateEnum.Waiting);

			}
			catch (Exception e)
			{
				// Clears the busy state before showing a generic retry alert; a failure of the
				// alert itself is swallowed.
				var error = e.Message;
				SetPageState(PageStateEnum.Waiting);
				try
				{
					await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("CHKT En línea", "Ocurrió un error, intente de nuevo.", "Aceptar");
				}
				catch (Exception)
				{
				}
			}
		}




		//--------------------GET-SET------------------------------



		public string tDescripcion
		{
			get
			{
				return _tDescripcion;
			}
			set
			{
				_tDescripcion = value;
				OnPropertyChanged("tDescripcion");
			}
		}

		public string Titulo
		{
			get
			{
				return _tTitulo;
			}
			set
			{
				_tTitulo = value;
				OnPropertyChanged("Titulo");
			}
		}



		public string p0
		{
			get
			{
				return _p0;
			}
			set
			{
				_p0 = value;
				OnPropertyChanged("p0");
			}
		}
		public string p1
		{
			get
			{
				return _p1;
			}
			set
			{
				_p1 = value;
				OnPropertyChanged("p1");
			}

		}

		/// <summary>
		/// Each r setter stores any int without a range check and raises change under the
		/// property's own name; Continuar later uses the stored value as an index.
		/// </summary>
		public int r0
		{
			get
			{
				return _r0;
			}
			set
			{
				_r0 = value;
				OnPropertyChanged("r0");
			}

		}
		public int r1
		{
			get
			{
				return _r1;
			}
			set
			{
				_r1 = value;
				OnPropertyChanged("r1");
			}

		}

		public string p2
		{
			get
			{
				return _p2;
			}
			set
			{
				_p2 = value;
				OnPropertyChanged("p2");
			}
		}
		public string p3
		{
			get
			{
				return _p3;
			}
			set
			{
				_p3 = value;
				OnPropertyChanged("p3");
			}

		}

		public int r2
		{
			get
			{
				return _r2;
			}
			set
			{
				_r2 = value;
				OnPropertyChanged("r2");
			}

		}
		public int r3
		{
			get
			{
				return _r3;
			}
			set
			{
				_r3 = value;
				OnPropertyChanged("r3");
			}

		}




		

		public string p4
		{
						get
						{
							return _p4;
						}
						set
						{
							_p4 = value;
							OnPropertyChanged("p4");
						}
					}
				
					public int r4
					{
						get
						{
							return _r4;
						}
						set
						{
							_r4 = value;
							OnPropertyChanged("r4");
						}
				
					}


				
					/// <summary>
					/// Replaced as a whole by Setup, which raises the change notification for this
					/// property.
					/// </summary>
					public List<PickerItem> respuestas0
					{
						get
						{
				
							return _Items;
						}
						set
						{
							this._Items = value;
							OnPropertyChanged("respuestas0");
						}
					}


				
					public List<PickerItem> respuestas1
					{
						get
						{
				
							return _Items1;
						}
						set
						{
							this._Items1 = value;
							OnPropertyChanged("respuestas1");
						}
					}
				
					public List<PickerItem> respuestas2
					{
						get
						{
				
							return _Items2;
						}
						set
						{
							this._Items2 = value;
							OnPropertyChanged("respuestas2");
						}
					}
				
					public List<PickerItem> respuestas3
					{
						get
						{
				
							return _Items3;
						}
						set
						{
							this._Items3 = value;
							OnPropertyChanged("respuestas3");
						}
					}
				
					public List<PickerItem> respuestas4
					{
						get
						{
				
							return _Items4;
						}
						set
						{
							this._Items4 = value;
							OnPropertyChanged("respuestas4");
						}
					}

		/// <summary>
		/// Setup never hides slot 0, so visibleP0 and visibleR0 keep their default true.
		/// </summary>
		public bool visibleP0
		{
			get
			{
				return _vP0;
			}
			set
			{
				_vP0 = value;
				OnPropertyChanged("visibleP0");
			}
		}

		public bool visibleR0
		{
			get
			{
				return _vR0;
			}
			set
			{
				_vR0 = value;
				OnPropertyChanged("visibleR0");
			}
		}

		public bool visibleP1
		{
			get
			{
				return _vP1;
			}
			set
			{
				_vP1 = value;
				OnPropertyChanged("visibleP1");
			}
		}

		public bool visibleR1
		{
			get
			{
				return _vR1;
			}
			set
			{
				_vR1 = value;
				OnPropertyChanged("visibleR1");
			}
		}
		public bool visibleP2
		{
			get
			{
				return _vP2;
			}
			set
			{
				_vP2 = value;
				OnPropertyChanged("visibleP2");
			}
		}

		public bool visibleR2
		{
			get
			{
				return _vR2;
			}
			set
			{
				_vR2 = value;
				OnPropertyChanged("visibleR2");
			}
		}
		public bool visibleP3
		{
			get
			{
				return _vP3;
			}
			set
			{
				_vP3 = value;
				OnPropertyChanged("visibleP3");
			}
		}

		public bool visibleR3
		{
			get
			{
				return _vR3;
			}
			set
			{
				_vR3 = value;
				OnPropertyChanged("visibleR3");
			}
		}
		public bool visibleP4
		{
			get
			{
				return _vP4;
			}
			set
			{
				_vP4 = value;
				OnPropertyChanged("visibleP4");
			}
		}

		public bool visibleR4
		{
			get
			{
				return _vR4;
			}
			set
			{
				_vR4 = value;
				OnPropertyChanged("visibleR4");
			}
		}

		/// <summary>
		/// Change notification is raised under the property name, matching the other setters.
		/// </summary>
		public bool txtObligatorio
		{
			get
			{
				return _txtObligatorio;
			}
			set
			{
				_txtObligatorio = value;
				OnPropertyChanged("txtObligatorio");
			}
		}
	}
}
