/*
 * Drives the CURP and e-mail login that leads to the no-coverage certificate flow. Setup prefills
 * the fields when the stored remember flag is set and builds two commands. The submit command
 * first checks LoginValidacionArco; otherwise it calls ServiceClient.GetNSSAsync and sorts the
 * reply by status and descripcion text. A person found with coverage and a person reported without
 * an NSS are both written into the stored AppModel and sent to NoDerechohabienciaInfoPage, which
 * reads that model to choose its layout. Other replies only show a message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.NoDerechohabiencia;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.NoDerechohabiencia
{
    class LoginNoDerechohabienciaViewModel : ObservableObject
    {

        INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;

        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Captured when the view model is created, so Application.Current.MainPage must already be
        /// a MasterPage at that point or the cast throws.
        /// </summary>
        public MasterPage master = (MasterPage)Application.Current.MainPage;

        private string m_CURP;
        public string CURP
        {
            get
            {
                return this.m_CURP;
            }
            set
            {
                this.m_CURP = value;
                OnPropertyChanged(nameof(CURP));
            }
        }

        private string m_CorreoElectronico;
        public string CorreoElectronico
        {
            get
            {
                return this.m_CorreoElectronico;
            }
            set
            {
                this.m_CorreoElectronico = value;
                OnPropertyChanged(nameof(CorreoElectronico));
            }
        }

        private bool m_IsRunning;
        public bool IsRunning
        {
            get
            {
                return this.m_IsRunning;
            }
            set
            {
                this.m_IsRunning = value;
                OnPropertyChanged(nameof(IsRunning));
            }
        }

        /// <summary>
        /// A result of 1 from this validator sends the user home before any NSS lookup.
        /// </summary>
        LoginValidacionArco res = new LoginValidacionArco();
        /// <summary>
        /// The dialogs service is passed to the base class; the screen event goes to both the
        /// analytics service and Firebase, with item id 76 on the Firebase side.
        /// </summary>
        public LoginNoDerechohabienciaViewModel(INavigation navigation, Acr.UserDialogs.IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;

            //Gestion de Eventos Analytics
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Derechohabiente");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Derechohabiente", "Page");
            var parametros = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 76,
                [ParameterName.ItemName] = "Ingreso_Servicios_Digitales_Derechohabiente"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parametros);

            Setup(navigation);
        }

        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // The stored CURP and e-mail are copied only when RecordarSesion is true; this view
            // model never writes that flag, so it keeps whatever an earlier login saved.
            if(_appModel != null && _appModel.InfoSesion != null)
            {
                if(_appModel.InfoSesion.RecordarSesion){
                    CURP = _appModel.InfoSesion.CURP;
                    CorreoElectronico = _appModel.InfoSesion.Correo;
                }
            }

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());

                GarbagePageCollector.RemoveAllPages(_navigation);
            });

            NextPageCommand = new Command(async () =>
            {
                // A null or empty field stops here with a message, before the busy state is set or
                // any service is called.
                if(string.IsNullOrEmpty(this.CURP) || string.IsNullOrEmpty(this.CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }

                SetPageState(AppEnumerators.PageStateEnum.Processing);

                if (await res.ValidaResgistroArco(this.CURP, CorreoElectronico) == 1)
                {
                    await navigation.PushAsync(new HomePage());
                    GarbagePageCollector.RemoveAllPages(_navigation);
                }
                else 
                {
                    var persona = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);
                    // Success needs a true status and an empty descripcion; a true status that
                    // carries any descripcion text goes to the else branch and is classified by
                    // that text.
                    if(persona.persona.status && string.IsNullOrEmpty(persona.descripcion))
                    {
                        _appModel.InfoSesion.CURP = CURP;
                        _appModel.InfoSesion.Correo = CorreoElectronico;
                        _appModel.InfoSesion.NSS = persona.persona.nss;
                        _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", persona.persona.nombre, persona.persona.primerApellido, persona.persona.segundoApellido);
                        // A new ResPersona is created before persona is assigned, so this works
                        // even when the stored RespuestaPersona has no respuesta yet;
                        // RespuestaPersona itself must be non-null.
                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                        _appModel.RespuestaPersona.respuesta.persona = persona.persona;
                        // ModoLogin is overwritten only on this success path; the no-NSS path
                        // below leaves the stored value unchanged.
                        _appModel.InfoAltaCambioUMF.modoLogin = AppEnumerators.ModoLogin.ObtenConsultaNSS;
                        _appModel.paciente = new Paciente(); //Limpiamos variable antes de consultar
                        _localStorage.SaveLocalData(_appModel);

                        // The menu is rebuilt only when an NSS came back, but either way the user
                        // goes to the info page, which shows the covered layout for a non-empty
                        // NSS.
                        if (!string.IsNullOrEmpty(persona.persona.nss))
                        {
                            master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);
                        }

                        await _navigation.PushAsync(new NoDerechohabienciaInfoPage());
                    }
                    else
                    {
                        // Matching uppercases the reply and looks for the phrase anywhere in it,
                        // so case and surrounding text do not matter.
                        if (!string.IsNullOrEmpty(persona.descripcion) && persona.descripcion.ToUpper().Contains("LA PERSONA NO CUENTA CON NSS")) 
                        {
                            // A person without an NSS is still saved, with the NSS cleared,
                            // so the info page can show the no-coverage view and offer the
                            // certificate.
                            _appModel.InfoSesion.NSS = string.Empty;
                            // persona.persona is used here even though status was not a success,
                            // so the reply must still carry the person's data.
                            _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", persona.persona.nombre, persona.persona.primerApellido, persona.persona.segundoApellido);
                            _appModel.RespuestaPersona.respuesta = new ResPersona();
                            _appModel.RespuestaPersona.respuesta.persona = persona.persona;
                            _appModel.InfoSesion.CURP = CURP;
                            _appModel.InfoSesion.Correo = CorreoElectronico;
                            _localStorage.SaveLocalData(_appModel);

                            await _navigation.PushAsync(new NoDerechohabienciaInfoPage());
                        }
                        else if (!string.IsNullOrEmpty(persona.descripcion) && persona.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                        {
                            // This case shows a fixed message instead of the service text and
                            // saves nothing.
                            Utils.ShowMessageAsync("Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu Subdelegación. Más información al 800 000 00 00");
                        }
                        else
                        {
                            // Shows the service text when there is any, else a generic retry
                            // message; nothing is saved.
                            Utils.ShowMessageAsync(string.IsNullOrEmpty(persona.descripcion) ? "Ocurrió un error, intenta más tarde." : persona.descripcion);
                        }
                    }
                    
                    // Every outcome of the lookup path reaches this line, after the info page has
                    // been pushed where that applies.
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                
            });

        }
    }
}
