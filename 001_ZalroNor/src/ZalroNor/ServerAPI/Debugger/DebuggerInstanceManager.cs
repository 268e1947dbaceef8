namespace ZalroNor.ServerAPI.Debugger
{
	/// <summary>
	/// manages the links to the debugger gui instances 
	/// </summary>
    public static class DebuggerInstanceManager
    {
        /// <summary>
        /// holds at most one controller; adding another replaces the current one.
        /// </summary>
        static IDebugController _debugger;

        public static IDebugController Instance()
        {
            // returns null until AddDebugger is called or after ClearDebugger.
            return _debugger;
        }

        public static void AddDebugger(IDebugController debugger)
        {
            _debugger = debugger;
        }

        public static void ClearDebugger()
        {
            _debugger = null;
        }
    }
}
