using System;
using System.Collections.Generic;
using System.Linq;

using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.Util;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Lib.Db
{
    /// <summary>
    /// Contexttransaktion, überträgt den Zustand zwischen mehreren Aufrufen vom Clienten
    /// </summary>
    public sealed class ApiSession : IApiSession, IDisposable
    {
        [NonSerialized]
        private ISqlExecutionHandle _sqlExecutionHandle;
        public ISqlExecutionHandle SqlExecutionHandle
        {
            get { return _sqlExecutionHandle; }
            set { _sqlExecutionHandle = value; }
        }
        /// <summary>
        /// Modus der Session
        /// </summary>
        public SessionMode Mode;

        public bool AllowSave { get { return true; } }
        public static int Error = 9002;

        public const int ErrorPrepare = 9003; 
        public const int ErrorValidation = 9004;
        public const int ErrorCatalogUpdate = 9005;
        public const int ErrorCatalogUpdateParamMissing = 9006;
        public const int ErrorCatalogUpdateErrorSv = 9007;
        public const int ErrorCatalogUpdateWrongUsageOfFilteredCatalogs = 9008;
        /// <summary>
        /// Alle geänderten Datensätze
        /// </summary>
        public List<StateTableReader> Modifications { get; private set; }
        public List<SysError> Exceptions { get; private set; }

        /// <summary>
        /// Repository für DataContext Zugriffe. 
        /// </summary>
        public IDataContext DataContext { get; private set; }

        internal List<SpeedupColumnItem> SpeedupColumns { get; set; }

        /// <summary>
        ///     Später zu committende Datensätze - Einzigartig!
        /// </summary>
        private readonly Dictionary<Tuple<int, Guid>, Tuple<StateTableReader, int>> _toCommit = new Dictionary<Tuple<int, Guid>, Tuple<StateTableReader, int>>();
        public Dictionary<Tuple<int, Guid>, Tuple<StateTableReader, int>> ToCommit
        {
            get { return _toCommit; }
        }

        /// <summary>
        ///     Latenter zu committender Datensätze - Einzigartig!
        /// </summary>
        private readonly List<StateTableReader> _toSaved = new List<StateTableReader>();
        public List<StateTableReader> ToSaved
        {
            get { return _toSaved; }
        }

        /// <summary>
        ///     Datensätze, die bei einem Abbruch im Speicher zurückgesetzt werden
        /// </summary>
        private readonly List<StateTableReader> _revertOnFail = new List<StateTableReader>();

        /// <summary>
        /// Speicherung temporärer Datensätze, bzw. gelöschter oder erstellter Datensätze.
        /// </summary>
        private readonly List<Guid> _created = new List<Guid>();
        private readonly List<Guid> _deleted = new List<Guid>();

        /// <summary>
        ///  Zum Entkoppeln vorgemerkte Datensätze, werden über UnlinkNext nacheinander abgearbeitet.
        /// </summary>
        private readonly List<StateTableReader> _recordsToUnlink = new List<StateTableReader>();

        /// <summary>
        /// Zum analysieren des Modifiers Inserted 
        /// </summary>
        private readonly List<Tuple<int, Guid>> _inserted = new List<Tuple<int, Guid>>();

        /// <summary>
        /// Markiert die ApiSession als Abgebrochen, z.B. RecursionErkennung
        /// </summary>
        internal bool IsAborted;

        public ApiSession()
        {
            Id = Guid.NewGuid();
            ApiSessionCache.Add(Id.ToString(), this);
        }

        public ApiSession(IDataContext dataContext) : this()
        {
            DataContext = dataContext;

            Exceptions = new List<SysError>();
            SqlExecutionHandle = new SqlExecutionHandle();

            Modifications = new List<StateTableReader>();
        }

        public void Dispose()
        {
            if (SqlExecutionHandle != null)
            {
                // Disposing always rolls back whatever is still uncommitted, so a session not
                // explicitly committed leaves no SQL changes behind.
                SqlExecutionHandle.Rollback();
                SqlExecutionHandle = null;
            }

            // The constructor registered the session in ApiSessionCache under this id; removing it
            // here keeps the cache from holding disposed sessions.
            ApiSessionCache.Remove(Id.ToString());
        }

        /// <summary>
        /// Guid ApiSessionCache key
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Markiert die ApiSession als Abgebrochen, z.B. RecursionErkennung
        /// </summary>
        public void Abort(String message)
        {
            IsAborted = true;
        }

        /// <summary>
        /// Hängt einen Datensatz an alle Änderungen an.
        /// </summary>
        public void AddModification(ChangeRangeAdapter changeRange, StateTableReader record)
        {
            // An earlier entry with the same key is removed first, so a record added twice
            // appears only once in Modifications.
            Modifications.RemoveAll(r => r.Key.Equals(record.Key));
            Modifications.Add(record);
        }

        public bool IsCreated(StateTableKey recordKey)
        {
            return recordKey != null && _created.Contains(recordKey.UniqueId);
        }

        public bool IsDeleted(StateTableKey recordKey)
        {
            return recordKey != null && _deleted.Contains(recordKey.UniqueId);
        }

        /// <summary>
        /// Merkt einen Datensatz zum Entkoppeln vor
        /// </summary>
        public void ToUnlink(Tuple<String, StateTableReader> record)
        {
            _recordsToUnlink.Add(record.Item2);
        }

        /// <summary>
        /// Wird für relationale Child Schemas benutzt.
        /// </summary>
        public bool UnlinkNext(out StateTableReader record)
        {
            record = null;
            if (!_recordsToUnlink.Any())
            {
                return false;
            }
            record = _recordsToUnlink.First();
            // Records are handed out first in, first out; returns false only once the list is
            // empty.
            _recordsToUnlink.RemoveAt(0);
            return true;
        }

        /// <summary>
        /// Gibt true, wenn die Transaktion von diesem Datensatz bereit bekannt gemacht worden ist
        /// <para>Lass den Datensatz Merken, sofern insertIfMissing auf true steht. Dies ist für Rules nötig, die lieber vor Create einen Parent anlegen wollen</para>
        /// </summary>
        public bool IsInserted(StateTableReader record, bool insertIfMissing = true)
        {
            var tc = Tuple.Create(record.Key.DefDbTableNo, record.Key.UniqueId);
            // Keyed by table number plus unique id, so the same id in two tables counts as two
            // records.
            if (_inserted.Contains(tc))
            {
                return true;
            }
            if (insertIfMissing)
            {
                // With insertIfMissing left at true, the first call registers the record and
                // returns false; every later call for it returns true.
                _inserted.Add(tc);
            }
            return false;
        }

        /// <summary>
        ///  Verwaltung toCommit ## Updater.cs
        ///  <para>Durchläuft jeden Datensatz der Liste, und entfernt ggf. Datensätze aus ToSaved</para>
        ///  <para>Merke, welche Datensätz gespeichert wurden, und merke welches der Datensatz zuletzt gespeichert wurde</para>
        /// </summary>
        public void CommittingMark(List<StateTableReader> newCommitts)
        {
            foreach (var record in newCommitts)
            {
                var tc = record;
                // A record queued for a new commit is dropped from ToSaved until CommittingNext
                // hands it out again, so it is never both pending and waiting to be saved.
                ToSaved.RemoveAll(saved => saved.Key.UniqueId == tc.Key.UniqueId); // Datensatzeinmalig speichern

                var primKey = Tuple.Create(tc.Key.DefDbTableNo, tc.Key.UniqueId);
                Tuple<StateTableReader, int> existing;
                // Re-marking a known key keeps the reader first stored and only resets its counter
                // to 1. Marking the same record twice before processing still yields one pass.
                if (ToCommit.TryGetValue(primKey, out existing))
                {
                    ToCommit[primKey] = Tuple.Create(existing.Item1, 1);
                }
                else
                {
                    ToCommit.Add(primKey, Tuple.Create(tc, 1));
                }
            }
        }

        /// <summary>
        /// Übergibt die Liste der Datensätze, welche geändert wurden.
        /// Die RangeTransaction wird rückgängig gemacht.
        /// ResultMessage.Errors wird eine Fehlermeldung hinzugefügt.
        /// </summary>
        public IReaderState<T> Abort<T>(T data, ChangeRangeAdapter changeRange, Exception e, int mandantId, Guid? recordGuid = null)
        {
            var result = new ReaderState<T>(ApiCallResult.DataException, data);
            if (e is RuleException ruleException)
            {
                var cast = ruleException;
                // A RuleException that already carries errors passes them through unchanged;
                // otherwise a single error is built from its own message id and rule name.
                if (cast.Errors != null && cast.Errors.Any())
                    // Liste bereits gefüllt
                {
                    result.Errors.AddRange(cast.Errors);   // dann einfach zurueckgeben
                }
                else
                {
                    result.Errors.Add(new SysError(e, cast.MessageId, cast.Message, cast.RuleName, recordGuid)); // sonst RuleException enthält boxed in Grunde nur eine SysError Instanz
                }
            }
            else
            {
                // Any other exception is reported under the generic Error id 9002 with empty
                // message and rule name.
                result.Errors.Add(new SysError(e, Error, "", "", recordGuid));
            }

            Revert(changeRange, result);

            return result;
        }

        /// <summary>
        /// Übergibt die Liste der Datensätze, welche geändert wurden.
        /// Die RangeTransaction wird rückgängig gemacht.
        /// ResultMessage.Errors wird eine Fehlermeldung hinzugefügt.
        /// </summary>
        public IReaderState<T> Abort<T>(T data, ChangeRangeAdapter changeRange, String errorMessage, int errorId, params SysError[] errors)
        {
            var result = new ReaderState<T>(ApiCallResult.DataException, data);
            if (errors != null && errors.Length > 0)
            {
                result.Errors.AddRange(errors);
            }
            // The given message is always appended after any passed errors, even when errors is
            // null or empty.
            result.Errors.Add(new SysError(null, errorId, errorMessage, ""));
            Revert(changeRange, result);

            return result;
        }

        /// <summary>
        /// Macht alle Änderungen in SQL und im Speicher rückgängig.
        /// </summary>
        private void Revert<T>(ChangeRangeAdapter changeRange, ReaderState<T> result)
        {
            // Speicher
            foreach (var r in new List<StateTableReader>(changeRange.Records))
            {
                ChangeContainer cont;
                if (changeRange.ModifiedRecordsCollection.ModificationContainers.TryGetValue(new GlobalKey(r.Key), out cont))
                {
                    // Restores the Created flag of each in-memory change container from the change
                    // range, before the SQL rollback, so the client state matches the reverted
                    // database state.
                    cont.Created = changeRange.WasRecordCreated(r, this);
                }
            }

            // SQL
            SqlExecutionHandle.Rollback();
            // A fresh handle replaces the rolled-back one, so the session stays usable for further
            // calls after an abort.
            SqlExecutionHandle = new SqlExecutionHandle();

            // The in-memory reverts run after the SQL rollback. _revertOnFail is never cleared, so
            // a second abort in the same session reverts those records again.
            foreach (StateTableReader toRevert in _revertOnFail)
            {
                StateTableManager.Instance().RevertData(toRevert.Key, changeRange);
            }

            // Ergebnis
            result.Add(changeRange, this, true, new List<StateTableReader>(), _revertOnFail.Concat(Modifications).Select(i => i.Key).Distinct().ToArray());  // Rückgabe der Schlüssel aller betroffenen Datensätze
        }

        /// <summary>
        /// Call after everything is done.
        /// <para>Commits the SQL transaction if requested and returns all changed records</para>
        /// </summary>
        public IReaderState<T> Commit<T>(T data, ChangeRangeAdapter changeRange, bool commitTransaction, bool reloadChangedRecords)
        {
            var result = new ReaderState<T>(ApiCallResult.Success, data);
            // SQL
            if (commitTransaction)
            {
                SqlExecutionHandle.Commit();
                // Commit closes the current transaction; a new handle is needed for any later work
                // in this session. With commitTransaction false, pending SQL stays open and is
                // rolled back on Dispose unless committed later.
                SqlExecutionHandle = new SqlExecutionHandle();
            }

            result.Add(changeRange, this, false, Modifications); // Rückgabe alle Datensätze, welche geändert wurden
            return result;
        }

        public IReaderState<T> RecursiveCommit<T>(T data, ChangeRangeAdapter changeRange)
        {
            var result = new ReaderState<T>(ApiCallResult.Success, data);

            result.Add(changeRange, this, false, Modifications);   // Rückgabe alle Datensätze, welche geändert wurden
            return result;
        }

        /// <summary>
        /// Hole den nächsten Datensatz, welcher bearbeitet werden muss.
        /// Verringert seinen Zähler in der Liste _toCommit
        /// </summary>
        public bool CommittingNext(out StateTableReader toCommit)
        {
            // Picks the first entry in dictionary enumeration order whose counter is still
            // positive, so records waiting to be committed are returned in no fixed order. Every
            // call lowers that counter by one, which makes each CommittingMark good for exactly
            // one pass per record.
            toCommit = ToCommit.Where(tc => tc.Value.Item2 > 0).Select(tc => tc.Value.Item1).FirstOrDefault();
            if (toCommit == null)
            {
                return false;
            }
            var key = Tuple.Create(toCommit.Key.DefDbTableNo, toCommit.Key.UniqueId);
            // The tuple is immutable, so the entry is replaced to lower the counter. Key is
            // rebuilt from the returned record, which matches the key it was stored under because
            // the first reader stored for a key is always kept.
            ToCommit[key] = Tuple.Create(ToCommit[key].Item1, ToCommit[key].Item2 - 1);
            var record = toCommit;
            // Removing and re-adding moves the record to the end of ToSaved, so ToSaved lists
            // records in the order they were last handed out for committing.
            ToSaved.RemoveAll(r => r.Key.UniqueId == record.Key.UniqueId);
            ToSaved.Add(record);                   // Datensätze erneut sortieren
            return true;
        }

        /// <summary>
        /// Speicherung eines Datensatzes aufheben, falls erfolgreich gespeichert.
        /// </summary>
        public void Saved(StateTableReader record)
        {
            ToSaved.RemoveAll(r => r.Key.Equals(record.Key));
        }

        /// <summary>
        /// Fügt einen Datensatz der Liste _revertOnFail hinzu, falls benötigt
        /// </summary>
        public void RevertOnFail(params StateTableReader[] records)
        {
            _revertOnFail.AddRange(records);
        }

        public void RemoveModification(IEnumerable<StateTableReader> deletions)
        {
            Modifications.RemoveAll(x => deletions.Contains(x));
        }

        public void Created(StateTableReader record)
        {
            _created.Add(record.Key.UniqueId);
        }

        public void Deleted(StateTableReader record)
        {
            _deleted.Add(record.Key.UniqueId);
        }
    }
}
