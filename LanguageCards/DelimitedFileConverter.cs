using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using IxdaLix.General;

using LanguageCards.UI;

namespace LanguageCards {
	/// <summary>
	/// This is an import filter that takes a comma (or tab) separated file a deck of cards. The file
	/// can be given any extenstion. I recommend .txt so that Excel and other spreadsheet programs can
	/// open the file directly.
	/// 
	/// <para>
	/// There is no specific database formatting in a comma separated file because the user is immediately
	/// brought into a dialog that asks how the file is formatted. This file requires no special column headers
	/// because the user is asked to select which columns are which field type. This makes Comma separated file
	/// a powerful solution for converting an arbitrary database format into cards.
	/// </para>
	/// </summary>
	/// <remarks>
	/// The type name for this import filter is "LanguageCards.DelimitedFileConverter"
	/// </remarks>
	public class DelimitedFileConverter : IDictionaryConverter {
		/// <summary>
		/// If needed, the form from which this import filter is called should be passed in as a parameter.
		/// This allows the filter to invoke the dialog it needs to with the correct form as its owner.
		/// </summary>
		/// <param name="owner"></param>
		public DelimitedFileConverter(Form owner) {
			this.owner = owner;
		}

		/// <summary>
		/// Use this constructor if you are not calling this import filter from a dialog.
		/// </summary>
		public DelimitedFileConverter() {
		}

		private readonly Form owner = null;

		/// <summary>
		/// This property gets a collection of CultureInfo objects that have
		/// a neutral language (i.e., not specific to any particular culture).
		/// </summary>
		public CultureInfo[] Cultures {
			get {
				return CultureInfo.GetCultures(CultureTypes.NeutralCultures);
			}
		}

		/// <summary>
		/// Determines whether proper nouns should be excluded.
		/// </summary>
		public bool ExcludeProperNouns {
			get;
			set;
		}

		/// <summary>
		/// This method creates a new deck from the specified culture and applies the field definitions
		/// while also returning dictionaries to hold the orginal field keys and column map.
		/// </summary>
		private static Deck CreateDeck(CultureInfo culture, IList<DelimitedFieldDefinition> fieldDefinitions, 
			out Dictionary<int, AlternativeFormDefinition> alternativeForms, 
			out Dictionary<DelimitedFieldDefinitionType, int> fieldColumns) 
		{
			var deck = new Deck(culture);

			// populate the alternative forms dictionary and re-use its keys here
			alternativeForms = new Dictionary<int, AlternativeFormDefinition>();
			fieldColumns = new Dictionary<DelimitedFieldDefinitionType, int>();
			for (int i = 0; i < fieldDefinitions.Count; i++) {
				switch (fieldDefinitions[i].Type) {
					case DelimitedFieldDefinitionType.AlternativeForm:
						var af = deck.AddAlternativeFormDefinition(fieldDefinitions[i].AlternativeFormName);
						alternativeForms.Add(i, af);
						break;
					case DelimitedFieldDefinitionType.Frequency:
					case DelimitedFieldDefinitionType.Word:
					case DelimitedFieldDefinitionType.Translation:
						fieldColumns.Add(fieldDefinitions[i].Type, i);
						break;
				}
			}

			return deck;
		}

		/// <summary>
		/// This method creates the cards from the definitions and given input.
		/// </summary>
		private static IList<Card> CreateCards(IList<DelimitedRow> rows, IDictionary<DelimitedFieldDefinitionType, int> fieldColumns, IDictionary<int, AlternativeFormDefinition> alternativeFormDefinitions, Deck deck, bool excludeProperNouns) {
			var cards = new Dictionary<string, Card>(rows.Count);
			foreach (var row in rows) {
				// these two fields are required
				string key = row.Values[fieldColumns[DelimitedFieldDefinitionType.Word]];
				string translation = row.Values[fieldColumns[DelimitedFieldDefinitionType.Translation]];
				if (IsValidCard(key, translation, excludeProperNouns)) {
					// it's possible that two words will be equal (i.e., the key and value) and that would cause a 
					// problem, so just concatenate both translations if they come across that scenario
					if (cards.ContainsKey(key)) {
						// combine the translations and append the frequency
						var existingCard = cards[key];
						existingCard.Translation += " ALSO " + translation;
						CombineFrequencies(row, fieldColumns, existingCard);
						CombineAlternativeForms(row, alternativeFormDefinitions, existingCard);
					}
					else {
						// create the card as usual
						var card = new Card(0, key, translation, deck);
						int frequency;
						if (fieldColumns.ContainsKey(DelimitedFieldDefinitionType.Frequency) && int.TryParse(row.Values[fieldColumns[DelimitedFieldDefinitionType.Frequency]], out frequency))
							card.Frequency = frequency;
						// this may be optional, but if it exists, let's add it to this card
						foreach (var afField in alternativeFormDefinitions) {
							if (!string.IsNullOrEmpty(row.Values[afField.Key])) {
								card.AlternativeForms[afField.Value] = row.Values[afField.Key];
							}
						}
						cards.Add(key, card);
					}
				}
			}

			return cards.Values.ToList();
		}

