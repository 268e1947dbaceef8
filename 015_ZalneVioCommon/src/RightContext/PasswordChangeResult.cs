using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;

namespace ZalneVio.Common.RightContext
{
    /// <summary>
    /// Result of a password change.
    /// </summary>
    [LanronoSerializable]
    public class PasswordChangeResult
    {
        /// <summary>
        /// A parameterless constructor, which serializers that set the private setters can use.
        /// </summary>
        public PasswordChangeResult()
        {
        }

        /// <summary>
        /// Session holds the token handed back to the caller after the change; Message carries the
        /// result text.
        /// </summary>
        public PasswordChangeResult(string message, SecurityToken token)
        {
            Message = message;
            Session = token;
        }

        /// <summary>
        /// Security token after the password change.
        /// </summary>
        public SecurityToken Session { get; private set; }

        /// <summary>
        /// Result message of password change.
        /// </summary>
        public string Message { get; private set; }
    }
}
