namespace PelbeRen.Entities
{
    /// <summary>
    /// A facility category of the map filter: its stored id, the text and icon shown, and whether
    /// the user has it selected.
    /// </summary>
    public class InstalacionesFilter
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public bool IsSelected { get; set; }
        public string Icon { get; set; }

        public InstalacionesFilter(int id, string text, bool isSelected, string icon)
        {
            Id = id;
            Text = text;
            IsSelected = isSelected;
            Icon = icon;
        }
    }
}
