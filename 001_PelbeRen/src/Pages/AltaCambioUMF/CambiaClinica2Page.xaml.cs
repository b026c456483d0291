/*
 * Page whose view model, turno layout visibility and title depend on the login mode saved in local
 * storage, which is read once when the page is built. The back button title is set to "Atrás".
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.ViewModels.AltaCambioUMF;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambiaClinica2Page : ContentPage
    {
        public CambiaClinica2Page()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "Atrás");
            Appearing += (sender, e) =>
            {
                
            };

            // The mode comes from stored data, not from a constructor argument, so it must be
            // saved before this page is created. AltaCambioClinica shows turnoStackLayout, and any
            // other mode binds AltaClinica2PageViewModel and hides it.
            if (Xamarin.Forms.DependencyService.Get<ILocalStorage>().ReadLocalData().InfoAltaCambioUMF.modoLogin == AppEnumerators.ModoLogin.AltaCambioClinica)
            {
                BindingContext = new CambiaClinica2PageViewModel(Navigation);
                turnoStackLayout.IsVisible = true;
                tituloLabel.Text = "Alta / Cambio de clínica";
            }
            else
            {
                BindingContext = new AltaClinica2PageViewModel(Navigation);
                turnoStackLayout.IsVisible = false;
                tituloLabel.Text = "Alta Número de Seguro Social";
            }
        }
    }
}
