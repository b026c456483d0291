/*
 * Menu view that builds its own HomePageViewModel and turns each tap into a call to one of that
 * view model's commands. The tap handlers pass the event args on as the command parameter.
 */
using PelbeRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Classes.MenuContent
{
    [ContentProperty("MenuContentViewCtrl")]
    public partial class MenuContentView : ContentView
    {
        public MenuContentView()
        {
            InitializeComponent();
            // The view model receives this view's Navigation at construction time.
            this.BindingContext = new HomePageViewModel(Navigation);
        }

        /// <summary>
        /// The cast assumes the BindingContext is still the HomePageViewModel set in the
        /// constructor.
        /// </summary>
        public void OnTapGestureRecognizerTappedUbica(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).InstalacionesCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedTramita(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).HomeCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedSalud(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).SaludCommand.Execute(args);
        }
    }
}
