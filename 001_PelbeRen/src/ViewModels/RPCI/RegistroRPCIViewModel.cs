/*
 * Drives the sign-up form for the RPCI report. After it logs the screen to analytics, Setup reads
 * the stored session once and pre-fills name and CURP from it, leaving the NSS field empty. The
 * next command checks the typed NSS for length and against the session's own NSS. Only when both
 * checks pass does it send name, CURP, the session email and the NSS to the registration service.
 * A subscribed reply opens the confirmation page in its registration mode and clears the earlier
 * pages. Any other reply shows the service's message. The home command pushes the home page and
 * clears the pages before it.
 */
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.RPCI;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.RPCI
{
    public class RegistroRPCIViewModel : ObservableObject
    {
        private INavigation _navigation = null;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand HomePageCommand { get; set; }
        public ICommand NextPageCommand { get; set; }
        /// <summary>
        /// Backing fields for the three bound entries; the NSS one starts empty and the others are
        /// overwritten in Setup.
        /// </summary>
        string _nombre = string.Empty;
        string _curp = string.Empty;
        string _nss = string.Empty;

        public RegistroRPCIViewModel(INavigation navigation)
        {
            // Obtengo la instancia del servicio de análisis - Solo en Android, si es iOS se omite
            var analyticsService = DependencyService.Get<IAnalyticsService>();

            // Registro el evento de Analytics
            analyticsService?.LogEvent("Registro_RPCI");

            // Registro en Firebase
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Registro_RPCI", "Page");
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, new Dictionary<string, object>
            {
                // Coloco un numero ficticio solo para probar el servicio
                { ParameterName.ItemId, 88 },
                { ParameterName.ItemName, "Registro_RPCI" }
            });

            // Start setting stuff up
            Setup(navigation);
           
        }

        /// <summary>
        /// The app model is read from local storage only here, so later changes to storage are not
        /// seen by this instance.
        /// </summary>
        void Setup(INavigation navigation)
        {
            _navigation = navigation;
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // Name and CURP start from the session, but the user can edit both before sending.
            _nombre = _appModel.InfoSesion.PersonaNombre;
            _curp = _appModel.InfoSesion.CURP;

            // Initialize commands
            
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                // The earlier pages are removed only after the home page is already on the stack.
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            
            NextPageCommand = new Command(async () =>
            {
                // Only lengths below 11 are rejected here. For example, the 10-character entry
                // 1234567890 stops here, while a 12-character entry passes on and then has to
                // equal the session NSS exactly.
                if (txtNSS.Length < 11)
                {
                    // Message
                    Utils.ShowMessage("El NSS debe de ser de 11 caracteres.");
                }
                else if(txtNSS != _appModel.InfoSesion.NSS)
                {
                    Utils.ShowMessage("El NSS capturado debe de ser el mismo que la sesión iniciada.");
                }
                else
                {
                    // Processing is set only after both checks pass, so a rejected NSS leaves the
                    // page state unchanged.
                    SetPageState(AppEnumerators.PageStateEnum.Processing);
                    // Name and CURP come from the editable properties, so any edits are sent,
                    // while the email is always the session's email.
                    var response = await ServiceClient.RegistroNuevo(new RECINuevo { nombre=txtNombre, curp=txtCURP, correo=_appModel.InfoSesion.Correo, nss=txtNSS});
                    if (response.suscrito)
                    {
                        // The string passed in puts the shared confirmation page in its
                        // registration mode; the cancel flow passes a different one.
                        await _navigation.PushAsync(new ConfirmacionRPCIPage("Registro"));
                        GarbagePageCollector.RemoveAllPages(navigation);
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                    else
                    {
                        // A reply that is not subscribed shows the service's own message as it is.
                        Utils.ShowMessage(response.message);
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                    }
                }
            });
        }

        /// <summary>
        /// Each of the three properties below raises a change notification under its own name when
        /// set, so the bound field refreshes.
        /// </summary>
        public string txtCURP
        {
            get
            {
                return _curp;
            }
            set
            {
                _curp = value;
                OnPropertyChanged("txtCURP");
            }
        }

        public string txtNombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                _nombre = value;
                OnPropertyChanged("txtNombre");
            }
        }


        public string txtNSS
        {
            get
            {
                return _nss;
            }
            set
            {
                _nss = value;
                OnPropertyChanged("txtNSS");
            }
        }
    }
}
