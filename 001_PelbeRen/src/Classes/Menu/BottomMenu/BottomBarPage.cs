/*
 * Extends a tabbed page with two bottom-bar settings and a public way to raise the page-changed
 * notification. It also defines a nullable tab color that any child page can carry as an attached
 * property.
 */
using Xamarin.Forms;

namespace PelbeRen.Classes.Menu.BottomMenu
{
    public class BottomBarPage : TabbedPage
    {
        public bool FixedMode { get; set; }

        public BarThemeTypes BarTheme { get; set; }

        /// <summary>
        /// Exposes the protected OnCurrentPageChanged so code outside the page can fire it.
        /// </summary>
        public void RaiseCurrentPageChanged()
        {
            this.OnCurrentPageChanged();
        }

        public enum BarThemeTypes
        {
            Light, DarkWithAlpha, DarkWithoutAlpha
        }
    }

    public static class BottomBarPageExtensions
    {
        /// <summary>
        /// Attached to Page with a null default, so a page with no color set reads back null.
        /// </summary>
        public static readonly BindableProperty TabColorProperty =
        BindableProperty.CreateAttached("TabColor", typeof(Color?), typeof(Page), null);

        public static void SetTabColor(this Page page, Color? color)
        {
            page.SetValue(BottomBarPageExtensions.TabColorProperty, color);
        }

        public static Color? GetTabColor(this Page page)
        {
            return (Color?)page.GetValue(BottomBarPageExtensions.TabColorProperty);
        }
    }
}
