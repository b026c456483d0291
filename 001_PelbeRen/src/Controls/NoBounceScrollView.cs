/*
 * A ScrollView subclass with an empty constructor and no members of its own.
 */
using Xamarin.Forms;

namespace PelbeRen.Controls
{
    public class NoBounceScrollView : ScrollView
    {
        public NoBounceScrollView()
        {

        }
    }
}
