/*
 * Loads its markup and binds to a view model that receives this page's navigation.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    public partial class ChktEmbarazadaPage : ContentPage
    {
        public ChktEmbarazadaPage()
        {
            InitializeComponent();
            BindingContext = new ChktEmbarazadaPageViewModel(Navigation);

        }
    }
}
