/*
 * Shows the entries of a dictionary as rows of two columns, key and value, each row having a
 * KeyValuePair as its DataContext. When the dictionary implements INotifyDictionaryChanged the
 * rows follow its changes: an entry that is added or replaced updates the row of its key in place
 * or appends one, a removed entry drops its row, and a Reset reloads all rows.
 * A value cell takes the template that ValueTemplateSelector picks for the row's KeyValuePair;
 * where it picks none, or is not set, the value is shown as text in a text box that is read-only
 * while IsReadOnly is true. Otherwise an edit is written back to the dictionary under the row's
 * key. While IsInteractive is false the list takes no mouse or keyboard input.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using IxdaLix.General;

namespace IxdaLix.Controls
{
    /// <summary>
    /// A list view that shows the keys and values of a dictionary.
    /// </summary>
    public class KeyValueList : ListView
    {
        #region Dependency Properties
        public static readonly DependencyProperty DictionaryProperty =
            DependencyProperty.Register("Dictionary", typeof(IDictionary), typeof(KeyValueList),
            new PropertyMetadata(null, DictionaryPropertyChanged));

        public static readonly DependencyProperty IsInteractiveProperty =
            DependencyProperty.Register("IsInteractive", typeof(bool), typeof(KeyValueList),
            new PropertyMetadata(true));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(KeyValueList),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ValueTemplateSelectorProperty =
            DependencyProperty.Register("ValueTemplateSelector", typeof(DataTemplateSelector), typeof(KeyValueList),
            new PropertyMetadata(null));
        #endregion // Dependency Properties

        /// <summary>
        /// The rows, in the order the dictionary enumerated them, followed by added entries.
        /// </summary>
        private readonly ObservableCollection<KeyValuePair> pairs = new ObservableCollection<KeyValuePair>();

        /// <summary>
        /// True while a row takes a value from the dictionary, so that it is not written back.
        /// </summary>
        private bool updatingFromDictionary;

        #region Constructors
        public KeyValueList()
        {
            ItemsSource = pairs;
            GridView gridView = new GridView();
            gridView.Columns.Add(new GridViewColumn { Header = "Key", DisplayMemberBinding = new Binding("Key") });
            gridView.Columns.Add(new GridViewColumn { Header = "Value", CellTemplateSelector = new ValueCellTemplateSelector(this) });
            View = gridView;
            SetBinding(IsHitTestVisibleProperty, new Binding("IsInteractive") { Source = this });
            SetBinding(FocusableProperty, new Binding("IsInteractive") { Source = this });
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// The dictionary whose entries are shown.
        /// </summary>
        public IDictionary Dictionary
        {
            get { return (IDictionary)GetValue(DictionaryProperty); }
            set { SetValue(DictionaryProperty, value); }
        }

        /// <summary>
        /// Whether the list takes mouse and keyboard input. Default true.
        /// </summary>
        public bool IsInteractive
        {
            get { return (bool)GetValue(IsInteractiveProperty); }
            set { SetValue(IsInteractiveProperty, value); }
        }

        /// <summary>
        /// Whether values shown as text can not be edited. Default true.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Picks the template of a value cell; it gets the row's KeyValuePair as item.
        /// </summary>
        public DataTemplateSelector ValueTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ValueTemplateSelectorProperty); }
            set { SetValue(ValueTemplateSelectorProperty, value); }
        }
        #endregion // Properties

        #region Methods
        private static void DictionaryPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            KeyValueList list = (KeyValueList)d;
            INotifyDictionaryChanged oldDictionary = e.OldValue as INotifyDictionaryChanged;
            if (oldDictionary != null)
                oldDictionary.DictionaryChanged -= list.dictionary_DictionaryChanged;
            INotifyDictionaryChanged newDictionary = e.NewValue as INotifyDictionaryChanged;
            if (newDictionary != null)
                newDictionary.DictionaryChanged += list.dictionary_DictionaryChanged;
            list.Reload();
        }

        private void dictionary_DictionaryChanged(object sender, NotifyDictionaryChangedEventArgs e)
        {
            if (e.Action == NotifyDictionaryChangedAction.Reset)
                Reload();
            else if (e.NewItem.HasValue)
                SetPair(e.NewItem.Value.Key, e.NewItem.Value.Value);
            else if (e.OldItem.HasValue)
                RemovePair(e.OldItem.Value.Key);
        }

        private void Reload()
        {
            foreach (KeyValuePair pair in pairs)
                pair.PropertyChanged -= pair_PropertyChanged;
            pairs.Clear();
            if (Dictionary != null)
                foreach (DictionaryEntry entry in Dictionary)
                    SetPair(entry.Key, entry.Value);
        }

        private KeyValuePair FindPair(object key)
        {
            foreach (KeyValuePair pair in pairs)
                if (Equals(pair.Key, key))
                    return pair;
            return null;
        }

        private void SetPair(object key, object value)
        {
            KeyValuePair pair = FindPair(key);
            if (pair == null)
            {
                pair = new KeyValuePair(key, value);
                pair.PropertyChanged += pair_PropertyChanged;
                pairs.Add(pair);
                return;
            }
            updatingFromDictionary = true;
            try
            {
                pair.Value = value;
            }
            finally
            {
                updatingFromDictionary = false;
            }
        }

        private void RemovePair(object key)
        {
            KeyValuePair pair = FindPair(key);
            if (pair != null)
            {
                pair.PropertyChanged -= pair_PropertyChanged;
                pairs.Remove(pair);
            }
        }

        /// <summary>
        /// Writes a value edited in a row back to the dictionary.
        /// </summary>
        private void pair_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!updatingFromDictionary && !IsReadOnly && Dictionary != null)
            {
                KeyValuePair pair = (KeyValuePair)sender;
                Dictionary[pair.Key] = pair.Value;
            }
        }
        #endregion // Methods

        /// <summary>
        /// Asks the list's ValueTemplateSelector first and falls back to a text box bound to the
        /// value, read-only while the list is.
        /// </summary>
        private class ValueCellTemplateSelector : DataTemplateSelector
        {
            private readonly KeyValueList list;
            private readonly DataTemplate textTemplate;

            public ValueCellTemplateSelector(KeyValueList list)
            {
                this.list = list;
                FrameworkElementFactory textBox = new FrameworkElementFactory(typeof(TextBox));
                textBox.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
                textBox.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = list });
                textBox.SetValue(Control.BorderThicknessProperty, new Thickness(0));
                textBox.SetValue(Control.BackgroundProperty, Brushes.Transparent);
                textTemplate = new DataTemplate { VisualTree = textBox };
                textTemplate.Seal();
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate template = null;
                if (list.ValueTemplateSelector != null)
                    template = list.ValueTemplateSelector.SelectTemplate(item, container);
                return template ?? textTemplate;
            }
        }
    }
}
