/*
 * Shows the receipt download page for one SemanasCotizadas entity; the caller supplies it, and it
 * goes with this page's Navigation into a new DescargaComprobanteSCViewModel used as binding
 * context.
 */
using PelbeRen.ViewModels.SemanasCotizadas;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Entities = PelbeRen.Entities;

namespace PelbeRen.Pages.SemanasCotizadas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DescargaComprobanteSCPage : ContentPage
    {
        public DescargaComprobanteSCPage(Entities.SemanasCotizadas repSemanasCotizadas)
        {
            InitializeComponent();
            BindingContext = new DescargaComprobanteSCViewModel(Navigation, repSemanasCotizadas);
        }
    }
}
