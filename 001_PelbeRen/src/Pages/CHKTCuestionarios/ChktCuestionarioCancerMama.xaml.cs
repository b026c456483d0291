/*
 * Code-behind for a questionnaire page that loads its compiled XAML and binds it to a
 * ChktCuestionarioCancerMamaVM built with this page's own Navigation.
 */
using PelbeRen.ViewModels.CHKTCuestionarios;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktCuestionarioCancerMama : ContentPage
    {
        public ChktCuestionarioCancerMama()
        {
            InitializeComponent();
            Appearing += (sender, e) =>
            {
            };

            // The view model receives this page's Navigation, so any pushes or pops it makes act
            // on the stack holding this page.
            BindingContext = new ChktCuestionarioCancerMamaVM(Navigation);
        }

        protected override void OnAppearing()
        {
            
        }
    }
}
