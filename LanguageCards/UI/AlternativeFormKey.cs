using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanguageCards.UI
{
    /// <summary>
    /// Names one alternative form column of a culture's decks. Keys are kept in the per-culture settings,
    /// so two keys are equal when they are of the same type and have the same name, and the form's
    /// definition is looked up by name in each card's deck.
    /// </summary>
    public class AlternativeFormKey : INotifyPropertyChanged, IXmlSerializable, IComparable, IComparable<AlternativeFormKey>
    {
        /// <summary>
        /// For reading a key from XML.
        /// </summary>
        public AlternativeFormKey()
        {
        }

        public AlternativeFormKey(AlternativeFormDefinition definition)
        {
            if (definition == null)
                throw new ArgumentNullException("definition");
            Name = definition.Name;
        }

        public string Name { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets ready to give values; a form of the card needs nothing beforehand, a voice is loaded.
        /// </summary>
        public virtual void Prepare()
        {
        }

        /// <returns>The card's form named by this key, or null if the card has none.</returns>
        public virtual object GetAssociatedValue(Card card)
        {
            if (card == null || card.Deck == null)
                return null;
            AlternativeFormDefinition definition = card.Deck.AlternativeFormDefinitions
                .FirstOrDefault(altFormDefinition => altFormDefinition.Name == Name);
            if (definition != null && card.AlternativeForms.ContainsKey(definition))
                return card.AlternativeForms[definition];
            return null;
        }

        /// <summary>
        /// Gets the value for the card and, if <paramref name="perform"/> is true, performs it (a voice speaks it).
        /// </summary>
        public virtual object PerformAssociatedValue(Card card, bool perform)
        {
            return GetAssociatedValue(card);
        }

        public override bool Equals(object obj)
        {
            AlternativeFormKey other = obj as AlternativeFormKey;
            return other != null && other.GetType() == GetType() && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode() ^ (Name ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        #region IComparable Members

        /// <summary>
        /// Forms come before voices, each group in order of name.
        /// </summary>
        public int CompareTo(AlternativeFormKey other)
        {
            if (other == null)
                return 1;
            int compared = (this is SpeechAlternativeFormKey).CompareTo(other is SpeechAlternativeFormKey);
            return compared != 0 ? compared : string.Compare(Name, other.Name, StringComparison.CurrentCulture);
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as AlternativeFormKey);
        }

        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the key's own element, which the serializer names after the key's type.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            Name = reader.ReadElementString("Name");
            reader.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);
        }

        #endregion
    }
}
