/*
 * Code-behind for a XAML page that loads its markup and binds it to a ResultadosVPHViewModel given
 * this page's Navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace PelbeRen.Pages.VPH
{
    public partial class ResultadosVPHPage : ContentPage
    {
        public ResultadosVPHPage()
        {
            InitializeComponent();
            BindingContext = new ViewModels.VPH.ResultadosVPHViewModel(Navigation);
        }
    }
}
