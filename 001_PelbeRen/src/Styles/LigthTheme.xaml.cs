/*
 * Resource dictionary that loads its XAML-declared resources through InitializeComponent when it
 * is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Styles
{
    public partial class LigthTheme : ResourceDictionary
    {
        public LigthTheme() => InitializeComponent();
    }
}
