/*
 * Code-behind for a health main-menu page that binds itself to a MainMenuCovidViewModel built from
 * its own Navigation, and on iOS shows the navigation bar without a back button. Each tap handler
 * forwards to one command on that view model. On Android, OnAppearing may hand one stack index to
 * Classes.GarbagePageCollector.RemovePage.
 */
using PelbeRen.ViewModels.MainMenu;
using System;
using Xamarin.Forms;

namespace PelbeRen.Pages.MainMenu
{
    public partial class MainMenuCovidPage : ContentPage
    {
        public MainMenuCovidPage()
        {
            InitializeComponent();
            this.Appearing += (sender, e) =>
            {
            };
            // Every tap handler casts BindingContext back to this type, so assigning any other
            // context makes a tap throw InvalidCastException.
            this.BindingContext = new MainMenuCovidViewModel(this.Navigation);
            if (Device.RuntimePlatform == Device.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }
        }
        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.Android)
                if (Navigation.NavigationStack.Count > 1)
                {
                    // Pages are matched by the text of ToString, which is the type name unless a
                    // page overrides it.
                    if (Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                        Classes.GarbagePageCollector.RemovePage(Navigation, 1);
                    else
                        if (Navigation.NavigationStack[0].ToString().Contains("HomePage"))
                        Classes.GarbagePageCollector.RemovePage(Navigation, 0);
                }
        }
        public void OnTapGestureRecognizerTappedCovid(Object obj, EventArgs args)
        {
            ((MainMenuCovidViewModel)BindingContext).CovidPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedPaciente(Object obj, EventArgs args)
        {
            ((MainMenuCovidViewModel)BindingContext).PacientePageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedInstalacionesCovid(Object obj, EventArgs args)
        {
            ((MainMenuCovidViewModel)BindingContext).InstalacionesCovidPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedCalculadora(Object obj, EventArgs args)
        {
            ((MainMenuCovidViewModel)BindingContext).CalculadoraPageCommand.Execute(args);
        }
    }
}
