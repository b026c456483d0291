/*
 * Loads its markup, hides the back button while keeping the navigation bar, and binds to a view
 * model given this page's navigation.
 */
using SkiaSharp;
using Microcharts;
using PelbeRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    public partial class ChktHomePage : ContentPage
    {

        public ChktHomePage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
            BindingContext = new ChktHomePageViewModel(Navigation);
        }
    }
}
