using System;
using System.Diagnostics;
using CyroTix.Framework.Logging;

namespace CyroTix.AppStack.Util
{
    /// <summary>
    /// Times one rule run (<c>using (new RuleWatch(ruleId))</c>) and logs its duration in the debug category.
    /// </summary>
    public sealed class RuleWatch : IDisposable
    {
        private readonly string _ruleId;
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

        public RuleWatch(string ruleId)
        {
            _ruleId = ruleId;
        }

        /// <summary>
        /// Milliseconds since the rule started.
        /// </summary>
        public long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;

        public void Dispose()
        {
            _stopwatch.Stop();
            LogWrapper.Write("rule " + _ruleId + " took: " + _stopwatch.ElapsedMilliseconds + " ms", LogCategories.Debug);
        }
    }
}
