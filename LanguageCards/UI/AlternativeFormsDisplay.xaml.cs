/*
 * Shows the chosen alternative forms and speech voices of a card, with a context menu of checkable
 * items that picks which ones appear. Each menu item holds its key in Tag. Enabling a key adds the
 * key and the card's value to the dictionary the display is bound to, and records the choice in an
 * enabled map. That map is saved per culture in isolated settings. SetCard drives the flow: when
 * the culture changes it saves the old choices, clears and rebuilds the menu, then loads the saved
 * choices. For every card it then recomputes the values of the shown keys, speaking voice values
 * unless muted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxdaLix.General;

namespace LanguageCards.UI
{
    public partial class AlternativeFormsDisplay : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Keys shown now, each mapped to its value for the current card; it backs the
        /// alternativeForms control, so adding or removing a key here is what shows or hides a
        /// form.
        /// </summary>
        private ObservableDictionary<AlternativeFormKey, object> AlternativeFormsDictionary
            = new ObservableDictionary<AlternativeFormKey, object>();

        /// <summary>
        /// Remembers each key's on or off choice across cards of one culture; only keys set to true
        /// are saved, and a missing key counts as off.
        /// </summary>
        private Dictionary<AlternativeFormKey, bool> alternativeFormsEnabled
            = new Dictionary<AlternativeFormKey, bool>();

        /// <summary>
        /// One checkable item per known key, with the key in Tag; this list is searched instead of
        /// the menu, which also holds the Speech submenu, separators and extra items.
        /// </summary>
        private List<System.Windows.Controls.MenuItem> alternativeFormMenuItems
            = new List<System.Windows.Controls.MenuItem>();

        public AlternativeFormsDisplay()
        {
            InitializeComponent();
        }

        public CardFonts CardFonts
        {
            get { return (CardFonts)Resources["cardFonts"]; }
        }

        public bool IsInteractive
        {
            get { return alternativeForms.IsInteractive; }
            set { alternativeForms.IsInteractive = value; }
        }

        public bool IsReadOnly
        {
            get { return alternativeForms.IsReadOnly; }
            set { alternativeForms.IsReadOnly = value; }
        }

        /// <summary>
        /// Saving at dispatcher shutdown keeps the choices for the last culture shown, which would
        /// otherwise be saved only when a card of another culture arrives.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            IsMuted = false;
            alternativeForms.Dictionary = AlternativeFormsDictionary;
            alternativeForms.ValueTemplateSelector = new AlternativeFormValueDataTemplateSelector();
            someAlternativeFormsHeader.ContextMenu = menu;
            noAlternativeFormsGrid.ContextMenu = menu;
            Dispatcher.ShutdownStarted += (shutdownSender, shutdownArgs) => SaveEnabledAlternativeForms();
        }

        public Card Card { get; private set; }

        private void menuButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            menu.PlacementTarget = ((System.Windows.Controls.Button)sender);
            menu.IsOpen = true;
        }

        public void SetCard(Card card)
        {
            if (card == null) throw new ArgumentNullException("card");

            // Menu and choices are per culture, so they are rebuilt only when the culture changes;
            // cards of the same culture keep the selection and only get new values.
            bool updateMenu = !Card.HaveSameCulture(Card, card);
            if (updateMenu)
            {
                // Saving must come before Card is replaced, because SaveEnabledAlternativeForms
                // stores under Card.Deck.Culture; loading comes after, so it reads the new
                // culture, and the menu items must exist before they can be enabled.
                SaveEnabledAlternativeForms();
                ClearAlternativeFormsAndMenuItems();
            }
            Card = card;
            if (updateMenu)
            {
                CreateAlternativeFormMenuItems(Card);
                LoadEnabledAlternativeForms();
                AddExtraMenuItems();
            }
            UpdateAlternativeFormValues(Card);
        }

        private void ClearAlternativeFormsAndMenuItems()
        {
            // Unhooks every shown key before the keys are dropped, so discarded keys no longer
            // call into this control.
            foreach (AlternativeFormKey key in GetAlternativeFormKeys())
            {
                key.PropertyChanged -= Key_PropertyChanged;
            }
            AlternativeFormsDictionary.Clear();
            alternativeFormsEnabled.Clear();
            menu.Items.Clear();
            alternativeFormMenuItems.Clear();
            // Cleared so the next speech key makes a new Speech submenu in the emptied menu.
            speechMenuItem = null;
        }

        private void AlternativeForm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = ((System.Windows.Controls.MenuItem)sender);
            AlternativeFormKey key = (AlternativeFormKey)menuItem.Tag;
            // The item is checkable, so IsChecked already holds the new state when Click is
            // raised.
            EnableAlternativeForm(key, menuItem.IsChecked, Card);
        }

        /// <summary>
        /// The Speech submenu that gathers every voice item; it is made on the first speech key
        /// after each clear.
        /// </summary>
        private System.Windows.Controls.MenuItem speechMenuItem = null;
        private System.Windows.Controls.MenuItem AddAlternativeFormMenuItem(AlternativeFormKey key)
        {
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = key.Name;
            menuItem.IsCheckable = true;
            menuItem.Tag = key;            
            if (key is SpeechAlternativeFormKey)
            {
                // Voice items take the menu's own font so they do not inherit the italic bold of
                // the Speech header.
                menuItem.FontStyle = menu.FontStyle;
                menuItem.FontWeight = menu.FontWeight;
                if (speechMenuItem == null)
                {
                    speechMenuItem = new System.Windows.Controls.MenuItem();
                    speechMenuItem.Header = "Speech";
                    speechMenuItem.FontStyle = System.Windows.FontStyles.Italic;
                    speechMenuItem.FontWeight = System.Windows.FontWeights.Bold;
                    menu.Items.Add(speechMenuItem);
                }
                speechMenuItem.Items.Add(menuItem);
            }
            else
            {
                // Form items leave the menu open, so several can be toggled in one visit.
                menuItem.StaysOpenOnClick = true;
                menu.Items.Add(menuItem);
            }
            menuItem.Click += AlternativeForm_Click;
            alternativeFormMenuItems.Add(menuItem);
            return menuItem;
        }

        private void CreateAlternativeFormMenuItems(Card card)
        {
            var alternativeFormKeys = card.Deck.AlternativeFormDefinitions
                .Select(altFormDefinition => new AlternativeFormKey(altFormDefinition));
            // Union drops duplicates by Equals, which compares type and name, so a form and a
            // voice with the same name are both kept.
            alternativeFormKeys = alternativeFormKeys
                .Union(IxdaLix.General.Speech.GetInstalledVoices(card.Deck.Culture)
                .Select(voice => (AlternativeFormKey)new SpeechAlternativeFormKey(voice)));

            // Ordering uses AlternativeFormKey.CompareTo, with forms first and then voices, each
            // by name, and this sets the order of the menu items.
            var sortedKeys = from key in alternativeFormKeys
                                            orderby key
                                            select key;
            foreach (AlternativeFormKey key in sortedKeys)
            {
                key.Prepare();
                AddAlternativeFormMenuItem(key);
            }
        }

        private void Key_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps at most one shown voice enabled: turning one on turns off every other speech
            // key in the dictionary; ReferenceEquals is needed because Equals only compares type
            // and name.
            if ((sender is SpeechAlternativeFormKey) && (e.PropertyName == "IsEnabled"))
            {
                SpeechAlternativeFormKey key = ((SpeechAlternativeFormKey)sender);
                if (key.IsEnabled)
                    foreach (AlternativeFormKey alternativeFormKey in GetAlternativeFormKeys())
                        if (alternativeFormKey is SpeechAlternativeFormKey && !ReferenceEquals(alternativeFormKey, key))
                            ((SpeechAlternativeFormKey)alternativeFormKey).IsEnabled = false;
            }
        }

        private void AddOrReplaceAlternativeForm(AlternativeFormKey key, object value)
        {
            // The stored key can be another instance that is equal by type and name, so it is
            // found and unhooked before the passed key is hooked. When the same instance is
            // passed, as UpdateAlternativeFormValues does, this leaves one handler on it instead
            // of adding one more per card.
            if (AlternativeFormsDictionary.ContainsKey(key))
            {
                AlternativeFormKey existingKey
                    = AlternativeFormsDictionary.Keys.First(candidateKey => candidateKey.Equals(key));
                existingKey.PropertyChanged -= Key_PropertyChanged;
                AlternativeFormsDictionary[key] = value;
            }
            else
                AlternativeFormsDictionary.Add(key, value);
            key.PropertyChanged += Key_PropertyChanged;
        }

        private void RemoveAlternativeForm(AlternativeFormKey key)
        {
            key.PropertyChanged -= Key_PropertyChanged;
            AlternativeFormsDictionary.Remove(key);
        }

        /// <summary>
        /// A copy, so callers can add, replace or remove entries while looping over it.
        /// </summary>
        private AlternativeFormKey[] GetAlternativeFormKeys()
        {
            return AlternativeFormsDictionary.Keys.ToArray();
        }

        private void MarkEnabled(AlternativeFormKey key)
        {
            alternativeFormsEnabled[key] = true;
        }

        private void MarkDisabled(AlternativeFormKey key)
        {
            alternativeFormsEnabled[key] = false;
        }

        private bool GetIsEnabled(AlternativeFormKey key)
        {
            return alternativeFormsEnabled.ContainsKey(key) && alternativeFormsEnabled[key];
        }

        private void EnableAlternativeForm(AlternativeFormKey key, bool enable, Card card)
        {
            // First throws if no item carries an equal key, so the key must come from the current
            // menu.
            System.Windows.Controls.MenuItem menuItem
                = alternativeFormMenuItems.First(item => item.Tag.Equals(key));
            if (enable)
            {
                AddOrReplaceAlternativeForm(key, key.GetAssociatedValue(card));
                MarkEnabled(key);
            }
            else
            {
                RemoveAlternativeForm(key);
                MarkDisabled(key);
            }
            // Keeps the item in step when the change comes from code, such as ShowAll or loaded
            // settings, rather than from a click.
            menuItem.IsChecked = enable;
            UpdateDisplayLayout();
        }

        private void EnableAlternativeForms(Card card)
        {
            foreach (System.Windows.Controls.MenuItem menuItem in alternativeFormMenuItems)
            {
                AlternativeFormKey key = (AlternativeFormKey)menuItem.Tag;
                if (GetIsEnabled(key))
                    EnableAlternativeForm(key, true, card);
            }
        }

        private void AddExtraMenuItems()
        {
            // Appended after the form items, so Show All, Hide All and the close item stay at the
            // bottom of the menu.
            menu.Items.Add(new System.Windows.Controls.Separator());
            System.Windows.Controls.MenuItem showAllMenuItem = new System.Windows.Controls.MenuItem();
            showAllMenuItem.Header = "Show All";
            showAllMenuItem.Click += showAllMenuItem_Click;
            menu.Items.Add(showAllMenuItem);
            System.Windows.Controls.MenuItem hideAllMenuItem = new System.Windows.Controls.MenuItem();
            hideAllMenuItem.Header = "Hide All";
            hideAllMenuItem.Click += hideAllMenuItem_Click;
            menu.Items.Add(hideAllMenuItem);
            menu.Items.Add(new System.Windows.Controls.Separator());
            menu.Items.Add((System.Windows.Controls.MenuItem)Resources["closeMenuItem"]);
        }

        private void showAllMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowAll();
        }

        public void ShowAll()
        {
            // Runs over every menu item, so all known keys get shown, while HideAll only needs the
            // keys shown now.
            foreach (System.Windows.Controls.MenuItem menuItem in alternativeFormMenuItems)
                EnableAlternativeForm((AlternativeFormKey)menuItem.Tag, true, Card);
        }

        private void hideAllMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            HideAll();
        }

        public void HideAll()
        {
            foreach (var key in GetAlternativeFormKeys())
                EnableAlternativeForm(key, false, Card);
        }

        private int AlternativeFormsVisible
        {
            get { return AlternativeFormsDictionary.Count; }
        }

        private void UpdateDisplayLayout()
        {
            if (AlternativeFormsVisible > 0)
            {
                someAlternativeFormsGrid.Visibility = System.Windows.Visibility.Visible;
                noAlternativeFormsGrid.Visibility = System.Windows.Visibility.Collapsed;
                // More than two shown forms get the full heading and one or two get the short one;
                // for example, three forms give "Alternative Forms".
                if (AlternativeFormsVisible > 2)
                    label.Content = "Alternative Forms"; else label.Content = "Alt. Forms";
            }
            else
            {
                someAlternativeFormsGrid.Visibility = System.Windows.Visibility.Collapsed;
                noAlternativeFormsGrid.Visibility = System.Windows.Visibility.Visible;
            }
        }
        
        private void LoadEnabledAlternativeForms()
        {
            if (Card != null && Card.Deck != null)
            {
                // Saved keys are matched to menu keys by Equals, that is by type and name. A match
                // puts the saved instance in the item's Tag and enables it, and every other key is
                // disabled and marked false, so the checks and the enabled map follow the saved
                // choices.
                AlternativeFormKey[] savedKeys = CultureDisplaySettings.GetIsolatedSettings(Card.Deck.Culture)
                    .EnabledAlternativeForms.Items.ToArray();
                foreach (System.Windows.Controls.MenuItem menuItem in alternativeFormMenuItems)
                {
                    AlternativeFormKey oldKey = (AlternativeFormKey)menuItem.Tag;
                    AlternativeFormKey newKey = savedKeys.FirstOrDefault(key => key.Equals(oldKey));
                    bool isEnabled = newKey != null;
                    if (isEnabled)
                        menuItem.Tag = newKey;
                    EnableAlternativeForm(isEnabled ? newKey : oldKey, isEnabled, Card);
                }
            }
        }

        private void SaveEnabledAlternativeForms()
        {
            if (Card != null && Card.Deck != null)
            {
                var enabledAlternativeForms = new System.Collections.Generic.List<AlternativeFormKey>();
                // Only keys marked true are stored, and the new collection replaces the culture's
                // earlier list.
                foreach (var entry in alternativeFormsEnabled)
                    if (entry.Value)
                        enabledAlternativeForms.Add(entry.Key);

                var settings = CultureDisplaySettings.GetIsolatedSettings(Card.Deck.Culture);
                settings.EnabledAlternativeForms
                    = new AlternativeFormKeyCollection(enabledAlternativeForms);
                settings.Save();
            }
        }

        private void menuButton_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // Marking the event handled stops the context menu from opening on a right-click over
            // the button; menuButton_Click opens it instead, to the button's right.
            e.Handled = true;
        }

        private void header_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // A double-click hides all forms when every item is checked and shows all
                // otherwise; with three of five checked it shows all five.
                int nrAltForms = alternativeFormMenuItems.Where(menuItem => menuItem.IsChecked).Count();
                if (nrAltForms == alternativeFormMenuItems.Count)
                    HideAll();
                else
                    ShowAll();
                e.Handled = true;
            }
        }
        
        private void UpdateAlternativeFormValues(Card card)
        {
            // A wait cursor is shown because performing a value can speak it; setting null in
            // finally restores the inherited cursor even when a value fails.
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // perform is false while muted, so voices still give their values but stay silent.
                foreach (AlternativeFormKey key in GetAlternativeFormKeys())
                    AddOrReplaceAlternativeForm(key, key.PerformAssociatedValue(card, !IsMuted));
            }
            finally
            {
                this.Cursor = null;
            }
        }

        /// <summary>
        /// Registered without metadata, so the default value is false.
        /// </summary>
        public static readonly System.Windows.DependencyProperty IsMutedProperty
            = System.Windows.DependencyProperty.Register(
                "IsMuted", typeof(bool), typeof(AlternativeFormsDisplay));

        public bool IsMuted
        {
            get { return (bool)GetValue(IsMutedProperty); }
            set { SetValue(IsMutedProperty, value); }
        }

        private void playAgain_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.FrameworkElement ctrl = (System.Windows.FrameworkElement)sender;
            // The row's DataContext is its key and value pair, and the cast expects that value to
            // be a SpeechAlternativeForm.
            SpeechAlternativeForm speech
                = (SpeechAlternativeForm)((IxdaLix.Controls.KeyValuePair)ctrl.DataContext).Value;
            Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                speech.SpeakAgain();
            }
            finally
            {
                Cursor = null;
            }
        }

        private void soundButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.FrameworkElement ctrl = (System.Windows.FrameworkElement)sender;
            SpeechAlternativeForm speech
                = (SpeechAlternativeForm)((IxdaLix.Controls.KeyValuePair)ctrl.DataContext).Value;
            // When the key reports the IsEnabled change, Key_PropertyChanged turns the other shown
            // voices off.
            speech.Key.IsEnabled = !speech.Key.IsEnabled;
        }
    }

    class AlternativeFormValueDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        /// <summary>
        /// Speech values get the speechAlternativeFormTemplate resource, looked up from the
        /// container; any other value gets null, which leaves the default template.
        /// </summary>
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var keyValuePair = (IxdaLix.Controls.KeyValuePair)item;
            System.Windows.FrameworkElement frameworkElement = (System.Windows.FrameworkElement)container;
            if (keyValuePair.Value is SpeechAlternativeForm)
                return (System.Windows.DataTemplate)frameworkElement.TryFindResource("speechAlternativeFormTemplate");
            else
                return null;
        }
    }
}
