/*
 * Builds the search fields of a DefView. For an object-category view whose definition has no
 * object-category id field, one is created and placed first. Each defined field is then resolved
 * in its own table when the world knows it, otherwise in the view's DefDb, and unresolved ones are
 * skipped.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
    using Db;
    using Core.View.Search;
    using SearchField_Base = Core.View.Search.SearchField;
    using SearchView_Base = Core.View.Search.SearchView;

    public class SearchView
    {
        public SearchView(DefView defView)
        {
            DefView = defView;
            SearchViewBase = defView.DefViewBase.SearchView;
            SearchFields = new List<SearchField>();
            // Without a search definition the list stays empty.
            if (null == SearchViewBase) return;

            if (SearchViewBase.SearchFields.All(f => f.FId != (int)FKenns.ObjCatId) && defView is Impl.DefViewObjCat)
            {
                var dbField = defView.DefDb.FieldsFId((int)FKenns.ObjCatId);
                if (dbField != null)
                {
                    // The new base field comes from the definition's DefDb entry for the id, while
                    // the database field comes from the view's DefDb. It is added only when the
                    // latter exists.
                    SearchFields.Add(new SearchField(new SearchField_Base(defView.DefViewBase.DefDb.FieldsFId((int)FKenns.ObjCatId)), dbField));
                }
            }

            foreach (var searchField in SearchViewBase.SearchFields)
            {
                var dbDb = searchField.TableNo != defView.TableNo && defView.ViewWorld.DbWorld.Tables.ContainsKey(searchField.TableNo) ? defView.ViewWorld.DbWorld.Tables[searchField.TableNo] : defView.DefDb;
                var dbField = dbDb.FieldsFId(searchField.FId);
                if (null == dbField) continue;
                SearchFields.Add(new SearchField(searchField, dbField));
            }
        }

        public DefView DefView { private get; set; }

        private SearchView_Base SearchViewBase { get; }

        public MultiLangString Name => SearchViewBase?.Name != null ? new MultiLangString(SearchViewBase.Name) : DefView.Name;

        public List<SearchField> SearchFields { get; set; }
    }
}
