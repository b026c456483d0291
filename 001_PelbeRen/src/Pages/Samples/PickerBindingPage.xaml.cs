using PelbeRen.ViewModels;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.Samples
{
    /// <summary>
    /// Pagina de ejemplo para manejar los datos en un picker
    /// </summary>
    public partial class PickerBindingPage : ContentPage
    {
        /// <summary>
        /// Constructor para ejemplo
        /// </summary>
        public PickerBindingPage()
        {
            InitializeComponent();
            // InitializeComponent runs first, so the XAML controls exist before the view model is
            // bound.
            BindingContext = new PickerBindingPageViewModel(Navigation);
        }
    }
}
