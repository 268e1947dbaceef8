using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db
{
    /// <summary>
    /// This is the implementative class if a database field.
    /// </summary>
    public class Field : IComparable<Field>, IField, IFieldBase
    {
        /// <summary>
        /// The decimal decimal digits
        /// </summary>
        private static readonly int DecimalDecimalDigits = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;
        /// <summary>
        /// Currency decimal digits
        /// </summary>
        private static readonly int CurrencyDecimalDigits = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalDigits;

        /// <summary>
        /// The tags normalized on id in lowercase
        /// </summary>
        [LanronoNonSerialized]
        private Dictionary<string, string> _tags; //normalized tags

        /// <summary>
        /// The base field
        /// </summary>
        protected DefLib.Core.Db.Field InnerBaseField;

        /// <summary>
        /// The is internal
        /// </summary>
        private bool _isInternal;

        /// <summary>
        /// The is virtual
        /// </summary>
        private bool? _isVirtual;

        /// <summary>
        /// The PK of this field, 0 if unknown.
        /// </summary>
        private int _fId;

        /// <summary>
        /// got maximum
        /// </summary>
        private bool _gotMaximum;

        /// <summary>
        /// maximum
        /// </summary>
        private decimal? _maximum;

        /// <summary>
        /// The base field initialize (can be loaded from cache, or direct from XML) used for creating a DefDb.
        /// Prefer to use the property BaseField
        /// </summary>
        protected readonly DefLib.Core.Db.Field BaseFieldInit;

        /// <summary>
        /// The name
        /// </summary>
        private readonly MultiLangString _name;

        /// <summary>
        /// The unit
        /// </summary>
        private MultiLangString _unit;

        /// <summary>
        /// The tooltip
        /// </summary>
        private MultiLangString _tooltip;

        /// <summary>
        /// The column name
        /// </summary>
        private readonly string _columnName;

        /// <summary>
        /// The catalog
        /// </summary>
        private DefDb _catalog;
        /// <summary>
        /// The catalog inited
        /// </summary>
        private bool _catalogInited;

        /// <summary>
        /// The length
        /// </summary>
        private readonly int? _length;

        /// <summary>
        /// The is nullable
        /// </summary>
        private readonly bool _isNullable;

        /// <summary>
        /// The is unique
        /// </summary>
        private readonly bool _isUnique;

        /// <summary>
        /// The is indexed
        /// </summary>
        private readonly bool _isIndexed;

        /// <summary>
        /// The is primary
        /// </summary>
        private readonly bool _isPrimary;

        /// <summary>
        /// The def cat
        /// </summary>
        private DefCat _defCat;

        /// <summary>
        /// got minimum
        /// </summary>
        private bool _gotMinimum;
        /// <summary>
        /// minimum
        /// </summary>
        private decimal? _minimum;

        /// <summary>
        /// The HiRa
        /// </summary>
        private string _hira;

        /// <summary>
        /// The display type
        /// </summary>
        private DisplayTypes _displayType;

        /// <summary>
        /// The constant that represents the table name for the TransLink tables.
        /// </summary>
        public const string TableTransLink = "T_TRANS_LINK";

        /// <summary>
        /// The constant that represents the table name for the UTransLink tables.
        /// </summary>
        public const string TableUTransLink = "T_UTRANS_LINK";

        /// <summary>
        /// Protects a field that represents the marshalled value of the property FieldType.
        /// </summary>
        private readonly FieldType _fieldType;

        /// <summary>
        /// Initializes a new instance of the CyroTix.DefLib.Access.Db.Field class.
        /// </summary>
        protected Field()
        {
            Table = null;
        }

        /// <summary>
        /// Initializes a new instance of the CyroTix.DefLib.Access.Db.Field class.
        /// </summary>
        /// <param name="table">The DefDb that holds this field.</param>
        protected Field(DefDb table)
        {
            Table = table;
        }

        /// <summary>
        /// Initializes a new instance of the CyroTix.DefLib.Access.Db.Field class for the DefDb basefield map.
        /// </summary>
        /// <param name="table">The table that own this field.</param>
        /// <param name="baseField">The core field, to build this access field upon.</param>
        public Field(DefDb table, DefLib.Core.Db.Field baseField)
            : this(table)
        {
            Guard.NotNull("baseField may never be null", baseField);

            BaseFieldInit = baseField;
            // Left at 0 so that FId is read lazily from the core field on first access.
            _fId = 0;
            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            CoreFId = _fId;
            // The internal flag comes from the core field. The base-field constructor always
            // passes the core field here, so BaseFieldInit is never null after it.
            IsInternal = baseField.IsInternal;
            _columnName = baseField.ColumnName;
        }

        /// <summary>
        /// Initializes a new instance of the CyroTix.DefLib.Access.Db.Field class for the virtual, internal table fp_table.
        /// </summary>
        /// <param name="table">The table that owns this field.</param>
        /// <param name="fId">The PK of this field.</param>
        /// <param name="langId">The language database entry.</param>
        /// <param name="columnName">The column name in the database.</param>
        /// <param name="fieldType">The field type.</param>
        /// <param name="length">The size of the field as specified in the database.</param>
        /// <param name="isIndexed">The boolean that indicates whether or not the column is (automatically) given an index in the database.</param>
        /// <param name="isNullable">The boolean that indicates whether this field may be NULL in the database.</param>
        /// <param name="isUnique">The boolean that indicates whether this field should be given 'unique' configuration during creation of the table in the database.</param>
        /// <param name="isPrimary">The boolean that indicates whether or not this field is part of the composite primary key for the table.</param>
        public Field(DefDb table, FKenns fId, long langId, string columnName,
            FieldType fieldType, int length, bool isIndexed, bool isNullable, bool isUnique, bool isPrimary)
            : this(table)
        {
            // The name is created only for a positive language entry. Otherwise _name stays null.
            if (langId > 0)
                _name = new MultiLangStringLangId(langId);
            _fieldType = fieldType;
            _fId = (int)fId;
            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            CoreFId = _fId;
            _columnName = columnName;
            _length = length;
            _isIndexed = isIndexed;
            _isNullable = isNullable;
            _isUnique = isUnique;
            _isPrimary = isPrimary;
            // Fields built by this constructor are always internal.
            IsInternal = true;
        }

        /// <summary>
        /// Initializes a new instance of the CyroTix.DefLib.Access.Db.Field class for the active language fields.
        /// </summary>
        /// <param name="table">The DefDb that holds this field.</param>
        /// <param name="langNo">The language number (1-999).</param>
        /// <param name="originalField">The original (not active language) field.</param>
        public Field(DefDb table, string langNo, Field originalField) //create lang col
            : this(table, originalField.BaseField)
        {
            long langId = originalField.Name != null ? originalField.Name.LangDbEntry : 0;
            _name = new MultiLangStringLangId(langId);
            _fieldType = originalField._fieldType;
            _catalog = originalField.Catalog;
            _catalogInited = originalField._catalogInited;
            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            CoreFId = originalField.FId;
            _fId = GetLangFIdInternal(langNo);
            // The column is "L", the original FId and the language number run together: FId 345
            // and langNo "2" give "L3452".
            _columnName = string.Format("{0}{1}{2}", "L", originalField.FId, langNo);
            _length = originalField.Length;
            _isIndexed = originalField._isIndexed;
            _isNullable = originalField._isNullable;
            _isUnique = originalField._isUnique;
            _isPrimary = originalField._isPrimary;
            IsInternal = true; //lang fields and currency fields are internal fields.
            _defCat = originalField.DefCat;
            // The tag dictionary instance is shared with the original field, not copied, so a
            // change made through either field is seen by both. If the original had not built its
            // tags yet, this variant builds its own on first use.
            _tags = originalField._tags;
            _gotMaximum = originalField._gotMaximum;
            _gotMinimum = originalField._gotMinimum;
            _maximum = originalField._maximum;
            _minimum = originalField._minimum;
            _tooltip = originalField._tooltip;
            _unit = originalField._unit;
        }

        /// <summary>
        /// Call this method when a fId should be re-mapped to a specifiek app language
        /// </summary>
        /// <param name="langNo">The fetch language n.o.</param>
        /// <returns>System.Int32.</returns>
        private int GetLangFIdInternal(string langNo)
        {
            // An empty or null language number means no remapping, so the core id is returned.
            if (string.IsNullOrEmpty(langNo))
                return CoreFId;
            // When the thread has no security token, English counts as the default language. The
            // default language always keeps the unshifted core id.
            LHLangs defaultLang = SecurityToken.FromThread() != null
                ? LangHelper.FromString(SecurityToken.FromThread().MainLanguage)
                : LHLangs.English;
            if (LHLang.LangFromNo(langNo) == defaultLang)
                return CoreFId;
            int no;
            int.TryParse(langNo, out no);
            // Each language number shifts the core id by whole millions: langNo "2" with CoreFId
            // 345 gives 2000345. A langNo that does not parse as an integer yields 0 here and so
            // returns CoreFId unchanged.
            return LangHelper.LanguageOffset*no + CoreFId;
        }

        /// <summary>
        /// Initializes a new instance of the CyroTix.DefLib.Access.Db.Field class for the currency fields.
        /// </summary>
        /// <param name="table">The DefDb that holds this field.</param>
        /// <param name="currency">The currency.</param>
        /// <param name="originalField">The original (not currency) field.</param>
        public Field(DefDb table, LHCurrencies currency, Field originalField) //create currency col
            : this(table, originalField.BaseField)
        {
            long langId = originalField.Name != null ? originalField.Name.LangDbEntry : 0;
            _name = new MultiLangStringLangId(langId);
            _fieldType = originalField._fieldType;
            _catalog = originalField.Catalog;
            _catalogInited = originalField._catalogInited;
            // ReSharper disable once DoNotCallOverridableMethodsInConstructor
            CoreFId = originalField.FId;
            _fId = GetCurrencyFId(currency);
            // The column is "C", the original FId and the currency's integer value: FId 345 and
            // currency value 3 give "C3453".
            _columnName = string.Format("{0}{1}{2}", "C", originalField.FId, (int)currency);
            _length = originalField.Length;
            _isIndexed = originalField._isIndexed;
            _isNullable = originalField._isNullable;
            _isUnique = originalField._isUnique;
            _isPrimary = originalField._isPrimary;
            IsInternal = true; //lang fields and currency fields are internal fields.
            // Pinned to false so currency columns are not reported as virtual, even though
            // IsInternal is true. Language variants leave this unset and so count as virtual
            // through IsInternal.
            _isVirtual = false;
            _defCat = originalField.DefCat;
            _tags = originalField._tags;
            _gotMaximum = originalField._gotMaximum;
            _gotMinimum = originalField._gotMinimum;
            _maximum = originalField._maximum;
            _minimum = originalField._minimum;
            _tooltip = originalField._tooltip;
            _unit = originalField._unit;
        }

        /// <summary>
        /// Gets a new FId specific for the given installation only. The FId is re-mapped to another internal module.
        /// </summary>
        /// <param name="currency">The specific currency for the table</param>
        /// <returns>System.Int32.</returns>
        public int GetCurrencyFId(LHCurrencies currency)
        {
            //Check to see if this is the main currency. The main currency never has its FId remapped
            if (DataWorld.Configuration.GetMainCurrency(Table.World.InstallId) == currency)
                return CoreFId;
            // The currency's enum value picks the million block: currency value 3 with CoreFId 345
            // gives 3000345. GetCurrencyFromFId reverses this by matching the difference against
            // each currency's block.
            return CoreFId + (((int)currency) * 1000000);
        }

        /// <summary>
        /// Gets the currency from fId.
        /// </summary>
        /// <returns>LHCurrencies.</returns>
        public LHCurrencies GetCurrencyFromFId()
        {
            // A field still carrying its core id belongs to the main currency of the current
            // thread's security token, so a token must be present on this path.
            if (FId == CoreFId)
                return SecurityToken.FromThread().MainCurrency;
            // Only whole multiples of 1000000 that match a currency configured for this
            // installation are recognised; any other difference gives default(LHCurrencies), no currency.
            int delta = FId - CoreFId;
            foreach (var c in DataWorld.Configuration.GetInstallIdCurrencies(Table.World.InstallId))
            {
                if ((((int)c)*1000000) == delta)
                    return c;
            }
            return default(LHCurrencies);
        }

        /// <summary>
        /// Gets a new FId specific for the current users language
        /// </summary>
        /// <param name="langNo">The language of the fetched data</param>
        /// <returns>System.Int32.</returns>
        public int GetLangFId(string langNo)
        {
            // Fields that are not multi-language are never remapped, whatever language is asked
            // for.
            return !IsMultiLang ? CoreFId : GetLangFIdInternal(langNo);
        }

        /// <summary>
        /// Get the original core fId
        /// </summary>
        /// <value>The cFId.</value>
        public int CoreFId { get; private set; }

        /// <summary>
        /// Gets a new FId specific for the current users language
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetLangFId()
        {
            return GetLangFId(LangHelper.DataLangNo);
        }

        /// <summary>
        /// Gets the language no.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetLangNo()
        {
            return LHLang.GetLangNo(LangHelper.GetLangFromFId(FId, CoreFId));
        }

        /// <summary>
        /// Gets the DefDb that holds this field.
        /// </summary>
        public DefDb Table { get; }

        /// <summary>
        /// Gets the core field that was the basis.
        /// </summary>
        public virtual DefLib.Core.Db.Field BaseField
        {
            get
            {
                if (BaseFieldInit == null)
                    return null;

                if (InnerBaseField != null)
                    return InnerBaseField;
                // The resolved core field is cached in InnerBaseField. Parent and child origins
                // require Table to be a DefDbUTrans, otherwise the cast throws.
                switch (BaseFieldInit.Origin)
                {
                    case UTransFieldOrigin.None:
                        InnerBaseField = BaseFieldInit;
                        break;
                    case UTransFieldOrigin.Parent:
                        DefDbObjCat parenttable = ((DefDbUTrans)Table).Parent;
                        // A missing parent table or parent field is not cached, so the lookup is
                        // repeated on the next access.
                        if (null == parenttable)
                            return Empty.BaseField;
                        Field parentField = parenttable.FieldsFId(FId);
                        if (null == parentField)
                            return Empty.BaseField;
                        InnerBaseField = parentField.BaseField;
                        break;
                    case UTransFieldOrigin.Child:
                        DefDbTrans childtable = ((DefDbUTrans)Table).Child;
                        // A missing child table or child field is not cached either, for the same
                        // reason.
                        if (null == childtable)
                            return Empty.BaseField;
                        Field childField = childtable.FieldsFId(FId);
                        if (null == childField)
                            return Empty.BaseField;
                        InnerBaseField = childField.BaseField;
                        break;
                }
                return InnerBaseField;
            }
        }

        /// <summary>
        /// An empty reference to a field
        /// </summary>
        protected static readonly Field Empty = new Field { InnerBaseField = DefLib.Core.Db.Field.Empty };

        /// <summary>
        /// Get the original field if the field is a constructed table such as UTransLinkName
        /// </summary>
        public virtual Field OriginField => this;

        /// <summary>
        /// Gets a value indicating whether this field is intended to be used by the database generator only, and not interesting for other purposes.
        /// </summary>
        public bool IsInternal
        {
            get
            {
                // Besides the explicit flag, every FId strictly between 100000 and 200000 counts
                // as internal. Language and currency ids, which start at one million, fall outside
                // that range and rely on the flag instead.
                return _isInternal || (FId > (int)FKenns.SpeedUpColumnOffset && FId < (int)FKenns.SpeedUpColumnMax);
            }
            internal set
            {
                _isInternal = value;
            }
        }

        /// <summary>
        /// Gets the PK of this field in the table FP_FIELD. 0 if not known.
        /// </summary>
        /// <value>The PK as int.</value>
        public int FId
        {
            get
            {
                // Zero means "not yet known". The id is then read lazily from the core field and
                // CoreFId is kept equal to it.
                if (_fId != 0)
                    return _fId;
                if (BaseFieldInit == null)
                    return _fId;
                _fId = BaseFieldInit.FId;
                CoreFId = _fId;
                return _fId;
            }
            internal set
            {
                _fId = value;
                CoreFId = _fId;
            }
        }

        /// <summary>
        /// Gets the column name to use in order to construct a fully qualified column name.
        /// </summary>
        public virtual string TableColumnName => ColumnName;

        /// <summary>
        /// Gets the column name. Can be NULL if this is a field for a construction table such as UTransLink, and all fields are built from frame-fields.
        /// </summary>
        public virtual string ColumnName
        {
            get { return !string.IsNullOrEmpty(_columnName) ? _columnName : BaseField?.ColumnName; }
        }

        /// <summary>
        /// Gets the name of this field. Can be NULL if this is a field for a construction table such as UTransLink, and all fields are built from frame-fields.
        /// </summary>
        public virtual MultiLangString Name
        {
            get
            {
                // The field's own name is used only when the field is multi-language and that name
                // is not empty. Otherwise a new MultiLangString is built from the core field's
                // name on each call.
                if (BaseField == null || (IsMultiLang && !string.IsNullOrEmpty(_name)))
                    return _name;
                return BaseField.Name != null
                    ? new MultiLangString(BaseField.Name)
                    : MultiLangString.Empty;
            }
        }

        /// <summary>
        /// Gets the unit of this field. Can be NULL if this is a field for a construction table such as UTransLink, and all fields are built from frame-fields.
        /// </summary>
        public MultiLangString Unit
        {
            get
            {
                if (_unit != null)
                    return _unit;
                if (BaseField == null || BaseField.Unit == null)
                {
                    // Empty is cached as well, so the core field is not read again.
                    _unit = MultiLangString.Empty;
                }
                else
                {
                    if (Table != null)
                    {
                        var str = new MultiLangString(BaseField.Unit);
                        // The "{$}" placeholder is replaced by "€", but only when the field
                        // belongs to a table. Without a table the raw unit text is kept.
                        if (str.ToString() != "{$}")
                        {
                            _unit = str;
                            return _unit;
                        }
                        _unit = new MultiLangString("€");
                    }
                    else
                        _unit = new MultiLangString(BaseField.Unit);
                }

                return _unit;
            }
        }

        /// <summary>
        /// Gets the tooltip.
        /// </summary>
        /// <value><see cref="MultiLangString"/></value>
        public MultiLangString Tooltip
        {
            get { return _tooltip ?? (_tooltip 
                = (BaseField == null || BaseField.Tooltip == null) 
                ? MultiLangString.Empty : new MultiLangString(BaseField.Tooltip)); }
        }

        /// <summary>
        /// Gets the comment for this field.
        /// </summary>
        public MultiLangString Comment
        {
            get
            {
                return BaseField != null && BaseField.Comment != null
                    ? new MultiLangString(BaseField.Comment)
                    : MultiLangString.Empty;
            }
        }

        /// <summary>
        /// Gets the type of the field
        /// </summary>
        /// <value>The type of the field.</value>
        public virtual FieldType FieldType
        {
            get
            {
                if (BaseField == null)
                    return _fieldType;
                if (BaseField.Catalog > 0)
                {
                    // A field pointing at a catalog takes the type of that catalog's PK field. If
                    // the catalog table is not loaded it falls back to AlphaNumeric. Table must
                    // not be null on this path.
                    return Table.World.Tables.ContainsKey(BaseField.Catalog)
                        ? Table.World.Tables[BaseField.Catalog].CatalogPkField.FieldType
                        : FieldType.String;
                }
                return BaseField.FieldType;
            }
        }

        /// <summary>
        /// Gets the catalog. Can be NULL if this field is not an SP-field.
        /// </summary>
        public virtual DefDbObjCat Catalog
        {
            get
            {
                // The result is computed once and cached, including a null result. Language and
                // currency variants copy both the cached catalog and the cached flag from their
                // original.
                if (_catalogInited)
                    return _catalog as DefDbObjCat;
                _catalog = null;
                var trans = Table as DefDbTrans;
                if (trans != null)
                {
                    // On transaction tables, FIds 7 and 7009 take their catalog from the base
                    // table's internal fields. When the transaction is mirroring, the two ids are
                    // swapped, so 7009 reads field 7 and 7 reads field 7009.
                    if (FId == (int)FKenns.XparentId)
                    {
                        var f = trans.BaseDefDb.InternalFields.FirstOrDefault(f1 => f1.FId == (trans.IsMirroringTrans ? (int)FKenns.ParentId : (int)FKenns.XparentId));
                        if (f != null)
                        {
                            if (f.Catalog != 0)
                            {
                                if (trans.World.Tables.ContainsKey(f.Catalog))
                                    _catalog = trans.World.Tables[f.Catalog];
                            }
                        }
                    }
                    else if (FId == (int)FKenns.ParentId)
                    {
                        var f = trans.BaseDefDb.InternalFields.FirstOrDefault(f1 => f1.FId == (trans.IsMirroringTrans ? (int)FKenns.XparentId : (int)FKenns.ParentId));
                        if (f != null)
                        {
                            if (f.Catalog != 0)
                            {
                                if (trans.World.Tables.ContainsKey(f.Catalog))
                                    _catalog = trans.World.Tables[f.Catalog];
                            }
                        }
                    }
                }
                // Runs after the transaction lookup, so a catalog declared on the core field
                // replaces whatever that lookup found.
                if (BaseField != null && BaseField.Catalog > 0)
                {
                    if (Table.World.Tables.ContainsKey(BaseField.Catalog))
                        _catalog = Table.World.Tables[BaseField.Catalog];
                }
                _catalogInited = true;
                // A table that is not a DefDbObjCat gives null here, even though it is cached.
                return _catalog as DefDbObjCat;
            }
        }

        /// <summary>
        /// Gets the size of the field as specified in the database. This Property only applies to fields that are stored in normal column name fashion. Calculated fields can never have a set length in the database. 
        /// </summary>
        /// <value>The length.</value>
        public int? Length
        {
            // With a core field the length is derived from its type. The stored _length is used
            // only for fields built without one.
            get { return BaseField == null ? _length : LengthFromFieldType(BaseField); }
        }

        /// <summary>
        /// Gets a value indicating whether this field may be NULL in the database.
        /// </summary>
        /// <value><c>true</c> if this instance is nullable; otherwise, <c>false</c>.</value>
        public bool IsNullable
        {
            get
            {
                // Without a core field, a primary or unique field is never nullable.
                if (BaseField == null)
                    return _isNullable && !_isPrimary && !_isUnique;
                // FIds 5 and 6 are always non-nullable and, in IsUnique, always unique, whatever
                // the core field says.
                if (FId == (int)FKenns.ObjCatId || FId == (int)FKenns.TransId)
                    return false;
                return BaseField.IsNullable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this field is multilang available. 
        /// </summary>
        /// <value><c>true</c> if this instance is multilang available; otherwise, <c>false</c>.</value>
        public bool IsLangField
        {
            get
            {
                return FId != CoreFId && BaseField.IsMultiLang;
            }
        }

        /// <summary>
        /// Gets a value indicating that this field should be given 'unique' configuration during creation of the table in the database.
        /// </summary>
        /// <value><c>true</c> if this instance is unique; otherwise, <c>false</c>.</value>
        public bool IsUnique
        {
            get
            {
                // Without a core field, a primary field counts as unique.
                if (BaseField == null)
                    return _isUnique || _isPrimary;
                if (FId == (int)FKenns.ObjCatId || FId == (int)FKenns.TransId)
                    return true;
                return BaseField.IsUnique;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this field is virtual.
        /// </summary>
        /// <value><c>true</c> if this instance is virtual; otherwise, <c>false</c>.</value>
        public virtual bool IsVirtual
        {
            get
            {
                if (_isVirtual.HasValue)
                    return _isVirtual.Value;
                // With no explicit value, a field is virtual when it has no core field or when it
                // is internal.
                return BaseField == null || IsInternal;
            }
            internal set { _isVirtual = value; }
        }

        /// <summary>
        /// Gets a value indicating whether or not the column is (automatically) given an index in the database. 
        /// </summary>
        /// <value><c>true</c> if this instance is indexed; otherwise, <c>false</c>.</value>
        public bool IsIndexed
        {
            get
            {
                // Without a core field, unique and primary fields also count as indexed.
                return BaseField == null ? _isIndexed || _isUnique || _isPrimary : BaseField.IsIndexed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not this field is part of the composite primary key for the table.
        /// </summary>
        /// <value><c>true</c> if this instance is primary; otherwise, <c>false</c>.</value>
        public bool IsPrimary
        {
            get { return BaseField == null ? _isPrimary : BaseField.IsPrimary; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is editable.
        /// </summary>
        /// <value><c>true</c> if this instance is editable; otherwise, <c>false</c>.</value>
        public virtual bool IsEditable
        {
            get
            {
                return BaseField != null && BaseField.IsEditable;
            }
        }

        /// <summary>
        /// Gets a DefCat that indicates what theme this field is a part of.
        /// </summary>
        /// <value>DefCat</value>
        public DefCat DefCat
        {
            get
            {
                if (BaseField == null)
                    return _defCat;
                // The wrapper is created once and reused while the core field has a DefCat.
                return BaseField.DefCat == null ? null : (_defCat ?? (_defCat = new DefCat(BaseField.DefCat)));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the telling parent or child field when the object is UTrans.
        /// </summary>
        /// <value>UTransFieldOrigin</value>
        public virtual UTransFieldOrigin Origin => throw new NotImplementedException("Origin is only allowed on UTrans Fields");

        /// <summary>
        /// Gets a boolean indicating whether the field, if it points to a catalog. Is refering to the SP_CAT table rather than the SP table. 
        /// Used for such as designbar creation filter, etc.
        /// </summary>
        public virtual bool IsMandatoryCatalog
        {
            get
            {
                return BaseField != null && BaseField.IsMandatoryCatalog;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is numeric.
        /// </summary>
        /// <value><c>true</c> if this instance is numeric; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool IsNumeric => FieldType == FieldType.Duration || FieldType == FieldType.Decimal ||
                                 FieldType == FieldType.Number || FieldType == FieldType.Currency || FieldType == FieldType.Decimal;

        /// <summary>
        /// Gets a value indicating whether this instance is numeric or duration or time.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is numeric or duration or time; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsNumericOrDurationOrTime => IsNumeric || FieldType == FieldType.Date || FieldType == FieldType.Time;

        /// <summary>
        /// Gets a value indicating whether this instance is numeric or duration or time or date.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is numeric or duration or time or date; otherwise, <c>false</c>.
        /// </value>
        [XmlIgnore]
        public bool IsNumericOrDurationOrTimeOrDate => IsNumeric || FieldType == FieldType.Date ||
                                                       FieldType == FieldType.Time || FieldType == FieldType.Date;

        /// <summary>
        /// Gets a value indicating whether this instance is text.
        /// </summary>
        /// <value><c>true</c> if this instance is text; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool IsText => FieldType == FieldType.String || FieldType == FieldType.Memo ||
                              FieldType == FieldType.Url || FieldType == FieldType.Catalog || FieldType == FieldType.Memo
                              || FieldType == FieldType.Memo || FieldType == FieldType.String;

        /// <summary>
        /// Gets the HiRa. NULL is returned if this field is not populated in fields HiRa column.
        /// </summary>
        public string Hira
        {
            // A value set here is returned only while a core field exists. Without one the getter
            // always gives null.
            get { return BaseField != null ? _hira ?? BaseField.Hira : null; }
            set { _hira = value; }
        }

        /// <summary>
        /// Gets the value of a Tag. The name of the tag is searched in lowercase.
        /// </summary>
        /// <param name="id">The ID of the tag. Set to NULL, to extract the default tag.</param>
        /// <returns>System.String.</returns>
        public string Tag(string id)
        {
            // A null id looks up the default tag, which is stored under the empty key.
            if (id == null)
                id = "";
            // The id is lowercased the same way the keys were when they were stored.
            return TagsDictionary.TryGetValue(id.ToLower(), out var value) ? value : null;
        }

        /// <summary>
        /// Gets the tags as a dictionary of tag name and value map.
        /// </summary>
        /// <value><c>The tags dictionary</c>.</value>
        public Dictionary<string, string> TagsDictionary
        {
            get
            {
                if (_tags != null)
                    return _tags;
                if (BaseField == null)
                    return new Dictionary<string, string>();
                // A missing or empty tag list gives a fresh empty dictionary on each call and is
                // not cached. Entries added to that dictionary are therefore lost.
                if (BaseField.Tags == null || BaseField.Tags.Tags == null || BaseField.Tags.Tags.Length == 0)
                    return new Dictionary<string, string>();
                _tags = new Dictionary<string, string>();
                foreach (var tag in BaseField.Tags.Tags)
                {
                    // Keys are stored in lowercase. When two ids differ only in case, the first
                    // one wins, and a null value is stored as an empty string.
                    if (!_tags.ContainsKey(tag.Id.ToLower()))
                        _tags.Add(tag.Id.ToLower(), tag.Value ?? "");
                }
                return _tags;
            }
        }

        /// <summary>
        /// Gets the package ID.
        /// </summary>
        /// <value>The package ID.</value>
        public int PackageId => BaseField.PackageId;

        /// <summary>
        /// Gets a boolean indicating whether a grid cell referencing a field may have auto edit turned on and/or showing the little 3 dots next to a 
        /// non-editing text box, and enabling double click to drop down the relevant hypercube (mandatory). This is true if a promoted catalog had a key field that is a promoted catalog.
        /// Example: Catalog LoanToPersonLink => Loan => Facility ID. This calc field "3 Dot Enabled" will become TRUE.
        /// </summary>
        public virtual bool IsMandatory
        {
            get { return BaseField != null && (BaseField.IsMandatory || !BaseField.IsNullable); }
        }

        /// <summary>
        /// Gets the decimal digits.
        /// </summary>
        /// <value>The decimal digits.</value>
        public int DecimalDigits
        {
            get
            {
                switch (FieldType)
                {
                    case FieldType.Currency:
                        // A non-numeric DecimalDigits setting makes int.Parse throw.
                        if (BaseField != null && !String.IsNullOrEmpty(BaseField.DecimalDigits))
                            return int.Parse(BaseField.DecimalDigits);
                        // These fallbacks come from the current culture as it was when the type
                        // was first used. Later culture changes are not picked up.
                        return CurrencyDecimalDigits;
                    case FieldType.Decimal:
                        if (BaseField != null && !String.IsNullOrEmpty(BaseField.DecimalDigits))
                            return int.Parse(BaseField.DecimalDigits);
                        return DecimalDecimalDigits;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// If IsFillDecimalDigits is false Text will not add decimal digits to Text returned by calc fields (such as result of division beign 2,0 where it will return 2 rahter than 2,0)
        /// </summary>
        public bool FillDecimalDigits => BaseField == null || BaseField.FillDecimalDigits == null ||
                                         BaseField.FillDecimalDigits == "true";

        /// <summary>
        /// Gets the min value.
        /// </summary>
        /// <value><c>decimal?</c> the min value.</value>
        public decimal? Minimum
        {
            get
            {
                if (_gotMinimum)
                    return _minimum;

                // The flag is set before parsing, so a malformed value yields null and is never
                // parsed again.
                _gotMinimum = true; // never try again

                if (BaseField == null || String.IsNullOrEmpty(BaseField.Minimum))
                {
                    _minimum = null;
                }
                else
                {
                    decimal value;
                    // Parsed with invariant culture and NumberStyles.Any, so "1.5" means one and a
                    // half whatever the user's culture is.
                    if (Decimal.TryParse(BaseField.Minimum, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                        _minimum = value;
                    else
                        _minimum = null;
                }

                return _minimum;
            }
        }

        /// <summary>
        /// Gets the max value.
        /// </summary>
        /// <value><c>decimal?</c> the max value.</value>
        public decimal? Maximum
        {
            get
            {
                if (_gotMaximum)
                    return _maximum;
                // The flag is set before parsing, as in Minimum, so a failed parse is cached as
                // null.
                _gotMaximum = true; // never try again
                if (BaseField == null || String.IsNullOrEmpty(BaseField.Maximum))
                {
                    _maximum = null;
                }
                else
                {
                    decimal value;
                    if (Decimal.TryParse(BaseField.Maximum, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                        _maximum = value;
                    else
                        _maximum = null;
                }

                return _maximum;
            }
        }

        /// <summary>
        /// Gets the  Use ThousandsSeparator
        /// </summary>
        public bool ShowThousandsSeparator
        {
            get
            {
                if (BaseField == null)
                    return true;
                // When no setting is given, only fields whose core type is Currency show the
                // separator. Otherwise only the exact lowercase text "true" turns it on.
                return string.IsNullOrEmpty(BaseField.ShowThousandsSeparator)
                    ? BaseField.FieldType == FieldType.Currency
                    : BaseField.ShowThousandsSeparator == "true";
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this instance is a lang field avaiable for catalog language retrieval.
        /// </summary>
        public bool IsMultiLang
        {
            get
            {
                // Table is dereferenced first, so this property needs a field that belongs to a
                // table. Link tables never have multi-language fields.
                string tableName = this.Table.DbTable;
                if (tableName == TableTransLink || tableName == TableUTransLink)
                    return false;

                if (BaseField != null && BaseField.IsMultiLang)
                    return true;
                // Any field with a DefCat counts as multi-language.
                if (this.DefCat != null)
                    return true;
                // Primary text
                if (this.Catalog != null && this.Table != null && this.Catalog.TableNo != this.Table.TableNo &&
                    this.Catalog.IsMultiLang && this.Catalog.FieldsFId(FKenns.ObjCatDescr) != null && this.Catalog.FieldsFId(FKenns.ObjCatDescr).IsMultiLang)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is currency reference.
        /// This property exists primarily to get a number like 12345.67 formatted as USD when related to TheCurrency.
        /// </summary>
        /// <value><c>true</c> if this instance is currency reference; otherwise, <c>false</c>.</value>
        public bool IsCurrencyReference => FieldType == FieldType.Date && BaseField != null && BaseField.IsCurrencyReference;

        /// <summary>
        /// Gets the type of the display.
        /// </summary>
        /// <value>The type of the display.</value>
        public virtual DisplayTypes DisplayType
        {
            get
            {
                // Only a value other than Default is cached, so Default is read from the core field again on
                // each call.
                if (BaseField == null || _displayType != DisplayTypes.Default)
                    return _displayType;
                if (BaseField.DisplayType == DisplayTypes.Default)
                    return DisplayTypes.Default;
                return _displayType = BaseField.DisplayType;
            }
        } 

        /// <summary>
        /// Compares the current field to another, by FId.
        /// </summary>
        /// <param name="other">The field to compare against.</param>
        /// <returns>int.</returns>
        public int CompareTo(Field other)
        {
            return FId.CompareTo(other.FId);
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="T:System.Object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is Field f))
                return false;

            // Equality uses only FId, so any two fields with the same FId are equal, whatever
            // their table. A language or currency variant has its own FId and so differs from its
            // original.
            return this.FId.Equals(f.FId);
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="f1">The ComField.</param>
        /// <param name="f2">The ComField.</param>
        /// <returns>The result of the operator. </returns>
        public static bool operator ==(Field f1, Field f2)
        {
            if (f1 is null)
                return f2 is null;

            return f1.Equals(f2);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="f1">The ComField.</param>
        /// <param name="f2">The ComField.</param>
        /// <returns>The result of the operator. </returns>
        public static bool operator !=(Field f1, Field f2)
        {
            return !(f1 == f2);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Kept consistent with Equals by hashing the same FId.
            return this.FId.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="T:System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return $"{FId} {ColumnName} {Name}";
        }
        
        /// <summary>
        /// Gets the length given the BaseField belonging to this AccessField.
        /// </summary>
        /// <param name="baseField">The BaseField in the DefDb.</param>
        /// <returns>System.Nullable&lt;int&gt;.</returns>
        private int? LengthFromFieldType(DefLib.Core.Db.Field baseField)
        {
            FieldType fieldType = baseField.FieldType;
            switch (fieldType)
            {
                case FieldType.Number:
                case FieldType.Decimal:
                case FieldType.Currency:
                    return Constants.NumberColumnLength;

                case FieldType.Date:
                    return Constants.DateColumnLength;

                case FieldType.Time:
                    return Constants.TimeColumnLength;

                case FieldType.Url:
                    return Constants.UrlColumnLength;

                case FieldType.Memo:
                    // For these types a core length of 0 means "no length", so null is returned.
                    if (baseField.Length != 0)
                        return baseField.Length;
                    return null;

                case FieldType.Catalog:
                    if (BaseField.Catalog > 0 && Table.World.Catalogs.ContainsKey(BaseField.Catalog))
                        return Table.World.Tables[BaseField.Catalog].CatalogPkField.Length;

                    if (baseField.Length != 0)
                        return baseField.Length;
                    return null;

                case FieldType.String:
                    // The length is clamped to 255 at most, and 0 or negative values become 255: 0
                    // gives 255, -5 gives 255, 300 gives 255, 40 gives 40.
                    int size = Math.Min(Constants.VarcharColumnLength, Math.Max(0, baseField.Length == 0 ? Constants.VarcharColumnLength : baseField.Length));
                    return size == 0 ? Constants.VarcharColumnLength : size;
                default:
                    if (baseField.Length != 0)
                        return baseField.Length;
                    return null;
            }
        }

        /// <summary>
        /// Converts to int.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>System.Int32.</returns>
        /// <exception cref="System.ArgumentNullException">field</exception>
        public static explicit operator int(Field field)
        {
            // A null field is rejected instead of being converted to 0.
            if (field == null)
                throw new ArgumentNullException(nameof(field));
            return field.FId;
        }
    }
}
