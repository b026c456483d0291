/*
 * A WebView subclass that adds nothing beyond an empty constructor.
 */
using Xamarin.Forms;

namespace PelbeRen.Controls
{
    public class MyWebView : WebView
    {
        public MyWebView()
        { 
        }
    }
}
