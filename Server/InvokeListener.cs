using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;
using CyroTix.Server.Network.Lib.Security;

namespace CyroTix.Server.Host
{
    /// <summary>
    /// Answers <c>POST /Rest/System/Invoke</c> as HttpBasedCommunicationChannel sends it: init header, channel Id, one
    /// message; the reply is the server's init header and the message the dispatcher sends back on the channel.
    /// </summary>
    public sealed class InvokeListener : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Volatile because Dispose sets it on another thread while Accept reads it.
        /// </summary>
        private volatile bool _closed;
        private readonly ConcurrentDictionary<Guid, HttpBasedServerCommunicationChannel> _channels = new ConcurrentDictionary<Guid, HttpBasedServerCommunicationChannel>();

        /// <summary>
        /// The reply written by the channel while the request of this thread is dispatched.
        /// </summary>
        [ThreadStatic]
        private static MemoryStream _reply;

        public InvokeListener(string host, int port)
        {
            _listener.Prefixes.Add($"http://{host}:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "InvokeListener" }.Start();
        }

        private void Accept()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (_closed || !_listener.IsListening)
                {
                    return;
                }
                // Each request runs on a pool thread, so a slow dispatch does not hold up
                // accepting the next one.
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/Rest/System/Invoke")
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }

                // The whole body is buffered first, so the init header, the 16-byte channel Id and
                // the message are read from it in sequence.
                var request = new MemoryStream();
                context.Request.InputStream.CopyTo(request);
                request.Position = 0;
                TransportInfoMessage.ReadInit(request);
                var id = new byte[16];
                request.Read(id, 0, 16);
                var message = TransportMessageFactory.ReadFromStream(request);

                // A session the server doesn't know (any more) is answered 403, which the client takes as a lost session.
                if (message.SecurityUniqueId != Guid.Empty && SecurityTokenManager.ResolveToken(message.SecurityUniqueId) == null)
                {
                    response.StatusCode = (int)HttpStatusCode.Forbidden;
                    return;
                }

                // One channel per client channel Id, reused across requests and dropped from the
                // map when it closes.
                var channel = _channels.GetOrAdd(new Guid(id), channelId =>
                {
                    var created = new HttpBasedServerCommunicationChannel(channelId, WriteReply);
                    created.OnClose += closed => _channels.TryRemove(channelId, out _);
                    return created;
                });

                _reply = new MemoryStream();
                try
                {
                    DispatchHelper.Dispatch(message, channel);
                }
                catch (Exception e)
                {
                    LogWrapper.LogException(e, "unable to dispatch message " + message.Id);
                    // If the dispatcher already wrote a reply before failing, that reply is sent;
                    // otherwise a return message carrying the exception is sent.
                    if (_reply.Length == 0)
                        WriteReply(new TransportReturnMessage(message.Id, Guid.Empty, e));
                }

                response.ContentType = "application/octet-stream";
                // On success the status stays 200; the server's init header precedes the reply.
                TransportInfoMessage.SerializeInit(response.OutputStream);
                _reply.Position = 0;
                _reply.CopyTo(response.OutputStream);
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "unable to answer http call");
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            }
            finally
            {
                // Cleared so that a later request on this pool thread cannot write into this
                // request's stream.
                _reply = null;
                response.Close();
            }
        }

        private static long WriteReply(TransportMessage message)
        {
            return TransportMessageFactory.WriteToStream(_reply, message);
        }

        public void Dispose()
        {
            // set first: closing fails the pending GetContext before the listener counts as stopped
            _closed = true;
            _listener.Close();
        }
    }
}
