using System;
using System.Threading;

namespace CyroTix.Process.Lib.Util {
    public sealed class RuleWaitHandle {
        private bool _finished;
        private string _ruleId;
        private readonly DateTime _executeStarted;
        private readonly AutoResetEvent _executionWaitHandle = new AutoResetEvent(false);
        
        public RuleWaitHandle(string ruleId) {
            _ruleId = ruleId;
            _executeStarted = DateTime.Now;
        } 

        /// <summary>Waits for the rule to finish executing</summary>
        /// <param name="timeOut">time to wait, or negative for no timeOut</param>
        /// <returns>True, if the rule finished executing. False otherwise.</returns> 
        public bool WaitOne(int timeOut) {
            // Once finished, later waits return at once without touching the event, which resets
            // itself after releasing one waiter.
            if (_finished) {
                return true;
            }

            // A negative timeout waits without limit; a timeout that runs out leaves the state
            // unfinished, so a later call can wait again.
            bool retVal = _executionWaitHandle.WaitOne(timeOut);
            if (retVal) {
                // Pass the signal on so any other waiter is released as well.
                _executionWaitHandle.Set();
            }
            _finished = retVal;
            return retVal;
        }

        public void Set() {
            // The flag is set before signalling, so a waiter that checks IsFinished after waking
            // sees true.
            _finished = true;
            _executionWaitHandle.Set();
        }

        public object Result { get; set; }

        public bool IsFinished { get { return _finished; } }

        public DateTime ExecutionStarted { get { return _executeStarted; } }
        public string RuleName { get { return _ruleId; } }

    }
}
