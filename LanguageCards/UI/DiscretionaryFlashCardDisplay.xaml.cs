using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LanguageCards.UI
{
	/// <summary>
	/// Interaction logic for DiscretionaryFlashCardDisplay.xaml
	/// </summary>
	public partial class DiscretionaryFlashCardDisplay
	{
		#region Constants

		private const int MultiChoiceTimerInterval = 3000;

		#endregion

		#region Fields

		/// <summary>
		/// Started by Show and Resume, and stopped by a reveal, by Pause or by its own tick.
		/// </summary>
		private readonly System.Windows.Forms.Timer multiChoiceTimer = new System.Windows.Forms.Timer { Interval = MultiChoiceTimerInterval };

		#endregion

		#region Constructors

		public DiscretionaryFlashCardDisplay()
		{
			InitializeComponent();

			IsMultiChoiceVisible = false;

			multiChoiceTimer.Tick += multiChoiceTimer_Elapsed;
			KeyUp += DiscretionaryFlashCardDisplay_KeyUp;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Stops the timer first so it does not tick again for this card, records a wrong answer
		/// with a message, then switches to the multiple-choice view.
		/// </summary>
		private void multiChoiceTimer_Elapsed(object sender, EventArgs e)
		{
			multiChoiceTimer.Enabled = false;
			DoWrongAnswer("Your time is up!");
			IsMultiChoiceVisible = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The main panel is collapsed whenever the multiple-choice view is shown and visible
		/// whenever it is hidden, so the two take turns.
		/// </summary>
		protected override bool IsMultiChoiceVisible
		{
			get { return base.IsMultiChoiceVisible; }
			set
			{
				base.IsMultiChoiceVisible = value;
				mainPanel.Visibility = (value ? Visibility.Collapsed : Visibility.Visible);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Resets the view to the unrevealed state: the translation is filled in but hidden, the
		/// answer buttons are hidden, and the countdown starts.
		/// </summary>
		public override void Show(Card card)
		{
			base.Show(card);

			IsMultiChoiceVisible = false;

			showAnswerLabel.Content = "Guess the correct translation";
			showAnswer.Visibility = Visibility.Visible;
			translation.Text = card.Translation;
			translation.Visibility = Visibility.Hidden;
			answerButtonPanel.Visibility = Visibility.Hidden;

			multiChoiceTimer.Enabled = true;
		}

		#endregion

		/// <summary>
		/// Stopping the timer first keeps a later time-out from marking the card wrong once the
		/// learner has revealed it.
		/// </summary>
		private void showAnswer_Click(object sender, RoutedEventArgs e)
		{
			multiChoiceTimer.Enabled = false;

			showAnswerLabel.Content = "The correct translation is:";
			showAnswer.Visibility = Visibility.Collapsed;
			translation.Visibility = Visibility.Visible;
			answerButtonPanel.Visibility = Visibility.Visible;
			correct.Focus();
		}

		private void correct_Click(object sender, RoutedEventArgs e)
		{
			DoCorrectAnswer(null);
		}

		/// <summary>
		/// After recording the wrong answer, moves on to the next card itself.
		/// </summary>
		private void incorrect_Click(object sender, RoutedEventArgs e)
		{
			DoWrongAnswer(null);
			GetNextCard();
		}

		#region Properties

		#region Small Text Properties

		/// <summary>
		/// The small font settings also style the translation text.
		/// </summary>
		public override FontFamily SmallFontFamily
		{
			get
			{
				return base.SmallFontFamily;
			}
			set
			{
				base.SmallFontFamily = value;
				translation.FontFamily = value;
			}
		}

		public override FontStyle SmallFontStyle
		{
			get
			{
				return base.SmallFontStyle;
			}
			set
			{
				base.SmallFontStyle = value;
				translation.FontStyle = value;
			}
		}

		public override FontWeight SmallFontWeight
		{
			get
			{
				return base.SmallFontWeight;
			}
			set
			{
				base.SmallFontWeight = value;
				translation.FontWeight = value;
			}
		}

		public override double SmallFontSize
		{
			get
			{
				return base.SmallFontSize;
			}
			set
			{
				base.SmallFontSize = value;
				translation.FontSize = value;
			}
		}

		#endregion

		/// <summary>
		/// Disabling input also disables the reveal button and both answer buttons.
		/// </summary>
		protected override bool IsInputEnabled
		{
			get { return base.IsInputEnabled; }
			set
			{
				base.IsInputEnabled = value;
				showAnswer.IsEnabled = value;
				answerButtonPanel.IsEnabled = value;
			}
		}

		#endregion

		#region Methods

		public override void Pause()
		{
			if (!HasEnded && !IsPaused)
			{
				multiChoiceTimer.Enabled = false;
				IsPaused = true;
			}
		}

		public override void Resume()
		{
			if (!HasEnded && IsPaused)
			{
				// The timer restarts only while the card is still unrevealed; after a time-out or
				// a reveal there is nothing left to time.
				if (!IsMultiChoiceVisible && !answerButtonPanel.IsVisible)
				{
					multiChoiceTimer.Enabled = true;
				}
				IsPaused = false;
			}
		}

		private void DiscretionaryFlashCardDisplay_KeyUp(object sender, KeyEventArgs e)
		{
			if (answerButtonPanel.Visibility == Visibility.Visible)
			{
				if (e.Key == Key.C)
				{
					correct_Click(this, new RoutedEventArgs());
					e.Handled = true;
				}
				else if (e.Key == Key.I)
				{
					incorrect_Click(this, new RoutedEventArgs());
					e.Handled = true;
				}
			}
		}

		#endregion
	}
}
