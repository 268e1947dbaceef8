/*
 * Implements IReaderRecordSetApi by passing each call to IProxy.FakeInvoke as a method name with
 * an argument array, then casting the result back to the interface's return type. The array order
 * follows the parameter order of each method, and the class keeps no state besides the proxy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Db.Connectionlib.RecordSet.Reader.Server
{
    public class ReaderRecordSetApiMockUp : IReaderRecordSetApi
    {
        private IProxy _proxy;

        public ReaderRecordSetApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public Guid InternalCreateReaderRecordSet(string installId, Statement statement, bool transform, ClientTransaction clientTransaction)
        {
            // Unboxing to Guid throws if the proxy returns null.
            return (Guid)_proxy.FakeInvoke("InternalCreateReaderRecordSet", new object[] { installId, statement, transform, clientTransaction });
        }

        public DataTable GetReaderRecordSetInnerTable(Guid recordsetId)
        {
            return (DataTable)_proxy.FakeInvoke("GetReaderRecordSetInnerTable", new object[] { recordsetId });
        }

        public string GetReaderRecordSetCommandText(Guid recordsetId)
        {
            return (string)_proxy.FakeInvoke("GetReaderRecordSetCommandText", new object[] { recordsetId });
        }

        public void ReQuery(Guid recordsetId, Dictionary<string, object> parameters, string installId, bool transform = true,
                 ClientTransaction clientTransaction = null)
        {
            // Nothing is returned, so any result from the proxy is discarded.
            _proxy.FakeInvoke("ReQuery", new object[] { recordsetId, parameters, installId, transform, clientTransaction });
        }

        public void DisposeReaderRecordSet(Guid recordsetId)
        {
            _proxy.FakeInvoke("DisposeReaderRecordSet", new object[] { recordsetId });
        }

        public object[] Read(Guid recordsetId)
        {
            // A null result passes through as null, which ReaderRecordSetWrapper.Read treats as
            // the end of data.
            return (object[])_proxy.FakeInvoke("Read", new object[] { recordsetId });
        }
    }
}
