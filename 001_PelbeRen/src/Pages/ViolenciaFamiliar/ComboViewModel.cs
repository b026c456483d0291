using System.Collections.Generic;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    /// <summary>
    /// Binding context of a plain Picker: ItemsSource binds to Items and each item shows its
    /// Descripcion.
    /// </summary>
    public class ComboViewModel
    {
        public List<ComboItemModel> Items { get; set; }

        public ComboViewModel(List<ComboItemModel> items)
        {
            Items = items;
        }
    }
}
