/*
 * Fills a text box with a machine translation of `TextToTranslate`, and the user can overwrite the
 * result. A change to `TextToTranslate` clears `Text` and restarts a one-shot timer. When
 * `TranslationDelay` milliseconds pass without another change, the timer moves to the UI thread
 * and calls `Translate`, which runs the service on a background thread and posts the result back
 * into `Text` and any bound source. Any change to `Text` stops the timer and marks the running
 * request cancelled, so a late result is dropped. A private state value chooses the cue banner
 * shown through `CueBannerService`.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using IxdaLix.Controls;
using System.Threading;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Data;
using System.Globalization;
using LanguageCards.Translation;

namespace LanguageCards.UI
{
    public class TranslateTextBox : TextBox
    {
        public TranslateTextBox()
        {
            // With `AutoReset` off, the timer fires once per `Start`. `WaitToTranslate` restarts
            // it on each change, so only the last change in a burst leads to a translation.
            translateTimer = new System.Timers.Timer(DefaultTranslationDelay);
            translateTimer.AutoReset = false;

            Loaded += delegate
            {
                // A property-changed callback does not run for a default value. So when
                // `AutoTranslate` is left at its default of true, the `Inactive` state and its cue
                // are entered here instead.
                if (AutoTranslate)
                    SetCurrentState(TranslateState.Inactive);
            };
            translateTimer.Elapsed += delegate
            {
                // `System.Timers.Timer` raises `Elapsed` on a thread-pool thread. `Translate`
                // reads dependency properties, and these may only be read on the dispatcher's
                // thread.
                Dispatcher.Invoke(new Action(delegate
                {
                    Translate();
                }));
            };
            TextChanged += delegate
            {
                // Any change to `Text`, typed or set by code, drops a pending or running
                // translation so that it cannot overwrite what is now there.
                if (IsLoaded)
                    AbortTranslation();
            };
        }

        /// <summary>
        /// This is in milliseconds. It is used both for the timer and as the default of
        /// `TranslationDelay`.
        /// </summary>
        public const int DefaultTranslationDelay = 1000;
        public bool AutoTranslate
        {
            get { return (bool)GetValue(AutoTranslateProperty); }
            set { SetValue(AutoTranslateProperty, value); }
        }
        public object TranslateCue
        {
            get { return GetValue(TranslateCueProperty); }
            set { SetValue(TranslateCueProperty, value); }
        }
        public object TranslatingCue
        {
            get { return GetValue(TranslatingCueProperty); }
            set { SetValue(TranslatingCueProperty, value); }
        }
        public CultureInfo FromLanguage
        {
            get { return (CultureInfo)GetValue(FromLanguageProperty); }
            set { SetValue(FromLanguageProperty, value); }
        }
        public CultureInfo ToLanguage
        {
            get { return (CultureInfo)GetValue(ToLanguageProperty); }
            set { SetValue(ToLanguageProperty, value); }
        }
        public string TextToTranslate
        {
            get { return (string)GetValue(TextToTranslateProperty); }
            set { SetValue(TextToTranslateProperty, value); }
        }
        public ITranslationService TranslationService
        {
            get { return (ITranslationService)GetValue(TranslationServiceProperty); }
            set { SetValue(TranslationServiceProperty, value); }
        }
        public int TranslationDelay
        {
            get { return (int)GetValue(TranslationDelayProperty); }
            set { SetValue(TranslationDelayProperty, value); }
        }

        public static readonly DependencyProperty AutoTranslateProperty =
            DependencyProperty.Register("AutoTranslate", typeof(bool), typeof(TranslateTextBox),
            new UIPropertyMetadata(true, AutoTranslatePropertyChanged));

        private static void AutoTranslatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TranslateTextBox textBox = (TranslateTextBox)d;
            bool autoTranslate = (bool)e.NewValue;

            // Turning auto-translation on only shows the cue. Nothing is translated until
            // `TextToTranslate` next changes.
            if (autoTranslate)
            {
                textBox.SetCurrentState(TranslateState.Inactive);
            }
            else
            {
                textBox.AbortTranslation();
                textBox.SetCurrentState(TranslateState.Off);
            }
        }
        public static readonly DependencyProperty TranslateCueProperty =
            DependencyProperty.Register("TranslateCue", typeof(object), typeof(TranslateTextBox),
            new UIPropertyMetadata("Auto-translated", TranslateCuePropertyChanged));

        private static void TranslateCuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TranslateTextBox textBox = (TranslateTextBox)d;

            // The new cue is applied now only if it is the one on show. Otherwise
            // `SetCurrentState` reads the property when `Inactive` is next entered.
            if (textBox.CurrentState == TranslateState.Inactive)
                CueBannerService.SetCueBanner(textBox, e.NewValue);
        }

        public static readonly DependencyProperty TranslatingCueProperty =
            DependencyProperty.Register("TranslatingCue", typeof(object), typeof(TranslateTextBox),
            new UIPropertyMetadata("Translating...", TranslatingCuePropertyChanged));
        private static void TranslatingCuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TranslateTextBox textBox = (TranslateTextBox)d;

            if (textBox.CurrentState == TranslateState.Translating)
                CueBannerService.SetCueBanner(textBox, e.NewValue);
        }

        public static readonly DependencyProperty FromLanguageProperty =
            DependencyProperty.Register("FromLanguage", typeof(CultureInfo), typeof(TranslateTextBox),
            new UIPropertyMetadata(null));
        public static readonly DependencyProperty ToLanguageProperty =
            DependencyProperty.Register("ToLanguage", typeof(CultureInfo), typeof(TranslateTextBox),
            new UIPropertyMetadata(null));
        public static readonly DependencyProperty TextToTranslateProperty =
            DependencyProperty.Register("TextToTranslate", typeof(string), typeof(TranslateTextBox),
            new UIPropertyMetadata(null, TextToTranslatePropertyChanged));
        private static void TextToTranslatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TranslateTextBox textBox = (TranslateTextBox)d;

            // Before the control is loaded, a new `TextToTranslate` starts nothing. The `Loaded`
            // handler only sets the cue.
            if (textBox.AutoTranslate && textBox.IsLoaded)
            {
                // `Text` is cleared before the timer starts. The clear raises `TextChanged`, whose
                // handler calls `AbortTranslation`, which would otherwise stop the timer that had
                // just started.
                textBox.Text = null;
                textBox.UpdateTextBinding();
                textBox.WaitToTranslate();
            }
        }

        public static readonly DependencyProperty TranslationServiceProperty =
            DependencyProperty.Register("TranslationService", typeof(ITranslationService), typeof(TranslateTextBox),
            new UIPropertyMetadata(null));
        public static readonly DependencyProperty TranslationDelayProperty =
            DependencyProperty.Register("TranslationDelay", typeof(int), typeof(TranslateTextBox),
            new UIPropertyMetadata(DefaultTranslationDelay, TranslationDelayPropertyChanged));

        private static void TranslationDelayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TranslateTextBox textBox = (TranslateTextBox)d;
            int delay = (int)e.NewValue;
            // The constructor builds the timer with `DefaultTranslationDelay` because this
            // callback does not run for the default value.
            textBox.translateTimer.Interval = delay;
        }

        #region Helper Types
        /// <summary>
        /// `Off` means auto-translation is disabled and there is no banner. `Inactive` is idle and
        /// shows `TranslateCue`. The other three states show the progress, an empty result, or a
        /// failure.
        /// </summary>
        private enum TranslateState
        {
            Off,
            Inactive,
            Translating,
            NoTranslationFound,
            Error
        }
        /// <summary>
        /// This is a snapshot of one request, taken on the UI thread, because the worker thread
        /// cannot read this control's dependency properties. Each run gets a new instance, so its
        /// `Cancelled` flag belongs to that run alone.
        /// </summary>
        private class TranslationWorkerArguments
        {
            public TranslationWorkerArguments(ITranslationService translationService, string textToTranslate,
                CultureInfo fromLanguage, CultureInfo toLanguage)
            {
                TranslationService = translationService;
                TextToTranslate = textToTranslate;
                FromLanguage = fromLanguage;
                ToLanguage = toLanguage;
            }

            public ITranslationService TranslationService { get; private set; }
            public string TextToTranslate { get; private set; }
            public CultureInfo FromLanguage { get; private set; }
            public CultureInfo ToLanguage { get; private set; }

            public string Result { get; private set; }
            /// <summary>
            /// `Cancelled` is set from the UI thread by `AbortTranslation`. It is read by the
            /// worker and by the callbacks the worker posts.
            /// </summary>
            public bool Cancelled { get; set; }

            public void Translate()
            {
                Result = TranslationService.Translate(TextToTranslate, FromLanguage,
                    ToLanguage);
            }
        }
        #endregion
        #region Properties and Fields
        System.Timers.Timer translateTimer;

        TranslationWorkerArguments currentWorkerArguments;

        TranslateState currentState = TranslateState.Off;
        private TranslateState CurrentState { get { return currentState; } }
        Exception currentException;

        private void SetCurrentState(TranslateState state, Exception exception = null)
        {
            // Only a real change of state updates the banner and the stored exception.
            if (state != CurrentState)
            {
                switch (state)
                {
                    case TranslateState.Off:
                        CueBannerService.SetCueBanner(this, null);
                        break;
                    case TranslateState.Inactive:
                        CueBannerService.SetCueBanner(this, this.TranslateCue);
                        break;
                    case TranslateState.Translating:
                        CueBannerService.SetCueBanner(this, TranslatingCue);
                        break;
                    case TranslateState.NoTranslationFound:
                        CueBannerService.SetCueBanner(this, "No translation found");
                        break;
                    case TranslateState.Error:
                        if (exception != null)
                            CueBannerService.SetCueBanner(this, string.Format("Error: {0}", exception.Message));
                        else
                            CueBannerService.SetCueBanner(this, "Error");
                        break;
                }

                currentState = state;
                currentException = exception;
            }
        }
        #endregion
        #region Methods
        public void Translate()
        {
            // The timed path starts the timer only when these three values are set. A direct call
            // without them throws.
            if (TranslationService == null)
                throw new InvalidOperationException("No translation service set.");
            if (FromLanguage == null)
                throw new InvalidOperationException("No from language set.");
            if (ToLanguage == null)
                throw new InvalidOperationException("No to language set.");

            // A null or empty `TextToTranslate` starts nothing and leaves the state as it is.
            if (!string.IsNullOrEmpty(TextToTranslate))
            {
                // This flags any earlier request, so its result is discarded even if it finishes
                // after this one starts.
                AbortTranslation();
                SetCurrentState(TranslateState.Translating);
                Thread translationWorkerThread = new Thread(WorkerThreadStart);
                // As a background thread, it does not keep the process alive on exit.
                translationWorkerThread.IsBackground = true;
                translationWorkerThread.Priority = ThreadPriority.BelowNormal;

                currentWorkerArguments = new TranslationWorkerArguments(TranslationService,
                    TextToTranslate, FromLanguage, ToLanguage);
                translationWorkerThread.Start(currentWorkerArguments);
            }
        }
        private void WorkerThreadStart(object obj)
        {
            TranslationWorkerArguments arguments = (TranslationWorkerArguments)obj;

            Exception exception = null;
            try
            {
                // Exceptions from the service are caught and passed to the UI thread. If one were
                // left unhandled on this thread, it would end the process.
                arguments.Translate();
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            // A cancelled run posts nothing back.
            if (!arguments.Cancelled)
            {
                if (exception == null)
                    this.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        // Checked again here, on the thread that cancels: the text may have
                        // been edited since the check above.
                        if (arguments.Cancelled)
                            return;
                        // Setting `Text` raises `TextChanged`, which flags this already finished
                        // request as cancelled. The lines below no longer check it.
                        this.Text = arguments.Result;
                        UpdateTextBinding();
                        // A null or empty result counts as no translation found.
                        if (!string.IsNullOrEmpty(this.Text))
                            SetCurrentState(TranslateState.Inactive);
                        else
                            SetCurrentState(TranslateState.NoTranslationFound);
                    }));
                else
                    this.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        if (!arguments.Cancelled)
                            SetCurrentState(TranslateState.Error, exception);
                    }));
            }
        }
        private void UpdateTextBinding()
        {
            // By default, a `TextBox`'s `Text` updates its source on lost focus. A value set from
            // code is therefore pushed to the source here so that it arrives at once.
            if (BindingOperations.IsDataBound(this, TextBox.TextProperty))
            {
                Binding binding = BindingOperations.GetBinding(this, TextBox.TextProperty);
                // A text box's Text binds two-way by default.
                if (binding.Mode == BindingMode.TwoWay || binding.Mode == BindingMode.OneWayToSource || binding.Mode == BindingMode.Default)
                {
                    BindingExpressionBase bindingExpression = BindingOperations.GetBindingExpressionBase(this, TextBox.TextProperty);
                    bindingExpression.UpdateSource();
                }
            }
        }
        private void WaitToTranslate()
        {
            AbortTranslation();

            // The timer is started only when a translation could actually run. Otherwise the state
            // is left as it is.
            if (AutoTranslate && !string.IsNullOrEmpty(TextToTranslate) && TranslationService != null
                && FromLanguage != null && ToLanguage != null)
            {
                // This restarts the countdown, so the delay is measured from the last change.
                // Example: with 1000 ms, changes at 0 ms and 600 ms translate at 1600 ms, and only
                // once.
                translateTimer.Stop();
                translateTimer.Start();
            }
        }
        private void AbortTranslation()
        {
            // Stopping the timer drops a translation that has not started yet. A running worker
            // thread is not stopped, only flagged, so its result is discarded when it returns.
            translateTimer.Stop();
            if (currentWorkerArguments != null)
                currentWorkerArguments.Cancelled = true;
        }
        #endregion
    }
}
