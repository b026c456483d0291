/*
 * Shows one UMF result by passing the given UMF object and this page's Navigation to a
 * ResultadosConsultaUMFCPViewModel.
 */
using FFImageLoading.Svg.Forms;
using PelbeRen.Entities;
using PelbeRen.ViewModels.ConsultarInmueblesCP;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ConsultaInmueblesCP
{
    public partial class ResultadosConsultaUMFPage : ContentPage
    {

        public ResultadosConsultaUMFPage(UMF umf)
        {
            InitializeComponent();
            this.BindingContext = new ResultadosConsultaUMFCPViewModel(Navigation, umf);
            // Pages pushed after this one show "Atrás" as their back-button text.
            NavigationPage.SetBackButtonTitle(this, "Atrás");
            this.Appearing += (sender, e) =>
            {

            };
        }
    }
}
