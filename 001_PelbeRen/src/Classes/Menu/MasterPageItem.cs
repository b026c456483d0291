/*
 * Holds one menu entry: its label, icon file, visibility flag, and the page type to open with its
 * arguments.
 */
using System;

namespace PelbeRen.Classes.Menu
{
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public bool Visible { get; set; }
        public Type TargetType { get; set; }
        public object[] TargetTypeParameters { get; set; }
    }

}
