/*
 * Describes one column of a delimited line: its position, what kind of data it holds and, for
 * alternative forms, which form. Compare reports whether two definitions claim the same kind of
 * data.
 */
using System;

namespace LanguageCards.UI
{
    public class DelimitedFieldDefinition
    {
        public int Index { get; private set; }
        public DelimitedFieldDefinitionType Type { get; private set; }
        public string AlternativeFormName { get; private set; }

        public DelimitedFieldDefinition(int index, DelimitedFieldDefinitionType type, string alternativeFormName)
        {
            Index = index;
            Type = type;
            AlternativeFormName = alternativeFormName;
        }

        /// <summary>
        /// False for a null argument. Ignore columns never match anything, even other Ignore
        /// columns. The next three kinds match on Type alone, so their names play no part.
        /// </summary>
        public bool Compare(DelimitedFieldDefinition fieldDefinition)
        {
            if (fieldDefinition == null)
                return false;

            switch (Type)
            {
                case DelimitedFieldDefinitionType.Ignore:
                    return false;
                case DelimitedFieldDefinitionType.Frequency:
                case DelimitedFieldDefinitionType.Word:
                case DelimitedFieldDefinitionType.Translation:
                    return fieldDefinition.Type == Type;
                // Only the names are compared here; the other definition's Type is not checked.
                case DelimitedFieldDefinitionType.AlternativeForm:
                    return fieldDefinition.AlternativeFormName == AlternativeFormName;
                default:
                    // Reached only by enum values outside the named cases.
                    throw new ArgumentException("Invalid field definition.");
            }
        }
    }
}
