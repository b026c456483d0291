using PelbeRen.ViewModels.MenuNavegacion;
using Xamarin.Forms;

namespace PelbeRen.Pages.NuevoMenu
{
    /// <summary>
    /// Side-menu "Información" page: each button runs one command of menuInformacionViewModel.
    /// </summary>
    public partial class MenuInformacion : ContentPage
    {
        public MenuInformacion()
        {
            InitializeComponent();
            BindingContext = new menuInformacionViewModel(Navigation);
        }
    }
}
