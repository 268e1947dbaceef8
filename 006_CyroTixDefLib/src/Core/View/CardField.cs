/*
 * Places one field on a grid: row, column and spans for its label, value and unit, plus
 * multilingual name, unit, view and tooltip texts and search, mandatory and edit flags. The
 * mandatory and editable flags combine what is stored here with the bound DbField, so the same
 * saved XML can read differently depending on the field it is bound to. Copy rebuilds the field
 * around the same DbField, then overwrites every stored property.
 */
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Common.Enum;

namespace CyroTix.DefLib.Core.View
{
    [LanronoSerializable]
    public class CardField : FieldAdapter, ICardField
    {
        public CardField()
        {
            // IsEditableSaved starts true and every span starts at 1, each matching its
            // DefaultValue.
            IsEditableSaved = true;
            ValueColspan = 1;
            ValueRowspan = 1;
            LabelColspan = 1;
            LabelRowspan = 1;
            UnitColspan = 1;
            UnitRowspan = 1;
        }

        public CardField(Field field)
            : base(field)
        {
            // Takes Unit from the given field. IsEditableSaved starts from field.IsEditable, or
            // true when field is null.
            Unit = field == null ? null : field.Unit;
            ValueColspan = 1;
            ValueRowspan = 1;
            LabelColspan = 1;
            LabelRowspan = 1;
            UnitColspan = 1;
            UnitRowspan = 1;
            IsEditableSaved = field == null || field.IsEditable;
        }

        #region ATTRIBUTES
        /// <summary>
        /// The override only forwards to the base value. The XmlAttribute on it makes FId an
        /// attribute in the XML.
        /// </summary>
        [XmlAttribute]
        public override int FId
        {
            get
            {
                return base.FId;
            }
            set
            {
                base.FId = value;
            }
        }
        public override MultiLangString Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        public MultiLangString Unit { get; set; }

        public MultiLangString View { get; set; }

        [XmlIgnore]
        public int TabPosition { get; set; }

        public MultiLangString Tooltip { get; set; }

        [XmlAttribute]
        public int LabelRow { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int LabelRowspan { get; set; }

        [XmlAttribute]
        public int LabelColumn { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int LabelColspan { get; set; }

        [XmlAttribute]
        public int ValueRow { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int ValueRowspan { get; set; }

        [XmlAttribute]
        public int ValueColumn { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int ValueColspan { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int UnitColumn { get; set; }

        [XmlAttribute]
        [DefaultValue(0)]
        public int UnitRow { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int UnitRowspan { get; set; }

        [XmlAttribute]
        [DefaultValue(1)]
        public int UnitColspan { get; set; }

        /// <summary>
        /// Always reads 0, which equals its DefaultValue, and ignores anything written to it.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int Length { get { return 0; } set { } }

        /// <summary>
        /// Reads true if either the bound DbField is mandatory or the stored flag is set, so
        /// setting false cannot clear a requirement from DbField. Example: DbField mandatory and
        /// flag false gives true.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsMandatory { get { return (DbField != null && DbField.IsMandatory) || _isMandatory; } set { _isMandatory = value; } }

        [XmlIgnore]
        public bool IsEditable
        {
            get
            {
                // Without a DbField the field counts as editable whatever IsEditableSaved holds.
                // With one, both DbField.IsEditable and IsEditableSaved must be true.
                if (DbField == null) return true;
                return DbField.IsEditable && IsEditableSaved;
            }
        }

        /// <summary>
        /// Stores the edit flag under the XML name IsEditable, because the IsEditable property
        /// itself is computed and XmlIgnore.
        /// </summary>
        [XmlAttribute("IsEditable")]
        [DefaultValue(true)]
        public bool IsEditableSaved { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsSearchable { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsResourceTransOnly { get; set; }

        [XmlAttribute("PackageId")]
        [DefaultValue(0)]
        public int PackageId { get; set; }
        private bool _isMandatory;
        #endregion

        #region AUXILIARIA

        public override string ToString()
        {
            // Gives text such as "12 [Name]". A null Name prints as "12 []".
            return FId + " [" + Name + "]";
        }

        public CardField Copy()
        {
            // The constructor fills Unit and IsEditableSaved from DbField, but the initializer
            // then overwrites both with this instance's values. IsMandatory copies the combined
            // value into the stored flag. So a source whose DbField is mandatory and whose own
            // flag is false yields a copy whose own flag is true.
            return new CardField(DbField)
            {
                FId = FId,
                IsEditableSaved = IsEditableSaved,
                IsMandatory = IsMandatory,
                IsResourceTransOnly = IsResourceTransOnly,
                IsSearchable = IsSearchable,
                LabelColspan = LabelColspan,
                LabelColumn = LabelColumn,
                LabelRow = LabelRow,
                LabelRowspan = LabelRowspan,
                Length = this.Length,
                Name = this.Name == null ? null : Name.Copy(),
                PackageId = PackageId,
                TabPosition = TabPosition,
                Tooltip = this.Tooltip == null ? null : Tooltip.Copy(),
                Unit = this.Unit == null ? null : Unit.Copy(),
                UnitColspan = UnitColspan,
                UnitColumn = UnitColumn,
                UnitRow = this.UnitRow,
                UnitRowspan = UnitRowspan,
                ValueColspan = ValueColspan,
                ValueColumn = ValueColumn,
                ValueRow = ValueRow,
                ValueRowspan = ValueRowspan,
                View = this.View == null ? null : this.View.Copy(),

                TableNo = TableNo
            };
        }


        #endregion
    }
}
