using System.Collections.Generic;

namespace CyroTix.DefLib.Access.Db.Hierarchy
{
    /// <summary>
    /// Way to store a tree of all defDb's based on their hierarchical field information
    /// </summary>
    public sealed class HierarchyTree
    {
        /// <summary>
        /// Root HierarchyTree node.
        /// </summary>
        private HierarchyTree _root;

        /// <summary>
        /// Leaf HierarchyTree node.
        /// </summary>
        private HierarchyTree _leaf;

        internal HierarchyTree(DefDb defDb)
        {
            DefDb = defDb;
            Parents = new List<HierarchyTree>();
            Children = new List<HierarchyTree>();
            FmTrees = new Dictionary<string, string>();
            ReferencingFIds = new Dictionary<string, int>();
        }

        /// <summary>
        /// Gets a list of all the children of the defDb the hierachyTree belongs to
        /// </summary>
        public List<HierarchyTree> Children { get; set; }

        /// <summary>
        /// The DB the HierarchyTree belongs to.
        /// </summary>
        public DefDb DefDb { get; }

        /// <summary>
        /// The FmTrees
        /// TreeviewTag, Treeview
        /// </summary>
        public Dictionary<string, string> FmTrees { get; set; }

        /// <summary>
        /// Gets a list of all the parents of the defDb the hierachyTree belongs to
        /// </summary>
        public List<HierarchyTree> Parents { get; set; }

        /// <summary>
        /// Gets the Referencing FIds (this Field is the one referenceing to another defDB)
        /// </summary>
        public Dictionary<string, int> ReferencingFIds { get; set; }

        /// <summary>
        /// Gets the the Root HierarchyTree node.
        /// </summary>
        /// <value>
        /// The the Root HierarchyTree node.
        /// </value>
        public HierarchyTree Root
        {
            get {
                // Cached on first read; Parents added later do not change a root that was already
                // computed.
                return _root ?? (_root = GetRoot(this));
            }
        }
        
        /// <summary>
        /// Gets the Leaf HierarchyTree node (['last' element of the tree]).
        /// </summary>
        /// <value>
        /// The Leaf HierarchyTree node (['last' element of the tree]).
        /// </value>
        public HierarchyTree Leaf
        {
            get {
                // Cached like Root, so children added after the first read are not seen.
                return _leaf ?? (_leaf = GetLeaf(this));
            }
        }



        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            string hiraInformation = string.Empty;
            // Used to put " | " between entries and not after the last one.
            int treeCounter = FmTrees.Count - 1;
            int i = 0;
            foreach (KeyValuePair<string,string> pair in FmTrees)
            {
                hiraInformation += string.Format("{0} - {1}{2}", pair.Key, pair.Value, (i < treeCounter ? " | " : string.Empty));
                ++i;
            }
            
            return string.Format("{0} -> {1}. Hierachytrees -> {2}", DefDb.TableNo, DefDb.Name, hiraInformation);
        }

        /// <summary>
        /// Recursivly goes through all the Parents to return the root.
        /// </summary>
        /// <param name="hira"></param>
        /// <returns></returns>
        private static HierarchyTree GetRoot(HierarchyTree hira)
        {
            // Takes the first non-null parent at each level, so when there are several parents the
            // root comes from the first branch only.
            for (int i = 0, count = hira.Parents.Count; i < count; i++)
            {
                HierarchyTree p = hira.Parents[i];
                if (p != null)
                {
                    // The recursion always returns a node, so this null test never fails; cyclic
                    // parent links would recurse without end.
                    var newp = GetRoot(p);
                    if (newp != null)
                        return newp;
                }
            }
            return hira;
        }

        /// <summary>
        /// Recursivly goes through all the Children to return the leaf.
        /// </summary>
        /// <param name="hira"></param>
        /// <returns></returns>
        private static HierarchyTree GetLeaf(HierarchyTree hira)
        {
            // Like GetRoot, this follows only the first non-null child at each level.
            for (int i = 0, count = hira.Children.Count; i < count; i++)
            {
				HierarchyTree p = hira.Children[i];
				if (p != null)
				{
					var newp = GetLeaf(p);
					if (newp != null)
						return newp;
				}
            }
            return hira;
        }
    }
}
