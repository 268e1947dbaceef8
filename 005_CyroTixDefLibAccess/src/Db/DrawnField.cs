/*
 * Presents a DbDrawnField as an IField of the given table, copying its FId, always reporting
 * FieldType.String and using the FId as CoreFId.
 */
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.Framework.Currency;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db {
    public class DrawnField : IField, IFieldBase {
        public DefDb Table { get; }

        public MultiLangString Name { get; }

        public DbDrawnField BaseField { get; }

        public int FId { get; }

        public FieldType FieldType => FieldType.String;

        public int CoreFId => FId;

        internal DrawnField(DefDb table, DbDrawnField baseField) {
            FId = baseField.FId;
            BaseField = baseField;
            Table = table;

            // Name stays null when the base field has no Description.
            if (baseField.Description != null) {
                Name = new MultiLangString(baseField.Description, false);
            }
        }

        public int GetLangFId() {
            return FId;
        }

        /// <summary>
        /// The currency argument is ignored; the field's own FId is returned.
        /// </summary>
        public int GetCurrencyFId(LHCurrencies currency) {
            return FId;
        }
    }
}
