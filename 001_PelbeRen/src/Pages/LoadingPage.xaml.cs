/*
 * Loading screen that creates a fresh LoadingPageViewModel, given this page's Navigation, each
 * time the page appears, and hides the navigation bar.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;

namespace PelbeRen.Pages
{
	public partial class LoadingPage : ContentPage
	{

        public LoadingPage()
		{
			InitializeComponent();

            Appearing += delegate
            {
            };
		}

        protected override void OnAppearing()
        {
            BindingContext = new LoadingPageViewModel(Navigation);
            NavigationPage.SetHasNavigationBar(this, false);
        }



    }
}
