/*
 * Backs a login form that takes a CURP and an e-mail, prefills them from the stored session, and
 * decides where to go on submit. The submit command first asks LoginValidacionArco whether the
 * pair validates. A result of 1 goes straight to HomePage. Any other result looks the person up
 * through ServiceClient.GetNSSAsync, writes the reply into the AppModel read from ILocalStorage,
 * saves it, rebuilds the side menu and pushes the next page. The AppModel loaded in Setup is the
 * instance that the command later changes and saves.
 */
using System;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.MainMenu;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.MainMenu
{
    public class LoginMainMenuViewModel : ObservableObject
    {
        /// <summary>
        /// Obtained in Setup; it supplies the AppModel at construction and persists it after a
        /// successful lookup.
        /// </summary>
        private ILocalStorage _localStorage;
        INavigation _navigation;
        /// <summary>
        /// Session model read once in Setup and changed in place by the submit command before it is
        /// saved back.
        /// </summary>
        private AppModel _appModel;

        public ICommand NextPageCommand { get; set; }

        private string m_CURP;
        /// <summary>
        /// The setter raises a change notification, so values assigned from the stored session in
        /// Setup show up in the bound field.
        /// </summary>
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

        
        /// <summary>
        /// Starts false; the setter notifies, so a bound view follows any change.
        /// </summary>
        private bool _curpVisible = false;
        public bool CURPVisible
        {
            get
            {
                return this._curpVisible;
            }
            set
            {
                this._curpVisible = value;
                OnPropertyChanged(nameof(CURPVisible));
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
        /// Copied into InfoSesion.RecordarSesion on a successful lookup, and Setup prefills CURP
        /// and e-mail only when that stored flag is true.
        /// </summary>
        private bool m_RecordarSesion;
        public bool RecordarSesion
        {
            get
            {
                return this.m_RecordarSesion;
            }
            set
            {
                this.m_RecordarSesion = value;
                OnPropertyChanged(nameof(RecordarSesion));
            }
        }

        /// <summary>
        /// Consulted first by the submit command; a result of 1 skips the NSS lookup entirely.
        /// </summary>
        LoginValidacionArco res = new LoginValidacionArco();
        public LoginMainMenuViewModel(INavigation navigation)
        {
            _navigation = navigation;
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menú Principal");
            Setup(navigation);
        }

        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // All three conditions must hold: with no stored model, no session info or the flag
            // off, both fields stay empty for manual entry.
            if (_appModel != null && _appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion)
            {
                CURP = _appModel.InfoSesion.CURP;
                CorreoElectronico = _appModel.InfoSesion.Correo;
            }
            
            NextPageCommand = new Command(async () =>
            {
                // A null or empty field stops here with a message, before the busy state is set or
                // any service is called.
                if (string.IsNullOrEmpty(this.CURP) || string.IsNullOrEmpty(this.CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                    return;
                }
                SetPageState(AppEnumerators.PageStateEnum.Processing);

                // 1 sends the user straight to the home page; any other value falls through to the
                // NSS lookup.
                if (await res.ValidaResgistroArco(this.CURP, CorreoElectronico) == 1)
                {
                    await navigation.PushAsync(new HomePage());
                    // Runs after the push has completed, so the new HomePage is already on the
                    // stack when the pages are removed.
                    GarbagePageCollector.RemoveAllPages(_navigation);
                }
                else {
                    var persona = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);
                    // A false status stores nothing and shows the service's descripcion text.
                    if (persona.persona.status)
                    {
                        // The stored session is overwritten with the typed values and the remember
                        // flag, which is what the next Setup reads to prefill.
                        _appModel.InfoSesion.Correo= CorreoElectronico;
                        _appModel.InfoSesion.RecordarSesion = RecordarSesion;
                        _appModel.InfoSesion.CURP = CURP;
                        _appModel.InfoSesion.NSS = persona.persona.nss;
                        // The three name parts are joined with single spaces, e.g. nombre Ana,
                        // primerApellido Ruiz and segundoApellido Paz give "Ana Ruiz Paz".
                        _appModel.InfoSesion.PersonaNombre = string.Format("{0} {1} {2}", persona.persona.nombre, persona.persona.primerApellido, persona.persona.segundoApellido);
                        _appModel.RespuestaPersona.respuesta.persona = persona.persona;
                        // Saved before navigating, so view models of the next pages, which read
                        // storage in their own Setup, see these values.
                        _localStorage.SaveLocalData(_appModel);

                        if (!string.IsNullOrEmpty(persona.persona.nss))
                        {
                            // The cast requires Application.Current.MainPage to be a MasterPage,
                            // otherwise it throws; its menu is rebuilt with MenuListData(true).
                            var master = (MasterPage)Application.Current.MainPage;
                            master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);

                            await navigation.PushAsync(new MainMenuTramitaPage());
                        }
                        else
                        {
                            // When the status is true but the NSS is empty, the session is still
                            // saved and the menu rebuilt the same way, but the user is sent to
                            // HomePage after a message.
                            Utils.ShowMessageAsync("Servicio temporalmente no disponible, intentar mas tarde.");
                            var master = (MasterPage)Application.Current.MainPage;
                            master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);
                            await _navigation.PushAsync(new HomePage());

                        }
                        
                    }
                    else
                    {
                        Utils.ShowMessageAsync(persona.descripcion);
                    }
                    // The lookup path clears the busy state here for each of its outcomes; the
                    // validated path above navigates away without reaching this line.
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }

            });
        }
    }
}
