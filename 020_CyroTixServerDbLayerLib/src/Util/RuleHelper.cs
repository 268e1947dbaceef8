using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework;
using CyroTix.Framework.Session;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Common.NodeInterOp;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.DbLayer.Lib.ApiAdapter;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Serialization;
using CyroTix.Toolkit.Session;
using ZalroNor.Context.Impl;

namespace CyroTix.Server.DbLayer.Lib.Util
{
	internal static class RuleHelper
	{
		/// <summary>
		/// Returns the number template configured for the table, read with the German language
		/// entry. Tables that are neither object nor trans, and any failure while reading the
		/// setting, fall back to "#####", so building a context never fails here.
		/// </summary>
		private static string CreateSequenceNumber(StateTableKey key)
		{
			try
			{
				var db = key.DefDb();
				if (db is DefDbObject)
				{
					return SvoAccessManager.Instance(null)[0].StringEntry("ObjectNumberAssignment.Object#0.NumberTemplate", LHLangs.German, db.TableNo, null);
				}
				if (db is DefDbTrans || db is DefDbUTrans)
				{
					return SvoAccessManager.Instance(null)[0].StringEntry("TransNumberAssignment.Trans#0.NumberTemplate", LHLangs.German, db.TableNo, null);
				}
				return "#####";
			}
			catch (Exception e)
			{
				Logging.Exception(e, "RuleHelper.BuildRecordContext", key);
				return "#####";
			}
		}

		/// <summary>
		/// build appContext for CheckRecord-rules - use this for rules, that just want to check a record - should never save!
		/// the created appcontext does NOT include a session or change, because the rule should never change the given record! 
		/// it only checks some conditions (and should never commit) 
		/// </summary>
		/// <param name="key">key of current record</param>
		/// <param name="changeRange">changeRange, just to do operations on the record with fidname (usually 'current')</param>
		/// <param name="record">current</param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public static DictionaryAppContext BuildCheckRecordContext(this StateTableKey key, ChangeRangeAdapter changeRange, Func<StateTableReader> record, IApiSession session, RestrictionSet restrictionOptions)
		{
			var r = record();
			var appContext = new DictionaryAppContext();
			// Adds the item as the Before side only, because a check must not treat the record as
			// changed.
			appContext.Add(r, RuleArgNames.CurrentRecord, ZalroNor.Context.Side.Server); //before, because this callback is used for "checkRecord" checks
			appContext.Add(CreateSequenceNumber(key), RuleArgNames.SequenceNumberDefinition);
			appContext.Add(changeRange, RuleArgNames.ChangeRange, ZalroNor.Context.Side.Server);
			appContext.Add(key.DefDbTableNo, RuleArgNames.DefDbNo);
			appContext.Add(session.DataContext, RuleArgNames.DataContext);
			appContext.Add(session.SqlExecutionHandle, RuleArgNames.TransactionHandle);
			appContext.Add(session, RuleArgNames.Session);
			return appContext;
		}

		/// <summary>
		/// build appcontext for rules that do not alter the record (maybe other records, but not the given one)
		/// like moving and creating and checkrecord
		/// use this also for rules that are just checking a record but want to allow an direct save of the record (FieldChaning)
		/// do NOT use this for rules, that just want to check and do NOT want to change the record -> this appContext includes a ReversibleChange and the possible session to write the record
		/// use BuildCheckRecordContext instead in this case (rule should not change anything, specially not commit)
		/// </summary>
		/// <param name="key"></param>
		/// <param name="changeRange"></param>
		/// <param name="record"></param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public static DictionaryAppContext BuildRecordContext(this StateTableKey key, ChangeRangeAdapter changeRange, StateTableReader record, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			var appContext = new DictionaryAppContext();
			appContext.Add(record, RuleArgNames.CurrentRecord, ZalroNor.Context.Side.Server); //before, because this callback is used for "checkRecord" checks
			appContext.Add(CreateSequenceNumber(key), RuleArgNames.SequenceNumberDefinition);
			appContext.Add(key.DefDbTableNo, RuleArgNames.DefDbNo);
			// The session is optional here. Without a session the context has no data context, SQL
			// handle or caller session, and rules that need them cannot run against the database.
			if (session != null)
			{
				appContext.Add(session.DataContext, RuleArgNames.DataContext);
				appContext.Add(session.SqlExecutionHandle, RuleArgNames.TransactionHandle);
				appContext.Add(session, RuleArgNames.Session);
			}
			if (changeRange != null)
			{
				appContext.Add(changeRange, RuleArgNames.ChangeRange, ZalroNor.Context.Side.Server);
			}
			return appContext;
		}

