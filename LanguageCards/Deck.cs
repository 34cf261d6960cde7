/*
 * Keeps a deck's culture, its named alternative form definitions and its cards, and reads and
 * writes them as XML. Each card is held twice: in a dictionary keyed by its word, which rejects
 * duplicates, and in a list that keeps insertion order for Cards. Every path that adds or clears
 * cards updates both collections. ReadCulture opens a deck file only far enough to read its
 * Language attribute.
 */
using System;
using System.Collections.Generic;
using IxdaLix.General;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using System.Linq;
using System.Xml.Schema;
using System.Collections.ObjectModel;

namespace LanguageCards {
	public class Deck : IXmlSerializable {

		string name = string.Empty;
		CultureInfo culture = CultureInfo.CurrentCulture;
		readonly List<AlternativeFormDefinition> alternativeFormDefinitions = new List<AlternativeFormDefinition>();
		/// <summary>
		/// Keyed by Card.Word; must always hold the same cards as cardList.
		/// </summary>
		readonly Dictionary<string, Card> cards = new Dictionary<string, Card>();
		readonly List<Card> cardList = new List<Card>();
		readonly ReadOnlyCollection<AlternativeFormDefinition> readOnlyAlternativeFormDefinitions;
		readonly ReadOnlyCollection<Card> readOnlyCardList;

		public Deck() {
			readOnlyAlternativeFormDefinitions = alternativeFormDefinitions.AsReadOnly();
			readOnlyCardList = cardList.AsReadOnly();
		}

		public Deck(CultureInfo culture) : this() {
			Culture = culture;
		}

		public Deck(string cultureName) : this() {
			Language = cultureName;
		}

		public CultureInfo Culture {
			get { return culture; }
			private set { culture = value; }
		}

		public string CultureDisplayName {
			get {
				return DeckCulture.GetCultureDisplayName(Culture);
			}
		}

		protected string Language {
			get { return culture.Name; }
			set { culture = new CultureInfo(value); }
		}

		public IList<AlternativeFormDefinition> AlternativeFormDefinitions {
			get { return readOnlyAlternativeFormDefinitions; }
		}

		public IList<Card> Cards {
			get { return readOnlyCardList; }
		}

		public int Index { get; set; }

		public string Name {
			get { return name; }
			set { name = value; }
		}

		public static Deck Read(Stream stream) {
			return Serialization.Read<Deck>(stream);
		}

		public static Deck Load(string filename) {
			return Serialization.Load<Deck>(filename);
		}

		/// <summary>
		/// Names are compared with ==, which is ordinal and case-sensitive. A duplicate throws
		/// rather than returning the existing definition.
		/// </summary>
		public AlternativeFormDefinition AddAlternativeFormDefinition(string name) {
			var alternativeFormDefinition = alternativeFormDefinitions.FirstOrDefault(ad => {
				return ad.Name == name;
			}
			);
			if (alternativeFormDefinition == null) {
				var ad = new AlternativeFormDefinition(name, this);
				alternativeFormDefinitions.Add(ad);
				return ad;
			}
			else {
				throw new ArgumentException("An alternative form definition with the same name already exists in the deck.");
			}
		}

		/// <summary>
		/// The duplicate check runs before either collection changes, so a rejected card leaves
		/// both untouched. AddRange stops at the first duplicate and keeps the cards added before
		/// it.
		/// </summary>
		public void Add(Card card) {
			if (cards.ContainsKey(card.Word)) {
				throw new ArgumentException("There are at least two cards that have the same word.");
			}
			cards.Add(card.Word, card);
			cardList.Add(card);
		}

		public void AddRange(IEnumerable<Card> cards) {
			foreach (Card card in cards) {
				Add(card);
			}
		}

		/// <summary>
		/// Removes cards only; alternative form definitions remain.
		/// </summary>
		public void Clear() {
			cards.Clear();
			cardList.Clear();
		}

		public override string ToString() {
			return string.Format("{0}, Count = {1}", Culture, Cards.Count);
		}

		/// <summary>
		/// InvalidOperationException and XmlException are rethrown as FileFormatException; errors
		/// opening the file pass through.
		/// </summary>
		public static CultureInfo ReadCulture(string deckFileName) {
			try {
				using (FileStream fs = File.OpenRead(deckFileName)) {
					using (XmlReader xr = XmlReader.Create(fs)) {
						xr.ReadToFollowing("Deck");
						xr.MoveToAttribute("Language");
						return new CultureInfo(xr.Value);
					}
				}
			}
			catch (InvalidOperationException e) {
				throw new FileFormatException(e.Message, e);
			}
			catch (XmlException e) {
				throw new FileFormatException("Invalid file format.", e);
			}
		}

		#region IXmlSerializable Members
		public XmlSchema GetSchema() {
			return null;
		}

		/// <summary>
		/// Language must be read while the reader is still on the deck element, before
		/// ReadStartElement moves into its content.
		/// </summary>
		public void ReadXml(XmlReader reader) {
			reader.MoveToAttribute("Language");
			Language = reader.Value;

			reader.ReadStartElement();

			alternativeFormDefinitions.Clear();
			if (reader.Name == "AltFormDefs") {
				reader.ReadStartElement();
				// Definitions are replaced before any card is read, so they exist when each card,
				// already attached to this deck, runs its own ReadXml.
				while (reader.Name == "AltFormDef") {
					alternativeFormDefinitions.Add(new AlternativeFormDefinition(reader.ReadElementString(), this));
				}
				reader.ReadEndElement();
			}

			// Existing cards are cleared only when a Card element follows, and a duplicate word
			// stops the read with FileFormatException.
			if (reader.Name == "Card") {

				Clear();

				while (reader.Name == "Card") {
					Card card = new Card() { Deck = this };
					card.ReadXml(reader);
					if (cards.ContainsKey(card.Word)) {
						throw new FileFormatException("Duplicate card found in deck.");
					}
					cards.Add(card.Word, card);
					cardList.Add(card);
				}
			}
			else if (reader.Name == string.Empty) {
				throw new FileFormatException("Deck contains no cards.");
			}

			reader.ReadEndElement();
		}

		/// <summary>
		/// Writes the layout ReadXml expects: the Language attribute, an optional AltFormDefs
		/// block, then one Card element per card in list order. Name and Index are not written.
		/// </summary>
		public void WriteXml(XmlWriter writer) {
			writer.WriteAttributeString("Language", Language);

			if (AlternativeFormDefinitions.Count > 0) {
				writer.WriteStartElement("AltFormDefs");
				foreach (var ad in AlternativeFormDefinitions) {
					writer.WriteElementString("AltFormDef", ad.Name);
				}
				writer.WriteEndElement();
			}

			var serializer = new XmlSerializer(typeof(Card));
			foreach (Card card in Cards) {
				serializer.Serialize(writer, card);
			}
		}
		#endregion

	}

}
