using CyroTix.Toolkit.Extension;
using System;
using System.Runtime.Serialization;

namespace CyroTix.Package.Helper
{
    /// <summary>
    /// Represents errors that occur during a package import.
    /// </summary>
    public class PackageException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PackageException"/> class.
        /// </summary>
        /// <param name="packageId">Package ID that caused the exception.</param>
        /// <param name="message">Exception message.</param>
        /// <param name="isUpdate">Indicates whether the package import was an update or not.</param>
        public PackageException(
            int packageId,
            string message,
            bool isUpdate,
            PackageLogState logState) {
            // No constructor passes a message to the base class, so the failure text is read from
            // ExceptionMessage, not Message.
            PackageId = packageId;
            ExceptionMessage = message;
            IsUpdate = isUpdate;
            LogState = logState;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageException"/> class.
        /// </summary>
        /// <param name="packageId">Package ID that caused the exception.</param>
        /// <param name="exception">Internal exception.</param>
        /// <param name="message">Additional message that will be combined with the exception message.</param>
        /// <param name="isUpdate">Indicates whether the package import was an update or not.</param>
        public PackageException(
            int packageId,
            Exception exception,
            string message,
            bool isUpdate,
            PackageLogState logState) {
            // A null message counts as empty in string concatenation, so the text then starts with
            // the line break. The line break always separates the caller's message from the text
            // taken from the exception.
            ExceptionMessage = message + "\r\n" + exception.InnerExceptionMessage();
            PackageId = packageId;
            IsUpdate = isUpdate;
            LogState = logState;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageException"/> class.
        /// </summary>
        /// <param name="packageId">Package ID that caused the exception.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="isUpdate">Indicates whether the package import was an update or not.</param>
        public PackageException(
            int packageId,
            Exception exception,
            bool isUpdate,
            PackageLogState logState) {
            PackageId = packageId;
            IsUpdate = isUpdate;
            // Unlike the overload with a message, the text here comes only from the exception,
            // with no caller-supplied prefix.
            ExceptionMessage = exception.InnerExceptionMessage();
            LogState = logState;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PackageException"/> class.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo
        /// object that holds the serialized object data.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext
        /// structure that contains contextual information about the source or destination.</param>
        public PackageException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public int PackageId { get; set; }

        public string ExceptionMessage { get; set; }

        public bool IsUpdate { get; set; }

        public PackageLogState LogState { get; set; }

        /// <summary>
        /// No constructor sets this, so it stays false unless a caller assigns it after
        /// construction.
        /// </summary>
        public bool IsCriticalError { get; set; }

    }
}
