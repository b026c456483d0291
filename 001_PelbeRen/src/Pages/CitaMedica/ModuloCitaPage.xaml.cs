/*
 * Lists times for the given date string through a moduloAgendarCitaViewModel, forwarding each
 * tapped list item to the view model's HoraCommand; the back button of pages pushed after it reads
 * "Atrás".
 */
using PelbeRen.ViewModels.CitaMedica;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.Pages.CitaMedica
{
    public partial class moduloCitaPage : ContentPage
    {
        public moduloCitaPage(string Fecha)
        {

            InitializeComponent();
            BindingContext = new moduloAgendarCitaViewModel(Navigation, Fecha);
            NavigationPage.SetBackButtonTitle(this, "Atrás");
            this.Appearing += (sender, e) =>
            {

            };
        }

        void SelectedItem(object obj, SelectedItemChangedEventArgs e)
        {
            var vm = BindingContext as moduloAgendarCitaViewModel;
            vm.HoraCommand.Execute(e.SelectedItem);
           

        }


    }
}
