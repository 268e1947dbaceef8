using System;
using System.Collections.Generic;

namespace CyroTix.Process.Lib.Util
{
    /// <summary>
    /// Break and continue state of the loops a rule runs: every loop pushes its own context
    /// before iterating and pops it when done, and the Break/Continue functions set the flag of
    /// the innermost one. The stack belongs to the running thread.
    /// </summary>
    public class LoopControlContext
    {
        [ThreadStatic]
        private static Stack<LoopControlContext> _contexts;

        private static Stack<LoopControlContext> Contexts => _contexts ??= new Stack<LoopControlContext>();

        /// <summary>
        /// Set by Break: the loop stops after the current element.
        /// </summary>
        public bool BreakFlag { get; set; }

        /// <summary>
        /// Set by Continue: the loop skips the rest of the current element; the loop resets it.
        /// </summary>
        public bool ContinueFlag { get; set; }

        /// <summary>
        /// The innermost loop's context of this thread; null outside any loop.
        /// </summary>
        public static LoopControlContext CurrentForContext => Contexts.Count > 0 ? Contexts.Peek() : null;

        /// <summary>
        /// Pushes a new context for a loop that starts now and returns it.
        /// </summary>
        public static LoopControlContext CreateLoopContext()
        {
            var context = new LoopControlContext();
            Contexts.Push(context);
            return context;
        }

        /// <summary>
        /// Removes the innermost context when its loop ends; does nothing outside any loop.
        /// </summary>
        public static void PopLoopContext()
        {
            if (Contexts.Count > 0)
                Contexts.Pop();
        }
    }
}
