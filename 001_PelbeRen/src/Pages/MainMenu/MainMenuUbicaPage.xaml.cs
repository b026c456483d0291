/*
 * Shows the locate menu with two tap targets, one for installations and one for clinics. Each tap
 * is passed to a command on the MainMenuUbicaViewModel held in BindingContext.
 */
using PelbeRen.ViewModels.MainMenu;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Entities;
using PelbeRen.Classes;

namespace PelbeRen.Pages.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuUbicaPage : ContentPage
    {
        public MainMenuUbicaPage()
        {
            InitializeComponent();
            Appearing += delegate
            {
            };
            BindingContext = new MainMenuUbicaViewModel(Navigation);
            // On iOS the navigation bar stays visible but has no back button.
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
        }


        /// <summary>
        /// This works only while BindingContext still holds that view model. Otherwise the as cast
        /// gives null and the Execute call throws.
        /// </summary>
        public void OnTapGestureRecognizerTappedUbica(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuUbicaViewModel).InstalacionesPageCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedClinica_xCP(Object obj, EventArgs args)
        {
            (BindingContext as MainMenuUbicaViewModel).ClinicaPageCommand.Execute(args);
        }
    }
}
