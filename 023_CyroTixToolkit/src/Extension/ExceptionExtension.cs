using System;
using System.Text;

namespace CyroTix.Toolkit.Extension
{
    public static class ExceptionExtension
    {
        /// <summary>
        /// Walks the InnerException chain from outer to inner, writing one message per line. With
        /// showType, each entry also gets its type name and a blank separator line.
        /// </summary>
        public static string RecurseException(this Exception exception, bool showType = false)
        {
            var summary = new StringBuilder();
            var currentException = exception;
            while (currentException != null)
            {
                if (showType)
                {
                    summary.AppendLine(currentException.GetType().Name);
                }
                summary.AppendLine(currentException.Message);
                if (showType)
                {
                    summary.AppendLine();
                }
                currentException = currentException.InnerException;
            }

            return summary.ToString();
        }

        public static string InnerExceptionMessage(this Exception exception, Type? type = null)
        {
            // Throws NullReferenceException when GetInnerException returns null, that is when the
            // innermost exception does not match type.
            return GetInnerException(exception, type).Message;
        }

        /// <summary>
        /// Returns the innermost exception in the chain, but only if it is of the given type or
        /// derives from it; a type mismatch gives null, and intermediate exceptions are never
        /// returned.
        /// </summary>
        public static Exception? GetInnerException(this Exception exception, Type? type = null)
        {
            if (exception.InnerException == null)
            {
                if (type == null || exception.GetType().IsSubclassOf(type) || exception.GetType() == type)
                {
                    return exception;
                }
            }
            var inner = exception.InnerException;
            return inner == null ? null : GetInnerException(inner, type);

        }
    }
}
