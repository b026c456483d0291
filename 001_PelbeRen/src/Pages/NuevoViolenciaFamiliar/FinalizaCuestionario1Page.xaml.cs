/*
 * Sets up a questionnaire-ending page that binds to a view model holding this page's navigation,
 * showing the navigation bar without a back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PelbeRen.ViewModels.NuevoViolenciaFamiliar;

namespace PelbeRen.Pages.NuevoViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinalizaCuestionario1Page : ContentPage
    {
        public FinalizaCuestionario1Page()
        {
            InitializeComponent();

            BindingContext = new FinalizaCuestionario1ViewModel(Navigation);

            NavigationPage.SetHasNavigationBar(this, true);
            // Only the bar's back button is hidden; other ways of going back are not blocked by
            // this call.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
