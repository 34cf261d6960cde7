namespace LanguageCards
{
    /// <summary>
    /// What a column of a delimited file holds; the numbers are the Tags of the column header choices.
    /// </summary>
    public enum DelimitedFieldDefinitionType
    {
        Ignore = 0,
        Word = 1,
        Translation = 2,
        Frequency = 3,
        AlternativeForm = 4
    }
}
