using PelbeRen.Models;
using PelbeRen.ViewModels.InstalacionesDRARONO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    /// <summary>
    /// Facilities map opened from the bottom bar (ACCESOS.NONE), the MARSS tile and Código infarto.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapaPorFiltros : ContentPage
    {
        public MapaPorFiltros(ACCESOS acceso)
        {
            InitializeComponent();
            BindingContext = new InstalacionesPageViewModel(this, Navigation);
        }
    }
}
