/*
 * Holds one tag as an Id/value pair plus the package it belongs to, serialized as attributes of a
 * Tag element. A tag is disabled by prefixing its Id with DisabledSign, so enabling and disabling
 * rewrite the Id instead of keeping a separate flag.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Core.Db
{
    [LanronoSerializable]
    [XmlType("Tag")]
    public class FieldTag
    {
        public FieldTag() { }

        public FieldTag(string id, string value, int packageId)
        {
            Id = id;
            Value = value;
            PackageId = packageId;
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [DefaultValue(0)]
        [XmlAttribute]
        public int PackageId { get; set; }

        /// <summary>
        ///     setting this property must result in replacing the id with a disabled id
        /// </summary>
        [XmlIgnore]
        public bool IsEnabled
        {
            get { return Id == null || (Id.StartsWith(DisabledSign.ToString()) == false); }
            set
            {
                // Only real state changes touch the Id: disabling "Unit" gives "~Unit", and
                // enabling "~Unit" strips one character back to "Unit"; a null Id counts as
                // enabled, and disabling it yields "~".
                if (IsEnabled && value)
                    return;
                if ((IsEnabled == false) && (value == false))
                    return;
                if (IsEnabled && (value == false))
                    Id = string.Concat(DisabledSign, Id);
                if ((IsEnabled == false) && value)
                {
                    if (Id == null) return;
                    Id = Id.Substring(1);
                }
            }
        }

        [XmlIgnore]
        public const char DisabledSign = '~';
    }
}
