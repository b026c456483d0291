/*
 * Hosts a screen bound to a ConsultarInmueblesNombreViewModel, which receives only this page's
 * Navigation and supplies everything the page displays.
 */
using FFImageLoading.Svg.Forms;
using PelbeRen.ViewModels.ConsultaInmueblesCP;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ConsultaInmueblesCP
{
    public partial class ConsultaInmueblesNombre : ContentPage
    {
        public ConsultaInmueblesNombre()
        {
            InitializeComponent();
            this.BindingContext = new ConsultarInmueblesNombreViewModel(Navigation);
            this.Appearing += (sender, e) =>
            {

            };
        }
    }
}
