/*
 * Log entry whose Text is just the given message string.
 */
using System;

namespace ZalroNor.Error.Impl
{
    [Serializable]
    public class MessageEntry : ErrorLogEntryAdapter
    {
        public MessageEntry(String txt)
        {
            this.Text = txt;

        }
    }

}
