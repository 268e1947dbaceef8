/*
 * Collects the outcome of a database layer call: a result, a caller payload, accumulated errors
 * and the records read. Add merges session exceptions into Errors, can load each key from the
 * database, then derives transaction and parent records from UTrans readers and appends all of
 * them to Records. Only the internal constructor creates Records, so Add relies on an instance
 * built that way.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Db.Helper;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Lib.Util
{
    [System.Serializable]
    public class ReaderState<TPayload> : IReaderState<TPayload>
    {
        private List<SysError> _errors;

        internal ReaderState(ApiCallResult result, TPayload payload)
        {
            Result = result;
            Records = new List<IRecord>();
            Payload = payload;
        }

        public ReaderState()
        {
        }

        internal void Add(ChangeRangeAdapter changeRange, IApiSession session, bool forceDbLoad,
            List<StateTableReader> readers, params StateTableKey[] records)
        {
            if (Errors == null)
            {
                Errors = new List<SysError>();
            }

            // Copying into a new list leaves the caller's readers list unchanged while derived
            // readers are appended.
            var newReaders = new List<StateTableReader>();
            if (readers != null)
            {
                newReaders.AddRange(readers);
            }

            Errors.AddRange(session.Exceptions);
            if (forceDbLoad)
            {
                foreach (var key in records)
                {
                    if (key == null)
                    {
                        continue;
                    }

                    // The token comes from the current thread, and its MandantId selects the data
                    // each load reads.
                    var securityToken = SecurityToken.FromThread();
                    // Keys whose DefDb is DefDbUTrans are not loaded directly here.
                    if (!(key.DefDb() is DefDbUTrans))
                    {
                        newReaders.Add(DbHelper.Load(
                                session,
                                key,
                                securityToken.MandantId,
                                false));
                    }
                }
            }

            var transactions =
                newReaders.Where(l => l != null && l.Type == StateTableType.UTrans)
                    .Select(u => ((StateTableUTransReader) u).AsTrans(changeRange, session))
                    .Where(c => c != null)
                    .ToList();
            newReaders.AddRange(transactions);
            // This stays lazy until AddRange runs and adds one Parent per transaction, so two
            // UTrans readers add four entries.
            var operations = transactions.Select(c => c.Parent(changeRange, session));
            newReaders.AddRange(operations);
            Records.AddRange(newReaders);
        }

        public TPayload Payload { get; }

        public List<SysError> Errors
        {
            // Lazy creation keeps Errors non-null even after the parameterless constructor.
            get { return _errors ?? (_errors = new List<SysError>()); }
            internal set { _errors = value; }
        }

        public IEnumerable<StateTableKey> ScAffectedKeys { get; set; }

        public ApiCallResult Result { get; }

        public List<IRecord> Records { get; }
    }
}
