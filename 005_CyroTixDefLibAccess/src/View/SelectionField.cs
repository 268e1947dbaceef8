/*
 * Represents one selectable field of a DefView, joining a selection definition with its database
 * Field and exposing the aggregation, default-list and default-filter flags. Name falls back from
 * the definition to the field. DisplayType defers to the field on Default, and the sort directions
 * offered depend on the field type.
 */
using System.Collections.Generic;

namespace CyroTix.DefLib.Access.View
{
    using Core.View;
    using Core.Enum;
    using Db;
    using Common.Enum;
    using CyroTix.MultiLang;
    using SelectionField_Base = Core.View.SelectionField;

    public class SelectionField : IViewField, IFieldBase
    {
        #region fields

        /// <summary>
        /// Empty marks Name as not computed yet.
        /// </summary>
        private MultiLangString _name = MultiLangString.Empty;

        #endregion

        public SelectionField()
        {
        }

        public SelectionField(DefView defView, SelectionField_Base selectionFieldBase, Field dbField)
        {
            SelectionFieldBase = selectionFieldBase;
            DbField = dbField;
            DefView = defView;
        }

        public SelectionField_Base SelectionFieldBase { get; set; }

        public Field DbField { get; }

        public DefView DefView { get; }

        public int FId => DbField.FId;

        public MultiLangString Name
        {
            get
            {
                // Recomputed while the stored name compares equal to Empty, so a result that is
                // itself Empty is worked out again on the next read.
                if (_name == MultiLangString.Empty)
                {
                    // A null definition name, one equal to Empty, or one whose text is empty all
                    // count as missing. The database field's name is then copied, or Empty is kept
                    // when there is none.
                    if (null == SelectionFieldBase.Name || SelectionFieldBase.Name == MultiLangString.Empty || string.IsNullOrEmpty(SelectionFieldBase.Name.ToString()))
                    {
                        if (DbField != null && DbField.Name != null)
                            _name = new MultiLangString(DbField.Name);
                        else
                            _name = MultiLangString.Empty;
                    }
                    else
                    {
                        _name = new MultiLangString(SelectionFieldBase.Name);
                    }
                }

                return _name;
            }
        }

        public MultiLangString Tooltip { get; }

        public bool IsAggreatable => SelectionFieldBase.IsAggreatable;

        public bool IsInDefaultList => SelectionFieldBase.IsInDefaultList;

        public bool IsInDefaultFilter => SelectionFieldBase.IsInDefaultFilter;

        public int[] PackageId => SelectionFieldBase.PackageId;

        public int CatalogSourceFId { get; }

        public DisplayTypes DisplayType
        {
            get
            {
                if (SelectionFieldBase.DisplayType == DisplayTypes.Default) return DbField.DisplayType;
                return SelectionFieldBase.DisplayType;
            }
        }

        public override string ToString()
        {
            // Shows the view and the definition's field, separated by a colon.
            return $"{DefView}: {SelectionFieldBase.DbField}";
        }

        public List<SortDirection> GetSortDirections()
        {
            return GetSortDirections(DbField.FieldType);
        }

        public static List<SortDirection> GetSortDirections(FieldType fieldtype)
        {
            // Symbol and URL fields can only stay unsorted. Every other type offers none,
            // ascending and descending, in that order, in a new list on each call.
            switch (fieldtype)
            {
                case FieldType.Symbol:
                case FieldType.Url:
                    return new List<SortDirection> { SortDirection.None };
                default:
                    return new List<SortDirection> { SortDirection.None, SortDirection.Ascending, SortDirection.Descending };
            }
        }
    }
}
