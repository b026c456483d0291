/*
 * Gives an information menu three commands, each pushing a new AcercaContenidoPage,
 * AvisoPrivacidadPage or ContactoPage onto the INavigation given to the constructor. The class
 * does not derive from ObservableObject, so it raises no change notifications.
 */
using System;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using Xamarin.Forms;
using System.Windows.Input;
using PelbeRen.Pages;

namespace PelbeRen.ViewModels.MenuNavegacion
{
    class menuInformacionViewModel
    {
        INavigation navigation;

        public ICommand AcercaDRARONOCommand { get; set; }
        public ICommand AvisoPrivacidadCommand { get; set; }
        public ICommand ContactoCommand { get; set; }

        //Constructor
        public menuInformacionViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Menu Informacion");
            this.navigation = navigation;
            Setup(navigation);
        }

        //Constructor de Eventos
        void Setup(INavigation navigation)
        {
            this.navigation = navigation;

            // Each Command wraps an async void method, so the command returns at the first await
            // and the push completes afterwards.
            AcercaDRARONOCommand = new Command(AcercaDRARONO);
            AvisoPrivacidadCommand = new Command(AvisoPrivacidad);
            ContactoCommand = new Command(Contacto);
        }

        //Métodos
        async void AcercaDRARONO()//Navigación del Menú
        {
            await navigation.PushAsync(new AcercaContenidoPage());
        }
        async void AvisoPrivacidad()//Navigación del Menú
        {
            await navigation.PushAsync(new AvisoPrivacidadPage());
        }
        async void Contacto()//Navigación del Menú
        {
            await navigation.PushAsync(new ContactoPage());
        }
    }
}
