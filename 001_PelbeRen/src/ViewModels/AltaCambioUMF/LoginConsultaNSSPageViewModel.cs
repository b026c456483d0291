/*
 * The constructor reads the stored AppModel once and pre-fills CURP and e-mail when the session is
 * remembered. NextPageCommand checks that both fields are filled, runs the ARCO check, then calls
 * GetNSSAsync. On success it rewrites the session and the clinic-change data in that same AppModel
 * and saves it before pushing the next page, because the later pages take their data from what is
 * stored. The page state is set to Processing during the calls and back to Waiting at the end, and
 * IsRunning wraps only the NSS lookup.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using PelbeRen.Entities;
using PelbeRen.Pages.AltaCambioUMF;

namespace PelbeRen
{
    /// <summary>
    /// View model for the sign-in screen of "Obtén o consulta NSS". After the ARCO check it looks
    /// up the person by CURP and e-mail and saves the session; a person with an NSS goes to the
    /// page that shows it, a person without one to the NSS assignment steps.
    /// </summary>
    public class LoginConsultaNSSPageViewModel : ObservableObject
    {
        public ICommand NextPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;

        string m_CURP;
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
        /// Holds the ARCO validator; a result of 1 sends the user to the home page without the NSS
        /// lookup.
        /// </summary>
        LoginValidacionArco res = new LoginValidacionArco();

        public LoginConsultaNSSPageViewModel(INavigation navigation, IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;
            Setup(navigation);
        }

        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // Each link is checked because the store has nothing before its first save, and the
            // fields are pre-filled only when RecordarSesion is set.
            if (_appModel != null && _appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion)
            {
                CURP = _appModel.InfoSesion.CURP;
                CorreoElectronico = _appModel.InfoSesion.Correo;
            }

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                // The earlier pages are dropped after the push, so back does not return to this
                // sign-in.
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NextPageCommand = new Command(async () =>
            {
                // If either field is empty, the command stops here before any service call.
                if (string.IsNullOrEmpty(CURP) || string.IsNullOrEmpty(CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }

                SetPageState(AppEnumerators.PageStateEnum.Processing);

                // This call sits outside the try below, so its failures are not turned into the
                // server-delay message.
                int resp = await res.ValidaResgistroArco(CURP, CorreoElectronico);
                if (resp == 1)
                {
                    await navigation.PushAsync(new Pages.HomePage());
                    GarbagePageCollector.RemoveAllPages(navigation);
                    return;
                }

                try
                {
                    IsRunning = true;
                    ResPersona nssRes = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);
                    // IsRunning is cleared right after the call; the catch clears it too when the
                    // call throws.
                    IsRunning = false;

                    // A person without an NSS comes back as a failure whose body carries the
                    // person's data beside the description (as the no-coverage sign-in reads it).
                    bool sinNss = !nssRes.persona.status && !string.IsNullOrEmpty(nssRes.descripcion) && nssRes.descripcion.ToUpper().Contains("LA PERSONA NO CUENTA CON NSS");
                    // Success means a person with status and no description, or the no-NSS failure
                    // detected above.
                    if ((nssRes.persona.status && string.IsNullOrEmpty(nssRes.descripcion)) || sinNss)
                    {
                        _appModel.InfoSesion.CURP = CURP;
                        _appModel.InfoSesion.Correo = CorreoElectronico;
                        // With no NSS yet the session keeps none (null), so the result page at the end
                        // of the assignment asks the service for the new one.
                        _appModel.InfoSesion.NSS = string.IsNullOrEmpty(nssRes.persona.nss) ? null : nssRes.persona.nss;
                        // The full name is joined with single spaces as nombre, primerApellido and
                        // segundoApellido, so a missing second surname leaves a trailing space.
                        _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", nssRes.persona.nombre, nssRes.persona.primerApellido, nssRes.persona.segundoApellido);
                        // New RespuestaPersona, Paciente and InfoAltaCambioUMF objects replace any
                        // earlier ones, so a previous person's data is not carried into this flow.
                        // modoLogin records that the flow began at ObtenConsultaNSS.
                        _appModel.RespuestaPersona = new RespuestaPersona();
                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                        _appModel.RespuestaPersona.respuesta.persona = nssRes.persona;
                        _appModel.RespuestaPersona.curp = CURP;
                        _appModel.RespuestaPersona.correoElectronico = CorreoElectronico;
                        _appModel.paciente = new Paciente();
                        _appModel.InfoAltaCambioUMF = new InfoAltaCambioUMF();
                        _appModel.InfoAltaCambioUMF.CURP = CURP;
                        _appModel.InfoAltaCambioUMF.correo = CorreoElectronico;
                        _appModel.InfoAltaCambioUMF.modoLogin = AppEnumerators.ModoLogin.ObtenConsultaNSS;
                        // The data is saved before navigating, so the next page reads the updated
                        // session from storage.
                        _localStorage.SaveLocalData(_appModel);

                        if (!string.IsNullOrEmpty(nssRes.persona.nss))
                        {
                            ((Pages.MasterPage)Application.Current.MainPage).menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);
                            await _navigation.PushAsync(new CambiaClinicaResultadoPage(AppEnumerators.ModoLogin.ObtenConsultaNSS));
                        }
                        else
                        {
                            // No NSS yet: the address and clinic steps that request one.
                            await _navigation.PushAsync(new CambiaClinica1Page(AppEnumerators.ModoLogin.ObtenConsultaNSS));
                        }
                    }
                    else if (!string.IsNullOrEmpty(nssRes.descripcion) && nssRes.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                    {
                        Utils.ShowMessageAsync("Los datos registrados en el DRARONO asociados a la CURP presentan inconsistencias. Para resolverlos acude a tu Subdelegación. Más información al 800 000 00 00");
                    }
                    else
                    {
                        // Any other failure shows the service's description as it came.
                        Utils.ShowMessageAsync(nssRes.descripcion);
                    }
                }
                catch
                {
                    IsRunning = false;
                    Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
                }
                // Waiting is restored after both the success and the error paths.
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });
        }
    }
}
