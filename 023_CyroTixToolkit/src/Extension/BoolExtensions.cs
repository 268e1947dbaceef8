/*
 * Returns the LangHelper translation of the yes or the no text key for a bool value.
 */
namespace CyroTix.Toolkit.Extension
{
    using CyroTix.MultiLang;

    public static class BoolExtensions
    {
        public static string GetYesNoTranslation(this bool value)
        {
            if (value)
            {
                return LangHelper.T("636#Ja");
            }

            return LangHelper.T("638#Nein");
        }
    }
}
