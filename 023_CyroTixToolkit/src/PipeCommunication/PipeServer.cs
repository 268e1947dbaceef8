/*
 * Serves a named pipe with a single server instance. Each connection delivers one request, which
 * goes to the PipeMessage subscribers together with a PipeReply they may fill. The answer is
 * written back, the stream is closed, and a new stream is created for the next client. _waiter
 * holds the current listening stream and is shared between Stop and the callback under
 * _waiterLock. The callback only starts listening again while _waiter still refers to the stream
 * it served, so Stop ends the cycle. Start must be called before anything is received.
 */
using System;
using System.IO.Pipes;
using System.Text;
using CyroTix.Framework.Logging;

namespace CyroTix.Toolkit.PipeCommunication
{
    /// <summary>
    /// Handlers fill this in; the reply is sent only when HasAnswer is true and Message is
    /// non-empty.
    /// </summary>
    public class PipeReply
    {
        public bool HasAnswer;

        public string Message;
    }

    public class PipeServer
    {
        private readonly string _pipeName;

        private NamedPipeServerStream _waiter;

        private readonly object _waiterLock = new object();

        public event DelegateMessage PipeMessage;

        public PipeServer(string pipeName)
        {
            _pipeName = pipeName;
        }

        public void Start()
        {
            try
            {
                // With the instance limit set to 1, a second server stream with this name cannot
                // exist at the same time, so the callback closes the served stream before creating
                // the next one.
                _waiter = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte,
                    PipeOptions.Asynchronous);

                LogWrapper.Write($"[PipeServer.Start] Init Server on {_pipeName}" , LogCategories.Debug);

                // The stream is passed as AsyncState so the callback ends the wait on the stream
                // it started with, even if _waiter has since changed.
                _waiter.BeginWaitForConnection(WaitForConnectionCallBack, _waiter);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "PipeServer.Start, pipeName: " + _pipeName);
            }
        }

        /// <summary>
        /// Closing the waiting stream ends the pending wait; the callback then fails. _waiter is
        /// cleared first, so that failure does not start listening again.
        /// </summary>
        public void Stop()
        {
            lock (_waiterLock)
            {
                var waiter = _waiter;
                _waiter = null;
                waiter?.Close();
            }
        }

        private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            try
            {
                var waiter = (NamedPipeServerStream) iar.AsyncState;
                waiter.EndWaitForConnection(iar);

                var request = new byte[4096];
                // One Read of at most 4096 bytes forms the whole request, and read limits decoding
                // to the bytes that arrived.
                int read = waiter.Read(request, 0, 4096);
                var msg = Encoding.UTF8.GetString(request, 0, read);

                LogWrapper.Write( $"[PipeServer.WaitForConnectionCallBack] Received: {msg}", LogCategories.Debug);

                // HasAnswer starts false, so with no subscriber nothing is written and the
                // client's read loop returns an empty string once the stream closes.
                var reply = new PipeReply {HasAnswer = false};
                PipeMessage?.Invoke(msg, reply);

                if (reply.HasAnswer && !string.IsNullOrEmpty(reply.Message))
                {
                    var answer = Encoding.UTF8.GetBytes(reply.Message);
                    waiter.Write(answer, 0, answer.Length);
                }

                waiter.Close();

                // A fresh server stream is created for the next client, unless Stop ran while this
                // request was answered; after an exception before this point the stream is closed
                // and listening starts again below.
                lock (_waiterLock)
                {
                    if (!ReferenceEquals(_waiter, waiter))
                        return;

                    _waiter = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous);

                    LogWrapper.Write( $"[PipeServer.WaitForConnectionCallBack] Reinit Server on {_pipeName}" , LogCategories.Debug);

                    _waiter.BeginWaitForConnection(WaitForConnectionCallBack, _waiter);
                }
            }
            catch (ObjectDisposedException)
            {
                //ignore
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "PipeServer.WaitForConnectionCallBack");

                // The failed stream is closed, and Start runs only if it is still the current one,
                // so a Stop in between prevents a restart.
                var failed = (NamedPipeServerStream) iar.AsyncState;
                failed.Close();
                lock (_waiterLock)
                {
                    if (ReferenceEquals(_waiter, failed))
                    {
                        Start();
                    }
                }
            }
        }
    }
}
