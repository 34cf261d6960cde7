/*
 * Shows one card at a time, its word and alternative forms, and answers each reply with a colored
 * flash, a fading message and optional system sounds. Subclasses decide correctness and call
 * DoCorrectAnswer or DoWrongAnswer. A correct answer raises CorrectAnswer and then asks NextCard
 * handlers for the next card; a wrong answer keeps the current card. When no next card comes,
 * input is disabled and the display hides once the message has faded. HasEnded is stored as
 * Visibility, so an ended display is hidden but keeps its layout space.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LanguageCards;
using System.Windows.Media.Animation;
using System.Media;

namespace LanguageCards.UI {
	/// <summary>
	/// Handlers set NextCard to supply the following card; leaving it null means there is none.
	/// </summary>
	public class NextCardEventArgs : EventArgs {
		public NextCardEventArgs() {
		}

		public Card NextCard { get; set; }
	}

	public class FlashCardDisplay : DockPanel, IFlashCardDisplay, ICardControl {

		static readonly Color CorrectAnswerColor = Colors.Green;
		static readonly Color WrongAnswerColor = Colors.Red;
		static readonly Brush CorrectAnswerBrush = Brushes.Green;
		static readonly Brush WrongAnswerBrush = Brushes.Red;

		protected enum MessageType {
			CorrectAnswer,
			WrongAnswer
		}

		readonly TextBox wordTextBox = new TextBox() {
			BorderThickness = new Thickness(0),
			IsReadOnly = true,
			TextAlignment = System.Windows.TextAlignment.Center,
			Margin = new Thickness(5)
		};

		readonly AlternativeFormsDisplay alternativeFormsDisplay = new AlternativeFormsDisplay() {
			Margin = new Thickness(0, 2, 0, 2)
		};

		readonly Label messageLabel = new Label() {
			Content = "Correct Answer!/Wrong Answer!",
			Visibility = System.Windows.Visibility.Hidden,
			Margin = new Thickness(0, 5, 0, 0),
			FontSize = 18,
			FontWeight = FontWeights.Bold
		};

		/// <summary>
		/// Each flash lasts 0.5 s: the control color turns green or red by 0.25 s and returns by
		/// 0.5 s.
		/// </summary>
		readonly ColorAnimationUsingKeyFrames correctAnswerAnimation = new ColorAnimationUsingKeyFrames() {
			Duration = new Duration(TimeSpan.FromSeconds(.5))
		};

		readonly ColorAnimationUsingKeyFrames wrongAnswerAnimation = new ColorAnimationUsingKeyFrames() {
			Duration = new Duration(TimeSpan.FromSeconds(.5))
		};

		/// <summary>
		/// Shared by the panel and the word box, so one color animation flashes both. It is created
		/// in code and is not frozen, so it can be animated.
		/// </summary>
		readonly SolidColorBrush backgroundBrush = new SolidColorBrush(SystemColors.ControlColor);

		/// <summary>
		/// Its Completed handler ends the display after the last card.
		/// </summary>
		readonly DoubleAnimation messageFadeOutAnimation = new DoubleAnimation() {
			Duration = new Duration(TimeSpan.FromSeconds(1.5)),
			From = 1,
			To = 0
		};

		public FlashCardDisplay() {
			wordTextBox.Background = backgroundBrush;

			Children.Add(wordTextBox);
			SetDock(wordTextBox, Dock.Top);

			Children.Add(alternativeFormsDisplay);
			SetDock(alternativeFormsDisplay, Dock.Top);

			Children.Add(messageLabel);
			SetDock(messageLabel, Dock.Bottom);

			Background = backgroundBrush;

			correctAnswerAnimation.KeyFrames.Add(new LinearColorKeyFrame(SystemColors.ControlColor, KeyTime.FromPercent(0)));
			correctAnswerAnimation.KeyFrames.Add(new LinearColorKeyFrame(CorrectAnswerColor, KeyTime.FromPercent(.5)));
			correctAnswerAnimation.KeyFrames.Add(new LinearColorKeyFrame(SystemColors.ControlColor, KeyTime.FromPercent(1)));

			wrongAnswerAnimation.KeyFrames.Add(new LinearColorKeyFrame(SystemColors.ControlColor, KeyTime.FromPercent(0)));
			wrongAnswerAnimation.KeyFrames.Add(new LinearColorKeyFrame(WrongAnswerColor, KeyTime.FromPercent(.5)));
			wrongAnswerAnimation.KeyFrames.Add(new LinearColorKeyFrame(SystemColors.ControlColor, KeyTime.FromPercent(1)));

			messageFadeOutAnimation.Completed += messageFadeOutAnimation_Completed;

			// The display starts hidden until Start or Show supplies a card.
			HasEnded = true;
		}

		public Card Card { get; private set; }

		public event EventHandler<EventArgs> CorrectAnswer;
		public event EventHandler<EventArgs> WrongAnswer;

		/// <summary>
		/// The label becomes visible, but the fade drives its opacity down to zero without hiding
		/// it; From = 1 restarts each message fully opaque.
		/// </summary>
		protected void ShowMessage(string message, MessageType messageType) {
			messageLabel.Content = message;

			AnimationTimeline animation;
			switch (messageType) {
				case MessageType.CorrectAnswer:
					messageLabel.Foreground = CorrectAnswerBrush;
					animation = correctAnswerAnimation;
					break;
				case MessageType.WrongAnswer:
					messageLabel.Foreground = WrongAnswerBrush;
					animation = wrongAnswerAnimation;
					break;
				default:
					throw new ArgumentOutOfRangeException("messageType");
			}

			messageLabel.Visibility = Visibility.Visible;

			backgroundBrush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
			messageLabel.BeginAnimation(OpacityProperty, messageFadeOutAnimation);
		}

		/// <summary>
		/// CorrectAnswer handlers still see the answered card in Card; only afterwards can
		/// GetNextCard replace it.
		/// </summary>
		protected virtual void DoCorrectAnswer(string message){
			ShowMessage(message ?? "Correct!", MessageType.CorrectAnswer);
			if (UseSounds) {
				SystemSounds.Exclamation.Play();
			}
			if (CorrectAnswer != null) {
				CorrectAnswer(this, EventArgs.Empty);
			}
			GetNextCard();
		}

		protected virtual void DoWrongAnswer(string message) {
			ShowMessage(message ?? "Incorrect!", MessageType.WrongAnswer);
			if (UseSounds) {
				SystemSounds.Hand.Play();
			}
			if (WrongAnswer != null) {
				WrongAnswer(this, EventArgs.Empty);
			}
		}

		public bool UseSounds { get; set; }

		#region IFlashCardDisplay Members

		public bool IsPaused { get; protected set; }

		/// <summary>
		/// Pausing only sets IsPaused, and once the display has ended neither Pause nor Resume
		/// changes it.
		/// </summary>
		public virtual void Pause() {
			if (!HasEnded) {
				IsPaused = true;
			}
		}

		public virtual void Resume() {
			if (!HasEnded) {
				IsPaused = false;
			}
		}

		public bool HasEnded {
			get { return Visibility == Visibility.Hidden ; }
			protected set { Visibility = value ? Visibility.Hidden : Visibility.Visible; }
		}

		public event EventHandler<NextCardEventArgs> NextCard;

		/// <summary>
		/// With several handlers, the card left by the last one wins. A non-null card is shown at
		/// once; otherwise the current card stays until the message fade completes.
		/// </summary>
		protected void GetNextCard() {
			var args = new NextCardEventArgs();
			if (NextCard != null) {
				NextCard(this, args);
			}
			if (args.NextCard != null) {
				Show(args.NextCard);
			}
			else {
				IsInputEnabled = false;
			}
		}

		private bool isInputEnabled = true;
		protected virtual bool IsInputEnabled {
			get { return isInputEnabled; }
			set { isInputEnabled = value; }
		}

		/// <summary>
		/// Hides the display only after GetNextCard found no card, so the final message finishes
		/// fading first.
		/// </summary>
		void messageFadeOutAnimation_Completed(object sender, EventArgs e) {
			if (!IsInputEnabled) {
				IsInputEnabled = true;
				HasEnded = true;
			}
		}

		public void Start() {
			GetNextCard();
		}

		/// <summary>
		/// A null card clears the word and ends the display; a non-null card makes it visible
		/// again.
		/// </summary>
		public virtual void Show(Card card) {
			Card = card;

			if (card != null) {
				wordTextBox.Text = card.Word;
				alternativeFormsDisplay.SetCard(card);
				HasEnded = false;
			}
			else {
				wordTextBox.Text = string.Empty;
				HasEnded = true;
			}

		}

		#endregion


		#region ICardControl Members

		/// <summary>
		/// Small font settings go to the alternative forms display's CardFonts and large ones to
		/// the word box; the message label keeps its own fixed size 18 bold font.
		/// </summary>
		public virtual System.Windows.Media.FontFamily SmallFontFamily {
			get { return alternativeFormsDisplay.CardFonts.SmallFontFamily; }
			set { alternativeFormsDisplay.CardFonts.SmallFontFamily = value; }
		}

		public virtual System.Windows.FontStyle SmallFontStyle {
			get { return alternativeFormsDisplay.CardFonts.SmallFontStyle; }
			set { alternativeFormsDisplay.CardFonts.SmallFontStyle = value; }
		}

		public virtual System.Windows.FontWeight SmallFontWeight {
			get { return alternativeFormsDisplay.CardFonts.SmallFontWeight; }
			set { alternativeFormsDisplay.CardFonts.SmallFontWeight = value; }
		}

		public virtual double SmallFontSize {
			get { return alternativeFormsDisplay.CardFonts.SmallFontSize; }
			set { alternativeFormsDisplay.CardFonts.SmallFontSize = value; }
		}

		public virtual System.Windows.Media.FontFamily LargeFontFamily {
			get { return wordTextBox.FontFamily; }
			set { wordTextBox.FontFamily = value; }
		}

		public virtual System.Windows.FontStyle LargeFontStyle {
			get { return wordTextBox.FontStyle; }
			set { wordTextBox.FontStyle = value; }
		}

		public virtual System.Windows.FontWeight LargeFontWeight {
			get { return wordTextBox.FontWeight; }
			set { wordTextBox.FontWeight = value; }
		}

		public virtual double LargeFontSize {
			get { return wordTextBox.FontSize; }
			set { wordTextBox.FontSize = value; }
		}
		#endregion
	}

}
