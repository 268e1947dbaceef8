/*
 * Serializable description of a package: its id, short name, description, index and the table
 * numbers linked to it.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Serialization;

namespace CyroTix.Package.Package
{
    [LanronoSerializable]
    public class PackageInfo
    {
        public PackageInfo(int pkgId, string shortName, string description,
                           int index, IList<int> associatedTables)
        {
            PackageId = pkgId;
            ShortName = shortName;
            Description = description;
            Index = index;
            // A null table list is replaced by an empty one, so Tables is never null after this
            // constructor.
            Tables = associatedTables ?? new List<int>();
        }

        public PackageInfo()
        {
        }

        public int PackageId { get; }
        public string Description { get; }
        public string ShortName { get; set; }
        public int Index { get; }
        public IList<int> Tables { get; set; }
    }
}
