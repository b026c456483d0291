/*
 * View model for the login screen that leads to the coverage check. The constructor only logs
 * analytics. Setup loads the stored AppModel, prefills CURP and email when RecordarSesion is set,
 * and builds both commands. NextPageCommand validates the two fields and calls
 * LoginValidacionArco, then looks the person up by CURP and email. On success it fills InfoSesion,
 * fetches the phone number, saves the model, rebuilds the side menu and pushes
 * CambiaClinicaResultadoPage in ConsultaVigencia mode.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using PelbeRen.Entities;
using System.Collections.Generic;
using Plugin.FirebaseAnalytics;
using PelbeRen.Pages.AltaCambioUMF;

namespace PelbeRen
{
    public class LoginConsultaVigenciaPageViewModel : ObservableObject
    {
        public ICommand NextPageCommand { get;  set; }
        public ICommand HomePageCommand { get; set; }

        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;

        string m_CURP;
        /// <summary>
        /// The setter raises OnPropertyChanged, so the prefill done in Setup reaches the bound
        /// entry.
        /// </summary>
        public string CURP
        {
            get { return m_CURP; }
            set
            {
                m_CURP = value;
                OnPropertyChanged("CURP");
            }
        }

        string m_CorreoElectronico;
        public string CorreoElectronico
        {
            get { return m_CorreoElectronico; }
            set
            {
                m_CorreoElectronico = value;
                OnPropertyChanged("CorreoElectronico");
            }
        }

        bool m_IsRunning;
        public bool IsRunning
        {
            get { return m_IsRunning; }
            set
            {
                m_IsRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// The cast runs at construction and throws InvalidCastException unless the main page is a
        /// MasterPage. The menu of that page is replaced after a successful lookup.
        /// </summary>
        public Pages.MasterPage master = (Pages.MasterPage)Application.Current.MainPage;

        LoginValidacionArco res = new LoginValidacionArco();

        public LoginConsultaVigenciaPageViewModel(INavigation navigation, IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Consulta_de_Vigencia");

            //Firebase
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Consulta_de_Vigencia", "Page");
            var parameters = new Dictionary<string, object>{
                   { ParameterName.ItemId, 18 },
                   { ParameterName.ItemName, "Ingreso_Servicios_Digitales_Consulta_de_Vigencia" }
               };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            // Storage loading and creation of both commands happen inside Setup, so the commands
            // exist once the constructor returns.
            Setup(navigation);
        }

#region Métodos
        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // Prefill happens only when the model and InfoSesion exist and RecordarSesion is set.
            if (_appModel != null && _appModel.InfoSesion != null)
                if (_appModel.InfoSesion.RecordarSesion)
                {
                    CURP = _appModel.InfoSesion.CURP;
                    CorreoElectronico = _appModel.InfoSesion.Correo;
                }

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NextPageCommand = new Command(async () =>
            {
                // A null or empty field shows a message and returns before the page state changes.
                if (string.IsNullOrEmpty(CURP) || string.IsNullOrEmpty(CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }

                SetPageState(AppEnumerators.PageStateEnum.Processing);

                //Login
                int resp = await res.ValidaResgistroArco(CURP, CorreoElectronico);

                // A result of 1 sends the user to HomePage and returns without setting the page
                // back to Waiting.
                if (resp == 1)
                {
                    await navigation.PushAsync(new Pages.HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);

                    return;
                }
                try
                {
                // The bound values are sent directly. This class does not store them in
                // InfoAltaCambioUMF.
                ResPersona nssRes = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);

                // Success needs persona.status to be true and an empty descripcion. The name is
                // joined with single spaces, for example "Ana Ruiz Paz".
                if (nssRes.persona.status && string.IsNullOrEmpty(nssRes.descripcion))
                {
                    _appModel.InfoSesion.CURP = CURP;
                    _appModel.InfoSesion.Correo = CorreoElectronico;
                    _appModel.InfoSesion.NSS = nssRes.persona.nss;
                    _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", nssRes.persona.nombre, nssRes.persona.primerApellido, nssRes.persona.segundoApellido);
                    _appModel.RespuestaPersona.respuesta = new ResPersona();
                    _appModel.RespuestaPersona.respuesta.persona = nssRes.persona;
                    _appModel.paciente = new Paciente();

                    // Without an NSS the command skips the phone check and navigation and goes on
                    // to the save and Waiting.
                    if(!string.IsNullOrEmpty(nssRes.persona.nss))
                    {
                        ValidaResgistro resgistroRes = await ServiceClient.ValidaResgistro(CURP);
                        // A null or empty phone number is stored as an empty string.
                        if (!string.IsNullOrEmpty(resgistroRes.numTelefono))
                        {
                            _appModel.InfoSesion.numTel = resgistroRes.numTelefono;
                        }
                        else
                        {
                            _appModel.InfoSesion.numTel = "";
                        }

                        // The save comes before the menu rebuild and the push of the result page
                        // in ConsultaVigencia mode.
                        _localStorage.SaveLocalData(_appModel);
                        master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);
                        await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ConsultaVigencia));
                    }
                }

                else if (nssRes.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                {
                    // Matched by an uppercase substring test on descripcion, so case does not
                    // matter.
                    Utils.ShowMessageAsync("Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu Subdelegación. Más información al 800 000 00 00");
                }
                else
                {
                        _localStorage.SaveLocalData(_appModel);
                        Utils.ShowMessageAsync(nssRes.descripcion);
                }
                    // Runs after every branch that finishes without an exception, so the else
                    // branch saves twice.
                    _localStorage.SaveLocalData(_appModel);
            }catch
            {
                    // Any exception in the lookup, the phone check or the navigation shows this
                    // message and skips the save.
                    Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                }



            // Reached after both the normal path and the exception path.
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        });
        }
#endregion
    }

}
