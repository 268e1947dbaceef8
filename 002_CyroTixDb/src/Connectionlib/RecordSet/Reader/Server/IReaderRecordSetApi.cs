/*
 * Server-side access to reader record sets, each named by a Guid. InternalCreateReaderRecordSet
 * returns that ID. The other methods then read rows, fetch the inner table or command text,
 * re-query with new parameters and dispose by ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Db.Connectionlib.Transaction;

namespace CyroTix.Db.Connectionlib.RecordSet.Reader.Server
{
    public interface IReaderRecordSetApi
    {
        Guid InternalCreateReaderRecordSet(string installId, Statement statement, bool transform = true, ClientTransaction clientTransaction = null);

        DataTable GetReaderRecordSetInnerTable(Guid recordsetId);

        string GetReaderRecordSetCommandText(Guid recordsetId);

        void ReQuery(Guid recordsetId, Dictionary<string, Object> parameters, string installId, bool transform = true, ClientTransaction clientTransaction = null);

        void DisposeReaderRecordSet(Guid recordsetId);

        object[] Read(Guid recordsetId);

    }
}
