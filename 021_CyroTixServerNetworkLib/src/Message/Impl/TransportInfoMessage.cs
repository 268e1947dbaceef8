/*
 * Carries a peer's process name, process id and machine name, either as a raw stream read off the
 * wire or as already decoded values. DecodeMessage and BuildPayload convert between the two.
 * Static helpers run a separate connection handshake: SerializeInit writes a fixed marker followed
 * by the four parts of the product version, and ReadInit reads them back and throws unless both
 * the marker and the full version equal the local ones.
 */
using System;
using System.IO;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Formatter;

namespace CyroTix.Server.Network.Lib.Message.Impl
{
    public sealed class TransportInfoMessage : TransportMessage
    {
        #region Members

        /// <summary>
        /// Non-null means the message is still undecoded. DecodeMessage clears it once the values
        /// are read.
        /// </summary>
        private MemoryStream _payload = null;
        /// <summary>
        /// Filled by the value constructors or by DecodeMessage. The three properties read from it,
        /// so on a stream-built message they need DecodeMessage first.
        /// </summary>
        private Tuple<string, uint, string> _decodedPayload;
        private static readonly SimpleValueFormatter Formatter = new SimpleValueFormatter();

        /// <summary>
        /// First value of the handshake. A reader that finds any other value reports a mismatch.
        /// </summary>
        public const uint InfoMessageId = 0xFF00DD;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportInfoMessage"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="securityUniqueId">The security unique id.</param>
        /// <param name="payload">The payload.</param>
        public TransportInfoMessage(Guid id, Guid securityUniqueId, MemoryStream payload, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            this._payload = payload;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransportInfoMessage"/> class.
        /// </summary>
        /// <param name="processName">The process name.</param>
        /// <param name="processId">The process id.</param>
        /// <param name="machineName">The machine name.</param>
        public TransportInfoMessage(string processName, int processId, string machineName, Guid[] confirmList = null)
            : base(Guid.NewGuid(), Guid.Empty, confirmList)
        {
            // The int process id is cast to uint, so a negative value wraps; for example, -1
            // becomes 4294967295.
            this._decodedPayload = new Tuple<string, uint, string>(processName, (uint)processId, machineName);
        }

        public TransportInfoMessage(Guid id, Guid securityUniqueId, string processName, int processId, string machineName, Guid[] confirmList = null)
            : base(id, securityUniqueId, confirmList)
        {
            this._decodedPayload = new Tuple<string, uint, string>(processName, (uint)processId, machineName);
        }
        #endregion

        #region Properties
        public string ProcessName
        {
            get { return this._decodedPayload.Item1; }
        }

        public uint ProcessId
        {
            get { return this._decodedPayload.Item2; }
        }

        public string MachineName
        {
            get { return this._decodedPayload.Item3; }
        }

        #endregion

        #region Overrides of MessageEnvelope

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
            get { return this._payload == null; }
        }

        /// <summary>
        /// Decodes the message.
        /// </summary>
        public override void DecodeMessage()
        {
            if (this._payload == null)
            {
                // already decoded
                return;
            }

            // Fields are read in the same order BuildPayload writes them (name, id, machine).
            // Changing one order without the other misreads the stream.
            var processName = (string)Formatter.Deserialize(this._payload);
            var processId = (uint)Formatter.Deserialize(this._payload);
            var machineName = (string)Formatter.Deserialize(this._payload);

            this._decodedPayload = new Tuple<string, uint, string>(processName, processId, machineName);
            // Dropping the stream flips IsDecoded to true and makes a second call return early.
            this._payload = null;
        }

        /// <summary>
        /// Builds the payload.
        /// </summary>
        /// <returns></returns>
        public override MemoryStream BuildPayload()
        {
            var result = new MemoryStream();

            Formatter.Serialize(result, this.ProcessName);
            Formatter.Serialize(result, this.ProcessId);
            Formatter.Serialize(result, this.MachineName);

            return result;
        }
        #endregion

        #region static Methods

        public static void SendInit(System.IO.Stream targetStream)
        {
            SerializeInit(targetStream);
            // Flushing pushes the handshake out at once rather than leaving it in a buffered
            // stream.
            targetStream.Flush();
        }

        public static void SerializeInit(System.IO.Stream targetStream)
        {
            // Each part is written as an unsigned value, in the order DeserialieInit reads them
            // back.
            SimpleValueFormatter.SerializeUInt(InfoMessageId, targetStream);
            var version = VersionUtil.GetProductVersion();
            SimpleValueFormatter.SerializeUInt((uint)version.Major, targetStream);
            SimpleValueFormatter.SerializeUInt((uint)version.Minor, targetStream);
            SimpleValueFormatter.SerializeUInt((uint)version.Build, targetStream);
            SimpleValueFormatter.SerializeUInt((uint)version.Revision, targetStream);
        }

        public static Tuple<uint, Version> DeserialieInit(System.IO.Stream inputStream)
        {
            uint version = SimpleValueFormatter.DeserializeUInt(inputStream);
            if (version != InfoMessageId)
            {
                // On a wrong marker the remaining version parts are not read and the version is
                // null, leaving the stream just past the marker.
                return new Tuple<uint, Version>(version, null);
            }

            uint major = SimpleValueFormatter.DeserializeUInt(inputStream);
            uint minor = SimpleValueFormatter.DeserializeUInt(inputStream);
            uint build = SimpleValueFormatter.DeserializeUInt(inputStream);
            uint revision = SimpleValueFormatter.DeserializeUInt(inputStream);

            return new Tuple<uint, Version>(version, new Version((int)major, (int)minor, (int)build, (int)revision));
        }

        public static void ReadInit(System.IO.Stream inputStream)
        {
            var version = DeserialieInit(inputStream);
            if (version.Item1 != InfoMessageId)
            {
                throw new ArgumentException("communication protocol version doesn't match due wrong server/client version");
            }

            // Version equality covers major, minor, build and revision, so peers that differ only
            // in revision are rejected too.
            if (VersionUtil.GetProductVersion() != version.Item2)
            {
                throw new ArgumentException("server version (" + VersionUtil.GetProductVersion() + ") doesn't match client version (" + version.Item2 + ")");
            }
        }
        #endregion
    }
}
