using System;

namespace IxdaLix.Controls
{
    /// <summary>
    /// A choice shown by MultiChoiceDisplay: the text on its button and the value it stands for.
    /// </summary>
    public class Choice
    {
        public Choice(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// Reports which choice of a MultiChoiceDisplay was selected, and at what index.
    /// </summary>
    public class ChoiceSelectedEventArgs : EventArgs
    {
        public ChoiceSelectedEventArgs(int index, Choice choice)
        {
            Index = index;
            Choice = choice;
        }

        public int Index { get; private set; }
        public Choice Choice { get; private set; }
    }
}
