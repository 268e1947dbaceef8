/*
 * Serializable multi-language string for definition catalogs, whose text depends on the calling
 * thread's session language.
 */
using System.Globalization;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Language
{
    [LanronoSerializable]
    public sealed class MultiLangStringDefCat : MultiLangString
    {
        internal static new readonly MultiLangStringDefCat EmptyMls = new MultiLangStringDefCat("", true);

        public MultiLangStringDefCat(MultiLangString baseMls) : base(baseMls)
        {
        }

        public MultiLangStringDefCat(string defaultOnly, bool setAll=false) : base(defaultOnly, setAll)
        {
        }

        public override string ToString()
        {
            // With LangDbEntry of 0 or less, this object's own value for that language is used,
            // and null becomes an empty string. Otherwise the language table is asked for the key
            // "entry#Default"; for example, entry 42 with no Default gives "42#42".
            return LangDbEntry <= 0 ? (Get(SecurityToken.FromThread().TwoLetterIsoName) ?? "") : LHLang.Instance(SecurityToken.FromThread().TwoLetterIsoName).T(LangDbEntry + "#" + (Default ?? LangDbEntry.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
