/*
 * Serializable root that holds the list of process log items.
 */
using System;
using System.Collections.Generic;

namespace CyroTix.Package.ProcessLog
{
    [Serializable]
    public class ProcessLog
    {
        public List<ProcessLogItem> Log { get; set; }
    }
}
