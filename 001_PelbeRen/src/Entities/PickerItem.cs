namespace PelbeRen.Entities
{
    /// <summary>
    /// An option of a BindablePicker: the id the view model keeps, the text the picker shows and,
    /// for questionnaire answers, the value the answer stands for.
    /// </summary>
    public class PickerItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public PickerItem(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public PickerItem(string id, string name, string value) : this(id, name)
        {
            Value = value;
        }
    }
}
