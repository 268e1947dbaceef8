/*
 * Client channel that carries each TransportMessage as one HTTP POST to
 * {server}/Rest/System/Invoke and treats the response body as the reply. Send serializes the
 * message into _currentRequest. InnerSend then posts it, parses the reply, queues the reply for
 * ReadUntil and raises OnMessageReceived, all synchronously under _sendLock. If the post fails,
 * _currentRequest stays set and Reconnect resends it. The response must start with a matching init
 * header and a compatible version, or IncompatibleVersionException is thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;
using CyroTix.Server.Network.Lib.Util;

namespace CyroTix.Server.Network.Lib.Channel.Impl
{
    /// <summary>
    /// brings up  a HTTP channel to a given server
    /// </summary>
    public class HttpBasedCommunicationChannel : ICommunicationChannel
    {
        /// <summary>
        /// server may be given with or without a scheme; useHttps chooses the scheme only when none
        /// is given.
        /// </summary>
        public HttpBasedCommunicationChannel(string server, bool useHttps)
        {
            _server = server;
            _useHttps = useHttps;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public bool IsClosed => _isClosed;

        public IDictionary<string, object> Payload { get; set; }

        public string ReceiverMachineName { get; set; }

        public string ReceiverProcess { get; set; }

        public int ReceiverProcessId { get; set; }

        public string SenderMachineName { get; set; }

        public string SenderProcess { get; set; }

        public int SenderProcessId { get; set; }

        private readonly object _sendLock = new object();
        private readonly object _readLock = new object();
        /// <summary>
        /// Set by Close and cleared by Start and Reconnect.
        /// </summary>
        private volatile bool _isClosed;
        /// <summary>
        /// Replies collected by InnerSend that ReadUntil consumes. Replies with another Id are
        /// kept for the callers that wait for them.
        /// </summary>
        private volatile ConcurrentQueue<TransportMessage> _receivedMessageQueue = new ConcurrentQueue<TransportMessage>();
        private readonly bool _useHttps;
        private readonly string _server;
        /// <summary>
        /// Serialized request awaiting its reply; cleared only after the reply is parsed, so a
        /// failed call leaves it for Reconnect to retry.
        /// </summary>
        private byte[] _currentRequest;
        /// <summary>
        /// Running totals: request bytes counted as the 16-byte Id plus the message, excluding the
        /// init header, and response bytes after the header.
        /// </summary>
        private long _bytesWritten;
        private long _bytesRead;

        #region events

        public event OnChannelClosed OnClose;
        public event OnChannelClosed OnClosePost;
        public event OnMessageHandler OnMessageReceived;

        #endregion

        /// <summary>
        /// Marks the channel closed, then raises OnClose before OnClosePost; there is no connection
        /// to release since each send is its own request.
        /// </summary>
        public void Close()
        {
            _isClosed = true;
            OnClose?.Invoke(this);
            OnClosePost?.Invoke(this);
        }

        public TransportMessage ReadUntil(Guid msgId)
        {
            // Never waits for the server. Replies are enqueued synchronously during Send, so a
            // missing Id returns null immediately.
            lock (_readLock)
            {
                // Visits at most the entries present at the start: each is dequeued and, if not
                // wanted, re-enqueued at the tail. Example: searching A,B,C for B returns B and
                // leaves C,A.
                for (var count = _receivedMessageQueue.Count; count > 0; count--)
                {
                    _receivedMessageQueue.TryDequeue(out var readMsg);
                    if (readMsg != null && readMsg.Id == msgId) return readMsg;
                    if (readMsg != null) _receivedMessageQueue.Enqueue(readMsg);
                }
            }

            return null;
        }

        /// <summary>
        /// Reopens the channel, lets channelInit reconfigure it, then resends the request whose
        /// reply was never read, if there is one.
        /// </summary>
        public void Reconnect(Action<ICommunicationChannel> channelInit = null)
        {
            _isClosed = false;
            channelInit?.Invoke(this);

            lock (_sendLock)
            {
                if (_currentRequest != null)
                    InnerSend();
            }
        }

        public long Send(TransportMessage msg)
        {
            try
            {
                // Info messages are not sent over HTTP and report 0 bytes.
                if (msg is TransportInfoMessage)
                    return 0;

                lock (_sendLock)
                {
                    using (var s = new MemoryStream())
                    {
                        TransportMessageFactory.WriteToStream(s, msg);
                        _currentRequest = s.ToArray();
                        // Returns the length of the reply, not of the request.
                        return InnerSend();
                    }
                }
            }
            catch (IncompatibleVersionException)
            {
                // Version and session errors reach the caller; any other failure is logged and
                // reported as 0 bytes sent.
                throw;
            }
            catch (SessionNotFoundException)
            {
                throw;
            }
            catch (AggregateException ag)
            {
                // Blocking on the task results wraps exceptions in AggregateException; these three
                // inner types are rethrown unwrapped, which resets their stack trace.
                if (ag.InnerException is IncompatibleVersionException) throw ag.InnerException;
                if (ag.InnerException is WebException) throw ag.InnerException;
                if (ag.InnerException is SessionNotFoundException) throw ag.InnerException;

                LogWrapper.LogException(
                    ag,
                    "unable to sent message through HttpBasedCommunicationChannel (" + _server + ":" + _useHttps + ")");
                return 0;
            }
            catch (Exception e)
            {
                LogWrapper.LogException(
                    e,
                    "unable to sent message through HttpBasedCommunicationChannel (" + _server + ":" + _useHttps + ")");
                return 0;
            }
        }

        /// <summary>
        /// Takes _sendLock again, which Monitor allows on the same thread, so Send and Reconnect
        /// can call it while holding the lock; OnMessageReceived runs on the sending thread before
        /// Send returns.
        /// </summary>
        private long InnerSend()
        {
            lock (_sendLock)
            {
                var s = InvokeHttp(_currentRequest);
                var readMsg = TransportMessageFactory.ReadFromStream(s);
                _receivedMessageQueue.Enqueue(readMsg);
                // Reached only after a reply was read and parsed; an exception above leaves the
                // request for Reconnect.
                _currentRequest = null;
                OnMessageReceived?.Invoke(readMsg, this);

                return s.Length;
            }
        }


        public void Start(Action postInit = null)
        {
            _isClosed = false;
            postInit?.Invoke();
        }

        private MemoryStream InvokeHttp(byte[] data)
        {
            var s = _server;
            if (!_server.StartsWith("http://") && !_server.StartsWith("https://"))
                s = (_useHttps ? "https://" : "http://") + _server;

            var request =
                (HttpWebRequest) WebRequest.Create(
                    new Uri(
                        $"{s}/Rest/System/Invoke"));
            request.ContentType = "application/octet-stream";
            request.Method = "POST";

            // Request body: the transport init header, the 16-byte channel Id, then the serialized
            // message. Blocking on Result means the response is requested only after the body has
            // been written.
            var writeTask = Task.Run(async () =>
            {
                var len = 0;
                using (var stream = await request.GetRequestStreamAsync())
                {
                    TransportInfoMessage.SerializeInit(stream);
                    stream.Write(Id.ToByteArray(), 0, 16);
                    len += 16;

                    stream.Write(data, 0, data.Length);
                    stream.Flush();
                    len += data.Length;

                    return len;
                }
            });

            _bytesWritten += writeTask.Result;
            
            var readTask = Task.Run(async () =>
            {
                try
                {
                    using (var response = await request.GetResponseAsync())

                    using (var stream = response.GetResponseStream())
                    {
                        // Item1 must equal InfoMessageId and Item2 must pass
                        // VersionUtil.IsCompatible before any of the body is read.
                        var init = TransportInfoMessage.DeserialieInit(stream);
                        if (init.Item1 != TransportInfoMessage.InfoMessageId)
                            throw new IncompatibleVersionException(
                                "communication protocol version doesn't match due wrong server/client version");
                        if (!VersionUtil.IsCompatible(init.Item2))
                            throw new IncompatibleVersionException(
                                $"server version ({init.Item2}) doesn't match client version ({VersionUtil.GetProductVersion()})");


                        var responseStream = new MemoryStream();

                        var readBytes = 0;
                        // Copies up to 8096 bytes per read until Read returns 0, so the whole
                        // reply is held in memory; the position is rewound so the reply can be
                        // parsed from the start.
                        var buffer = new byte[8096];
                        do
                        {
                            readBytes = stream.Read(buffer, 0, 8096);
                            responseStream.Write(buffer, 0, readBytes);
                        } while (readBytes > 0);

                        responseStream.Position = 0;
                        return responseStream;

                    }
                }
                catch (WebException w)
                {
                    LogWrapper.LogException(w, "unable to execute http call");
                    // HTTP 403 becomes SessionNotFoundException; other web errors are rethrown
                    // after logging.
                    if (w.Response is HttpWebResponse httpResponse 
                       && httpResponse.StatusCode == HttpStatusCode.Forbidden) throw new SessionNotFoundException("session invalid");
                    throw w;
                }
            });

             // Blocks the caller until the whole reply is buffered.
             var r = readTask.Result;
            _bytesRead += r.Length;

            return r;
            
        }
    }
}
