/*
 * Shows the appointments screen through an ObtenerCitasViewModel that gets only this page's
 * Navigation, with the navigation bar visible but no back button.
 */
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.ViewModels.CitaMedica;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CitaMedica
{
    public partial class ObtenerCitasPage : ContentPage
    {
        public ObtenerCitasPage (AppEnumerators.ModoLogin modo)
        {
            InitializeComponent();
            BindingContext = new ObtenerCitasViewModel(Navigation);
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, false);
            this.Appearing += (sender, e) =>
            {

            };
        }

        protected override void OnAppearing()
        {
            // On Android, if the root stack entry's text contains ConsultaCURPPage, index 0 goes
            // to GarbagePageCollector.RemoveCurrentPage; the Count > 0 test keeps the lookup in
            // range.
            if (Device.OS == TargetPlatform.Android && this.Navigation.NavigationStack.Count > 0 && this.Navigation.NavigationStack[0].ToString().Contains("ConsultaCURPPage"))
            {
                GarbagePageCollector.RemoveCurrentPage(this.Navigation, 0);
            }
        }
    }
}
