/*
 * Keeps the login mode and access values passed to the constructor, then on each appearance binds
 * a new LoadingServiciosPageViewModel built from them, while hiding the back button.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.Pages
{
	public partial class LoadingPageServicios : ContentPage
	{
        ModoLogin modoLogin;
        Acceso acceso;
        public LoadingPageServicios(ModoLogin modo, Acceso acceso)
		{
			InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
            Appearing += delegate
            {
                 
            };
            modoLogin = modo;
            this.acceso = acceso;
        }
        protected override void OnAppearing()
        {
            // The view model also receives this page instance, not only its Navigation.
            BindingContext = new LoadingServiciosPageViewModel(Navigation, modoLogin,this, acceso);
            NavigationPage.SetHasBackButton(this, false);
        }

    }
}
