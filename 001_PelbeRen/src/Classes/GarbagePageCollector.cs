using System.Linq;
using Xamarin.Forms;

namespace PelbeRen.Classes
{
    /// <summary>
    /// Trims the navigation stack so that going back does not return to pages a flow has left.
    /// </summary>
    public static class GarbagePageCollector
    {
        /// <summary>Removes every page below the one on top.</summary>
        public static void RemoveAllPages(INavigation navigation)
        {
            var stack = navigation.NavigationStack.ToList();
            for (int i = 0; i < stack.Count - 1; i++)
                navigation.RemovePage(stack[i]);
        }

        /// <summary>Removes the page at index, unless it is the one on top.</summary>
        public static void RemovePage(INavigation navigation, int index)
        {
            var stack = navigation.NavigationStack;
            if (index >= 0 && index < stack.Count - 1)
                navigation.RemovePage(stack[index]);
        }

        /// <summary>Removes the flow's entry page at index (a login page the flow has left).</summary>
        public static void RemoveCurrentPage(INavigation navigation, int index)
        {
            RemovePage(navigation, index);
        }

        /// <summary>Removes the page just below the one on top.</summary>
        public static void RemoveCurrentPage(INavigation navigation)
        {
            RemovePage(navigation, navigation.NavigationStack.Count - 2);
        }
    }
}
