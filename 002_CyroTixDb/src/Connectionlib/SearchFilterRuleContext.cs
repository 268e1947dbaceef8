/*
 * Carries a filter rule and the record it applies to into a search. The rule, the filter record
 * and the DMS-linked record are fixed once constructed, while the field id and the two OTrans
 * values stay settable. The parameterless constructor leaves every value null or zero.
 */
using System;

namespace CyroTix.Db.Connectionlib
{
    [Serializable]
    public class SearchFilterRuleContext
    {
        public SearchFilterRuleContext() { }
        public SearchFilterRuleContext(string filterRule)
        {
            FilterRule = filterRule;
        }

        /// <summary>
        /// Chains to the rule constructor first, then stores the record table, the record guid and
        /// the field id. The optional linked record defaults to null.
        /// </summary>
        public SearchFilterRuleContext(int recordTableNo, Guid? filterRecordGuid, string filterRule, int fId, int? dmsLinkedRecordTblNo = null, Guid? dmsLinkedRecordGuid = null)
            : this(filterRule)
        {
            FilterRecordTblNo = recordTableNo;
            FilterRecordGuid = filterRecordGuid;
            FilterFid = fId;
            DmsLinkedRecordTblNo = dmsLinkedRecordTblNo;
            DmsLinkedRecordGuid = dmsLinkedRecordGuid;
        }

        public string FilterRule { get; private set; }

        public int FilterRecordTblNo { get; private set; }

        public Guid? FilterRecordGuid { get; private set; }

        public int FilterFid { get; set; }

        public int FilterOTransIfUtransTblNo { get; set; }

        public Guid? FilterOTransIfUtransGuid { get; set; }

        public int? DmsLinkedRecordTblNo { get; private set; }

        public Guid? DmsLinkedRecordGuid { get; private set; }
    }
}
