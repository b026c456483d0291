/*
 * Shows a page whose bindings come from a WebViewViewModel built with the page's own Navigation
 * and the given url, with the navigation bar shown and its back button hidden.
 */
using System;
using Xamarin.Forms;
using PelbeRen.ViewModels.COVID;
using PelbeRen.Classes;

namespace PelbeRen.Pages.COVID
{
    public partial class WebViewPage : ContentPage
    {
        public WebViewPage(String url)
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
            this.BindingContext = new WebViewViewModel(this.Navigation, url);

        }

        /// <summary>
        /// Same setup as the other constructor, but also passes infovisible on to the view model.
        /// </summary>
        public WebViewPage(String url,bool infovisible)
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, true);
            this.BindingContext = new WebViewViewModel(this.Navigation, url, infovisible);

        }

        /// <summary>
        /// Leaves each navigation unchanged, since it neither inspects nor cancels it.
        /// </summary>
        protected void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }
    }
}
