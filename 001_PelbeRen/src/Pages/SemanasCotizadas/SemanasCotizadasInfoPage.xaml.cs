/*
 * Binds the SemanasCotizadas info page to a SemanasCotizadasInfoViewModel. Each time the page
 * appears on Android, when the stack's second page has a type name containing ConsultaCURPPage,
 * GarbagePageCollector.RemoveCurrentPage is called with index 1; any exception is caught and
 * discarded, so the page still appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using PelbeRen.ViewModels.SemanasCotizadas;

namespace PelbeRen.Pages.SemanasCotizadas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SemanasCotizadasInfoPage : ContentPage
    {
        public SemanasCotizadasInfoPage()
        {
            InitializeComponent();
            BindingContext = new SemanasCotizadasInfoViewModel(Navigation);
        }

        protected override void OnAppearing()
        {
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    if (Navigation.NavigationStack.Count > 0 && Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                    {
                        GarbagePageCollector.RemoveCurrentPage(Navigation, 1);
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }
    }
}
