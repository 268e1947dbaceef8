namespace CyroTix.Toolkit.Enums
{
    /// <summary>
    /// The kinds of files a web package holds, named as their extension (parsed from it ignoring case). The text kinds
    /// are written as the names of their templates in the web package editor's resources.
    /// </summary>
    // ReSharper disable InconsistentNaming
    public enum FileExtensions
    {
        css,
        erb,
        js,
        Bmp,
        Png,
        Ico,
        Jpg
    }
}
