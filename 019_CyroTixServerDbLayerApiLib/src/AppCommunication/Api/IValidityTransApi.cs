using System;
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
	/// <summary>
	/// Server API for validity transactions (records valid from a start to an end date): overlap checks and predecessor/successor lookups.
	/// </summary>
	public interface IValidityTransApi
	{
		/// <summary>
		/// Checks for validity transactions of the given definition between startDate and endDate;
		/// ignoreRecordGuid names one record to leave out of the check.
		/// </summary>
		bool CheckExistingValidityTransBetween2Dates(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate, DateTime endDate, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions);
		/// <summary>
		/// startingOrEnding and ordered shape the returned list; ignoreRecordGuid and parentRecord
		/// restrict it as in the check above.
		/// </summary>
		IList<StateTableReader> GetAllExistingValidityTransBetween2Dates(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate, DateTime endDate, bool startingOrEnding, bool ordered, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions);
		/// <summary>
		/// The predecessor is sought from startDate and the successor from endDate, so each looks
		/// outward from its own boundary.
		/// </summary>
		StateTableReader GetPredecessorValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions);
		StateTableReader GetSuccessorValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, DateTime endDate, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions);
		/// <summary>
		/// The update/delete check returns its rule failure as a value instead of throwing it; the
		/// insert check returns a record.
		/// </summary>
		RuleException CheckUpdateDeleteValidityRecord(object checkRuleExpression, IRecord currentRecord);
		IRecord CheckInsertValidityRecord(object checkRuleRecordFunc, IRecord currentRecord);
		StateTableReader GetFirstValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions);
		StateTableReader GetLastValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions);
		StateTableReader GetActiveValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions);
	}
}
