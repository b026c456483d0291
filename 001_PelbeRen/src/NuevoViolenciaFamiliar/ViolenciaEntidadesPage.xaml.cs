/*
 * Sets up a page whose view model shares its navigation stack, and on Android, each time it
 * appears, passes a ConsultaCURPPage at the stack root to GarbagePageCollector.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.NuevoViolenciaFamiliar;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.NuevoViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViolenciaEntidadesPage : ContentPage
    {
        public ViolenciaEntidadesPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);

            // Passing this page's Navigation means the view model acts on the same navigation
            // stack.
            BindingContext = new ViolenciaEntidadesViewModel(this.Navigation);
        }
        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                if (Navigation.NavigationStack.Count > 0)
                {
                    // Matches on the root page's ToString text, which by default is its type name;
                    // index 0 is the bottom of the stack.
                    if (Navigation.NavigationStack[0].ToString().Contains("ConsultaCURPPage"))
                    {
                        GarbagePageCollector.RemoveCurrentPage(Navigation, 0);
                    }
                }
            }
        }
    }
}
