using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using IxdaLix.General;

namespace LanguageCards.UI
{
    /// <summary>
    /// User control to speak some text.  
    /// </summary>
    /// <remarks>
    /// <para>
    /// When AutoSpeak is true, the text is automatically spoken when it changes. When
    /// AutoSpeak is false, the text is only spoken on request, for example from the
    /// menu's Speak Once item. Clicking the speech bar's button toggles AutoSpeak, and
    /// hovering over the button opens a menu for choosing the voice.
    /// </para>
    /// <para>
    /// The speech bar only speaks the text automatically when the speech bar has been
    /// loaded and is visible.
    /// </para>
    /// </remarks>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = @"IxdaLix.General.Speech is a shared object, and there is no specified place in this class where it's disposed.")]
    public partial class SpeechBar : UserControl
    {
        public SpeechBar()
        {
            InitializeComponent();
        }

        #region Public events

        /// <summary>
        /// Called immediately before text is spoken.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This is raised once in response to the Speak once menu item being clicked.
        /// Handlers of this event can adjust the text by changing SpeakingEventArgs.TextToSpeak.
        /// </para>
        /// </remarks>
        public event EventHandler<SpeakingEventArgs> SpeakingOnce
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_SpeakingOnce += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_SpeakingOnce -= value;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The voice that this speech bar uses.
        /// </summary>
        public VoiceInfo CurrentVoice
        {
            get { return (VoiceInfo)GetValue(CurrentVoiceProperty); }
            set { SetValue(CurrentVoiceProperty, value); }
        }

        /// <summary>
        /// Re-speaks the text when the voice changes.
        /// </summary>
        public static readonly DependencyProperty CurrentVoiceProperty =
            DependencyProperty.Register("CurrentVoice", typeof(VoiceInfo), typeof(SpeechBar),
            new UIPropertyMetadata(null, new PropertyChangedCallback(CurrentVoicePropertyChanged)));

        private static void CurrentVoicePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpeechBar sender = (SpeechBar)d;
            VoiceInfo value = (VoiceInfo)e.NewValue;
            if (value != null && sender.ShouldWaitToSpeak)
                sender.WaitToSpeak(sender.TextToSpeak);
            else
                sender.AbortWaitToSpeak();
        }

        /// <summary>
        /// If true, the text is spoken automatically when it changes.
        /// </summary>
        public bool AutoSpeak
        {
            get { return (bool)GetValue(AutoSpeakProperty); }
            set { SetValue(AutoSpeakProperty, value); }
        }

        /// <summary>
        /// Enables auto-speak.
        /// </summary>
        public static readonly DependencyProperty AutoSpeakProperty =
            DependencyProperty.Register("AutoSpeak", typeof(bool), typeof(SpeechBar),
            new UIPropertyMetadata(false, new PropertyChangedCallback(AutoSpeakPropertyChanged)));

