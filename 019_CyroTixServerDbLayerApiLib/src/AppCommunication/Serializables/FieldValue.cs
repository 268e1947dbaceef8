/*
 * Pairs one field's value with the table number and field id that identify it, so the value can be
 * serialized, compared and ordered. Building from an IField checks the value against a concrete
 * Field's type (except Xml fields), while the numeric constructor stores its arguments unchecked.
 * Equality and both comparisons look at the table number, then the field id, then the value, and
 * resolve the field definition through DefUtils to compare values. TryGetFieldValue resolves the
 * definition first and reports failure instead of throwing.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Defs;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.DB;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables
{
    [Serializable()]
    [System.Diagnostics.DebuggerDisplay("{FId} - {Value}")]
    public class FieldValue : IComparable
    {
        #region Constructors

        public FieldValue(IField iField, Object value)
        {
            if (iField == null) throw new ArgumentNullException("FieldValue::cTor", "iField");
            // IsValueCompliant takes the value by ref, so the stored value can be the adjusted
            // one; IField implementations other than Field skip the check.
            Field field = iField as Field;
            if (field != null && field.FieldType != FieldType.Xml
                && !field.IsValueCompliant(ref value))
                throw new TypeComplianceException(field, value);

            DefDbTableNo = iField.Table.TableNo;
            FId = ((IFieldBase)iField).FId;
            _value = value;
        }

        /// <summary>
        /// No lookup or compliance check, so the caller must pass matching numbers and a value of
        /// the CLR type the field's type expects.
        /// </summary>
        public FieldValue(Int32 defDbTableNo, Int32 fId, Object value)
        {
            DefDbTableNo = defDbTableNo;
            FId = fId;
            _value = value;
        }

        #endregion Constructors

        #region Properties and members

        private Object _value;

        public Int32 DefDbTableNo { get; internal set; }
        public Int32 FId { get; internal set; }
        public virtual Object Value { get { return _value; } internal set { _value = value; } }
        
        /// <summary>
        /// Calculated takes no part in Equals, GetHashCode or either CompareTo.
        /// </summary>
        public Boolean Calculated { get; set; }

        #endregion Properties and members

        #region Overrides

        public override bool Equals(object obj)
        {
            FieldValue fieldValue = obj as FieldValue;
            // The cast to Object makes this a reference null test, so the overloaded == is not
            // called again.
            if ((Object)fieldValue == null)
                return false;

            return CompareTo(fieldValue) == 0;
        }

        public static bool operator ==(FieldValue fv1, FieldValue fv2)
        {
            if ((Object)fv1 == null)
                return (Object)fv2 == null;

            return fv1.Equals(fv2);
        }

        public static bool operator !=(FieldValue fv1, FieldValue fv2)
        {
            return !(fv1 == fv2);
        }

        public override int GetHashCode()
        {
            // A null value adds nothing, so the hash is then just the table number XOR the field
            // id.
            return Value != null ? DefDbTableNo.GetHashCode() ^ FId.GetHashCode() ^ Value.GetHashCode() : DefDbTableNo.GetHashCode() ^ FId.GetHashCode();
        }

        /// <summary>
        /// Returns 0 only when table, field id and values (per the field's ValueEquals) all match;
        /// values that differ return -1 whichever side is compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Null and objects of other types also return -1.
            if (!(obj is FieldValue))
                return -1;

            FieldValue fv = (FieldValue)obj;
            int ret;
            if ((ret = DefDbTableNo.CompareTo(fv.DefDbTableNo)) != 0)
                return ret;
            if ((ret = FId.CompareTo(fv.FId)) != 0)
                return ret;
            if (!DefUtils.Field(DefDbTableNo, FId).ValueEquals(Value, fv.Value))
                return -1;
            return ret;
        }

        /// <summary>
        /// Ordering by table number, field id, then the typed value; a null value sorts first
        /// ascending, so null against 3 gives -1 for Asc and 1 for Desc.
        /// </summary>
        public int CompareTo(object obj, DbOrder order)
        {
            // Descending multiplies each raw comparison by -1, so comparing 5 with 3 gives 1 for
            // Asc and -1 for Desc.
            Int32 iFactor = order == DbOrder.Asc ? 1 : -1;
            FieldValue fv = obj as FieldValue;
            // A null or non-FieldValue argument ranks below this instance in the chosen order.
            if (fv == null)
                return iFactor;

            int ret;
            if ((ret = DefDbTableNo.CompareTo(fv.DefDbTableNo)) != 0)
                return ret * iFactor;
            if ((ret = FId.CompareTo(fv.FId)) != 0)
                return ret * iFactor;

            Field field = DefUtils.Field(DefDbTableNo, FId);

            if (Value == null)
            {
                return fv.Value == null
                    ? 0
                    : -1 * iFactor;
            }
            if (fv.Value == null)
                return iFactor;

            // Each cast needs the stored value to already hold that CLR type, e.g. Int32 for
            // Number; any other type throws InvalidCastException.
            switch (field.FieldType)
            {
                case FieldType.String:
                case FieldType.Memo:
                case FieldType.DefCat:
                case FieldType.Symbol:
                case FieldType.Url:
                case FieldType.Password:
                    return string.CompareOrdinal(Value.ToString(), fv.Value.ToString()) * iFactor;
                case FieldType.Number:
                    return ((Int32)Value).CompareTo((Int32)fv.Value) * iFactor;
                case FieldType.Currency:
                case FieldType.Decimal:
                    return ((Decimal)Value).CompareTo((Decimal)fv.Value) * iFactor;
                case FieldType.Date:
                    return DateTime.Compare((DateTime)Value, (DateTime)fv.Value) * iFactor;
                case FieldType.Time:
                case FieldType.Duration:
                    return ((Intervall)Value).CompareTo((Intervall)fv.Value) * iFactor;
                case FieldType.Guid:
                    return ((Guid)Value).CompareTo((Guid)fv.Value) * iFactor;
                case FieldType.Bool:
                    // Different values give iFactor both ways, so true against false and false
                    // against true both give 1 for Asc.
                    return Value.Equals(fv.Value) ? 0 : iFactor;
                default:
                    // Types with no case here, such as Xml, cannot be ordered.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        #endregion Overrides

        #region Static methods

        public static bool TryGetFieldValue(Int32 defDbTableNo, Int32 fId, Object value, out FieldValue fieldValue)
        {
            // Returns false, with fieldValue left null, when the definition is unknown or the
            // value does not comply.
            IField iField = DefUtils.IField(defDbTableNo, fId);
            fieldValue = null;

            if (iField == null)
                return false;

            Field field = iField as Field;
            // Unlike the constructor, this check does not exempt Xml fields.
            if (field != null && !field.IsValueCompliant(ref value))
                return false;

            // The constructor runs its compliance check again on the value as IsValueCompliant
            // left it.
            fieldValue = new FieldValue(iField, value);

            return true;
        }

        #endregion Static methods

        public override String ToString()
        {
            // The table number is not part of the text.
            return String.Format("[FieldValue({0}={1})]", FId, Value);
        }
    }
}
