/*
 * Tab buttons that, when clicked, record themselves as the SelectedTabButton of the CustomTabs two
 * levels up the visual tree. CustomTabs only stores that choice, and CustomTab is an empty
 * StackLayout.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Controls
{
    public class CustomTabs : StackLayout
    {
        public CustomTabs()
        {
        }

        public CustomTabButton SelectedTabButton { get; set; }
    }

    public class CustomTabButton : Button
    {
        public CustomTabButton() : base()
        {
            Clicked += ThisTabButtonClicked;
        }


        public void ThisTabButtonClicked(object s, EventArgs e)
        {
            CustomTabs parent = validParentCustomTabs();
            if (parent == null) { return; }
            parent.SelectedTabButton = this;
        }

        private CustomTabs validParentCustomTabs()
        {
            // The button's parent's parent must be exactly CustomTabs, since a subclass fails this
            // type check. Any other arrangement throws when the button is clicked.
            if (Parent != null && Parent.Parent != null && Parent.Parent.GetType() == typeof(CustomTabs))
            {
                return (CustomTabs)Parent.Parent;
            }
            else
            {
                throw new Exception("Error, el padre de un CustomTabButton deb ser un CustomTabs");
            }
        }
    }




    public class CustomTab : StackLayout
    {
        public CustomTab()
        { }
    }
}
