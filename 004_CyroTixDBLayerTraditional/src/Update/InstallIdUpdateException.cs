/*
 * Exception thrown by InstallationInfo.CheckInstall when the stored data version or hash does not
 * match the running server; it carries its message and inner exception through runtime
 * serialization.
 */
#region Using directives

using System;
using System.Runtime.Serialization;
using CyroTix.MultiLang;

#endregion

namespace CyroTix.DBLayer.Traditional.Update
{
    [Serializable]
    public sealed class InstallIdUpdateException : Exception, ISerializable
    {
        #region Constructors

        public InstallIdUpdateException()
        {
        }

        /// <summary>
        /// The message passes through the T() extension before reaching the base constructor.
        /// </summary>
        public InstallIdUpdateException(string message)
            : base(message.T())
        {
        }

        #region ISerializable Members

        /// <summary>
        /// Reads the same "Message" and "InnerException" keys that GetObjectData writes; the two
        /// must stay in step.
        /// </summary>
        public InstallIdUpdateException(SerializationInfo info,
                                        StreamingContext context)
            : base(info.GetString("Message"),
                   (Exception)info.GetValue("InnerException", typeof(Exception)))
        {
        }

        void ISerializable.GetObjectData(SerializationInfo info,
                                         StreamingContext context)
        {
            info.AddValue("Message", Message);
            info.AddValue("InnerException", InnerException);
        }

        #endregion

        #endregion
    }
}
