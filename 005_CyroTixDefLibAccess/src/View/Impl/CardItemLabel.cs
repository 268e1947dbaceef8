/*
 * Card grid cell holding a field's caption. The card-field constructor places the cell at the
 * field's label column, row and spans, and takes Name and Tooltip from the ILabel it is given.
 */
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;
using Unity;

namespace CyroTix.DefLib.Access.View.Impl
{
    public class CardItemLabel : CardItem, ILabel
    {
        /// <summary>
        /// Leaves Field and BaseField null, so Name and Tooltip only work once a derived class
        /// assigns Field through its protected setter.
        /// </summary>
        public CardItemLabel(Core.View.DrawnField baseField) : base(baseField.Column, baseField.Row, baseField.Colspan, baseField.Rowspan)
        {
        }

        public CardItemLabel(Core.View.CardField baseField, ILabel field) : base(baseField.LabelColumn, baseField.LabelRow, baseField.LabelColspan, baseField.LabelRowspan)
        {
            BaseField = baseField;
            Field = field;
        }

        public ILabel Field { get; protected set; }

        public MultiLangString Name => Field.Name;
        public MultiLangString Tooltip => Field.Tooltip;
        public Core.View.CardField BaseField { get; }

        public override string ToString()
        {
            return "[CardItemLabel(Name=" + Name + ")]";
        }
    }
}
