/*
 * Builds the view and binds it to ChktGraficasPageViewModel, passing this page's Navigation along.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    public partial class ChktGraficasPage : ContentPage
    {
        public ChktGraficasPage()
        {
            InitializeComponent();
            BindingContext = new ChktGraficasPageViewModel(Navigation);
        }
    }
}
