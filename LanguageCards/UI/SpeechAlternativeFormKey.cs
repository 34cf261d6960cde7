using System;
using System.Speech.Synthesis;
using System.Xml;
using IxdaLix.General;

namespace LanguageCards.UI
{
    /// <summary>
    /// An installed voice shown as an alternative form: while it is enabled it speaks each card's word.
    /// </summary>
    public class SpeechAlternativeFormKey : AlternativeFormKey
    {
        private bool isEnabled;
        private Speech speech;

        /// <summary>
        /// For reading a key from XML.
        /// </summary>
        public SpeechAlternativeFormKey()
        {
        }

        public SpeechAlternativeFormKey(VoiceInfo voice)
        {
            if (voice == null)
                throw new ArgumentNullException("voice");
            Name = voice.Name;
        }

        /// <summary>
        /// Whether the voice speaks each card's word as the card is shown; a new key starts disabled, until its sound button enables it.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// The voice's speech, or null if no installed voice has the key's name.
        /// </summary>
        private Speech Speech
        {
            get
            {
                if (speech == null)
                {
                    VoiceInfo voice = IxdaLix.General.Speech.GetInstalledVoice(Name);
                    if (voice != null)
                        speech = DefaultSpeechProvider.Instance.AcquireSpeech(voice);
                }
                return speech;
            }
        }

        public override void Prepare()
        {
            if (Speech != null)
                Speech.Prepare();
        }

        public override object GetAssociatedValue(Card card)
        {
            return new SpeechAlternativeForm(this, card.Word);
        }

        public override object PerformAssociatedValue(Card card, bool perform)
        {
            SpeechAlternativeForm form = (SpeechAlternativeForm)GetAssociatedValue(card);
            if (perform && IsEnabled)
                form.SpeakAgain();
            return form;
        }

        internal void Speak(string text)
        {
            if (Speech != null && !string.IsNullOrEmpty(text))
                Speech.Speak(text, SpeakCueOption.Enqueue, null);
        }

        public override void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            Name = reader.ReadElementString("Name");
            isEnabled = XmlConvert.ToBoolean(reader.ReadElementString("IsEnabled"));
            reader.ReadEndElement();
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer);
            writer.WriteElementString("IsEnabled", XmlConvert.ToString(IsEnabled));
        }
    }

    /// <summary>
    /// A word as spoken by the voice of a SpeechAlternativeFormKey.
    /// </summary>
    public class SpeechAlternativeForm
    {
        public SpeechAlternativeForm(SpeechAlternativeFormKey key, string text)
        {
            Key = key;
            Text = text;
        }

        public SpeechAlternativeFormKey Key { get; private set; }

        public string Text { get; private set; }

        public void SpeakAgain()
        {
            Key.Speak(Text);
        }
    }
}
