/*
 * Implements IFilterApi without querying a database. Each method packs its arguments into an
 * object array, in the same order as its own parameters, and hands the array with the method's
 * name as a string to the proxy's FakeInvoke. The returned object is then cast to the interface's
 * return type, so the proxy decides what each call yields. The only state is the proxy passed to
 * the constructor.
 */
using System;
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    public class FilterApiMockUp : IFilterApi
    {
        public FilterApiMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        /// <summary>
        /// The proxy result is unboxed to int, so a null or a boxed value of another type makes the
        /// cast throw.
        /// </summary>
        public int InternalCount(int defTblNo, int parentIfTrans, string where, SqlArgSet values, IApiSession session,
            RestrictionSet restrictionOptions)
        {
            return (int) (_proxy.FakeInvoke("InternalCount",
                new object[] {defTblNo, parentIfTrans, where, values, session, restrictionOptions}));
        }

        /// <summary>
        /// Unlike the other retrieve calls, the order here is a raw string, and topCount comes
        /// first in the forwarded array.
        /// </summary>
        public StateTableReader[] InternalCustomRetrieveAll(int topCount, int defTblNo, int parentIfTrans,
            string where, SqlArgSet values, string order, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (StateTableReader[]) (_proxy.FakeInvoke("InternalCustomRetrieveAll",
                new object[]
                {
                    topCount, defTblNo, parentIfTrans, where, values, order, session, restrictionOptions
                }));
        }

        public int InternalIndex(int defTblNo, int parentIfTrans, StateTableKey current, string where,
            SqlArgSet args, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (int) (_proxy.FakeInvoke("InternalIndex",
                new object[] {defTblNo, parentIfTrans, current, where, args, order, session, restrictionOptions}));
        }

        /// <summary>
        /// The proxy must return a Dictionary&lt;StateTableKey, int&gt; instance, or the cast
        /// throws; a null result passes through as null.
        /// </summary>
        public Dictionary<StateTableKey, int> InternalIndices(int defTblNo, int parentIfTrans,
            StateTableKey[] current,
            string where, SqlArgSet args, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (Dictionary<StateTableKey, int>) (_proxy.FakeInvoke("InternalIndices",
                new object[]
                {
                    defTblNo, parentIfTrans, current, @where, args, order, session, restrictionOptions
                }));
        }

        public StateTableReader[] InternalRetrieveAll(int defTblNo, int parentIfTrans, string where,
            SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (StateTableReader[]) (_proxy.FakeInvoke("InternalRetrieveAll",
                new object[] {defTblNo, parentIfTrans, where, values, order, session, restrictionOptions}));
        }

        /// <summary>
        /// The two flags noSort and forceRefresh are appended after restrictionOptions, so the
        /// array has nine entries, the last of which defaults to false.
        /// </summary>
        public StateTableReader InternalRetrieveFirst(int defTblNo, int parentIfTrans, string where,
            SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions, bool noSort,
            bool forceRefresh = false)
        {
            return (StateTableReader) (_proxy.FakeInvoke("InternalRetrieveFirst",
                new object[]
                {
                    defTblNo, parentIfTrans, where, values, order, session, restrictionOptions, noSort, forceRefresh
                }));
        }

        public StateTableReader InternalRetrieveLast(int defTblNo, int parentIfTrans, string where,
            SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (StateTableReader) (_proxy.FakeInvoke("InternalRetrieveLast",
                new object[] {defTblNo, parentIfTrans, where, values, order, session, restrictionOptions}));
        }

        public StateTableReader InternalRetrieveNext(int defTblNo, int parentIfTrans, StateTableKey current,
            string where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (StateTableReader) (_proxy.FakeInvoke("InternalRetrieveNext",
                new object[]
                {
                    defTblNo, parentIfTrans, current, where, values, order, session, restrictionOptions
                }));
        }

        /// <summary>
        /// The array keeps count before start, matching the parameter order, so a proxy that reads
        /// by position must follow that order.
        /// </summary>
        public StateTableReader[] InternalRetrievePage(int defTblNo, int parentIfTrans, string where,
            SqlArgSet values, int count, int start, FIdOrderSet order, IApiSession session,
            RestrictionSet restrictionOptions)
        {
            return (StateTableReader[]) (_proxy.FakeInvoke("InternalRetrievePage",
                new object[]
                {
                    defTblNo, parentIfTrans, where, values, count, start, order, session, restrictionOptions
                }));
        }

        public StateTableReader InternalRetrievePrev(int defTblNo, int parentIfTrans, StateTableKey current,
            string @where, SqlArgSet values, FIdOrderSet order, IApiSession session, RestrictionSet restrictionOptions)
        {
            return (StateTableReader) (_proxy.FakeInvoke("InternalRetrievePrev",
                new object[]
                {
                    defTblNo, parentIfTrans, current, where, values, order, session, restrictionOptions
                }));
        }

        /// <summary>
        /// The name string matches the interface member's spelling exactly, which is how the proxy
        /// can tell the calls apart.
        /// </summary>
        public NonExistingCatalogFId[] RetrieveNoneExistingCatalogFids(NonExistingCatalogFId[] fieldsToCheck,
            IApiSession session, RestrictionSet restrictionOptions)
        {
            return (NonExistingCatalogFId[]) (_proxy.FakeInvoke("RetrieveNoneExistingCatalogFids",
                new object[] {fieldsToCheck, session, restrictionOptions}));
        }

        public ParsedFieldFormula[] LoadParsedFieldFormels(StateTableKey key, List<FieldFormula> formels,
            Guid? changeRangeId, IApiSession session, RestrictionSet restrictionOptions, CallSource callSource)
        {
            return (ParsedFieldFormula[]) (_proxy.FakeInvoke("LoadParsedFieldFormels",
                new object[] {key, formels, changeRangeId, session, restrictionOptions, callSource}));
        }

        /// <summary>
        /// Assigned only in the constructor and used by every method, with no null check.
        /// </summary>
        private IProxy _proxy;
    }
}
