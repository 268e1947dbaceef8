using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyroTix.Framework.Serialization;

namespace CyroTix.Server.Network.Lib.Message
{
    /// <summary>
    /// transport message
    /// </summary>
    public abstract class TransportMessage
    {
        #region Members

        /// <summary>
        /// Stays 0 until a decoder sets it. It is excluded from serialization.
        /// </summary>
        [LanronoNonSerialized]
        public long Size = 0;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportMessage" /> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="securityUniqueId">The security unique id.</param>
        protected TransportMessage(Guid id, Guid securityUniqueId, Guid[] confirmList)
        {
            // These fields form the wire header; each subclass owns its payload format.
            this.Id = id;
            this.SecurityUniqueId = securityUniqueId;
            this.ConfirmList = confirmList;
        }

        /// <summary>
        /// Builds the payload.
        /// </summary>
        public abstract MemoryStream BuildPayload();

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public abstract void DecodeMessage();

        /// <summary>
        /// Gets the flag that determines wether the payload is decoded or not.
        /// The only reason why a message is undecoded is that the inner content
        /// should be send to another handler that unmarshals the content in a
        /// streamof xxl data.
        /// </summary>
        /// <value><c>true</c> if this instance is decoded; otherwise, <c>false</c>.</value>
        public abstract bool IsDecoded { get; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public Guid Id { get; protected set; }

        /// <summary>
        /// Gets the security unique id.
        /// </summary>
        /// <value>
        /// The security unique id.
        /// </value>
        public Guid SecurityUniqueId { get; protected set; }

        public Guid[] ConfirmList { get; protected set; }
        public ContextPayload ContextPayload { get; set; }

        /// <summary>
        /// Creates the payload on first use, so later calls return the same instance.
        /// </summary>
        public ContextPayload GetOrCreatePayload()
        {
            return this.ContextPayload ?? (this.ContextPayload = new ContextPayload());
        }

        /// <summary>
        /// A null or empty input changes nothing. The first array is kept by reference, not copied.
        /// Later ones are appended into a new array and duplicates are kept: [a] plus [b, a] gives
        /// [a, b, a].
        /// </summary>
        public void AddConfirmations(Guid[] confirmMessages)
        {
            if (confirmMessages == null || confirmMessages.Length == 0)
            {
                return;
            }

            if (this.ConfirmList == null)
            {
                this.ConfirmList = confirmMessages;
            }
            else
            {
                var list = new List<Guid>(this.ConfirmList);
                list.AddRange(confirmMessages);
                this.ConfirmList = list.ToArray();
            }
        }
        #endregion
    }
}
