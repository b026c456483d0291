/*
 * Handles the sign-in step of the weeks-contributed flow, built around NextPageCommand. Setup
 * reads the saved app model and, when the session is marked to be remembered, fills in CURP and
 * e-mail. On next, an empty field stops the flow with a message. Otherwise the pair is first
 * checked with ValidaResgistroArco, and a result of 1 sends the user to the home page. Any other
 * result looks the person up by CURP and e-mail. On success, the session data, person answer and
 * login mode are saved to local storage and the info page is pushed; on failure, a message based
 * on the service description is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using PelbeRen.Classes;
using static PelbeRen.Classes.Utils;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Classes.Menu;
using PelbeRen.Pages.SemanasCotizadas;
using Xamarin.Essentials;
using Plugin.FirebaseAnalytics;
using System.Linq;

namespace PelbeRen.ViewModels.SemanasCotizadas
{
    public class LoginSemanasCotizadasViewModel : ObservableObject
    {

        private Xamarin.Forms.INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;

        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Cast once at construction from the application's current main page; if that page is not
        /// a MasterPage, the cast throws InvalidCastException and the view model cannot be created.
        /// The sign-in success path uses it to replace the side menu's items.
        /// </summary>
        public MasterPage master = (MasterPage)Xamarin.Forms.Application.Current.MainPage;

        /// <summary>
        /// One validator instance is reused for every press of the next button.
        /// </summary>
        PelbeRen.Classes.LoginValidacionArco res = new PelbeRen.Classes.LoginValidacionArco();

        public LoginSemanasCotizadasViewModel(INavigation navigation, IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;

            //Analytics
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Semanas_Cotizadas");

            //Analytics
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Semanas_Cotizadas", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 94,
                [ParameterName.ItemName] = "Ingreso_Servicios_Digitales_Semanas_Cotizadas"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);


            Setup(_navigation);
        }

        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // Fields are filled in only when the saved model, its session info and the remember
            // flag are all present; otherwise both fields start empty.
            if (_appModel != null && _appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion)
            {
                CURP = _appModel.InfoSesion.CURP;
                CorreoElectronico = _appModel.InfoSesion.Correo;
            }

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        
            NextPageCommand = new Command(async () =>
            {
                // Checamos que tenga capturado todo
                if (string.IsNullOrEmpty(this.CURP) || string.IsNullOrEmpty(this.CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }
                // Processing is set only after the field check, so an incomplete form never shows
                // the busy state.
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // A result of 1 skips the person lookup entirely; every other value falls through
                // to GetNSSAsync.
                if (await res.ValidaResgistroArco(this.CURP, this.CorreoElectronico) == 1)
                {
                    //Abrir HomePage
                    await navigation.PushAsync(new HomePage());
                    Classes.GarbagePageCollector.RemoveAllPages(navigation);
                }
                else
                {

                    ResPersona personaRes = await ServiceClient.GetNSSAsync(this.CURP, this.CorreoElectronico);

                    
                    // Success needs both a true status and an empty description; a true status
                    // that comes with any description text is handled as an error below.
                    if (personaRes.persona.status && string.IsNullOrEmpty(personaRes.descripcion))
                    {

                           
                        // Writes into the InfoSesion, RespuestaPersona and InfoAltaCambioUMF
                        // objects loaded in Setup, so they must exist in the saved model. Later
                        // screens read NSS, CURP and Correo back from storage, which is why
                        // SaveLocalData runs before navigating.
                        _appModel.InfoSesion.CURP = CURP;
                        _appModel.InfoSesion.Correo = CorreoElectronico;
                        _appModel.InfoSesion.NSS = personaRes.persona.nss;
                        // The name parts are joined with single spaces; an empty second surname
                        // leaves a trailing space.
                        _appModel.InfoSesion.PersonaNombre = $"{personaRes.persona.nombre} {personaRes.persona.primerApellido} {personaRes.persona.segundoApellido}";

                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                        _appModel.RespuestaPersona.respuesta.persona = personaRes.persona;
                        
                        _appModel.InfoAltaCambioUMF.modoLogin = AppEnumerators.ModoLogin.ObtenConsultaNSS;
                        _appModel.paciente = new Paciente();
                        _localStorage.SaveLocalData(_appModel);

                        // The menu is rebuilt with the true flag only when an NSS came back;
                        // otherwise the current menu items stay.
                        if (!string.IsNullOrEmpty(personaRes.persona.nss))
                        {
                            master.menuPage.Menu.ItemsSource = new MenuListData(true);
                        }
                        
                        await _navigation.PushAsync(new SemanasCotizadasInfoPage());
                    }
                   
                    else if(!string.IsNullOrEmpty(personaRes.descripcion) && personaRes.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                    {
                        // ToUpper makes the phrase match whatever case the service uses; in this
                        // case a fixed text is shown instead of the service's own description.
                        Utils.ShowMessageAsync("Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias."
                            + " Para resolverlos acude a tu Subdelegación. Más información al 800 000 00 00");
                    }
                    else
                    {
                        // An empty description shows a generic retry message; otherwise the
                        // service's text is shown as it is.
                        Utils.ShowMessageAsync(string.IsNullOrEmpty(personaRes.descripcion) ? "Ocurrió un error, intenta más tarde." : personaRes.descripcion);
                    }

                }
                // Reached after each branch that completes without throwing, so the page goes back
                // to Waiting after navigation as well as after a message.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
        }

        string m_CURP;
        public string CURP
        {
            get
            {
                return m_CURP;
            }
            set
            {
                m_CURP = value;
                OnPropertyChanged("CURP");
            }
        }

        string m_CorreoElectronico;
        public string CorreoElectronico
        {
            get
            {
                return m_CorreoElectronico;
            }
            set
            {
                m_CorreoElectronico = value;
                OnPropertyChanged("CorreoElectronico");
            }
        }

        bool m_IsRunning;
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

    }


}
