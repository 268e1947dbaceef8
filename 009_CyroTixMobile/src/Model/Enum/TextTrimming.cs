namespace CyroTix.Mobile.Model.Enum
{
    /// <summary>
    /// Text trimming options; the explicit values 0 to 3 keep the numbers stable if the order
    /// changes.
    /// </summary>
    public enum TextTrimming
    {
        //
        // Summary:
        //     No trimming applied.
        None = 0,
        //
        // Summary:
        //     Trim text and append an ellipsis "..." after the trimmed text.
        CharacterEllipsis = 1,
        //
        // Summary:
        //     Trim text and append an ellipsis "..." after the last white space.
        WordEllipsis = 2,
        //
        // Summary:
        //     Trim text, but perform no ellipsis.
        Clip = 3
    }
}