		/// <summary>
		/// build appcontext for series rule. each recordContext plus the series and template 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="securityToken"></param>
		/// <param name="changeRange"></param>
		/// <param name="record"></param>
		/// <param name="template"></param>
		/// <param name="change"></param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public static DictionaryAppContext BuildSeriesContext(this StateTableKey key, SecurityToken securityToken, ChangeRangeAdapter changeRange, StateTableReader record, StateTableReader template, ReversibleChange change, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			var c = BuildRecordContext(key, changeRange, record, session, restrictionOptions);
			// The series entries go into a second context and are merged with Include, so
			// SqlHandle and CallerSession are set again. This needs a non-null session even though
			// BuildRecordContext allows null.
			var c2 = new DictionaryAppContext();
			c2.Add(change, RuleArgNames.Change);
			c2.Add(session.SqlExecutionHandle, RuleArgNames.TransactionHandle);
			c2.Add(session, RuleArgNames.Session);
			c2.Add(template, RuleArgNames.SerieTemplate, ZalroNor.Context.Side.Server);
			c.Include(c2);
			return c;
		}

		/// <summary>
		/// build appcontext for rules that have to check a record with a virtual change
		/// like fieldchange and realdinglinkchange 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="changeRange"></param>
		/// <param name="record"></param>
		/// <param name="change"></param>
		/// <param name="session"></param>
		/// <param name="isFieldChange">true when a fieldchange is included in changes</param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public static DictionaryAppContext BuildCheckContext(this StateTableKey key, ChangeRangeAdapter changeRange, StateTableReader record, ReversibleChange change, IApiSession session, bool isFieldChange, RestrictionSet restrictionOptions = null)
		{
			var c = BuildRecordContext(key, changeRange, record, session, restrictionOptions);
			var c2 = new DictionaryAppContext();
			c2.Add(change, RuleArgNames.Change);
			c2.Add(isFieldChange, RuleArgNames.IsFieldChange);
			c2.Add(session.SqlExecutionHandle, RuleArgNames.TransactionHandle);
			c2.Add(session, RuleArgNames.Session);
			// VirtualRecord is set again even though BuildRecordContext may already have added it.
			// If changeRange is null, this line still adds it as null.
			c2.Add(changeRange, RuleArgNames.ChangeRange, ZalroNor.Context.Side.Server);
			c.Include(c2);
			return c;
		}

		/// <summary>
		/// build appcontext for rules that are triggered by an concurrency change
		/// like when a currency is overwritten 
		/// </summary>
		/// <param name="key"></param>
		/// <param name="changeRange"></param>
		/// <param name="record"></param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public static DictionaryAppContext BuildCurrencyConversionContext(this StateTableKey key, ChangeRangeAdapter changeRange, StateTableReader record, IApiSession session, RestrictionSet restrictionOptions = null)
		{
			var c = BuildRecordContext(key, changeRange, record, session, restrictionOptions);
			var c2 = new DictionaryAppContext();
			c2.Add(changeRange, RuleArgNames.ChangeRange, ZalroNor.Context.Side.Server);
			c.Include(c2);
			return c;
		}

		/// <summary>
		/// redirect rules by calling them on associated records (when applying to trans, the object track, when applying to object, the track trans)
		/// </summary>
		/// <param name="session">session</param>
		/// <param name="changeRange">changed record set to invoke checks on</param>
		/// <param name="record">record with meta type to invoke rules on specific record type</param>
		/// <param name="contextBuildUp">callback that builds the appcontext</param>
		public static Tuple<int, int?, ZalroNor.Context.IAppContext, bool>[] RuleRedirector(IApiSession session, ChangeRangeAdapter changeRange, StateTableReader record, Func<ChangeRangeAdapter, StateTableKey, StateTableReader, ZalroNor.Context.IAppContext> contextBuildUp, RestrictionSet restrictionOptions, bool callTransAsUTransAndUTransAsTrans, List<StateTableReader> toSaved = null, bool callRuleForTansLink = false)
		{
			// Returns one entry per record that the rule should run on. Each entry holds: the
			// parent table number (or object number), the record's own table number, the context
			// built for that record, and whether the record is a utrans.
			switch (record.Type)
			{
				case StateTableType.Object:
				case StateTableType.Catalog:
				case StateTableType.Generic:
				{
					return new[]
					{
						new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(record.Key.DefDbTableNo, null, contextBuildUp(changeRange, record.Key, record), false)
					};
				}
				case StateTableType.Trans:
				{
					var trans = (StateTableTransReader) record;
					var returnValues = new List<Tuple<int, int?, ZalroNor.Context.IAppContext, bool>>() {new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(trans.GetParentTableNo(session), record.Key.DefDbTableNo, contextBuildUp(changeRange, record.Key, record), false)};
					// A double-sided trans also runs the rule for its other side. For a mirroring
					// trans the other side is its main side.
					if (trans.IsDoubleSided)
					{
						var otherSide = trans.KeyDefDb.IsMirroringTrans ? trans.MainSide : trans.GetOtherSide(session);
						returnValues.Add(new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(otherSide.GetParentTableNo(session), otherSide.Key.DefDbTableNo, contextBuildUp(changeRange, otherSide.Key, otherSide), false));
					}
					if (!callTransAsUTransAndUTransAsTrans)
					{
						return returnValues.ToArray();
					}
					foreach (var asUTrans in trans.AssignedUTrans(changeRange, session, restrictionOptions))
					{
						// Skip utrans that are already in toSaved, so a record being saved does
						// not get the rule twice.
						if (toSaved == null || !toSaved.Contains(asUTrans))
						{
							// -1 stands in when the utrans has no object number.
							var objNo = asUTrans.ValueType<int>(changeRange, FKenns.AllType, session) ?? -1;
							returnValues.Add(new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(objNo, asUTrans.Key.DefDbTableNo, contextBuildUp(changeRange, asUTrans.Key, asUTrans), true));
						}
					}
					return returnValues.ToArray();
				}
				case StateTableType.UTrans:
				{
					var returnValues = new List<Tuple<int, int?, ZalroNor.Context.IAppContext, bool>>();
					if (callTransAsUTransAndUTransAsTrans)
					{
						var asTrans = ((StateTableUTransReader) record).AsTrans(changeRange, session, restrictionOptions);
						// In cross mode a utrans must resolve to a trans. A missing one is treated
						// as a data error and aborts rule processing.
						if (asTrans == null)
						{
							throw new Exception(LangHelper.T("5803#Die Child-Bewegung der Unterbewegung darf nicht null sein!"));
						}
						if ((toSaved == null || !toSaved.Contains(asTrans)))
						{
							returnValues.Add(new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(asTrans.GetParentTableNo(session), asTrans.Key.DefDbTableNo, contextBuildUp(changeRange, asTrans.Key, asTrans), false));
						}
						var objNo = record.ValueType<int>(changeRange, FKenns.AllType, session) ?? -1;
						var returnValue = new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(objNo, record.Key.DefDbTableNo, contextBuildUp(changeRange, record.Key, record), true);
						returnValues.Add(returnValue);
					}
					else
					{
						returnValues.Add(new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(record.ValueType<int>(changeRange, FKenns.AllType, session) ?? -1, record.Key.DefDbTableNo, contextBuildUp(changeRange, record.Key, record), true));
					}
					return returnValues.ToArray();
				}
				case StateTableType.Link:
				{
					var link = (StateTableLinkReader) record;
					var succ = link.GetSuccessor(changeRange, session, restrictionOptions);
					var pred = link.GetPredecessor(changeRange, session, restrictionOptions);
					// A link whose successor or predecessor cannot be loaded yields null instead
					// of targets. Callers get no redirected rule calls in that case.
					if (succ == null || pred == null)
					{
						//UGLY data error if a link is existing but the related objects not found -> DATA IN SQL MUST BE CHECKED
						return null;
					}
					var returnValues = new List<Tuple<int, int?, ZalroNor.Context.IAppContext, bool>>() {new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(succ.GetParentTableNo(session), succ.Key.DefDbTableNo, contextBuildUp(changeRange, succ.Key, succ), false), new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(pred.GetParentTableNo(session), pred.Key.DefDbTableNo, contextBuildUp(changeRange, pred.Key, pred), false)};
					// When asked, the link itself is added as a target, keyed by the successor's
					// parent table.
					if (callRuleForTansLink)
					{
						returnValues.Add(new Tuple<int, int?, ZalroNor.Context.IAppContext, bool>(succ.GetParentTableNo(session), record.Key.DefDbTableNo, contextBuildUp(changeRange, record.Key, record), false));
					}
					return returnValues.ToArray();
				}
				default: throw new InvalidOperationException("invalid record type: " + record.Type);
			}
		}

		/// <summary>
		/// change applied to object - this REQUIRES that there only updated records in all directions for creating and deletion, NOT updating
		/// changeRange may not be empty - use ChangeRangeAdapter.Empty instead
		/// </summary>
		/// <param name="changeRange"></param>
		/// <param name="session"></param>
		/// <param name="change"></param>
		/// <param name="checkedRecord"></param>
		/// <param name="checkValues"></param>
		/// <param name="restrictionOptions"></param>
		/// <returns></returns>
		public static ReversibleChange Changing(ChangeRangeAdapter changeRange, IApiSession session, ReversibleChange change, StateTableReader checkedRecord, FieldValue[] checkValues, RestrictionSet restrictionOptions)
		{
			try
			{
				// Changing the object type changes which catalog the cached per-trans columns come
				// from, so they are refilled here before the change is committed.
				if (checkedRecord.Type == StateTableType.Object)
				{
					//fill out cache speeding up columns
					foreach (var fv in checkValues)
					{
						if (fv.FId == (int) FKenns.AllType)
						{
							FixSpeedUpColumns(session, checkedRecord, restrictionOptions);
						}
					}
				}

				// When a utrans gets a new catalog value, its trans is moved to the category found
				// for that value. If no category is found or the move fails, the whole field
				// change is rejected with a RuleException.
				if (checkedRecord is StateTableUTransReader uTrans)
				{
					var defDb = DefUtils.DefDb(uTrans.GetParentDefDbTableNo(changeRange, session));
					foreach (var fv in checkValues)
					{
						if (DefUtils.Field(uTrans.Key.DefDbTableNo, fv.FId).CoreFId == (int) FKenns.CatKeyNo)
						{
							var category = CallableFactory.Call<IRecordApi>().GetCatByCatalogPkField(defDb.TableNo, fv.Value, restrictionOptions, session);
							var trans = uTrans.AsTrans(null, null, restrictionOptions);
							if (category != null && RecordApi.MoveTransInternal(changeRange, trans, category, session, change, true, restrictionOptions).Result == ApiCallResult.Success)
							{
								// Only the first catalog field is handled. After a successful move
								// the loop stops and any later catalog values in checkValues are
								// ignored.
								break;
							}
							throw new RuleException("FieldChanging", new[] { new SysError(null, -2, "Bewegung verschieben verboten") });
						}
					}
				}

				// Snapshot the pending field changes before Commit; the loop below runs
				// FieldChanged rules only for the changes that existed at this point, not for any
				// the commit or the rules add.
				var oldChanges = new Dictionary<StateTableReader, Dictionary<int, FieldValueWithBeforeValue>>(change.Modifications.FieldChanges);
				change.Commit(changeRange, session, restrictionOptions);

				// Rules fired by the field changes write into this separate change, so their edits
				// and messages are kept apart from the change the caller passed in. Its messages
				// are synced back to it and it is committed after the loop.
				var innerChange = new ReversibleChange(false, false);
				foreach (var fieldChangedRecord in oldChanges)
				{
					var record = fieldChangedRecord.Key;
					var fieldIdList = fieldChangedRecord.Value.Keys.ToList();
					// The redirector also calls the rule on linked trans and utrans records (last
					// flag true), so a field change on a utrans also runs the rule for its trans
					// and the reverse.
					var failedRules = RuleRedirector(session, changeRange, record, (cr, key, r) => BuildCheckContext(key, cr, r, innerChange, session, true, restrictionOptions), restrictionOptions, true, null, false);
					var appContext = BuildCheckContext(record.Key, changeRange, record, innerChange, session, true, restrictionOptions);
					Logging.Rule("0.Data.FieldChanged", appContext, new object[]{"fidlist", fieldIdList}, failedRules);
				}
				// Sync runs before innerChange.Commit, so the caller's change gets the rule
				// messages even if the commit throws.
				change.Sync(innerChange.Messages);
				innerChange.Commit(changeRange, session, restrictionOptions);
			}
			catch (RuleException)
			{
				throw;
			}
			catch (LockingException)
			{
				throw;
			}
			catch (Exception e)
			{
				Logging.Exception(e, "RuleHelper.Changing", checkedRecord);
			}
			return change;
		}

		/// <summary>
		/// create record
		/// </summary>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="record"></param>
		/// <param name="predecessor">if null it the a dbobject</param>
		/// <param name="changeRange">the change range, usually of the change containing the record</param>
		/// <returns></returns>
		internal static bool Create(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions, StateTableReader record, StateTableReader predecessor = null)
		{
			var change = new ReversibleChange(false, false);
			// Creating runs first and its result goes to Created, so the Created rules always run
			// and get the success flag even when creation was vetoed. The ReversibleChange is
			// shared, so Created also sees the errors Creating set.
			var ret = Created(changeRange, session, Creating(changeRange, session, record, predecessor, change, restrictionOptions), record, predecessor, change, restrictionOptions);
			change.Commit(changeRange, session, restrictionOptions);
			return ret;
		}

		private static bool Creating(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, StateTableReader predecessor, ReversibleChange change, RestrictionSet restrictionOptions = null)
		{
			Guard.NotNull("changeRange may never be empty", changeRange);
			var ruleSource = string.Empty;
			try
			{
				if (record == null)
				{
					throw new ArgumentNullException("record");
				}
				bool allowed = true;
				var context = BuildCheckContext(record.Key, changeRange, record, change, session, false, restrictionOptions);
				// The successor rule runs only when a predecessor is given. Its veto is combined
				// with the general Creating rule by &=, so either rule can block creation.
				if (predecessor != null)
				{
					allowed = Logging.RuleWithStop("RuleHelper.Creating", "0.Data.CreatingSuccessor", context, new object[] {"predecessor", predecessor}, out ruleSource, RuleRedirector(session, changeRange, record, (cr, key, r) => BuildCheckContext(key, changeRange, r, change, session, false, restrictionOptions), restrictionOptions, false, null, false), record);
					// Commit after each rule stage so the next stage sees the records that the
					// earlier rules changed.
					change.Commit(changeRange, session, restrictionOptions);
				}
				allowed &= Logging.RuleWithStop("RuleHelper.Creating", "0.Data.Creating", context, new object[] {"predecessor", predecessor}, out ruleSource, RuleRedirector(session, changeRange, record, (cr, key, r) => BuildCheckContext(key, changeRange, r, change, session, false, restrictionOptions), restrictionOptions, false, null, false), record);
				change.Commit(changeRange, session, restrictionOptions);
				// A plain false from a rule produces error 9002 with the rule source. An exception
				// from a rule replaces change.Errors with the errors it carries.
				if (!allowed)
				{
					change.Errors = new List<SysError>() { new SysError(null, 9002, "Creating kehrte mit false zurück", ruleSource) };
				}
				return allowed;
			}
			catch (CheckErrorException e)
			{
				change.Errors = new List<SysError>(e.Errors);
				return false;
			}
			catch (AbortDataRuleException e)
			{
				change.Errors = new List<SysError>() { new SysError(e, e.MessageId, e.Message, ruleSource) };
				return false;
			}
			catch (RuleException e)
			{
				change.Errors = new List<SysError>(e.Errors);
				foreach (var err in change.Errors)
				{
					err.RuleName = e.RuleName;
				}
				return false;
			}
		}

		/// <summary>
		/// record created -> apply rule to created record like "create detail or somtimes many details" and update sequence number
		/// </summary>
		/// <returns></returns>
		private static bool Created(ChangeRangeAdapter changeRange, IApiSession session, bool allowed, StateTableReader record, StateTableReader predecessor, ReversibleChange change, RestrictionSet restrictionOptions = null)
		{
			Guard.NotNull("changeRange may never be empty", changeRange);
			var context = BuildCheckContext(record.Key, changeRange, record, change, session, false, restrictionOptions);
			Logging.Rule("0.Data.Created", context, new object[] {"success", allowed, "predecessor", predecessor, "syserrors", change.Errors}, RuleRedirector(session, changeRange, record, (cr, key, r) => BuildCheckContext(key, cr, r, change, session, false, restrictionOptions), restrictionOptions, false, null, false), allowed, record);
			change.Commit(changeRange, session, restrictionOptions);
			// A record with no predecessor ends here. Only successors also get the
			// CreatedSuccessor rule.
			if (predecessor == null)
			{
				return allowed;
			}
			Logging.Rule("0.Data.CreatedSuccessor", context, new object[] {"success", allowed, "predecessor", predecessor, "syserrors", change.Errors}, RuleRedirector(session, changeRange, record, (cr, key, r) => BuildCheckContext(key, cr, r, change, session, false, restrictionOptions), restrictionOptions, false, null, false), allowed, record);
			change.Commit(changeRange, session, restrictionOptions);
			return allowed;
		}

		/// <summary>
		/// apply rules for successor creation
		/// </summary>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="record"></param>
		/// <param name="predecessor"></param>
		/// <returns></returns>
		internal static bool CreatedSuccessor(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, StateTableReader predecessor, RestrictionSet restrictionOptions = null)
		{
			Guard.NotNull("changeRange may never be empty", changeRange);
			var change = new ReversibleChange(false, false);
			var context = BuildCheckContext(record.Key, changeRange, record, change, session, false, restrictionOptions);
			Logging.Rule("0.Data.CreatedSuccessor", context, new object[] {"success", true, "predecessor", predecessor, "syserrors", change.Errors}, RuleRedirector(session, changeRange, record, (cr, key, r) => BuildCheckContext(key, cr, r, change, session, false, restrictionOptions), restrictionOptions, false, null, false), true, record);
			change.Commit(changeRange, session, restrictionOptions);
			return true;
		}

		/// <summary>
		/// update a textswdef-record
		/// </summary>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="record"></param>
		/// <param name="template"></param>
		/// <param name="change"></param>
		/// <returns></returns>
		internal static bool UpdateSeriesElement(ChangeRangeAdapter changeRange, StateTableReader record, StateTableReader template, ReversibleChange change, IApiSession session, RestrictionSet restrictionOptions)
		{
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}
			bool result;
			try
			{
				// The security token is taken from the current thread once, before the rules run,
				// and the same token is given to every redirected context.
				var securityToken = SecurityToken.FromThread();
				string ruleSource;
				var context = BuildSeriesContext(record.Key, securityToken, changeRange, record, template, change, session, restrictionOptions);
				result = Logging.RuleWithStop("RuleHelper.UpdateSeriesElement", "0.Data.UpdateSeriesElement", context, new object[] {"seriestemplate", template}, out ruleSource, RuleRedirector(session, changeRange, record, (cr, key, r) => BuildSeriesContext(key, securityToken, cr, r, template, change, session, restrictionOptions), restrictionOptions, true, null, false), record);
				change.Commit(changeRange, session, restrictionOptions);
			}
			catch (Exception exce)
			{
				result = false;
				session.Exceptions.Add(new SysError(exce, -1, "Error while updating SeriesElement"));
			}
			return result;
		}

		public static void FixSpeedUpColumns(IApiSession session, StateTableReader record, RestrictionSet restrictionOptions)
		{
			if (record == null)
			{
				return;
			}
			var defDb = record.Key.DefDb();
			if (record.Type == StateTableType.Object)
			{
				var td = defDb as DefDbObject;
				if (td == null)
				{
					throw new InvalidOperationException("wieso habe ich hier kein objekt");
				}
				StateTableReader transTypeObjCat = null;
				// Only trans with a catalog mode other than None get a cached column. The type
				// catalog record is looked up once, for the first such trans, and then reused.
				foreach (var tc in td.Transes.Where(tc => tc.TransFromTypeCatalog != TransFromTypeCatalogMode.Self))
				{
					if (transTypeObjCat == null)
					{
						var objNo = record.Value<object>(null, defDb.FieldsFId(FKenns.AllType), session);
						transTypeObjCat = CallableFactory.Call<IRecordApi>().GetTypeCatByCatalogPkField(td.TableNo, objNo, restrictionOptions, session);
						if (transTypeObjCat == null)
						{
							// If the object type has no type catalog, the method returns at once
							// and none of the cached columns are updated.
							return;
						}
					}
					// Cached columns use field id 100000 plus the trans table number. For example,
					// trans table 42 gives field 100042. The same id is read from the catalog and
					// written to the object.
					var sc = defDb.FieldsFId(100000 + tc.Trans.TableNo);
					var root = defDb.FieldsFId(100000 + tc.Trans.TableNo);
					TransFromTypeCatalogMode mode = tc.TransFromTypeCatalog;
					decimal? catNo;
					// Only the direct-child mode is handled here. Any other mode that is not None
					// throws.
					if (mode == TransFromTypeCatalogMode.TypeCatalog)
					{
						var roots = transTypeObjCat.ValueType<int>(null, root, session);
						catNo = roots == null ? null : (decimal?) roots.Value;
					}
					else
					{
						throw new ArgumentOutOfRangeException();
					}
					// The value is set implicitly with no change range. It is null when the
					// catalog has no value for that field.
					record.SetValueImplicit(null, session, new FieldValue(sc, catNo));
				}
			}
		}

		/// <summary>
		/// changes concerns trans object - so parent dim ist the right one
		/// </summary>
		public static bool Moving(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, StateTableReader oldParent, StateTableReader newParent, RestrictionSet restrictionOptions)
		{
			Guard.NotNull("changeRange may never be null", changeRange);
			string ruleSource;
			// Moving uses the plain record context, which has no change, so Moving rules can only
			// veto the move and cannot edit records.
			var context = BuildRecordContext(record.Key, changeRange, record, session, restrictionOptions);
			return Logging.RuleWithStop("RuleHelper.Moving", "0.Data.Moving", context, new object[] {"sourceparent", oldParent, "destparent", newParent}, out ruleSource, RuleRedirector(session, changeRange, record, (cr, k, r) => BuildRecordContext(k, cr, r, session, restrictionOptions), restrictionOptions, true, null, false), record);
		}

		/// <summary>
		/// record moved - changeRange is the virtual changeRange
		/// </summary>
		/// <returns></returns>
		public static void Moved(ChangeRangeAdapter changeRange, IApiSession session, StateTableReader record, StateTableReader oldParent, StateTableReader newParent, ReversibleChange change, RestrictionSet restrictionOptions)
		{
			var context = BuildRecordContext(record.Key, changeRange, record, session, restrictionOptions);
			// Moved runs the rule on the record itself with the plain context. Redirected records
			// get check contexts that carry the change, with the field-change flag set to true.
			Logging.Rule("0.Data.Moved", context, new object[] {"success", true, "sourceparent", oldParent, "destparent", newParent}, RuleRedirector(session, changeRange, record, (cr, key, r) => BuildCheckContext(key, cr, r, change, session, true, restrictionOptions), restrictionOptions, true, null, false), true, record);
		}

		/// <summary>
		/// check all records
		/// </summary>
		/// <param name="changeRange"></param>
		/// <param name="session"></param>
		/// <param name="restrictionOptions"></param>
		/// <param name="currentRecord"></param>
		public static Dictionary<GlobalKey, Dictionary<int, FieldCheckMessage>> CheckRecord(ChangeRangeAdapter changeRange, IApiSession session, RestrictionSet restrictionOptions = null, StateTableReader currentRecord = null)
		{
			// Messages from an earlier check are cleared first, so the result holds only the
			// messages from this run.
			changeRange.ClearMessages();
			// Excluded records are not checked. currentRecord is added if it is missing, so it is
			// always checked even when it was not part of the range.
			var records = changeRange.Records.Except(changeRange.GetExcludedRecords()).ToList();
			if (currentRecord != null && records.All(r => !r.Equals(currentRecord)))
			{
				records.Add(currentRecord);
			}
			for (int i = 0; i < records.Count; i++)
			{
				var record = records[i];
				if (record == null) continue;
				var c = BuildCheckRecordContext(record.Key, changeRange, () => record, session, restrictionOptions);
				// Each record, and every record it redirects to, gets a context with no change, so
				// CheckRecord rules can only report messages and cannot save anything.
				Logging.Rule("0.Data.CheckRecord", c, new object[0], RuleRedirector(session, changeRange, record, (cr, key, rr) => BuildCheckRecordContext(key, changeRange, () => rr, session, restrictionOptions), restrictionOptions, true, null, false));
			}
			return changeRange.GetMessagesInternal();
		}
	}
}
