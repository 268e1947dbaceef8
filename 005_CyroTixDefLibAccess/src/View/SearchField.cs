/*
 * Represents one search criterion: a search definition joined with the database Field it targets,
 * exposing the definition's list-only flag, priority and sort index. TableNo falls back to the
 * field's own table when the definition gives a number below 1. DisplayType defers to the field
 * when it is set to Default.
 */
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Core.Enum;
    using Db;
    using Core.View.Search;
    using SearchField_Base = Core.View.Search.SearchField;

    public class SearchField : IViewField, IFieldBase
    {
        public SearchField()
        {
        }

        public SearchField(SearchField_Base searchFieldBase, Field dbField)
        {
            SearchFieldBase = searchFieldBase;
            DbField = dbField;
            TableNo = searchFieldBase.TableNo < 1 ? dbField.Table.TableNo : searchFieldBase.TableNo;
            CatalogSourceFId = searchFieldBase.CatalogSourceFId;
        }

        public SearchField_Base SearchFieldBase { get; internal set; }

        public Field DbField { get; }

        public int FId => DbField.FId;

        private MultiLangString _name;

        public MultiLangString Name
        {
            get
            {
                if (null == _name)
                {
                    _name = SearchFieldBase.Name != null ? new MultiLangString(SearchFieldBase.Name) : DbField.Name;
                }

                // The name is cached once, but if its text is empty the database field's name is
                // returned instead. For example, a definition name whose text is "" shows the
                // field's own name.
                if (!string.IsNullOrEmpty(_name?.ToString())) return _name;

                return DbField.Name;
            }
        }

        public MultiLangString Tooltip { get; }

        public int[] PackageId => SearchFieldBase.PackageId;

        public bool ListOnly => SearchFieldBase.ListOnly;

        public int Priority => SearchFieldBase.Priority;

        public int SortIndex => SearchFieldBase.SortIndex;

        public int TableNo { get; }

        public int CatalogSourceFId { get; }

        public DisplayTypes DisplayType
        {
            get
            {
                if (SearchFieldBase.DisplayType == DisplayTypes.Default) return DbField.DisplayType;
                return SearchFieldBase.DisplayType;
            }
        }
    }
}
