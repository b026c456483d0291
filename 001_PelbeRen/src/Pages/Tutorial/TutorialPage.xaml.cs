/*
 * Runs the tutorial as a CarouselPage with the navigation bar hidden. On iOS the constructor moves
 * all nine tutorial buttons down by one offset chosen from the App.dispositivo string. The skip
 * button replaces the application's root page with a new MasterPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using PelbeRen.Classes;


namespace PelbeRen.Pages.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPage : CarouselPage
    {
        public TutorialPage()
        {
            InitializeComponent();
            Appearing += (sender, e) =>
            {
            };

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            // Offsets apply only on iOS; on other platforms the buttons keep the position set in
            // XAML.
            if (Device.RuntimePlatform == Device.iOS)
            {
                // The checks run in order, so a value containing both X and 5S gets 50; a value
                // containing 5S but no X moves each button down 10.
                if (App.dispositivo.Contains("X"))
                {
                    btnTuto1.TranslationY = 50;
                    btnTuto2.TranslationY = 50;
                    btnTuto3.TranslationY = 50;
                    btnTuto4.TranslationY = 50;
                    btnTuto5.TranslationY = 50;
                    btnTuto6.TranslationY = 50;
                    btnTuto7.TranslationY = 50;
                    btnTuto8.TranslationY = 50;
                    btnTuto9.TranslationY = 50;
                }
                else if (App.dispositivo.Contains("5S"))
                {
                    btnTuto1.TranslationY = 10;
                    btnTuto2.TranslationY = 10;
                    btnTuto3.TranslationY = 10;
                    btnTuto4.TranslationY = 10;
                    btnTuto5.TranslationY = 10;
                    btnTuto6.TranslationY = 10;
                    btnTuto7.TranslationY = 10;
                    btnTuto8.TranslationY = 10;
                    btnTuto9.TranslationY = 10;
                }
                else
                {
                    btnTuto1.TranslationY = 20;
                    btnTuto2.TranslationY = 20;
                    btnTuto3.TranslationY = 20;
                    btnTuto4.TranslationY = 20;
                    btnTuto5.TranslationY = 20;
                    btnTuto6.TranslationY = 20;
                    btnTuto7.TranslationY = 20;
                    btnTuto8.TranslationY = 20;
                    btnTuto9.TranslationY = 20;
                }

            }
        }

        protected void SkipButton_Clicked(object sender, EventArgs args)
        {

            // Setting MainPage replaces the whole navigation root, so no stack is left that leads
            // back to the tutorial.
            Xamarin.Forms.Application.Current.MainPage = new MasterPage();
        }
    }
}
