/*
 * Turns an exception into a message for display, or null when there is none to show. A
 * WebException's own message comes first. Otherwise an inner exception's message wins. Otherwise a
 * fixed list of known exception types gives its own message.
 */
namespace CyroTix.Mobile.Helper
{
    using System;
    using System.Net;

    using CyroTix.Framework.Extensions;
    using CyroTix.Toolkit.Exceptions;

    /// <summary>
    /// ExceptionHelper.
    /// </summary>
    public static class ExceptionHelper
    {
        #region Methods

        /// <summary>
        /// Gets the display message.
        /// </summary>
        /// <param name="ex">Exception.</param>
        public static string GetDisplayMessage(this Exception ex)
        {
            // A WebException is checked before the inner exception, so its own message is used
            // even when it wraps another exception.
            if (ex is WebException)
            {
                return ex.Message.TrimMessage();
            }

            var inner = ex.InnerException;
            if (inner != null)
            {
                // The inner message is returned as it is, without TrimMessage.
                return inner.Message;
            }

            if (ex is InstallIdException || ex is AlreadyLoggedInException || ex is LockingException || ex is Server.DbLayer.Api.Lib.AppCommunication.ChangeRangeException || ex is ArgumentNullException || ex is ArgumentException || ex is Server.Network.Lib.IncompatibleVersionException)
            {
                return ex.Message.TrimMessage();
            }

            // Null tells the caller that this exception type has no message for the user.
            return null;
        }

        /// <summary>
        /// Trims the message.
        /// </summary>
        /// <param name="inStr">The in string.</param>
        private static string TrimMessage(this string inStr)
        {
            // Only this exact sentence followed by two CRLF pairs is removed, and the rest of the
            // message stays.
            return inStr.Replace("An error occurred while sending the request. The text associated with this error code could not be found." + "\r\n" + "\r\n", string.Empty);
        }

        #endregion
    }
}
