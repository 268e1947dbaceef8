/*
 * Serializable pair of state-table readers tying a document to the record it is linked with;
 * Document's Link setter reads the document file name field from ReaderLink to rename the
 * document.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Common.Interface;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using System;

namespace CyroTix.Dms.Lib.Documents
{
    [Serializable]
    public class DocumentLink
    {
        public DocumentLink(StateTableTransReader readerLink, StateTableReader record)
        {
            ReaderLink = readerLink;
            Record = record;
        }
        public DocumentLink()
        {

        }

        public StateTableReader Record { get; set; }
        public StateTableTransReader ReaderLink { get; set; }
    }
}
