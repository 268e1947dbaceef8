/*
 * Serializable record of package ids that a package requires or excludes, plus its table
 * dependencies.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Package.Package
{
    [Serializable]
    public class Dependencies
    {
        /// <summary>
        /// Every member is filled here, so a new instance starts with empty lists rather than null.
        /// </summary>
        public Dependencies()
        {
            RequiredPackages = new List<int>();
            ExcludingPackages = new List<int>();
            Tables = new Tables();
        }
        
        public List<int> RequiredPackages { get; set; }
        
        public List<int> ExcludingPackages { get; set; }
        
        public Tables Tables { get; set; }
    }
}
