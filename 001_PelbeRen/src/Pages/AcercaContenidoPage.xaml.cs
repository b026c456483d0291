/*
 * Code-behind for a page whose bindings come from an AcercaContenidoViewModel given this page's
 * Navigation; its Appearing handler does nothing.
 */
using PelbeRen.Global;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcercaContenidoPage : ContentPage
    {
        public AcercaContenidoPage()
        {
            InitializeComponent();
            BindingContext = new AcercaContenidoViewModel(Navigation);
            Appearing += (sender, e) =>
            {
            };
        }
        

    }
}
