using System;
using System.Collections.Generic;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Interfaces;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Exceptions;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
	/// <summary>
	/// Context transaction of the server API: carries the state (changed records, SQL handle, errors)
	/// across the calls of one client request.
	/// </summary>
	public interface IApiSession
	{
		/// <summary>Key of the session in the ApiSessionCache.</summary>
		Guid Id { get; }
		bool AllowSave { get; }
		ISqlExecutionHandle SqlExecutionHandle { get; set; }
		/// <summary>All changed records.</summary>
		List<StateTableReader> Modifications { get; }
		List<SysError> Exceptions { get; }
		IDataContext DataContext { get; }
		Dictionary<Tuple<int, Guid>, Tuple<StateTableReader, int>> ToCommit { get; }
		List<StateTableReader> ToSaved { get; }

		void Abort(string message);
		void AddModification(ChangeRangeAdapter changeRange, StateTableReader record);
		bool IsCreated(StateTableKey recordKey);
		bool IsDeleted(StateTableKey recordKey);
		void ToUnlink(Tuple<string, StateTableReader> record);
		bool UnlinkNext(out StateTableReader record);
		bool IsInserted(StateTableReader record, bool insertIfMissing = true);
		void CommittingMark(List<StateTableReader> newCommitts);
		IReaderState<T> Abort<T>(T data, ChangeRangeAdapter changeRange, Exception e, int mandantId, Guid? recordGuid = null);
		IReaderState<T> Abort<T>(T data, ChangeRangeAdapter changeRange, string errorMessage, int errorId, params SysError[] errors);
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
