/*
 * Questionnaire page code-behind that binds its XAML to a view model built with this page's
 * Navigation and forwards a portions link tap to that view model's command. On Android it drops
 * the bottom page of the stack when that page's string form names the previous questionnaire.
 */
using Xamarin.Forms;
using PelbeRen.ViewModels.CHKTCuestionarios;
using PelbeRen.Classes;

namespace PelbeRen.Pages.CHKTCuestionarios
{
    public partial class ChktCuestionarioCancerColon : ContentPage
    {
        public ChktCuestionarioCancerColon()
        {
            InitializeComponent();

            Appearing += (sender, e) =>
            {
            };
            BindingContext = new ChktCuestionarioCancerColonVM(Navigation);

            //iOS NavigationBar

            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

        }

        //Método para abrir el modal de porciones
        public void LinkPorciones(object obj, System.EventArgs args)
        {
            // The as-cast relies on BindingContext still holding the view model assigned in the
            // constructor; any other context yields null and the next call would throw.
            var viewModel = BindingContext as ChktCuestionarioCancerColonVM;

            // The event args themselves become the command parameter.
            viewModel.ImagenPorcionesCommand.Execute(args);
        }

        protected override void OnAppearing()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Only index 0 is checked, and it is removed only when its string form contains
                // that name; otherwise the stack is left unchanged.
                if (Navigation.NavigationStack[0].ToString().Contains("ChktCuestionarioPrevioCancerCR"))
                {
                    GarbagePageCollector.RemovePage(Navigation, 0);
                }
            }
        }
    }
}
