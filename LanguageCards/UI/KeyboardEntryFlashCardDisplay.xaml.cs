/*
 * Shows a flash card whose answer is typed instead of picked. The typed text is checked against
 * the card's translation, and a wrong answer reveals the inherited multiple choices. The `panel`
 * control is visible only while those choices are hidden.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxdaLix.Controls;

namespace LanguageCards.UI
{
	/// <summary>
	/// Interaction logic for KeyboardEntryFlashCardDisplay.xaml
	/// </summary>
	public partial class KeyboardEntryFlashCardDisplay : MultiChoiceFlashCardDisplay
	{
		public KeyboardEntryFlashCardDisplay()
			: base()
		{
			InitializeComponent();

			// Each card starts in typing mode, so the choices stay hidden until a wrong answer.
			IsMultiChoiceVisible = false;
		}

		private void ok_Click(object sender, RoutedEventArgs e)
		{
			// The answer is right when it is the whole translation or one whole meaning of it, not
			// when it is only a fragment of one.
			string typed = answer.Text.Trim();
			// Example: for the translation "house/home", the candidates are "house", "home" and
			// "house/home". A typed " Home " is trimmed and matches "home", because case is
			// ignored. An empty entry is always wrong.
			if (typed != string.Empty && this.Card.Translation.Split(new[] { DictionaryConverter.DuplicateCardDelimiter, "/", ",", ";" }, StringSplitOptions.None)
				.Concat(new[] { this.Card.Translation })
				.Any(meaning => string.Equals(meaning.Trim(), typed, StringComparison.CurrentCultureIgnoreCase)))
				this.DoCorrectAnswer(null);
			else
				this.DoWrongAnswer(null);
		}

		protected override bool IsMultiChoiceVisible
		{
			get
			{
				return base.IsMultiChoiceVisible;
			}
			set
			{
				base.IsMultiChoiceVisible = value;

				// `panel` is always in the opposite state to the multiple choices.
				if (value)
					panel.Visibility = Visibility.Collapsed;
				else
					panel.Visibility = Visibility.Visible;
			}
		}

		protected override void DoWrongAnswer(string message)
		{
			base.DoWrongAnswer(message);

			// After a wrong typed answer, the choices are offered instead of another try at
			// typing.
			IsMultiChoiceVisible = true;
		}

		public override void Show(Card card)
		{
			base.Show(card);

			// This is reset after `base.Show` because a wrong answer on the previous card left the
			// choices showing.
			IsMultiChoiceVisible = false;

			answer.Visibility = Visibility.Visible;
			ok.Visibility = Visibility.Visible;

			answer.Text = string.Empty;
			answer.Focus();
		}

		public override System.Windows.Media.FontFamily SmallFontFamily
		{
			get
			{
				return base.SmallFontFamily;
			}
			set
			{
				base.SmallFontFamily = value;
				// Each font setter also copies the value to `answer`, so the typed text uses the
				// card's small font.
				answer.FontFamily = value;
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
				answer.FontStyle = value;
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
				answer.FontWeight = value;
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
				answer.FontSize = value;
			}
		}

        protected override bool IsInputEnabled
        {
            get
            {
                return base.IsInputEnabled;
            }
            set
            {
                base.IsInputEnabled = value;
                answerPanel.IsEnabled = value;
            }
        }
    }
}
