/*
 * Gives rule scripts translation and tracing helpers. Plain texts are translated through the T()
 * extension. Package texts go to Language.TranslatePackageString with the package id that the rule
 * context stores under RuleArgNames.PackageId. The language comes from the thread's security
 * token: the UI variants use TwoLetterIsoNameUi and the data variant uses TwoLetterIsoName. The
 * tracing methods log through DebugLog and return their execution argument unchanged, so they can
 * sit inside a script expression.
 */
using System;
using System.Linq;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.MultiLang;
using CyroTix.Package.Helper;
using CyroTix.Process.Lib.Util;
using CyroTix.Toolkit.Consts;
using Unity.Resolution;

namespace CyroTix.Process.UI.API
{
	public class UiApi : IUiApiScripting
	{
		public static readonly UiApi Instance = new UiApi();

		public const string ApplicationLocalisation = "Application.Localisation";

		public string TranslateStringToLocal(IAppContext env, string text)
		{
			return text.T();
		}

		public string TranslateIdToLocal(IAppContext env, int langId)
		{
			// The id is turned into a key: 42 becomes "42#??" before translation.
			return (langId + "#??").T();
		}

		public string TranslatedString(IAppContext env, string text)
		{
			try
			{
				return text.T();
			}
			catch (Exception e)
			{
				// A failed translation is logged twice, once to the rule's debug log and once
				// through LogWrapper with the rule name. The untranslated text is then returned,
				// so the script goes on.
				DebugLog.Log(env, e, nameof(TranslatedString), "unable to translate: " + text);
				LogWrapper.LogException(e, "unable to translate: " + text + " in rule: " + env.Find(RuleArgNames.RuleName), LogCategories.Error, true);
				return text;
			}
		}

		public string TranslatePackageString(IAppContext env, string text)
		{
			// The unboxing cast needs the rule context to hold an int under PackageId; a null or
			// non-int value throws here.
			var packageId = (int) env.Find(RuleArgNames.PackageId);
			var language = LangHelper.FromString(SecurityToken.FromThread().TwoLetterIsoNameUi);
			return Language.TranslatePackageString(packageId, text, language);
		}

		public string TranslatePackageStringUi(IAppContext env, string text)
		{
			var packageId = (int) env.Find(RuleArgNames.PackageId);
			var language = LangHelper.FromString(SecurityToken.FromThread().TwoLetterIsoNameUi);
			return Language.TranslatePackageString(packageId, text, language);
		}

		public string TranslatePackageStringData(IAppContext env, string text)
		{
			var packageId = (int) env.Find(RuleArgNames.PackageId);
			var language = LangHelper.FromString(SecurityToken.FromThread().TwoLetterIsoName);
			return Language.TranslatePackageString(packageId, text, language);
		}

		public string TranslateDynamicPackageString(IAppContext env, int packageId, string text, string locale)
		{
			// An empty or null locale falls back to the data language, TwoLetterIsoName, not the
			// UI one.
			var language = LangHelper.FromString(string.IsNullOrEmpty(locale)
				? SecurityToken.FromThread().TwoLetterIsoName
				: locale);
			return Language.TranslatePackageString(packageId, text, language);
		}

		public object DebugPrintParameters(IAppContext env, object executionpath, string prefix,
			params string[] parameterName)
		{
			// The direct cast throws if the stored object is some other type; a null is allowed
			// and skips all logging.
			var paramContext = (ParameterContext) env.Find(RuleArgNames.RuleParameters);
			if (paramContext != null)
			{
				var pref = string.IsNullOrEmpty(prefix) ? "" : prefix;
				// Empty names are dropped. Each line reads prefix:name:value, with the name
				// right-aligned in ten characters: prefix "p", name "Id" and value 5 give "p:
				// Id:5". A null value prints as "NULL". The query is lazy and runs only in the
				// foreach.
				var query = parameterName.Where(p => !string.IsNullOrEmpty(p))
					.Select(parameter => new {parameter, p = paramContext.Find(parameter)})
					.Select(a => string.Format("{0}:{1,10}:{2}", pref, a.parameter, a.p == null ? "NULL" : a.p.ToString()));
				foreach (var parameter in query)
				{
					DebugLog.Log(env, LogCategories.Info, nameof(DebugPrintParameters), parameter);
				}
			}
			return executionpath;
		}

		public object Trace(IAppContext env, object executiontree, string msg)
		{
			// If the context has no rule name or holds a non-string, "<Unknown rule>" is used in
			// the message.
			var rulename = env.Find(RuleArgNames.RuleName) as string;
			DebugLog.Log(env, LogCategories.Info, "DebugPrintParameters", "3670#Fehlerprotokollierung der Regel".T() + (string.IsNullOrEmpty(rulename) ? "<Unknown rule>" : rulename) + ": " + msg);
			return executiontree;
		}
	}
}
