/*
 * Holds the user-facing help texts for programs, runs and progress indicators, and shows the
 * progress-indicator help in an information message box. The singular and plural texts share one
 * explanation paragraph, placed after a blank line.
 */
using System;
using System.Windows.Forms;

using LanguageCards;

namespace LanguageCards.UI
{
    public static class Messages
    {
        public static readonly string ProgramInfoMessage =
            "A program is a collection of decks and games organized into one file." + Environment.NewLine + Environment.NewLine +
            "With a program all your decks, games and statistics are in one place so you can't misplace them and they can easily be transferred from computer to computer.";
        public static readonly string RunInfoMessage =
@"A run is a series of consecutive games using the same set of cards, for which you can view your progress.";


        /// <summary>
        /// As a constant it is ready for the static field initializers below, whatever order they
        /// are written in.
        /// </summary>
        private const string ProgressIndicatorExplanation =
@"The further across the window from left to right the red bar gets, the further through the game you are; the narrower the bar is, the fewer mistakes you are making.";

        private static readonly string SingularProgressIndicatorMessage =
            "The progress indicator provides a general guide as to how well you are doing at the game." + Environment.NewLine + Environment.NewLine +
            ProgressIndicatorExplanation;
        private static readonly string PluralProgressIndicatorMessage =
            "Progress indicators provide a general guide as to how well you are doing at games." + Environment.NewLine + Environment.NewLine +
            ProgressIndicatorExplanation;

        /// <summary>
        /// singleIndicator chooses the singular or plural text; the caption, OK button and
        /// information icon are the same either way.
        /// </summary>
        public static void ShowProgressIndicatorInfo(IWin32Window owner, bool singleIndicator)
        {
            MessageBox.Show(owner, singleIndicator ?
                SingularProgressIndicatorMessage :
                PluralProgressIndicatorMessage,
                "Progress Indicator", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
