/*
 * Wraps a call to a server-side library rule. Init stores the rule name, and InvokeServer is
 * exposed by reflection through InvokeWrapper. InvokeServer looks the rule up in the script cache,
 * pairs each positional argument with the rule's argument name, and runs the rule on the server.
 * Init must run before InvokeServer.
 */
using ZalroNor.Context;
using CyroTix.Framework.Util;
using CyroTix.Process.Lib.Cache;
using CyroTix.Process.Lib.Interpreter;
using CyroTix.Process.UI.API;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CyroTix.Mobile.Scripting
{
    public class LibServerCallWrapper : IExecuteScriptWrapper
    {
        /// <summary>
        /// Resolved once by reflection and shared by all instances; the rule each instance targets
        /// comes from Init.
        /// </summary>
        public static MethodInfo InvokeMethod = TypeUtil.GetMethod(typeof(LibServerCallWrapper), nameof(LibServerCallWrapper.InvokeServer), null, false, false, false, true);

        public MethodInfo InvokeWrapper
        {
            get { return InvokeMethod; }
        }

        public string RuleName;
        public void Init(string targetId)
        {
            RuleName = targetId;
        }
        public object InvokeServer(IAppContext ctx, params object[] parms)
        {
            // get the scriptname:
            if (!ScriptCache.Instance.ServerLibs.TryGetValue(RuleName, out var scriptDef))
            {
                throw new ArgumentException("trying to call unknown rule: " + RuleName);
            }
            // Names are matched by position, so parms[0] is paired with the rule's first declared
            // argument.
            var assignedArgs = new KeyValuePair<string, object>[parms.Length];
            for (int i = 0; i < parms.Length; i++)
            {
                assignedArgs[i] = new KeyValuePair<string, object>(scriptDef.Arguments[i], parms[i]);
            }
            return BaseApiDefinition.Instance.ExecuteRuleOnServer(ctx, scriptDef.FullScriptName, assignedArgs);
        }
    }

}
