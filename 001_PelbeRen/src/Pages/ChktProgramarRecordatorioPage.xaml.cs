/*
 * Loads its markup and binds to ChktProgramarRecordatorioViewModel, passing this page's
 * navigation; nothing else is set up.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    public partial class ChktProgramarRecordatorioPage : ContentPage
    {
        public ChktProgramarRecordatorioPage()
        {
            InitializeComponent();
            BindingContext = new ChktProgramarRecordatorioViewModel(Navigation);
        }
    }
}
