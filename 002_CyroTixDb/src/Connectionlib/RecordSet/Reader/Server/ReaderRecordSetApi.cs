/*
 * Keeps server-side ReaderRecordSet objects in a static, thread-safe dictionary keyed by Guid, so
 * that remote callers can refer to one open reader across calls. A statement runs through the
 * given client transaction when there is one, and otherwise through the pool for the install id.
 * ReQuery reruns a record set's command text under the same id and disposes the reader it
 * replaces. Read returns one row as an object array whose length comes from the schema. A static
 * constructor hooks token removal so that record sets created under a removed token are disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Security;

namespace CyroTix.Db.Connectionlib.RecordSet.Reader.Server
{
    public class ReaderRecordSetApi : IReaderRecordSetApi
    {
        /// <summary>
        /// The dictionary is static, so all instances of this class and the token-removal handler
        /// share it.
        /// </summary>
        private static readonly ThreadSafeDictionary<Guid, ReaderRecordSet> Recordsets = new ThreadSafeDictionary<Guid, ReaderRecordSet>();

        static ReaderRecordSetApi()
        {
            // Runs under the dictionary's write lock and disposes each entry whose SecurityTokenId
            // equals the removed token's Secret.
            SecurityTokenManager.OnTokenRemoved += delegate(ISecurityTokenAuthenticator authenticator, SecurityToken token)
            {
                Recordsets.WriteLock(() =>
                                     {
                                         foreach (var key in Recordsets.Keys)
                                         {
                                             if (Recordsets[key].SecurityTokenId == token.Secret)
                                             {
                                                 DisposeRecordset(key);
                                             }
                                         }
                                         return true;
                                     });
            };
        }

        public Guid InternalCreateReaderRecordSet(string installId, Statement statement, bool transform = true, ClientTransaction clientTransaction = null)
        {
            return InternalCreateReaderRecordSetPrivate(installId, statement, transform, clientTransaction);
        }

        private Guid InternalCreateReaderRecordSetPrivate(string installId, Statement statement, bool transform = true, ClientTransaction clientTransaction = null,
            Guid? recordsetId = null)
        {
            // A null installId falls back to the install id of the current thread's security
            // token.
            installId = installId ?? SecurityToken.FromThread().InstallId;
            ReaderRecordSet readerRecordSet;

            if (clientTransaction != null)
            {
                readerRecordSet = ClientTransactionManager.ToTrannsaction(ChannelManager.ResolveChannel(), clientTransaction).ExecuteQuery<ReaderRecordSet>(statement, transform);
            }
            else
            {

                readerRecordSet = DbConnectionPool.Pool(installId).ExecuteQuery<ReaderRecordSet>
                    (
                        statement,
                        transform
                    );
            }


            // With no id given, a fresh id is created and registered. With an id given, the entry
            // is overwritten, and the previous reader is disposed only when it is a different
            // object. An id that is not yet known is simply stored.
            if (recordsetId == null)
            {
                recordsetId = Guid.NewGuid();
                Recordsets.Add(recordsetId.Value, readerRecordSet);
            }
            else
            {
                ReaderRecordSet previous;
                if (Recordsets.TryGetValue(recordsetId.Value, out previous) && !ReferenceEquals(previous, readerRecordSet))
                {
                    previous.Dispose();
                }
                Recordsets[recordsetId.Value] = readerRecordSet;
            }

            return recordsetId.Value;
        }

        public string GetReaderRecordSetCommandText(Guid recordsetId)
        {
            ReaderRecordSet rs;
            if (Recordsets.TryGetValue(recordsetId, out rs))
            {
                return rs.CommandText;
            }

            return null;
        }

        public DataTable GetReaderRecordSetInnerTable(Guid recordsetId)
        {
            ReaderRecordSet rs;
            if (!Recordsets.TryGetValue(recordsetId, out rs))
            {
                return null;
            }

            // Builds an empty DataTable with one column per schema row, named from ColumnName and
            // typed from DataType. For example, schema rows (Id, Guid) and (Name, String) give a
            // two-column table with no rows.
            DataTable schemaTable = rs.GetSchemaTable();

            DataTable innerTable = new DataTable();
            DataTableReader reader = schemaTable.CreateDataReader();

            int OrdinalColumnName = reader.GetOrdinal("ColumnName");
            int OrdinalDataType = reader.GetOrdinal("DataType");

            while (reader.Read())
            {
                innerTable.Columns.Add(reader.GetString(OrdinalColumnName),
                    (Type)reader.GetValue(OrdinalDataType));
            }

            return innerTable;
        }



        public void ReQuery(Guid recordsetId, Dictionary<string, object> parameters, string installId, bool transform = true,
                 ClientTransaction clientTransaction = null)
        {
            ReaderRecordSet rs;
            if (!Recordsets.TryGetValue(recordsetId, out rs))
            {
                // An unknown id is ignored silently, and nothing runs.
                return;
            }

            InternalCreateReaderRecordSetPrivate(installId, new Statement(rs.CommandText, parameters),
                transform, clientTransaction, recordsetId);
        }

        public void DisposeReaderRecordSet(Guid recordsetId)
        {
            DisposeRecordset(recordsetId);
        }

        public object[] Read(Guid recordsetId)
        {
            ReaderRecordSet rs;
            if (!Recordsets.TryGetValue(recordsetId, out rs))
            {
                return null;
            }

            if (!rs.Read())
            {
                return null;
            }

            // The schema table is rebuilt for every row only to learn the column count; each value
            // is then copied out by ordinal.
            var innerTable = this.GetReaderRecordSetInnerTable(recordsetId);
            var result = new object[innerTable.Columns.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = rs.GetValue(i);
            }

            return result;
        }

        private static void DisposeRecordset(Guid g)
        {
            ReaderRecordSet rs;
            // An id that is not registered is ignored. Otherwise the reader is disposed and then
            // removed, so the pool and connection are released before the entry disappears.
            if (!Recordsets.TryGetValue(g, out rs))
            {
                return;
            }

            rs.Dispose();
            Recordsets.Remove(g);
        }

        /// <summary>
        /// Number of record sets currently registered, across all callers.
        /// </summary>
        public static int Count
        {
            get { return Recordsets.Count; }
        }
    }
}
