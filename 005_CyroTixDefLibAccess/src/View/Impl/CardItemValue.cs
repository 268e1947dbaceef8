/*
 * Card grid cell for a field's value, placed at the card field's value column, row and spans. Its
 * field id and unit come from the IValue it wraps.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using Unity;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class CardItemValue : CardItem, IValue, IFieldBase
    {
        /// <summary>
        /// Leaves Field null, so FId and Unit only work once a derived class assigns Field.
        /// </summary>
        public CardItemValue(Core.View.DrawnField baseField) : base(baseField.Column, baseField.Row, baseField.Colspan, baseField.Rowspan)
        {
        }

        public CardItemValue(Core.View.CardField baseField, IValue field) : base(baseField.ValueColumn, baseField.ValueRow, baseField.ValueColspan, baseField.ValueRowspan)
        {
            Field = field;
        }

        public IValue Field { get; protected set; }

        public int FId => Field.FId;

        public CardItemUnit Unit => Field.Unit;

        public int NavigationOrder { get; set; }

        public override string ToString()
        {
            // Reads Unit.Name, so the wrapped field must have a unit.
            return "[CardItemValue(FId=" + FId + ",Unit=" + Unit.Name + ")]";
        }

        public override bool Equals(object obj)
        {
            // Null or any other type compares unequal.
            if (!(obj is CardItemValue that)) return false;
            // Equality and GetHashCode both use column, row and field id only.
            return that.Column == Column && that.Row == Row && that.FId == FId;
        }

        public override int GetHashCode()
        {
            // Hashes exactly the three values Equals compares, so equal items always get equal
            // hashes.
            return FId.GetHashCode() ^ Column.GetHashCode() ^ Row.GetHashCode();
        }
    }
}
