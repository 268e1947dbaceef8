#region

using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.Interfaces;

#endregion

namespace CyroTix.DefLib.Core.Db
{
    /// <summary>
    ///     Diese Klasse enthaelt Informationen ueber ein Feld auf einem Primaerobjekt/Nebenobjekt oder Katalog
    /// </summary>
    [LanronoSerializable]
    public class Field : IField, ITagable
    {
        #region Contructor/Destructor

        /// <summary>
        /// Sets the defaults for attributes that are missing from the XML, matching the
        /// DefaultValue of each property.
        /// </summary>
        public Field()
        {
            IsNullable = true; // default since we changed it from a non nullable field to a nullable field
            IsEditable = true; // default since we changed it from a not editable field to an editable field
            FillDecimalDigits =
                null; // default since an old defective system has this attribute with a nonsensical values if Length>0, which causes trouble with FunctionbarButtonSizes!
        }

        /// <summary>
        /// Builds a field in code; FieldKenns values are stored as their int.
        /// </summary>
        internal Field(FKenns fId, MultiLangString name,
            string columnName, FieldType fieldType, int length,
            bool isIndexed, bool isNullable, bool isUnique, bool isPrimary, bool isEditable, bool isInternal, DefCat defcat = null)
            : this()
        {
            FId = (int)fId;
            Name = name;
            ColumnName = columnName;
            DefCat = defcat;
            FieldType = fieldType;
            Length = length;
            IsIndexed = isIndexed;
            IsNullable = isNullable;
            IsUnique = isUnique;
            IsPrimary = isPrimary;
            IsEditable = isEditable;
            IsInternal = isInternal;

            // internal fields cannot be null, beause if a object isnt fully completed, the gui doesnt know how to handle it!
            if (isInternal && ((isUnique | isPrimary)))
                IsNullable = false;
        }

        internal Field(int fId, MultiLangString name, string columnName, FieldType fieldType, int length,
            UTransFieldOrigin origin)
            : this((FKenns)fId, name, columnName, fieldType, length, origin)
        { }

        /// <summary>
        /// Internal fields created this way are never nullable-false, never editable, always
        /// internal, and always indexed.
        /// </summary>
        internal Field(FKenns fId, MultiLangString name, string columnName, FieldType fieldType, int length,
            UTransFieldOrigin origin)
            : this(fId, name, columnName, fieldType, length, false, true, false, false, false, true, null)
        {
            // the columname of a internal field is transformed, so it can be distinguished to regular fields
            switch (origin)
            {
                // Prefixes the column name with its origin, for example "ID" from a child becomes
                // "CID", so it cannot clash with a regular column.
                case UTransFieldOrigin.Child:
                    ColumnName = string.Concat("C", columnName);
                    break;
                case UTransFieldOrigin.Parent:
                    ColumnName = string.Concat("P", columnName);
                    break;
                case UTransFieldOrigin.Link:
                    ColumnName = string.Concat("L", columnName);
                    break;
                // Shared by parent and child (the Guid and the X parent fields): the name stays.
                case UTransFieldOrigin.Global:
                    break;
                // None and any other origin are rejected here.
                default:
                    throw new Exception("Origin of internal field must be Parent, Child or Link");
            }
            IsIndexed = true;
            Origin = origin;
        }

        #endregion

        #region Properties

        [XmlAttribute]
        public int FId { get; set; }

        [DefaultValue("")]
        [XmlAttribute]
        public string ColumnName { get; set; }

        public MultiLangString Name { get; set; }

        public MultiLangString Unit { get; set; }

        public MultiLangString Tooltip { get; set; }

        public MultiLangString Comment { get; set; }

        /// <summary>
        ///     Gets or sets the type of the field.
        /// </summary>
        /// <value>
        ///     The type of the field.
        /// </value>
        [XmlIgnore]
        public FieldType FieldType { get; set; }

