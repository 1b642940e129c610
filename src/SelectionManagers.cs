/*
 * Connects WPF selection controls to application items. Map keeps a two-way lookup between
 * control-side objects and items; RadioGroupSelectionManager uses it for a group of radio buttons
 * and SelectionManager for a Selector's entries. Each turns a control's selection into an
 * OnSelectionChanged call carrying the mapped item, and SetSelection goes the other way, selecting
 * the control entry for an item, which in turn raises the same notification.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Rectangle = System.Windows.Shapes.Rectangle;
using Dorlalix.P5.Utils;

namespace Dorlalix.P5.WPF.Utils
{
    public class NamedItem
    {
        public string Name { get; set; }

        public NamedItem(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// Returning Name makes controls that display items through ToString show the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Two dictionaries kept in step by Add, so both keys and values must be unique; Dictionary.Add
    /// throws on a repeated key or value, and a lookup of a missing one throws
    /// KeyNotFoundException.
    /// </summary>
    public sealed class Map<TKey, TValue>
    {
        private Dictionary<TKey, TValue> key2value = new Dictionary<TKey, TValue>();
        private Dictionary<TValue, TKey> value2key = new Dictionary<TValue, TKey>();

        public Map() { }

        public TValue GetValue(TKey key)
        {
            return key2value[key];
        }

        public TKey GetKey(TValue value)
        {
            return value2key[value];
        }

        public void Add(TKey key, TValue value)
        {
            key2value.Add(key, value);
            value2key.Add(value, key);
        }

        public bool ContainsKey(TKey key)
        {
            return key2value.ContainsKey(key);
        }

        public bool ContainsValue(TValue value)
        {
            return value2key.ContainsKey(value);
        }

        public IEnumerable<TKey> Keys => key2value.Keys;

        /// <summary>
        /// The reverse dictionary's keys are exactly the stored values.
        /// </summary>
        public IEnumerable<TValue> Values => value2key.Keys;
    }

    public sealed class RadioGroupSelectionManager : ISelectionManager
    {
        /// <summary>
        /// Starting with an empty delegate keeps the field non-null, so it is invoked below without
        /// a null check.
        /// </summary>
        private SelectionChanged onSelectionChanged = delegate(object newSelectedItem) { };
        private Map<RadioButton, object> button2item = new Map<RadioButton, object>();

        public event SelectionChanged OnSelectionChanged
        {
            add
            {
                onSelectionChanged += value;
            }
            remove
            {
                onSelectionChanged -= value;
            }
        }

        public RadioGroupSelectionManager()
        {
        }

        public void AddButton(RadioButton button, object item)
        {
            button2item.Add(button, item);
            button.Checked += ButtonChecked;
        }

        /// <summary>
        /// Clears every button first, then checks the one mapped to item; that check raises
        /// Checked, so listeners are notified through ButtonChecked. An item never added throws
        /// KeyNotFoundException; null just leaves all buttons cleared.
        /// </summary>
        public void SetSelection(object item)
        {
            foreach (RadioButton button in button2item.Keys)
            {
                button.IsChecked = false;
            }
            if (item != null)
            {
                button2item.GetKey(item).IsChecked = true;
            }
        }

        /// <summary>
        /// Only Checked is handled, so clearing buttons in SetSelection sends no notification.
        /// </summary>
        private void ButtonChecked(object sender, RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            onSelectionChanged(this.button2item.GetValue(button));
        }
    }

    public sealed class SelectionManager : ISelectionManager
    {
        Selector selector;
        private SelectionChanged onSelectionChanged = delegate(object newSelectedItem) { };
        private Map<object, object> selectorItem2item = new Map<object, object>();

        public event SelectionChanged OnSelectionChanged
        {
            add
            {
                onSelectionChanged += value;
            }
            remove
            {
                onSelectionChanged -= value;
            }
        }

        public SelectionManager(Selector selector)
        {
            this.selector = selector;
            selector.SelectionChanged += SelectionChangedEventHandler;
        }

        public void AddItem(object selectorItem, object item)
        {
            selectorItem2item.Add(selectorItem, item);
            selector.Items.Add(selectorItem);
        }

        /// <summary>
        /// Null clears the selection and an item that was never added is ignored. A ListBox is also
        /// scrolled so the new selection is visible.
        /// </summary>
        public void SetSelection(object item)
        {
            if (item == null)
            {
                selector.SelectedItem = null;
                return;
            }

            if (selectorItem2item.ContainsValue(item))
            {
                selector.SelectedItem = selectorItem2item.GetKey(item);
                if (selector is System.Windows.Controls.ListBox)
                {
                    ((System.Windows.Controls.ListBox) selector).ScrollIntoView(selector.SelectedItem);
                }
            }
        }

        /// <summary>
        /// Maps the selected control entry back to its item, or returns null when nothing is
        /// selected.
        /// </summary>
        public object GetSelectedValue()
        {
            if (selector.SelectedItem == null)
            {
                return null;
            }
            return selectorItem2item.GetValue(selector.SelectedItem);
        }

        public bool ContainsItem(object item)
        {
            return selectorItem2item.ContainsValue(item);
        }

        /// <summary>
        /// Setting SelectedItem in SetSelection also lands here, so programmatic and user selection
        /// changes are reported the same way.
        /// </summary>
        private void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e)
        {
            object selectedItem = selector.SelectedItem;
            if (selectedItem == null)
            {
                onSelectionChanged(null);
            }
            else
            {
                onSelectionChanged(selectorItem2item.GetValue(selector.SelectedItem));
            }
        }
    }
}
