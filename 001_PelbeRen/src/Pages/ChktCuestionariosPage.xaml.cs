/*
 * Builds the view and binds ChktCuestionariosPageViewModel, which gets this page's Navigation to
 * push other pages.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    public partial class ChktCuestionariosPage : ContentPage
    {
        public ChktCuestionariosPage()
        {
            InitializeComponent();
            BindingContext = new ChktCuestionariosPageViewModel(Navigation);
        }
    }
}
