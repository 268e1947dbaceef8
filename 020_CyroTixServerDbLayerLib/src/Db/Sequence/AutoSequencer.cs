/*
 * Hands out increasing sequence numbers per client, table, field and mask, keeping the last issued
 * number for each in a process-wide cache guarded by one lock. The first request for a key seeds
 * the counter from the highest number already stored in the database; later requests add one. Each
 * new key is also registered by install and table. When a record of that table is saved,
 * UpdateCache can then raise counters past numbers written by other means.
 */
using System;
using System.Collections.Generic;
using CyroTix.Framework.Logging;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Db.Helper;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.DbLayer.Lib.Db.Sequence
{
    public static class AutoSequencer
    {
        private static readonly object  Lock = new object();

        private static readonly Dictionary<AutoSequenceKey, long> SequenceCache = new Dictionary<AutoSequenceKey, long>();

        /// <summary>
        /// Maps the install-and-table key, then the field id, to the counter keys registered for
        /// that field, so UpdateCache can find the counters a saved record can affect.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<int, List<AutoSequenceKey>>> TableKeys =
            new Dictionary<string, Dictionary<int, List<AutoSequenceKey>>>();

        public static int Count
        {
            get
            {
                lock (Lock)
                {
                    return SequenceCache.Count;
                }
            }
        }
        internal static void ClearCache(string installId)
        {
            lock (Lock)
            {
                SequenceCache.Clear();
                TableKeys.Clear();
            }
        }

        public static string GenerateSequenceNo(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, int fId, string noDefinition)
        {
            try
            {
                if (record == null)
                    throw new ArgumentNullException(nameof(record));
                if (noDefinition == null)
                    throw new ArgumentNullException(nameof(noDefinition));
                if(string.IsNullOrEmpty(noDefinition))
                    return "";
                int mandantId = record.GetMandantId(null, session);
                AutoSequenceMask parsedNoDef = AutoSequenceMask.Parse(noDefinition, changeRange, session, mandantId, record.Key.DefDbTableNo);
                // Without a '#' run there is nothing to count, so the expanded definition is
                // returned unchanged and no counter is created.
                if (parsedNoDef.Len == 0)
                    return parsedNoDef.Definition;

                // The callback runs inside InsertOrGet's lock. A fresh key (existing 0) queries
                // the highest stored number within the mask's digit run and adds one; a cached key
                // just adds one.
                long sequenceNo = InsertOrGet(mandantId, record.Key.DefDbTableNo, fId, parsedNoDef,
                    existing =>
                    existing == 0
                        ? 1 + SqlHelper.GetHighestSequenceNo(session, record.Key.DefDbTableNo, fId, parsedNoDef.Start,parsedNoDef.Len, parsedNoDef.Definition, mandantId, record.Key.DefDbTableNo == 126 && fId == 5)
                        : existing + 1);

                // Pads the number to the run length with a format such as "{0:0000}". For example,
                // 42 becomes "0042", but 10000 prints as "10000", which is longer than the run and
                // triggers the overflow below after the cached counter has already moved on.
                var strNo = string.Format("{0:" + new string('0', parsedNoDef.Len) + "}", sequenceNo);
                string autoSequence = parsedNoDef.Definition.Substring(0, parsedNoDef.Start)
                                            + strNo
                                            + parsedNoDef.Definition.Substring(parsedNoDef.Start + parsedNoDef.Len);
                if (strNo.Length > parsedNoDef.Len)
                {
                    throw new AutoSequencerOverflowException(
                       $"Auto-generated value '{autoSequence}' for FID {fId} table {record.Key.DefDbTableNo} out of range defined by pattern '{noDefinition}'.");
                }
                return autoSequence;
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to generate sequence no", LogCategories.Error);
                throw;
            }
        }

        public static long GenerateSequenceNo(IApiSession session, int tblNo, int fId, int recordMandantId)
        {
            try
            {
                // Plain numeric variant: the default mask keys one counter per client, table and
                // field, seeded from the highest stored number with no digit-run limits.
                long sequenceNo = InsertOrGet(recordMandantId, tblNo, fId, AutoSequenceMask.DefaultMask,
                    existing =>
                    existing == 0
                        ? 1 + SqlHelper.GetHighestSequenceNo(session, tblNo, fId, recordMandantId, tblNo == 126 && fId == 5)
                        : existing + 1);
                return sequenceNo;
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to generate sequence no", LogCategories.Error);
                throw;
            }
        }
        private static long InsertOrGet(int clientId, int tblNo, int fId, AutoSequenceMask parseDef, Func<long, long> createSequenceNumber)
        {
            // For table 126, field 5 the client is forced to 0, so all clients share one counter;
            // the seeding query also receives a flag for this pair.
            if(tblNo == 126 && fId == 5)
                clientId = 0;
                
            AutoSequenceKey key = CreateKey(clientId, tblNo, fId, parseDef);
            lock (Lock)
            {
                // Read, increment and store all happen under the lock, so concurrent callers on
                // the same key get distinct numbers in this process. The first-time database query
                // also runs while the lock is held.
                if (SequenceCache.TryGetValue(key, out var sequenceNo))
                {
                    sequenceNo = createSequenceNumber(sequenceNo);
                    SequenceCache[key] = sequenceNo;
                    return sequenceNo;
                }
                sequenceNo = createSequenceNumber(0);
                SequenceCache[key] = sequenceNo;
                Dictionary<int, List<AutoSequenceKey>> tableNos;
                string tableKey = CreateTableKey(tblNo);
                if (!TableKeys.TryGetValue(tableKey, out tableNos))
                {
                    tableNos = new Dictionary<int, List<AutoSequenceKey>>();
                    TableKeys[tableKey] = tableNos;
                }
                // A key is registered here only on its first insertion into SequenceCache, so a
                // list holds no key twice until the caches are cleared.
                if (!tableNos.TryGetValue(fId, out var fIds))
                {
                    fIds = new List<AutoSequenceKey>();
                    tableNos[fId] = fIds;
                }
                fIds.Add(key);
                return sequenceNo;
            }
        }

        internal static void UpdateCache(ChangeRangeAdapter cr, IApiSession session, IRecord record)
        {
            try
            {
                lock (Lock)
                {
                    int tableNo = record.Key.DefDbTableNo;
                    string key = CreateTableKey(tableNo);
                    if (!TableKeys.TryGetValue(key, out var table))
                        return;
                    foreach (int fId in table.Keys)
                    {
                        foreach (AutoSequenceKey asKey in table[fId])
                        {
                            var ifd = DefUtils.Field(tableNo, fId);
                            // A null field value reads as "0", which raises no counter. The
                            // plain numeric mask has no digit run: its whole value is the number.
                            string value = record.Value<object>(cr, ifd, session)?.ToString() ?? "0";
                            // Example: mask "INV-####" with cached value 41 and saved value
                            // "INV-0050" parses 50 from positions 4 to 7. The counter rises to 50,
                            // so the next number is 51. Values that do not fit the mask are
                            // ignored, and counters only move up.
                            if (asKey.Mask.Match(value) &&
                                long.TryParse(asKey.Mask.Len == 0 ? value : value.Substring(asKey.Mask.Start, asKey.Mask.Len), out long seqNo))
                            {
                                long current = SequenceCache[asKey];
                                if (seqNo > current)
                                    SequenceCache[asKey] = seqNo;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed cache update does not break the
                // record event.
                LogWrapper.LogException(e, "error during sequence cache update", LogCategories.Error, true);
            }
        }
        private static AutoSequenceKey CreateKey(int clientId, int tblNo, int fId, AutoSequenceMask parseDef)
        {
            return new AutoSequenceKey(clientId, tblNo, fId, parseDef);
        }

        private static string CreateTableKey(int tblNo)
        {
            // Prefixes the table number with the thread's install id; for example, table 12
            // becomes the install id followed by "_12", which keeps registrations of different
            // installs apart.
            return Framework.Session.SecurityToken.FromThread().InstallId + "_" + tblNo;
        }
    }
}
