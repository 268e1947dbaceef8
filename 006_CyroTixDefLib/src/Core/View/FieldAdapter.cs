/*
 * Abstract base for view fields that can be built from a Field, taking its FId, name and display
 * type while keeping the Field itself in DbField. DbField, FId and Name are left out of XML,
 * whereas TableNo, CatalogSourceFId and DisplayType are written as attributes.
 */
namespace CyroTix.DefLib.Core.View
{
    using System.ComponentModel;
    using System.Xml.Serialization;

    using CyroTix.DefLib.Core.Db;
    using CyroTix.DefLib.Core.Enum;
    using CyroTix.DefLib.Core.Interfaces;
    using CyroTix.Framework.Serialization;
    using CyroTix.MultiLang;

    [LanronoSerializable]
    public abstract class FieldAdapter : IField
    {
        private int _catalogSourceFId;

        [DefaultValue(-1)]
        [XmlAttribute]
        public int TableNo { get; set; } = -1;

        protected FieldAdapter()
        {
        }

        protected FieldAdapter(Field field)
        {
            this.DbField = field;
            // An unlinked field (null) leaves FId, name and display type at their defaults.
            if (field == null)
                return;
            this._fId = field.FId;
            _name = field.Name;
            this.DisplayType = field.DisplayType;
        }

        [XmlIgnore]
        public Field DbField { get; set; }

        private int _fId;
        [XmlIgnore]
        public virtual int FId
        {
            get => this._fId;
            set => this._fId = value;
        }

        private MultiLangString _name;
        [XmlIgnore]
        public virtual MultiLangString Name
        {
            get => this._name;
            set => this._name = value;
        }

        /// <summary>
        /// Falls back to the linked field's name only while no own name is set. With DbField null
        /// it returns the own name, which may be null.
        /// </summary>
        [XmlIgnore]
        public virtual MultiLangString NameWithDefault => 
            this.DbField != null && this._name == null
                ? this.DbField.Name
                : this._name;

        [XmlAttribute]
        public int CatalogSourceFId
        {
            get
            {
                // A stored -1 is read as 0 and overwritten, so after one read the backing value is
                // 0 as well.
                if (this._catalogSourceFId == -1)
                {
                    this._catalogSourceFId = 0;
                }

                return this._catalogSourceFId;
            }
            set => this._catalogSourceFId = value;
        }

        [XmlAttribute, DefaultValue(typeof(DisplayTypes), "Default")]
        public DisplayTypes DisplayType { get; set; }
    }
}
