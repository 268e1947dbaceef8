/*
 * Wraps a database data reader for forward-only row access on the server, and lets a client drive
 * such a reader remotely by id through ReaderRecordSetWrapper. ReaderRecordSet registers itself
 * with a DbConnectionPool when it is constructed and unregisters in Dispose, where it also closes
 * the reader and returns any connection it was handed to the pool. The wrapper asks
 * IReaderRecordSetApi, through CallableFactory, to create a server-side record set, then fetches
 * one row per Read call as an object array. Schema and command text are fetched only when first
 * asked for and are then cached. ReaderRecordSetParameter is a serializable triple of name, value
 * and SQL type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using CyroTix.Db.Connectionlib.Connection;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib.DbConnection;
using CyroTix.Toolkit.Util;

namespace CyroTix.Db.Connectionlib.RecordSet.Reader
{
    /// <summary>
    /// Each IRecordSet member forwards straight to the wrapped reader, so rows can be read only
    /// once and in order.
    /// </summary>
    public sealed class ReaderRecordSet : IRecordSet, IDisposable
    {
        #region Private Fields
        private DbDataReader _dataReader;
        private DbConnectionPool _pool;
        /// <summary>
        /// Set by the first Dispose so that later calls return at once instead of closing the
        /// reader or freeing the connection a second time.
        /// </summary>
        private bool _alreadyDisposed;
        /// <summary>
        /// Only the three-argument constructor sets this; when it is null, Dispose frees no
        /// connection.
        /// </summary>
        private DbConnectionAdapter _con;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor used for magage connections via DbConnectionPool.
        /// </summary>
        /// <param name="pool">DataConnectionPool.</param>
        /// <param name="reader">DataSource.</param>
        public ReaderRecordSet(DbConnectionPool pool, DbDataReader reader)
        {
            // Both constructors need a security token on the current thread, and throw otherwise.
            // The token's Secret is stored so that ReaderRecordSetApi can dispose every record set
            // created under a token once that token is removed.
            if (SecurityToken.FromThread() == null)
            {
                throw new ArgumentException("ReaderRecordSet cannot be loaded without a securityToken");
            }

            this.SecurityTokenId = SecurityToken.FromThread().Secret;
            _pool = pool;
            _dataReader = reader;
            // From here the pool holds a reference to this object until Dispose calls
            // RemoveReaderRecordSet.
            pool.AddReaderRecordSet(this);
        }

        /// <summary>
        /// Constructor used for manual connection Management.
        /// </summary>
        /// <param name="pool">DataConnectionPool.</param>
        /// <param name="con">Database connection.</param>
        /// <param name="reader">DataSource.</param>
        public ReaderRecordSet(DbConnectionPool pool, DbConnectionAdapter con, DbDataReader reader)
        {
            if (SecurityToken.FromThread() == null)
            {
                throw new ArgumentException("ReaderRecordSet cannot be loaded without a securityToken");
            }

            this.SecurityTokenId = SecurityToken.FromThread().Secret;
            _pool = pool;
            _con = con;
            _dataReader = reader;
            pool.AddReaderRecordSet(this);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Command Text for Re-Query.
        /// </summary>
        public string CommandText { get; set; }
        /// <summary>
        /// Parameters for Re-Query.
        /// </summary>
        public List<ReaderRecordSetParameter> Parameters { get; set; }
        public Guid SecurityTokenId { get; set; }
        #endregion

        #region IRecordset interface methods
        public DataTable GetSchemaTable()
        {
            return _dataReader.GetSchemaTable();
        }

        public bool Read()
        {
            return _dataReader.Read();
        }

        public short GetInt16(int ordinal)
        {
            return _dataReader.GetInt16(ordinal);
        }

        public int GetInt32(int ordinal)
        {
            return _dataReader.GetInt32(ordinal);
        }

        /// <summary>
        /// A DBNull value yields defaultValue; any other value is unboxed as long, so a value boxed
        /// as another type, such as int, throws InvalidCastException.
        /// </summary>
        public long? GetInt64(int ordinal, long? defaultValue)
        {
            var val = _dataReader.GetValue(ordinal);
            if (DBNull.Value == val)
                return defaultValue;
            return (long)val;
        }

        public bool HasRows()
        {
            return _dataReader.HasRows;
        }

        public int FieldCount()
        {
            return _dataReader.FieldCount;
        }

        public string GetName(int ordinal)
        {
            return _dataReader.GetName(ordinal);
        }

        public long GetInt64(int ordinal)
        {
            return _dataReader.GetInt64(ordinal);
        }

        public object GetValue(int ordinal)
        {
            return _dataReader.GetValue(ordinal);
        }

        public string GetString(int ordinal)
        {
            return _dataReader.GetString(ordinal);
        }

        /// <summary>
        /// A DBNull value yields defaultValue; any other value is cast to string, so a non-string
        /// column throws InvalidCastException.
        /// </summary>
        public string GetString(int ordinal, string defaultValue)
        {
            var val = _dataReader.GetValue(ordinal);
            if (DBNull.Value == val)
                return defaultValue;
            return (string)val;
        }

        public double GetDouble(int ordinal)
        {
            return _dataReader.GetDouble(ordinal);
        }

        public bool IsDBNull(int ordinal)
        {
            return _dataReader.IsDBNull(ordinal);
        }

        /// <summary>
        /// The reader is closed first, then the object is unregistered from the pool, and only then
        /// is the owned connection freed with false. Nulling the fields afterwards means any later
        /// read on this object throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;
            _dataReader.Close();
            _pool.RemoveReaderRecordSet(this);
            if (_con != null)
                _pool.FreeConnection(_con, false);
            _con = null;
            _pool = null;
            _dataReader = null;
        }
        #endregion
    }

    /// <summary>
    /// Class represents an parameter for a ReaderRecordSet.
    /// </summary>
    [Serializable]
    [LanronoSerializable()]
    public class ReaderRecordSetParameter
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public ReaderRecordSetParameter() { }

        /// <summary>
        /// Constructor to create a fully initialized ReaderRecordSetParameter.
        /// </summary>
        /// <param name="name">Parametername.</param>
        /// <param name="value">Parametervalue.</param>
        /// <param name="dbType">Parametertype.</param>
        public ReaderRecordSetParameter(string name, object value, SqlDbType dbType)
        {
            Name = name;
            Value = value;
            DbType = dbType;
        }

        /// <summary>
        /// Parametername.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Parametervalue.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Parametertype.
        /// </summary>
        public SqlDbType DbType { get; private set; }
    }

    /// <summary>
    /// Client-side handle that stores only the server's record-set id; each row, schema or
    /// command-text access is a call through CallableFactory.
    /// </summary>
    [Serializable]
    public class ReaderRecordSetWrapper : IDisposable
    {
        /// <summary>
        /// Key assigned by the server; it is distinct from Id, which is generated locally and is
        /// never sent to the server.
        /// </summary>
        private Guid _recordsetId;
        private string _commandText;
        private DataTable _innerTable;
        private readonly string _installId;
        private readonly Statement _statement;
        private readonly bool _transform;
        private readonly ClientTransaction _clientTransaction;
        /// <summary>
        /// The current row. It is null before the first Read, after the end is reached, and after
        /// ReQuery or Dispose.
        /// </summary>
        private object[] _record;

        public ReaderRecordSetWrapper(string installId, Statement statement, bool transform = true,
            ClientTransaction clientTransaction = null)
        {
            Id = Guid.NewGuid();

            _installId = installId;
            _statement = statement;
            _transform = transform;
            _clientTransaction = clientTransaction;
            // The server executes the statement right away, so an exception from that call
            // propagates out of the constructor and no wrapper is created.
            _recordsetId = CallableFactory.Call<Server.IReaderRecordSetApi>().InternalCreateReaderRecordSet(installId, statement, transform, clientTransaction);
            this.BOF = true;
        }

        public bool BOF { get; private set; }
        public bool EOF { get; private set; }
        public string LastExceptionMessage { get; set; }
        public Guid Id { get; set; }

        public string GetCommandText()
        {
            // Because this uses ??, a null answer from the server is not cached, and the next call
            // asks the server again.
            return _commandText ?? (_commandText = CallableFactory.Call<CyroTix.Db.Connectionlib.RecordSet.Reader.Server.IReaderRecordSetApi>().GetReaderRecordSetCommandText(_recordsetId));
        }

        public DataTable GetInnerTable()
        {
            // The cached schema is cleared by DisposePrivate, so after ReQuery the next call
            // fetches it from the server again.
            return _innerTable ?? (_innerTable = CallableFactory.Call<CyroTix.Db.Connectionlib.RecordSet.Reader.Server.IReaderRecordSetApi>().GetReaderRecordSetInnerTable(_recordsetId));
        }

        public bool Read()
        {
            // BOF is cleared even when no row comes back. EOF becomes true when the server returns
            // null, which happens both at the end of the data and when the server no longer knows
            // the id.
            BOF = false;
            _record = CallableFactory.Call<Server.IReaderRecordSetApi>().Read(_recordsetId);
            EOF = (_record == null);
            return !EOF;
        }

        public object GetValue(int ordinal)
        {
            // There is no check here: before the first Read, or once EOF is reached, _record is
            // null and this throws NullReferenceException.
            return _record[ordinal];
        }

        public object GetValue(string colname)
        {
            // The first lookup by name costs a server round trip to fetch the schema. An unknown
            // name makes Columns[colname] return null, so reading Ordinal throws.
            return GetValue(GetInnerTable().Columns[colname].Ordinal);
        }

        public object[] GetRecord()
        {
            return _record;
        }


        /// <summary>
        /// The local row and schema are dropped first. The server then reruns its stored command
        /// text with the new parameters under the same id. BOF is reset, but EOF keeps its old
        /// value until the next Read.
        /// </summary>
        public void ReQuery(Dictionary<string, object> parameters)
        {
            DisposePrivate();
            CallableFactory.Call<Server.IReaderRecordSetApi>().ReQuery(_recordsetId, parameters, _installId, _transform, _clientTransaction);
            this.BOF = true;
        }

        public void Dispose()
        {
            // The server-side reader is released before the local state is cleared.
            CallableFactory.Call<Server.IReaderRecordSetApi>().DisposeReaderRecordSet(_recordsetId);
            DisposePrivate();
        }

        private void DisposePrivate()
        {
            _record = null;
            if (_innerTable == null)
            {
                return;
            }

            _innerTable.Dispose();
            _innerTable = null;
        }
    }
}
