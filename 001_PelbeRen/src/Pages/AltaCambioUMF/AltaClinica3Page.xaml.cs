/*
 * Code-behind for a page that loads its compiled XAML and then sets an AltaClinica3PageViewModel,
 * built with this page's Navigation, as its binding context; the page adds no further logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using PelbeRen.ViewModels.AltaCambioUMF;

namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AltaClinica3Page : ContentPage
    {
        #region Constructor
        public AltaClinica3Page()
        {
            InitializeComponent();
            BindingContext = new AltaClinica3PageViewModel(this.Navigation);

            this.Appearing += (sender, e) =>
            {
            };
        }
        #endregion
    }
}
