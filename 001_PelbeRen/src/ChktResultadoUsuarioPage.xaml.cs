/*
 * Loads the compiled XAML and then binds a ChktResultadoUsuarioViewModel, handing it this page's
 * Navigation so it can move between pages.
 */
using PelbeRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChktResultadoUsuarioPage : ContentPage
    {
        #region CONSTRUCTORS

        public ChktResultadoUsuarioPage()
        {
            InitializeComponent();
            this.BindingContext = new ChktResultadoUsuarioViewModel(this.Navigation);
        }
        #endregion
    }
}
