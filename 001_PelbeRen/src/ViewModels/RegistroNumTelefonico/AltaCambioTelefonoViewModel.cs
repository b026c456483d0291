/*
 * Runs the screen for registering or changing the user's mobile number. Setup loads the session
 * from local storage and picks one set of texts for a first registration and another for a change,
 * depending on whether a number is already stored. The next command checks the typed number, adds
 * the +52 prefix and stores it as the pending new number. It then asks the service to send a code
 * and, if the code goes out, opens the code-validation screen as a modal with a home page behind
 * it. If the code cannot be sent, it clears the pending number. The pending number is what the
 * validation screen's cancel command later checks to tell a change from a first registration.
 */
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.RegistroNumTelefonico;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.RegistroNumTelefonico
{
    /// <summary>
    /// The texts on the screen come from the bound string properties below, so one page serves both
    /// registering and changing a number.
    /// </summary>
    public class AltaCambioTelefonoViewModel : ObservableObject
    {

        private INavigation _navigation = null;
        private ILocalStorage _localStorage;
        private AppModel _appModel;


        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Backing fields for the bound texts; each starts empty, and Setup fills all of them
        /// except the typed number.
        /// </summary>
        string m_mensajeNum = string.Empty;
        string m_Num = string.Empty;
        string m_mensaje = string.Empty;
        string m_txtBoton = string.Empty;

        string m_telefono = string.Empty;
        string m_aviso = string.Empty;
        string m_txtBotonCancelar = string.Empty;
        string m_textBox = string.Empty;

        /// <summary>
        /// Commands are created after Setup inside the same try, so if Setup throws, both commands
        /// stay unset and the catch below shows the message.
        /// </summary>
        public AltaCambioTelefonoViewModel(INavigation navigation)
        {
            try
            {
                // Obtengo la instancia del servicio de análisis - Solo en Android, si es iOS se omite
                var analyticsService = DependencyService.Get<IAnalyticsService>();

                // Registro el evento de Analytics
                analyticsService?.LogEvent("Alta_Cambio_telefono");

                // Registro en Firebase
                CrossFirebaseAnalytics.Current.SetCurrentScreen("Alta_Cambio_telefono", "Page");

                // Start setting stuff up
                Setup(navigation);

                // The home page is pushed before the earlier pages are removed.
                HomePageCommand = new Command(async () =>
                {
                    await _navigation.PushAsync(new HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);
                });

                NextPageCommand = new Command(async () =>
                {
                    try
                    {
                        // The checks below run in order, and only the first one that fails shows
                        // its message; Waiting is set once at the end.
                        SetPageState(AppEnumerators.PageStateEnum.Processing);
                        // The parsed value is not used afterwards; TryParse only decides whether
                        // the entry is numeric.
                        long num = 0;
                        // Menor Seguridad : Validaciones
                        if ("+52" + telefono == _appModel.InfoSesion.numTel)
                        {
                            // Message
                            Utils.ShowMessage("Ingresa un número de celular distinto al que ya está registrado.");
                        }
                        else if (string.IsNullOrEmpty(telefono) || telefono.Length < 10)
                        {
                            // Message
                            Utils.ShowMessage("Ingresa un número de celular de 10 digitos.");

                        }
                        else if (!long.TryParse(telefono, out num))
                        {
                            // Message
                            Utils.ShowMessage("Ingresa un número de celular de 10 digitos.");
                        }
                        else
                        {
                            PeticionToken peticionToken = new PeticionToken();
                            // The identifier sent to the service and saved as pending always
                            // carries the +52 prefix.
                            peticionToken.identificador = "+52" + telefono;
                            peticionToken.tipoIdentificador = "MOVIL";
                            peticionToken.aplicacionOrigen = "AMID";
                            peticionToken.tipoAplicacion = "MOVIL";
                            // The new number is saved as pending before the code is requested, so
                            // the validation screen's cancel can tell a change from a first
                            // registration.
                            _appModel.InfoSesion.numTelNew = peticionToken.identificador;
                            _localStorage.SaveLocalData(_appModel);

                            // The token request has the same shape as the one the validation
                            // screen sends when the user asks for a code again.
                            var generartoken = await ServiceClient.GenerarToken(peticionToken);

                            if (generartoken.status)
                            {
                                // The modal gets the prefixed number; that screen shows its last
                                // four digits, so +525512345678 appears as ********5678.
                                await _navigation.PushModalAsync(new ValidarToken(peticionToken.identificador));
                                // PushModalAsync completes once the modal is shown, so the home
                                // page goes onto the regular stack behind the modal.
                                await _navigation.PushAsync(new HomePage());
                            }
                            else
                            {
                                // When the code cannot be sent, the pending number is cleared, not
                                // the stored one.
                                _appModel.InfoSesion.numTelNew = "";
                                _localStorage.SaveLocalData(_appModel);
                                // The message task is not awaited, so the page returns to waiting
                                // while it is still shown.
                                var aux = Utils.ShowMessageAsync("Servicio temporalmente no disponible. Intenta más tarde.").ConfigureAwait(false);
                            }

                        }
                        // Reached after every validation message and after both token outcomes, so
                        // the page always leaves the processing state here unless something
                        // throws.
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    catch
                    {
                        // Any exception from the checks, the storage save or the token request
                        // ends here with a generic message.
                        var aux = Utils.ShowMessageAsync("Sistema de registro no disponible. Intenta más tarde.").ConfigureAwait(false);
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                });

            }
            catch
            {
                // This catches failures from the analytics calls or from Setup, such as a stored
                // number too short for Substring.
                var aux = Utils.ShowMessageAsync("Sistema de registro no disponible. Intenta más tarde.").ConfigureAwait(false);
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }

        /// <summary>
        /// Reads the session once; the commands work on this copy and save it back to local
        /// storage.
        /// </summary>
        void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // A stored number that is null or empty counts as a first registration, which gets the
            // invitation and privacy texts.
            if (string.IsNullOrEmpty(_appModel.InfoSesion.numTel))
            {
                //Si es la primera vez que ingresa a esta pantalla con el login se le debe de mostrar esta diferente opciones
                MensajeNum = "Te invitamos a registrar tu número de celular para recibir información o alertas de tu interés. Tu CURP se asociará a este número.";
                Num = "";
                Mensaje = "";
                txtButton = "Registrar";
                txtButtonCancel = "Ahora no";
                Aviso = "Consulta nuestro aviso de privacidad en la sección de información.";
                txtTextBox = "Ingresa tu número celular";
            }
            else
            {
                //Si ya tiene un número ingresa por esta opcion. 
                MensajeNum = "Tu número registrado es:";
                // Takes the four characters starting at index 9, so the stored number must have at
                // least 13 characters. For example, +525512345678 is shown as ********5678.
                Num = "********" + _appModel.InfoSesion.numTel.Substring(9, 4);
                Mensaje = "Si deseas cambiar tu número ingresalo a continuación:";
                txtButton = "Cambiar";
                txtButtonCancel = "Cancelar";
                Aviso = "";
                txtTextBox = "Ingresa tu número celular";
            }
        }


        public string MensajeNum
        {
            get
            {
                return m_mensajeNum;
            }
            set
            {
                m_mensajeNum = value;
                OnPropertyChanged("MensajeNum");
            }
        }

        public string Num
        {
            get
            {
                return m_Num;
            }
            set
            {
                m_Num = value;
                OnPropertyChanged("Num");
            }
        }

        public string Mensaje
        {
            get
            {
                return m_mensaje;
            }
            set
            {
                m_mensaje = value;
                OnPropertyChanged("Mensaje");
            }
        }

        public string txtButton
        {
            get
            {
                return m_txtBoton;
            }
            set
            {
                m_txtBoton = value;
                OnPropertyChanged("txtButton");
            }
        }

        public string txtButtonCancel
        {
            get
            {
                return m_txtBotonCancelar;
            }
            set
            {
                m_txtBotonCancelar = value;
                OnPropertyChanged("txtButtonCancel");
            }
        }

        /// <summary>
        /// The number as the user types it, without the +52 prefix that the next command adds.
        /// </summary>
        public string telefono
        {
            get
            {
                return m_telefono;
            }
            set
            {
                m_telefono = value;
                OnPropertyChanged("telefono");
            }
        }

        public string Aviso
        {
            get
            {
                return m_aviso;
            }
            set
            {
                m_aviso = value;
                OnPropertyChanged("Aviso");
            }
        }

        public string txtTextBox
        {
            get
            {
                return m_textBox;
            }
            set
            {
                m_textBox = value;
                OnPropertyChanged("txtTextBox");
            }
        }

        

    }
}
