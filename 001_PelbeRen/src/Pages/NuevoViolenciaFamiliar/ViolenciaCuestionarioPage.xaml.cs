/*
 * Builds a Xamarin.Forms questionnaire page, binds it to a view model that receives the page's
 * navigation, and shows the navigation bar without its back button.
 */
using PelbeRen.ViewModels.NuevoViolenciaFamiliar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.NuevoViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViolenciaCuestionarioPage : ContentPage
    {
        public ViolenciaCuestionarioPage()
        {
            InitializeComponent();
            // The view model gets this page's Navigation so it can move between pages itself.
            BindingContext = new ViolenciaCuestionarioViewModel(Navigation);
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
