/*
 * Combines a card field's view definition with its database field into one object. Settings in the
 * view generally override or narrow the database settings. Label, value and unit sub-items are
 * created once in the constructor. Name, View and Tooltip are computed lazily and cached in
 * volatile fields. Several flags treat virtual database fields as never mandatory, editable or
 * searchable.
 */
using System;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework.Colors;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{

    [System.Diagnostics.DebuggerDisplay("CardField: {FId}")]
    public class CardField : ILabel, IValue, IFieldBase, IViewField
    {
        [NonSerialized]
        [LanronoNonSerializedAttribute]
        private volatile MultiLangString _view;

        [NonSerialized]
        [LanronoNonSerializedAttribute]
        private volatile MultiLangString _tooltip;

        [NonSerialized]
        [LanronoNonSerializedAttribute]
        private volatile MultiLangString _name;

        public CardField(Core.View.CardField cardFieldBase, Db.Field dbField)
        {
            CardFieldBase = cardFieldBase;
            DbField = dbField;

            Label = new CardItemLabel(cardFieldBase, this);
            Value = new CardItemValue(cardFieldBase, this);
            // The view's unit wins when set; otherwise the unit item is built from the database
            // field's unit.
            Unit = cardFieldBase.Unit != null ? new CardItemUnit(cardFieldBase) : new CardItemUnit(cardFieldBase, dbField.Unit);
        }

        public CardItemLabel Label { get; }

        public CardItemValue Value { get; }

        public CardItemUnit Unit { get; }

        #region IFieldBase

        public Core.View.CardField CardFieldBase { get; }

        public Field DbField { get; }

        public int FId
        {
            get { return ((FieldAdapter) CardFieldBase).FId; }
        }

        /// <summary>
        /// Achtung aus der DefDb lesen_!
        /// </summary>
        public MultiLangString Name
        {
            get
            {
                // A cached name is reused unless the database field is internal and the cached
                // name is empty. In that case it is recomputed.
                if (_name != null && (!DbField.IsInternal || _name.Length != 0))
                {
                    return _name;
                }
                // A view name that is present is copied without default filling. Otherwise the
                // database field's name is used directly.
                if (((FieldAdapter) CardFieldBase).Name != null || (DbField.IsInternal && (((FieldAdapter) CardFieldBase).Name?.Length > 0)))
                {
                    return _name = new MultiLangString(((FieldAdapter) CardFieldBase).Name, setDefaultValueIfEmpty: false);
                }
                return _name = DbField.Name;
            }
        }

        public MultiLangString View
        {
            // Unlike Name and Tooltip, View is copied with default filling enabled. A missing view
            // string stays null.
            get { return _view ?? (_view = CardFieldBase.View != null ? new MultiLangString(CardFieldBase.View, setDefaultValueIfEmpty: true) : null); }
        }

        public MultiLangString Tooltip
        {
            get
            {
                // The view tooltip is used if present, else the database field's tooltip.
                return _tooltip ?? (_tooltip = CardFieldBase.Tooltip != null ? new MultiLangString(CardFieldBase.Tooltip, setDefaultValueIfEmpty: false) : DbField.Tooltip);
            }
        }

        public bool IsMandatory
        {
            get
            {
                if(DbField.IsVirtual)
                    return false;
                // Mandatory if either side requires it.
                return DbField.IsMandatory || CardFieldBase.IsMandatory;
            }
        }

        public bool IsEditable
        {
            get
            {
                if(DbField.IsVirtual)
                    return false;
                // Editable only if both the database field and the view allow it.
                return DbField.IsEditable && CardFieldBase.IsEditable;
            }
        }

        [Obsolete("Nur nor SearchView und SearchField verwenden")]
        public bool IsSearchable
        {
            get
            {
                if(DbField.IsVirtual)
                    return false;
                // Searchability comes from the view flag alone.
                return CardFieldBase.IsSearchable;
            }
        }

        public FieldType FieldType
        {
            get { return DbField.FieldType; }
        }
        public bool IsResourceTransOnly
        {
            get { return CardFieldBase.IsResourceTransOnly; }
        }

        public int CatalogSourceFId { get; }
        #endregion

        #region IViewField Members

        public int PackageId
        {
            get { return CardFieldBase.PackageId; }
        }

        public DisplayTypes DisplayType
        {
            get
            {
                // The view's display type applies unless it is Default, in which case the database
                // field's type is used.
                return ((FieldAdapter) CardFieldBase).DisplayType == DisplayTypes.Default ? DbField.DisplayType : ((FieldAdapter) CardFieldBase).DisplayType;
            }
        }
        #endregion
    }
}
