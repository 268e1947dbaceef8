using System.Xml.Serialization;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Db
{
    /// <summary>
    /// A drawn (computed, read-only) field of a table, looked up by its FId.
    /// </summary>
    [LanronoSerializable]
    public class DbDrawnField
    {
        [XmlAttribute]
        public int FId { get; set; }

        public MultiLangString Description { get; set; }

        /// <summary>
        /// Formula that computes the shown value.
        /// </summary>
        [XmlAttribute]
        public string Formula { get; set; }

        /// <summary>
        /// The description gets its own copy, so editing the copy leaves the source untouched.
        /// </summary>
        public DbDrawnField Copy()
        {
            return new DbDrawnField
            {
                FId = FId,
                Formula = Formula,
                Description = Description == null ? null : Description.Copy()
            };
        }
    }
}
