/*
 * Builds a page bound to an AgendarCitaResultadoViewModel created from the access value and
 * consultorio. Its two tap handlers forward to that view model's CorreoCommand and
 * CalendarCommand.
 */
using System;
using PelbeRen.ViewModels.CitaMedica;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.CitaMedica
{
    public partial class AgendarCitaResultadoPage : ContentPage
    {
        public AgendarCitaResultadoPage(Classes.AppEnumerators.Acceso acceso, string consultorio)
        {
            InitializeComponent();
            // Only on iOS is the navigation bar shown with its back button hidden; other platforms
            // keep their defaults.
            if(Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }


            BindingContext = new AgendarCitaResultadoViewModel(Navigation, acceso, consultorio);

            Appearing += (sender, e) => {
            };
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so on Android the page clearing repeats each time this
            // page comes back into view.
            if (Device.OS == TargetPlatform.Android)
            {
                // IF going forward we clear other pages
                Classes.GarbagePageCollector.RemoveAllPages(Navigation);
            }
        }

        public void OnTapGestureRecognizerTapped(object obj, EventArgs args)
        {
            (BindingContext as AgendarCitaResultadoViewModel).CorreoCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedCalendar(object obj, EventArgs args)
        {
            (BindingContext as AgendarCitaResultadoViewModel).CalendarCommand.Execute(args);
        }
    }
}
