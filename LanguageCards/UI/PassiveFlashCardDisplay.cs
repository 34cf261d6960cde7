using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace LanguageCards.UI {
	/// <summary>
	/// Shows a game's cards one after another: the word first, its translation and alternative forms after
	/// TranslationDelay, and the next card every SwitchInterval (a zero interval waits for NextCard). A run shows
	/// as many cards as the game has, in order or at random; Loop starts a new run when one ends.
	/// </summary>
	public class PassiveFlashCardDisplay : DockPanel, ICardControl {

		readonly TextBlock wordTextBlock = new TextBlock() {
			TextAlignment = TextAlignment.Center,
			TextWrapping = TextWrapping.Wrap,
			Margin = new Thickness(5)
		};

		readonly TextBlock translationTextBlock = new TextBlock() {
			TextAlignment = TextAlignment.Center,
			TextWrapping = TextWrapping.Wrap,
			Margin = new Thickness(5)
		};

		readonly AlternativeFormsDisplay alternativeFormsDisplay = new AlternativeFormsDisplay() {
			Margin = new Thickness(0, 2, 0, 2)
		};

		readonly DispatcherTimer switchTimer = new DispatcherTimer();
		readonly DispatcherTimer translationTimer = new DispatcherTimer();
		readonly Random random = new Random();

		// Cards shown so far; position is the index of the one on display.
		readonly List<Card> history = new List<Card>();
		int position = -1;
		bool showingCard;

		// Cards the current run may still draw, and how many it has left to show.
		List<Card> unshown = new List<Card>();
		int remaining;

		public PassiveFlashCardDisplay() {
			Children.Add(wordTextBlock);
			SetDock(wordTextBlock, Dock.Top);

			Children.Add(translationTextBlock);
			SetDock(translationTextBlock, Dock.Top);

			Children.Add(alternativeFormsDisplay);
			SetDock(alternativeFormsDisplay, Dock.Top);

			switchTimer.Tick += delegate { NextCard(); };
			translationTimer.Tick += delegate { ShowTranslation(true); };
			ShowTranslation(false);
		}

		public Game Game { get; set; }
		public bool Randomize { get; set; }
		public bool Loop { get; set; }
		public bool NoRepeats { get; set; }
		public bool UseWeightings { get; set; }
		public TimeSpan SwitchInterval { get; set; }
		public TimeSpan TranslationDelay { get; set; }

		public event EventHandler Ended;
		public event EventHandler CardChanged;

		public bool HasPrevious {
			get { return position > 0; }
		}

		// A card on display always has a next step: the next card, or the end of the run.
		public bool HasNext {
			get { return showingCard; }
		}

		/// <summary>
		/// Starts a new run with the game's cards; returns false when there are none to show.
		/// </summary>
		public bool Start() {
			history.Clear();
			position = -1;
			unshown.Clear();
			remaining = 0;
			if (Game == null || Game.Cards == null || Game.Cards.Count == 0) {
				Show(null);
				return false;
			}
			NewRun();
			NextCard();
			return true;
		}

		public void NextCard() {
			if (position < history.Count - 1) {
				position++;
			}
			else {
				if (remaining == 0 && Loop && history.Count > 0) {
					NewRun();
				}
				if (remaining == 0) {
					Show(null);
					if (Ended != null) {
						Ended(this, EventArgs.Empty);
					}
					return;
				}
				history.Add(DrawCard());
				position = history.Count - 1;
			}
			Show(history[position]);
		}

		public void PreviousCard() {
			if (HasPrevious) {
				position--;
				Show(history[position]);
			}
		}

		public void ShowCurrentCardAgain() {
			if (position >= 0) {
				Show(history[position]);
			}
		}

		void NewRun() {
			unshown = new List<Card>(Game.Cards);
			remaining = unshown.Count;
		}

		/// <summary>
		/// In order, the next card of the run; at random, any card the run may still draw, a card's chance being
		/// its weighting plus one with UseWeightings. Without repeats a drawn card leaves the run.
		/// </summary>
		Card DrawCard() {
			int index = 0;
			if (Randomize) {
				index = UseWeightings ? GetWeightedIndex() : random.Next(unshown.Count);
			}
			Card card = unshown[index];
			if (NoRepeats || !Randomize) {
				unshown.RemoveAt(index);
			}
			remaining--;
			return card;
		}

		int GetWeightedIndex() {
			var weights = unshown.Select(card => Math.Max(Game.CardWeightings[card], 0) + 1).ToList();
			int pick = random.Next(weights.Sum());
			int index = 0;
			while (pick >= weights[index]) {
				pick -= weights[index];
				index++;
			}
			return index;
		}

		void Show(Card card) {
			switchTimer.Stop();
			showingCard = card != null;
			wordTextBlock.Text = card == null ? string.Empty : card.Word;
			translationTextBlock.Text = card == null ? string.Empty : card.Translation;
			ShowTranslation(card != null && TranslationDelay <= TimeSpan.Zero);
			if (card != null) {
				alternativeFormsDisplay.SetCard(card);
				if (TranslationDelay > TimeSpan.Zero) {
					translationTimer.Interval = TranslationDelay;
					translationTimer.Start();
				}
				if (SwitchInterval > TimeSpan.Zero) {
					switchTimer.Interval = SwitchInterval;
					switchTimer.Start();
				}
			}
			if (CardChanged != null) {
				CardChanged(this, EventArgs.Empty);
			}
		}

		void ShowTranslation(bool visible) {
			translationTimer.Stop();
			translationTextBlock.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
			alternativeFormsDisplay.Visibility = translationTextBlock.Visibility;
		}

		#region ICardControl Members

		public FontFamily SmallFontFamily {
			get { return translationTextBlock.FontFamily; }
			set { translationTextBlock.FontFamily = alternativeFormsDisplay.CardFonts.SmallFontFamily = value; }
		}

		public FontStyle SmallFontStyle {
			get { return translationTextBlock.FontStyle; }
			set { translationTextBlock.FontStyle = alternativeFormsDisplay.CardFonts.SmallFontStyle = value; }
		}

		public FontWeight SmallFontWeight {
			get { return translationTextBlock.FontWeight; }
			set { translationTextBlock.FontWeight = alternativeFormsDisplay.CardFonts.SmallFontWeight = value; }
		}

		public double SmallFontSize {
			get { return translationTextBlock.FontSize; }
			set { translationTextBlock.FontSize = alternativeFormsDisplay.CardFonts.SmallFontSize = value; }
		}

		public FontFamily LargeFontFamily {
			get { return wordTextBlock.FontFamily; }
			set { wordTextBlock.FontFamily = value; }
		}

		public FontStyle LargeFontStyle {
			get { return wordTextBlock.FontStyle; }
			set { wordTextBlock.FontStyle = value; }
		}

		public FontWeight LargeFontWeight {
			get { return wordTextBlock.FontWeight; }
			set { wordTextBlock.FontWeight = value; }
		}

		public double LargeFontSize {
			get { return wordTextBlock.FontSize; }
			set { wordTextBlock.FontSize = value; }
		}
		#endregion
	}
}
