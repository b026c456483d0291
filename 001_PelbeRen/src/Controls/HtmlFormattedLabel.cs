/*
 * A Label subclass that adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace PelbeRen.Controls
{
    public class HtmlFormattedLabel : Label
    {
        public HtmlFormattedLabel()
        { }
    }
}
