/*
 * Shows the information menu, where each tap handler calls the matching command on the
 * MainMenuInfoViewModel held in BindingContext. The tap's EventArgs are passed as the command
 * parameter.
 */
using PelbeRen.ViewModels.MainMenu;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuInfoPage : ContentPage
    {
        public MainMenuInfoPage()
        {
            InitializeComponent();
            Appearing += delegate
            {
            };
            // The view model gets this page's Navigation, so any navigation it does happens on the
            // same stack as this page.
            BindingContext = new MainMenuInfoViewModel(Navigation);
            // iOS only: keep the navigation bar but hide its back button.
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
        }


        /// <summary>
        /// The handlers cast BindingContext with as, so they need it to still hold the view model
        /// set in the constructor. Otherwise the cast gives null and the command call throws.
        /// </summary>
        public void OnTapGestureRecognizerTappedAcerca(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuInfoViewModel).AcercaPageCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedContacto(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuInfoViewModel).ContactoPageCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedTutorial(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuInfoViewModel).TutorialPageCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedAviso(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuInfoViewModel).AvisoPageCommand.Execute(args);
        }
    }
}
