using System;
using Xamarin.Forms;

namespace PelbeRen.Components
{
    public class CustomLabel : Label
    {
        public string Name { get; set; }

        /// <summary>
        /// Raises the handlers from code with null event args; does nothing when no handler is
        /// attached.
        /// </summary>
        public void DoClick()
        {
            if (click != null)
                click(this, null);
        }

        //*** Event ***
        event EventHandler click;
        TapGestureRecognizer tap;
        /// <summary>
        /// An add attaches the single tap recognizer, when not already attached, that calls all current
        /// handlers; every remove clears all recognizers on the label.
        /// </summary>
        public event EventHandler Clicked
        {
            add
            {
                lock (this)
                {
                    click += value;

                    if (tap == null)
                    {
                        tap = new TapGestureRecognizer();
                        tap.Tapped += (s, e) =>
                        {
                            if (click != null) click(s, e);
                        };
                    }
                    if (!GestureRecognizers.Contains(tap))
                        GestureRecognizers.Add(tap);
                }
            }
            remove
            {
                lock (this)
                {
                    click -= value;
                    GestureRecognizers.Clear();
                }
            }
        }

    }


}
