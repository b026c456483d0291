/*
 * Code-behind for a screen built for a ModoLogin and bound to an InfoUMFActualPageViewModel with
 * the navigation, the mode and Acr.UserDialogs.Instance. On Android, appearing may pass stack
 * index 1 to GarbagePageCollector. A XAML tap runs the view model's HomePageCommand.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using PelbeRen.ViewModels.AltaCambioUMF;
using Acr.UserDialogs;

using static PelbeRen.Classes.AppEnumerators;
namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class InfoUMFActualPage : ContentPage
    {
        public InfoUMFActualPage(ModoLogin modo)
        {
            InitializeComponent();

            BindingContext = new InfoUMFActualPageViewModel(this.Navigation, modo, UserDialogs.Instance);
            
            // iOS keeps the navigation bar but hides its back button.
            if(Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            this.Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            // This runs only when index 1 of a non-empty stack is ConsultaCURPPage. Anything it
            // throws is caught and its message discarded.
            try
            {
                if(Device.OS == TargetPlatform.Android)
                {
                    //Para barrer todas la pages con stack mayor a 0 y que en su stack en el indice 1 sea ConsultaCURPPage
                    if (this.Navigation.NavigationStack.Count > 0 && this.Navigation.NavigationStack[1].ToString().Contains("ConsultaCURPPage"))
                    {
                            GarbagePageCollector.RemoveCurrentPage(this.Navigation, 1);
                    }
                }
            }
            catch(Exception e)
            {
                var inner = e.Message;
            }
        }

        public void OnTapGestureRecognizerTappedUbica(object obj, EventArgs args)
        {

            // The as-cast depends on the constructor's BindingContext, and the tap's EventArgs are
            // handed to HomePageCommand.
            InfoUMFActualPageViewModel infoUMFActualPageViewModel = (this.BindingContext as InfoUMFActualPageViewModel);
            infoUMFActualPageViewModel.HomePageCommand.Execute(args);
        }
    }
}
