using System;
using System.IO;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Formatter;

namespace CyroTix.Server.Network.Lib.Message.Impl
{
    /// <summary>
    /// Reply carrying an exception or a return value, plus an optional context payload.
    /// </summary>
    public sealed class TransportReturnMessage : TransportMessage
    {
        #region Members

        private MemoryStream _payload;
        private Tuple<Exception, object> _decodedPayload;

        #endregion

        #region Methods

        public TransportReturnMessage(Guid id, Guid securityUniqueId, MemoryStream payload, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            this._payload = payload;
        }

        public TransportReturnMessage(Guid id, Guid securityUniqueId, Exception ex, object returnValue = null, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            this._decodedPayload = new Tuple<Exception, object>(ex, returnValue);
        }

        #endregion

        #region Properties

        /// <summary>
        /// For a received message these throw until DecodeMessage has run.
        /// </summary>
        public Exception Exception
        {
            get { return this._decodedPayload.Item1; }
        }

        public object ReturnValue
        {
            get { return this._decodedPayload.Item2; }
        }

        #endregion

        #region Overrides of TransportMessage

        /// <summary>
        /// Serializes the attached return content.
        /// </summary>
        public override MemoryStream BuildPayload()
        {
            // Layout: flag byte (1 means a context payload follows), the exception (may be null),
            // then the return value. DecodeMessage must read in the same order.
            MemoryStream result = new MemoryStream();

            if (this.ContextPayload != null)
            {
                result.WriteByte(1);
                ValueFormatterFactory.Write(result, this.ContextPayload);
            }
            else
            {
                result.WriteByte(0);
            }

            ValueFormatterFactory.Write(result, this._decodedPayload.Item1);
            ValueFormatterFactory.Write(result, this._decodedPayload.Item2);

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
                if (this._payload == null)
                {
                    // already decoded
                    return;
                }

                // C# evaluates the tuple arguments left to right, so the exception is read before
                // the return value. A non-exception value in that slot becomes null.
                if (this._payload.ReadByte() == 1)
                {
                    this.ContextPayload = ValueFormatterFactory.Read(this._payload) as ContextPayload;
                }

                // THIS MUST BE DONE BEFORE PAYLOAD GETS INVALID
                this._decodedPayload = new Tuple<Exception, object>((ValueFormatterFactory.Read(this._payload)) as Exception, ValueFormatterFactory.Read(this._payload));
                // The length of the whole payload, including the flag byte, is recorded before the
                // stream reference is dropped.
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
