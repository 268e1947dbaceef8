/*
 * Exception for a failed rule. It carries the rule name, a message id, an optional set of SysError
 * entries and a CancelSaveOnly flag. All four go through custom serialization, and GetMessage
 * joins them into one localized text. The constructors set different parts: either a message id
 * with text, or a non-empty error array.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.Toolkit.Exceptions
{
    [Serializable]
    public class RuleException : BaseException
    {
        private int _messageId;
        private bool _cancelSaveOnly;
        private string _ruleName;

        public RuleException()
        { }

        public RuleException(string ruleName, int msgId, string msg)
            : base(msg)
        {
            RuleName = ruleName;
            MessageId = msgId;
        }

        /// <summary>
        /// The base message is the fixed text "RuleException". MessageId stays 0 unless it is set
        /// elsewhere.
        /// </summary>
        public RuleException(string ruleName, SysError[] errors)
            : base("RuleException")
        {
            RuleName = ruleName;
            // A null or empty array is rejected after the base constructor has run.
            if (errors == null || errors.Length == 0) throw new ArgumentException("errors darf nicht leer sein");
            Errors = errors;
        }

        public RuleException(string ruleName, int msgId, string msg, bool cancelSaveOnly)
            : base(msg)
        {
            RuleName = ruleName;
            MessageId = msgId;
            CancelSaveOnly = cancelSaveOnly;
        }

        /// <summary>
        /// The keys must match those written in GetObjectData.
        /// </summary>
        public RuleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            MessageId = info.GetInt32("msgId");
            RuleName = info.GetString("rulename");
            // Errors is null if no SysError[] was stored, for example after a constructor that
            // takes no errors.
            Errors = info.GetValue("errors", typeof(object[])) as SysError[];
            CancelSaveOnly = info.GetBoolean("cancelSaveOnly");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("msgId", MessageId);
            info.AddValue("rulename", RuleName);
            info.AddValue("errors", Errors);
            info.AddValue("cancelSaveOnly", CancelSaveOnly);
            base.GetObjectData(info, context);
        }

        public string RuleName
        {
            get { return _ruleName; }
            set { _ruleName = value; }
        }

        /// <summary>
        /// Get-only, so it is set only in the array and serialization constructors.
        /// </summary>
        public SysError[] Errors { get; }

        public int MessageId
        {
            get { return _messageId; }
            private set { _messageId = value; }
        }

        public bool CancelSaveOnly
        {
            get { return _cancelSaveOnly; }
            set { _cancelSaveOnly = value; }
        }

        public string GetMessage()
        {
            // The first segment uses this exception's MessageId and Message. Each segment passes
            // "\r" as its third argument.
            string msg = LangHelper.T("3161#Regelfehlernummer {0}, Meldung {1}. {2}", MessageId, Message, "\r");
            if (Errors != null)
            {
                // Adds one more segment for each non-null error. With two errors the text has
                // three segments.
                foreach (SysError error in Errors)
                {
                    if (error != null)
                    {
                        // Uses the error number in invariant culture and the Message of the
                        // innermost SysError in its chain.
                        msg += LangHelper.T("3161#Regelfehlernummer {0}, Meldung {1}. {2}", error.ErrorNumber.ToString(CultureInfo.InvariantCulture), error.GetInnerException(), "\r");
                    }
                }
            }
            return msg;
        }
    }
}
