namespace IxdaLix.General
{
    /// <summary>
    /// The character that separates the fields of a delimited text file.
    /// </summary>
    public enum Delimiter
    {
        Comma,
        Tab
    }
}
