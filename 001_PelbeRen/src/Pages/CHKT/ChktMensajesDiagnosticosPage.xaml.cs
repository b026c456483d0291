/*
 * Page that binds a ChktMensajesDiagnosticoPageViewModel built from its Navigation and the home
 * flag passed in. It has no other logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.ViewModels.CHKT;

namespace PelbeRen.Pages.CHKT
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktMensajesDiagnosticosPage : ContentPage
    {
        public ChktMensajesDiagnosticosPage(bool home)
        {
            InitializeComponent();
            BindingContext = new ChktMensajesDiagnosticoPageViewModel(Navigation, home);

        }
    }
}
