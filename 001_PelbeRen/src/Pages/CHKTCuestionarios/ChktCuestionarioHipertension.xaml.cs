/*
 * Code-behind for the hypertension questionnaire page. It builds the compiled XAML, then binds a
 * ChktCuestionarioHipertensionVM that is given this page's Navigation. iOS gets a titled bar with
 * no back arrow. On Android, every appearance of the page calls
 * GarbagePageCollector.RemoveAllPages with that same Navigation.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.CHKTCuestionarios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktCuestionarioHipertension : ContentPage
    {
        public ChktCuestionarioHipertension()
        {
            InitializeComponent();
            Appearing += (sender, e) =>
            {
            };

            // Bound after InitializeComponent, so the XAML elements already exist when the view
            // model's values reach them.
            BindingContext = new ChktCuestionarioHipertensionVM(Navigation);

            if (Device.OS == TargetPlatform.iOS)
            {
                // Habilitar la barra de navegación para mostrar el título
                NavigationPage.SetHasNavigationBar(this, true);

                // Desactivar la flecha de regreso
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Android only; on iOS, OnAppearing does nothing.
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }
    }
}
