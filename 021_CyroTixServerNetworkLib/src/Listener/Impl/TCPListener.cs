/*
 * Accepts TCP connections on one IPv4 endpoint and turns each into a
 * StreamBasedCommunicationChannel for subscribers. Start binds and listens, then issues an
 * asynchronous accept. Each completed accept issues the next one before handing the new socket to
 * the thread pool, where the channel is built, announced through OnChannelEstablished and started;
 * without a subscriber the socket is closed. Stop closes the listening socket and waits on an
 * event that brackets the BeginAccept call.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Message.Impl;

namespace CyroTix.Server.Network.Lib.Listener.Impl
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class TCPListener : ListenerAdapter
    {
        private Socket _listenerSocket = null;
        private readonly EndPoint _endPoint;

        /// <summary>
        /// Created unset; it is reset while BeginAccept is being issued and set afterwards, so
        /// Stop's wait cannot return in the middle of that call.
        /// </summary>
        private ManualResetEvent _waitForConnectionEnded = new ManualResetEvent(false);
        public override event OnChannelEstablishedDelegate OnChannelEstablished;
        public override event OnChannelPostInitDelegate OnChannelPostInit;

        public TCPListener(EndPoint endPoint, string sListenerName) : base(sListenerName)
        {
            _endPoint = endPoint;
        }

        public override void Start()
        {
            // Stop runs first, closing any earlier socket, so Start can be called again to rebind.
            Stop();
            try
            {
                _listenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                _listenerSocket.Bind(_endPoint);
                _listenerSocket.Listen(10);

                WaitForConnection();
                LogWrapper.Write("Listening on: " + _listenerSocket.LocalEndPoint);
            }
            catch (SocketException e1)
            {
                // A SocketException from creating, binding or listening is logged and not
                // rethrown.
                LogWrapper.LogException(e1, "Error on starting listener.", LogCategories.None, true);
            }
        }

        private void WaitForConnection()
        {
            _waitForConnectionEnded.Reset();
            try
            {
                _listenerSocket.BeginAccept(OnClientConnect, _listenerSocket);
            }
            catch (System.Exception e)
            {
                    LogWrapper.LogException(e, "unable to begin accept next connection");
            }
            
            _waitForConnectionEnded.Set();
        }

        public override void Stop()
        {
            try
            {
                // The early return also skips the WaitOne below, so the first Start does not block
                // on the still-unset event.
                if (_listenerSocket == null)
                {
                    return;
                }
                    _listenerSocket.Close();
                    _listenerSocket = null;
            }
            catch (System.Exception e)
            {
                LogWrapper.LogException(e, "error by closing the tcplistener with name: "+Name, LogCategories.None, true);
            }
            _waitForConnectionEnded.WaitOne();
        }

        /// <summary>
        /// Called when an accept completes; after the listening socket is closed, EndAccept throws
        /// and the error is only logged.
        /// </summary>
        public void OnClientConnect(IAsyncResult asyn)
        {
            Socket s = (Socket) asyn.AsyncState;
            if (s == null)
            {
                return;
            }
            Socket acceptedSocket = null;
            try
            {
                acceptedSocket = s.EndAccept(asyn);
            }
            catch (System.Exception e)
            {
                LogWrapper.LogException(e, "unable to accept connection");
            }
            
            // The next accept is issued before this connection is handled, so slow channel setup
            // does not hold up other clients.
            WaitForConnection();

            if (acceptedSocket == null)
            {
                return;
            }
            // Channel setup runs on the thread pool, with the accepted socket passed as the work
            // item's state.
            ThreadPool.QueueUserWorkItem(x =>
            {
                Socket acceptedSocketTmp = (Socket) x;

                try
                {
                    LogWrapper.Write("connection request from: " + acceptedSocketTmp.RemoteEndPoint);

                    //only continue when a listener is available
                    if (OnChannelEstablished != null)
                    {
                        StreamBasedCommunicationChannel channel = new StreamBasedCommunicationChannel(acceptedSocketTmp);

                        // The channel is stamped with this process's name, id and machine name,
                        // and the same values go to the peer in the TransportInfoMessage.
                        var currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                        channel.SenderProcess = currentProcess.ProcessName;
                        channel.SenderProcessId = currentProcess.Id;
                        channel.SenderMachineName = currentProcess.MachineName;


                        OnChannelEstablished.Invoke(this, channel);
                        LogWrapper.Write("channel started"+ acceptedSocketTmp.Connected);

                        // The callback given to Start first sends the transport info to the peer
                        // and then raises OnChannelPostInit.
                        channel.Start(
                            () =>
                                {
                                    channel.Send(new TransportInfoMessage(currentProcess.ProcessName, currentProcess.Id, currentProcess.MachineName, null));
                                    OnChannelPostInit?.Invoke(this, channel);
                                });

                        LogWrapper.Write("connection established from: " + acceptedSocketTmp.RemoteEndPoint);
                        return;
                    }
                    LogWrapper.Write("connection request was rejected");
                    acceptedSocketTmp.Close();
                }
                catch (System.Exception e)
                {
                    LogWrapper.LogException(e, "unable to accept request", LogCategories.None, true);
                }
            },
            acceptedSocket);
        }
    }
}
