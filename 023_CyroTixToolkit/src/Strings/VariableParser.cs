using System;
using System.Globalization;
using System.Text;

namespace CyroTix.Toolkit.Strings
{
    /// <summary>
    /// Resolves the variables of a number mask. A variable stands in braces and is matched
    /// case-insensitively: <c>{Client}</c> the client id, <c>{Table}</c> the table number,
    /// <c>{ClientKey}</c> the client's catalog key. Other text, '#' runs and unknown braces stay
    /// as they are.
    /// </summary>
    public static class VariableParser
    {
        /// <summary>
        /// Replaces the variables of <paramref name="mask"/>; <paramref name="clientKey"/> is
        /// called once, and only when the mask names {ClientKey}.
        /// </summary>
        public static string ParseSequenceDefinition(string mask, int clientId, int tblNo, Func<string> clientKey)
        {
            if (string.IsNullOrEmpty(mask))
                return mask ?? string.Empty;
            var result = new StringBuilder(mask.Length);
            string key = null;
            var pos = 0;
            while (pos < mask.Length)
            {
                var open = mask.IndexOf('{', pos);
                var close = open < 0 ? -1 : mask.IndexOf('}', open + 1);
                if (close < 0)
                {
                    result.Append(mask, pos, mask.Length - pos);
                    break;
                }
                result.Append(mask, pos, open - pos);
                var name = mask.Substring(open + 1, close - open - 1);
                if (name.Equals("Client", StringComparison.OrdinalIgnoreCase))
                    result.Append(clientId.ToString(CultureInfo.InvariantCulture));
                else if (name.Equals("Table", StringComparison.OrdinalIgnoreCase))
                    result.Append(tblNo.ToString(CultureInfo.InvariantCulture));
                else if (name.Equals("ClientKey", StringComparison.OrdinalIgnoreCase))
                    result.Append(key ??= clientKey?.Invoke() ?? string.Empty);
                else
                    result.Append(mask, open, close - open + 1);
                pos = close + 1;
            }
            return result.ToString();
        }
    }
}
