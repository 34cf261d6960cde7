/*
 * Names an alternative form of a deck's words. Equality and hash codes both come from the text
 * "Name [culture name]", so two definitions match by name and deck culture rather than by
 * instance.
 */
using System;
using IxdaLix.General;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanguageCards {
	public class AlternativeFormDefinition {
		public AlternativeFormDefinition(string name, Deck deck) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			if (deck == null) {
				throw new ArgumentNullException("deck");
			}
			Name = name;
			Deck = deck;
		}

		public string Name { get; private set;}
		public Deck Deck { get; private set; }

		public int Index {
			// IndexOf goes through Equals, so it also finds the position of an equal definition.
			get { return Deck.AlternativeFormDefinitions.IndexOf(this); }
		}

		public override bool Equals(object obj) {
			return obj is AlternativeFormDefinition && obj.ToString() == this.ToString();
		}

		public override string ToString() {
			return string.Format("{0} [{1}]", Name, Deck.Culture.Name);
		}

		public override int GetHashCode() {
			return this.ToString().GetHashCode();
		}

	}

}
