/*
 * Tests the transport messages and the HTTP channel. Messages are written with
 * TransportMessageFactory.WriteToStream and read back with ReadFromStream; each test decodes a
 * read message with DecodeMessage before reading its fields. The HTTP tests serve requests with an
 * HttpListener on a free loopback port through Serve, which checks that each request is a POST to
 * /Rest/System/Invoke and passes its body to a handler. A request carries the init header, the
 * channel's 16-byte id and a message; a reply carries the init header and a message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;
using CyroTix.Server.Network.Lib.Util;
using Xunit;

namespace CyroTix.Tests.Part021
{
    public class TransportTests
    {
        [Fact]
        public void CallMessageRoundTripThroughFactory()
        {
            var secId = Guid.NewGuid();
            // Call code 0x00020003 with a string, an int, a double array and a null, so that each
            // kind must survive the round trip.
            var sent = new TransportCallMessage(Guid.NewGuid(), secId, null, 0x00020003u, new object[] { "abc", 42, new[] { 1.5, 2.5 }, null });
            var ms = new MemoryStream();
            TransportMessageFactory.WriteToStream(ms, sent);
            ms.Position = 0;

            // A message read from the stream is not decoded yet, so its fields are read only after
            // DecodeMessage.
            var read = Assert.IsType<TransportCallMessage>(TransportMessageFactory.ReadFromStream(ms));
            Assert.False(read.IsDecoded);
            read.DecodeMessage();

            Assert.Equal(sent.Id, read.Id);
            Assert.Equal(secId, read.SecurityUniqueId);
            Assert.Equal(0x00020003u, read.Call);
            Assert.Equal("abc", read.Arguments[0]);
            Assert.Equal(42, read.Arguments[1]);
            Assert.Equal(new[] { 1.5, 2.5 }, read.Arguments[2]);
            Assert.Null(read.Arguments[3]);
        }

        [Fact]
        public void UndecodedCallMessageCannotBeSent()
        {
            // This constructor takes the payload as a stream and leaves the message undecoded, so
            // the factory refuses to write it.
            var undecoded = new TransportCallMessage(Guid.NewGuid(), Guid.Empty, 1u, new MemoryStream(new byte[] { 0, 0, 0, 0, 0 }));
            Assert.Throws<InvalidOperationException>(() => TransportMessageFactory.WriteToStream(new MemoryStream(), undecoded));
        }

        [Fact]
        public void ReturnMessageCarriesExceptionAndConfirmations()
        {
            var confirm = new[] { Guid.NewGuid() };
            // A return message carrying an exception and a list of confirmed ids; both must arrive
            // intact after decoding.
            var sent = new TransportReturnMessage(Guid.NewGuid(), Guid.NewGuid(), new InvalidOperationException("kaputt"), null, confirm);
            var ms = new MemoryStream();
            TransportMessageFactory.WriteToStream(ms, sent);
            ms.Position = 0;

            var read = Assert.IsType<TransportReturnMessage>(TransportMessageFactory.ReadFromStream(ms));
            read.DecodeMessage();
            Assert.Equal(confirm, read.ConfirmList);
            Assert.IsType<InvalidOperationException>(read.Exception);
            Assert.Equal("kaputt", read.Exception.Message);
        }

        [Fact]
        public void InitHeaderRoundTrip()
        {
            var ms = new MemoryStream();
            TransportInfoMessage.SerializeInit(ms);
            ms.Position = 0;
            var init = TransportInfoMessage.DeserialieInit(ms);
            // The init header holds the info-message id and the product version, and both are read
            // back.
            Assert.Equal(TransportInfoMessage.InfoMessageId, init.Item1);
            Assert.Equal(VersionUtil.GetProductVersion(), init.Item2);
        }

        [Fact]
        public void TruncatedStreamGivesNoMessage()
        {
            // Ten zero bytes are taken as a truncated message, so ReadFromStream gives null
            // instead of a message.
            Assert.Null(TransportMessageFactory.ReadFromStream(new MemoryStream(new byte[10])));
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped again so that the
            // HttpListener can use that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Serves the given number of requests on /Rest/System/Invoke with the given handler (request body, response).
        /// </summary>
        private static (HttpListener, Task, string) Serve(Action<Stream, HttpListenerResponse> handler, int requests = 1)
        {
            var port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/Rest/System/");
            listener.Start();
            // The serving loop runs on a pool thread and ends after the given number of requests;
            // a failed assert inside it faults the returned task.
            var task = Task.Run(async () =>
            {
                for (var i = 0; i < requests; i++)
                {
                    var ctx = await listener.GetContextAsync();
                    Assert.Equal("/Rest/System/Invoke", ctx.Request.Url.AbsolutePath);
                    Assert.Equal("POST", ctx.Request.HttpMethod);
                    handler(ctx.Request.InputStream, ctx.Response);
                    // Closing the response sends it to the channel.
                    ctx.Response.Close();
                }
            });
            // The third item is the host and port without a scheme, as the channel's constructor
            // takes them.
            return (listener, task, "localhost:" + port);
        }

        [Fact]
        public void HttpChannelPostsCallAndReadsReturn()
        {
            Guid seenChannel = Guid.Empty;
            // The handler reads the request in the order the channel writes it and replies with
            // the sum of the call's two int arguments.
            var (listener, task, server) = Serve((body, response) =>
            {
                TransportInfoMessage.ReadInit(body);
                var idBytes = new byte[16];
                body.ReadExactly(idBytes, 0, 16);
                seenChannel = new Guid(idBytes);
                var call = (TransportCallMessage)TransportMessageFactory.ReadFromStream(body);
                call.DecodeMessage();
                var ret = new TransportReturnMessage(call.Id, call.SecurityUniqueId, null, (int)call.Arguments[0] + (int)call.Arguments[1]);
                TransportInfoMessage.SerializeInit(response.OutputStream);
                TransportMessageFactory.WriteToStream(response.OutputStream, ret);
            }, 2);
            using (listener)
            {
                var channel = new HttpBasedCommunicationChannel(server, false);
                channel.Start();
                TransportMessage received = null;
                channel.OnMessageReceived += (m, c) => received = m;
                var msg = new TransportCallMessage(Guid.NewGuid(), Guid.NewGuid(), null, 5u, new object[] { 2, 3 });
                var other = new TransportCallMessage(Guid.NewGuid(), Guid.NewGuid(), null, 5u, new object[] { 4, 5 });

                // Send returns more than zero once the call has been posted.
                Assert.True(channel.Send(msg) > 0);
                // Another caller's call on the same channel, which reads its reply first.
                Assert.True(channel.Send(other) > 0);
                // Once the server task ends, both replies have been served.
                task.Wait();

                // The channel's id reached the server in the request body.
                Assert.Equal(channel.Id, seenChannel);
                // Replies are kept per call id. Reading other's id first returns the same message
                // the event last raised, and msg's reply is still held afterwards.
                Assert.Same(received, channel.ReadUntil(other.Id));
                var ret = Assert.IsType<TransportReturnMessage>(channel.ReadUntil(msg.Id));
                ret.DecodeMessage();
                Assert.Null(ret.Exception);
                // 2 plus 3, added by the handler.
                Assert.Equal(5, ret.ReturnValue);
                // A reply is handed out only once, so reading the same id again gives null.
                Assert.Null(channel.ReadUntil(msg.Id));
            }
        }

        [Fact]
        public void HttpChannelInfoMessageIsNotPosted()
        {
            var channel = new HttpBasedCommunicationChannel("localhost:" + FreePort(), false);
            // Nothing listens on this port; an info message is not posted at all, and Send returns
            // 0.
            Assert.Equal(0, channel.Send(new TransportInfoMessage("p", 1, "m")));
        }

        [Fact]
        public void HttpChannelReconnectsWithNothingToResend()
        {
            var channel = new HttpBasedCommunicationChannel("localhost:" + FreePort(), false);
            channel.Close();
            // With no pending messages, Reconnect after Close leaves the channel open again.
            channel.Reconnect();
            Assert.False(channel.IsClosed);
        }

        [Fact]
        public void HttpChannelForbiddenMeansSessionNotFound()
        {
            // Every request is answered with 403, which the channel turns into
            // SessionNotFoundException.
            var (listener, task, server) = Serve((body, response) => response.StatusCode = 403);
            using (listener)
            {
                var channel = new HttpBasedCommunicationChannel(server, false);
                var msg = new TransportCallMessage(Guid.NewGuid(), Guid.NewGuid(), null, 5u, new object[0]);
                Assert.Throws<SessionNotFoundException>(() => channel.Send(msg));
            }
        }

        [Fact]
        public void HttpChannelRejectsWrongProtocolMarker()
        {
            var (listener, task, server) = Serve((body, response) =>
            {
                // The reply starts with a number other than the init header's marker, so the
                // channel throws IncompatibleVersionException.
                ByteHelper.UIntToStream(12345u, response.OutputStream);
            });
            using (listener)
            {
                var channel = new HttpBasedCommunicationChannel(server, false);
                var msg = new TransportCallMessage(Guid.NewGuid(), Guid.NewGuid(), null, 5u, new object[0]);
                Assert.Throws<IncompatibleVersionException>(() => channel.Send(msg));
            }
        }
    }
}
