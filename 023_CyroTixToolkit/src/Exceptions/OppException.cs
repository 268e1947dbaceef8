/*
 * Exception with a DoLangugageConvert flag, which the standard serialization constructor and
 * GetObjectData carry across serialization.
 */
using System;
using System.Runtime.Serialization;

namespace CyroTix.Toolkit.Exceptions
{
    [Serializable]
    public sealed class OppException : BaseException
    {
        public bool DoLangugageConvert { get; set; }

        /// <summary>
        /// Leaves DoLangugageConvert false.
        /// </summary>
        public OppException()
        { }

        public OppException(string s, bool doLangugageConvert = false)
            : base(s)
        {
            DoLangugageConvert = doLangugageConvert;
        }

        public OppException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the entry written by GetObjectData. If it is missing, SerializationInfo throws
            // a SerializationException.
            DoLangugageConvert = info.GetBoolean("DoLangugageConvert");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DoLangugageConvert", DoLangugageConvert);
            base.GetObjectData(info, context);
        }
    }
}
