using System;
using System.Collections.Generic;
using ZalroNor.Context;
using ZalroNor.Debugger;
using CyroTix.Framework.Session;

namespace ZalroNor
{
    /// <summary>
    ///   A script runtime allows to access application context
    ///   specific and service functionality from within incoming
    ///   runtime scripts. Runtime scripts are ruleName referenced
    ///   lambdas which must implement the interface defined by
    ///   LambdaContext. See below for details.
    /// </summary>
    public interface IAppRuntime
    {
        /// <summary>
        /// Debugger attached to this runtime; the members that drive it belong to
        /// AppRuntimeDebugger.
        /// </summary>
        AppRuntimeDebugger Debugger { get; }

        /// <summary>
        ///   Clears the cache used by Execute methods. Must be called after
        ///   loading a new ruleName which replaces an already existing lambda.
        /// </summary>
        void ClearCache(bool resetOnAllClients = false);

        /// <summary>
        ///   Executes all rules matching the specified criteria. Scripts are
        ///   executed in the order of rule priority. Execution is interrupted
        ///   as soon as a script returns a non-null object. The result of the
        ///   rule is returned.
        /// </summary>
        bool ExecuteWithStop(
            int? objTblNo,
            int? transTblNo,
            string id,
            IAppContext context,
            bool isUTrans,
            bool continueOnFalse,
            params object[] arguments);

        /// <summary>
        ///   Executes all rules matching the specified criteria. Scripts are
        ///   executed in the order of rule priority. Execution is interrupted
        ///   as soon as a script returns a non-null object. The result of the
        ///   rule is returned.
        /// </summary>
        bool ExecuteWithStop(
            int? objTblNo,
            int? transTblNo,
            string id,
            IAppContext context,
            bool isUTrans,
            bool continueOnFalse,
            out string breakingRuleName,
            params object[] arguments);

        /// <summary>
        ///   Executes all rules matching the specified criteria. Scripts are
        ///   executed in the order of rule priority. Execution is interrupted
        ///   as soon as a script returns a non-null object. The result of the
        ///   rule is returned.
        /// </summary>
        object ExecuteWithStop(
            int? objTblNo,
            int? transTblNo,
            string id,
            IAppContext context,
            bool isUTrans,
            params object[] arguments);

        /// <summary>
        ///   Executes all rules matching the specified criteria. Scripts are
        ///   executed in the order of rule priority. Execution is interrupted
        ///   as soon as a script returns a non-null object. The result of the
        ///   rule is returned.
        /// </summary>
        object ExecuteBaseOrSubRule(
            string id,
            IAppContext context,
            KeyValuePair<string, object>[] arguments);

        /// <summary>
        ///   Executes all rules matching the specified criteria. Scripts are
        ///   executed in the order of rule priority. Execution is interrupted
        ///   as soon as a script returns a non-null object. The result of the
        ///   rule is returned.
        /// </summary>
        object ExecuteBaseOrSubRule(
            string id,
            IAppContext context,
            params object[] arguments);

        /// <summary>
        ///   Executes all rules matching the specified criteria.
        /// </summary>
        /// <param name="objTblNo">
        ///    Object definition id matching the object definition in this rule's
        ///    scope. Can be null in which case all existing object definitions
        ///    which fit the other criteria will be choosen.
        /// </param>
        /// <param name="transTblNo">
        ///    Trans definition id matching the trans definition(s) in this rule's
        ///    scope. Can be null. In this case either no trans definition is
        ///    matching and this rule is for record changes or all trans definitions
        ///    which fit the other criteria will be choosen is for trans changes.
        /// </param>
        /// <param name="id">
        ///    Value in scriptId of scripts table.
        /// </param>
        /// <param name="context">
        ///    Application context.
        /// </param>
        /// <param name="isUTrans">
        ///    Flag indicating whether the trans table is a user defined trans
        ///    table.
        /// </param>
        /// <param name="stoppingRule">
        ///    Flag indicating whether rule script execution should be interrupted
        ///    as soon as a script returns a non-null object.
        /// </param>
        /// <param name="continueOnFalse">
        ///    Flag indicating whether rule script execution should continue
        ///    execution on returning false.
        /// </param>
        /// <param name="getAllResults">
        ///    Flag indicating that all script return values should be collected
        ///    and returned as a list of results.
        /// </param>
        /// <param name="arguments">
        ///    List of input arguments.
        /// </param>
        object Execute(
            int? objTblNo,
            int? transTblNo,
            string id,
            IAppContext context,
            bool isUTrans,
            bool stoppingRule,
            bool continueOnFalse,
            bool getAllResults,
            params object[] arguments);

        /// <summary>
        ///   Executes all rules matching the specified criteria. Scripts are
        ///   executed in the order of rule priority. Execution is interrupted
        ///   as soon as a script returns a non-null object. The result of the
        ///   rule is returned.
        /// </summary>
        object Execute(
            int? objTblNo,
            int? transTblNo,
            string id,
            IAppContext context,
            bool isUTrans,
            params object[] arguments);

        /// <summary>
        ///   Executes all rules matching the specified criteria. Returns the
        ///   result of all rules which did not return null as an array list.
        /// </summary>
        /// <param name="objTblNo">
        ///    Object definition id matching the object definition in this rule's
        ///    scope. Can be null in which case all existing object definitions
        ///    which fit the other criteria will be choosen.
        /// </param>
        /// <param name="transTblNo">
        ///    Trans definition id matching the trans definition(s) in this rule's
        ///    scope. Can be null. In this case either no trans definition is
        ///    matching and this rule is for record changes or all trans definitions
        ///    which fit the other criteria will be choosen is for trans changes.
        /// </param>
        /// <param name="id">
        ///    Value in scriptId of scripts table.
        /// </param>
        /// <param name="context">
        ///    Application context.
        /// </param>
        /// <param name="arguments">
        ///    List of input arguments.
        /// </param>
        List<object> ExecuteAndReturnListOfResults(
            int? objTblNo,
            int? transTblNo,
            string id,
            IAppContext context,
            bool isUTrans,
            List<object> ifEmpty,
            params object[] arguments);

        /// <summary>
        ///   Adds the specified bricks execution runtime to the profiler report.
        /// </summary>
        void ProfilerEnterBrick(
            SecurityToken securityToken,
            string installId,
            string scriptId,
            Guid adapterId,
            string functionIdentifier,
            string displayName = null);

        /// <summary>
        ///   Adds the end of the specified bricks execution runtime to the
        ///   profiler report.
        /// </summary>
        void ProfilerLeaveBrick(
            SecurityToken securityToken,
            string installId,
            string scriptId,
            Guid adapterId,
            string functionIdentifier,
            string displayName = null);

        // Profiler

        /// <summary>
        ///   Specifies whether profiler has been activated by client. Useful
        ///   to optimize client server roundtrips.
        /// </summary>
        bool UserEnabledProfiler { get; }
    }
}
