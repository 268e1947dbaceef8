using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View.Mobile
{
    /// <summary>
    /// Stored element of the mobile card. The derived types are named for the XML serializer,
    /// which cannot store a list typed by the IMobileElement interface.
    /// </summary>
    [LanronoSerializable]
    [XmlInclude(typeof(MobileField))]
    [XmlInclude(typeof(MobileSeparator))]
    [XmlInclude(typeof(MobileDrawnField))]
    public abstract class MobileElement : IMobileElement
    {
        public MultiLangString Name { get; set; }
    }

    /// <summary>
    /// Field on the mobile card.
    /// </summary>
    [LanronoSerializable]
    public class MobileField : MobileElement
    {
        public MobileField()
        {
            IsEditable = true;
        }

        public MobileField(Field field)
        {
            DbField = field;
            FId = field.FId;
            Name = field.Name;
            IsEditable = field.IsEditable;
            IsMandatory = field.IsMandatory;
        }

        [XmlAttribute]
        public int FId { get; set; }

        [XmlIgnore]
        public Field DbField { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool IsEditable { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsMandatory { get; set; }
    }

    /// <summary>
    /// Separator line with an optional caption.
    /// </summary>
    [LanronoSerializable]
    public class MobileSeparator : MobileElement
    {
    }

    /// <summary>
    /// Fixed text on the mobile card.
    /// </summary>
    [LanronoSerializable]
    public class MobileDrawnField : MobileElement
    {
    }

    /// <summary>
    /// Column of the mobile sub-trans table.
    /// </summary>
    [LanronoSerializable]
    public class MobileUtransTableField : PackagedFieldAdapter
    {
        public MobileUtransTableField()
        {
        }

        public MobileUtransTableField(Field field) : base(field)
        {
        }

        /// <summary>
        /// 0 means automatic width.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Width { get; set; }
    }
}
