/*
 * Feeds inserted and updated records into AutoSequencer so cached counters rise past numbers
 * already stored, and times each update on the sequence-cache performance counters. Every event
 * then continues to the base handling.
 */
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Lib.Db.Sequence
{
    public sealed class SequencerCacheStrategy : CacheStrategyAdapter
    {
        public override void RecordEvent(ChangeRangeAdapter cr, IApiSession session, IRecord record, EventType eventType)
        {
            if (eventType == EventType.OnInserted || eventType == EventType.OnUpdated)
            {
                using (new AppWatch(AppCounter.SequenceCacheStrategyTime, AppCounter.SequenceCacheStrategyCount, "SequenceUpdate took: "))
                {
                    AutoSequencer.UpdateCache(cr, session, record);
                }
            }
            base.RecordEvent(cr, session, record, eventType);
        }

        /// <summary>
        /// Left empty, so clearing this strategy leaves the sequencer's counters in place.
        /// </summary>
        public override void ClearCache()
        {
        }
    }
}
