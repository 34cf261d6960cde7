using System;
using System.Speech.Synthesis;
using IxdaLix.General;

namespace LanguageCards.UI
{
  /// <summary>
  /// Event arguments to the SpeechProvider.CreateSpeech event.
  /// </summary>
  public class CreateSpeechEventArgs : EventArgs
  {
    /// <summary>
    /// The voice being acquired.
    /// </summary>
    public VoiceInfo Voice { get; private set; }

    /// <summary>
    /// This event handler should set this property to a new Speech object
    /// unless the Speech object has a different voice.
    /// </summary>
    public Speech Speech{ get; set; }

    public CreateSpeechEventArgs(VoiceInfo voice)
    {
      Voice = voice;
    }
  }
}
