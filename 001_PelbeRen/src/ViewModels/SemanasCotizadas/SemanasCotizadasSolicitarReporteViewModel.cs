/*
 * Requests the weeks-contributed report behind a text captcha. The constructor reads the saved
 * session from local storage. Setup then wires ContinuarCommand and writes the first captcha into
 * txtAleatorio. Each edit goes through txtCaptcha's setter, which shows the button only while the
 * typed length equals the captcha length. Continuar compares the two strings exactly, then calls
 * the report service with the session's NSS, CURP and e-mail plus the detailed-report flag, and on
 * clave "00" moves to the notice page. Every service answer, good or bad, is followed by a new
 * captcha.
 */
using System;
using System.Text;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using static PelbeRen.Classes.Utils;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.SemanasCotizadas;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;
using System.Collections.Generic;


namespace PelbeRen.ViewModels.SemanasCotizadas
{
    class SemanasCotizadasSolicitarReporteViewModel : ObservableObject
    {
        private Xamarin.Forms.INavigation navigation;
        ILocalStorage _localStorage;
        PelbeRen.Entities.AppModel _appModel;

        #region Commands    
        /// <summary>
        /// Backing field of repDetallado, the detailed-report flag sent with the request.
        /// </summary>
        public bool _EstadoCaja;
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        #endregion
        /// <summary>
        /// A single Random instance shared by RandomString and RandomNumber for every captcha draw.
        /// </summary>
        private readonly Random _random = new Random();

        public string _txtAleatorio = string.Empty;
        public bool _botonVisible = true;
        public string _txtCaptcha = string.Empty;

        private PelbeRen.Entities.RespuestaSemanas reporteSemanasCotizadas = new PelbeRen.Entities.RespuestaSemanas();

        public SemanasCotizadasSolicitarReporteViewModel(Xamarin.Forms.INavigation navigation)
        {
            //Analytics
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Semanas_cotizadas_solicitar_reporte");

            //Analytics
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Semanas_cotizadas_solicitar_reporte", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 97,
                [ParameterName.ItemName] = "Semanas_cotizadas_solicitar_reporte"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            this.navigation = navigation;
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        private void Setup(INavigation navigation)
        {
            this.navigation = navigation;
            ContinuarCommand = new Xamarin.Forms.Command(() =>
            {
                Continuar();
            });
            GenerarCaptcha();
        }

        async void Continuar()
        {
            // Read from the model loaded in the constructor, that is, the values saved by the
            // sign-in screen; these reads sit before the try, so a missing session is not caught
            // below.
            string nss = _appModel.InfoSesion.NSS;
            string curp = _appModel.InfoSesion.CURP;
            string correo = _appModel.InfoSesion.Correo;
            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // Plain string equality is ordinal and case-sensitive, so typing a captcha's
                // uppercase letters in lowercase fails the check.
                if (txtCaptcha == txtAleatorio)
                {
                    reporteSemanasCotizadas = await ServiceClient.NewObtenerReporteSemanasCotizadas(nss, curp, correo,
                                                                                                    repDetallado);
                    // Only clave "00" counts as success; any other code shows the service's own
                    // mensaje.
                    if (reporteSemanasCotizadas.clave == "00")
                    {
                        await navigation.PushAsync(new AvisoSemanasCotizadasPage());

                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    else
                    {
                        Utils.ShowMessageAsync(reporteSemanasCotizadas.mensaje);
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }

                    // A new captcha is drawn after every service answer, so a retry after an error
                    // code needs the new text; a mismatch or an exception keeps the old captcha.
                    GenerarCaptcha();

                   
                }
                else
                {
                    Utils.ShowMessageAsync("Los caracteres no coincide, favor de intentarlo nuevamente.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            }
            catch
            {
                // Any failure gets this timeout message and the state returns to Waiting.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
        }
        /// <summary>
        /// Raises no PropertyChanged, so a value set from code is not pushed to the view; it is
        /// read only when the request is sent.
        /// </summary>
        public bool repDetallado
        {
            get
            {
                return this._EstadoCaja;
            }
            set
            {
                this._EstadoCaja = value;
            }
        }

        public void GenerarCaptcha()
        {
            txtAleatorio = RandomPassword();
        }

        /// <summary>
        /// Every option puts together 4 lowercase letters, 2 uppercase letters and a two-digit
        /// number in a different order, so a captcha is always 8 characters long; for example,
        /// option 2 gives two capitals, four lowercase letters and then the number, such as
        /// "QWasdf42".
        /// </summary>
        public string RandomPassword()
        {
            var opcion = RandomNumber(1, 5);  // rango de 1 a 4
            var txtContraseña = new StringBuilder();

            switch (opcion)
            {
                case 1:
                    txtContraseña.Append(RandomString(4, true));
                    // Next(10, 99) excludes 99 and returns 10 to 98, so this always appends
                    // exactly two digits.
                    txtContraseña.Append(RandomNumber(10, 99));
                    txtContraseña.Append(RandomString(2, false));
                    break;

                case 2:
                    txtContraseña.Append(RandomString(2, false));
                    txtContraseña.Append(RandomString(4, true));
                    txtContraseña.Append(RandomNumber(10, 99));
                    break;

                case 3:
                    txtContraseña.Append(RandomString(4, true));
                    txtContraseña.Append(RandomString(2, false));
                    txtContraseña.Append(RandomNumber(10, 99));
                    break;

                case 4:
                    txtContraseña.Append(RandomNumber(10, 99));
                    txtContraseña.Append(RandomString(4, true));
                    txtContraseña.Append(RandomString(2, false));
                    break;

                // Unreachable, because opcion is always 1 to 4.
                default:
                    break;
            }
            return txtContraseña.ToString();
        }

        public string RandomString(int size, bool lowerCase = false)
        {
            var builder = new StringBuilder(size);

            // The base character picks the alphabet: 'a' gives a to z, and 'A' gives A to Z.
            var charCase = lowerCase ? 'a' : 'A';

            for (var i = 0; i < size; i++)
            {
                // Next excludes its upper bound, so codes run from charCase to charCase + 25; with
                // base 'A' (65), that is 65 to 90, A to Z.
                var ch = (Char)_random.Next(charCase, charCase + 26);
                builder.Append(ch);
            }

            return lowerCase ? builder.ToString().ToLower() : builder.ToString();
        }
        public int RandomNumber(int min, int max)
        {
            return _random.Next(min, max);
        }
        /// <summary>
        /// Written by GenerarCaptcha; the view shows this text for the user to copy into
        /// txtCaptcha.
        /// </summary>
        public string txtAleatorio
        {
            get {
                return _txtAleatorio;
            }
            set {
                _txtAleatorio = value;
                OnPropertyChanged("txtAleatorio");
            }
        }

        public bool BotonVisible
        {
            get
            {
                return _botonVisible;
            }
            set
            {
                _botonVisible = value;
                OnPropertyChanged("BotonVisible");
            }
        }

        public string txtCaptcha
        {
            get
            {
                return _txtCaptcha;
            }
            set
            {
                _txtCaptcha = value;
                OnPropertyChanged("txtCaptcha");

                // Since captchas are always 8 characters, the button shows only once exactly 8 are
                // typed; whether the content matches is checked later in Continuar.
                if(txtAleatorio.Length == txtCaptcha.Length)
                {
                    BotonVisible = true;
                }
                else
                {
                    BotonVisible = false;
                }
                
            }
        }
    }
}
