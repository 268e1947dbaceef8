/*
 * A serializable exception with an optional message, plus the constructor that serialization uses
 * to rebuild it from stored data.
 */
using System.Runtime.Serialization;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    [System.Serializable]
    public class MetaInformationException : System.Exception, ISerializable
    {
        /// <summary>
        /// Passing null leaves the message unset, so Exception supplies its default text.
        /// </summary>
        public MetaInformationException() : base(null)
        {
        }

        public MetaInformationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public MetaInformationException(string message) : base(message)
        {
        }
    }
}
