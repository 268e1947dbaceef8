/*
 * Holds a language source as a language plus a description, shown as "lang (description)" and
 * parsed back from that form by the one-string constructor. Ordering, equality and hashing use
 * only Lang, so items with different descriptions count as equal.
 */
using System;

namespace CyroTix.MultiLang
{
    /// <summary>
    /// Liste der Sprach-Quellen
    /// </summary>
    public class LanguageSourceItem : IComparable<LanguageSourceItem>
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="lang"></param>
        /// <param name="description"></param>
        public LanguageSourceItem(string lang, string description)
        {
            Lang = lang;
            Description = description;
        }

        /// <summary>
        /// Splits on " (", so "de (Manual)" gives Lang "de" and Description "Manual"; any other
        /// number of parts leaves both properties null.
        /// </summary>
        public LanguageSourceItem(string displayedLang)
        {
            var words = displayedLang.Split( new string[]{" ("}, StringSplitOptions.None);
            if (words.Length != 2)
                return;
            Lang = words[0];
            // TrimEnd removes every trailing ')', not only the one closing the description.
            Description = words[1].TrimEnd(")".ToCharArray());
        }

        /// <summary>
        /// Sprache des Quellstexts
        /// </summary>
        public string Lang { get; set; }
        /// <summary>
        /// textliche Beschreibung des Quells
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// returns concat of lang and description
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"{Lang} ({Description})";
        }

        public int CompareTo(LanguageSourceItem other)
        {
            // Ordinal comparison of Lang alone, whereas Equals compares with the invariant
            // culture.
            return string.CompareOrdinal(Lang, other.Lang);
        }

        public override bool Equals(object obj)
        {
            var other = obj as LanguageSourceItem;
            if (other == null) return false;
            return string.Compare(Lang, other.Lang, StringComparison.InvariantCulture) == 0;
        }

        public override int GetHashCode()
        {
            // The hash follows Lang only, so equal items share a hash; a null Lang gives 0.
            return Lang == null ? 0 : Lang.GetHashCode();
        }
    }
}
