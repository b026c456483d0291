using PelbeRen.ViewModels;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    public partial class ChktMensajeResultadoPage : ContentPage
    {
        public ChktMensajeResultadoPage(bool home)
        {
            InitializeComponent();
            BindingContext = new ChktMensajeResultadoPageViewModel(Navigation, home);
        }

        /// <summary>
        /// The cancer-screening message: the same view, with the message chosen from the previous
        /// cancer question and its answer.
        /// </summary>
        public ChktMensajeResultadoPage(bool previocancer, bool respuesta)
        {
            InitializeComponent();
            BindingContext = new ChktMensajeCancerPageViewModel(Navigation, previocancer, respuesta);
        }
    }
}
