/*
 * Menu view that holds caller-supplied content and creates its own HomePageViewModel. Each tap
 * handler forwards the event args to one of the view model's commands.
 */
using PelbeRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Classes.MenuContentView
{
    [ContentProperty("MenuContentViewCtrl")]
    public partial class MenuContentView : ContentView
    {
        /// <summary>
        /// Named by the ContentProperty attribute, so child elements declared inside this view in
        /// XAML are placed in Content.
        /// </summary>
        public View MenuContentViewCtrl { get => Content; set => Content = value; }

        public MenuContentView()
        {
            InitializeComponent();
            // Setting the BindingContext here means any BindingContext inherited from a parent is
            // replaced.
            this.BindingContext = new HomePageViewModel(Navigation);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the BindingContext has been replaced with a
        /// different type.
        /// </summary>
        public void OnTapGestureRecognizerTappedUbica(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).InstalacionesCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedHome(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).HomeCommand.Execute(args);
        }

        public void OnTapGestureRecognizerTappedSalud(object obj, EventArgs args)
        {
            ((HomePageViewModel)this.BindingContext).SaludCommand.Execute(args);
        }
    }
}
