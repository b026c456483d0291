/*
 * Login entry page that picks its view model from a login mode, after reading the stored app model
 * through the ILocalStorage dependency service. When the stored session already holds a non-empty
 * NSS, both constructors bind LoadingServiciosPageViewModel with the mode and this page. Otherwise
 * a switch maps each mode to its own login view model, each built with the page's Navigation and,
 * for all but LoginMainMenuViewModel, UserDialogs.Instance. The two-argument constructor also
 * takes an access kind, which only changes the result in AgendarCita mode and in the loading view
 * model.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Interfaces;
using PelbeRen.Entities;
using PelbeRen.Classes;
using PelbeRen.ViewModels;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultaCURPPage : ContentPage
    {
        /// <summary>
        /// Dependency-service storage, used only in the constructors to load _appModel.
        /// </summary>
        private ILocalStorage _localStorage;

        /// <summary>
        /// Stored data read once at construction. Only InfoSesion.NSS is consulted here, and
        /// InfoSesion is dereferenced directly, so the stored model must carry it.
        /// </summary>
        private AppModel _appModel;
				
		/// <summary>
		/// The acceso argument reaches LoadingServiciosPageViewModel when an NSS is stored.
		/// Otherwise it matters only for AgendarCita, where it is forwarded to the appointment
		/// login view model.
		/// </summary>
		public ConsultaCURPPage(AppEnumerators.ModoLogin modo, AppEnumerators.Acceso acceso)
		{

			_localStorage = DependencyService.Get<ILocalStorage>();
			_appModel = _localStorage.ReadLocalData();
			InitializeComponent();
			// Both constructors keep the navigation bar visible but without a back button.
			NavigationPage.SetHasBackButton(this, false);
			NavigationPage.SetHasNavigationBar(this, true);

			// Null and empty NSS both fall through to the login switch. Any other value binds the
			// loading view model, and no login view model is created.
			if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
			{
				BindingContext = new LoadingServiciosPageViewModel(Navigation, modo, this, acceso);
			}
			else
			{
				switch (modo)
				{
					case AppEnumerators.ModoLogin.AltaCambioClinica:
						BindingContext = new LoginAltaCambioUMFPageViewModel(Navigation, UserDialogs.Instance);
						break;
					case AppEnumerators.ModoLogin.ConsultaVigencia:
						BindingContext = new LoginConsultaVigenciaPageViewModel(Navigation, UserDialogs.Instance);
						break;
					case AppEnumerators.ModoLogin.ObtenConsultaNSS:
						BindingContext = new LoginConsultaNSSPageViewModel(Navigation, UserDialogs.Instance);
						break;
					case AppEnumerators.ModoLogin.AgendarCita:
						// Each of the four handled Acceso values is forwarded unchanged. Any other
						// value matches no case and leaves BindingContext unset.
						switch (acceso)
						{
							case AppEnumerators.Acceso.Normal:
								BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.Normal);
								break;
							case AppEnumerators.Acceso.CHKT:
								BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.CHKT);
								break;
							case AppEnumerators.Acceso.estomatologia:
								BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.estomatologia);
								break;
							case AppEnumerators.Acceso.Carnet:
								BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.Carnet);
								break;
						}
						break;
					// CitaDental and Carnet ignore the acceso argument and fix the access to
					// estomatologia and Carnet, matching AgendarCita with those access values.
					case AppEnumerators.ModoLogin.CitaDental:
						BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.estomatologia);
						break;
					case AppEnumerators.ModoLogin.Tramita:
						BindingContext = new ViewModels.MainMenu.LoginMainMenuViewModel(Navigation);
						break;
					case AppEnumerators.ModoLogin.MisCitas:
						BindingContext = new LoginMisCitasViewModel(Navigation, UserDialogs.Instance);
						break;
					case AppEnumerators.ModoLogin.Carnet:
						BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.Carnet);
						break;
					case AppEnumerators.ModoLogin.RPCI:
						BindingContext = new ViewModels.RPCI.LoginRPCIViewModel(Navigation, UserDialogs.Instance);
						break;
					case AppEnumerators.ModoLogin.ViolenciaFamiliar:
						BindingContext = new ViewModels.NuevoViolenciaFamiliar.LoginViolenciaFamiliarViewModel(Navigation, UserDialogs.Instance);
						break;
					case AppEnumerators.ModoLogin.SemanasCotizadas:
						BindingContext = new ViewModels.SemanasCotizadas.LoginSemanasCotizadasViewModel(Navigation, UserDialogs.Instance);
						break;
					case ModoLogin.NoDerechohabiencia:
						BindingContext = new ViewModels.NoDerechohabiencia.LoginNoDerechohabienciaViewModel(Navigation, UserDialogs.Instance);
						break;
					// Unlisted modes leave BindingContext unset, so the page has no view model.
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Same flow with Acceso.Normal fixed: the loading view model gets it, and AgendarCita
		/// always maps to the Normal appointment login.
		/// </summary>
		public ConsultaCURPPage(ModoLogin modo)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
            Appearing += (sender, e) =>
            {
                
            };
            // Same NSS check as the other constructor. The mode switch below matches the
            // two-argument one case for case, apart from the access handling.
            if (!String.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                BindingContext = new LoadingServiciosPageViewModel(Navigation, modo, this, AppEnumerators.Acceso.Normal);
            }
            else
            {
                switch (modo)
                {
                    case ModoLogin.AltaCambioClinica:
                        BindingContext = new LoginAltaCambioUMFPageViewModel(Navigation, UserDialogs.Instance);
                        break;
                    case ModoLogin.ConsultaVigencia:
                        BindingContext = new LoginConsultaVigenciaPageViewModel(Navigation, UserDialogs.Instance);
                        break;
                    case ModoLogin.ObtenConsultaNSS:
                        BindingContext = new LoginConsultaNSSPageViewModel(Navigation, UserDialogs.Instance);
                        break;
                    case ModoLogin.AgendarCita:
                        BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.Normal);
                        break;
                    case ModoLogin.CitaDental:
                        BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.estomatologia);
                        break;
                    case ModoLogin.Tramita:
                        BindingContext = new ViewModels.MainMenu.LoginMainMenuViewModel(Navigation);
                        break;
                    case ModoLogin.MisCitas:
                        BindingContext = new LoginMisCitasViewModel(Navigation, UserDialogs.Instance);
                        break;
                    case ModoLogin.Carnet:
                        BindingContext = new ViewModels.CitaMedica.LoginAgendarCitaViewModel(Navigation, UserDialogs.Instance, AppEnumerators.Acceso.Carnet);
                        break;
                    case ModoLogin.RPCI:
                        BindingContext = new ViewModels.RPCI.LoginRPCIViewModel(Navigation, UserDialogs.Instance);
                        break;
                    case ModoLogin.SemanasCotizadas:
                        BindingContext = new ViewModels.SemanasCotizadas.LoginSemanasCotizadasViewModel(Navigation, UserDialogs.Instance);
                        break;
                    case ModoLogin.NoDerechohabiencia:
                        BindingContext = new ViewModels.NoDerechohabiencia.LoginNoDerechohabienciaViewModel(Navigation, UserDialogs.Instance);
                        break;
                    case ModoLogin.ViolenciaFamiliar:
                        BindingContext = new ViewModels.NuevoViolenciaFamiliar.LoginViolenciaFamiliarViewModel(Navigation, UserDialogs.Instance);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
