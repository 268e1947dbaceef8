using System;
using System.IO;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Formatter;

namespace CyroTix.Server.Network.Lib.Message.Impl
{
    /// <summary>
    /// Tells the client its session has expired and carries a reason text.
    /// </summary>
    public sealed class TransportSessionExpiredMessage : TransportMessage
    {
        #region Members

        private MemoryStream _payload;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportSessionExpiredMessage" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="reason">The reason.</param>
        public TransportSessionExpiredMessage(Guid id, string reason, Guid[] confirmList = null)
            : base(id, Guid.Empty, confirmList)
        {
            this.Reason = reason;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportSessionExpiredMessage"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="securityUniqueId">The security unique id.</param>
        /// <param name="payloadMemoryStream">The payload.</param>
        public TransportSessionExpiredMessage(Guid id, Guid securityUniqueId, MemoryStream payloadMemoryStream, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            this._payload = payloadMemoryStream;
        }

        #endregion

        #region Properties

        public string Reason { get; set; }

        #endregion

        #region Overrides of TransportMessage

        /// <summary>
        /// Builds the payload.
        /// </summary>
        public override MemoryStream BuildPayload()
        {
            // The payload is only the reason string, which may be null.
            var result = new MemoryStream();
            ValueFormatterFactory.Write(result, this.Reason);
            return result;
        }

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
            get { return (_payload == null); }
        }

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public override void DecodeMessage()
        {
            try
            {
                // A null stream means the message is built locally or already decoded.
                if (this._payload == null)
                {
                    // already decoded
                    return;
                }

                this.Reason = (string)ValueFormatterFactory.Read(this._payload);
                // The length of the whole payload is recorded before the stream reference is
                // dropped.
                this.Size = this._payload.Length;
                this._payload = null;
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to decode TransportReturnMessage", LogCategories.None, true);
                throw;
            }
        }

        #endregion
    }
}
