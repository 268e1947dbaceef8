/*
 * Exception that wraps an inner exception and carries the package id, rule id and server-side flag
 * of a failing rule. It has its own binary serialization of those fields plus Time and InstallId.
 */
using System;
using System.Runtime.Serialization;
using CyroTix.Framework.Session;

namespace ZalroNor.Error
{
    [Serializable]
    public sealed class AppRuntimeException : Exception
    {
        /// <summary>
        /// The message is always "appruntime exception", so the detail lives only in the properties
        /// and the inner exception.
        /// </summary>
        public AppRuntimeException(Exception inner, int packageId, string ruleId, bool isServerSide)
            : base("appruntime exception", inner)
        {
            PackageId = packageId;
            RuleId = ruleId;
            IsServerSide = isServerSide;
        }

        /// <summary>
        /// Reads the same five keys that GetObjectData writes. If a key is renamed on one side
        /// only, GetString and the other getters throw SerializationException during
        /// deserialization.
        /// </summary>
        public AppRuntimeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            RuleId = info.GetString("RuleId");
            IsServerSide = info.GetBoolean("IsServerSide");
            Time = info.GetDateTime("Time");
            PackageId = info.GetInt32("PackageId");
            InstallId = info.GetString("InstallId");
        }

        public string RuleId { get; private set; }
        public bool IsServerSide { get; private set; }
        public DateTime Time { get; private set; }
        public string InstallId { get; private set; }

        public int PackageId { get; private set; }

        #region ISerializable Members

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("RuleId", RuleId);
            info.AddValue("IsServerSide", IsServerSide);
            info.AddValue("Time", Time);
            info.AddValue("PackageId", PackageId);
            info.AddValue("InstallId", InstallId);

            // SetType records AppRuntimeException as the type to rebuild, so deserialization calls
            // the serialization constructor above.
            info.SetType(typeof(AppRuntimeException));
        }

        #endregion
    }
}
