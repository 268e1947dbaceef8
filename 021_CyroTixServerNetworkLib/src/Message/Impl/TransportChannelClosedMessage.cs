using System;
using System.Diagnostics;
using System.IO;

namespace CyroTix.Server.Network.Lib.Message.Impl
{
    /// <summary>
    /// Local marker for a closed channel. GetMessageType has no case for this class, so
    /// WriteToStream throws for it.
    /// </summary>
    [DebuggerDisplay("TransportCall: {Id}/{SecurityUniqueId}/{IsDecoded}")]
    public sealed class TransportChannelClosedMessage : TransportMessage
    {
        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportChannelClosedMessage"/> class.
        /// </summary>
        public TransportChannelClosedMessage()
            : base(Guid.Empty, Guid.Empty, null)
        {
        }

        #endregion

        #region Overrides of TransportMessage

        public override bool IsDecoded
        {
            get { return true; }
        }

        public override void DecodeMessage()
        {
            // nothing todo
        }

        /// <summary>
        /// Builds the payload.
        /// </summary>
        public override MemoryStream BuildPayload()
        {
            // the marker message is not initialized from an existing
            // stream, the porpuse is to mark the channel as junk
            return null;
        }

        #endregion
    }
}
