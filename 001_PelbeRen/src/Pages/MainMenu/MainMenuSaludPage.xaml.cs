/*
 * Code-behind for the health main menu: the constructor binds a MainMenuSaludViewModel created
 * from this page's Navigation, and on iOS keeps the navigation bar but hides the back button.
 * Every OnTapGestureRecognizerTapped handler casts BindingContext to that view model and executes
 * one of its commands, passing the tap's EventArgs as the parameter. On Android, OnAppearing
 * checks the first two navigation stack entries and may pass one index to
 * Classes.GarbagePageCollector.RemovePage.
 */
using PelbeRen.ViewModels.MainMenu;
using System;
using Xamarin.Forms;

namespace PelbeRen.Pages.MainMenu
{
    public partial class MainMenuSaludPage : ContentPage
    {
        public MainMenuSaludPage()
        {
            InitializeComponent();

            this.Appearing += (sender, e) =>
            {
            };

            // The view model gets this page's Navigation object; it must stay the BindingContext
            // because the tap handlers cast to it.
            this.BindingContext = new MainMenuSaludViewModel(this.Navigation);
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
                    // Index 1 is tested first. For a stack of HomePage, ConsultaCURPPage and this
                    // page, RemovePage gets index 1. For HomePage and this page, index 1 fails the
                    // test and index 0 matches, so it gets index 0. With only this page on the
                    // stack, nothing is passed.
                    if (Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                        Classes.GarbagePageCollector.RemovePage(Navigation, 1);
                    else
                        if (Navigation.NavigationStack[0].ToString().Contains("HomePage"))
                        Classes.GarbagePageCollector.RemovePage(Navigation, 0);
                }
        }
        /// <summary>
        /// Each handler passes its EventArgs on as the command parameter.
        /// </summary>
        public void OnTapGestureRecognizerTappedPrevencion(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).PrevencionCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedAgendarCita(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).AgendarCitaPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedMisCitas(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).MisCitasPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedCHKT(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).CHKTPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedDiscapacidad(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).DiscapacidadPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedInfarto(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).CodigoInfartoPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedEstomatologia(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).CitaEstomatologiaPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedCarnetOncologia(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).CarnetOncologiaPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedCarnet(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).CarnetPageCommand.Execute(args);
        }
        public void OnTapGestureRecognizerTappedMaternidad(Object obj, EventArgs args)
        {
            ((MainMenuSaludViewModel)BindingContext).MaternidadPageCommand.Execute(args);
        }
    }
}
