/*
 * Implements IValidityTransApi with no logic of its own. Each of the nine methods passes its own
 * name as a string literal, followed by all of its arguments in declared order, to FakeInvoke on
 * the proxy given to the constructor. It then casts the returned object to the method's return
 * type. The proxy is the only state, and all methods share it, so what it returns for a name
 * decides every result. No argument is checked or changed before it is forwarded.
 */
#region Using

using System;
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

#endregion

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    public class ValidityTransApiMockUp : IValidityTransApi
    {
        #region Fields

        /// <summary>
        /// Set only in the constructor. A null proxy is accepted there and shows up as a
        /// NullReferenceException on the first method call.
        /// </summary>
        private IProxy _proxy;

        #endregion Fields


        #region Constructors

        public ValidityTransApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        #endregion Constructors


        #region Methods

        public bool CheckExistingValidityTransBetween2Dates(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate, DateTime endDate, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions)
        {
            // The result is unboxed to bool, so a null return throws NullReferenceException and a
            // non-bool value throws InvalidCastException.
            return (bool)_proxy.FakeInvoke("CheckExistingValidityTransBetween2Dates", changeRange, defNoTrans, startDate, endDate, ignoreRecordGuid, parentRecord, transName, env, restrictionOptions);
        }

        public IList<StateTableReader> GetAllExistingValidityTransBetween2Dates(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate, DateTime endDate, bool startingOrEnding, bool ordered, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions)
        {
            // This is a reference cast: null passes through as null, while an object that is not
            // an IList<StateTableReader> throws InvalidCastException.
            return (IList<StateTableReader>)_proxy.FakeInvoke("GetAllExistingValidityTransBetween2Dates", changeRange, defNoTrans, startDate, endDate, startingOrEnding, ordered, ignoreRecordGuid, parentRecord, transName, env, restrictionOptions);
        }

        public StateTableReader GetPredecessorValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions)
        {
            // The forwarded name is a plain string literal that the compiler does not tie to the
            // method, so renaming the method leaves the forwarded name unchanged.
            return (StateTableReader)_proxy.FakeInvoke("GetPredecessorValidityTrans", changeRange, defNoTrans, startDate, ignoreRecordGuid, parentRecord, transName, env, restrictionOptions);
        }

        public StateTableReader GetSuccessorValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, DateTime endDate, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions)
        {
            // Forwards endDate where GetPredecessorValidityTrans forwards startDate; otherwise the
            // argument list has the same shape.
            return (StateTableReader)_proxy.FakeInvoke("GetSuccessorValidityTrans", changeRange, defNoTrans, endDate, ignoreRecordGuid, parentRecord, transName, env, restrictionOptions);
        }

        public RuleException CheckUpdateDeleteValidityRecord(object checkRuleExpression, IRecord currentRecord)
        {
            // The RuleException is returned as a value and is not thrown here; a null result
            // passes through unchanged.
            return (RuleException)_proxy.FakeInvoke("CheckUpdateDeleteValidityRecord", checkRuleExpression, currentRecord);
        }

        public IRecord CheckInsertValidityRecord(object checkRuleRecordFunc, IRecord currentRecord)
        {
            // checkRuleRecordFunc is typed object, so any value is forwarded without a type check.
            return (IRecord)_proxy.FakeInvoke("CheckInsertValidityRecord", checkRuleRecordFunc, currentRecord);
        }

        public StateTableReader GetFirstValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions)
        {
            // GetFirstValidityTrans and GetLastValidityTrans take no date, unlike the predecessor
            // and successor lookups.
            return (StateTableReader)_proxy.FakeInvoke("GetFirstValidityTrans", changeRange, defNoTrans, ignoreRecordGuid, parentRecord, transName, env, restrictionOptions);
        }

        public StateTableReader GetLastValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, Guid? ignoreRecordGuid, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions)
        {
            return (StateTableReader)_proxy.FakeInvoke("GetLastValidityTrans", changeRange, defNoTrans, ignoreRecordGuid, parentRecord, transName, env, restrictionOptions);
        }


        public StateTableReader GetActiveValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, StateTableReader parentRecord, string transName, IAppContext env, RestrictionSet restrictionOptions)
        {
            // Unlike the other lookups, this forwards neither a date nor ignoreRecordGuid.
            return (StateTableReader)_proxy.FakeInvoke("GetActiveValidityTrans", changeRange, defNoTrans, parentRecord, transName, env, restrictionOptions);
        }

        #endregion Methods
    }
}
