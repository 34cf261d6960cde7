/*
 * Selects card indices from Start to End inclusive, minus any number of excluded sub-spans, and
 * applies that selection to a card list. CopyCards, ReferenceCards and GetCardIndices each walk
 * the span in ascending order and skip every index inside any exclusion. For example, range 0-9
 * with exclusion 3-5 yields 0, 1, 2, 6, 7, 8, 9. The range is stored in XML as Start, End and an
 * optional comma-separated Exclusions element.
 */
using System;
using System.Collections.Generic;
using IxdaLix.General;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace LanguageCards {

	public class CardRange : IXmlSerializable {

		/// <summary>
		/// An inclusive index span to leave out of the range; its text form is "start-end", as in
		/// "3-5".
		/// </summary>
		public class Exclusion {
			public int Start { get; private set; }
			public int End { get; private set; }

			public Exclusion() {
			}

			public Exclusion(int start, int end) {
				if (start < 0) {
					throw new ArgumentOutOfRangeException("start");
				}
				if (end < start) {
					throw new ArgumentOutOfRangeException("end");
				}

				Start = start;
				End = end;
			}

			/// <summary>
			/// Splitting on '-' must give exactly two parts, so "4" fails, and so does a negative
			/// start such as "-1-3", which splits into three parts; both throw ArgumentException.
			/// Non-numeric parts throw FormatException from Convert.ToInt32 instead.
			/// </summary>
			public Exclusion(string exclusion) {
				if (exclusion == null) {
					throw new ArgumentNullException("exclusion");
				}

				var sections = exclusion.Split(new char[] { '-' });
				if (sections.Length != 2) {
					throw new ArgumentException("Exclusion not in valid format.");
				}

				Start = Convert.ToInt32(sections[0]);
				End = Convert.ToInt32(sections[1]);

				if (Start < 0) {
					throw new ArgumentException("Invalid start index for exclusion.");
				}
				if (End < Start) {
					throw new ArgumentException("Invalid end index for exclusion.");
				}
			}

			public bool Contains(int index) {
				return index >= Start && index <= End;
			}

			/// <summary>
			/// True when the whole exclusion lies inside rangeStart..rangeEnd, both ends inclusive;
			/// 3-5 fits 0-9, 8-12 does not.
			/// </summary>
			public bool Validate(int rangeStart, int rangeEnd) {
				return Start >= rangeStart && End <= rangeEnd;
			}
			
			public override string ToString() {
				return string.Format("{0}-{1}", Start, End);
			}
		}

		/// <summary>
		/// Largest End used by the deck-only constructor, which caps a default range at indices 0
		/// to 299.
		/// </summary>
		const int MaxDefaultEnd = 299;

		/// <summary>
		/// A live read-only view of exclusions; it is readonly and not initialized here, so every
		/// constructor must create it.
		/// </summary>
		readonly ReadOnlyCollection<Exclusion> readOnlyExclusions;
		readonly List<Exclusion> exclusions = new List<Exclusion>();
		
		public CardRange() {
			readOnlyExclusions = exclusions.AsReadOnly();
		}

		public CardRange(int start, int end, IEnumerable<Exclusion> exclusions) {
			readOnlyExclusions = this.exclusions.AsReadOnly();

			if (start < 0) {
				throw new ArgumentOutOfRangeException("start");
			}
			if (end < start) {
				throw new ArgumentOutOfRangeException("end");
			}

			Start = start;
			End = end;

			// All exclusions are checked before any is added; overlapping exclusions are accepted.
			foreach (var exclusion in exclusions) {
				if (!exclusion.Validate(Start, End)) {
					throw new ArgumentException("At least one exclusion is out of the range.", "exclusions");
				}
			}

			this.exclusions.AddRange(exclusions);
		}

		public CardRange(int start, int end, Deck deck) {
			readOnlyExclusions = exclusions.AsReadOnly();

			if (deck.Cards.Count == 0) {
				throw new ArgumentException("Specified deck has no cards.", "deck");
			}

			if (start < 0 || start >= deck.Cards.Count) {
				throw new ArgumentOutOfRangeException("start");
			}
			if (end < start || end >= deck.Cards.Count) {
				throw new ArgumentOutOfRangeException("end");
			}

			Start = start;
			End = end;
		}

		/// <summary>
		/// Takes the first 300 cards, or the whole deck if it is smaller: 50 cards give 0-49, 500
		/// give 0-299. An empty deck gives End -1, but the chained constructor rejects it for
		/// having no cards first.
		/// </summary>
		public CardRange(Deck deck) : this(0,  deck.Cards.Count > MaxDefaultEnd ? MaxDefaultEnd : deck.Cards.Count - 1, deck) {
		}

		public IList<Exclusion> Exclusions {
			get { return readOnlyExclusions; }
		}

		public int Start { get; private set; }

		public int End { get; private set; }

		/// <summary>
		/// Only End needs checking because Start is kept non-negative and no greater than End; the
		/// list given to CopyCards or ReferenceCards must have more than End items.
		/// </summary>
		public bool Validate(int cardCount) {
			return End < cardCount;
		}

		public IList<Card> CopyCards(IList<Card> cards) {
			var copiedCards = new List<Card>();
			for (int i = Start; i <= End; i++) {
				bool excluded = false;
				foreach (var exclusion in Exclusions) {
					if (exclusion.Contains(i)) {
						excluded = true;
						break;
					}
				}
				if (!excluded) {
					copiedCards.Add(cards[i]);
				}
			}

			return copiedCards;
		}

		/// <summary>
		/// The ReferenceList is built over the full list, and only the included cards are added to
		/// its Dereferenced list.
		/// </summary>
		public ReferenceList<Card> ReferenceCards(IList<Card> cards) {
			var referencedCards = new ReferenceList<Card>(cards);
			for (int i = Start; i <= End; i++) {
				bool excluded = false;
				foreach (var exclusion in Exclusions) {
					if (exclusion.Contains(i)) {
						excluded = true;
						break;
					}
				}
				if (!excluded) {
					referencedCards.Dereferenced.Add(cards[i]);
				}
			}

			return referencedCards;
		}

		public IList<int> GetCardIndices() {
			var cardIndices = new List<int>();
			for (int i = Start; i <= End; i++) {
				bool excluded = false;
				foreach (var exclusion in Exclusions) {
					if (exclusion.Contains(i)) {
						excluded = true;
						break;
					}
				}
				if (!excluded) {
					cardIndices.Add(i);
				}
			}

			return cardIndices;
		}

		public override string ToString() {
			StringBuilder builder = new StringBuilder(string.Format("{0}-{1}", Start, End));
			if (Exclusions.Count > 0) {
				builder.Append(", Exclusions: ");	
			}
			foreach (Exclusion exclusion in Exclusions) {
				builder.Append(exclusion.ToString());
				builder.Append(",");
			}
			if (Exclusions.Count > 0) {
				builder.Remove(builder.Length - 1, 1);
			}
			return builder.ToString();
		}

		string ExclusionsString {
			get {
				StringBuilder builder = new StringBuilder();
				foreach (var exclusion in Exclusions) {
					builder.Append(exclusion.ToString());
					builder.Append(",");
				}
				if (Exclusions.Count > 0) {
					builder.Remove(builder.Length - 1, 1);
				}
				return builder.ToString();
			}
			// Needs Start and End already set, because each parsed exclusion is validated against
			// them. ArgumentExceptions become FileFormatException, and an empty string fails as
			// one empty part.
			set {
				exclusions.Clear();
				var values = value.Split(new char[] { ',' });
				foreach (var v in values) {
					Exclusion exclusion;
					try {
						exclusion = new Exclusion(v);
					} catch (ArgumentException e) {
						throw new FileFormatException("Invalid card range exclusion.", e);
					}
					if (!exclusion.Validate(Start, End)) {
						throw new FileFormatException("Card range exclusion contains invalid range.");
					}
					exclusions.Add(exclusion);
				}
			}
		}

		#region IXmlSerializable Members
		public XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml(XmlReader reader) {
			// Start must precede End, and an optional Exclusions element may follow. Old
			// exclusions are cleared even when none are read.
			reader.ReadStartElement();
			int start = Convert.ToInt32(reader.ReadElementString("Start"));
			int end = Convert.ToInt32(reader.ReadElementString("End"));
			if (start < 0) {
				throw new FileFormatException("Card range does not have a valid start index.");
			}
			if (end < start) {
				throw new FileFormatException("Card range does not have a valid end index.");
			}
			Start = start;
			End = end ;
			exclusions.Clear();
			if (reader.Name == "Exclusions") {
				ExclusionsString = reader.ReadElementString("Exclusions");
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer) {
			writer.WriteElementString("Start", Start.ToString()) ;
			writer.WriteElementString("End", End.ToString()) ;
			// Written only when non-empty, matching ReadXml treating Exclusions as optional.
			if (Exclusions.Count > 0) {
				writer.WriteElementString("Exclusions", ExclusionsString);
			}
		}
		#endregion

	}

}
