/*
 * Plays text through System.Speech synthesizers, one per instance, while all instances share a
 * static registry, a static queue of pending texts and one background worker thread. Speak wraps
 * each text in a TextToSpeak item, may cancel earlier queued items and start the new one at once,
 * and then adds it to the shared queue. The worker polls every 200 ms and, when no instance is
 * speaking, takes the next item that has not been stopped and speaks it. Each item stops itself
 * when its own prompt completes, and stopping raises the caller's finished callback once, guarded
 * by its Stopped flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Speech.Synthesis;
using System.Threading;

// ReSharper disable once CheckNamespace
namespace IxdaLix.General {
    /// <summary>
    /// Represents a set-up for text-to-speech functionality.
    /// </summary>
    public class Speech : IDisposable {
        /// <summary>
        /// Every live instance. The worker reads it through IsAnySpeaking so that it waits until
        /// all synthesizers are idle.
        /// </summary>
        private static readonly List<Speech> allSpeeches = new List<Speech>();
        /// <summary>
        /// One worker shared by all instances. The first constructor creates it, and it is cleared
        /// when the last instance is disposed.
        /// </summary>
        private static Thread queueThread;
        /// <summary>
        /// Holds items from every instance and is guarded by locking the queue itself.
        /// </summary>
        private static readonly Queue<TextToSpeak> textToSpeakQueue = new Queue<TextToSpeak>();
        /// <summary>
        /// The per-instance engine. It is set to null on Dispose, which is how Speak,
        /// PrepareSynthesizer and Prepare detect disposal.
        /// </summary>
        private SpeechSynthesizer synthesizer = new SpeechSynthesizer();
        
        /// <exception cref="ArgumentNullException"><paramref name="voice"/> is null.</exception>
        public Speech(VoiceInfo voice) {
            if (voice == null)
                throw new ArgumentNullException("voice");
            Voice = voice;
            lock (allSpeeches)
                allSpeeches.Add(this);
            // Only the first instance starts the worker. Because it is a background thread, it
            // does not keep the process running.
            if (queueThread == null) {
                queueThread = new Thread(QueueThreadStart) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
                queueThread.Start();
            }
        }
        ~Speech() {
            Dispose();
        }
        public void Dispose() {
            lock (allSpeeches)
                allSpeeches.Remove(this);
            if (synthesizer != null) {
                synthesizer.Dispose();
                synthesizer = null;
            }
            // Once no instance remains, the worker is stopped and cleared, so a later constructor
            // starts a fresh one.
            if (allSpeeches.Count == 0 && queueThread != null) {
                queueThread.Abort();
                queueThread = null;
            }
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// (Thread-safe)
        /// Gets or sets a <see cref="VoiceInfo"/> instance specifying the voice to use for <see cref="Speak(string)"/>.
        /// </summary>
        public VoiceInfo Voice {
            get {
                return voice;
            }
            protected set {
                // Setting a different voice clears Prepared. Prepare sets it again once the
                // synthesizer has selected that voice.
                if (voice != value) {
                    voice = value;
                    Prepared = false; // so we know to refresh the property's value /again/
                }
            }
        }
        private VoiceInfo voice;
        /// <summary>
        /// (Thread-safe)
        /// Gets a value indicating whether <see cref="Speak(string)"/> has been called before with the current <see cref="Voice"/>.
        /// </summary>
        public bool Prepared { get; private set; }
        /// <summary>
        /// (Thread-safe)
        /// Adds text to a pool of texts to be converted to speech, which can be done so concurrently. The text is sent to the text-to-speech
        /// engine with <see cref="Voice"/>.
        /// </summary>
        public void Speak(string textToSpeak, SpeakCueOption cueOption, EventHandler speakFinished) {
            if (synthesizer == null)
                throw new ObjectDisposedException("Speech");
            var textToSpeakObject = new TextToSpeak(textToSpeak, this, speakFinished);
            // MainThreadOnly is a flag combined with one of the three modes, so it is split off
            // here and the switch sees only the mode. For example, Override | MainThreadOnly
            // switches on Override and speaks on the calling thread.
            var cueMode = cueOption & ~SpeakCueOption.MainThreadOnly;
            bool mainThreadOnly = (cueOption & SpeakCueOption.MainThreadOnly) != 0;
            switch (cueMode) {
                case SpeakCueOption.Overlap:
                case SpeakCueOption.Override:
                    // Overlap cancels only this instance's queued items, so other instances keep
                    // talking over it. Override cancels the queued items of every instance.
                    StopQueued(cueMode == SpeakCueOption.Overlap);
                    if (mainThreadOnly)
                        textToSpeakObject.SpeakNow();
                    else
                        ThreadPool.QueueUserWorkItem(state => {
                            // TryEnter skips speaking if another thread already holds this item,
                            // rather than blocking a pool thread.
                            if (Monitor.TryEnter(textToSpeakObject))
                                try {
                                    textToSpeakObject.SpeakNow();
                                }
                                finally {
                                    Monitor.Exit(textToSpeakObject);
                                }
                        });
                    break;
                case SpeakCueOption.Enqueue:
                    // Enqueue also cancels this instance's earlier queued items, then leaves the
                    // new one for the worker.
                    StopQueued(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("cueOption");
            }
            // The item is queued in every mode, so StopQueued can still reach and cancel it. The
            // worker skips items already marked Stopped.
            lock (textToSpeakQueue)
                textToSpeakQueue.Enqueue(textToSpeakObject);
        }
        /// <summary>
        /// Simply calls <see cref="Speak(string,SpeakCueOption,EventHandler)"/> with <see cref="SpeakCueOption.Overlap"/>.
        /// </summary>
        public void Speak(string textToSpeak) {
            Speak(textToSpeak, SpeakCueOption.Overlap, null);
        }
        /// <summary>
        /// Items locked by another thread, such as one the worker is inside SpeakNow for, are
        /// passed over rather than waited for. Each item stopped here raises its finished callback,
        /// even if it was never spoken.
        /// </summary>
        private void StopQueued(bool thisSpeechOnly) {
            lock (textToSpeakQueue)
                foreach (var queuedItem in textToSpeakQueue)
                    if (!thisSpeechOnly || queuedItem.Speech == this)
                        if (Monitor.TryEnter(queuedItem))
                            try {
                                queuedItem.Stop();
                            }
                            finally {
                                Monitor.Exit(queuedItem);
                            }
        }
        /// <summary>
        /// Returns null when disposed or when no voice is set, which makes SpeakNow do nothing. The
        /// handler is attached to the per-instance synthesizer that all its items share, so every
        /// attached item receives every completion event.
        /// </summary>
        private SpeechSynthesizer PrepareSynthesizer(EventHandler<SpeakCompletedEventArgs> completedHandler) {
            if (this.synthesizer != null && Voice != null) {
                Prepare();
                var synthesizer = this.synthesizer;
                if (completedHandler != null)
                    synthesizer.SpeakCompleted += completedHandler;
                return synthesizer;
            }
            else
                return null;
        }
        /// <summary>
        /// Detaches the handler that PrepareSynthesizer attached. TextToSpeak.Stop calls it.
        /// </summary>
        private void ReleaseSynthesizer(EventHandler<SpeakCompletedEventArgs> completedHandler) {
            synthesizer.SpeakCompleted -= completedHandler;
        }
        public void Prepare() {
            if (this.synthesizer != null && Voice != null) {
                // Comparing by Id avoids reselecting the same voice on every call. The selection
                // itself is made by name.
                if (synthesizer.Voice == null || synthesizer.Voice.Id != Voice.Id)
                    synthesizer.SelectVoice(Voice.Name);
                Prepared = true;
            }
        }
        /// <summary>
        /// (Thread-safe)
        /// Gets a Boolean value indicating whether the represented speech synthesizer is busy pronouncing text.
        /// </summary>
        public bool IsSpeaking {
            get {
                // Any state other than Ready, such as Speaking or Paused, counts as busy.
                return synthesizer.State != SynthesizerState.Ready;
            }
        }
        /// <summary>
        /// (Thread-safe)
        /// Gets a Boolean value indicating whether any <see cref="Speech"/> instance is busy pronouncing text.
        /// </summary>
        public static bool IsAnySpeaking {
            get {
                lock (allSpeeches)
                    return allSpeeches.FirstOrDefault(speech => speech.IsSpeaking) != null;
            }
        }
        /// <summary>
        /// Polls instead of waiting on a signal. Each pass sleeps 200 ms, so a queued item starts
        /// up to about that long after all synthesizers fall idle.
        /// </summary>
        private static void QueueThreadStart() {
            while (true) {
                if (!IsAnySpeaking) {
                    TextToSpeak queuedItem = null;
                    // Dequeues until it finds an item not yet stopped and drops the stopped ones.
                    // With [A stopped, B, C], A and B are removed, B is chosen, and C waits for a
                    // later pass.
                    lock (textToSpeakQueue)
                        while (textToSpeakQueue.Count > 0 && (queuedItem == null || queuedItem.Stopped))
                            queuedItem = textToSpeakQueue.Dequeue();
                    if (queuedItem != null && Monitor.TryEnter(queuedItem))
                        try {
                            // Re-checked under the item's lock, because the item may have been
                            // stopped between the dequeue above and taking the lock.
                            if (!queuedItem.Stopped)
                                queuedItem.SpeakNow();
                        }
                        finally {
                            Monitor.Exit(queuedItem);
                        }
                }
                Thread.Sleep(200);
            }
        }
        /// <summary>
        /// Builds a temporary synthesizer only to enumerate voices. Disabled voices are excluded,
        /// and VoiceInfoComparer with the given culture decides the order.
        /// </summary>
        public static VoiceInfo[] GetInstalledVoices(CultureInfo culture) {
            using (var synthesizer = new SpeechSynthesizer())
                return synthesizer.GetInstalledVoices()
                    .Where(installedVoice => installedVoice.Enabled)
                    .Select(installedVoice => installedVoice.VoiceInfo)
                    .OrderBy(
                        voice => voice,
                        new VoiceInfoComparer(culture)
                    )
                    .ToArray();
        }
        /// <returns>A <see cref="VoiceInfo"/> instance matching the specified name, or null if such name was not found.</returns>
        /// <param name="name">A case-sensitive search term.</param>
        public static VoiceInfo GetInstalledVoice(string name) {
            // The name must match by exact string equality. The first match in the sorted order is
            // returned.
            return GetInstalledVoices(null).FirstOrDefault(voice => voice.Name == name);
        }
        /// <summary>
        /// One request to speak a text on a given instance. It lives in the shared queue and serves
        /// as the Monitor lock object in Speak, StopQueued and the worker.
        /// </summary>
        private class TextToSpeak {
            public TextToSpeak(string textToSpeak, Speech speech, EventHandler speakFinished) {
                Text = textToSpeak;
                Speech = speech;
                SpeakFinished = speakFinished;
            }
            public string Text { get; private set; }
            public Speech Speech { get; private set; }
            public EventHandler SpeakFinished { get; private set; }
            public bool Stopped { get; private set; }
            /// <remarks>
            /// This method is not thread-safe.
            /// </remarks>
            public void SpeakNow() {
                // Null or empty text, stopped items and items already speaking are ignored, so an
                // item that both a pool thread and the worker reach is spoken once. The prompt is
                // kept so that Stop can cancel it and the completion handler can recognise it.
                if (!Stopped && synthesizer == null && !string.IsNullOrEmpty(Text))
                    if ((this.synthesizer = this.Speech.PrepareSynthesizer(synthesizer_SpeakCompleted)) != null)
                        prompt = synthesizer.SpeakAsync(Text);
            }
            /// <remarks>
            /// This method is not thread-safe.
            /// </remarks>
            public void Stop() {
                // The Stopped flag makes Stop act once, so SpeakFinished fires once whether the
                // item was cancelled, never spoken, or completed normally. The owning Speech is
                // passed as sender.
                if (!Stopped) {
                    Stopped = true;
                    if (synthesizer != null) {
                        if (prompt != null) {
                            synthesizer.SpeakAsyncCancel(prompt);
                            prompt = null;
                        }
                        Speech.ReleaseSynthesizer(synthesizer_SpeakCompleted);
                        synthesizer = null;
                    }
                    if (SpeakFinished != null)
                        SpeakFinished(this.Speech, EventArgs.Empty);
                }
            }
            private void synthesizer_SpeakCompleted(object sender, SpeakCompletedEventArgs e) {
                // All items of one instance share its synthesizer, so each item checks that the
                // completed prompt is its own before stopping. Otherwise one item finishing would
                // stop the others.
                if (e.Prompt == prompt)
                    Stop();
            }
            private SpeechSynthesizer synthesizer;
            private Prompt prompt;
            public override string ToString() {
                return Text;
            }
        }
    }
}
