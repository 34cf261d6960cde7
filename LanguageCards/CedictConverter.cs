/*
 * Turns CEDICT-style dictionary text into a Deck of cards. Convert reads the stream line by line
 * and matches each line with one of two regular expressions. Each match becomes a ChineseCardInfo
 * that holds the card plus its traditional and numbered pinyin forms. CombineLikeCards then merges
 * entries whose cards are equal, joining their texts with " ALSO ". The merged entries go into a
 * new deck with three alternative forms, and the diacritic pinyin form is built from the numbered
 * form through InsertDiacritics and GetDiacritic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace LanguageCards
{
	public class CedictConverter : IDictionaryConverter
	{
		#region Nested Types

		/// <summary>
		/// Holds one parsed entry during conversion: the card carries the simplified form and
		/// translation, and the traditional and numbered pinyin forms wait here until the deck
		/// exists to define alternative forms for them.
		/// </summary>
		private class ChineseCardInfo
		{
			public Card Card { get; private set; }

			public string Traditional { get; set; }

			public string Pinyin { get; set; }

			/// <summary>
			/// Recomputed on every read. Each '/'-separated part of Pinyin goes through
			/// InsertDiacritics, and a part that it rejects (null) joins as empty text. Example:
			/// "ni3 hao3 ALSO ni3" marks the i of each ni and the a of hao, and leaves ALSO as it
			/// is because its last character is not a digit.
			/// </summary>
			public string PinyinWithDiacritics
			{
				get
				{
					if (!string.IsNullOrEmpty(Pinyin))
					{
						string[] results = Pinyin.Split('/');
						for (int i = 0; i < results.Length; i++) results[i] = InsertDiacritics(results[i]);
						return string.Join("/", results);
					}
					else return null;
				}
			}

			public ChineseCardInfo(Card card)
			{
				Card = card;
			}
		}

		#endregion

		#region Fields

		private readonly CultureInfo[] cultures = new[] { new CultureInfo("zh-CHS"), new CultureInfo("zh-CHT") };

		#endregion

		#region Constructors

		public CedictConverter()
		{
			
		}

		#endregion

		#region Properties

		public bool ExcludeProperNouns { get; set; }

		public CultureInfo[] Cultures
		{
			get { return cultures; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Finds the vowel's position i in DiacriticChars and returns the character for row i,
		/// column tone - 1 of Diacritics, so tone must be 1 to 4. An uppercase input gives an
		/// uppercased result, and a character not in DiacriticChars comes back unchanged.
		/// </summary>
		private static string GetDiacritic(char character, int tone)
		{
			var c = character.ToString().ToLower()[0];
			for (int i = 0; i < DiacriticChars.Length; i++)
			{
				if (DiacriticChars[i] == c)
				{
					int codePoint = Diacritics[i, tone - 1];
					string s = char.ConvertFromUtf32(codePoint);
					return c == character ? s : s.ToUpper();
				}
			}
			return character.ToString();
		}

		/// <summary>
		/// Converts space-separated numbered syllables to marked ones, one syllable at a time. It
		/// returns null for null or empty input and for any syllable of one character, including
		/// the empty ones that two adjacent spaces produce.
		/// </summary>
		public static string InsertDiacritics(string pinyin)
		{
			if (!string.IsNullOrEmpty(pinyin))
			{
				string[] syllables = pinyin.Split(' ');
				var sb = new StringBuilder();

				foreach (string str in syllables)
				{
					if (str.Length > 1)
					{
						char numberChar = str[str.Length - 1];
						int number;
						// Only a final 1 to 4 adds a mark, and a final 6 to 9 makes the whole
						// result null. A final 5 or 0, or a non-digit, falls to the else branch,
						// which just drops trailing 5s and 0s.
						if (int.TryParse(numberChar.ToString(), out number) && number != 5 && number != 0)
						{
							if (number > 5 || number < 0) return null;

							string pronunciation = str.TrimEnd('1', '2', '3', '4');
							int vowelIndex = -1;
							// The marked vowel is the first a, else the first e, else the o of
							// "ou" or "oü", else the last vowel found scanning from the end. For
							// example, lou2 marks the o and gui4 marks the final i.
							if (pronunciation.ToLower().Contains("a"))
							{
								vowelIndex = pronunciation.ToLower().IndexOf("a");
							}
							else if (pronunciation.ToLower().Contains("e"))
							{
								vowelIndex = pronunciation.ToLower().IndexOf("e");
							}
							else if (pronunciation.ToLower().Contains("ou"))
							{
								vowelIndex = pronunciation.ToLower().IndexOf("ou");
							}
							else if (pronunciation.ToLower().Contains("oü"))
							{
								vowelIndex = pronunciation.ToLower().IndexOf("oü");
							}
							else
							{
								for (int i = pronunciation.Length - 1; i >= 0 && vowelIndex == -1; i--)
								{
									switch (pronunciation.ToLower()[i])
									{
										case 'a':
										case 'e':
										case 'i':
										case 'o':
										case 'u':
										case 'ü':
											vowelIndex = i;
											break;
									}
								}
							}

							// A syllable with no vowel, such as "m2", is kept without a mark.
							if (vowelIndex != -1)
							{
								pronunciation = pronunciation.Substring(0, vowelIndex) + GetDiacritic(pronunciation[vowelIndex], number) + pronunciation.Substring(vowelIndex + 1, pronunciation.Length - vowelIndex - 1);
							}
							sb.Append(pronunciation);
							sb.Append(" ");
						}
						else
						{
							sb.Append(str.TrimEnd('5', '0'));
							sb.Append(" ");
						}
					}
					else return null;
				}

				if (sb.Length > 0)
				{
					sb.Remove(sb.Length - 1, 1); // Remove last space character
					
					return sb.ToString();
				}
				else return null;
			}
			else return null;
		}

		/// <summary>
		/// Reads with the given encoding or, when it is null, with byte-order-mark detection.
		/// Disposing the reader at the end of the using block also closes inStream.
		/// </summary>
		public Deck Convert(CultureInfo culture, Stream inStream, Encoding encoding)
		{
			var cards = new List<ChineseCardInfo>();

			StreamReader streamReader;
			if (encoding != null) streamReader = new StreamReader(inStream, encoding);
			else streamReader = new StreamReader(inStream, detectEncodingFromByteOrderMarks: true);
			using (var reader = streamReader)
			{
				while (!reader.EndOfStream)
				{
					string line = reader.ReadLine();
					// Blank lines and lines starting with '#' are skipped, and lines that fail the
					// chosen pattern are dropped without notice.
					if (line != string.Empty && line[0] != '#')
					{
						// With ExcludeProperNouns set, the translation may contain no capital
						// letter A to Z, so an entry with a capital anywhere in its definitions is
						// skipped.
						Match match = ExcludeProperNouns ? ExcludeProperNounsRegex.Match(line) : Regex.Match(line);
						if (match.Success)
						{
							string simplified = match.Groups["Simplified"].Value;
							string traditional = match.Groups["Traditional"].Value;
							// An entry that matched without the optional traditional part stores
							// null, which CombineLikeCards checks before appending.
							if (traditional == string.Empty) traditional = null;
							string pinyin = match.Groups["Pinyin"].Value;
							string translation = match.Groups["Translation"].Value;

							var chineseCard = new ChineseCardInfo(new Card(0, simplified, translation, null));
							chineseCard.Traditional = traditional;
							chineseCard.Pinyin = pinyin;
							cards.Add(chineseCard);
						}
					}
				}
			}

			// Merging happens before the deck is built, so each distinct card is added once,
			// carrying its joined texts.
			CombineLikeCards(cards);

			var deck = new Deck(culture);
			var tradAltForm = deck.AddAlternativeFormDefinition("Traditional");
			var pinyinNumAltForm = deck.AddAlternativeFormDefinition("Pinyin (Numbers)");
			var pinyinDiaAltForm = deck.AddAlternativeFormDefinition("Pinyin (Diacritics)");

			foreach (var card in cards)
			{
				deck.Add(card.Card);
				card.Card.Deck = deck;
				card.Card.AlternativeForms[tradAltForm] = card.Traditional;
				card.Card.AlternativeForms[pinyinNumAltForm] = card.Pinyin;
				// Set only when InsertDiacritics produced text, which it does not for empty
				// pinyin.
				if (card.PinyinWithDiacritics != null) card.Card.AlternativeForms[pinyinDiaAltForm] = card.PinyinWithDiacritics;
			}

			return deck;
		}

		/// <summary>
		/// Uses a dictionary keyed by Card, so merging follows Card's equality. The first entry is
		/// kept, and each later equal one appends its translation, traditional and pinyin after "
		/// ALSO ", or fills a null form. The list is then refilled with one entry per distinct
		/// card.
		/// </summary>
		private void CombineLikeCards(List<ChineseCardInfo> cards)
		{
			var cardDict = new Dictionary<Card, ChineseCardInfo>(cards.Count);
			foreach (ChineseCardInfo ci in cards)
			{
				if (!cardDict.ContainsKey(ci.Card))
				{
					cardDict.Add(ci.Card, ci);
				}
				else
				{
					cardDict[ci.Card].Card.Translation += " ALSO " + ci.Card.Translation;
					if (ci.Traditional != null)
					{
						if (cardDict[ci.Card].Traditional != null)
						{
							cardDict[ci.Card].Traditional += " ALSO " + ci.Traditional;
						}
						else
						{
							cardDict[ci.Card].Traditional = ci.Traditional;
						}
					}

					if (ci.Pinyin != null)
					{
						if (cardDict[ci.Card].Pinyin != null)
						{
							cardDict[ci.Card].Pinyin += " ALSO " + ci.Pinyin;
						}
						else
						{
							cardDict[ci.Card].Pinyin = ci.Pinyin;
						}
					}
				}
			}

			cards.Clear();
			cards.AddRange(cardDict.Values);
		}

		public override string ToString()
		{
			return "CEDICT Chinese to English Dictionary";
		}

		#endregion

		#region Static

		#region Fields

		/// <summary>
		/// Both patterns capture an optional traditional form, the simplified form, the pinyin
		/// inside square brackets and the text between the slashes after it. The second pattern
		/// accepts only translations without capital letters A to Z.
		/// </summary>
		private static readonly Regex Regex = new Regex(@"((?<Traditional>.+) )?(?<Simplified>.+) \[(?<Pinyin>.+)\] /(?<Translation>.+)/", RegexOptions.Compiled);
		private static readonly Regex ExcludeProperNounsRegex = new Regex(@"((?<Traditional>.+) )?(?<Simplified>.+) \[(?<Pinyin>.+)\] /(?<Translation>[^A-Z]+)/", RegexOptions.Compiled);

		/// <summary>
		/// Rows follow the order of DiacriticChars, and columns are tones 1 to 4. Each entry is a
		/// code point that GetDiacritic turns into a string with char.ConvertFromUtf32.
		/// </summary>
		private static readonly int[,] Diacritics = new[,] { 
			{ 257, 225, 462, 224 }, // a
			{ 275, 233, 283, 232 }, // e
			{ 299, 237, 464, 236 }, // i
			{ 333, 243, 466, 242 }, // o
			{ 363, 250, 468, 249 }, // u
			{ 470, 472, 474, 476 }  // ü
		};

		private static readonly char[] DiacriticChars = new[] { 'a', 'e', 'i', 'o', 'u', 'ü' };

		#endregion

		#endregion
	}
}
