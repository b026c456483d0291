/*
 * Builds a Xamarin.Forms menu page that shows a navigation bar without a back button, and binds it
 * to a view model that gets the page's navigation.
 */
namespace PelbeRen.Pages.NuevoViolenciaFamiliar
{
    using PelbeRen.ViewModels.NuevoViolenciaFamiliar;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuViolenciaFamiliarPage : ContentPage
    {
        public MenuViolenciaFamiliarPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            // The bar stays visible but shows no back arrow on this menu.
            NavigationPage.SetHasBackButton(this, false);

            BindingContext = new MenuViolenciaFamiliarViewModel(this.Navigation);
        }
    }
}
