/*
 * Exception whose message is the given text passed through T(), while Lang keeps the unchanged
 * text and is carried through serialization under "Lang".
 */
using System;
using System.Runtime.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [Serializable]
    public sealed class ChangeRangeException : Exception
    {
        /// <summary>
        /// Used by the formatter; it reads back the "Lang" value that GetObjectData adds.
        /// </summary>
        public ChangeRangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Lang = info.GetString("Lang");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Lang", Lang);
        }

        public ChangeRangeException(string msg)
            : base(msg.T())
        {
            Lang = msg;
        }

        public string Lang { get; set; }
    }
}
