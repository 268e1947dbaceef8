/*
 * Declares the change-range contracts. IChangeRange exposes held records, save errors and
 * commit/save flags. It also offers record checks, queries on whether a record was created,
 * deleted or card-changed, and reading or adding field check messages grouped by GlobalKey.
 * IClientChangeRange adds only SyncModifications, and UtransListChanged is a delegate that
 * receives a table number.
 */
#region Usings

using System;
using System.Collections.Generic;
using ZalroNor.Context;
using ZalroNor.Util.ConfigFileProvider;
using CyroTix.DefLib.Access.Db;
using CyroTix.Multilang.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;

#endregion Usings


namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    /// <summary>
    /// Used on client and on server.
    /// </summary>
    public interface IChangeRange
    {
        #region Properties

        /// <summary>
        /// Settable, unlike Records and SaveErrors, which are get-only.
        /// </summary>
        Guid InstanceId { get; set; }

        IEnumerable<StateTableReader> Records { get; }

        List<SysError> SaveErrors { get; }

        /// <summary>
        /// Both flags are settable by any caller, so the interface itself does not enforce when
        /// they are set or cleared.
        /// </summary>
        bool IsInCommitting { get; set; }
        bool IsInSaveContext { get; set; }

        /// <summary>
        /// Shares its name with the UtransListChanged delegate below, but is a plain bool property
        /// and not an event of that type.
        /// </summary>
        bool UtransListChanged { get; set; }

        #endregion Properties


        #region Methods

        bool IsCardChanged(IRecord record);

        /// <summary>
        /// Because values is params after optional parameters, passing values requires the
        /// optionals first, e.g. Check(s, r, true, opts, true, false, v1, v2), or named arguments.
        /// </summary>
        bool Check(IApiSession session, IRecord record,
            bool checkUniqueFields, RestrictionSet restrictionOptions, bool commitChangesIfError = true,
            bool forceCheckRecord = false, params FieldValue[] values);

        /// <summary>
        /// Same as Check plus records and isCardChangedFlag, which sit before the optional
        /// parameters and so are always required.
        /// </summary>
        bool CheckAndSetIsCardChanged(IApiSession session, IRecord record,
            bool checkUniqueFields, RestrictionSet restrictionOptions, IEnumerable<IRecord> records, bool isCardChangedFlag, bool commitChangesIfError = true,
            bool forceCheckRecord = false, params FieldValue[] values);

        bool IsRecordCreated(IRecord record);
        bool WasRecordCreated(IRecord record, IApiSession session);

        bool IsRecordDeleted(IRecord record, IApiSession session = null);

        ChangeContainer AddMessage(IRecord record, int fId, FieldCheckMessage message);

        bool GetHasError();

        /// <summary>
        /// Overloads cover the whole range, one record, or one record and field; only the
        /// per-record forms take a session and optional restrictions.
        /// </summary>
        bool GetHasError(IRecord record, IApiSession session, RestrictionSet restrictionOptions = null);
        bool GetHasError(IRecord record, IField dbField, IApiSession session, RestrictionSet restrictionOptions = null);

        bool GetHasWarning(IRecord record, IField dbField, IApiSession session,
            RestrictionSet restrictionOptions = null);

        /// <summary>
        /// Uses the same two-level shape as SyncNewMessages and GetMessagesInternal: GlobalKey,
        /// then an int key, then the message.
        /// </summary>
        Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> Messages();

        Dictionary<int, FieldCheckMessage> RecordMessages(StateTableKey recordKey, IApiSession session = null,
            RestrictionSet restrictionOptions = null);

        FieldCheckMessage FieldMessages(StateTableKey recordKey, int fId, IApiSession session = null,
            RestrictionSet restrictionOptions = null);

        void SyncNewMessages(IDictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> newMessages);

        Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> GetMessagesInternal();

        /// <summary>
        /// Takes a StateTableReader instead of IRecord, unlike the other per-record members.
        /// </summary>
        object GetDbOldValue(StateTableReader record, IField field, IApiSession session);

        #endregion Methods
    }


    /// <summary>
    /// Used on client only.
    /// </summary>
    public interface IClientChangeRange
    {
        #region Methods

        void SyncModifications();

        #endregion Methods
    }


    /// <summary>
    /// Handlers receive only an int table number.
    /// </summary>
    public delegate void UtransListChanged(int tableNo);
}