		/// <summary>
		/// This method checks to see whether the card being created is valid.
		/// Returns true if and only if the card is valid.
		/// </summary>
		private static bool IsValidCard(string word, string translation, bool excludeProperNouns) {
			// the first two criteria must be met
			if (!string.IsNullOrEmpty(word) && !string.IsNullOrEmpty(translation)) {
				// do we exclude proper nouns or do the card's translation not have proper noun?
				return !excludeProperNouns || (!ExcludeProperNounsRegex.IsMatch(translation));
			}
			else
				return false;
		}

		/// <summary>
		/// This method does the work of combining two or more rows with the same word
		/// into the existing card (including frequencies). 
		/// </summary>
		private static void CombineFrequencies(DelimitedRow row, IDictionary<DelimitedFieldDefinitionType, int> fieldColumns, Card card) {
			int frequency;
			// does this column exist and does this row have a value for the column
			if (fieldColumns.ContainsKey(DelimitedFieldDefinitionType.Frequency) &&
				!string.IsNullOrEmpty(row.Values[fieldColumns[DelimitedFieldDefinitionType.Frequency]]) &&
				// is this value an integer
				int.TryParse(row.Values[fieldColumns[DelimitedFieldDefinitionType.Frequency]], out frequency) &&
				// is the existing frequency larger than the new one just parsed, or not set (zero)
				(frequency < card.Frequency || card.Frequency == 0) &&
				// is the new frequency valid (non-zero)
				(frequency != 0))
				card.Frequency = frequency;
		}

		/// <summary>
		/// This method combines two alternative forms together. If there is more than one
		/// alternative form row defined, loop through each one.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="alternativeFormDefinitions"></param>
		/// <param name="card"></param>
		private static void CombineAlternativeForms(DelimitedRow row, IDictionary<int, AlternativeFormDefinition> alternativeFormDefinitions, Card card) {
			string value;
			foreach (var alternativeForm in alternativeFormDefinitions) {
				if (!string.IsNullOrEmpty(row.Values[alternativeForm.Key])) {
					card.AlternativeForms.TryGetValue(alternativeForm.Value, out value);
					if (value == null)
						value = string.Empty;
					else
						value += " ALSO ";
					value += row.Values[alternativeForm.Key];
					card.AlternativeForms[alternativeForm.Value] = value;
				}
			}
		}

		/// <summary>
		/// This method performs the work of showing the dialog but can be run on any thread. It's up to
		/// the caller to invoke the instance onto the UI thread.
		/// </summary>
		private DialogResult ShowDialog(CultureInfo culture, Stream inStream, Encoding encoding, out IList<DelimitedFieldDefinition> definitions, out DelimitedValues values) {
			using (var dialog = new DelimitedValuesConverterDialog() { Stream = inStream, Culture = culture, Encoding = encoding }) {
				var result = dialog.ShowDialog(owner);
				if (result == DialogResult.OK) {
					definitions = dialog.Definitions;
					values = dialog.Values;
				}
				else {
					definitions = null;
					values = null;
				}
				return result;
			}
		}

		/// <summary>
		/// This methods checks to see whether an invoke is required on the owner form.
		/// Defers to the ShowDialog method if no invoke is required.
		/// </summary>
		private DialogResult InvokeDialog(CultureInfo culture, Stream inStream, Encoding encoding, out IList<DelimitedFieldDefinition> definitions, out DelimitedValues values) {
			if (owner != null && owner.InvokeRequired) {
				IList<DelimitedFieldDefinition> defs = null;
				DelimitedValues vals = null;
				var response = (DialogResult)owner.Invoke(new Func<DialogResult>(() => { 
					return ShowDialog(culture, inStream, encoding, out defs, out vals);
				} ));
				definitions = defs;
				values = vals;
				return response;
			}
			else{
				return ShowDialog(culture, inStream, encoding, out definitions, out values);
			}
		}

		/// <summary>
		/// This is the method called to convert the comma separated value file to a deck and its cards. It does not "guess" the formatting
		/// but rather presents a dialog asking the user to verify as much. This should be more stable than a blind guess for every possible file format.
		/// </summary>
		/// <param name="culture">The culture that was selected for the file loading.</param>
		/// <param name="inStream">The input stream that has the data.</param>
		/// <param name="encoding">The encoding selected for the file loading.</param>
		/// <returns>The new deck that was translated from the Comma Separated file.</returns>
		public Deck Convert(CultureInfo culture, Stream inStream, Encoding encoding) {
			IList<DelimitedFieldDefinition> definitions = null;
			DelimitedValues input = null;
			var result = InvokeDialog(culture: culture, inStream: inStream, encoding: encoding, definitions: out definitions, values: out input);
			
			if (result == DialogResult.OK) {
				// set up the conversion here
				Dictionary<int, AlternativeFormDefinition> alternativeForms;
				Dictionary<DelimitedFieldDefinitionType, int> fieldColumns;
				var deck = CreateDeck(culture, definitions, out alternativeForms, out fieldColumns);
				var cards = CreateCards(input.Rows, fieldColumns, alternativeForms, deck, ExcludeProperNouns);
				deck.AddRange(cards);
				
				return deck;
			}

			return null;
		}

		// didn't include culture-specific characters like Ç à â é à î.
		private static readonly Regex ExcludeProperNounsRegex = new Regex("[A-Z]", RegexOptions.Compiled);

		/// <summary>
		/// This method returns the display name for this import filter.
		/// </summary>
		public override string ToString() {
			return "Comma (or Tab) Separated Values File";
		}
	}
}
