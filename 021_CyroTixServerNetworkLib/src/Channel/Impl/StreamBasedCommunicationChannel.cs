/*
 * Carries transport messages over a stream pair, either a connected TCP socket or streams supplied
 * by the caller. Start runs a background thread that exchanges init messages, signals
 * _initComplete, runs the optional postInit callback and then enters ReceiveLoop. Send blocks
 * until that signal is set, for up to one minute, and writes each message under a lock. Reconnect
 * closes the channel, waits for the receive loop to end, and rebuilds the socket and the thread
 * from the address string given to the string constructor. Close runs once and raises OnClose and
 * then OnClosePost.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using CyroTix.Server.Network.Lib.Message;
using CyroTix.Server.Network.Lib.Message.Impl;
using CyroTix.Framework.Logging;

namespace CyroTix.Server.Network.Lib.Channel.Impl
{
    [ComVisible(false)]
    [System.Diagnostics.DebuggerDisplay( "StreamChannel: {SenderProcess}/{SenderProcessId}/{SenderMachineName} -> {ReceiverProcess}/{ReceiverProcessId}/{ReceiverMachineName}" )]
    public class StreamBasedCommunicationChannel : CommunicationChannelAdapter
    {
        private readonly object _sendLock = new object();
        private readonly ManualResetEvent _initComplete = new ManualResetEvent(false);
        /// <summary>
        /// One minute, which is the longest Send waits for the init handshake.
        /// </summary>
        private readonly TimeSpan InitTimeout = new TimeSpan(0, 0, 1, 0, 0);

        /// <summary>
        /// Group 1 is the address inside the brackets and group 3 is the optional port, so
        /// "[::1]:9000" yields "::1" and "9000".
        /// </summary>
        public static Regex Ip6WithPort = new Regex(@"\[([^\]]+)\](\:([0-9]+))?");
        public static Regex Ip4WithPort = new Regex(@"([^:]*):([0-9]+)");
        /// <summary>
        /// Matches any text with at least two colons, which is how a bare IPv6 address without
        /// brackets is recognised.
        /// </summary>
        public static Regex Ip6WithoutPort = new Regex(@".*:[^:]*:.*");

        public override event OnChannelClosed OnClose;
        public override event OnChannelClosed OnClosePost;
        public override event OnMessageHandler OnMessageReceived;

        private readonly string _orgAddress;
        private Thread _channelThread;

        public Socket Socket { get; private set;}

        public StreamBasedCommunicationChannel(Socket socket) : base( new NetworkStream(socket) )
        {
            Socket = socket;
        }

        /// <summary>
        /// The NetworkStream owns the socket, so closing the stream closes the socket. The Socket
        /// property is not set by this path.
        /// </summary>
        protected StreamBasedCommunicationChannel(string addr, int port, AddressFamily family ) : 
            base( new NetworkStream(CreateClientSocket(addr, port, family), true) )
        {
        }

        /// <summary>
        /// 17000 is the default port. _orgAddress is set only here, and Reconnect depends on it.
        /// </summary>
        public StreamBasedCommunicationChannel( string server ) : 
            this( ParseIpAddress( server, 17000 ).Item1, 
                  ParseIpAddress( server, 17000 ).Item2, 
                  ParseIpAddress( server, 17000 ).Item3)
        {
            _orgAddress = server;
        }

        public StreamBasedCommunicationChannel(Stream stream) : base(stream)
        {
        }

        public StreamBasedCommunicationChannel(Stream readStream, Stream writeStream) : base(readStream, writeStream)
        {
        }

        public static Socket CreateClientSocket(string host, int port, AddressFamily addrFamily)
        {
            Socket newSocket = new Socket(addrFamily, SocketType.Stream, ProtocolType.Tcp);
            newSocket.Connect(host, port);
            // The socket buffers are sized to 1,000,000 bytes after the connect has succeeded.
            newSocket.ReceiveBufferSize = 1000000;
            newSocket.SendBufferSize = 1000000;
            return newSocket;
        }

        public override void Start(Action postInit = null)
        {
            // The thread is started without an argument, so x, which is passed on to ReceiveLoop,
            // is null.
            _channelThread = new Thread( (x) => { 
                try
                {
                    TransportInfoMessage.SendInit(WriteStream);
                    TransportInfoMessage.ReadInit(ReadStream);
                }   
                catch( Exception ex )
                {
                    LogWrapper.LogException(ex, "unable to sent init");
                }
                // The event is set even when the handshake failed, so waiting senders are released
                // instead of timing out; that failure is only logged.
                _initComplete.Set();

                try
                {
                    postInit?.Invoke();
                }
                catch (Exception ex)
                {
                    LogWrapper.LogException(ex, "post init");
                }
                ReceiveLoop(x); 
            }) { Name = "StreamBasedChannelThread", IsBackground = true };
            try
            {

                _channelThread.Start();
            }
            catch
            {
                // If the thread cannot be started, the channel is closed before the exception is
                // rethrown.
                Close();
                throw;
            }
        }

        public override long Send( TransportMessage msg )
        {
            if( !_initComplete.WaitOne(InitTimeout) )
            {
                throw new ArgumentException("init not complete");
            }
            // base.Send runs outside the lock; only the serialization to WriteStream is
            // serialized, so concurrent messages are not interleaved. The result adds the two
            // counts.
            var sent = base.Send(msg);
            lock( _sendLock )
            {
                return sent + SerializeObject(WriteStream, msg);
            }
        }

        public override void Reconnect(Action<ICommunicationChannel> channelInit = null)
        {
            base.Close();

            // The old receive loop must finish before the streams are replaced, so it never reads
            // from the new socket.
            WaitForReceiveLoopFinish();

            // Resetting the event makes Send calls block again until the new handshake has
            // completed.
            _initComplete.Reset();
            // Uses the default port 17000 when the stored address has none; a channel built
            // without an address string has a null _orgAddress here.
            var p = ParseIpAddress(_orgAddress);

            Socket = CreateClientSocket( p.Item1, p.Item2, p.Item3);
            var s = new NetworkStream(Socket, true);
            // Both buffered streams wrap the same NetworkStream, one for writing and one for
            // reading.
            WriteStream = new BufferedStream(s);
            ReadStream = new BufferedStream(s);

            _channelThread = new Thread((x) =>
            {
                try
                {
                    TransportInfoMessage.SendInit(WriteStream);
                    TransportInfoMessage.ReadInit(ReadStream);
                }
                catch (Exception ex)
                {
                    LogWrapper.LogException(ex, "unable to sent init");
                }
                _initComplete.Set();
                ReceiveLoop(x);
            }) { Name = "StreamBasedChannelThread", IsBackground = true };

            _channelThread.Start();

            // Runs on the caller's thread right after the receive thread starts, possibly before
            // the handshake ends; postInit from Start is not run again.
            channelInit?.Invoke(this);

            base.Reconnect(channelInit);
        }

        public override void Close()
        {
            try
            {
                // This early return also skips OnClosePost, so both events fire only on the first
                // Close.
                if (IsClosed)
                {
                    return;
                }
                base.Close();

                OnClose?.Invoke(this);

                Socket?.Close();
                Socket?.Dispose();
            }
            catch
            {
                // ignored
            }

            // OnClosePost runs even when an earlier step of Close threw, because that failure was
            // swallowed above.
            try
            {
                OnClosePost?.Invoke(this);
            }
            catch
            {
                // ignored
            }

        }

        
        public override void TriggerOnMessageReceived(TransportMessage msg)
        {
            OnMessageReceived?.Invoke(msg, this);
        }


        /// <summary>
        /// The checks run in order: bracketed IPv6, then bare IPv6, then host:port, then a plain
        /// host. Examples: "[::1]" gives ("::1", defaultPort, V6); "fe80::1" gives ("fe80::1",
        /// defaultPort, V6); "host:8080" gives ("host", 8080, V4); "host" gives ("host",
        /// defaultPort, V4).
        /// </summary>
        public static Tuple<string, int, AddressFamily> ParseIpAddress( string address, int defaultPort = 17000)
        {
            address = address.Trim();
            if (address.StartsWith("["))
            {
                //ipv6 with port
                var match = Ip6WithPort.Match(address);
                // Text that starts with "[" but has no closing bracket returns null, not a tuple.
                if (!match.Success)
                {
                    return null;
                }
                var newAdress = match.Groups[1].Value;
                var port = defaultPort;
                // The group count is the same for every match of this pattern, so the check that
                // decides the port is whether group 3 is empty.
                if (match.Groups.Count > 3 && !String.IsNullOrEmpty(match.Groups[3].Value))
                {
                    port = int.Parse(match.Groups[3].Value);
                }
                return new Tuple<string, int, AddressFamily>(newAdress, port, AddressFamily.InterNetworkV6);
            }
            var matchIpv6 = Ip6WithoutPort.Match(address);
            if (matchIpv6.Success)
            {
                return new Tuple<string, int, AddressFamily>(address, defaultPort, AddressFamily.InterNetworkV6);
            }
            var matchIp4 = Ip4WithPort.Match(address);
            if (matchIp4.Success)
            {
                var newAdress = matchIp4.Groups[1].Value;
                // int.Parse throws when the digits exceed the range of an int.
                var port = Int32.Parse(matchIp4.Groups[2].Value);
                return new Tuple<string, int, AddressFamily>(newAdress, port, AddressFamily.InterNetwork);
            }
            else
            {
                return new Tuple<string, int, AddressFamily>(address, defaultPort, AddressFamily.InterNetwork);
            }
        }

        /// <summary>
        /// Builds the form that ParseIpAddress reads back. Examples: ("::1", "80") gives
        /// "[::1]:80", ("host", "80") gives "host:80", and an empty or null port returns the
        /// address unchanged.
        /// </summary>
        public static string ConcatHostAndPort(string address, string port)
        {
            if (String.IsNullOrEmpty(port))
            {
                return address;
            }
            if (address.Contains(":"))
            {
                return "[" + address + "]:" + port;
            }
            else
            {
                return address + ":" + port;
            }
        }
    }
}
