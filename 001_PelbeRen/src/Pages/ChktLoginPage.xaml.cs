/*
 * Builds the view and binds ChktLoginPageViewModel, giving it this page's Navigation and the
 * shared UserDialogs instance.
 */
using PelbeRen.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
    public partial class ChktLoginPage : ContentPage
    {
        public ChktLoginPage()
        {
            InitializeComponent();
            BindingContext = new ChktLoginPageViewModel(Navigation, UserDialogs.Instance);
        }
    }
}
