/*
 * Sets up the token page for one phone number: it gets the shared ILocalStorage, reads the stored
 * AppModel, loads the XAML, and binds a ValidarTokenPageViewModel given Navigation and NumTel as
 * passed in.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Interfaces;
using PelbeRen.ViewModels.RegistroNumTelefonico;
using PelbeRen.Entities;

namespace PelbeRen.Pages.RegistroNumTelefonico
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ValidarToken : ContentPage
    {
        ILocalStorage _localStorage;
        AppModel _appModel;

        public ValidarToken(string NumTel)
        {
            _localStorage = DependencyService.Get<ILocalStorage>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
            _appModel = _localStorage.ReadLocalData();

            InitializeComponent();

            Appearing += (sender, e) =>
            {
            };

            BindingContext = new ValidarTokenPageViewModel(Navigation, NumTel);
        }
    }
}
