/*
 * Static helpers that log through LogWrapper and run delegates and rules. Each logged entry starts
 * with the caller name and its rendered arguments in parentheses. A tab-indented detail follows:
 * an exception message and stack trace, SQL with parameter values substituted in, or a free
 * message. Rule runs a named rule through AppRuntimeFactory, logs any exception it throws, and
 * returns the default value instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalroNor;
using ZalroNor.Context;
using CyroTix.Framework.Logging;
namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
	public static class Logging
	{
		private static void Error(string msg)
		{
			LogWrapper.Write(msg + "\r\n", LogCategories.Error);
		}
		private static void Info(string msg)
		{
			LogWrapper.Write(msg + "\r\n", LogCategories.Info);
		}
		public static void Exception(Exception ex, string callerFuncName, params object[] funcArgs)
		{
			// A null exception still logs the caller line, with an empty message and stack trace.
			Error(callerFuncName + "(" + LogParseParamArray(funcArgs, 0) + ")" + "\r\n" + "\tException: " + (ex?.Message ?? string.Empty) + "\r\n" + "\tStackTrace:" + "\r\n" + "\t" + (ex == null ? string.Empty : ex.StackTrace));
		}
		public static void Sql(string callerFuncName, string sql, IDictionary<string, object> cmdParams, params object[] funcArgs)
		{
			// Each parameter key is replaced in turn, in dictionary order, so "id=@id" with
			// {"@id": 5} becomes "id=5"; a null sql yields empty text.
			string str = cmdParams.Aggregate(sql, (string current, KeyValuePair<string, object> cmdParam) => current?.Replace(cmdParam.Key, LogParseObj(cmdParam.Value, 0)) ?? string.Empty);
			Info($"{callerFuncName}({LogParseParamArray(funcArgs, 0)})\r\n\tSql: {str}");
		}
		public static void Message(string callerFuncName, string message, params object[] funcArgs)
		{
			Info($"{callerFuncName}({LogParseParamArray(funcArgs, 0)})\r\n\t{message}");
		}
		public static void Call(string callerFuncName, Action exec, params object[] funcArgs)
		{
			// Runs exec when it is not null; nothing is written to the log here.
			exec?.Invoke();
		}
		public static T Call<T>(string callerFuncName, Func<T> exec, params object[] funcArgs)
		{
			var result = default(T);
			if (exec != null)
			{
				result = exec();
			}
			return result;
		}
		public static void Rule(string callerFuncName, string lhRule, IAppContext appContext, object[] ruleParams, params object[] funcArgs)
		{
			Rule<object>(callerFuncName, lhRule, appContext, ruleParams, funcArgs);
		}
		public static T Rule<T>(string callerFuncName, string lhRule, IAppContext appContext, object[] ruleParams, params object[] funcArgs)
		{
			T result;
			try
			{
				// The cast sits inside the try, so a result that is not a T is caught like a rule
				// failure.
				result = (T) Call<object>(callerFuncName, () =>AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(lhRule, appContext, ruleParams), lhRule, appContext,
					ruleParams, funcArgs);
			}
			catch (Exception ex)
			{
				// The rule name, not callerFuncName, is logged as the caller, with ruleParams as
				// its arguments.
				Exception(ex, lhRule, ruleParams);
				result = default(T);
			}
			return result;
		}
		private static string LogParseParamArray(IEnumerable<object> objs, int indent = 0)
		{
			if (indent > 0)
			{
				return "";
			}
			// At indent 0 the leading ", " is cut, so (1, null) renders as "1, NULL".
			object[] array = objs.ToArray();
			string prefix = ", ";
			string suffix = "";
			if (array.Any())
			{
				string str = array.Aggregate("", (string current, object o) => current + prefix + LogParseObj(o, indent) + suffix);
				if (indent == 0)
				{
					return str.Substring(2);
				}
				return string.Concat("\r\n", new string('\t', indent), "{", array, "}", "\r\n", new string('\t', indent + 1), "{", array.Count(), " entries, ", array.GetType().FullName, "\r\n", str, new string('\t', indent + 1), "}");
			}
			return "";
		}
		private static string LogParseObj(object o, int indent = 0)
		{
			if (o == null)
			{
				return "NULL";
			}
			// Strings are checked before IEnumerable because a string is itself enumerable.
			if (o is string)
			{
				return o.ToString();
			}
			if (o is IEnumerable)
			{
				// The nested call runs with indent above 0 and returns early, so collections
				// render as empty text.
				return LogParseParamArray(o as IEnumerable<object>, indent + 1);
			}
			return o.ToString();
		}
	}
}
