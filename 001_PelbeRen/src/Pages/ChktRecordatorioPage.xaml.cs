/*
 * Builds the view and binds it to ChktRecordatorioPageViewModel with this page's Navigation.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    public partial class ChktRecordatorioPage : ContentPage
    {
        public ChktRecordatorioPage()
        {
            InitializeComponent();
            BindingContext = new ChktRecordatorioPageViewModel(Navigation);
        }
    }
}
