using System;
using System.Diagnostics;
using System.IO;
using CyroTix.Framework.Session;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Formatter;

namespace CyroTix.Server.Network.Lib.Message.Impl
{
    [DebuggerDisplay("TransportErrorMessage: {Id}/{SecurityUniqueId}/{IsDecoded}")]
    public sealed class TransportErrorMessage : TransportMessage
    {
        #region Members

        private readonly MemoryStream _payloadStream;
        private static readonly SimpleValueFormatter Formatter = new SimpleValueFormatter();

        #endregion

        #region Methods

        /// <summary>
        /// Received form: the fields stay unset until DecodeMessage.
        /// </summary>
        public TransportErrorMessage(Guid id, Guid securityUniqueId, MemoryStream payload, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            this._payloadStream = payload;
        }

        /// <summary>
        /// Locally built with an empty id; securityToken must not be null.
        /// </summary>
        public TransportErrorMessage(ErrorType type, string message, SecurityToken securityToken, Guid[] confirmList = null)
            : base(Guid.Empty, securityToken.Secret, confirmList)
        {
            this.ErrorType = type;
            this.Message = message;
        }

        #endregion

        #region Properties

        public ErrorType ErrorType { get; set; }
        public string Message { get; set; }

        #endregion

        #region Overrides of TransportMessage

        /// <summary>
        /// Gets the flag that determines wether the payload is decoded or not.
        /// The only reason why a message is undecoded is that the inner content
        /// should be send to another handler that unmarshals the content in a
        /// streamof xxl data.
        /// </summary>
        /// <value><c>true</c> if this instance is decoded; otherwise, <c>false</c>.</value>
        /// <inheritdoc/>
        public override bool IsDecoded
        {
            get { return _payloadStream == null; }
        }

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public override void DecodeMessage()
        {
            // The stream is not cleared here, so IsDecoded stays false after decoding. The read
            // order must match BuildPayload.
            this.ErrorType = (ErrorType)ByteHelper.UIntFromStream(this._payloadStream);
            this.Message = (string)Formatter.Deserialize(this._payloadStream);
        }

        /// <summary>
        /// Builds the payload.
        /// </summary>
        public override MemoryStream BuildPayload()
        {
            // Layout: the error type as a uint, then the message text through
            // SimpleValueFormatter.
            var result = new MemoryStream();
            ByteHelper.UIntToStream((uint)this.ErrorType, result);
            Formatter.Serialize(result, this.Message);
            return result;
        }

        #endregion
    }
}
