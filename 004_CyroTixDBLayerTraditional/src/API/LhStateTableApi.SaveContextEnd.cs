/*
 * Ends a save context that was opened earlier and reports its outcome as a list of errors, or null
 * when there are none. When callableResult is true, a context with no pending records, deletions
 * or SQL statements only drops its locks and merges into the outer context. Otherwise the context
 * is saved, its data options are copied back, and any save errors are collected. When
 * callableResult is false, the current context is cleared instead. On every exit path, including
 * rethrows, the current change range is popped and stored in env.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
// ReSharper disable InconsistentNaming

namespace CyroTix.DBLayer.Traditional.API
{
    public partial class LhStateTableApi : ILhStateTableApiScripting
    {
        public List<SysError> SaveContextEnd(IAppContext env, SaveContextBeginData beginData, bool callableResult)
        {
            List<SysError> errors = new List<SysError>();
            try
            {
                var api = env.Find<IApiSession>(RuleArgNames.Session);
                // A false result means the work is discarded, so nothing is saved or merged into
                // the outer context.
                if (callableResult)
                {
                    // All four conditions must hold. If api or its SqlExecutionHandle is null, the
                    // full Save path below runs instead.
                    if (!beginData.Current.Records.Any() && beginData.Current.DeletionContainers.Count == 0 &&
                        api?.SqlExecutionHandle!=null && api.SqlExecutionHandle.SqlStatements.Count == 0)
                    {
                        beginData.Current.ClearLocks();
                        if (beginData.Outer != null)
                            beginData.Outer.Insert(beginData.Current, api,
                                RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
                        return null;
                    }

                    bool saved = beginData.Current.Save(api,
                            RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()), false);
                    // Options in beginData.Options are overwritten key by key, and keys that only
                    // exist in Options are kept.
                    foreach (var kv in beginData.Current.DataOptions.ToDictionary(kv => kv.Key, kv => kv.Value))
                    {
                        beginData.Options[kv.Key] = kv.Value;
                    }

                    if (!saved)
                    {
                        if (beginData.Current.SaveErrors != null && beginData.Current.SaveErrors.Any())errors.AddRange(beginData.Current.SaveErrors);
                        if (beginData.Current.GetHasError())
                        {
                            // Adds error messages whose MessageId is not already an ErrorNumber in
                            // the list, so a message reported both as a save error and as a record
                            // message is added once.
                            errors.AddRange(beginData.Current.Messages().SelectMany(msgrec => msgrec.Value.Values).Where(msg =>
                                    msg.IsError && errors.All(m => m.ErrorNumber != msg.MessageId))
                                .Select(msg =>
                                    new SysError(null, msg.MessageId, msg.FieldToolTip, "")));
                        }
                    }

                    if (beginData.Outer != null)
                        beginData.Outer.Insert(beginData.Current, api,
                            RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread()));
                    beginData.Current.IsInSaveContext = false;
                    // An empty list is returned as null, so callers treat null as success.
                    return errors.Count == 0 ? null : errors;
                }

                beginData.Current.Clear();
                return null;
            }
            catch (RuleException e)
            {
                DebugLog.Log(env, e.InnerException, "SaveContext", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.Write(e.Message + "\n" + e.StackTrace);
                // Only exceptions with CancelSaveOnly set become returned errors. Others are
                // rethrown, but the finally block still runs.
                if (!e.CancelSaveOnly)throw;
                if (e.Errors != null && e.Errors.Length > 0)
                    errors.AddRange(e.Errors);
                else
                    errors.Add(new SysError(e, e.MessageId, e.Message, e.RuleName));
                return errors;
            }
            catch (UnitTestAssertException)
            {
                throw;
            }
            catch (Exception exception)
            {
                DebugLog.Log(env, exception, "SaveContext", LangHelper.T("3584#Beim Ausführen des Bausteins ist ein Fehler aufgetreten"));
                LogWrapper.Write(exception.Message + "\n" + exception.StackTrace);
                // Unexpected exceptions are reported with error number -1 and empty text.
                errors.Add(new SysError(exception, -1, "", ""));
                return errors;
            }
            finally
            {
                // The change range is replaced in env even when the save failed.
                ChangeRangeAdapter changeRange = ChangeRangeAdapter.PopChangeRange();
                env.Set(RuleArgNames.ChangeRange, changeRange);
            }
        }
        /// <summary>
        /// Matches each brace-delimited segment non-greedily. Singleline lets a segment span
        /// newlines, so "{a}{b}" gives two matches rather than one.
        /// </summary>
        private static readonly Regex FormatStatement = new Regex("({.+?})", RegexOptions.Singleline);
        private static readonly Random Rnd = new Random();
        /// <summary>
        /// Static cache shared by every instance, nested by a string key, two int keys and another
        /// string key, down to lists of tuples holding three DateTimes and one object.
        /// </summary>
        private static readonly Dictionary<string,Dictionary<int,Dictionary<int,Dictionary<string,List<Tuple<DateTime,DateTime,object,DateTime>>>>>> ValidityCache =new Dictionary<string,Dictionary<int,Dictionary<int,Dictionary<string,List<Tuple<DateTime,DateTime,object,DateTime>>>>>>();
    }
}
