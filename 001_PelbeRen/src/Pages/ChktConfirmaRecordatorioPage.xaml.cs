/*
 * Builds the view and binds it to ChktConfirmaRecordatorioPageViewModel, handing it this page's
 * Navigation so it can move on.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    public partial class ChktConfirmaRecordatorioPage : ContentPage
    {
        public ChktConfirmaRecordatorioPage()
        {
            InitializeComponent();
            BindingContext = new ChktConfirmaRecordatorioPageViewModel(Navigation);
        }
    }
}
