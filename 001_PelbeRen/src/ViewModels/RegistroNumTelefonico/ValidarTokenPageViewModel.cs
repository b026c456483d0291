/*
 * Backs the modal screen where the user enters the code sent to a new mobile number. The
 * constructor masks the full number for display, keeps it in cel and loads the session. The
 * validate command checks the code's shape and sends it with the session CURP, or with the CURP
 * from EsVigente if the session has none. On code 204 it stores cel as the registered number,
 * saves and closes the modal; other replies map to user messages. The resend command asks the
 * service for another code for cel. The cancel command clears the pending and stored numbers
 * according to which of the two is set, saves and closes the modal.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.RegistroNumTelefonico
{
    public class ValidarTokenPageViewModel : ObservableObject
    {
        private ILocalStorage _localStorage;
        private INavigation _navigation = null;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }
        public ICommand ValidarTokenCommand { get; set; }
        public ICommand EnviarTokenCommand { get; set; }

        public ICommand CancelarCommand { get; set; }

        string m_Codigo;
        string m_NumTel;

        public string Num
        {
            get
            {
                return m_NumTel;
            }
            set
            {
                m_NumTel = value;
                OnPropertyChanged("Num");
            }
        }

        /// <summary>
        /// Backing field for IsRunning, which this class only exposes and never sets itself.
        /// </summary>
        bool m_IsRunning;

        public string Token
        {
            get
            {
                return m_Codigo;
            }
            set
            {
                m_Codigo = value;
                OnPropertyChanged("Token");
            }
        }

        public bool IsRunning
        {
            get
            {
                return m_IsRunning;
            }
            set
            {
                m_IsRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// The full number with its +52 prefix, as passed in; it is what gets sent and finally
        /// stored.
        /// </summary>
        public string cel = "";

        public ValidarTokenPageViewModel(INavigation navigation, string numTel)
        {
            _navigation = navigation;
            // numTel must have at least 13 characters. For example, +525512345678 yields
            // ********5678 para validarlo.
            Num = "********" + numTel.Substring(9, 4) + " para validarlo.";
            cel = numTel;
            #region Logs de Firebase para Android
            // Obtén la instancia del servicio de análisis - Solo en Android, si es iOS se omite

            var analyticsService = DependencyService.Get<IAnalyticsService>();

            // Registro el evento de Analytics
            analyticsService?.LogEvent("Validar Token");

            #endregion

            // Start setting stuff up
            Setup(navigation);
        }
         
        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            // The session is read once here, and every command below changes and saves this same
            // copy.
            _appModel = _localStorage.ReadLocalData();

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            EnviarTokenCommand = new Command(async () =>
            {
                // Each tap sends a new code request for cel.
                await EnviarToken();

            });

            ValidarTokenCommand = new Command(async () =>
            {
                await ValidarToken();

            });
            CancelarCommand = new Command(async () =>
            {
                // With both a pending and a stored number, only the pending change is dropped and
                // the old number is kept.
                if (!string.IsNullOrEmpty(_appModel.InfoSesion.numTelNew) && !string.IsNullOrEmpty(_appModel.InfoSesion.numTel))
                {
                    _appModel.InfoSesion.numTelNew = "";
                }
                else if (!string.IsNullOrEmpty(_appModel.InfoSesion.numTelNew) && string.IsNullOrEmpty(_appModel.InfoSesion.numTel))
                {
                    _appModel.InfoSesion.numTel = "";
                    _appModel.InfoSesion.numTelNew = "";
                }
                else
                {
                    // With no pending number, the stored number is cleared.
                    _appModel.InfoSesion.numTel = "";
                }
                // The cleared values are saved before the modal closes.
                _localStorage.SaveLocalData(_appModel);
                await _navigation.PopModalAsync();
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
        }

        /// <summary>
        /// Builds the same request the number screen sends, with cel as the identifier, so the
        /// service sends another code; the reply is not shown to the user.
        /// </summary>
        public async Task EnviarToken()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            PeticionToken peticionToken = new PeticionToken();
            peticionToken.identificador = cel;
            peticionToken.tipoIdentificador = "MOVIL";
            peticionToken.aplicacionOrigen = "AMID";
            peticionToken.tipoAplicacion = "MOVIL";

            var generartoken = await ServiceClient.GenerarToken(peticionToken);
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }


        public async Task ValidarToken()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            // Convertir a String
            var token = "";
            // A null Token is treated as empty, which leads to the "Ingresa el código enviado."
            // message.
            if (Token != null)
            {
                token = Token.ToString();
            }
            // The code must be exactly six characters with no dot. For example, 123456 is sent,
            // while 12345 or 12.456 are refused without a service call.
            if (!string.IsNullOrEmpty(token) && token.Length == 6 && !token.Contains("."))
            {
                ValidaToken validaToken = new ValidaToken();
                // A session without a CURP falls back to the CURP held in EsVigente, and the
                // success message uses the same fallback.
                if (string.IsNullOrEmpty(_appModel.InfoSesion.CURP))
                {
                    validaToken = await ServiceClient.ValidaToken(token, _appModel.EsVigente.Curp, cel);
                }
                else
                {
                    validaToken = await ServiceClient.ValidaToken(token, _appModel.InfoSesion.CURP, cel);
                }


                // Only code 204 counts as success, and only then does cel become the stored
                // number.
                if (validaToken.code == "204")
                {
                    _appModel.InfoSesion.numTel = cel;
                    _localStorage.SaveLocalData(_appModel);
                    Utils.ShowMessage("El número " + cel + " ha quedado registrado y asociado a la CURP: \n" + (string.IsNullOrEmpty(_appModel.InfoSesion.CURP) ? _appModel.EsVigente.Curp : _appModel.InfoSesion.CURP) + "\n\nPodrás modificar tu número de celular asociado en cualquier momento en la sección Alta o cambio de teléfono de tu perfil.");
                    await _navigation.PopModalAsync();
                }
                else if (validaToken.description.Replace("Ã¡", "a") == "El token no es valido")
                {
                    Utils.ShowMessage("El código ingresado es incorrecto. \n Por favor, inténtalo de nuevo.");
                }
                else if (validaToken.description.Replace("Ã¡", "a") == "El siguiente atributo no tiene un formato valido: [token]")
                {
                    var aux = Utils.ShowMessageAsync("Ingresa un código válido.").ConfigureAwait(false);
                }
                else
                {
                    Utils.ShowMessage("El código ingresado ha expirado. \n Por favor, inténtalo de nuevo.");
                }
                // All four outcomes of a sent code end here in the waiting state.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            else
            {
                var aux = Utils.ShowMessageAsync("Ingresa el código enviado.").ConfigureAwait(false);
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }
    }
}
