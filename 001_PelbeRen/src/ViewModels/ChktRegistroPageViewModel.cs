/*
 * Runs the registration form. On construction it loads one questionnaire whose question texts
 * become the field labels, and it prefills entries from the shared App.global session or from the
 * AppModel kept in local storage. Prefilling takes one of two routes. With no nss and a false
 * status, sex and birth date are read from fixed positions in the CURP. Otherwise values come from
 * personaCHKT.persona, and IsEnable locks the form. Entry setters cap length and normalise case,
 * and Continuar validates the fields, copies them into App.global.paciente, posts the patient,
 * stores the reply locally and opens the welcome page.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.Pages;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Plugin.FirebaseAnalytics;
using Xamarin.Essentials;
using SkiaSharp;

namespace PelbeRen.ViewModels
{
    public class ChktRegistroPageViewModel: ObservableObject
    {
        private INavigation inavigation;

        /// <summary>
        /// Label texts (l* fields) are filled from the questionnaire in Init, while entry values
        /// (e* fields) hold what the user types or what Init prefills.
        /// </summary>
        private string ldescripcion_vm;

        private string lnombre_vm;
        private string lapaterno_vm;
        private string lamaterno_vm;
        private string lfnacimiento_vm;
        private string lenacimiento_vm;
        private string lsexo_vm;
        private string ltelcasa_vm;
        private string ltelcelular_vm;
        private string ldireccion_vm;
        private string lemail_vm;

        private string enombre_vm = "";
        private string eapaterno_vm = "";
        private string eamaterno_vm;
        private DateTime efnacimiento_vm;
        private DateTime maxdate_vm;
        /// <summary>
        /// -1 means no picker item is chosen. Continuar rejects the form while esexo_vm is -1, and
        /// EntNacimiento turns -1 into an empty code.
        /// </summary>
        private short eenacimiento_vm = -1;
        private short esexo_vm = -1;
        private string etelcasa_vm = "";
        private string etelcelular_vm = "";
        private string edireccion_vm = "";
        private string eemail_vm = "";

        private ChktCuestionario cuestionario;

        /// <summary>
        /// Starts true. Init sets it to false as soon as any value is prefilled from the person
        /// record, and nothing in this class sets it back to true.
        /// </summary>
        private bool isenable = true;

        private bool IsRunning_vm;

        private ILocalStorage ilocalStorage;
        private AppModel _appModel;

        /// <summary>
        /// SelectedSexo and SelectedEstado hold picker selections as text, and Init sets them.
        /// Continuar reads the index fields esexo_vm and eenacimiento_vm, not these strings.
        /// </summary>
        private String m_SelectedSexo = string.Empty;
        private String m_SelectedEstado = string.Empty;

        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        public ChktRegistroPageViewModel(INavigation navigation, IUserDialogs dialogs)
            : base(dialogs)
        {
            // Records the screen view twice: with the app's analytics service, which is skipped if
            // none is registered, and with Firebase Analytics.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Registro");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Registro", "Page");

            // Upper bound for the birth-date picker, fixed once when the page is built.
            maxdate_vm = DateTime.Now;

            // Init is async void and returns to this constructor at its first await. So Setup runs
            // and ContinuarCommand exists before the questionnaire arrives, and labels and
            // prefills appear later through change notifications.
            Init();
            Setup(navigation);
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }
        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            ContinuarCommand = new Command(Continuar);
        }
        /// <summary>
        /// Reads the stored AppModel first because several fallbacks below use it. Any exception
        /// after the await has no caller to catch it.
        /// </summary>
        private async void Init()
        {
            ilocalStorage = DependencyService.Get<ILocalStorage>();
            _appModel = ilocalStorage.ReadLocalData();
            // Questions are read by position. Indexes 0 through 9 feed name, first surname, second
            // surname, birth date, birth state, sex, home phone, mobile, address and email. A null
            // reply leaves every label unset, and a reply with fewer than ten questions throws.
            cuestionario = await ChktServices.GetCuestionario("000000000000000000000001");
            if (cuestionario != null)
            {
                ldescripcion = cuestionario.data.descripcion;
                // A trailing asterisk marks a label as required. The second-surname and address
                // labels get none.
                lnombre = cuestionario.data.preguntas[0].contenido + "*";
                lapaterno = cuestionario.data.preguntas[1].contenido + "*";
                lamaterno = cuestionario.data.preguntas[2].contenido;
                lfnacimiento = cuestionario.data.preguntas[3].contenido + "*";
                lenacimiento = cuestionario.data.preguntas[4].contenido + "*";
                lsexo = cuestionario.data.preguntas[5].contenido + "*";
                ltelcasa = cuestionario.data.preguntas[6].contenido + "*";
                ltelcelular = cuestionario.data.preguntas[7].contenido + "*";
                ldireccion = cuestionario.data.preguntas[8].contenido;
                lemail = cuestionario.data.preguntas[9].contenido + "*";
            }

            // Email prefers the in-memory patient and falls back to the stored AppModel. The
            // eemail setter lowercases it and ignores values longer than 50 characters.
            if (string.IsNullOrEmpty(App.global.paciente.email))
            {
                eemail = _appModel.paciente.email;
            }
            else
            {
                eemail = App.global.paciente.email;
            }

            // With no nss and a false status, only sex and birth date are derived, the entries
            // stay editable, and the name fields keep their empty defaults. Otherwise every value
            // found in the person record is copied and the form is locked.
            if (string.IsNullOrEmpty(App.global.personaCHKT.persona.nss) && !App.global.personaCHKT.persona.status)
            {
                // The CURP comes from the in-memory patient or, when that is empty, from the
                // stored session info.
                string curpSesion = string.IsNullOrEmpty(App.global.paciente.curp) ? _appModel.InfoSesion.CURP : App.global.paciente.curp;

                // The character at index 10 decides sex: "M" gives Mujer and any other character
                // gives Hombre. The CURP needs at least 11 characters here, or Substring throws.
                if (curpSesion.Substring(10, 1) == "M")
                    SelectedSexo = "Mujer";
                else
                    SelectedSexo = "Hombre";

                // Characters 4 to 9 are parsed as a two-digit year, month and day (format yyMMdd).
                // A non-date throws FormatException.
                efnacimiento = Convert.ToDateTime(DateTime.ParseExact(curpSesion.Substring(4, 6), "yyMMdd", System.Globalization.CultureInfo.InvariantCulture));

            }
            else
            {
                // The name comes from the person record, or from the stored lookup reply when the
                // record's name is empty. Either way the form is locked.
                if (!string.IsNullOrEmpty(App.global.personaCHKT.persona.nombre))
                {
                    enombre = App.global.personaCHKT.persona.nombre;
                    IsEnable = false;
                }
                else
                {
                    enombre = _appModel.RespuestaPersona.respuesta.persona.nombre;
                    IsEnable = false;
                }

                if (App.global.personaCHKT.persona.primerApellido != null && App.global.personaCHKT.persona.primerApellido != "")
                {
                    eapaterno = App.global.personaCHKT.persona.primerApellido;
                    IsEnable = false;
                }

                if (App.global.personaCHKT.persona.segundoApellido != null && App.global.personaCHKT.persona.segundoApellido != "")
                {
                    eamaterno = App.global.personaCHKT.persona.segundoApellido;
                    IsEnable = false;
                }

                // The birth date string is parsed with the es-MX culture's date rules, not the
                // device culture.
                if (App.global.personaCHKT.persona.fechaNacimiento != null && App.global.personaCHKT.persona.fechaNacimiento != "")
                {
                    efnacimiento = Convert.ToDateTime(App.global.personaCHKT.persona.fechaNacimiento, new System.Globalization.CultureInfo("es-MX"));
                    IsEnable = false;
                }

                if (App.global.personaCHKT.persona.sexo != null && App.global.personaCHKT.persona.sexo != "")
                {
                    // The person record uses "M" for Mujer. Any other non-empty value becomes
                    // Hombre.
                    if (App.global.personaCHKT.persona.sexo == "M")
                        SelectedSexo = "Mujer";
                    else
                        SelectedSexo = "Hombre";

                    IsEnable = false;
                }
            }

            string CURP = "";

            // Uses the same CURP source as the sex lookup above, but runs on both routes,
            // including when the person record prefilled the form.
            if(!string.IsNullOrEmpty(App.global.paciente.curp))
            {
                CURP = App.global.paciente.curp;
            } else
            {
                CURP = _appModel.InfoSesion.CURP;
            }

            // Characters 11 and 12 form a two-letter state code; for example "JC" selects Jalisco.
            // A code not listed leaves SelectedEstado unchanged, and a CURP shorter than 13
            // characters throws. The codes appear in the same order that EntNacimiento uses for
            // picker indexes.
            switch (CURP.Substring(11, 2))
            {
                case "AS":
                    SelectedEstado = "Aguascalientes";
                    break;
                case "BC":
                    SelectedEstado = "Baja California";
                    break;
                case "BS":
                    SelectedEstado = "Baja California Sur";
                    break;
                case "CC":
                    SelectedEstado = "Campeche";
                    break;
                case "CL":
                    SelectedEstado = "Coahuila";
                    break;
                case "CM":
                    SelectedEstado = "Colima";
                    break;
                case "CS":
                    SelectedEstado = "Chiapas";
                    break;
                case "CH":
                    SelectedEstado = "Chihuahua";
                    break;
                case "DF":
                    SelectedEstado = "Distrito Federal";
                    break;
                case "DG":
                    SelectedEstado = "Durango";
                    break;
                case "GT":
                    SelectedEstado = "Guanajuato";
                    break;
                case "GR":
                    SelectedEstado = "Guerrero";
                    break;
                case "HG":
                    SelectedEstado = "Hidalgo";
                    break;
                case "JC":
                    SelectedEstado = "Jalisco";
                    break;
                case "MC":
                    SelectedEstado = "Estado de México";
                    break;
                case "MN":
                    SelectedEstado = "Michoacán";
                    break;
                case "MS":
                    SelectedEstado = "Morelos";
                    break;
                case "NT":
                    SelectedEstado = "Nayarit";
                    break;
                case "NL":
                    SelectedEstado = "Nuevo León";
                    break;
                case "OC":
                    SelectedEstado = "Oaxaca";
                    break;
                case "PL":
                    SelectedEstado = "Puebla";
                    break;
                case "QT":
                    SelectedEstado = "Querétaro";
                    break;
                case "QR":
                    SelectedEstado = "Quintana Roo";
                    break;
                case "SP":
                    SelectedEstado = "San Luis Potosí";
                    break;
                case "SL":
                    SelectedEstado = "Sinaloa";
                    break;
                case "SR":
                    SelectedEstado = "Sonora";
                    break;
                case "TC":
                    SelectedEstado = "Tabasco";
                    break;
                case "TS":
                    SelectedEstado = "Tamaulipas";
                    break;
                case "TL":
                    SelectedEstado = "Tlaxcala";
                    break;
                case "VZ":
                    SelectedEstado = "Veracruz";
                    break;
                case "YN":
                    SelectedEstado = "Yucatán";
                    break;
                case "ZS":
                    SelectedEstado = "Zacatecas";
                    break;
            }
        }
        /// <summary>
        /// Checks required fields and phone lengths, copies the entries to the shared patient, then
        /// registers it and opens the welcome page.
        /// Mother's surname, address and birth state are not required.
        /// </summary>
        private async void Continuar()
        {

            // Sex counts as given only once its picker index has left -1. Birth date is never
            // checked because it always holds some DateTime.
            if (enombre_vm != "" && eapaterno_vm != "" && esexo_vm != -1 && etelcasa_vm != "" && etelcelular_vm != "" && eemail_vm != "")
            {

                // The phone setters refuse more than 10 characters, so this check only catches
                // numbers that are too short. For example, an 8-digit home phone shows the
                // home-phone alert and stops, and the mobile is checked only after the home phone
                // passes.
                if (etelcasa_vm.Length != 10) {
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "El campo Teléfono casa debe contener 10 dígitos", "Editar");
                }
                else if (etelcelular_vm.Length != 10)
                {
                    await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "El campo Teléfono celular debe contener 10 dígitos", "Editar");
                }
                else
                {
                    
                        App.global.paciente.nombre = enombre_vm;
                        App.global.paciente.apaterno = eapaterno_vm;
                        App.global.paciente.amaterno = eamaterno_vm;
                        // .Date drops any time part the picker value may carry.
                        App.global.paciente.fecha_nacimiento = efnacimiento_vm.Date;
                        // The picker index becomes the two-letter state code, so an unselected
                        // picker (-1) sends an empty string.
                        App.global.paciente.entidad_nacimiento = EntNacimiento(eenacimiento_vm);
                        // Index 0 maps to Mujer and any other index to Hombre.
                        App.global.paciente.sexo = esexo_vm == 0 ? "Mujer" : "Hombre";
                        App.global.paciente.telefono_casa = etelcasa_vm;
                        App.global.paciente.telefono_cel = etelcelular_vm;
                        App.global.paciente.direccion = edireccion_vm;
                        App.global.paciente.email = eemail_vm;
                        // The registration time uses the "u" sortable pattern, taken from local
                        // time.
                        App.global.paciente.fecha_registro = DateTime.Now.ToString("u");
                        App.global.paciente.usuario_movil = true;
                        // Page state and IsRunning bracket the request so the view can show
                        // progress. IsRunning is cleared before the reply is checked.
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        IsRunning = true;
                        ChktPaciente respuesta = await ChktServices.PostPaciente(App.global.paciente);
                        IsRunning = false;
                        // On error nothing is saved and the user stays on the form with the
                        // entered values kept.
                        if (respuesta.error)
                        {
                            await Application.Current.MainPage.DisplayAlert("CHKT En línea", "Por el momento los servicios CHKT no se encuentran disponibles, inténtalo más tarde.", "Aceptar");
                        }
                        else
                        {
                            // The reply, with the id the server gave, is the patient from now on.
                            App.global.paciente = respuesta.data;
                            App.global.paciente.setId(respuesta.data.getId());
                            // Saving the patient into the stored AppModel gives later sessions the
                            // fallback that Init uses, for example for email.
                            _appModel.paciente = App.global.paciente;
                            ilocalStorage.SaveLocalData(_appModel);
                            await inavigation.PushAsync(new ChktBienvenidaPage(false));
                        }
                        // Runs after both outcomes, so the waiting state returns even after the
                        // welcome page has been pushed.
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("CHKT En Línea", "Por favor llene todos los campos obligatorios", "Aceptar");
            }
        }

        /// <summary>
        /// Maps picker index 0–31 to two-letter codes, in the same order as the switch in Init; for
        /// example 14 gives "MC". Any other index, including the unselected -1, yields an empty
        /// string.
        /// </summary>
        private string EntNacimiento(short pickerIndex)
        {
            switch (pickerIndex)
            {
                case 0:
                    return "AS";
                case 1:
                    return "BC";
                case 2:
                    return "BS";
                case 3:
                    return "CC";
                case 4:
                    return "CL";
                case 5:
                    return "CM";
                case 6:
                    return "CS";
                case 7:
                    return "CH";
                case 8:
                    return "DF";
                case 9:
                    return "DG";
                case 10:
                    return "GT";
                case 11:
                    return "GR";
                case 12:
                    return "HG";
                case 13:
                    return "JC";
                case 14:
                    return "MC";
                case 15:
                    return "MN";
                case 16:
                    return "MS";
                case 17:
                    return "NT";
                case 18:
                    return "NL";
                case 19:
                    return "OC";
                case 20:
                    return "PL";
                case 21:
                    return "QT";
                case 22:
                    return "QR";
                case 23:
                    return "SP";
                case 24:
                    return "SL";
                case 25:
                    return "SR";
                case 26:
                    return "TC";
                case 27:
                    return "TS";
                case 28:
                    return "TL";
                case 29:
                    return "VZ";
                case 30:
                    return "YN";
                case 31:
                    return "ZS";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Label properties only store the text and raise the change event; they do no validation.
        /// </summary>
        public string ldescripcion
        {
            get { return ldescripcion_vm; }
            set
            {
                ldescripcion_vm = value;
                OnPropertyChanged("ldescripcion");
            }
        }
        public string lnombre
        {
            get { return lnombre_vm; }
            set
            {
                lnombre_vm = value;
                OnPropertyChanged("lnombre");
            }
        }
        public string lapaterno
        {
            get { return lapaterno_vm; }
            set
            {
                lapaterno_vm = value;
                OnPropertyChanged("lapaterno");
            }
        }
        public string lamaterno
        {
            get { return lamaterno_vm; }
            set
            {
                lamaterno_vm = value;
                OnPropertyChanged("lamaterno");
            }
        }
        public string lfnacimiento
        {
            get { return lfnacimiento_vm; }
            set
            {
                lfnacimiento_vm = value;
                OnPropertyChanged("lfnacimiento");
            }
        }
        public string lenacimiento
        {
            get { return lenacimiento_vm; }
            set
            {
                lenacimiento_vm = value;
                OnPropertyChanged("lenacimiento");
            }
        }
        public string lsexo
        {
            get { return lsexo_vm; }
            set
            {
                lsexo_vm = value;
                OnPropertyChanged("lsexo");
            }
        }
        public string ltelcasa
        {
            get { return ltelcasa_vm; }
            set
            {
                ltelcasa_vm = value;
                OnPropertyChanged("ltelcasa");
            }
        }
        public string ltelcelular
        {
            get { return ltelcelular_vm; }
            set
            {
                ltelcelular_vm = value;
                OnPropertyChanged("ltelcelular");
            }
        }
        public string ldireccion
        {
            get { return ldireccion_vm; }
            set
            {
                ldireccion_vm = value;
                OnPropertyChanged("ldireccion");
            }
        }
        public string lemail
        {
            get { return lemail_vm; }
            set
            {
                lemail_vm = value;
                OnPropertyChanged("lemail");
            }
        }
        /// <summary>
        /// A value longer than 50 characters is dropped and the old value kept. The change event
        /// still fires, so the bound entry shows the kept value again. Accepted values are
        /// uppercased, and a null value throws on Length.
        /// </summary>
        public string enombre
        {
            get { return enombre_vm; }
            set
            {
                if (value.Length <= 50)
                {
                    enombre_vm = value.ToUpper();
                }
                OnPropertyChanged("enombre");
            }
        }
        /// <summary>
        /// Same 50-character cap and uppercasing as enombre.
        /// </summary>
        public string eapaterno
        {
            get { return eapaterno_vm; }
            set
            {
                if (value.Length <= 50)
                    eapaterno_vm = value.ToUpper();
                OnPropertyChanged("eapaterno");
            }
        }
        public string eamaterno
        {
            get { return eamaterno_vm; }
            set
            {
                if (value.Length <= 50)
                    eamaterno_vm = value.ToUpper();
                OnPropertyChanged("eamaterno");
            }
        }
        public DateTime efnacimiento
        {
            get { return efnacimiento_vm; }
            set
            {
                efnacimiento_vm = value;
                OnPropertyChanged("efnacimiento");
            }
        }
        public DateTime maxdate
        {
            get { return maxdate_vm; }
            set
            {
                maxdate_vm = value;
                OnPropertyChanged("maxdate");
            }
        }
        public short eenacimiento
        {
            get { return eenacimiento_vm; }
            set
            {
                eenacimiento_vm = value;
                OnPropertyChanged("eenacimiento");
            }
        }
        public short esexo
        {
            get { return esexo_vm; }
            set
            {
                esexo_vm = value;
                OnPropertyChanged("esexo");
            }
        }
        /// <summary>
        /// Caps the value at 10 characters without changing case. Continuar then requires exactly
        /// 10.
        /// </summary>
        public string etelcasa
        {
            get { return etelcasa_vm; }
            set
            {
                if (value.Length <= 10)
                {
                    etelcasa_vm = value;
                }
                OnPropertyChanged("etelcasa");
            }
        }
        /// <summary>
        /// Same 10-character cap as etelcasa.
        /// </summary>
        public string etelcelular
        {
            get { return etelcelular_vm; }
            set
            {
                if (value.Length <= 10)
                {
                    etelcelular_vm = value;
                }
                OnPropertyChanged("etelcelular");
            }
        }
        /// <summary>
        /// Same 50-character cap and uppercasing as the name fields.
        /// </summary>
        public string edireccion
        {
            get { return edireccion_vm; }
            set
            {
                if (value.Length <= 50)
                    edireccion_vm = value.ToUpper();
                OnPropertyChanged("edireccion");
            }
        }
        public string eemail
        {
            get { return eemail_vm; }
            set
            {
                // Lowercased instead of uppercased, with the same 50-character cap.
                if (value.Length <= 50)
                    eemail_vm = value.ToLower();
                OnPropertyChanged("eemail");
            }
        }
        public bool IsRunning
        {
            get { return IsRunning_vm; }
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged("IsRunning");
            }
        }
        /// <summary>
        /// Controls whether the entries can be edited; Init turns it off when it prefills from the
        /// person record.
        /// </summary>
        public bool IsEnable
        {
            get { return isenable; }
            set
            {
                isenable = value;
                OnPropertyChanged("IsEnable");
            }
        }
        public String SelectedSexo
        {
            set { m_SelectedSexo = value; OnPropertyChanged("SelectedSexo"); }
            get { return m_SelectedSexo; }
        }
        public String SelectedEstado
        {
            set { m_SelectedEstado = value; OnPropertyChanged("SelectedEstado"); }
            get { return m_SelectedEstado; }
        }
    }
}
