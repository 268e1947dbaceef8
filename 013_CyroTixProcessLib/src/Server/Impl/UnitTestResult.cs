/*
 * Serializable record of one server unit test run: outcome text, message and duration.
 */
using System;

namespace CyroTix.Process.Lib.Server.Impl
{
    [Serializable]
    public class UnitTestResult
    {
        public string Success;

        public string Message;

        public long Duration;
    }
}
