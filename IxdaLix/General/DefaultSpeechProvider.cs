/*
 * Creates a new Speech object for the requested voice on each AcquireSpeech call, and
 * ReleaseSpeech disposes it, so every acquired object should be handed back through ReleaseSpeech.
 * A shared Instance is provided, although the public constructor still allows separate providers.
 */
using System;
using System.Speech.Synthesis;

namespace IxdaLix.General
{
    /// <summary>
    /// The default implementation of the ISpeechProvider interface used by the library.
    /// Creates the Speech objects on the same thread that they are requested from.
    /// </summary>
public class DefaultSpeechProvider : ISpeechProvider
    {
        #region Constructor

        public DefaultSpeechProvider()
        {
        }

        #endregion // Constructor

        #region Fields

        private static readonly DefaultSpeechProvider instance =
                new DefaultSpeechProvider();

        #endregion //Fields

        #region Properties

        public static ISpeechProvider Instance
        {
            get { return instance; }
        }

        #endregion //Properties

        #region Methods

        public Speech AcquireSpeech(VoiceInfo voice)
        {
            if (voice == null)
                throw new ArgumentNullException("voice");
            // Nothing is pooled or cached; each call builds a fresh object on the calling thread.
            return new Speech(voice);
        }

        public void ReleaseSpeech(Speech speech)
        {
            if (speech == null)
                throw new ArgumentNullException("speech");
            speech.Dispose();
        }

        #endregion //Methods
    }
}
