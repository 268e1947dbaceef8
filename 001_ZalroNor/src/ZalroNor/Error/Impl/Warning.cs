/*
 * Log entry whose Text is the warning message and whose time comes from the base class.
 */
using System;
using CyroTix.Framework.Session;

namespace ZalroNor.Error.Impl
{
    [Serializable]
    public class Warning : ErrorLogEntryAdapter
    {
        public Warning(int packageId, string ruleId, string warningMsg)
        {
            Text = warningMsg;

        }
    }
}
