using System;
using System.Collections.Generic;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.Framework.Unity;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.Target;
using CyroTix.Toolkit.Session;

namespace CyroTix.Restricts.Restriction
{
    /// <summary>
    /// <para>Basis einer Restriktion. Jede Restriktion ist einem Zielobjekt zugeordnet,
    /// z.b. einer Tabelle oder einer Definitionssicht, und enthält die restriktive
    /// Filter-Operation, die in das SQL-Statement eingebracht wird.</para>
    /// </summary>
    [Serializable]
    public abstract class RestrictionAdapter : Node
    {
        public RestrictionTargetAdapter  RestrictionTarget { get; set; }

        public FilterOperationAdapter Filter { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// Resolved from the Unity container on each call, so an IRestrictsConfiguration must be
        /// registered before restrictions run.
        /// </summary>
        protected Boolean ShowGlobalData(String installId)
        {
            var res = UnityBase.Resolve<IRestrictsConfiguration>();
            return res.ShowGlobalData(installId);
        }

        public abstract IEnumerable<RestrictionAdapter> CreateActiveRestrictions(string[] tblList, RestrictionSet options);

        public bool IsRestrictionTarget(string tbl)
        {
            // A restriction without a target never applies to any table.
            return RestrictionTarget != null && RestrictionTarget.IsTarget(tbl);
        }
    }
}
