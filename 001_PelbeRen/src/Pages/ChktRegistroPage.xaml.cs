/*
 * Builds the view and binds ChktRegistroPageViewModel, giving it this page's Navigation and the
 * shared UserDialogs instance.
 */
using PelbeRen.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    public partial class ChktRegistroPage : ContentPage
    {
        public ChktRegistroPage()
        {
            InitializeComponent();
            BindingContext = new ChktRegistroPageViewModel(Navigation, UserDialogs.Instance);
        }
    }
}
