/*
 * Finds dated records of a table definition relative to a date range, a single date, today's date
 * or only their parent record. Each method builds a SQL filter string and its named arguments,
 * then passes them to IFilterApi through CallableFactory. The clause is always built in the same
 * order: an always-true seed, optional name and excluded-id conditions, an optional restriction to
 * the values of the English Yes term, the date condition, then the parent and non-template clauses
 * from FilterApiHelper. The clause text and the SqlArgSet must stay in step, because every
 * parameter name written into the text is added to the set under that same name. Failures in the
 * query step are logged and become false, an empty list or null. The two Check methods only invoke
 * a delegate supplied by the caller.
 */
namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api
{
    using CyroTix.DefLib.Common.Enum;
    using CyroTix.Db.Connectionlib.SQL;
    using CyroTix.Framework.Logging;
    using CyroTix.MultiLang;
    using CyroTix.Server.Configuration.Lib.Editors;
    using CyroTix.Server.Configuration.Lib.Util;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
    using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
    using CyroTix.Server.DbLayer.Api.Lib.Util;
    using CyroTix.Server.Network.Lib.Callable;
    using CyroTix.Toolkit.Consts;
    using CyroTix.Toolkit.Session;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CyroTix.Toolkit.Exceptions;
    using Framework.Session;

    public class ValidityTransApi : IValidityTransApi
    {
        /// <summary>
        /// Reports whether at least one record has its start date or its end date inside the given
        /// range, counting matches with InternalCount instead of loading them. It returns false
        /// when nothing matches, when the Yes term has no values, and when the query step throws,
        /// so a false result does not tell these cases apart.
        /// </summary>
        public bool CheckExistingValidityTransBetween2Dates(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate,
                                                    DateTime endDate, Guid? ignoreRecordGuid, StateTableReader parentRecord,
                                                    String transName, ZalroNor.Context.IAppContext env, RestrictionSet restrictionOptions)
        {
            // The clause starts with an always-true term so every optional condition below can be
            // appended with a leading AND, without tracking whether it is the first condition.
            String sqlClause = " 1=1 ";

            var argSet = new SqlArgSet();

            // The name condition is added only when the definition has a TransDescr field. If it
            // has none, a non-empty transName is ignored and records of every name take part in
            // the count.
            if (String.IsNullOrEmpty(transName) == false && DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransDescr) != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransDescr, "transName", "="); ;
                argSet.Add(new SqlArg("transName", transName));
            }

            // Leaves the record whose UniqueId equals ignoreRecordGuid out of the count. With
            // null, no record is excluded.
            if (ignoreRecordGuid != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.UniqueId, "ignoreRecordGuid", "!="); ;
                argSet.Add(new SqlArg("ignoreRecordGuid", ignoreRecordGuid));

            }

            // When the definition has a ValidationTransFilter field, only records whose value in
            // that field equals one of the Yes term's values are counted. Those values are read in
            // English from the first accessor instance.
            var defDbFieldValidationFilter = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.ValidationTransFilter);
            if (defDbFieldValidationFilter != null)
            {
                var allYesValues =
                    SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Yes", LHLangs.English).AllValues;

                // With no Yes values the OR group would be empty, so the method answers false
                // without querying.
                if (allYesValues == null || allYesValues.Count == 0)
                {
                    return false;
                }

                // The parentheses around the BuildOr output keep its alternatives from mixing with
                // the ANDed conditions on either side.
                sqlClause += " AND ( ";
                int counter = 0;
                // Each value gets its own parameter name, built from the field id and a running
                // counter. ToArray runs the projection at once, so for FId 12 and three values the
                // names are f12_0, f12_1 and f12_2, in enumeration order. The same FIdArg objects
                // are then added to the argument set, so the names in the text and in the set
                // match.
                FIdArg[] _lstAllYesValues =
                    allYesValues.Select(x => new FIdArg(defDbFieldValidationFilter.FId, x, "f" + defDbFieldValidationFilter.FId + "_" + counter++)).ToArray();

                sqlClause += FilterApiHelper.BuildOr(defNoTrans, _lstAllYesValues);
                argSet.AddRange(_lstAllYesValues);

                sqlClause += " ) ";
            }

            // .Date drops the time of day, so a startDate at 14:30 is passed as 00:00 of the same
            // day. For a range of day 10 to day 20, a record from day 5 to day 15 matches through
            // its end date, and one from day 18 to day 30 matches through its start date.
            argSet.Add(new SqlArg("startDate", startDate.Date));
            argSet.Add(new SqlArg("endDate", endDate.Date));

            // A record matches if its start date or its end date falls inside [startDate, endDate].
            // Both bounds are inclusive and compared as whole days.
            sqlClause += $" AND (({FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransStartDate, "startDate", ">=")} AND " +
                                $"{FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransStartDate, "endDate", "<=")} ) " +
                         $"OR ( {FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransEndDate, "startDate", ">=")} AND " +
                         $"{FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransEndDate, "endDate", "<=")} )) ";

            var foundRecords = 0;
            try
            {
                // BuildParentClause returns the clause text in Item1 and its arguments in Item2.
                // Both are used inside the try, so an exception while building the parent clause
                // is logged just like a query failure. The BuildNonTransTemplateClause text is
                // ANDed after it.
                var foundParamRecord = FilterApiHelper.BuildParentClause(defNoTrans, parentRecord, changeRange);

                sqlClause += " AND " + foundParamRecord.Item1;
                sqlClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defNoTrans);

                argSet.AddRange(foundParamRecord.Item2);

                // The count runs in the caller's session from env, against the parent record's
                // table number. Its restriction options come from the security token of the
                // current thread.
                foundRecords = CallableFactory.Call<IFilterApi>().InternalCount(defNoTrans, parentRecord.Key.DefDbTableNo,
                                                sqlClause, argSet, env.Find<IApiSession>(RuleArgNames.Session),
                                                RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));

            }
            catch (Exception ex)
            {
                // The exception is swallowed, so foundRecords keeps its initial 0 and the method
                // reports that no record exists.
                LogWrapper.LogException(ex, "unable to execute CheckExistingValidityTransBetween2Date");
            }
            return foundRecords > 0;
        }


        /// <summary>
        /// Returns the records whose dates meet the range in the way chosen by startingOrEnding,
        /// after the same name, excluded-id, Yes-value, parent and non-template filters used by the
        /// count check. A new empty list is returned when the Yes term has no values and when the
        /// query step throws.
        /// </summary>
        public IList<StateTableReader> GetAllExistingValidityTransBetween2Dates(ChangeRangeAdapter changeRange, int defNoTrans,
                                                    DateTime startDate, DateTime endDate, bool startingOrEnding, bool ordered, Guid? ignoreRecordGuid,
                                                    StateTableReader parentRecord, string transName, ZalroNor.Context.IAppContext env, RestrictionSet restrictionOptions)
        {
            String sqlClause = " 1=1 ";

            var argSet = new SqlArgSet();

            // The session is read from env once here and reused for the retrieve call.
            IApiSession callerSession = env.Find<IApiSession>(RuleArgNames.Session);

            if (String.IsNullOrEmpty(transName) == false && DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransDescr) != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransDescr, "transName", "=");
                argSet.Add(new SqlArg("transName", transName));
            }

            if (ignoreRecordGuid != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.UniqueId, "ignoreRecordGuid", "!=");
                argSet.Add(new SqlArg("ignoreRecordGuid", ignoreRecordGuid));
            }

            var defDbFieldValidationFilter = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.ValidationTransFilter);
            if (defDbFieldValidationFilter != null)
            {
                var allYesValues =
                    SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Yes", LHLangs.English).AllValues;

                // No Yes values means no record can pass the OR group, so an empty list is
                // returned before any query runs.
                if (allYesValues == null || allYesValues.Count == 0)
                {
                    return new List<StateTableReader>();
                }

                sqlClause += " AND ( ";
                int counter = 0;
                FIdArg[] _lstAllYesValues =
                    allYesValues.Select(x => new FIdArg(defDbFieldValidationFilter.FId, x, "f" + defDbFieldValidationFilter.FId + "_" + counter++)).ToArray();

                sqlClause += FilterApiHelper.BuildOr(defNoTrans, _lstAllYesValues);
                argSet.AddRange(_lstAllYesValues);

                sqlClause += " ) ";

            }

            // For a range of day 1 to day 30, a record from day 5 to day 12 matches in either
            // mode. A record from day 25 to day 35 matches only when startingOrEnding is true,
            // through its start date.
            argSet.Add(new SqlArg("startDate", startDate.Date));
            argSet.Add(new SqlArg("endDate", endDate.Date));

            // When startingOrEnding is true, a record matches if its start date or its end date
            // falls inside the range. When it is false, only records lying wholly inside
            // [startDate, endDate] match.
            if (startingOrEnding)
            {
                sqlClause += $" AND (({FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransStartDate, "startDate", ">=")} AND " +
                                    $"{FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransStartDate, "endDate", "<=")} ) " +
                             $"OR ( {FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransEndDate, "startDate", ">=")} AND " +
                             $"{FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransEndDate, "endDate", "<=")} )) ";
            }
            else
            {
                // This mode requires a start on or after startDate and an end on or before
                // endDate. A record that began before the range is left out, even if it ends
                // inside it.
                sqlClause += $" AND {FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransStartDate, "startDate", ">=")} AND " +
                             $"{FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransEndDate, "endDate", "<=")}";
            }

            try
            {
                var foundParamRecord = FilterApiHelper.BuildParentClause(defNoTrans, parentRecord, changeRange);

                sqlClause += " AND " + foundParamRecord.Item1;
                sqlClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defNoTrans);

                argSet.AddRange(foundParamRecord.Item2);

                // When ordered is true, the rows come back sorted ascending by TransStartDate;
                // otherwise no order set is passed. The parent record's table number and the
                // restrictionOptions argument are handed through unchanged.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveAll(defNoTrans,
                                                                            parentRecord.Key.DefDbTableNo,
                                                                            sqlClause,
                                                                            argSet,
                                                                            ordered ? new FIdOrderSet { new FIdOrder(DbOrder.Asc, FKenns.TransStartDate) } : null,
                                                                            callerSession,
                                                                            restrictionOptions);

            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to execute GetAllExistingValidityTransBetween2Dates");
                return new List<StateTableReader>();
            }
        }

        /// <summary>
        /// Finds the nearest record that starts strictly before startDate. All earlier-starting
        /// records that pass the filters are ordered by TransStartDate descending, and the first
        /// one is taken. Null stands for no match, no Yes values, or a failure in the query step.
        /// </summary>
        public StateTableReader GetPredecessorValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, DateTime startDate, Guid? ignoreRecordGuid,
                                                    StateTableReader parentRecord, string transName, ZalroNor.Context.IAppContext env, RestrictionSet restrictionOptions)
        {
            String sqlClause = " 1=1 ";

            var argSet = new SqlArgSet();

            IApiSession callerSession = env.Find<IApiSession>(RuleArgNames.Session);

            if (String.IsNullOrEmpty(transName) == false && DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransDescr) != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransDescr, "transName", "=");
                argSet.Add(new SqlArg("transName", transName));
            }

            if (ignoreRecordGuid != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.UniqueId, "ignoreRecordGuid", "!=");
                argSet.Add(new SqlArg("ignoreRecordGuid", ignoreRecordGuid));
            }

            var defDbFieldValidationFilter = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.ValidationTransFilter);
            if (defDbFieldValidationFilter != null)
            {
                var allYesValues =
                    SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Yes", LHLangs.English).AllValues;

                if (allYesValues == null || allYesValues.Count == 0)
                {
                    // An empty Yes value list returns null before querying, the same answer as
                    // finding no predecessor.
                    return null;
                }


                sqlClause += " AND (";

                int counter = 0;
                FIdArg[] _lstAllYesValues =
                    allYesValues.Select(x => new FIdArg(defDbFieldValidationFilter.FId, x, "f" + defDbFieldValidationFilter.FId + "_" + counter++)).ToArray();

                sqlClause += FilterApiHelper.BuildOr(defNoTrans, _lstAllYesValues);
                argSet.AddRange(_lstAllYesValues);

                sqlClause += " ) ";

            }

            // The start-date field is looked up for its FId, which the placeholder text below
            // needs. The comparison is strict, so a record starting on the same day as startDate
            // is not a predecessor.
            var defFieldStartDate = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransStartDate);
            // String.Format puts defNoTrans at {0} and the field FId at {1}. For definition 40 and
            // FId 7, the text reads #ColumnName(40, 7, '1753.01.01')# < #ColumnValue(40, 7,
            // @startDate, '1753.01.01')#, and @startDate is added to the set on the next line.
            sqlClause += String.Format(" AND #ColumnName({0}, {1}, '1753.01.01')# < #ColumnValue({0}, {1}, @startDate, '1753.01.01')#", defNoTrans, defFieldStartDate.FId);
            argSet.Add(new SqlArg("startDate", startDate.Date));

            try
            {
                // Here BuildParentClause also receives the caller session, as it does in the
                // successor, last and active lookups.
                var foundParamRecord = FilterApiHelper.BuildParentClause(defNoTrans, parentRecord, changeRange, callerSession);

                sqlClause += " AND " + foundParamRecord.Item1;
                sqlClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defNoTrans);

                argSet.AddRange(foundParamRecord.Item2);

                // With the descending start-date order, the first row is the latest-starting
                // record before startDate. For records starting on days 3, 8 and 15 and a
                // startDate of day 10, that is the day 8 record.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(defNoTrans, -1, sqlClause, argSet,
                                                        new FIdOrderSet { new FIdOrder(DbOrder.Desc, FKenns.TransStartDate)
                                                }, 
                                    callerSession, restrictionOptions);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to execute GetPredecessorValidityTrans");
                return null;
            }
        }

        /// <summary>
        /// Finds the nearest record that starts strictly after endDate, by ordering later-starting
        /// records by start date ascending and taking the first. Null covers no match, no Yes
        /// values and a failure in the query step.
        /// </summary>
        public StateTableReader GetSuccessorValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, DateTime endDate, Guid? ignoreRecordGuid,
                                                     StateTableReader parentRecord, string transName, ZalroNor.Context.IAppContext env, RestrictionSet restrictionOptions)
        {
            String sqlClause = " 1=1 ";

            var argSet = new SqlArgSet();

            IApiSession callerSession = env.Find<IApiSession>(RuleArgNames.Session);

            if (String.IsNullOrEmpty(transName) == false && DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransDescr) != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransDescr, "transName", "=");
                argSet.Add(new SqlArg("transName", transName));
            }

            if (ignoreRecordGuid != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.UniqueId, "ignoreRecordGuid", "!=");
                argSet.Add(new SqlArg("ignoreRecordGuid", ignoreRecordGuid));
            }

            var defDbFieldValidationFilter = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.ValidationTransFilter);
            if (defDbFieldValidationFilter != null)
            {
                var allYesValues =
                    SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Yes", LHLangs.English).AllValues;

                if (allYesValues == null || allYesValues.Count == 0)
                {
                    return null;
                }

                sqlClause += " AND (";

                int counter = 0;
                FIdArg[] _lstAllYesValues =
                    allYesValues.Select(x => new FIdArg(defDbFieldValidationFilter.FId, x, "f" + defDbFieldValidationFilter.FId + "_" + counter++)).ToArray();

                sqlClause += FilterApiHelper.BuildOr(defNoTrans, _lstAllYesValues);
                argSet.AddRange(_lstAllYesValues);

                sqlClause += " ) ";
            }

            // The field's FId is used both for the comparison and for the sort order passed to
            // InternalRetrieveFirst, so filtering and ordering act on the same column.
            var defFieldStartDate = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransStartDate);
            // The strict > means a record starting on the endDate day itself is not a successor.
            // With records starting on days 3, 12 and 20 and an endDate of day 10, the day 12
            // record is returned.
            sqlClause += $" AND {FilterApiHelper.BuildCompare(defNoTrans, defFieldStartDate.FId, "endDate", ">")}";
            argSet.Add(new SqlArg("endDate", endDate.Date));

            try
            {

                var foundParamRecord = FilterApiHelper.BuildParentClause(defNoTrans, parentRecord, changeRange, callerSession);

                sqlClause += " AND " + foundParamRecord.Item1;
                sqlClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defNoTrans);

                argSet.AddRange(foundParamRecord.Item2);

                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(defNoTrans, -1, sqlClause, argSet,
                                                    new FIdOrderSet { new FIdOrder(DbOrder.Asc, defFieldStartDate.FId) }, 
                                    callerSession, restrictionOptions);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to execute GetSuccessorValidityTrans");
                return null;
            }
        }

        /// <summary>
        /// Runs a caller-supplied check only when checkRuleExpression is a Func&lt;IRecord,
        /// object&gt;; anything else, including null, yields null. The delegate's result is
        /// returned only if it is a RuleException, so any other return value also comes back as
        /// null. Exceptions thrown by the delegate are not caught here.
        /// </summary>
        public RuleException CheckUpdateDeleteValidityRecord(object checkRuleExpression, IRecord currentRecord)
        {
            if (checkRuleExpression is Func<IRecord, object> _checkRuleFunc)
            {
                return _checkRuleFunc(currentRecord) as RuleException;
            }
            return null;
        }

        /// <summary>
        /// Follows the same pattern for insert checks. The delegate's result is returned only when
        /// it is an IRecord; a non-matching argument or result gives null. Exceptions from the
        /// delegate propagate to the caller.
        /// </summary>
        public IRecord CheckInsertValidityRecord(object checkRuleRecordFunc, IRecord currentRecord)
        {
            if (checkRuleRecordFunc is Func<IRecord, object> _checkFunc)
            {
                return _checkFunc(currentRecord) as IRecord;
            }
            return null;
        }

        /// <summary>
        /// Returns the record with the earliest TransStartDate among those passing the name,
        /// excluded-id, Yes-value, parent and non-template filters. No date condition is applied.
        /// Null covers no match, no Yes values and a failure in the query step.
        /// </summary>
        public StateTableReader GetFirstValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, Guid? ignoreRecordGuid,
                                                     StateTableReader parentRecord, string transName, ZalroNor.Context.IAppContext env, RestrictionSet restrictionOptions)
        {
            String sqlClause = " 1=1 ";

            var argSet = new SqlArgSet();

            IApiSession callerSession = env.Find<IApiSession>(RuleArgNames.Session);

            if (String.IsNullOrEmpty(transName) == false && DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransDescr) != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransDescr, "transName", "=");
                argSet.Add(new SqlArg("transName", transName));
            }

            if (ignoreRecordGuid != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.UniqueId, "ignoreRecordGuid", "!=");
                argSet.Add(new SqlArg("ignoreRecordGuid", ignoreRecordGuid));
            }

            var defDbFieldValidationFilter = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.ValidationTransFilter);
            if (defDbFieldValidationFilter != null)
            {
                var allYesValues =
                    SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Yes", LHLangs.English).AllValues;

                if (allYesValues == null || allYesValues.Count == 0)
                {
                    return null;
                }

                sqlClause += " AND ( ";

                int counter = 0;
                FIdArg[] _lstAllYesValues =
                    allYesValues.Select(x => new FIdArg(defDbFieldValidationFilter.FId, x, "f" + defDbFieldValidationFilter.FId + "_" + counter++)).ToArray();

                sqlClause += FilterApiHelper.BuildOr(defNoTrans, _lstAllYesValues);
                argSet.AddRange(_lstAllYesValues);

                sqlClause += " ) ";
            }

            try
            {
                // The parent clause is built without the caller session here. The retrieve call
                // below passes the parent record's table number instead of -1.
                var foundParamRecord = FilterApiHelper.BuildParentClause(defNoTrans, parentRecord, changeRange);

                sqlClause += " AND " + foundParamRecord.Item1;
                sqlClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defNoTrans);

                argSet.AddRange(foundParamRecord.Item2);

                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(defNoTrans, parentRecord.Key.DefDbTableNo, sqlClause, argSet,
                                                 new FIdOrderSet { new FIdOrder(DbOrder.Asc, FKenns.TransStartDate) }, callerSession,
                                    restrictionOptions);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to execute GetFirstValidityTrans");
                return null;
            }
        }

        /// <summary>
        /// Returns the record with the latest TransEndDate, not the latest start, among those
        /// passing the same filters as GetFirstValidityTrans. With records ending on days 10, 31
        /// and 20, the day 31 record comes back. Null covers no match, no Yes values and a failure.
        /// </summary>
        public StateTableReader GetLastValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, Guid? ignoreRecordGuid,
                                                     StateTableReader parentRecord, string transName, ZalroNor.Context.IAppContext env, RestrictionSet restrictionOptions)
        {
            String sqlClause = " 1=1 ";

            var argSet = new SqlArgSet();

            IApiSession callerSession = env.Find<IApiSession>(RuleArgNames.Session);

            if (String.IsNullOrEmpty(transName) == false && DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransDescr) != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransDescr, "transName", "=");
                argSet.Add(new SqlArg("transName", transName));
            }

            if (ignoreRecordGuid != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.UniqueId, "ignoreRecordGuid", "!=");
                argSet.Add(new SqlArg("ignoreRecordGuid", ignoreRecordGuid));
            }

            var defDbFieldValidationFilter = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.ValidationTransFilter);
            if (defDbFieldValidationFilter != null)
            {
                var allYesValues =
                    SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Yes", LHLangs.English).AllValues;

                if (allYesValues == null || allYesValues.Count == 0)
                {
                    return null;
                }

                sqlClause += " AND ( ";

                int counter = 0;
                FIdArg[] _lstAllYesValues =
                    allYesValues.Select(x => new FIdArg(defDbFieldValidationFilter.FId, x, "f" + defDbFieldValidationFilter.FId + "_" + counter++)).ToArray();

                sqlClause += FilterApiHelper.BuildOr(defNoTrans, _lstAllYesValues);
                argSet.AddRange(_lstAllYesValues);

                sqlClause += " ) ";
            }

            try
            {
                var foundParamRecord = FilterApiHelper.BuildParentClause(defNoTrans, parentRecord, changeRange, callerSession);

                sqlClause += " AND " + foundParamRecord.Item1;
                sqlClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defNoTrans);

                argSet.AddRange(foundParamRecord.Item2);

                // Sorting on TransEndDate descending makes a long record that began early win over
                // a later-starting one that ends sooner.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(defNoTrans, -1, sqlClause, argSet,
                                                new FIdOrderSet { new FIdOrder(DbOrder.Desc, FKenns.TransEndDate) }, callerSession,
                                    restrictionOptions);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to execute GetLastValidityTrans");

                return null;
            }
        }

        /// <summary>
        /// Returns one record whose period contains today's date, with both ends inclusive, after
        /// the name, Yes-value, parent and non-template filters. This method takes no excluded-id
        /// argument.
        /// </summary>
        public StateTableReader GetActiveValidityTrans(ChangeRangeAdapter changeRange, int defNoTrans, StateTableReader parentRecord, string transName, ZalroNor.Context.IAppContext env, RestrictionSet restrictionOptions)
        {
            String sqlClause = " 1=1 ";

            var argSet = new SqlArgSet();

            // DateTime.Today is the date on the local clock of the machine running this code. Both
            // parameters carry that same day, so a record must start on or before it and end on or
            // after it.
            var today = DateTime.Today;

            argSet.Add(new SqlArg("startDate", today.Date));
            sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransStartDate, "startDate", "<="); ;
            argSet.Add(new SqlArg("endDate", today.Date));
            sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransEndDate, "endDate", ">="); ;

            if (String.IsNullOrEmpty(transName) == false && DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.TransDescr) != null)
            {
                sqlClause += " AND " + FilterApiHelper.BuildCompare(defNoTrans, (int)FKenns.TransDescr, "transName", "=");
                argSet.Add(new SqlArg("transName", transName));
            }

            var defDbFieldValidationFilter = DefUtils.DefDb(defNoTrans).FieldsFId((int)FKenns.ValidationTransFilter);
            if (defDbFieldValidationFilter != null)
            {
                var allYesValues =
                    SvoAccessManager.Instance()[0].TermEntry("TermsDefinitions.General.Yes", LHLangs.English).AllValues;

                if (allYesValues == null || allYesValues.Count == 0)
                {
                    // An empty Yes value list yields null before querying, the same result as no
                    // active record.
                    return null;
                }

                sqlClause += " AND ( ";

                int counter = 0;
                FIdArg[] _lstAllYesValues =
                    allYesValues.Select(x => new FIdArg(defDbFieldValidationFilter.FId, x, "f" + defDbFieldValidationFilter.FId + "_" + counter++)).ToArray();

                sqlClause += FilterApiHelper.BuildOr(defNoTrans, _lstAllYesValues);
                argSet.AddRange(_lstAllYesValues);

                sqlClause += " ) ";
            }

            try
            {
                // The session is looked up from env once for the parent clause and again for the
                // retrieve call below.
                var foundParamRecord = FilterApiHelper.BuildParentClause(defNoTrans, parentRecord, changeRange, env.Find<IApiSession>(RuleArgNames.Session));

                sqlClause += " AND " + foundParamRecord.Item1;
                sqlClause += " AND " + FilterApiHelper.BuildNonTransTemplateClause(defNoTrans);

                argSet.AddRange(foundParamRecord.Item2);

                // No order set is passed, so when several records contain today, which one is
                // returned is left to the filter API.
                return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(defNoTrans, -1, sqlClause, argSet, null,
                                                                                env.Find<IApiSession>(RuleArgNames.Session), restrictionOptions);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to execute GetActiveValidityTrans");
                return null;
            }
        }
    }
}
