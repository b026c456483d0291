/*
 * The BindablePicker logic applied to lists of PickerItem4. Names are shown and the selection is
 * kept as the chosen item's Id. A new ItemsSource replaces the shown names, SelectedItem positions
 * SelectedIndex, and SelectedIndex writes the Id back. A SelectedItem set before ItemsSource is
 * ignored and is not applied when the list arrives.
 */
using PelbeRen.Entities;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PelbeRen.Controls
{
    public class BindablePicker4 : Picker
    {
        /// <summary>
        /// The handler runs only when a different list instance is set, so items added to the
        /// current list never appear.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
           nameof(ItemsSource),
           typeof(List<PickerItem4>),
           typeof(BindablePicker4),
           default(string),
           BindingMode.OneWay, null, OnItemsSourceChanged);

        public List<PickerItem4> ItemsSource
        {
            get => (List<PickerItem4>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem),
            typeof(string),
            typeof(BindablePicker4),
            default(string),
            BindingMode.TwoWay, null, OnSelectedItemChanged);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public BindablePicker4()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = bindable as BindablePicker4;
            picker.Items.Clear();

            if (newValue != null)
            {
                foreach (var item in (List<PickerItem4>)newValue)
                {
                    picker.Items.Add(item.Name);
                }
            }
        }

        /// <summary>
        /// Finds the item whose Id equals the value as a string. With Ids "10", "20" and the value
        /// "20", SelectedIndex becomes 1. With no match, Find returns null, IndexOf yields -1 and
        /// the selection is cleared.
        /// </summary>
        private static void OnSelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var picker = bindable as BindablePicker4;

            if (newvalue != null && picker.ItemsSource != null)
            {
                var val = picker.ItemsSource.Find(x => x.Id == newvalue.ToString());
                picker.SelectedIndex = picker.ItemsSource.IndexOf(val);
            }
        }

        /// <summary>
        /// Indexes outside the shown names produce a null SelectedItem. Otherwise the Id at the
        /// same position of ItemsSource is written back, which keeps Items and ItemsSource aligned
        /// by index.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, System.EventArgs eventArgs)
        {
            if (SelectedIndex < 0 || SelectedIndex > Items.Count - 1)
            {
                SelectedItem = null;
            }
            else
            {
                SelectedItem = ItemsSource[SelectedIndex].Id;
            }
        }
    }
}
