using System;
using System.Collections.Generic;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    /// <summary>
    /// Manages the read from def_flt..., def_ontflt..., def_ftbl...
    /// </summary>
    public interface IFilterApi
    {
        /// <summary>
        ///Returns  the count of records, that will be loaded. (
        ///not more than ApiDef.RowMaxPerQuery, if this is wished)
        /// </summary>
        /// <param name="values">if tblNo stands for a qry or filter, the filter is the query itself</param>
        int InternalCount(int defTblNo,
                          int parentIfTrans,
                          string where,
                          SqlArgSet values,
                          IApiSession session=null,
                          RestrictionSet restrictionOptions = null);

        /// <summary>
        ///Returns  the record content, that will be loaded. (
        ///not more than ApiDef.RowMaxPerQuery, if this is wished)
        /// </summary>
        /// <param name="topCount">nr of records to return from the index</param>
        /// <param name="defTblNo">div not used, the server uses the def layout at the moment this command is executed</param>
        /// <param name="values">
        /// if tblNo stands for a qry or filter, the filter is the query itself
        /// </param>
        StateTableReader[] InternalCustomRetrieveAll(
            int topCount,
            int defTblNo,
            int parentIfTrans,
            string where,
            SqlArgSet values,
            string order=null,
            IApiSession session=null,
            RestrictionSet restrictionOptions = null);

        /// <summary>
        /// Returns 0 if first, or the number of rows visible before.
        /// </summary>
        /// <exception cref="ClientException">When record does not exist, or is not visible by 'where'.</exception>
        int InternalIndex(int defTblNo,
                          int parentIfTrans,
                          StateTableKey current,
                          string where,
                          SqlArgSet args,
                          FIdOrderSet order=null,
                          IApiSession session=null,
                          RestrictionSet restrictionOptions = null);
        

        /// <summary>
        /// Returns  the index, that will be loaded. Equivalent to calling
        /// <code>InternalIndex(defTblNo,parenIfTrans=curr.ParIfTrans, current=curr, where,args,order</code>
        /// for every single item in the curr-array.
        /// </summary>
        /// <exception cref="ClientException">When record does not exist, or is not visible by 'where'.</exception>
        Dictionary<StateTableKey, int> InternalIndices(int defTblNo,
                                                       int parentIfTrans,
                                                       StateTableKey[] current,
                                                       string where,
                                                       SqlArgSet args,
                                                       FIdOrderSet order = null,
                                                       IApiSession session = null,
                                                       RestrictionSet restrictionOptions = null);

        /// <summary>
        /// Returns  the record content, that will be loaded. (
        /// not more than ApiDef.RowMaxPerQuery, if this is wished)
        /// </summary>
        /// <param name="values">
        /// if  tblNo stands for a qry or filter, the filter is the query itself
        /// </param>
        StateTableReader[] InternalRetrieveAll(
            int defTblNo,
            int parentIfTrans,
            string where,
            SqlArgSet values,
            FIdOrderSet order = null,
            IApiSession session = null,
            RestrictionSet restrictionOptions = null);

        /// <summary>
        /// Needed to be called after InternalIndex or InternalIndi..., to call
        /// RetrieveNext... after it.
        /// </summary>
        /// <exception cref="ClientException">When 'where,arsg,order' are not the same.</exception>
        StateTableReader InternalRetrieveFirst(
            int defTblNo,
            int parentIfTrans,
            string where,
            SqlArgSet values,
            FIdOrderSet order = null,
            IApiSession session = null,
            RestrictionSet restrictionOptions = null, 
            bool noSort = false,
            bool forceRefresh = false);

        /// <summary>
        /// Returns  the last record content, that will be loaded. (
        /// not more than ApiDef.RowMaxPerQuery, if this is wished)
        /// </summary>
        /// <param name="values">
        /// if tblNo stands for a qry or filter, the filter is the query itself
        /// </param>
        StateTableReader InternalRetrieveLast(
            int defTblNo,
            int parentIfTrans,
            string where,
            SqlArgSet values,
            FIdOrderSet order = null,
            IApiSession session = null,
            RestrictionSet restrictionOptions = null);

        /// <summary>
        /// Needed to be called after InternalIndex or <see cref="InternalIndices"/>
        /// or <see cref="InternalRetrieveFirst"/>, to continue retrieving the rows.
        /// </summary>
        /// <exception cref="ClientException">When 'where', 'args', or 'order' are not the same.</exception>
        StateTableReader InternalRetrieveNext(
            int defTblNo,
            int parentIfTrans,
            StateTableKey current,
            string where,
            SqlArgSet values,
            FIdOrderSet order = null,
            IApiSession session = null,
            RestrictionSet restrictionOptions = null);

        /// <summary>
        /// Returns  the record content, that will be loaded.
        /// </summary>
        StateTableReader[] InternalRetrievePage(
            int defTblNo,
            int parentIfTrans,
            string where,
            SqlArgSet values,
            int count,
            int start = 0,
            FIdOrderSet order=null,
            IApiSession session = null,
            RestrictionSet restrictionOptions = null);

        /// <summary>
        ///  Needed to called after InternalIndex or RetrieveLast... to call
        ///  RetrievePrev... after it, if the query next is wished to run.
        /// </summary>
        /// <exception cref="ClientException">When 'where,arsg,order' are not the same.</exception>
        StateTableReader InternalRetrievePrev(
            int defTblNo,
            int parentIfTrans,
            StateTableKey current,
            string where,
            SqlArgSet values,
            FIdOrderSet order=null,
            IApiSession session = null,
            RestrictionSet restrictionOptions = null);
        
        /// <summary>
        /// Returns ids of catalog fields which are non-existing in the database
        /// NonExistingCatalogFId.Ids and NonExistingCatalogFId.MasterIds can
        /// be empty
        /// </summary>
        /// <exception cref="ClientException">When fields do not exist</exception>
        NonExistingCatalogFId[] RetrieveNoneExistingCatalogFids(NonExistingCatalogFId[] fieldsToCheck, IApiSession session, RestrictionSet restrictionOptions);

        /// <summary>
        /// Returns the value and state of a field. Does load all values
        /// from related catalog entries. 
        /// </summary>
        /// <param name="key">StateTableKey to load record</param>
        /// <param name="formels">Fields to load</param>
        /// <param name="session">session to load records</param>
        /// <param name="restrictionOptions">restrictions</param>
        /// <param name="changeRangeId">changeRange which should be used to verify access!</param>
        ParsedFieldFormula[] LoadParsedFieldFormels(StateTableKey key, List<FieldFormula> formels, 
          Guid? changeRangeId, IApiSession session=null,
          RestrictionSet restrictionOptions = null, 
          CallSource callSource = CallSource.Server);
    }
}
