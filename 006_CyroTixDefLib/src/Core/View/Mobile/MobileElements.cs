using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.View.Mobile
{
    /// <summary>
    /// Field on the mobile card.
    /// </summary>
    [LanronoSerializable]
    public class MobileField : PackagedFieldAdapter, IMobileElement
    {
        public MobileField()
        {
            IsEditable = true;
        }

        public MobileField(Field field) : base(field)
        {
            IsEditable = field.IsEditable;
            IsMandatory = field.IsMandatory;
        }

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
    public class MobileSeparator : IMobileElement
    {
        public MultiLangString Name { get; set; }
    }

    /// <summary>
    /// Fixed text on the mobile card.
    /// </summary>
    [LanronoSerializable]
    public class MobileDrawnField : IMobileElement
    {
        public MultiLangString Name { get; set; }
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
