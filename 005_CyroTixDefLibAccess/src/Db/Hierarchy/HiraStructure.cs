using System.Collections.Generic;
using System.Linq;


namespace CyroTix.DefLib.Access.Db.Hierarchy
{
    /// <summary>
    /// Provides Access to the hierachy information in tables.
    /// </summary>
    public sealed class HiraStructure
    {
        public const string Tree = "Tree";

        private readonly DefDbWorld _defDbWorld;
        public List<int> HierarchieDefNos = new List<int>();
        public List<HierarchyTree> Hierarchies = new List<HierarchyTree>();
        private readonly Dictionary<string, List<int>> _hierachieDefNos = new Dictionary<string, List<int>>();
        private readonly Dictionary<string, List<int>> _hierachieFIds = new Dictionary<string, List<int>>();

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="defdbWorld">Defdb wolrd</param>
        public HiraStructure(DefDbWorld defdbWorld)
        {
            _defDbWorld = defdbWorld;

            GetHirarchicals(defdbWorld);
        }

        /// <summary>
        /// Gets the HierarchyTree for a specified DefDB no.
        /// </summary>
        /// <param name="tableNo"></param>
        /// <returns></returns>
        public HierarchyTree GetHierarchyTree(int tableNo)
        {
            return Hierarchies.FirstOrDefault(h => h.DefDb.TableNo == tableNo);
        }


        /// <summary>
        /// Goes through all the defDbs to create a heirarchy.
        /// </summary>
        /// <param name="defdbWorld"></param>
        private void GetHirarchicals(DefDbWorld defdbWorld)
        {
            if (defdbWorld == null)
                return;

            // get all the defDBs that are flagged as "treeviews=" as we can then use this information to build up the heirarchies.
            foreach (var table in defdbWorld.Tables.Where(t => t.Value.TagsDictionary.ContainsKey("treeviews")).ToList() )
            {
                GetHiraStructure(table.Value);
            }
        }

        /// <summary>
        /// Gets a heirarchy for a supplied defDB.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="treeView"></param>
        private HierarchyTree GetHiraStructure(DefDb table, string treeView = null)
        {
            if (!HierarchieDefNos.Contains(table.TableNo))
                HierarchieDefNos.Add(table.TableNo);

            HierarchyTree hira = Hierarchies.FirstOrDefault(h => h.DefDb.TableNo == table.TableNo);

            if (hira == null)
            {
                hira = new HierarchyTree(table);
                Hierarchies.Add(hira);
            }
            else if (!string.IsNullOrEmpty(treeView) && hira.FmTrees.ContainsKey(treeView))
                return hira;

            table.TagsDictionary.TryGetValue("treeviews", out string tags);
            if (string.IsNullOrEmpty(tags))
                return hira;

            // The tag value is a ';'-separated list; each name, e.g. "Org", becomes key "OrgTree".
            foreach (var treeViewTag in tags.Split(';').Select(treeViewTag => treeViewTag.Trim()))
            {
                string name = treeViewTag + Tree;
                if (!hira.FmTrees.ContainsKey(name))
                    hira.FmTrees.Add(name, string.Empty);
                foreach (var field in table.Fields.Where(field => field != null))
                {
                    string fm;
                    // A field tag such as "12-x|15-y" names one table per '|' entry by its leading
                    // number.
                    if (string.IsNullOrEmpty(fm = field.Tag(treeViewTag + Tree)))
                        continue;
                    // Tags found, replace
                    hira.FmTrees[name] = fm;
                    var tbls = fm.Split('|');
                    foreach (var tbl in tbls)
                    {
                        var val = tbl.Split('-');
                        // Split always gives at least one element, so the length test never fires;
                        // entries that do not parse and references to the table itself are
                        // skipped.
                        if (val.Length < 0 || !int.TryParse(val[0], out int key) || key == table.TableNo)
                            continue;
                        // Stored before the existence check, so even an unknown table number sets
                        // the referencing FId.
                        hira.ReferencingFIds[name] = field.FId;
                        if (!_defDbWorld.Tables.ContainsKey(key))
                            continue;

                        DefDb parentTable = _defDbWorld.Tables[key];

                        // Recursing with the tree name marks the parent so that repeated or cyclic
                        // visits return early.
                        HierarchyTree p = GetHiraStructure(parentTable, name);
                        if (p != null)
                        {
                            if (hira.Parents.All(h => h.DefDb.TableNo != parentTable.TableNo))
                                hira.Parents.Add(p);

                            if (p.Children.All(h => h.DefDb.TableNo != table.TableNo))
                                p.Children.Add(hira);
                        }
                    }
                }
            }

            return hira;
        }

