/*
 * Joins a card name from one or two parts, so ("Orders", "Open") gives "Orders - Open", while a
 * null or empty second part returns only the first.
 */
using System.Text;

namespace CyroTix.Mobile.UI.Pages.Card.Model
{
    public static  class CardNameFormatter
    {
        private static readonly StringBuilder Builder = new StringBuilder();

        public static string GetFormattedCardName(string first, string second = null)
        {
            Builder.Clear();
            Builder.Append(first);
            if (!string.IsNullOrEmpty(second))
            {
                Builder.Append(" - ").Append(second);
            }
            return Builder.ToString();
        }
    }
}
