namespace CyroTix.MultiLang
{
    /// <summary>
    /// Translation of a "number#default text" string in place, e.g. "384#Neu".T().
    /// </summary>
    public static class LangStringExtensions
    {
        /// <summary>
        /// The text in the current language, with args filled into its placeholders; the same as
        /// <see cref="LangHelper.T(string, object[])"/>.
        /// </summary>
        public static string T(this string text, params object[] args)
        {
            return LangHelper.T(text, args);
        }
    }
}