        /// <summary>
        /// Gets a list of all the referencing FIDs for a table based on the structure of the tables.
        /// </summary>
        /// <param name="defno"></param>
        /// <param name="hiera"></param>
        /// <param name="getFids"></param>
        /// <param name="sortparentstochildren"></param>
        /// <returns></returns>
		public List<int> GetHierarchyOfOneTreeView(int defno, string hiera, bool getFids, bool sortparentstochildren)
        {
            string fm = hiera + Tree;

            // Cache keys hold the tree name, the table and the sort order, e.g. "OrgTree|7|True".
            string key = fm + "|" + defno + "|" + sortparentstochildren;
            if (getFids && _hierachieFIds.ContainsKey(key))
                return _hierachieFIds[key];
            if (!getFids && _hierachieDefNos.ContainsKey(key))
                return _hierachieDefNos[key];

            var ret = new List<int>();
            HierarchyTree hira = GetHierarchyTree(defno);
            if (hira == null)
                return ret;

            if (!hira.FmTrees.ContainsKey(fm))
                return ret;

            List<int> tables = new List<int>();
            if (getFids)
            {
                foreach (var field in hira.DefDb.Fields)
                {
                    if (field.Tag(hiera) != null)
                        tables.Add(field.FId);
                }
                // The fields are taken in reverse order; the cached list is reversed again below
                // when sortparentstochildren is false, so each key caches the order it returns.
                tables.Reverse();
            }
            else
            {
                List<int> parents = new List<int>();
                GetHierarchyParents(hira, fm, ref parents);

                List<int> childrens = new List<int>();
                GetHierarchyChildrens(hira, fm, ref childrens);

                // Order is parents first, then the table, then its children, e.g. [3, 7, 9] for
                // defno 7.
                tables = parents.Concat(new List<int> { defno }.Concat(childrens)).ToList();
            }

            if (getFids)
                _hierachieFIds[key] = tables;
            else
                _hierachieDefNos[key] = tables;

            if (!sortparentstochildren)
                tables.Reverse();
            return tables;
        }

        /// <summary>
        /// Recursive call to get the parents heirarchy.
        /// </summary>
        /// <param name="hira"></param>
		/// <param name="hiraName">HID Name</param>
        /// <param name="parentDefNos"></param>
        /// <returns></returns>
        private void GetHierarchyParents(HierarchyTree hira, string hiraName, ref List<int> parentDefNos)
        {
            if (hira.Parents.Count == 0 )
                return;

            for (int i = 0; i < hira.Parents.Count; i++)
            {
				// Parents without this tree are skipped; the parents after them are still scanned.
				if (!hira.Parents[i].FmTrees.ContainsKey(hiraName))
					continue;

                // Inserting at the front puts the upper tables first.
                parentDefNos.Insert(0, hira.Parents[i].DefDb.TableNo);
                GetHierarchyParents(hira.Parents[i], hiraName, ref parentDefNos);
            }
        }

        /// <summary>
        /// Recursive call to get the children heirarchy.
        /// </summary>
        /// <param name="hira"></param>
        /// <param name="hiraName">HID name for heirarchy</param>
        /// <param name="childrenDefNos"></param>
        /// <returns></returns>
        private void GetHierarchyChildrens(HierarchyTree hira, string hiraName, ref List<int> childrenDefNos)
        {

            if (hira.Children.Count == 0)
                return;

            for (int i = 0; i < hira.Children.Count; i++)
            {
                // Children without children of their own are left out, so leaf tables never
                // appear.
                if (hira.Children[i].Children.Count != 0 && hira.Children[i].FmTrees.ContainsKey(hiraName))
                {
                    childrenDefNos.Add(hira.Children[i].DefDb.TableNo);
                    GetHierarchyChildrens(hira.Children[i], hiraName, ref childrenDefNos);
                }
            }
        }
    }
}
