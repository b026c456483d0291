/*
 * Backs the SemanasCotizadas report request page: its view model gets this page's Navigation, and
 * the OnTapResetText tap handler asks that view model for a new captcha.
 */
using PelbeRen.ViewModels.SemanasCotizadas;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.SemanasCotizadas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SemanasCotizadasSolicitarReportePage : ContentPage
    {
        public SemanasCotizadasSolicitarReportePage()
        {
            InitializeComponent();
            BindingContext = new SemanasCotizadasSolicitarReporteViewModel(Navigation);
        }

        public void OnTapResetText(object obj, EventArgs args)//Refrescar
        {
            (this.BindingContext as SemanasCotizadasSolicitarReporteViewModel).GenerarCaptcha();
        }
    }
}
