using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.Controls
{
    /// <summary>
    /// Drop-down list of check boxes, one per item. Checking an exclusive item (such as "all" or
    /// "none") clears every other item; checking any other item clears the exclusive ones.
    /// SelectionChanged is raised with this control as the sender after each change.
    /// </summary>
    public class ComboBoxMultiSelectControl : UserControl
    {
        /// <summary>
        /// One entry of the list.
        /// </summary>
        public class Item
        {
            public string Text { get; set; }

            public bool IsExclusive { get; set; }
        }

        /// <summary>
        /// Placed between items, shown as a separator line.
        /// </summary>
        public static Item Separator { get; } = new Item();

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable<Item>), typeof(ComboBoxMultiSelectControl),
            new PropertyMetadata(null, (d, e) => ((ComboBoxMultiSelectControl)d).Fill()));

        private readonly ComboBox _comboBox = new ComboBox { IsEditable = true, IsReadOnly = true };
        private readonly Dictionary<CheckBox, Item> _checkBoxes = new Dictionary<CheckBox, Item>();
        private bool _updating;

        public event RoutedEventHandler SelectionChanged;

        public ComboBoxMultiSelectControl()
        {
            Content = _comboBox;
        }

        public IEnumerable<Item> ItemsSource
        {
            get => (IEnumerable<Item>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The checked items, in list order.
        /// </summary>
        public IEnumerable<Item> SelectedItems => _checkBoxes.Where(c => c.Key.IsChecked == true).Select(c => c.Value).ToArray();

        /// <summary>
        /// Unchecks every item without raising SelectionChanged.
        /// </summary>
        public void Clear()
        {
            _updating = true;
            foreach (var checkBox in _checkBoxes.Keys)
            {
                checkBox.IsChecked = false;
            }
            _updating = false;
            _comboBox.Text = string.Empty;
        }

        private void Fill()
        {
            _comboBox.Items.Clear();
            _checkBoxes.Clear();
            foreach (var item in ItemsSource ?? Enumerable.Empty<Item>())
            {
                if (item == Separator)
                {
                    _comboBox.Items.Add(new System.Windows.Controls.Separator());
                    continue;
                }

                var checkBox = new CheckBox { Content = item.Text };
                checkBox.Checked += OnCheckChanged;
                checkBox.Unchecked += OnCheckChanged;
                _checkBoxes.Add(checkBox, item);
                _comboBox.Items.Add(checkBox);
            }
        }

        private void OnCheckChanged(object sender, RoutedEventArgs e)
        {
            if (_updating) return;

            var changed = (CheckBox)sender;
            _updating = true;
            if (changed.IsChecked == true)
            {
                // An exclusive item stands alone; any other item ends an exclusive choice.
                var exclusive = _checkBoxes[changed].IsExclusive;
                foreach (var other in _checkBoxes.Where(c => c.Key != changed && (exclusive || c.Value.IsExclusive)))
                {
                    other.Key.IsChecked = false;
                }
            }
            _updating = false;

            _comboBox.Text = string.Join(", ", SelectedItems.Select(i => i.Text));
            SelectionChanged?.Invoke(this, e);
        }
    }
}
