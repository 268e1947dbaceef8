/*
 * Frames transport messages on a stream: each frame is a 42-byte header, then one 16-byte GUID per
 * confirmation, then the payload. ReadFromStream parses a frame and hands the raw payload to
 * BuildTransportMessage, which picks the message class from the type code and leaves decoding to
 * the message itself. WriteToStream asks the message for its payload and writes the same layout,
 * with GetMessageType mapping the class back to a code. Two shared counters accumulate received
 * bytes and read time across threads through Interlocked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Message.Impl;

namespace CyroTix.Server.Network.Lib.Message
{
    /// <summary>
    /// Fabric class that creates transport messages
    /// </summary>
    public static class TransportMessageFactory
    {
        #region Members

        /// <summary>
        /// Running totals updated with Interlocked.Add. Read time is counted in Stopwatch ticks and
        /// covers reading the confirmations and the payload.
        /// </summary>
        public static long BytesRecv = 0;
        public static long WaitForObjectDeserialize = 0;
        #endregion

        #region Methods

        /// <summary>
        /// Reads the message from stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public static TransportMessage ReadFromStream(Stream stream)
        {
            // header::

            var header = ReadBytes(stream, 42);
            // A stream that ends before the full header arrives yields null instead of a message.
            if (header == null)
            {
                return null;
            }

            // Header layout: type ushort at 0, payload length at 2, message id at 6, security id
            // at 22, confirmation count at 38. Adding 2+4+16+16+4 gives the 42 bytes read above.
            var msgType = ByteHelper.UShortFromByteArray(header, 0);
            var length = ByteHelper.UIntFromByteArray(header, 2);
            var id = ByteHelper.GuidFromByteArray(header, 6);
            var secId = ByteHelper.GuidFromByteArray(header, 22);
            var confirmationHeaderCount = ByteHelper.UIntFromByteArray(header, 38);

            var w = new Stopwatch();
            w.Start();

            Guid[] confirmList = null;
            if (confirmationHeaderCount > 0)
            {
                var confirmations = new List<Guid>();
                for (uint i = 0; i < confirmationHeaderCount; i++)
                {
                    // Confirmation GUIDs sit between the header and the payload, so they must be
                    // consumed before the payload is read.
                    confirmations.Add(ByteHelper.GuidFromStream(stream));
                }
                confirmList = confirmations.ToArray();
            }

            var payload = ReadBytes(stream, length);

            Interlocked.Add(ref WaitForObjectDeserialize, w.ElapsedTicks);
            Interlocked.Add(ref BytesRecv, 38 + length);

            return BuildTransportMessage(msgType, length, id, secId, confirmList, payload);
        }

        /// <summary>
        /// Writes to stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="message">The message.</param>
        public static uint WriteToStream(Stream stream, TransportMessage message)
        {
            // The payload is built before anything is written, because its length goes into the
            // header.
            var payload = message.BuildPayload();

            // msg type
            ByteHelper.UShortToStream((ushort)GetMessageType(message), stream);
            // payload length
            ByteHelper.UIntToStream((uint)payload.Length, stream);
            ByteHelper.GuidToStream(message.Id, stream);
            ByteHelper.GuidToStream(message.SecurityUniqueId, stream);

            uint sizeOfConfirmations = 0;
            if (message.ConfirmList == null)
            {
                ByteHelper.UIntToStream(0, stream);
            }
            else
            {
                // Each GUID takes 16 bytes on the wire, and this value feeds only the returned
                // byte count.
                sizeOfConfirmations = (uint)message.ConfirmList.Length * 16;
                ByteHelper.UIntToStream((uint)message.ConfirmList.Length, stream);
                foreach (var confGuid in message.ConfirmList)
                {
                    ByteHelper.GuidToStream(confGuid, stream);
                }
            }

            // GetBuffer avoids copying the payload, and writing only Length bytes skips any unused
            // capacity beyond the data.
            stream.Write(payload.GetBuffer(), 0, (int)payload.Length);
            stream.Flush();
            // Example: a 100-byte payload with two confirmations reports 100 + 42 + 32 = 174 bytes
            // written.
            return (uint)payload.Length + 42 + sizeOfConfirmations;
        }

        /// <summary>
        /// Builds the transport message.
        /// </summary>
        /// <param name="msgType">Type of the MSG.</param>
        /// <param name="length">The length.</param>
        /// <param name="id">The id.</param>
        /// <param name="securityId">The security id.</param>
        /// <param name="payload">The payload.</param>
        /// <returns></returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public static TransportMessage BuildTransportMessage(ushort msgType, uint length, Guid id, Guid securityId, Guid[] confirmList, byte[] payload)
        {
            var type = (TransportMessageType)msgType;
            switch (type)
            {
                case TransportMessageType.Call:
                    var call = ByteHelper.UIntFromByteArray(payload, 0);
                    // A call payload starts with the 4-byte call code, which the message receives
                    // separately, along with a stream over the rest. For example, a 10-byte
                    // payload gives a 6-byte stream starting at offset 4.
                    return new TransportCallMessage(id, securityId, call, new MemoryStream(payload, 4, payload.Length - 4), confirmList);
                case TransportMessageType.Return:
                    return new TransportReturnMessage(id, securityId, new MemoryStream(payload, 0, payload.Length), confirmList);
                case TransportMessageType.Info:
                    return new TransportInfoMessage(id, securityId, new MemoryStream(payload, 0, payload.Length), confirmList);
                case TransportMessageType.Error:
                    return new TransportErrorMessage(id, securityId, new MemoryStream(payload, 0, payload.Length), confirmList);
                case TransportMessageType.Expired:
                    // The security id from the header is discarded, and Guid.Empty is used for
                    // expired-session messages.
                    return new TransportSessionExpiredMessage(id, Guid.Empty, new MemoryStream(payload, 0, payload.Length), confirmList);
                default:
                    throw new NotImplementedException("nin");
            }
        }

        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">unknown message type</exception>
        public static TransportMessageType GetMessageType(TransportMessage msg)
        {
            // Any subtype outside these five, such as TransportChannelClosedMessage, ends in
            // ArgumentException, so WriteToStream cannot frame it.
            if (msg is TransportCallMessage)
            {
                return TransportMessageType.Call;
            }

            if (msg is TransportReturnMessage)
            {
                return TransportMessageType.Return;
            }

            if (msg is TransportInfoMessage)
            {
                return TransportMessageType.Info;
            }

            if (msg is TransportErrorMessage)
            {
                return TransportMessageType.Error;
            }

            if (msg is TransportSessionExpiredMessage)
            {
                return TransportMessageType.Expired;
            }

            throw new ArgumentException("unknown message type: " + msg);
        }

        private static byte[] ReadBytes(Stream innerStream, uint count)
        {
            const int chunkSize = 81920;

            // Up to one chunk, the exact buffer is allocated up front and filled in a loop,
            // because Read may return fewer bytes than requested.
            if (count <= chunkSize)
            {
                var read = 0;
                var result = new byte[count];

                while (read < count)
                {
                    var count_ = innerStream.Read(result, read, (int)count - read);
                    if (count_ <= 0)
                    {
                        // If the stream ends before the count is reached, the partial data is
                        // discarded and null is returned.
                        return null;
                    }
                    read += count_;
                }

                return result;
            }

            // larger payloads grow with the data actually received
            var buffer = new byte[chunkSize];
            long total = 0;
            // Beyond one chunk, the result grows with the bytes actually received instead of
            // trusting the declared length for a single allocation. For example, 200000 bytes
            // arrive in reads of at most 81920, 81920 and 36160.
            using (var collected = new MemoryStream(chunkSize))
            {
                while (total < count)
                {
                    var toRead = (int)Math.Min(buffer.Length, count - total);
                    var count_ = innerStream.Read(buffer, 0, toRead);
                    if (count_ <= 0)
                    {
                        return null;
                    }
                    collected.Write(buffer, 0, count_);
                    total += count_;
                }

                return collected.ToArray();
            }
        }
        #endregion
    }
}
