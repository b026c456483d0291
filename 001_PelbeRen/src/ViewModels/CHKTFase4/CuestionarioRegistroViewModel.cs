/*
 * Drives the registration questionnaire screen of the CHKT flow. Init reads the stored AppModel
 * through ILocalStorage, fills the label properties from the questionnaire's eight questions and
 * prefills the entry properties from the stored patient. Continuar validates the entries, records
 * an answer, saves locally and calls ServiceClient.ChktNavegacion for the next step. The AppModel
 * read in Init is held in _appModel and reused by Continuar, so Init must have run before the
 * command fires. On a reply that carries the patient, the returned state is stored and
 * NavegacionCHKT.Navegacion supplies the next page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.FirebaseAnalytics;
using PelbeRen.Classes;
using PelbeRen.Classes.CHKTFase4;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKTFase4
{
    /// <summary>
    /// The l-prefixed properties hold the question labels, and the e-prefixed properties hold what
    /// the user types or picks. Each one raises PropertyChanged under its own name so a bound view
    /// can refresh it.
    /// </summary>
    public class CuestionarioRegistroViewModel : ObservableObject
    {
        #region Constructor

        /// <summary>
        /// Logs the screen to analytics, loads and prefills the data, then wires the two commands.
        /// Init contains no await, so although it is async void it runs to completion before the
        /// constructor continues.
        /// </summary>
        public CuestionarioRegistroViewModel(INavigation navigation, IUserDialogs dialogs)
            : base(dialogs)
        {
            /* Firebase Analytics */

            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_F4_Cuesitonario_Registro");
            // The same screen name is sent to the analytics dependency service, as the current
            // Firebase screen and as the item name below, with item id 50.
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Cuesitonario_Registro", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 50,
                [ParameterName.ItemName] = "CHKT_F4_Cuesitonario_Registro"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            /* Firebase Analytics */

            maxdate_vm = DateTime.Now;
            // Runs before Setup, so _appModel and ilocalStorage are already set by the time
            // ContinuarCommand exists.
            Init();

            // Setup stores the navigation used by both commands; HomePageCommand's lambda reads
            // inavigation, which is assigned here.
            Setup(navigation);
            // The home page is pushed and awaited before GarbagePageCollector.RemoveAllPages is
            // called with the same navigation.
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        #endregion

        #region Methods

        void Setup(INavigation navigation)
        {
            inavigation = navigation;
            ContinuarCommand = new Command(Continuar);
        }

        /// <summary>
        /// Everything is prefilled only when the stored screen carries a questionnaire. Otherwise
        /// the fields keep their initial values: empty strings, -1 for the two pickers, and
        /// IsEnable true.
        /// </summary>
        async void Init()
        {
            try
            {
                // The AppModel read here is the only copy this view model works on. Continuar
                // mutates it and writes it back through the same ilocalStorage.
                ilocalStorage = DependencyService.Get<ILocalStorage>();
                _appModel = ilocalStorage.ReadLocalData();

                if (_appModel.pacienteCHKT.pantalla.cuestionario != null)
                {
                    // IsEnable goes false as soon as a questionnaire is present, whatever the
                    // patient data holds.
                    IsEnable = false;

                    ldescripcion = _appModel.pacienteCHKT.pantalla.cuestionario.nomEncabezado;
                    // The questions are read by fixed position 0 through 7: name, paternal
                    // surname, maternal surname, birth date, birth state, sex, mobile phone,
                    // email. A trailing asterisk marks the required ones. Question 2, the maternal
                    // surname, gets none, and Continuar does not check that entry either.
                    lnombre = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[0].refContenido +
                              "*";
                    lapaterno = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[1].refContenido +
                                "*";
                    lamaterno = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[2].refContenido;
                    lfnacimiento = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[3].refContenido +
                                   "*";
                    lenacimiento = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[4].refContenido +
                                   "*";
                    lsexo = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[5].refContenido + "*";
                    ltelcelular = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[6].refContenido +
                                  "*";
                    lemail = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[7].refContenido +
                             "*";

                    // The eemail setter reads value.Length, so a null email is turned into an
                    // empty string first.
                    if (string.IsNullOrEmpty(_appModel.pacienteCHKT.paciente.refEmail))
                    {
                        eemail = "";
                    }
                    else
                    {
                        eemail = _appModel.pacienteCHKT.paciente.refEmail;
                    }

                    // Only "M" maps to "Mujer"; any other value, including null or empty, shows
                    // "Hombre".
                    if (_appModel.pacienteCHKT.paciente.refSexo == "M")
                    {
                        SelectedSexo = "Mujer";
                    }
                    else
                    {
                        SelectedSexo = "Hombre";
                    }


                    enombre = _appModel.pacienteCHKT.paciente.nomNombre;
                    eapaterno = _appModel.pacienteCHKT.paciente.refApellidoPaterno;
                    // The null fallback is needed because the eamaterno setter dereferences value.
                    // The name and paternal surname are passed straight through to their setters.
                    eamaterno = _appModel.pacienteCHKT.paciente.refApellidoMaterno ?? "";
                    // Parsed with the es-MX culture, so a day-first date such as "05/03/1990"
                    // becomes 5 March 1990, not 3 May.
                    efnacimiento =
                        Convert.ToDateTime(_appModel.pacienteCHKT.paciente.fecNacimiento, new CultureInfo("es-MX"));

                    // Takes the two characters at index 11 of the CURP, which hold the birth-state
                    // code. For example, a CURP whose 12th and 13th characters are "JC" selects
                    // "Jalisco". A CURP shorter than 13 characters throws here and falls into the
                    // catch below.
                    var estado = _appModel.pacienteCHKT.paciente.cveCurp.Substring(11, 2);

                    // An unknown code matches no case and leaves SelectedEstado at its initial
                    // empty string.
                    switch (estado)
                    {
                        case "AS" : SelectedEstado = "Aguascalientes"; break;
                        case "BC" : SelectedEstado = "Baja California"; break;
                        case "BS" : SelectedEstado = "Baja California Sur"; break;
                        case "CC" : SelectedEstado = "Campeche"; break;
                        case "CL" : SelectedEstado = "Coahuila"; break;
                        case "CM" : SelectedEstado = "Colima"; break;
                        case "CS" : SelectedEstado = "Chiapas"; break;
                        case "CH" : SelectedEstado = "Chihuahua"; break;
                        case "DF" : SelectedEstado = "Distrito Federal"; break;
                        case "DG" : SelectedEstado = "Durango"; break;
                        case "GT" : SelectedEstado = "Guanajuato"; break;
                        case "GR" : SelectedEstado = "Guerrero"; break;
                        case "HG" : SelectedEstado = "Hidalgo"; break;
                        case "JC" : SelectedEstado = "Jalisco"; break;
                        case "MC" : SelectedEstado = "Estado de México"; break;
                        case "MN" : SelectedEstado = "Michoacán"; break;
                        case "MS" : SelectedEstado = "Morelos"; break;
                        case "NT" : SelectedEstado = "Nayarit"; break;
                        case "NL" : SelectedEstado = "Nuevo León"; break;
                        case "OC" : SelectedEstado = "Oaxaca"; break;
                        case "PL" : SelectedEstado = "Puebla"; break;
                        case "QT" : SelectedEstado = "Querétaro"; break;
                        case "QR" : SelectedEstado = "Quintana Roo"; break;
                        case "SP" : SelectedEstado = "San Luis Potosí"; break;
                        case "SL" : SelectedEstado = "Sinaloa"; break;
                        case "SR" : SelectedEstado = "Sonora"; break;
                        case "TC" : SelectedEstado = "Tabasco"; break;
                        case "TS" : SelectedEstado = "Tamaulipas"; break;
                        case "TL" : SelectedEstado = "Tlaxcala"; break;
                        case "VZ" : SelectedEstado = "Veracruz"; break;
                        case "YN" : SelectedEstado = "Yucatán"; break;
                        case "ZS" : SelectedEstado = "Zacatecas"; break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only read into a local. Fields set before the failure keep
                // their values, and the rest stay at their defaults.
                var msg = ex.Message;
            }
        }  
      
        /// <summary>
        /// Validates the entries, then sends the answer and moves to the next screen. Each failure
        /// path ends in an alert and leaves the stored data untouched.
        /// </summary>
        async void Continuar()
        {
            // Required fields are name, paternal surname, sex, phone and email. esexo stays at -1
            // until the view sets it.
            if (enombre != "" && eapaterno != "" && esexo != -1 && etelcelular != "" && eemail != "")
            {
                // The setter already refuses anything longer than 10 characters, so this catches
                // shorter numbers. For example, "55123" is rejected, while "5512345678" passes.
                if (etelcelular.Length != 10)
                {
                    await App.Current.MainPage.DisplayAlert("CHKT En Línea", "El campo Teléfono celular debe contener 10 dígitos", "Editar");
                }
                else
                {
                    // The answer is named after the current position in the automaton
                    // (viewActual), so the service can tell which screen it answers.
                    var count = 0;
                    Entities.PacienteChkt.cuestionarioContestados respuestaC = new Entities.PacienteChkt.cuestionarioContestados();
                    respuestaC.nomCuestionario = _appModel.pacienteCHKT.posicionEnAutomata.viewActual;
                    respuestaC.sdRespuesta = new List<Entities.PacienteChkt.SdRespuesta>();

                    // Only the question at position 6, the mobile phone, produces a response,
                    // keyed by that question's refNombreCampo. A questionnaire with fewer than
                    // seven questions yields an empty response list.
                    foreach (var item in _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta)
                    {
                        if (count == 6)
                        {

                            respuestaC.sdRespuesta.Add(new Entities.PacienteChkt.SdRespuesta
                            {
                                refValor = _appModel.pacienteCHKT.pantalla.cuestionario.sdPregunta[count].refNombreCampo,
                                refRespuesta = etelcelular
                            });
                        }
                        count++;
                    }

                    _appModel.pacienteCHKT.cuestionarioContestado = respuestaC;
                    // The answer is saved locally before the network call, so it is already stored
                    // even if the call fails.
                    ilocalStorage.SaveLocalData(_appModel);
                    PacienteChkt paciente = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);
                    // The service result replaces pacienteCHKT only when it carries the patient, so
                    // the stored one is kept when the call fails or returns nothing.
                    if (paciente?.paciente != null)
                    {
                        _appModel.pacienteCHKT = paciente;
                        ilocalStorage.SaveLocalData(_appModel);

                        // The next page is chosen by NavegacionCHKT from the freshly saved state,
                        // so the save above must come first.
                        Page continuarCHKT = NavegacionCHKT.Navegacion();
                        await inavigation.PushAsync(continuarCHKT);

                        // Runs after the push has been awaited, putting this page back into the
                        // Waiting state.
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert("CHKT En Línea",
                            "No fue posible continuar, intente de nuevo", "Aceptar");
                    }
                }
            }
            else
            {
                // Shown when any required field is empty or no sex was chosen.
                await App.Current.MainPage.DisplayAlert("CHKT En Línea",
                    "Por favor llene todos los campos obligatorios", "Aceptar");
            }
        }

        /// <summary>
        /// Turns a state picker index into its two-letter code, in the same order as the switch in
        /// Init: index 0 gives "AS" (Aguascalientes) and 31 gives "ZS" (Zacatecas).
        /// </summary>
        string EntNacimiento(short pickerIndex)
        {
            switch (pickerIndex)
            {
                case 0: return "AS";
                case 1: return "BC";
                case 2: return "BS";
                case 3: return "CC";
                case 4: return "CL";
                case 5: return "CM";
                case 6: return "CS";
                case 7: return "CH";
                case 8: return "DF";
                case 9: return "DG";
                case 10: return "GT";
                case 11: return "GR";
                case 12: return "HG";
                case 13: return "JC";
                case 14: return "MC";
                case 15: return "MN";
                case 16: return "MS";
                case 17: return "NT";
                case 18: return "NL";
                case 19: return "OC";
                case 20: return "PL";
                case 21: return "QT";
                case 22: return "QR";
                case 23: return "SP";
                case 24: return "SL";
                case 25: return "SR";
                case 26: return "TC";
                case 27: return "TS";
                case 28: return "TL";
                case 29: return "VZ";
                case 30: return "YN";
                case 31: return "ZS";
                // Any index outside 0 to 31, including the -1 that eenacimiento starts with, gives
                // an empty string.
                default: return "";
            }
        }

        #endregion

        #region Getters & Setters

        public string ldescripcion
        {
            get { return ldescripcion_vm; }
            set
            {
                ldescripcion_vm = value;
                OnPropertyChanged("ldescripcion");
            }
        }
        string ldescripcion_vm;

        public string lnombre
        {
            get { return lnombre_vm; }
            set
            {
                lnombre_vm = value;
                OnPropertyChanged("lnombre");
            }
        }
        string lnombre_vm;
        
        public string lapaterno
        {
            get { return lapaterno_vm; }
            set
            {
                lapaterno_vm = value;
                OnPropertyChanged("lapaterno");
            }
        }
        string lapaterno_vm;

        public string lamaterno
        {
            get { return lamaterno_vm; }
            set
            {
                lamaterno_vm = value;
                OnPropertyChanged("lamaterno");
            }
        }
        string lamaterno_vm;

        public string lfnacimiento
        {
            get { return lfnacimiento_vm; }
            set
            {
                lfnacimiento_vm = value;
                OnPropertyChanged("lfnacimiento");
            }
        }
        string lfnacimiento_vm;

        public string lenacimiento
        {
            get { return lenacimiento_vm; }
            set
            {
                lenacimiento_vm = value;
                OnPropertyChanged("lenacimiento");
            }
        }
        string lenacimiento_vm;

        public string lsexo
        {
            get { return lsexo_vm; }
            set
            {
                lsexo_vm = value;
                OnPropertyChanged("lsexo");
            }
        }
        string lsexo_vm;

        public string ltelcelular
        {
            get { return ltelcelular_vm; }
            set
            {
                ltelcelular_vm = value;
                OnPropertyChanged("ltelcelular");
            }
        }
        string ltelcelular_vm;

        public string lemail
        {
            get { return lemail_vm; }
            set
            {
                lemail_vm = value;
                OnPropertyChanged("lemail");
            }
        }
        string lemail_vm;

        /// <summary>
        /// Starts as an empty string rather than null so the validation in Continuar compares
        /// against "".
        /// </summary>
        string enombre_vm = "";
        public string enombre
        {
            get { return enombre_vm; }
            set
            {
                // A value longer than 50 characters is ignored and the previous text kept.
                // PropertyChanged still fires, so a bound view rereads the stored value. Accepted
                // text is stored upper-cased, so "ana" becomes "ANA".
                if (value.Length <= 50)
                {
                    enombre_vm = value.ToUpper();
                }

                OnPropertyChanged("enombre");
            }
        }

        string eapaterno_vm = "";
        public string eapaterno
        {
            get { return eapaterno_vm; }
            set
            {
                if (value.Length <= 50)
                {
                    eapaterno_vm = value.ToUpper();
                }

                OnPropertyChanged("eapaterno");
            }
        }

        /// <summary>
        /// Has no initializer, unlike its two siblings, so it is null until Init or the view sets
        /// it.
        /// </summary>
        string eamaterno_vm;
        public string eamaterno
        {
            get { return eamaterno_vm; }
            set
            {
                if (value.Length <= 50)
                {
                    eamaterno_vm = value.ToUpper();
                }

                OnPropertyChanged("eamaterno");
            }
        }

        DateTime efnacimiento_vm;
        public DateTime efnacimiento
        {
            get { return efnacimiento_vm; }
            set
            {
                efnacimiento_vm = value;
                OnPropertyChanged("efnacimiento");
            }
        }

        /// <summary>
        /// Set once to the current moment in the constructor.
        /// </summary>
        DateTime maxdate_vm;
        public DateTime maxdate
        {
            get { return maxdate_vm; }
            set
            {
                maxdate_vm = value;
                OnPropertyChanged("maxdate");
            }
        }
        
        /// <summary>
        /// -1 means no state has been picked yet.
        /// </summary>
        short eenacimiento_vm = -1;
        public short eenacimiento
        {
            get { return eenacimiento_vm; }
            set
            {
                eenacimiento_vm = value;
                OnPropertyChanged("eenacimiento");
            }
        }

        /// <summary>
        /// -1 means no sex has been picked yet, and Continuar rejects that value.
        /// </summary>
        short esexo_vm = -1;
        public short esexo
        {
            get { return esexo_vm; }
            set
            {
                esexo_vm = value;
                OnPropertyChanged("esexo");
            }
        }

        string etelcelular_vm = "";
        public string etelcelular
        {
            get { return etelcelular_vm; }
            set
            {
                // Text over 10 characters is dropped and the old value kept, which caps the phone
                // at 10 characters.
                if (value.Length <= 10)
                {
                    etelcelular_vm = value;
                }

                OnPropertyChanged("etelcelular");
            }
        }

        string eemail_vm = "";
        public string eemail
        {
            get { return eemail_vm; }
            set
            {
                if (value.Length <= 50)
                {
                    eemail_vm = value.ToLower();
                }

                OnPropertyChanged("eemail");
            }
        }

        public ICommand ContinuarCommand { get; set; }

        public ICommand HomePageCommand { get; set; }

        public bool IsRunning
        {
            get { return IsRunning_vm; }
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged("IsRunning");
            }
        }
        bool IsRunning_vm;

        /// <summary>
        /// Starts true and is only switched off by Init once a questionnaire is present.
        /// </summary>
        private bool isenable = true;

        public bool IsEnable
        {
            get { return isenable; }
            set
            {
                isenable = value;
                OnPropertyChanged("IsEnable");
            }
        }
        
        /// <summary>
        /// Holds the displayed text, "Mujer" or "Hombre", not a code.
        /// </summary>
        public string SelectedSexo
        {
            get { return m_SelectedSexo; }
            set
            {
                m_SelectedSexo = value;
                OnPropertyChanged("SelectedSexo");
            }
        }
        string m_SelectedSexo = string.Empty;

        /// <summary>
        /// Holds the full state name chosen in Init from the CURP code.
        /// </summary>
        public string SelectedEstado
        {
            get { return m_SelectedEstado; }
            set
            {
                m_SelectedEstado = value;
                OnPropertyChanged("SelectedEstado");
            }
        }
        string m_SelectedEstado = string.Empty;

        /// <summary>
        /// Set in Setup and used by both commands for pushing pages.
        /// </summary>
        INavigation inavigation;
        private ILocalStorage ilocalStorage;
        AppModel _appModel;

        #endregion
    }
}
