/*
 * Runs rules on the server for remote callers. Both methods build a fresh context from the static
 * RuleContext factory, merge any context the caller sent into it with Include, and pass it to the
 * default runtime. ExecuteSpecificRule calls Execute with the table numbers and the utrans flag,
 * while ExecuteRule calls ExecuteBaseOrSubRule. RuleContext must be assigned before the first
 * call.
 */
using ZalroNor.ServerAPI.Profiler;
namespace ZalroNor.ServerAPI
{
	using System;

	using ZalroNor.Context;
    using CyroTix.Server.Network.Lib.Callable;
    using ZalroNor.Profiler;

    public class RuleForwarder : IRuleForwarder
    {
        /// <summary>
        /// A static factory shared by all instances; if it is unassigned, invoking it throws a
        /// NullReferenceException.
        /// </summary>
        public static Func<IAppContext> RuleContext;

        /// <summary>
		/// executes a specific rule in the server.
		/// </summary>
		public void ExecuteSpecificRule(int? objCatTblNo, int? transTblNo, bool isUtrans, string id, IAppContext serializableAppContext, params object[] args)
        {
            var appContext = RuleContext();
            // With no caller context, the rule runs on the fresh context exactly as the factory
            // built it.
            if (serializableAppContext != null)
                appContext.Include(serializableAppContext);
            AppRuntimeFactory.Instance().Execute(objCatTblNo, transTblNo, id, appContext, isUtrans, args);
        }

        /// <inheritdoc/>
        public void ExecuteRule(string id, IAppContext serializableAppContext, params object[] args)
        {
            var appContext = RuleContext();
            if (serializableAppContext != null)
                appContext.Include(serializableAppContext);
            AppRuntimeFactory.Instance().ExecuteBaseOrSubRule(id, appContext, args);
        }
    }

    /// <summary>
    /// Forwards both calls by name to the injected IProxy, with the caller's context and argument
    /// array as given.
    /// </summary>
    public class RuleForwarderMockUp : IRuleForwarder
    {
        private IProxy _proxy;
        public RuleForwarderMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        public void ExecuteRule(string id, IAppContext serializableAppContext, params object[] args)
        {
            _proxy.FakeInvoke(nameof(ExecuteRule), id, serializableAppContext, args);
        }

        public void ExecuteSpecificRule(int? objCatTblNo, int? transTblNo, bool isUtrans, string id, IAppContext serializableAppContext, params object[] args)
        {
            _proxy.FakeInvoke(nameof(ExecuteSpecificRule), objCatTblNo, transTblNo, isUtrans, id, serializableAppContext, args);
        }
    }
}
