/*
 * Adds a multiple-choice question to the flash card display. For each card shown, it mixes that
 * card with a random subset of Choices and lists their translations, and picking one records a
 * correct or wrong answer. While the choices are visible, key presses are mapped to choices
 * through MultiChoiceDisplay.GetKeyChoiceIndex. The small-font and input-enabled overrides also
 * apply their values to the choice control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IxdaLix.Controls;

namespace LanguageCards.UI
{
    public class MultiChoiceFlashCardDisplay : FlashCardDisplay
    {
        #region Fields

        private readonly Label multiChoiceLabel = new Label
        {
            Content = "Select what you think the correct translation is:",
            Margin = new Thickness(0, 5, 0, 5)
        };

        private readonly ScrollViewer multiChoiceScrollViewer = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private readonly MultiChoiceDisplay multiChoiceDisplay = new MultiChoiceDisplay();
        /// <summary>
        /// The pool of candidate cards, filled by callers through Choices; Show draws from it each
        /// time.
        /// </summary>
        private readonly List<Card> choices = new List<Card>();
        private readonly Random random = new Random();
        /// <summary>
        /// -1 means no limit; MaxChoicesShown rejects any other value below 2.
        /// </summary>
        private int maxChoicesShown = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// DockPanel stacks top-docked children in the order they are added, so the label sits
        /// above the scrolling list.
        /// </summary>
        public MultiChoiceFlashCardDisplay()
        {
            multiChoiceScrollViewer.Content = multiChoiceDisplay;
            multiChoiceDisplay.ChoiceSelected += multiChoiceDisplay_ChoiceSelected;
            Children.Add(multiChoiceLabel);
            DockPanel.SetDock(multiChoiceLabel, Dock.Top);
            Children.Add(multiChoiceScrollViewer);
            DockPanel.SetDock(multiChoiceScrollViewer, Dock.Top);
            KeyUp += MultiChoiceFlashCardDisplay_KeyUp;
        }

        /// <summary>
        /// Acts only while the choices are visible. Keys that GetKeyChoiceIndex does not map give
        /// -1 and are ignored.
        /// </summary>
        private void MultiChoiceFlashCardDisplay_KeyUp(object sender, KeyEventArgs e)
        {
            if (IsMultiChoiceVisible)
            {
                int choice = MultiChoiceDisplay.GetKeyChoiceIndex(e.Key);
                if (choice != -1)
                {
                    multiChoiceDisplay.SelectChoice(choice);
                }
            }
        }

        #endregion

        #region Event Handlers

        private void multiChoiceDisplay_ChoiceSelected(object sender, ChoiceSelectedEventArgs e)
        {
            // Correctness is decided by Card.Equals against the displayed card, not by the
            // position of the choice.
            var choice = (Card)e.Choice.Value;
            if (choice.Equals(Card))
            {
                DoCorrectAnswer(null);
            }
            else
            {
                DoWrongAnswer(null);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The state is the visibility of the choice control itself. The label follows it, and
        /// showing the choices gives them keyboard focus.
        /// </summary>
        protected virtual bool IsMultiChoiceVisible
        {
            get { return multiChoiceDisplay.Visibility == Visibility.Visible; }
            set
            {
                multiChoiceLabel.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
                multiChoiceDisplay.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
                if (value) multiChoiceDisplay.Focus();
            }
        }

		public IList<Card> Choices
		{
			get { return choices; }
		}

        public int MaxChoicesShown
        {
            get { return maxChoicesShown; }
            set
            {
                if (value < 2 && value != -1) throw new ArgumentOutOfRangeException("value");
                maxChoicesShown = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shuffles Choices by sorting on random keys, trims the list, and then inserts the card.
        /// Example: with 6 candidates and MaxChoicesShown 4, RemoveRange(3, 3) leaves 3 others plus
        /// the card, 4 in all. With 2 candidates and the same limit, nothing is trimmed and 3 are
        /// shown.
        /// </summary>
        public override void Show(Card card)
        {
            base.Show(card);

            multiChoiceDisplay.Choices.Clear();

            var choiceCards = new List<Card>();
            choiceCards.AddRange(Choices.OrderBy(choiceCard => random.Next()));
            // The card itself is one of the choices shown, so at most MaxChoicesShown - 1 others are.
            if (MaxChoicesShown != -1 && choiceCards.Count >= MaxChoicesShown) choiceCards.RemoveRange(MaxChoicesShown - 1, choiceCards.Count - MaxChoicesShown + 1);
            // random.Next(Count + 1) allows every position, including after the last choice.
            choiceCards.Insert(random.Next(choiceCards.Count + 1), card);

            foreach (var choiceCard in choiceCards)
            {
                multiChoiceDisplay.Choices.Add(new Choice(choiceCard.Translation, choiceCard));
            }
        }

        /// <summary>
        /// Selects a choice by number through the same control that the key handler uses, and
        /// returns whatever that control reports.
        /// </summary>
        public bool SelectChoice(int choiceNumber)
        {
            return multiChoiceDisplay.SelectChoice(choiceNumber);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The small font settings also style the choice texts.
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
                multiChoiceDisplay.ChoiceFontFamily = value;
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
                multiChoiceDisplay.ChoiceFontStyle = value;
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
                multiChoiceDisplay.ChoiceFontWeight = value;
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
                multiChoiceDisplay.ChoiceFontSize = value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Disabling input also disables the choice control.
        /// </summary>
        protected override bool IsInputEnabled
        {
            get
            {
                return base.IsInputEnabled;
            }

            set
            {
                base.IsInputEnabled = value;
                multiChoiceDisplay.IsEnabled = value;
            }
        }

        #endregion
    }
}
