/*
 * Exposes a Field through IField and IFieldBase by forwarding each member to the wrapped Field,
 * which is either looked up in a DefDb by FId or passed in. When no Field is held, members return
 * defaults: 0, false, FieldType.String, empty strings or null.
 */
using System.Collections.Generic;
using System.Diagnostics;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Currency;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.Db {
    [DebuggerDisplay("DefField: {FId}")]
    public class DefField : IField, IFieldBase {
        private readonly Field _defField;

        /// <summary>
        /// Looks the field up by FId; if that lookup yields null, this instance behaves like one
        /// built with no field.
        /// </summary>
        public DefField(DefDb defDb, int fId) {
            _defField = defDb.FieldsFId(fId);
        }


        public DefField(Field field) {
            _defField = field;
        }

        /// <summary>
        /// Leaves the wrapped field null, so every member returns its default.
        /// </summary>
        public DefField() {
        }

        public int FId => _defField?.FId ?? 0;

        public FieldType FieldType => _defField?.FieldType ?? FieldType.String;
        public DefDb Table => _defField?.Table;

        public MultiLangString Name => _defField?.Name;

        public MultiLangString Tooltip => _defField?.Tooltip;

        public MultiLangString Comment => _defField?.Comment;

        public DefDb Catalog => _defField?.Catalog;

        public int Length => _defField?.Length ?? 0;

        public bool IsMandatory => _defField?.IsMandatory ?? false;

        public bool IsMandatoryCatalog => _defField?.IsMandatoryCatalog ?? false;

        public bool IsEditable => _defField?.IsEditable ?? false;

        public string Hira => _defField != null ? _defField.Hira : "";

        /// <summary>
        /// Converts the multilingual Name with its explicit string cast, giving an empty string
        /// when no field is held.
        /// </summary>
        public string Label => _defField != null ? (string)_defField.Name : "";

        public string Unit => _defField != null ? (string)_defField.Unit : "";
        public DefCat DefCat => _defField?.DefCat;

        public string Tag(string tagId) {
            return _defField != null ? _defField.Tag(tagId) : string.Empty;
        }
        public Dictionary<string, string> TagsDictionary => _defField?.TagsDictionary;
        public bool IsInternal => _defField?.IsInternal ?? false;

        public int CoreFId => _defField?.CoreFId ?? 0;

        /// <summary>
        /// Language and currency variants both resolve to this field's own FId.
        /// </summary>
        public int GetLangFId() {
            return FId;
        }

        public int GetCurrencyFId(LHCurrencies currency) {
            return FId;
        }
    }
}
