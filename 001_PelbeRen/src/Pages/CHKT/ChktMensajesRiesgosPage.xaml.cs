/*
 * Page that binds a ChktMensajeRiesgosPageViewModel built from its Navigation and the given home
 * flag, with no further logic in the code-behind.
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
    public partial class ChktMensajesRiesgosPage : ContentPage
    { 
        public ChktMensajesRiesgosPage(bool home)
        {
			InitializeComponent ();
            BindingContext = new ChktMensajeRiesgosPageViewModel(Navigation, home);
        }
    }
}
