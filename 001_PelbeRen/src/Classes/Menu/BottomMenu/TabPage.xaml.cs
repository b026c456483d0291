/*
 * Content page whose label text serves as a format template that is filled in with the page title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Classes.Menu.BottomMenu
{
    public partial class TabPage : ContentPage
    {
        public TabPage()
        {
            InitializeComponent();
        }

        public void UpdateLabel()
        {
            // The filled text replaces the template, so later calls use that result as the format.
            Label.Text = string.Format(Label.Text, Title);
        }
    }
}
