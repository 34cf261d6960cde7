/*
 * Hosts the borderless card-show window. During initialization it may load a deck named on the
 * command line. On Loaded it restores the saved bounds and either starts the show or opens
 * configuration, closing the window if that is cancelled. Settings.Default is shared state:
 * RefreshSettings copies it into the passiveFlashCardDisplay control, the context menu binds to it
 * two-way, and Closing writes the window bounds back. IsReady and its negated twin IsPreparing
 * drive the "Double-click to configure" hint. The display's Ended and CardChanged events toggle
 * the restart and arrow buttons.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using IxdaLix.General;
using IxdaLix.WPF;
using LanguageCards.UI.PassiveFlashCards.Properties;
using Application = System.Windows.Application;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace LanguageCards.UI.PassiveFlashCards
{
    /// <summary>
    ///   Interaction logic for PassiveFlashCardDisplayWindow.xaml
    /// </summary>
    public partial class PassiveFlashCardDisplayWindow
    {
        /// <summary>
        /// StartShow sets this from whether the display control found cards to show. It defaults to
        /// false, so the window counts as not ready until a show has started.
        /// </summary>
        internal static readonly DependencyProperty IsReadyProperty
            = DependencyProperty.Register("IsReady", typeof(bool), typeof(PassiveFlashCardDisplayWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// Never set directly: the binding made during initialization keeps it the negation of
        /// IsReady, and the XAML shows the help text while it is true. Its default of true matches
        /// IsReady's default of false.
        /// </summary>
        internal static readonly DependencyProperty IsPreparingProperty
            = DependencyProperty.Register("IsPreparing", typeof(bool), typeof(PassiveFlashCardDisplayWindow), new UIPropertyMetadata(true));

        /// <summary>
        /// Backing field for the DeckSource property, whose setter also enables or disables the
        /// Save Shortcut menu item. Assign through the property so the menu stays in step.
        /// </summary>
        private DeckSource deckSource;
        /// <summary>
        /// One instance is reused for every Save Shortcut click, and it offers only .lnk files.
        /// </summary>
        private readonly System.Windows.Forms.SaveFileDialog saveShortcutDialog = new System.Windows.Forms.SaveFileDialog
                                                                        {
                                                                            Filter = "Shortcuts|*.lnk",
                                                                            DefaultExt = "lnk",
                                                                            Title = "Save Shortcut",
                                                                        };

        public PassiveFlashCardDisplayWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs before Loaded, so a deck named on the command line is already loaded when Loaded
        /// decides whether to start the show or ask for configuration.
        /// </summary>
        private void passiveFlashCardDisplayWindow_Initialized(object sender, EventArgs e)
        {
            // IsPreparing is true when IsReady is false and vice-versa.
            SetBinding(IsPreparingProperty, new Binding
                                                {
                                                    Source = this,
                                                    Path = new PropertyPath("IsReady"),
                                                    Mode = BindingMode.OneWay,
                                                    Converter = new NegateBoolean(),
                                                });

            // Element 0 is the executable path, so a length above one means arguments were passed.
            string[] args = Environment.GetCommandLineArgs();

            if (args.Length > 1)
            {
                bool hadError = false;
                try
                {
                    // The property setter is used so Save Shortcut reflects the new source. If
                    // Load throws, DeckSource is already set but Game is still null, so Loaded
                    // falls through to configuration.
                    DeckSource = DeckSource.FromArguments(args);
                    passiveFlashCardDisplay.Game = DeckSource.Load();
                    RefreshSettings();
                }
                catch (ArgumentException)
                {
                    hadError = true;
                }
                catch (System.IO.IOException)
                {
                    hadError = true;
                }
                catch (System.IO.FileFormatException)
                {
                    hadError = true;
                }
                catch (UnauthorizedAccessException)
                {
                    hadError = true;
                }
                // Only these four exception types are reported; any other escapes the handler.
                // The single message is shown after the catch blocks, whichever type was caught.
                if (hadError)
                {
                    MessageBox.Show(this, "Unable to load deck.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void ShowOptions()
        {
            // Null when no deck is loaded. The culture is passed to the dialog, and on OK it
            // selects which isolated per-culture display settings are reapplied to the control.
            System.Globalization.CultureInfo culture = passiveFlashCardDisplay.Game == null ? null : passiveFlashCardDisplay.Game.Culture;
            using (OptionsDialog optionsDialog = new OptionsDialog
                                                        {
                                                            ShowMainProgramTab = false,
                                                            TopMost = this.Topmost,
                                                        })
            {

                if (optionsDialog.ShowDialog(null, culture) == System.Windows.Forms.DialogResult.OK)
                {
                    CultureDisplaySettings.GetIsolatedSettings(culture).Update(passiveFlashCardDisplay);
                }
            }
        }

        /// <summary>
        /// A single click starts a window drag, since this window has no title bar to drag by. A
        /// double click opens configuration instead.
        /// </summary>
        private void passiveFlashCardDisplayWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                try
                {
                    // DragMove throws InvalidOperationException if the left button is already up;
                    // that case is swallowed below.
                    DragMove();
                }
                catch (InvalidOperationException)
                {
                    // Button has been released before call could be placed.
                }
            }
            else if (e.ClickCount == 2)
            {
                Configure();
            }
        }


        private void exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void configure_Click(object sender, RoutedEventArgs e)
        {
            Configure();
        }

        /// <summary>
        /// Restart is hidden because a new run has not ended. IsReady becomes false when the deck
        /// has no cards, which brings back the help text.
        /// </summary>
        private bool StartShow()
        {
            restart.Visibility = Visibility.Hidden;
            bool hasCards = passiveFlashCardDisplay.Start();
            IsReady = hasCards;
            return hasCards;
        }

        private bool Configure()
        {
            // Cleared so this window cannot cover the modal dialog. On OK, RefreshSettings sets it
            // again from KeepOnTop; on cancel, the else below does.
            Topmost = false;
            var window = new ConfigurationWindow
            {
                Owner = this,
                Game = passiveFlashCardDisplay.Game,
                DeckSource = DeckSource
            };
            // ShowDialog returns null or false when the dialog closes without OK; both are treated
            // as cancel.
            bool doConfigure = window.ShowDialog() ?? false;
            // Order matters: the game and source are set first so UpdateTitle and RefreshSettings
            // see the new deck and culture before StartShow runs.
            if (doConfigure)
            {
                passiveFlashCardDisplay.Game = window.Game;
                DeckSource = window.DeckSource;
                UpdateTitle();
                RefreshSettings();
                StartShow();
            }
            else
            {
                Topmost = Settings.Default.KeepOnTop;
            }
            return doConfigure;
        }

        /// <summary>
        /// Copies the persisted settings into the display control. Per-culture display settings are
        /// applied only when a game is loaded, and Topmost is set last from KeepOnTop.
        /// </summary>
        private void RefreshSettings()
        {
            Settings settings = Settings.Default;
            passiveFlashCardDisplay.Randomize = settings.Randomize;
            passiveFlashCardDisplay.Loop = settings.Loop;
            passiveFlashCardDisplay.NoRepeats = settings.NoRepeats;
            passiveFlashCardDisplay.UseWeightings = settings.UseWeightings;
            // Settings hold whole seconds; for example, a SwitchInterval of 5 becomes a TimeSpan
            // of 00:00:05.
            passiveFlashCardDisplay.SwitchInterval = new TimeSpan(0, 0, settings.SwitchInterval);
            passiveFlashCardDisplay.TranslationDelay = new TimeSpan(0, 0, settings.DelayTranslation);
            if (passiveFlashCardDisplay.Game != null)
            {
                CultureDisplaySettings.GetIsolatedSettings(passiveFlashCardDisplay.Game.Culture).Update(passiveFlashCardDisplay);
            }
            Topmost = Settings.Default.KeepOnTop;
        }

        private void UpdateTitle()
        {
            // Both checks are needed because an imported deck gives a game with a null DeckSource.
            // Either one missing gives the plain title.
            if (passiveFlashCardDisplay.Game != null && DeckSource != null)
            {
                Title = string.Format("{0} [{1}] - LanguageCards Card Show", DeckSource.DisplayName, passiveFlashCardDisplay.Game.CultureDisplayName);
            }
            else
            {
                Title = "LanguageCards Card Show";
            }
        }

        private void passiveFlashCardDisplayWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Restore position
            Settings settings = Settings.Default;
            Left = settings.Left;
            Top = settings.Top;
            // Size is restored only when both stored values are positive, so unset settings keep
            // the XAML default of 400 by 200. Position is always restored.
            if (settings.Width > 0 && settings.Height > 0)
            {
                Width = settings.Width;
                Height = settings.Height;
            }
            // StartShow runs only when a game exists, because of short-circuiting. A missing game
            // and a deck with no cards both lead to Configure, and a cancelled configuration
            // closes the window.
            if (passiveFlashCardDisplay.Game == null || !StartShow())
            {
                // Hasn't had show configured. Configure now.
                if (!Configure())
                {
                    Close();
                    return;
                }
            }
            // Needed on the path where a command-line deck started directly; Configure already
            // updates the title itself.
            UpdateTitle();
        }

        private void keepOnTop_Click(object sender, RoutedEventArgs e)
        {
            // The item's IsChecked is also bound two-way to KeepOnTop, so the setting and Topmost
            // change together.
            Topmost = ((MenuItem)sender).IsChecked;
        }

        private void passiveFlashCardDisplay_Ended(object sender, EventArgs e)
        {
            // Restart stays visible once the run ends; previousCard_Click reads this visibility as
            // the ended marker.
            restart.Visibility = Visibility.Visible;
        }

        private void restart_Click(object sender, RoutedEventArgs e)
        {
            restart.Visibility = Visibility.Hidden;
            StartShow();
        }

        private void passiveFlashCardDisplayWindow_Closing(object sender, CancelEventArgs e)
        {
            // Save position
            Settings settings = Settings.Default;
            // Runs on every close, including the one after a cancelled first configuration. These
            // values are what Loaded restores on the next start.
            settings.Top = Top;
            settings.Left = Left;
            settings.Width = Width;
            settings.Height = Height;
            settings.Save();
        }

        private void about_Click(object sender, RoutedEventArgs e)
        {
            AboutDialog.ShowDialog(null, Properties.Resources.About, Settings.Default.KeepOnTop);
        }

        private void options_Click(object sender, RoutedEventArgs e)
        {
            ShowOptions();
        }

        private void saveShortcut_Click(object sender, RoutedEventArgs e)
        {
            // The menu item is enabled only for a non-null, non-temporary DeckSource, so
            // DeckSource can be dereferenced here. The shortcut starts this executable with
            // DeckSource.ToString() as its arguments, which initialization passes to
            // DeckSource.FromArguments on the next start.
            if (saveShortcutDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                IxdaLix.General.Shortcut.CreateShortcut(saveShortcutDialog.FileName,
                                       Components.GetFullPath(Components.CardShow),
                                       DeckSource.ToString(),
                                       Components.GetFullPath(Components.CardShow));
            }
        }

        private void viewUserGuide_Click(object sender, RoutedEventArgs e)
        {
            Components.OpenHtmlDocument(Components.UserGuide);
        }

        /// <summary>
        /// Handled on the preview pass, so F1 opens the guide whichever child has focus.
        /// </summary>
        private void passiveFlashCardDisplayWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                viewUserGuide_Click(this, new RoutedEventArgs());
                e.Handled = true;
            }
        }

        /// <summary>
        /// Translucency means only that the white border is hidden, letting the transparent window
        /// background show through. The getter reads the state back from that visibility.
        /// </summary>
        private bool UseTranslucentBackground
        {
            get { return cardDisplayBorder.Visibility == Visibility.Hidden; }
            set
            {
                if (value)
                {
                    cardDisplayBorder.Visibility = Visibility.Hidden;
                }
                else
                {
                    cardDisplayBorder.Visibility = Visibility.Visible;
                }
            }
        }

        private void passiveFlashCardDisplayWindow_SourceInitialized(object sender, EventArgs e)
        {
            // The window handle exists by this point. When glass is unsupported, the stored
            // preference is forced off before being applied, and the bound menu item then shows it
            // unchecked.
            if (!Glass.IsSupported)
            {
                Settings.Default.UseTranslucentBackground = false;
            }
            UseTranslucentBackground = Settings.Default.UseTranslucentBackground;
        }

        private void previousCard_Click(object sender, RoutedEventArgs e)
        {
            // After the run has ended, the first back press hides restart and replays the current
            // card instead of stepping back.
            if (restart.Visibility == Visibility.Visible)
            {
                restart.Visibility = Visibility.Hidden;
                passiveFlashCardDisplay.ShowCurrentCardAgain();
            }
            else
            {
                passiveFlashCardDisplay.PreviousCard();
            }
        }

        private void nextCard_Click(object sender, RoutedEventArgs e)
        {
            passiveFlashCardDisplay.NextCard();
        }

        /// <summary>
        /// Each arrow button is shown only when the display reports a card in that direction.
        /// </summary>
        private void passiveFlashCardDisplay_CardChanged(object sender, EventArgs e)
        {
            if (passiveFlashCardDisplay.HasPrevious)
            {
                previousCard.Visibility = Visibility.Visible;
            }
            else
            {
                previousCard.Visibility = Visibility.Hidden;
            }

            if (passiveFlashCardDisplay.HasNext)
            {
                nextCard.Visibility = Visibility.Visible;
            }
            else
            {
                nextCard.Visibility = Visibility.Hidden;
            }
        }

        private void useTranslucentBackground_Click(object sender, RoutedEventArgs e)
        {
            UseTranslucentBackground = ((MenuItem) sender).IsChecked;
        }

        private void passiveFlashCardDisplayWindow_GlassIsSupportedChanged(object sender, EventArgs e)
        {
            // Index 1 is the Translucent Background item in the XAML context menu, so reordering
            // the menu breaks this lookup. When glass becomes supported again, the item's checked
            // state is reapplied.
            var menu = (ContextMenu) Resources["contextMenu"];
            var menuItem = (MenuItem) menu.Items.GetItemAt(1);
            menuItem.IsEnabled = Glass.IsSupported;
            if (!Glass.IsSupported)
            {
                UseTranslucentBackground = false;
            }
            else
            {
                UseTranslucentBackground = menuItem.IsChecked;
            }
        }

        private DeckSource DeckSource
        {
            get
            {
                return deckSource;
            }
            set
            {
                deckSource = value;
                // A null source, such as one from an imported deck, counts as temporary, which
                // disables Save Shortcut.
                bool isTemp = deckSource == null || deckSource.IsTemporary;
                var menu = (ContextMenu) Resources["contextMenu"];
                foreach (object item in menu.Items)
                {
                    // The item is matched by name rather than position, and the loop stops at the
                    // first match.
                    if (item is MenuItem && ((MenuItem)item).Name == "saveShortcut")
                    {
                        ((MenuItem)item).IsEnabled = !isTemp;
                        break;
                    }
                }
            }
        }

        internal bool IsReady
        {
            get { return (bool)GetValue(IsReadyProperty); }
            set { SetValue(IsReadyProperty, value); }
        }

        /// <summary>
        /// Has no setter because its value comes only from the binding to IsReady.
        /// </summary>
        internal bool IsPreparing
        {
            get { return (bool)GetValue(IsPreparingProperty); }
        }
    }
}
