using PelbeRen.ViewModels.MenuNavegacion;
using Xamarin.Forms;

namespace PelbeRen.Pages.NuevoMenu
{
    /// <summary>
    /// Side-menu "Tramita" page: each button runs one command of menuTramitaViewModel.
    /// </summary>
    public partial class MenuTramita : ContentPage
    {
        public MenuTramita()
        {
            InitializeComponent();
            BindingContext = new menuTramitaViewModel(Navigation);
        }
    }
}
