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
    public class CardItemUnit : CardItem
    {
        public Core.View.CardField BaseField { get; }

        /// <summary>
        /// Built on first read from BaseField.Unit, or MultiLangString.Empty when the field has no
        /// unit, and then cached.
        /// </summary>
        public MultiLangString Name => _name ?? (_name = BaseField.Unit != null ? new MultiLangString(BaseField.Unit) : MultiLangString.Empty );
        private MultiLangString _name;

        /// <summary>
        /// Places the cell at the card field's unit column, row and spans.
        /// </summary>
        public CardItemUnit(Core.View.CardField baseField) : base(baseField.UnitColumn, baseField.UnitRow, baseField.UnitColspan, baseField.UnitRowspan)
        {
            BaseField = baseField;
        }

        /// <summary>Constructor for special units.</summary>
        public CardItemUnit(Core.View.CardField baseField, MultiLangString name) : base(baseField.UnitColumn, baseField.UnitRow, baseField.UnitColspan, baseField.UnitRowspan)
        {
            BaseField = baseField;
            // Preloads the cache so Name returns this text without reading BaseField.Unit; a null
            // name falls back to the lazy path.
            _name = name;
        }

        public override string ToString()
        {
            return "[CardItemUnit(Name=" + Name + ")]";
        }
    }
}
