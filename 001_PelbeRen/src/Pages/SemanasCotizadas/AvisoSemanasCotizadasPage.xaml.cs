using PelbeRen.ViewModels.SemanasCotizadas;
using System.CodeDom.Compiler;
using Xamarin.Forms;

namespace PelbeRen.Pages.SemanasCotizadas
{
    /// <summary>
    /// Página encargada de mostrar el aviso de semanas cotizadas.
    /// </summary>
    public partial class AvisoSemanasCotizadasPage : ContentPage
    {
        /// <summary>
        /// Constructor de la página para visualizar el aviso de semanas cotizadas.
        /// </summary>
        public AvisoSemanasCotizadasPage()
        {
            InitializeComponent();
            // The view model gets this page's Navigation, so the pages it pushes or pops act on
            // this page's stack.
            BindingContext = new AvisoSemanasCotizadas(Navigation);
        }
    }
}