        private static void AutoSpeakPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpeechBar sender = (SpeechBar)d;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            if (newValue != oldValue)
            {
                MenuItem enable = (MenuItem)sender.Menu.FindName("enable");
                Image enableImage = (Image)enable.Icon;
                MenuItem speakOnce = (MenuItem)sender.Menu.FindName("speakOnce");
                if (newValue)
                {
                    sender.speechButtonImage.Source = (BitmapImage)sender.TryFindResource("soundImage");
                    enable.Header = "Disable Auto-Speak";
                    enableImage.Source = (BitmapImage)sender.TryFindResource("soundMuteImage");
                    speakOnce.Header = "Speak Again";
                    if (sender.IsVisible && sender.SpeakWhenAutoSpeakChanged && !String.IsNullOrEmpty(sender.TextToSpeak))
                        sender.Speak(sender.TextToSpeak);
                }
                else
                {
                    sender.speechButtonImage.Source = (BitmapImage)sender.TryFindResource("soundMuteImage");
                    enable.Header = "Enable Auto-Speak";
                    enableImage.Source = (BitmapImage)sender.TryFindResource("soundImage");
                    speakOnce.Header = "Speak Once";
                    sender.AbortWaitToSpeak();
                }
                sender.HideMenu();
            }
        }

        /// <summary>
        /// The text to speak.
        /// </summary>
        public string TextToSpeak
        {
            get { return (string)GetValue(TextToSpeakProperty); }
            set { SetValue(TextToSpeakProperty, value); }
        }

        /// <summary>
        /// The text to speak.
        /// </summary>
        public static readonly DependencyProperty TextToSpeakProperty =
            DependencyProperty.Register("TextToSpeak", typeof(string), typeof(SpeechBar),
            new UIPropertyMetadata(null, new PropertyChangedCallback(TextToSpeakPropertyChanged)));

        private static void TextToSpeakPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpeechBar sender = (SpeechBar)d;
            string value = (string)e.NewValue;
            if (sender.ShouldWaitToSpeak && sender.AutoSpeakMode == AutoSpeakMode.AfterTextToSpeakChanged)
                sender.WaitToSpeak(value);
            else
                sender.AbortWaitToSpeak();
        }

        /// <summary>
        /// If true, the text is spoken when AutoSpeak changes from false to true. 
        /// </summary>
        public bool SpeakWhenAutoSpeakChanged
        {
            get { return (bool)GetValue(SpeakWhenAutoSpeakChangedProperty); }
            set { SetValue(SpeakWhenAutoSpeakChangedProperty, value); }
        }

        /// <summary>
        /// If true, the text is spoken when AutoSpeak changes from false to true. The default value is true.
        /// </summary>
        public static readonly DependencyProperty SpeakWhenAutoSpeakChangedProperty =
            DependencyProperty.Register("SpeakWhenAutoSpeakChanged", typeof(bool), typeof(SpeechBar),
            new UIPropertyMetadata(true));

        /// <summary>
        /// How and when the text is spoken.
        /// </summary>
        public AutoSpeakMode AutoSpeakMode
        {
            get { return (AutoSpeakMode)GetValue(AutoSpeakModeProperty); }
            set { SetValue(AutoSpeakModeProperty, value); }
        }

        /// <summary>
        /// How and when the text is spoken.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The default value is AfterTextToSpeakChanged.
        /// </para>
        /// </remarks>
        public static readonly DependencyProperty AutoSpeakModeProperty =
            DependencyProperty.Register("AutoSpeakMode", typeof(AutoSpeakMode), typeof(SpeechBar),
            new UIPropertyMetadata(AutoSpeakMode.AfterTextToSpeakChanged));

        /// <summary>
        /// When to speak.
        /// </summary>
        public SpeakCueOption SpeakCueOption
        {
            get { return (SpeakCueOption)GetValue(SpeakCueOptionProperty); }
            set { SetValue(SpeakCueOptionProperty, value); }
        }

        /// <summary>
        /// When to speak. 
        /// </summary>
        /// <remarks>
        /// <para>
        /// The default value is AtSpeakCueEnd.
        /// </para>
        /// </remarks>
        public static readonly DependencyProperty SpeakCueOptionProperty =
            DependencyProperty.Register("SpeakCueOption", typeof(SpeakCueOption), typeof(SpeechBar),
            new UIPropertyMetadata(SpeakCueOption.AtSpeakCueEnd));

        /// <summary>
        /// Which speech provider to use to acquire Speech instances.
        /// </summary>
        public ISpeechProvider SpeechProvider
        {
            get { return (ISpeechProvider)GetValue(SpeechProviderProperty); }
            set { SetValue(SpeechProviderProperty, value); }
        }

        /// <summary>
        /// Which speech provider to use to acquire Speech instances.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The default value is DefaultSpeechProvider.Instance.
        /// </para>
        /// </remarks>
        public static readonly DependencyProperty SpeechProviderProperty =
            DependencyProperty.Register("SpeechProvider", typeof(ISpeechProvider), typeof(SpeechBar),
            new UIPropertyMetadata(DefaultSpeechProvider.Instance, new PropertyChangedCallback(SpeechProviderPropertyChanged)),
            new ValidateValueCallback(value => value != null));

        private static void SpeechProviderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var speechBar = (SpeechBar)d;
            var oldValue = (ISpeechProvider)e.OldValue;
            if (speechBar.speech != null)
            {
                oldValue.ReleaseSpeech(speechBar.speech);
                speechBar.speech = null;
            }
        }

        /// <summary>
        /// The delay, in milliseconds, that occurs automatically before the text is spoken. 
        /// </summary>
        public int AutoSpeakDelay
        {
            get { return (int)GetValue(AutoSpeakDelayProperty); }
            set { SetValue(AutoSpeakDelayProperty, value); }
        }

        /// <summary>
        /// The delay, in milliseconds, that occurs automatically before the text is spoken.
        /// </summary>
        public static readonly DependencyProperty AutoSpeakDelayProperty =
            DependencyProperty.Register("AutoSpeakDelay", typeof(int), typeof(SpeechBar),
            new UIPropertyMetadata(0, new PropertyChangedCallback(AutoSpeakDelayPropertyChanged)),
            new ValidateValueCallback(value => (int)value >= 0));

        private static void AutoSpeakDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var speechBar = (SpeechBar)d;
            var value = (int)e.NewValue;
            // A timer takes no zero interval, so no delay speaks after 1 ms.
            speechBar.speechTimer.Interval = Math.Max(value, 1);
        }

        #endregion

        #region Private properties

        private IxdaLix.General.Speech Speech
        {
            get
            {
                if (speech == null || !speech.Voice.Equals(CurrentVoice))
                {
                    if (speech != null)
                    {
                        SpeechProvider.ReleaseSpeech(speech);
                        speech = null;
                    }
                    speech = SpeechProvider.AcquireSpeech(CurrentVoice);
                }
                return speech;
            }
        }

        private Storyboard SpeakingStoryboard
        {
            get { return (Storyboard)TryFindResource("speakingStoryboard"); }
        }

        private ContextMenu Menu
        {
            get { return (ContextMenu)speechButton.TryFindResource("menu"); }
        }

        #endregion

        #region Private methods

        private void ShowMenu(UIElement target)
        {
            if (!menuOpened)
            {
                for (var i = 0; i < Menu.Items.Count; i++)
                {
                    Control item = (Control)Menu.Items[i];
                    VoiceInfo voiceInfo = (VoiceInfo)item.Tag;
                    if (voiceInfo != null)
                        ((MenuItem)item).IsChecked = (voiceInfo == CurrentVoice);
                }
                Menu.PlacementTarget = target;
                Menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                Menu.IsOpen = true;
                menuOpened = true;
            }
        }

        private void HideMenu()
        {
            Menu.IsOpen = false;
            menuOpened = false;
        }

        #endregion

        #region EventHandlers

        private void speechButton_Click(object sender, RoutedEventArgs e)
        {
            AutoSpeak = !AutoSpeak;
        }

        private void speechButton_MouseEnter(object sender, MouseEventArgs e)
        {
            menuOpenedByFocus = false;
            menuOpenTimer.Start();
        }

        private void speechBar_Initialized(object sender, EventArgs e)
        {
            NameScope.SetNameScope(Menu, new NameScope());
            foreach (Control item in Menu.Items)
            {
                if (!String.IsNullOrEmpty(item.Name))
                    Menu.RegisterName(item.Name, item);
            }
            menuOpenTimer.Elapsed += new ElapsedEventHandler(menuOpenTimer_Elapsed);
            speechTimer.Elapsed += new ElapsedEventHandler(speechTimer_Elapsed);
            Dispatcher.ShutdownStarted += new EventHandler(Dispatcher_ShutdownStarted);
        }

        private void speechTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AbortWaitToSpeak may clear the text after the timer has already elapsed.
            string pendingText = textToSpeak;
            if (!String.IsNullOrEmpty(pendingText))
                Speak(pendingText);
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (speech != null)
            {
                SpeechProvider.ReleaseSpeech(speech);
                speech = null;
            }
        }

        private void speechBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again each time the bar is shown anew; the voices are listed once.
            foreach (Control item in Menu.Items)
                if (item.Tag is VoiceInfo)
                    return;
            var insertionIndex = Menu.Items.Count;
            bool installedVoiceFound = false;
            foreach (var installedVoice in IxdaLix.General.Speech.GetInstalledVoices(null))
            {
                if (CurrentVoice == null)
                    CurrentVoice = installedVoice;
                MenuItem voiceMenuItem = new MenuItem();
                voiceMenuItem.Header = installedVoice.Name;
                voiceMenuItem.Tag = installedVoice;
                voiceMenuItem.Click += new RoutedEventHandler(voiceMenuItem_Click);
                Menu.Items.Insert(insertionIndex, voiceMenuItem);
                insertionIndex++;
                installedVoiceFound = true;
            }
            if (!installedVoiceFound)
                IsEnabled = false;
        }

        private void menuOpenTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!menuOpenedByFocus || gotFocus)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    ShowMenu(speechButton);
                }));
            }
        }

        private void voiceMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem voiceMenuItem = (MenuItem)sender;
            CurrentVoice = (VoiceInfo)voiceMenuItem.Tag;
        }

        private void enable_Click(object sender, RoutedEventArgs e)
        {
            AutoSpeak = !AutoSpeak;
        }

        private void menu_Closed(object sender, RoutedEventArgs e)
        {
            menuOpened = false;
        }

        private void speakOnce_Click(object sender, RoutedEventArgs e)
        {
            string text = TextToSpeak;
            if (m_SpeakingOnce != null)
            {
                SpeakingEventArgs args = new SpeakingEventArgs();
                args.TextToSpeak = text;
                m_SpeakingOnce(this, args);
                text = args.TextToSpeak;
            }
            if (!String.IsNullOrEmpty(text))
                Speak(text);
        }

        #endregion

        #region Public methods

        /// <summary> Speaks the specified text using the CurrentVoice and SpeakCueOption. </summary>
        /// <requires>
        /// <para>textToSpeak is not null.</para>
        /// </requires>
        /// <remarks>
        /// <para>
        /// To speak once, without setting the AutoSpeak property, call this method with the text.
        /// </para>
        /// </remarks>
        public void Speak(string textToSpeak)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Cursor = Cursors.Wait;
                SpeakingStoryboard.Begin(speechButton, true);
                try
                {
                    Speech.Speak(textToSpeak, SpeakCueOption, Speech_SpeakCompleted);
                }
                finally
                {
                    Cursor = null;
                }
            }));
        }

        private void Speech_SpeakCompleted(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                SpeakingStoryboard.Remove(speechButton);
            }));
        }
        #endregion

        #region Private fields

        private System.Timers.Timer menuOpenTimer = new System.Timers.Timer(MenuPopupDelay) { AutoReset = false };
        private System.Timers.Timer speechTimer = new System.Timers.Timer() { AutoReset = false };
        private const int MenuPopupDelay = 600;
        private volatile string textToSpeak = null;
        private bool menuOpened = false;
        private bool menuOpenedByFocus = false;
        private bool gotFocus = false;
        private IxdaLix.General.Speech speech;
        private EventHandler<SpeakingEventArgs> m_SpeakingOnce;

        #endregion

        private void menu_MouseMove(object sender, MouseEventArgs e)
        {
            if (!menuOpenedByFocus)
            {
                var buttonMousePosition = Mouse.GetPosition(speechButton);
                var menuMousePosition = Mouse.GetPosition(Menu);
                bool buttonMouseHit = (buttonMousePosition.X >= 0 && buttonMousePosition.Y >= 0 && buttonMousePosition.X <= speechButton.ActualWidth && buttonMousePosition.Y <= speechButton.ActualHeight);
                bool menuMouseHit = (menuMousePosition.X >= 0 && menuMousePosition.Y >= 0 && menuMousePosition.X <= Menu.ActualWidth && menuMousePosition.Y <= Menu.ActualHeight);
                if (!buttonMouseHit && !menuMouseHit)
                    HideMenu();
            }
        }

        private void speechButton_MouseLeave(object sender, MouseEventArgs e)
        {
            menuOpenTimer.Stop();
        }

        private bool ShouldWaitToSpeak
        {
            get
            {
                return (IsVisible && IsLoaded && AutoSpeak && !String.IsNullOrEmpty(TextToSpeak));
            }
        }

        private void WaitToSpeak(string textToSpeak)
        {
            this.textToSpeak = textToSpeak;
            speechTimer.Start();
        }

        private void AbortWaitToSpeak()
        {
            speechTimer.Stop();
            textToSpeak = null;
        }

        private void speechButton_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!gotFocus)
            {
                gotFocus = true;
                menuOpenedByFocus = true;
                menuOpenTimer.Start();
            }
        }

        private void speechButton_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!Menu.IsOpen)
                gotFocus = false;
        }
    }

    /// <summary>
    /// How and when the speech bar speaks its text automatically.
    /// </summary>
    public enum AutoSpeakMode
    {
        /// <summary>
        /// The text is spoken after the speech delay each time TextToSpeak changes.
        /// </summary>
        AfterTextToSpeakChanged
    }

    /// <summary>
    /// Event arguments for the speech bar SpeakingOnce event.
    /// </summary>
    /// <seealso cref="SpeechBar.SpeakingOnce"/>
    public class SpeakingEventArgs : EventArgs
    {
        /// <summary>
        /// The text being spoken.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The default value is SpeechBar.TextToSpeak.
        /// </para>
        /// <para>
        /// By setting this to a new value, event handlers can change the text that's spoken.
        /// </para>
        /// </remarks>
        public string TextToSpeak { get; set; }
    }
}
