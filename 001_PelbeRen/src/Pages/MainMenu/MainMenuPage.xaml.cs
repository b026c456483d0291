/*
 * Hosts the main menu by binding a MainMenuViewModel to this page's navigation. When the page is
 * shown on Android, it removes a CURP lookup page that sits directly above the root of the stack.
 */
using System;
using System.Linq;
using PelbeRen.Classes;
using PelbeRen.ViewModels.MainMenu;
using Xamarin.Forms;
using static PelbeRen.Classes.AppEnumerators;
using PelbeRen.Interfaces;
using PelbeRen.Entities;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        /// <summary>
        /// The ModoLogin argument is not used in the constructor body, so every mode builds the
        /// same page.
        /// </summary>
        public MainMenuPage(ModoLogin modo)
        {
            InitializeComponent();
            Appearing += delegate
            {
            };
            BindingContext = new MainMenuViewModel(Navigation);
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
        }

        protected override void OnAppearing()
        {

            if (Device.OS == TargetPlatform.Android && Device.OS == TargetPlatform.Android)
            {
                // Index 1 exists only when the stack holds at least two pages, so this count check
                // protects the lookup below.
                if (Navigation.NavigationStack.Count > 1)
                {
                    // The match is made on the text that ToString returns, which for a page is
                    // normally its type name. Any page whose text contains ConsultaCURPPage
                    // therefore matches.
                    if (Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                    {
                        GarbagePageCollector.RemoveCurrentPage(Navigation, 1);
                    }
                   
                }
            }
        }
    }
}
