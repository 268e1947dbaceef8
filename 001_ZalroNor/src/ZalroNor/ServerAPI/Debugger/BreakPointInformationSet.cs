using ZalroNor.Context;
namespace ZalroNor.ServerAPI.Debugger
{
    using System;

    using ZalroNor.Debugger;

    /// <summary>
	/// implements a wrapper having all breakpoint infos inside, that
	/// needs to be send accross appdomains using .net remoting
	/// </summary>
	[Serializable]
    public class BreakPointInformationSet
	{
        /// <summary>
        /// all values are fixed at construction; only CallHistory can be set afterwards.
        /// </summary>
        public BreakPointInformationSet(string ruleId, int brickId, IAppContext env, object watchedParameter, Type watchedParameterType, string processName, string threadDebugger)
        {
            RuleId = ruleId;
            BrickId = brickId;
            Env = env;
            WatchedParameter = watchedParameter;
            WatchedParameterType = watchedParameterType;
            ProcessName = processName;
            ThreadDebugger = threadDebugger;
        }

        public string RuleId { get; private set; }
        public int BrickId { get; private set; }
        /// <summary>
        /// carried across appdomains together with the whole set, so the context must be
        /// serializable too.
        /// </summary>
        public IAppContext Env { get; private set; }
        /// <summary>
        /// the watched value is typed as object; WatchedParameterType records its type beside it.
        /// </summary>
        public object WatchedParameter { get; private set; }
        public Type WatchedParameterType { get; private set; }
        public string ProcessName { get; private set; }
        public string ThreadDebugger { get; private set; }

        /// <summary>
        /// backtrace of this current call (with initial root at the beginning of the list)
        /// </summary>
        public CallHistory CallHistory { get; set; }
    }
}
