using System.Speech.Synthesis;

namespace IxdaLix.General
{
    /// <summary>
    /// Hands out Speech objects for a voice and takes them back when they are no longer needed.
    /// </summary>
    public interface ISpeechProvider
    {
        Speech AcquireSpeech(VoiceInfo voice);
        void ReleaseSpeech(Speech speech);
    }
}
