using System;
using System.Collections.Generic;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables
{
    /// <summary>
    /// Used to transport exceptions between client and server.
    /// UI User Messages are send as this class too, but are transported in these cases as 2 different
    /// strings. So you Could handle them separately too.
    /// </summary>
    [Serializable] public class ExceptionTransport
    {
        /// <summary>
        /// The exception travels with a separate message string, so a UI user message can be
        /// handled apart from the exception.
        /// </summary>
        private readonly KeyValuePair<Exception, string> _exWithMessage;

        public ExceptionTransport(KeyValuePair<Exception, string> exWithMessage)
        {
            _exWithMessage = exWithMessage;
        }
    }
}
