using System;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Currency;


namespace CyroTix.DefLib.Access.Db.Impl
{
	/// <summary>
	/// DefDb Field
	/// </summary>
	public sealed class UTransField : Field
	{
		/// <summary>
		/// Cached on first read of OriginField; it is never cleared, so a later change of the
		/// parent or child table is not picked up.
		/// </summary>
		private Field _originField;
		/// <summary>
		/// Overrides the base column name when set; null or empty falls back to the base name.
		/// </summary>
		private string _columnName;
		private readonly UTransFieldOrigin _origin;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="table">Parent Table</param>
		/// <param name="baseField">BaseField</param>
		public UTransField(DefDb table, CyroTix.DefLib.Core.Db.Field baseField) : base(table, baseField) => _origin = baseField.Origin;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="table">Parent Table</param>
		/// <param name="field">Field</param>
		public UTransField(DefDb table, Field field) : base(table, field.BaseField) => _origin = UTransFieldOrigin.Child;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="table">Parent Table</param>
		/// <param name="originalField"></param>
		/// <param name="langNo">Target Lang</param>
		public UTransField(DefDb table, string langNo, Field originalField) : base(table, langNo, originalField) => _origin = originalField.Origin;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="table">Parent Table</param>
		/// <param name="originalField"></param>
		/// <param name="currency"></param>
		public UTransField(DefDb table, LHCurrencies currency, Field originalField) : base(table, currency, originalField) => _origin = originalField.Origin;

		/// <summary>
		/// Gets the Db Parent
		/// </summary>
		public new DefDbUTrans Table
		{
			get
			{
				// The new Table property hides the base one; any UTransField built on a table
				// other than DefDbUTrans throws on every access that goes through Table.
				if (!(base.Table is DefDbUTrans))
					throw new Exception("Invalid Table in base implementation");
				return base.Table as DefDbUTrans;
			}
		}

		/// <summary>
		/// Readonly Field
		/// </summary>
		public override string ColumnName
		{
			get
			{
				if (!string.IsNullOrEmpty(_columnName))
					return _columnName;
				return base.ColumnName;
			}
		}

		/// <summary>
		/// Writes the value
		/// </summary>
		/// <param name="columnName">Value</param>
		internal void SetColumnName(string columnName)
		{
			_columnName = columnName;
		}

        /// <summary>
        /// Wrapper for the subclasses to keep a Link to the original Db base Table
        /// </summary>
        public override string TableColumnName
        {
            get
            {
                // Parent and Child look the column up in the linked table by FId each time, so a
                // missing field there throws rather than returning an empty name.
                if (Origin == UTransFieldOrigin.Parent)
                    return Table.Parent.FieldsFId(FId).ColumnName;
                else if (Origin == UTransFieldOrigin.Child)
                    return Table.Child.FieldsFId(FId).ColumnName;
                // Infocol columns drop the first character of this field's own column name, e.g.
                // "xPrice" gives "Price"; an empty column name throws.
                if (Origin == UTransFieldOrigin.Link)
                    return ColumnName.Substring(1);
                return "";
            }
        }

        /// <summary>
        /// Gets the Origin
        /// </summary>
        public override UTransFieldOrigin Origin
		{
			get
			{
				// Every constructor copies an origin, so None here means the source field carried
				// None; reading Origin then throws.
				if (_origin == UTransFieldOrigin.None)
					throw new Exception("Utrans Field Origin may never be none");
				return _origin;
			}
		}

		/// <summary>
		/// Gets the Origin Field
		/// </summary>
		public override Field OriginField
		{
			get
			{
                if (null != _originField)
					return _originField;
				// The None case cannot be reached because Origin throws first; Infocol fields are
				// their own origin.
				switch (Origin)
				{
					case UTransFieldOrigin.None:
					case UTransFieldOrigin.Link:
						_originField = this;
						break;
					// Origin Parent
					case UTransFieldOrigin.Parent:
                        DefDbObjCat defdbUl = Table.Parent;
                        // The cast to DefDb makes the null test use the DefDb comparison rather
                        // than the one on the derived type.
                        if (null == (DefDb) defdbUl)
							_originField = Field.Empty;
						else
							_originField = defdbUl.FieldsFId(this.FId) ?? Field.Empty;
						break;
					// Origin Child
					case UTransFieldOrigin.Child:
                        DefDbTrans defdbLin = Table.Child;
                        if (null == (DefDb) defdbLin)
							_originField = Field.Empty;
						else
							_originField = defdbLin.FieldsFId(this.FId) ?? Field.Empty;
						break;
				}
				return _originField;
			}
		}

		/// <summary>
		/// Gets the catalog
		/// </summary>
		public override DefDbObjCat Catalog
		{
			get
			{
				// Only parent-origin fields redirect the catalog; for them the parent table is the
				// catalog only for its own catalog key field, and other fields use the catalog of
				// their origin field.
				if (Origin != UTransFieldOrigin.Parent)
					return base.Catalog;
				// Catalog Control
                if (this.CoreFId != Table.Parent.CatalogPkField.CoreFId)
                    return OriginField.Catalog;

				return Table.Parent;
			}
		}

		/// <summary>
		/// Gets the BaseField
		/// </summary>
		public override CyroTix.DefLib.Core.Db.Field BaseField
		{
			get
			{
				// Each read looks the field up again; on a hit the base field is also stored in
				// InnerBaseField as a side effect.
				switch (Origin)
				{
					case UTransFieldOrigin.Parent:
                        DefDbObjCat defdbUl = Table.Parent;
                        if  (null == (DefDb) defdbUl)
							return Field.Empty.BaseField;

						Field fdUl = defdbUl.FieldsFId(FId);
						if (null == fdUl)
							return Field.Empty.BaseField;

						return (InnerBaseField = fdUl.BaseField);

					case UTransFieldOrigin.Child:
                        DefDbTrans defdbLin = Table.Child;
                        if (null == (DefDb)defdbLin)
							return Field.Empty.BaseField;

						Field fLin = defdbLin.FieldsFId(FId);
						if (null == fLin)
							return Field.Empty.BaseField;
						
						return (InnerBaseField = fLin.BaseField);

					case UTransFieldOrigin.None:
						return CyroTix.DefLib.Core.Db.Field.Empty;

					case UTransFieldOrigin.Link:
						return BaseFieldInit;
				}
				// Reached only for origin values that have no case above.
				return null;
			}
		}

		/// <summary>
		/// Gets a Value indicating whether the Field is a virtual field
		/// </summary>
		public override bool IsVirtual => BaseFieldInit == null;

        /// <summary>
        /// Gets a Value indicating whether the Field is an editable field
        /// </summary>
        public override bool IsEditable
        {
            get
            {
                if (Origin != UTransFieldOrigin.Parent)
                    return base.IsEditable;
                else // only editable if this field is the catalog key field of the parent table
                    return (this.CoreFId == Table.Parent.CatalogPkField.CoreFId);
            }
        }

        /// <summary>
        /// Gets a Value indicating whether the Field requires input
        /// </summary>
        public override bool IsMandatory => BaseField?.IsMandatory ?? base.IsMandatory;

        /// <summary>
        /// Gets a Value indicating whether the field is Mandatory Catalog
        /// </summary>
        public override bool IsMandatoryCatalog
        {
            get
            {
                if ((DefDb)Catalog != null)
                {
                    // With a catalog present, core field 5 always counts as mandatory catalog,
                    // whatever the base says.
                    if (this.CoreFId == (int)FKenns.ObjCatId)
                        return true;
                }
                return base.IsMandatoryCatalog;
            } 
        }
    }
}
