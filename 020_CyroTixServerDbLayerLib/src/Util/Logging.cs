/*
 * Writes formatted log lines through LogWrapper and runs rules through
 * AppRuntimeFactory.Instance(), logging a rule's exception under the rule name before rethrowing
 * it. Both rule helpers either run one rule against the given context or walk a list of sub-rules
 * in order. Each sub-rule tuple carries two ids, its own context and a flag that can swap a delete
 * event for the matching unlink event. Argument lists in log lines go through LogParseParamArray
 * and LogParseObj, which print nested collections as empty text.
 */
using System;
using System.Collections;
using System.Linq;
using ZalroNor;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Lib.Util {

    public static class Logging {

        #region Error logging

        /// <summary>
        /// The line reads name(args), then the exception message, then the stack trace on separate
        /// lines. A null ex still logs, with both exception parts left empty.
        /// </summary>
        internal static void Exception(Exception ex, string callerFuncName, params object[] funcArgs) {
            LogWrapper.Write(callerFuncName + "(" + LogParseParamArray(funcArgs) + ")" +
                                            "\r\n" + "Exception:" + (ex == null ? string.Empty : ex.Message) +
                                            "\r\n" + "StackTrace:" + "\r\n" + (ex == null ? string.Empty : ex.StackTrace), LogCategories.Error);
        }

        #endregion

        internal static void Message(string securityToken, string installId, string callerFuncName, string message, params object[] funcArgs) {
            LogWrapper.Write(callerFuncName + "(" + LogParseParamArray(funcArgs) + ") " + message, LogCategories.Info);
        }

        internal static void MessageObj(string securityToken, string installId, string callerFuncName, object arg, string message, params object[] funcArgs) {
            LogWrapper.Write(callerFuncName + "(" + LogParseParamArray(funcArgs) + ")" + message, LogCategories.Info);
        }

        #region ZalroNor

        /// <summary>
        /// With no subRules, the rule runs once against appContext. appContext must not be null
        /// even when subRules supplies its own contexts. Otherwise each sub-rule runs in order, and
        /// the first false result stops the loop and returns false. An empty subRules array runs
        /// nothing and returns false. On every normal return errornousRuleName is non-null, set to
        /// empty when the runtime left it null.
        /// </summary>
        internal static bool RuleWithStop(string callerFuncName, string lhRule, IAppContext appContext, object[] ruleParams, out string errornousRuleName, Tuple<int, int?, IAppContext, bool>[] subRules = null, params object[] funcArgs) {
            if (appContext == null)
                throw new ArgumentNullException("appContext");

            errornousRuleName = null;
            var ret = false;

            try {
                if (subRules == null) {
                    ret = AppRuntimeFactory.Instance().ExecuteWithStop(null, null, lhRule, appContext, false, false, out errornousRuleName, ruleParams);
                } else {
                    foreach (var rule in subRules) {
                        // A flagged sub-rule fires "0.Data.Unlinking" in place of
                        // "0.Data.Deleting". Any other event name is passed through unchanged.
                        if (rule.Item4 && lhRule == "0.Data.Deleting") {
                            ret = AppRuntimeFactory.Instance().ExecuteWithStop(rule.Item1, rule.Item2, "0.Data.Unlinking", rule.Item3, rule.Item4, false, out errornousRuleName, ruleParams);
                        } else {
                            ret = AppRuntimeFactory.Instance().ExecuteWithStop(rule.Item1, rule.Item2, lhRule, rule.Item3, rule.Item4, false, out errornousRuleName, ruleParams);
                        }

                        if (!ret) {
                            if (errornousRuleName == null)
                                errornousRuleName = string.Empty;
                            return false;
                        }
                    }
                }
            } catch (UnitTestAssertException) {
                throw;
            } catch (Exception ex) {
                // Other exceptions are logged with the rule name in place of a caller name, then
                // rethrown, so callers still see the failure.
                Logging.Exception(ex, lhRule);
                throw;
            }

            if (errornousRuleName == null)
                errornousRuleName = string.Empty;
            return ret;
        }

        /// <summary>
        /// Returns the runtime's result only in the single-rule case. The sub-rule path always
        /// returns null, so callers cannot read a result from it.
        /// </summary>
        internal static object Rule(string lhRule, IAppContext appContext, object[] ruleParams, Tuple<int, int?, IAppContext, bool>[] subRules = null, params object[] funcArgs) {
            if (appContext == null)
                throw new ArgumentNullException("appContext");

            try {
                if (subRules == null) {
                    return AppRuntimeFactory.Instance().Execute(null, null, lhRule, appContext, false, ruleParams);
                } else {
                    foreach (var rule in subRules) {
                        var nextLhRule = lhRule;
                        // As in RuleWithStop, a flagged sub-rule gets the unlinked rule in place of the
                        // deleted rule.
                        if (rule.Item4 && lhRule == "0.Data.Deleted") {
                            nextLhRule = "0.Data.Unlinked";
                        }

                        // A flagged sub-rule is skipped when its current record is a
                        // StateTableUTransReader whose AsTrans gives null. A record of any other
                        // type yields null from the cast, so that sub-rule still runs.
                        if (rule.Item4) {
                            // vyhodnoteni insert/update vet
                            var updateRecords = rule.Item3.Find<IRecord>(RuleArgNames.CurrentRecord) as StateTableUTransReader;
                            var changeRange = rule.Item3.Find<ChangeRangeAdapter>(RuleArgNames.ChangeRange);
                            var apiSession = rule.Item3.Find<IApiSession>(RuleArgNames.Session);
                            var restrictionSet = RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
                            if (updateRecords != null && updateRecords.AsTrans(changeRange, apiSession, restrictionSet) == null)
                                continue;
                        }

                        AppRuntimeFactory.Instance().Execute(rule.Item1, rule.Item2, nextLhRule, rule.Item3, rule.Item4, ruleParams);
                    }
                    return null;
                }
            } catch (Exception ex) {
                Logging.Exception(ex, lhRule);
                throw;
            }
        }

        #endregion

        #region Util method(s)

        /// <summary>
        /// Only the top level is printed, because any nested call arrives with indent above zero
        /// and returns empty text. For example, args (1, new[] {2, 3}) print as "1, ". The sequence
        /// is still enumerated before that check.
        /// </summary>
        private static string LogParseParamArray(IEnumerable objs, int indent = 0) {
            var objArray = objs.Cast<object>().ToArray();
            if (indent > 0)
                return "";

            var comma = ", ";
            var hardRet = "";

            if (objArray.Any()) {
                // Each item is prefixed with ", " and the leading separator is then cut off. For
                // example, (5, "a", null) gives "5, a, null".
                var ret = objArray.Aggregate("", (current, o) => current + comma + LogParseObj(o, indent) + hardRet);

                return ret.Substring(comma.Length);
            }

            return string.Empty;
        }

        private static string LogParseObj(object o, int indent = 0) {
            if (o == null)
                return "null";
            // Strings are tested before IEnumerable because a string also enumerates its
            // characters, and on the nested path it would print as empty text.
            if (o is string)
                return o.ToString();
            if (o is IEnumerable)
                return LogParseParamArray(o as IEnumerable, indent + 1);
            return o.ToString();
        }

        #endregion
    }

} // end-of namespace CyroTix.Server.DbLayer.Lib.Util
