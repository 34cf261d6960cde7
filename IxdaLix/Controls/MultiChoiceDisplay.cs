/*
 * Shows a vertical stack of buttons, one per entry in Choices, and raises ChoiceSelected in three
 * cases: when a button is clicked, when a digit key 1 to 9 on the top row or the numeric keypad is
 * released, or when SelectChoice is called. Any change to the Choices collection rebuilds all
 * buttons from scratch. Each button's Tag therefore always carries a ChoiceSelectedEventArgs with
 * its current index and choice, and all three selection paths read that Tag. The buttons list
 * mirrors Children in order and is what index lookups use. The font of the choice text is bound to
 * four dependency properties on the panel, so changing them restyles existing buttons without a
 * rebuild.
 */
using System;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace IxdaLix.Controls
{
    /// <summary>
    /// A control that has child buttons that contain choices and report a ChoiceSelected event.
    /// </summary>
public class MultiChoiceDisplay : StackPanel
    {
        #region Events
        public event EventHandler<ChoiceSelectedEventArgs> ChoiceSelected;
        #endregion // Events
        #region Constructors
        public MultiChoiceDisplay()
        {
            // This subscription ties the buttons to the collection: every add, remove, move or
            // replace of a choice triggers a full Refresh.
            choices.CollectionChanged += new NotifyCollectionChangedEventHandler(choices_CollectionChanged);
            KeyUp += MultiChoiceDisplay_KeyUp;
            // Both the tunnelling and the bubbling key-up events are handled, so a digit press is
            // caught even when a child button has focus. PreviewKeyUp runs first and sets Handled
            // when the key matches, which stops the bubbling KeyUp handler from raising
            // ChoiceSelected a second time.
            PreviewKeyUp += MultiChoiceDisplay_KeyUp;
        }
        #endregion // Constructors
        #region Methods

        /// <summary>
        /// Maps a digit key to a zero-based choice index: D1 or NumPad1 gives 0 and D9 or NumPad9
        /// gives 8, relying on each range being contiguous in the Key enum. D0, NumPad0 and every
        /// other key give -1, so only the first nine choices can be reached by keyboard.
        /// </summary>
        public static int GetKeyChoiceIndex(Key key)
        {
            if (key >= Key.D1 && key <= Key.D9)
                return (int)key - (int)Key.D1;
            if (key >= Key.NumPad1 && key <= Key.NumPad9)
                return (int)key - (int)Key.NumPad1;
            return -1;
        }




        private void MultiChoiceDisplay_KeyUp(object sender, KeyEventArgs e)
        {
            int i = GetKeyChoiceIndex(e.Key);
            // Keys beyond the number of buttons are ignored and left unhandled; for example,
            // pressing 5 with three choices gives index 4, which fails the bounds check.
            if (i >= 0 && i < buttons.Count)
            {
                if (ChoiceSelected != null)
                    ChoiceSelected(this, (ChoiceSelectedEventArgs)buttons[i].Tag);
                // Handled is set even when there are no subscribers, so a matching key is always
                // consumed.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Raises ChoiceSelected for the button at index as if it had been clicked. It returns
        /// false, raising nothing, when index is out of range; true means only that the index was
        /// valid, whether or not anyone was subscribed.
        /// </summary>
        public bool SelectChoice(int index)
        {
            if (index >= 0 && index < buttons.Count)
            {
                if (ChoiceSelected != null)
                    ChoiceSelected(this, (ChoiceSelectedEventArgs)buttons[index].Tag);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hides the inherited Focus so that keyboard focus goes to the first choice button, and
        /// returns false when there are no choices. Calls made through a UIElement reference still
        /// reach the base method, because this is a new member rather than an override.
        /// </summary>
        public new bool Focus()
        {
            return buttons.Count > 0 && buttons[0].Focus();
        }

        /// <summary>
        /// Rebuilds every button from the current choices in order, keeping Children and buttons in
        /// step so that a button's position in buttons equals the index stored in its Tag. Any
        /// other children added to the panel are removed by the Clear.
        /// </summary>
        private void Refresh()
        {
            Children.Clear();
            buttons.Clear();
            int i = 0;
            foreach (Choice choice in choices)
            {
                var control = CreateButton(i, choice);
                Children.Add(control);
                buttons.Add(control);
                i++;
            }
        }

        private object CreateButtonContent(int index, Choice choice)
        {
            Grid g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // The key label shows the one-based digit that selects this choice. It is left blank
            // from the tenth choice on, because GetKeyChoiceIndex has no key for index 9 or above.
            var keyLabel = new Label()
                {
                    Content = index < 9 ? string.Format("{0}", index + 1) : "",
                    Margin = new Thickness(0, 0, 5, 0),
                    Background = new LinearGradientBrush(Colors.LightGray, Colors.Gray, 45),
                    Foreground = Brushes.White,
                    FontSize = 13,
                    FontWeight = FontWeights.Medium
                };
            var textBlock = new TextBlock() { Margin = new Thickness(5, 0, 5, 0), TextWrapping = TextWrapping.Wrap };
            textBlock.Inlines.Add(choice.Text);
            g.Children.Add(keyLabel);
            Grid.SetColumn(keyLabel, 0);
            g.Children.Add(textBlock);
            Grid.SetColumn(textBlock, 1);

            // Bind to the font display properties.
            Binding fontFamilyBinding = new Binding("ChoiceFontFamily") { Source = this };
            // Binding to the panel itself, rather than copying the current values, lets later
            // changes to ChoiceFontFamily and the other font properties flow into every button
            // already built.
            textBlock.SetBinding(TextBlock.FontFamilyProperty, fontFamilyBinding);
            Binding fontSizeBinding = new Binding("ChoiceFontSize") { Source = this };
            textBlock.SetBinding(TextBlock.FontSizeProperty, fontSizeBinding);
            Binding fontWeightBinding = new Binding("ChoiceFontWeight") { Source = this };
            textBlock.SetBinding(TextBlock.FontWeightProperty, fontWeightBinding);
            Binding fontStyleBinding = new Binding("ChoiceFontStyle") { Source = this };
            textBlock.SetBinding(TextBlock.FontStyleProperty, fontStyleBinding);

            return g;
        }

        private Button CreateButton(int index, Choice choice)
        {
            Button button = new Button();
            button.Content = CreateButtonContent(index, choice);
            // The Tag holds event args created once per button, and click, key and SelectChoice
            // all pass this same instance to subscribers.
            button.Tag = new ChoiceSelectedEventArgs(index, choice);
            button.Click += new RoutedEventHandler(button_Click);
            button.HorizontalContentAlignment = HorizontalAlignment.Left;
            button.Padding = new Thickness(9, 3, 9, 3);
            button.Margin = new Thickness(0, 3, 0, 3);
            return button;
        }

        /// <summary>
        /// The sender is the clicked button, so its Tag identifies the choice.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (ChoiceSelected != null)
                ChoiceSelected(this, (ChoiceSelectedEventArgs)((Button)sender).Tag);
        }
        #endregion // Methods
        #region Notification Handlers
        private void choices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }
        #endregion // Notification Handlers
        #region Fields
        /// <summary>
        /// Exposed only through Choices. It is readonly so the CollectionChanged subscription made
        /// in the constructor stays attached for the life of the control.
        /// </summary>
        private readonly ObservableCollection<Choice> choices = new ObservableCollection<Choice>();
        /// <summary>
        /// Buttons in display order, used for index lookups by keys and by SelectChoice.
        /// </summary>
        private readonly List<Button> buttons = new List<Button>();

        /// <summary>
        /// The defaults come from the system message font, so choice text matches dialog text until
        /// overridden.
        /// </summary>
        public static readonly DependencyProperty ChoiceFontFamilyProperty =
            DependencyProperty.Register("ChoiceFontFamily", typeof(FontFamily), typeof(MultiChoiceDisplay),
                new UIPropertyMetadata(SystemFonts.MessageFontFamily));
        public static readonly DependencyProperty ChoiceFontSizeProperty =
            DependencyProperty.Register("ChoiceFontSize", typeof(double), typeof(MultiChoiceDisplay),
                new UIPropertyMetadata(SystemFonts.MessageFontSize));
        public static readonly DependencyProperty ChoiceFontWeightProperty =
            DependencyProperty.Register("ChoiceFontWeight", typeof(FontWeight), typeof(MultiChoiceDisplay),
                new UIPropertyMetadata(SystemFonts.MessageFontWeight));
        public static readonly DependencyProperty ChoiceFontStyleProperty =
            DependencyProperty.Register("ChoiceFontStyle", typeof(FontStyle), typeof(MultiChoiceDisplay),
                new UIPropertyMetadata(SystemFonts.MessageFontStyle));
        #endregion // Fields
        #region Properties
        public IList<Choice> Choices
        {
            get { return choices; }
        }

        public FontFamily ChoiceFontFamily
        {
            get { return (FontFamily)GetValue(ChoiceFontFamilyProperty); }
            set { SetValue(ChoiceFontFamilyProperty, value); }
        }
        public double ChoiceFontSize
        {
            get { return (double)GetValue(ChoiceFontSizeProperty); }
            set { SetValue(ChoiceFontSizeProperty, value); }
        }
        public FontWeight ChoiceFontWeight
        {
            get { return (FontWeight)GetValue(ChoiceFontWeightProperty); }
            set { SetValue(ChoiceFontWeightProperty, value); }
        }
        public FontStyle ChoiceFontStyle
        {
            get { return (FontStyle)GetValue(ChoiceFontStyleProperty); }
            set { SetValue(ChoiceFontStyleProperty, value); }
        }
        #endregion // Properties
    }
}
