/*
 * Computes invoice line items and their sums and writes the derived amounts back into a record. It
 * also converts loosely typed script arguments, finds a record by one field value, and creates
 * double-sided trans records under two parents. The invoice methods share one write rule. A target
 * field is written through StateTableAccess.SetValue when it is already filled or the computed
 * amount is nonzero, and through SetValueImplicit otherwise. The change range and session come
 * from env under RuleArgNames keys, and both are passed to each record.Value read. To create a
 * record with values, CreateDoubleSidedTransRecordWithValues2 first calls
 * CreateDoubleSidedTransRecord and then writes the given and copied values in one SetValue batch.
 */
using ZalroNor.Context;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DBLayer.Traditional.Invoice;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using CyroTix.Vfm.Common.StateTables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    { 
        #region Invoice

        /// <summary>
        /// Berechnet die abhängigen Positionen einer Rechnung
        /// and setzt die Werte in die entsprechende table
        /// </summary>
        /// <param name="env">Die Umgebung eines SAUs.</param>
        /// <param name="fIdAmount">Id für Amount</param>
        /// <param name="fIdDiscount">Id für Discount</param>
        /// <param name="fIdTradeDiscount">Id für TradeDiscount</param>
        /// <param name="fIdNet">Id für Net</param>
        /// <param name="fIdVat">Id für Vat</param>
        /// <param name="fIdGross">Id für Gross</param>
        /// <param name="record"> der Record</param>
        /// <returns>Position der Rechnung</returns>
        public InvoiceLineItem InvoiceLineItem(IAppContext env, int fIdAmount, int fIdDiscount, int fIdTradeDiscount, 
                                                        int fIdNet, int fIdVat, int fIdGross, IRecord record)
        {
            // A null record is logged to both DebugLog and LogWrapper and yields null, the same
            // result as a caught exception, so a null return alone does not tell a caller which
            // case occurred.
            if (record == null)
            {
                DebugLog.Log(env, LogCategories.Error, "InvoiceLineItem", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                LogWrapper.Write("InvoiceLineItem: record is null", LogCategories.Debug );
                return null;
            }

            // The try block covers the reads, the calculation and both writes. If SetValueImplicit
            // throws after SetValue has run, the explicit values stay written while the method
            // still returns null.
            try
            {
                // all calculated fields must transfer implicitly, non calculated fields must be transfer explicitly  
                var setTransferringImplicitlyList = new List<FieldValue>();

                // Only amount, discount, trade discount and VAT are read as inputs. fIdNet and
                // fIdGross are output fields only and are never read as inputs here.
                var amount = StateTableAccess.GetFieldValueType<decimal>(env, fIdAmount, record);
                var discount = StateTableAccess.GetFieldValueType<decimal>(env, fIdDiscount, record);
                var tradeDiscount = StateTableAccess.GetFieldValueType<decimal>(env, fIdTradeDiscount, record);
                var vat = StateTableAccess.GetFieldValueType<decimal>(env, fIdVat, record);

                // The InvoiceLineItem constructor receives the four decimals, and its IsCalculated
                // flag decides whether anything is written below.
                var li = new InvoiceLineItem(amount, discount, tradeDiscount, vat);

                // skip set net or gross if calculate not perform
                if (!li.IsCalculated)
                {
                    // Nothing is written in this case, but the uncalculated item is still
                    // returned, so a caller can pass it on to InvoiceLineItemSummary.
                    return li;
                }

                var setList = new List<FieldValue>();

                FieldValue fieldValue;

                // The `as` cast gives null when env holds no change range or holds another
                // IChangeRange implementation, and that null is passed unchanged to record.Value.
                ChangeRangeAdapter crAdapter = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                
                // When TryGetFieldValue returns false, net is skipped entirely and lands in
                // neither list.
                if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdNet, li.Net, out fieldValue))
                {
                    Field fieldNet = DefUtils.Field(record.Key.DefDbTableNo, fIdNet);
                    // A field goes into the explicit list when its current value is filled or the
                    // computed net is nonzero, and into the implicit list only when it is empty
                    // and net is 0. Examples: an empty field with Net 119.00 is written
                    // explicitly; an empty field with Net 0 is written implicitly; a filled field
                    // with Net 0 is written explicitly, replacing the old value with 0.
                    if (fieldNet.IsFilled(record.Value<object>(crAdapter, fieldNet, env.Find<IApiSession>(RuleArgNames.Session)))
                        || li.Net != 0)
                    {
                        // if net contain already a value we set it explicit
                        setList.Add(fieldValue);
                    }
                    else
                    {
                        // calculated fields must transfer implicitly (for calling scripts method) 
                        setTransferringImplicitlyList.Add(fieldValue);
                    }
                }

                // Gross follows exactly the same filled-or-nonzero rule as net, so a change to one
                // block should be mirrored in the other.
                if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdGross, li.Gross, out fieldValue))
                {
                    Field fieldGross = DefUtils.Field(record.Key.DefDbTableNo, fIdGross);
                    if (fieldGross.IsFilled(record.Value<object>(crAdapter, fieldGross, env.Find<IApiSession>(RuleArgNames.Session)))
                        || li.Gross != 0)
                    {
                        // if gross contain already a value we set it explicit
                        setList.Add(fieldValue);
                    }
                    else
                    {
                        // calculated fields must transfer implicitly (for calling scripts method) 
                        setTransferringImplicitlyList.Add(fieldValue);
                    }
                }

                // The explicit batch is written before the implicit one, and each list goes out in
                // a single call. An empty list skips its call. The boolean that SetValue returns
                // is not checked here, unlike in InvoiceLineItemSummary.
                if (setList.Count > 0)
                {
                    StateTableAccess.SetValue(env, record, setList.ToArray());
                }

                if (setTransferringImplicitlyList.Count > 0)
                {
                    StateTableAccess.SetValueImplicit(env, record, setTransferringImplicitlyList.ToArray());
                }

                return li;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "InvoiceLineItem", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.LogException(ex, "InvoiceLineItem: error on creating invoiceLineItem", LogCategories.Debug);
                return null;
            }
        }

        /// <summary>
        /// Sums the given line items into six totals and writes them with the same
        /// explicit/implicit rule as InvoiceLineItem. It returns false for a null record or an
        /// exception, and true when the summary is not calculated. Otherwise it returns the result
        /// of the explicit SetValue; the implicit write does not affect the result.
        /// </summary>
        public bool InvoiceLineItemSummary(
            IAppContext env,
            int fIdSumAmount,
            int fIdSumDiscount,
            int fIdSumTradeDiscount,
            int fIdSumNet,
            int fIdSumVat,
            int fIdSumGross,
            IRecord record,
            params InvoiceLineItem[] invoiceLineItems
        )
        {
            if (record == null)
            {
                LogWrapper.Write("InvoiceLineItemSummary: record is null");
                DebugLog.Log(env, LogCategories.Debug, "InvoiceLineItem", LangHelper.T("3621#Der reingereichte Datensatz ist null"));
                return false;
            }

            try
            {
                // The whole params array, which may hold items returned by InvoiceLineItem, goes
                // to the InvoiceLineItemSummary constructor. Its IsCalculated flag gates all six
                // writes.
                var invoiceLineItemSummary = new InvoiceLineItemSummary(invoiceLineItems);

                if (invoiceLineItemSummary.IsCalculated)
                {
                    var setValueList = new List<FieldValue>();
                    var setValueImplicitList = new List<FieldValue>();

                    // The change range is looked up once and reused for all six field reads.
                    var changeRange = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

                    // The six blocks below repeat one pattern, differing only in the field id and
                    // sum. For example, SumAmount 250.00 goes to the explicit list even if the
                    // field is empty, while SumAmount 0 on an empty field goes to the implicit
                    // list.
                    if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdSumAmount, invoiceLineItemSummary.SumAmount, out var fieldToSetSumAmount))
                    {
                        var field = DefUtils.Field(record.Key.DefDbTableNo, fIdSumAmount);

                        // Unlike the calls in InvoiceLineItem, this overload of record.Value
                        // receives an extra null argument.
                        if (field.IsFilled(record.Value<object>(changeRange, field, env.Find<IApiSession>(RuleArgNames.Session), null))
                            || invoiceLineItemSummary.SumAmount != 0)
                        {
                            setValueList.Add(fieldToSetSumAmount);
                        }
                        else
                        {
                            setValueImplicitList.Add(fieldToSetSumAmount);
                        }
                    }

                    if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdSumDiscount, invoiceLineItemSummary.SumDiscount, out var fieldToSetSumDiscount))
                    {
                        var field = DefUtils.Field(record.Key.DefDbTableNo, fIdSumDiscount);

                        if (field.IsFilled(record.Value<object>(changeRange, field, env.Find<IApiSession>(RuleArgNames.Session), null))
                            || invoiceLineItemSummary.SumDiscount != 0)
                        {
                            setValueList.Add(fieldToSetSumDiscount);
                        }
                        else
                        {
                            setValueImplicitList.Add(fieldToSetSumDiscount);
                        }
                    }

                    if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdSumTradeDiscount, invoiceLineItemSummary.SumTradeDiscount, out var fieldToSetSumTradeDiscount))
                    {
                        var field = DefUtils.Field(record.Key.DefDbTableNo, fIdSumTradeDiscount);

                        if (field.IsFilled(record.Value<object>(changeRange, field, env.Find<IApiSession>(RuleArgNames.Session), null))
                            || invoiceLineItemSummary.SumTradeDiscount != 0)
                        {
                            setValueList.Add(fieldToSetSumTradeDiscount);
                        }
                        else
                        {
                            setValueImplicitList.Add(fieldToSetSumTradeDiscount);
                        }
                    }

                    if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdSumNet, invoiceLineItemSummary.SumNet, out var fieldToSetSumNet))
                    {
                        var field = DefUtils.Field(record.Key.DefDbTableNo, fIdSumNet);

                        if (field.IsFilled(record.Value<object>(changeRange, field, env.Find<IApiSession>(RuleArgNames.Session), null))
                            || invoiceLineItemSummary.SumNet != 0)
                        {
                            setValueList.Add(fieldToSetSumNet);
                        }
                        else
                        {
                            setValueImplicitList.Add(fieldToSetSumNet);
                        }
                    }

                    if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdSumVat, invoiceLineItemSummary.SumVat, out var fieldToSetSumVat))
                    {
                        var field = DefUtils.Field(record.Key.DefDbTableNo, fIdSumVat);

                        if (field.IsFilled(record.Value<object>(changeRange, field, env.Find<IApiSession>(RuleArgNames.Session), null))
                            || invoiceLineItemSummary.SumVat != 0)
                        {
                            setValueList.Add(fieldToSetSumVat);
                        }
                        else
                        {
                            setValueImplicitList.Add(fieldToSetSumVat);
                        }
                    }

                    if (FieldValue.TryGetFieldValue(record.Key.DefDbTableNo, fIdSumGross, invoiceLineItemSummary.SumGross, out var fieldToSetSumGross))
                    {
                        var field = DefUtils.Field(record.Key.DefDbTableNo, fIdSumGross);

                        if (field.IsFilled(record.Value<object>(changeRange, field, env.Find<IApiSession>(RuleArgNames.Session), null))
                            || invoiceLineItemSummary.SumGross != 0)
                        {
                            setValueList.Add(fieldToSetSumGross);
                        }
                        else
                        {
                            setValueImplicitList.Add(fieldToSetSumGross);
                        }
                    }

                    // The flag starts as true, so when every sum goes to the implicit list the
                    // method still reports success.
                    var setValueExecuted = true;

                    if (setValueList.Count > 0)
                    {
                        setValueExecuted = setValueExecuted && StateTableAccess.SetValue(env, record, setValueList.ToArray());
                    }

                    if (setValueImplicitList.Count > 0)
                    {
                        StateTableAccess.SetValueImplicit(env, record, setValueImplicitList.ToArray());
                    }

                    return setValueExecuted;
                }

                // When the summary is not calculated, nothing is written and the call still counts
                // as successful.
                return true;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "InvoiceLineItemSummary", LangHelper.T("3620#Beim Berechnen der Summe ist ein Fehler aufgetreten"));
                LogWrapper.LogException(e, "InvoiceLineItemSummary: error on creating invoiceLineItemSummary");
            }

            // This line is reached only after the catch block has logged an exception.
            return false;
        }

        #endregion

        #region Private 

        public int PlaceHolderFilterDefNo(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderFilter(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderMarked(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        public IRecord PlaceHolderRecord(IAppContext env)
        {
            throw new NotImplementedException("NIN");
        }

        /// <summary>
        /// This and the other cast helpers use `as`, so input of the wrong type gives null rather
        /// than an exception, and callers must check for null.
        /// </summary>
        public IRecord CastObjectToIRecord(IAppContext env, object input)
        {
            return input as IRecord;
        }

        public IList<IRecord> CastObjectToIRecordSet(IAppContext env, object input)
        {
            // An input that already is an IList<IRecord> is returned as the same instance. Any
            // other IEnumerable is filtered into a new list that drops non-IRecord elements, and
            // non-enumerable or null input gives null. For example, an object array holding one
            // record, a string and null gives a one-element list, and a string input gives an
            // empty list.
            if (input is IList<IRecord> records)
                return records;

            return (input as IEnumerable)?.OfType<IRecord>().ToList();
        }

        public FieldValue CastObjectToFieldValue(IAppContext env, object input)
        {
            return input as FieldValue;
        }

        public IList<FIdPair> CastObjectToFIdPairArray(IAppContext env, object o)
        {
            // Arrays of FIdPair also match here, because a C# array implements IList<T>.
            return o as IList<FIdPair>;
        }

        /// <summary>
        /// Returns the first record of table defDbTableNo whose field fId equals value. It searches
        /// the pending records of the change range, then the other side of a mirrored trans, and
        /// finally the database through IFilterApi.
        /// </summary>
        public StateTableReader FindRecord(IAppContext env, int defDbTableNo, int fId, object value)
        {
            var session = env.Find<IApiSession>(RuleArgNames.Session);

            var cr = StateTableAccess.ChangeRangeFromEnv(env);
            // The restriction options come from the current thread's security token and are used
            // only by the database fallback below.
            var restrictionSet = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());

            var field = DefUtils.Field(defDbTableNo, fId);

            // An unknown field id ends the search before either the change range or the database
            // is queried.
            if (field == null)
            {
                DebugLog.Log(env, LogCategories.Debug, "FindRecord", "missing field");
                return null;
            }

            if (cr != null)
            {
                // Records are scanned in change-range order, and the first record of the right
                // table whose value matches by field.ValueEquals wins.
                foreach (StateTableReader stateTableReader in cr.Records)
                {
                    if (stateTableReader.Key.DefDbTableNo == defDbTableNo)
                    {
                        if (field.ValueEquals(stateTableReader.Value<object>(cr, field, session, null), value))
                        {
                            return stateTableReader;
                        }
                    }
                }

                // For a mirroring trans table, the match is looked for among records of its
                // unmirrored table, and the record's TransRecordOtherSide is returned. This
                // comparison uses object.Equals on the values rather than field.ValueEquals.
                var defDb = DefUtils.DefDb(defDbTableNo);

                if (defDb is DefDbTrans transDefDb
                    && transDefDb.IsMirroringTrans)
                {
                    if (cr.Records.FirstOrDefault(r => r.Key.DefDbTableNo == transDefDb.UnmirroredTrans.TableNo &&
                            Equals(r.Value<object>(cr, field, session, null), value)) is StateTableTransReader stateTableTransReader &&
                        stateTableTransReader.TransRecordOtherSide != null)
                    {
                        return stateTableTransReader.TransRecordOtherSide;
                    }
                }
            }

            // The database is queried when there is no change range or no pending record matched.
            // The query uses only the single fId = value argument, with no where clause, no order
            // and no forced refresh. Its result, which may be null, is returned as is.
            return CallableFactory.Call<IFilterApi>().InternalRetrieveFirst(
                defTblNo: defDbTableNo,
                parentIfTrans: -1,
                where: null,
                values: new SqlArgSet { new FIdArg(fId, value) },
                order: null,
                session: session,
                restrictionOptions: restrictionSet, 
                noSort: false, 
                forceRefresh: false);
        }

        public IRecord CreateDoubleSidedTransRecordWithValues(
            IAppContext env, 
            int defDbTableNo, 
            IRecord parent,
            IRecord secondParent,
            IRecord source, 
            IList<FIdPair> fIdPairs, 
            params FieldValue[] values)
        {
            // This overload passes null as the guid, leaving the choice of id to the creation
            // call.
            return CreateDoubleSidedTransRecordWithValues2(env, defDbTableNo, parent, secondParent, source, null, fIdPairs, values);
        }

        public IRecord CreateDoubleSidedTransRecordWithValues2(
            IAppContext env,
            int defDbTableNo,
            IRecord parent,
            IRecord secondParent,
            IRecord source,
            Guid? guid,
            IList<FIdPair> fIdPairs,
            params FieldValue[] values
        )
        {
            // The clientId passed here is always null. If creation fails, no values are written
            // and null is returned.
            var createdRecord = CreateDoubleSidedTransRecord(env, defDbTableNo, parent, secondParent, null, guid);

            if (createdRecord == null)
            {
                return null;
            }

            var setValueList = new List<FieldValue>();

            // The caller's explicit values are added first and the copied values after them, and
            // both go out in one SetValue call.
            if (values != null)
            {
                setValueList.AddRange(values);
            }

            if (source != null &&
                fIdPairs != null)
            {
                // In each pair, FId1 names a field of the source table and FId2 a field of the new
                // record's table. Pairs whose field is missing on either side are dropped
                // silently. For example, with pairs (10→20) and (11→99), where 99 is not in the
                // destination table, only field 10 is copied. The source values are read when
                // AddRange enumerates the query.
                var defDbSource = DefUtils.DefDb(source.Key.DefDbTableNo);
                var defDbDestination = DefUtils.DefDb(createdRecord.Key.DefDbTableNo);

                var fieldValues = fIdPairs
                    .Select(fIdPair => new { 
                        fIdPair, 
                        sourceField = defDbSource.FieldsFId(fIdPair.FId1),
                    })
                    .Select(c => new
                    {
                        c.fIdPair,
                        c.sourceField,
                        destinationField = defDbDestination.FieldsFId(c.fIdPair.FId2),
                    })
                    .Where(c => c.sourceField != null &&
                                c.destinationField != null)
                    .Select(c => new FieldValue(c.destinationField, 
                        StateTableAccess.GetFieldValue<object>(env, c.sourceField.FId, source)));

                setValueList.AddRange(fieldValues);
            }

            // The result of SetValue is ignored, so the created record is returned even if setting
            // its values failed.
            if (setValueList.Count > 0)
            {
                StateTableAccess.SetValue(env, createdRecord, setValueList.ToArray());
            }

            return createdRecord;
        }

        /// <summary>
        /// Creates the trans record only when both parents are StateTableObjCatReader instances; a
        /// null parent also fails the `is` test. The parent's table must also have a double-sided
        /// trans that it owns physically and whose opposite table the second parent owns
        /// physically.
        /// </summary>
        public IRecord CreateDoubleSidedTransRecord(
            IAppContext env,
            int defDbTableNo,
            IRecord parent,
            IRecord secondParent,
            int? clientId,
            Guid? guid = null)
        {
            if (!(parent is StateTableObjCatReader readerParent))
            {
                DebugLog.Log(env, LogCategories.Debug, "CreateDoubleSidedTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            if (!(secondParent is StateTableObjCatReader readerSecondParent))
            {
                DebugLog.Log(env, LogCategories.Debug, "CreateDoubleSidedTransRecord", LangHelper.T("3622#Der reingereichte Datensatz ist null oder der Typ ist nicht korrekt"));
                return null;
            }

            var defDbParent = (DefDbObjCat) parent.Key.DefDb();

            // The candidates are the double-sided trans tables of the first parent's definition
            // that are also physical children of that parent.
            var doubleSidedPhysicalTrans = defDbParent.Transes
                    .Where(t => t.Trans.IsDoubleSidedTrans && defDbParent.IsTransPhysicalChild(t.Trans.TableNo));

            foreach (var child in doubleSidedPhysicalTrans)
            {
                // A candidate qualifies when it is the requested table or has no mirrored trans.
                // The first qualifying candidate whose opposite side passes the second-parent
                // check ends the search.
                if (child.Trans.TableNo == defDbTableNo || 
                    child.Trans.MirroredTrans == null)
                {
                    var secondDefDbParent = (DefDbObjCat)secondParent.Key.DefDb();

                    var trans = child.Trans;

                    // For a mirroring trans the opposite side is its unmirrored trans, and
                    // otherwise it is its mirrored trans. The second parent must physically own
                    // that opposite table.
                    var tableNoToCheck = trans.IsMirroringTrans
                        ? trans.UnmirroredTrans.TableNo 
                        : trans.MirroredTrans.TableNo;

                    if (secondDefDbParent.IsTransPhysicalChild(tableNoToCheck))
                    {
                        // The requested defDbTableNo is passed here, not the table of the matched
                        // candidate. Note that clientId comes before the second parent in this
                        // call's argument order.
                        return StateTableAccess.CreateDoubleSidedTransRecord(
                            env,
                            defDbTableNo,
                            readerParent,
                            clientId,
                            readerSecondParent,
                            guid);
                    }
                }
            }

            // This point is reached only when no candidate passed both checks, so the refusal is
            // logged and null is returned.
            DebugLog.Log(env, LogCategories.Debug, "CreateDoubleSidedTransRecord",
                LangHelper.T("3575#Bewegungen können nur zu Objekten/Katalogen angelegt werden " +
                             "wenn diese in der DefDb-Datei definiert und über die Opp " +
                             "freigeschaltet sind."));

            return null;
        }

        #endregion
    }
}
