using System.Collections.Generic;
using System.Text;

namespace ZalneVio.Common.Util
{
    /// <summary>
    /// Stores a set of global right ids (T_GlobalRight.GlobalRight) as text: one character per id from 0 upwards,
    /// '1' where the id is set and '0' where it is not.
    /// </summary>
    public static class BitEncoder
    {
        /// <summary>
        /// Encodes the ids (negative ones are skipped) as a '0'/'1' string as long as the highest id plus one.
        /// </summary>
        public static string EncodeBits(IEnumerable<int> bits)
        {
            var sb = new StringBuilder();
            if (bits == null)
                return string.Empty;
            foreach (var bit in bits)
            {
                if (bit < 0)
                    continue;
                if (sb.Length <= bit)
                    sb.Append('0', bit + 1 - sb.Length);
                sb[bit] = '1';
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gives the ids whose character is '1', in ascending order; null or empty text gives no ids.
        /// </summary>
        public static List<int> DecodeBits(string encoded)
        {
            var bits = new List<int>();
            if (string.IsNullOrEmpty(encoded))
                return bits;
            for (var i = 0; i < encoded.Length; i++)
                if (encoded[i] == '1')
                    bits.Add(i);
            return bits;
        }
    }
}
