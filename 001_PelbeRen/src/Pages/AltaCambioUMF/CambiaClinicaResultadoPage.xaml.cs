/*
 * Code-behind for a result screen created for a given ModoLogin. It binds a
 * CambiaClinicaResultadoPageViewModel that gets the navigation, the mode and
 * Acr.UserDialogs.Instance. It trims the Android navigation stack on appearing and forwards a XAML
 * tap to CorreoCommand.
 */
using PelbeRen.Classes;
using PelbeRen.ViewModels.AltaCambioUMF;
using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambiaClinicaResultadoPage : ContentPage
    {
        #region Constructor
        public CambiaClinicaResultadoPage(ModoLogin modo)
        {
            InitializeComponent();

            // On iOS the navigation bar stays visible but has no back button, so the bar offers no
            // way back.
            if (Device.RuntimePlatform == "iOS")
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            BindingContext = new CambiaClinicaResultadoPageViewModel(this.Navigation, modo, UserDialogs.Instance);

            this.Appearing += (sender, e) =>
            {
            };
        }

        #endregion

        protected override void OnAppearing()
        {
            // Index 1 is read whenever the stack is not empty. Any exception from that lookup or
            // the removal is caught below and only its message is kept, so the page still appears.
            try
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    //Para barrer todas la pages con stack mayor a 0 y que en su stack en el indice 1 sea ConsultaCURPPage
                    if (this.Navigation.NavigationStack.Count > 0 && this.Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                    {
                        GarbagePageCollector.RemoveCurrentPage(this.Navigation, 1);
                    }
                }
            }
            catch (Exception e)
            {
                var inner = e.Message;
            }
        }

        public void OnTapGestureRecognizerTapped(object obj, EventArgs args)
        {

            // This relies on the BindingContext set in the constructor, and the tap's EventArgs
            // become the command parameter.
            CambiaClinicaResultadoPageViewModel CambiaClinicaResultadoPageViewModel = (this.BindingContext as CambiaClinicaResultadoPageViewModel);
            CambiaClinicaResultadoPageViewModel.CorreoCommand.Execute(args);
        }
    }
}
