/*
 * Exception that carries an ApiCallResult and an integer message id alongside its message text.
 */
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    public class AbortDataRuleException : System.Exception
    {
        public readonly ApiCallResult Result;
        public readonly int MessageId;


        /// <summary>
        /// The message goes to the base Exception, and the result and id are stored unchanged.
        /// </summary>
        public AbortDataRuleException(ApiCallResult result, string message, int messageId)
            : base(message) 
        {
            Result = result;
            MessageId = messageId;
        }
    }
}