        /// <summary>
        /// The XML reads and writes the field type through this string; old type names are mapped
        /// to current types and tag settings.
        /// </summary>
        [XmlAttribute("Type")]
        public string FieldTypeFileRepresentation
        {
            get => FieldType.ToString();
            set
            {
                // FieldTypes mussten abgeschafft werden, nun macht dies ein Tag:
                // Special tags bei String, dies müssen nun String sein und unseln beim Parsen:
                if (value == "DateOffset" || value == "TimeOffset" || value == "TableSelectorCatalog")
                {
                    FieldType = FieldType.String;
                    return;
                }

                // Special tags bei Currency, dies müssen nun Currency sein und unseln beim Parsen:
                if (value == "LongCurrency")
                {
                    FieldType = FieldType.Currency;
                    FillDecimalDigits = "true";
                    DecimalDigits = "5";
                    return;
                }

                // "Year" becomes a number field limited to 1 to 9999, unless the XML already set
                // the limits.
                if (value == "Year")
                {
                    FieldType = FieldType.Number;
                    // The limits are only set if empty, so they depend on whether Minimum and
                    // Maximum were read before Type.
                    if (string.IsNullOrEmpty(Minimum))
                        Minimum = "1";
                    if (string.IsNullOrEmpty(Maximum))
                        Maximum = "9999";
                    return;
                }

                // Name matching ignores case, so "string" and "String" both parse.
                if (System.Enum.TryParse(value, true, out FieldType fieldType))
                {
                    FieldType = fieldType;
                    return;
                }

                // An unknown type fails the load of the whole definition file.
                throw new Exception($"Unknown FieldType {value} in {(string)Name} ({FId})");
            }
        }

        /// <summary>
        ///     Gets the id of the catalog, which is related to this field.
        /// </summary>
        /// <value>
        ///     The id of the catalog.
        /// </value>
        [DefaultValue(0)]
        [XmlAttribute]
        public int Catalog { get; set; }

        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsMandatoryCatalog { get; set; }

