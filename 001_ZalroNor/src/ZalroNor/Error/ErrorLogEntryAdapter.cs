/*
 * Base for log entries: it stamps LogTime with local time when the entry is created and leaves
 * Text for subclasses to set.
 */
using System;

namespace ZalroNor.Error
{
    [Serializable]
    public abstract class ErrorLogEntryAdapter : IErrorLogEntry
    {
        protected ErrorLogEntryAdapter()
        {
            LogTime = DateTime.Now;
        }

        #region IErrorLogEntry Members

        public string Text { get; set; }
        public virtual DateTime LogTime { get; set; }

        #endregion
    }
}
