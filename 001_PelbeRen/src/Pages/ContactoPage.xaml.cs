/*
 * Code-behind for a page bound to a ContactoViewModel built with this page's Navigation; two tap
 * handlers pass taps on to the view model's Face and Twitter commands, and navigation setup
 * differs by platform.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Global;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactoPage : ContentPage
    {
        public ContactoPage()
        {
            InitializeComponent();
            BindingContext = new ContactoViewModel(Navigation);

            // On iOS only, the navigation bar is shown but its back button is hidden.
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
            Appearing += (sender, e) =>
            {
                
            };

        }
        protected override void OnAppearing()
        {
            // On Android only, each time the page appears its Navigation is handed to
            // GarbagePageCollector.RemoveAllPages.
            if (Device.RuntimePlatform == Device.Android)
            {
                GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }

        /// <summary>
        /// Both handlers cast BindingContext to ContactoViewModel, so a binding context of another
        /// type makes them throw InvalidCastException.
        /// </summary>
        public void OnFaceTap(object obj, EventArgs args)
        {
            ((ContactoViewModel)BindingContext).Face.Execute(args);
        }
        public void OnTwitTap(object obj, EventArgs args)
        {
            ((ContactoViewModel)BindingContext).Twitter.Execute(args);
        }
    }
}