        [DefaultValue(0)]
        [XmlAttribute]
        public int Length { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool IsEditable { get; set; }

        [DefaultValue(true)]
        [XmlAttribute]
        public bool IsNullable { get; set; }

        /// <summary>
        ///     Is the field key unique? Character fields in particular will become uppercase
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is unique; otherwise, <c>false</c>.
        /// </value>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsUnique { get; set; }

        /// <summary>
        ///     Is the field index? Character fields in particular will become uppercase
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is indexed; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsIndexed { get; set; }

        /// <summary>
        ///     Is the field the primary key of the defdb?
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is the primary key; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsPrimary { get; set; }

        public DefCat DefCat { get; set; }

        /// <summary>
        ///     Used by model-transes to generate theyr sdbs. Used to mark the origin of this field.
        /// </summary>
        /// <value>
        ///     The origin.
        /// </value>
        [XmlAttribute]
        [DefaultValue(UTransFieldOrigin.None)]
        public UTransFieldOrigin Origin { get; set; }

        /// <summary>
        ///     Hira is used for a k anji check if a field is inside a sdc container.
        ///     Therefore we have to identify fields among their container.
        ///     That is why the hira names, hira for short, have to be unique. It is best to number them from 1 up.
        /// </summary>
        /// <value>
        ///     The hira.
        /// </value>
        [XmlAttribute]
        public string Hira { get; set; }

        /// <summary>
        ///     Gets or sets the tags.
        /// </summary>
        /// <value>
        ///     The tags.
        /// </value>
        [DefaultValue(null)]
        public FieldTags Tags { get; set; }

        [XmlIgnore]
        public bool IsBonusFieldOnRestrictedObjects { get; set; }

        [DefaultValue(0)]
        [XmlAttribute("PackageId")]
        public int PackageId { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsMandatory { get; set; }

        /// <summary>
        ///     Forces the number of decimal digits to be at least the number specified. Works for currency and number fields only.
        /// </summary>
        /// <value>
        ///     The number of decimal digits.
        /// </value>
        [XmlAttribute]
        public string DecimalDigits { get; set; }

        /// <summary>
        ///     Fills the rest of the numbers behind the comma/point with 0 if their number is less than
        ///     the number specified by DecimalDigits. Works for number and currency fields only
        /// </summary>
        /// <value>
        ///     The fill decimal digist.
        /// </value>
        [XmlAttribute]
        public string FillDecimalDigits { get; set; }

        [XmlAttribute]
        public string Minimum { get; set; }

        [XmlAttribute]
        public string Maximum { get; set; }

        [XmlIgnore]
        public bool IsInternal { get; private set; }

        /// <summary>
        ///     Gets or sets the show thousands separator.
        /// </summary>
        /// <value>
        ///     The show thousands separator.
        /// </value>
        [XmlAttribute]
        public string ShowThousandsSeparator { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsMultiLang { get; set; }

        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsCurrencyReference { get; set; }

        /// <summary>
        ///     Gets or sets the type of the display.
        /// </summary>
        /// <value>
        ///     The type of the display.
        /// </value>
        [XmlAttribute]
        [DefaultValue(typeof(DisplayTypes), "CheckBox")]
        public DisplayTypes DisplayType { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Texts and tags are deep-copied; DefCat is shared with the original. setId is not used,
        /// so FId is always copied.
        /// </summary>
        public Field Copy(bool setId = true)
        {
            // IsInternal has a private setter, which is reachable here because the initializer
            // runs inside Field.
            var returnFeld = new Field
            {
                Catalog = Catalog,
                ColumnName = ColumnName,
                DefCat = DefCat,
                FieldType = FieldType,
                FId = FId,
                IsIndexed = IsIndexed,
                Length = Length,
                IsNullable = IsNullable,
                Origin = Origin,
                IsPrimary = IsPrimary,
                IsUnique = IsUnique,
                Unit = Unit != null ? Unit.Copy() : null,
                Name = Name != null ? Name.Copy() : null,
                Comment = Comment != null ? Comment.Copy() : null,
                DecimalDigits = DecimalDigits,
                FieldTypeFileRepresentation = FieldTypeFileRepresentation,
                FillDecimalDigits = FillDecimalDigits,
                Hira = Hira,
                IsBonusFieldOnRestrictedObjects = IsBonusFieldOnRestrictedObjects,
                IsEditable = IsEditable,
                IsInternal = IsInternal,
                IsMandatory = IsMandatory,
                IsMandatoryCatalog = IsMandatoryCatalog,
                Maximum = Maximum,
                Minimum = Minimum,
                PackageId = PackageId,
                Tooltip = Tooltip != null ? Tooltip.Copy() : null,
                Tags = Tags != null ? Tags.Copy() : null,
                ShowThousandsSeparator = ShowThousandsSeparator,
                IsMultiLang = IsMultiLang,
                IsCurrencyReference = IsCurrencyReference,
                DisplayType = DisplayType
            };

            return returnFeld;
        }

        public override string ToString() { return string.Format("{0} {1} \"{2}\" in {3}", FId, FieldType, Name, ColumnName); }

        /// <summary>
        /// Sorts columns named "F" plus a number by that number, for example F2 before F10, and
        /// places them after all other names.
        /// </summary>
        public static int ColumnNameComparer(Field field1, Field field2)
        {
            if (field1.ColumnName.StartsWith("F") && field2.ColumnName.StartsWith("F"))
            {
                // Replace removes every "F", not only the leading one.
                var hasField1Fields = int.TryParse(field1.ColumnName.Replace("F", ""), out var f1);
                var hasField2Fields = int.TryParse(field2.ColumnName.Replace("F", ""), out var f2);
                if (hasField1Fields && hasField2Fields)
                {
                    if (f1 > f2) return 1;
                    return f1 < f2 ? -1 : 0;
                }

                // When only one of two "F" names has a number, the numbered one sorts last.
                if (hasField1Fields) return 1;
                if (hasField2Fields) return -1;
            }
            else
            {
                if (field1.ColumnName.StartsWith("F")) return 1;
                if (field2.ColumnName.StartsWith("F")) return -1;
            }

            // Two names that both lack the "F" prefix compare as equal, so their order is left to
            // the sort.
            return 0;
        }
        #endregion

        /// <summary>
        /// Shared error placeholder; it is one instance, so any change to it shows up everywhere it
        /// is used.
        /// </summary>
        [XmlIgnore]
        [LanronoNonSerialized]
        public static readonly Field Empty = new Field
        {
            Name = new MultiLangString
            {
                De = "##Fehler##",
                En = "##Error##",
                Es = "##Defecto##",
                Fr = "##Erreur##",
                Ru = "##Ошибка##"
            },
            FieldType = FieldType.None
        };
    }
}
