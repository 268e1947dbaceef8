using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
	// Members that name the change range and the state table readers: they come in with those classes.
	public partial interface IApiSession
	{
		/// <summary>All changed records.</summary>
		List<StateTableReader> Modifications { get; }
		/// <summary>
		/// Keyed by a pair of an int and a record Guid; each entry holds the reader together with
		/// an int.
		/// </summary>
		Dictionary<Tuple<int, Guid>, Tuple<StateTableReader, int>> ToCommit { get; }
		List<StateTableReader> ToSaved { get; }

		void AddModification(ChangeRangeAdapter changeRange, StateTableReader record);
		bool IsCreated(StateTableKey recordKey);
		bool IsDeleted(StateTableKey recordKey);
		void ToUnlink(Tuple<string, StateTableReader> record);
		/// <summary>
		/// Like CommittingNext, this returns false when nothing is left, and the out reader is then
		/// not to be used.
		/// </summary>
		bool UnlinkNext(out StateTableReader record);
		bool IsInserted(StateTableReader record, bool insertIfMissing = true);
		void CommittingMark(List<StateTableReader> newCommitts);
		/// <summary>
		/// One abort path builds the result from a caught exception with mandant and optional
		/// record id, the other from a message, id and error list.
		/// </summary>
		IReaderState<T> Abort<T>(T data, ChangeRangeAdapter changeRange, Exception e, int mandantId, Guid? recordGuid = null);
		IReaderState<T> Abort<T>(T data, ChangeRangeAdapter changeRange, string errorMessage, int errorId, params SysError[] errors);
		/// <summary>
		/// reloadChangedRecords comes from the caller; RecordApi passes whether the call came from
		/// a client.
		/// </summary>
		IReaderState<T> Commit<T>(T data, ChangeRangeAdapter changeRange, bool commitTransaction, bool reloadChangedRecords);
		IReaderState<T> RecursiveCommit<T>(T data, ChangeRangeAdapter changeRange);
		bool CommittingNext(out StateTableReader toCommit);
		void Saved(StateTableReader record);
		void RevertOnFail(params StateTableReader[] records);
		void RemoveModification(IEnumerable<StateTableReader> deletions);
		void Created(StateTableReader record);
		void Deleted(StateTableReader record);
	}
}
