/*
 * Sets up the phone number page: it gets the shared ILocalStorage, reads the stored AppModel
 * before the XAML loads, attaches an empty Appearing handler, and binds an
 * AltaCambioTelefonoViewModel with this page's Navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Interfaces;
using PelbeRen.ViewModels.RegistroNumTelefonico;
using PelbeRen.Entities;


namespace PelbeRen.Pages.RegistroNumTelefonico
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AltaCambioTelefono : ContentPage
    {
        ILocalStorage _localStorage;
        AppModel _appModel;

        public AltaCambioTelefono()
        {
            _localStorage = DependencyService.Get<ILocalStorage>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
            _appModel = _localStorage.ReadLocalData();

            InitializeComponent();

            Appearing += (sender, e) =>
            {
            };

            BindingContext = new AltaCambioTelefonoViewModel(Navigation);
        }
    }
}
