/*
 * Shows the AvisoSolicitudesPermitidas page for one SemanasCotizadas entity, which the caller
 * passes in and which goes with this page's Navigation into a new
 * AvisoSolicitudesPermitidasViewModel.
 */
using PelbeRen.Model;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using PelbeRen.ViewModels.SemanasCotizadas;
using Entities = PelbeRen.Entities;

namespace PelbeRen.Pages.SemanasCotizadas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvisoSolicitudesPermitidas : ContentPage
    {
        public AvisoSolicitudesPermitidas(Entities.SemanasCotizadas repSemanasCotizadas)
        {
            InitializeComponent();
            BindingContext = new AvisoSolicitudesPermitidasViewModel(Navigation, repSemanasCotizadas);
        }
    }
}
