/*
 * Page that, on construction, binds a new CambiaClinica3PageViewModel built from its Navigation
 * and sets the back button title to "Atrás".
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Entities;
using PelbeRen.ViewModels.AltaCambioUMF;

namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambiaClinica3Page : ContentPage
    {
        public CambiaClinica3Page()
        {
            InitializeComponent();
            BindingContext = new CambiaClinica3PageViewModel(Navigation);
            NavigationPage.SetBackButtonTitle(this, "Atrás");
            Appearing += (sender, e) =>
            {     
            };
        }
    } 
}
