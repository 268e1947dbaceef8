/*
 * Builds a TreeviewItemsSource from a flat favorites list in ordered passes, each relying on
 * groups created by the one before. First come the top-level groups: free SQL, then combi for main
 * table 0, then main table 999999, then one per other distinct main table. Next, favorites without
 * a TransTable are attached to their top-level group. Then one subgroup is added per join table
 * that some favorite actually uses. Last, favorites with a TransTable are placed into those
 * subgroups. Favorites that find no matching group or subgroup are left out of the tree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Wrappers;

namespace CyroTix.Selection.Common.ServiceCoordinator
{
    public static class TreeviewItemsSourceFactory
    {
        public static TreeviewItemsSource Create(List<FavoriteInfo> favs, bool isExpanded)
        {
            var tivs = new TreeviewItemsSource
            {
                Groups = new ObservableCollection<GroupInfo>()
            };

            // Free SQL favorites share one group, created only if at least one such favorite
            // exists.
            if (favs.Any(f => f.IsFreeSqlSelection))
                tivs.Groups.Add(new GroupInfo(
                    new SelectionComponentTypeInfo(SelectionComponentType.FreeSqlSelection).GetSeltypeName(),
                    "Favorite", new SelectionComponentTypeInfo(SelectionComponentType.FreeSqlSelection), isExpanded));

            // Free SQL favorites are excluded here, so their MainTable values do not create table
            // groups.
            var maintbls = favs.Where(f => !f.IsFreeSqlSelection).Select(f => f.MainTable).Distinct().ToList();

            if (maintbls.Contains(0))
                tivs.Groups.Add(new GroupInfo(
                    new SelectionComponentTypeInfo(SelectionComponentType.CombiSelection).GetSeltypeName(), "Favorite",
                    new SelectionComponentTypeInfo(SelectionComponentType.CombiSelection), isExpanded));
            
            if (maintbls.Contains(999999))
                tivs.Groups.Add(new GroupInfo(
                    new SelectionComponentTypeInfo(999999, 0).GetSeltypeName(), "Favorite",
                    new SelectionComponentTypeInfo(999999, 0), isExpanded));


            // Values 0 and 999999 already got groups above, so the switch skips them. Other tables
            // are labelled with their number in invariant culture, e.g. 42 becomes "42".
            foreach (var maintbl in maintbls)
            {
                switch (maintbl)
                {
                    case 0: break;
                    case 999999: break;
                    default:
                        tivs.Groups.Add(new GroupInfo(
                            new SelectionComponentTypeInfo(maintbl, 0).GetSeltypeName(),
                            maintbl.ToString(CultureInfo.InvariantCulture),
                            new SelectionComponentTypeInfo(maintbl, 0), isExpanded));
                        break;
                }
            }


            foreach (var fav in favs.Where(fav => fav.TransTable == 0))
            {
                var favInfo = fav;
                // Free SQL favorites go to the free SQL group. Others go to the first non-free-SQL
                // group with the same main table. With no match, the null-conditional add drops
                // the favorite.
                var matrixMaingroup = fav.IsFreeSqlSelection
                    ? tivs.Groups.FirstOrDefault(grp =>
                        grp.SelectionComponentTypeInfo.GetSelectionComponentType() ==
                        SelectionComponentType.FreeSqlSelection)
                    : tivs.Groups.FirstOrDefault(grp =>
                        grp.SelectionComponentTypeInfo.GetSelectionComponentType() !=
                        SelectionComponentType.FreeSqlSelection &&
                        grp.SelectionComponentTypeInfo.GetMainTable() == favInfo.MainTable);

                matrixMaingroup?.Children.Add(favInfo);
            }

            // Combi and free SQL groups have no join-table subgroups. Every other top-level group,
            // including the 999999 one, is examined.
            foreach (var group in tivs.Groups.Where(g =>
                g.SelectionComponentTypeInfo.GetSelectionComponentType() != SelectionComponentType.CombiSelection &&
                g.SelectionComponentTypeInfo.GetSelectionComponentType() != SelectionComponentType.FreeSqlSelection))
            {
                var tbl = group.SelectionComponentTypeInfo.GetMainTable();
                var wrapper = SelectionViewWrapperFactory.Create(new SelectionComponentTypeInfo(tbl, 0));
                foreach (var subtblWrapper in wrapper.JoinTables)
                {
                    var joinWrapper = subtblWrapper;
                    // A subgroup is created only for join tables that at least one favorite of
                    // this main table uses, in JoinTables order. For example, table 42 with join
                    // tables 7 and 8 and favorites only on (42,8) gets a single subgroup labelled
                    // "8".
                    var selComp = favs.Where(fav => fav.MainTable == tbl && fav.TransTable == joinWrapper.TblNr)
                        .Select(fav => new SelectionComponentTypeInfo(fav.MainTable, fav.TransTable))
                        .FirstOrDefault();

                    if (selComp == null)
                        continue;

                    var subgroup = new GroupInfo(selComp.GetSeltypeName(),
                        joinWrapper.TblNr.ToString(CultureInfo.InvariantCulture),
                        selComp,
                        isExpanded);

                    group.Children.Add(subgroup);
                }
            }

            foreach (var fav in favs.Where(fav => fav.TransTable != 0))
            {
                var favInfo = fav;
                // Only Matrix or SelectionAllObjects groups receive these favorites. Children also
                // holds plain favorites, so the subgroup search type-checks for GroupInfo before
                // comparing type infos.
                var matrixMaingroup = tivs.Groups.FirstOrDefault(grp =>
                    (grp.SelectionComponentTypeInfo.GetSelectionComponentType() ==
                     SelectionComponentType.Matrix ||
                     grp.SelectionComponentTypeInfo.GetSelectionComponentType() ==
                     SelectionComponentType.SelectionAllObjects)
                    && grp.SelectionComponentTypeInfo.GetMainTable() == favInfo.MainTable);
                var matrixSubgroup =
                    matrixMaingroup?.Children.FirstOrDefault(grp =>
                        grp is GroupInfo && ((GroupInfo) grp).SelectionComponentTypeInfo.Equals(favInfo.SelectionComponentTypeInfo));

                (matrixSubgroup as GroupInfo)?.Children.Add(favInfo);
            }

            return tivs;
        }
    }
}
