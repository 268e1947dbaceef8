/*
 * Serializable record of an exception: number, texts, stack trace, rule name and record
 * identifiers. Its InnerException chain of further SysError entries mirrors the exception's inner
 * exceptions.
 */
using System;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Toolkit.Exceptions
{
    [Serializable]
    public sealed class SysError
    {
        public int ErrorNumber { get; set; }

        public string ErrorString { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }

        public string RuleName { get; set; }

        public Guid RecordGuid { get; set; }

        public int? RecordTable { get; set; }

        public int? FId { get; set; }

        public SysError InnerException { get; set; }

        public SysError() { }

        /// <summary>
        /// When e is null only the given fields are set, and Message becomes errorString.
        /// </summary>
        public SysError(Exception e, int errorNumber, string errorString = "", string ruleName = "", Guid? recordGuid = null, int? fId = null, int? recordTable = null)
        {
            FId = fId;
            RecordTable = recordTable;
            ErrorNumber = errorNumber;
            ErrorString = errorString;
            RuleName = ruleName;
            RecordGuid = recordGuid ?? Guid.Empty;

            if (e == null)
            {
                Message = errorString;
            }
            else
            {
                Message = e.Message;
                // Without a rule name, the text from e.InnerExceptionMessage() is added to
                // ErrorString after a line break. The break is left out if ErrorString was empty.
                if (string.IsNullOrEmpty(ruleName))
                {
                    ErrorString += (!string.IsNullOrEmpty(ErrorString) ? "\r\n" : "") + e.InnerExceptionMessage();
                }
                else if (!(e is RuleException ruleException) || ruleException.MessageId != errorNumber)
                {
                    ErrorString += (!string.IsNullOrEmpty(ErrorString) ? "\r\n" : "") + e.InnerExceptionMessage();
                }
                StackTrace = e.StackTrace;
                var innerException = e.InnerException;
                var currentSysError = this;
                if (innerException != null)
                {
                    // This recurses with number 9002 and no rule name, so each nested exception
                    // becomes a SysError that gets its own inner-message text.
                    currentSysError.InnerException = new SysError(innerException, 9002);
                }
            }
        }

        /// <summary>
        /// Walks to the end of the chain and returns the last Message. For A→B→C it returns C's
        /// Message.
        /// </summary>
        public string GetInnerException()
        {
            var error = this;
            var innerMessage = error.Message;
            while (error.InnerException != null)
            {
                innerMessage = error.InnerException.Message;
                error = error.InnerException;
            }
            return innerMessage;
        }

        public int CompareTo(SysError other)
        {
            // Orders by ErrorNumber only.
            return ErrorNumber.CompareTo(other.ErrorNumber);
        }

        public override string ToString()
        {
            return Message;
        }
    }
}
