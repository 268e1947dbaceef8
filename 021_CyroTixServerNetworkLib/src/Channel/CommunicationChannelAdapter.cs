/*
 * Base for stream-backed channels: it wraps the given stream or streams in buffered read and write
 * streams. Its receive loop deserializes TransportMessages and hands each to the thread pool for
 * the receive event and the dispatcher. When NetworkFlags.ClientReconnect is set, it also tracks
 * acknowledgements. Sent messages stay in a bounded unconfirmed set until a received message lists
 * their Id in ConfirmList, and Ids of received messages are collected and attached to the next
 * outgoing message. Reconnect resends whatever is still unconfirmed, and Close stops the loop by
 * clearing _run and disposing both streams.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Message;

namespace CyroTix.Server.Network.Lib.Channel
{
    [ComVisible(false)]
    public abstract class CommunicationChannelAdapter : ICommunicationChannel
    {
        #region fields

        /// <summary>
        /// Caps both the unconfirmed set and the list of Ids to confirm; at 20 entries the oldest
        /// is dropped before a new one is added, so the 21st message pushes out the first.
        /// </summary>
        public const int MaxConfirmMessageSize = 20;
        /// <summary>
        /// Cleared by Close and set again by Reconnect; besides stopping the receive loop, it makes
        /// DeserializeObject treat a read error after Close as end of stream instead of logging it.
        /// </summary>
        private bool _run = true;
        /// <summary>
        /// Reset when ReceiveLoop starts and set on each exit path, so WaitForReceiveLoopFinish
        /// blocks until the current loop has returned; before any loop has run, a wait blocks until
        /// one finishes.
        /// </summary>
        private readonly ManualResetEvent _receiveLoopFinished = new ManualResetEvent(false);

        #endregion

        #region abstract members

        public abstract event OnChannelClosed OnClose;

        public abstract event OnChannelClosed OnClosePost;

        public abstract event OnMessageHandler OnMessageReceived;

        public abstract void Start(Action postInit = null);

        public abstract void TriggerOnMessageReceived(TransportMessage msg);

        #endregion

        /// <summary>
        /// UnconfirmedMessageList holds the same Ids as this dictionary, in send order, so the
        /// oldest can be evicted; both are changed only under UnconfirmMessageLock.
        /// </summary>
        protected Dictionary<Guid, TransportMessage> UnconfirmedMessageQueue = new Dictionary<Guid, TransportMessage>();
        protected List<Guid> UnconfirmedMessageList = new List<Guid>();
        protected object UnconfirmMessageLock = new object();

        /// <summary>
        /// Ids of received messages not yet acknowledged; Send drains them into the next outgoing
        /// message.
        /// </summary>
        protected List<Guid> MessagesToConfirm = new List<Guid>();
        protected object MessageToConfirmLock = new object();

        public Guid Id { get; } = Guid.NewGuid();
        #region ctor

        /// <summary>
        /// Both buffered wrappers sit on the one underlying stream, one used for reading and one
        /// for writing.
        /// </summary>
        protected CommunicationChannelAdapter(Stream stream)
        {
            WriteStream = new BufferedStream(stream);
            ReadStream = new BufferedStream(stream);
        }

        protected CommunicationChannelAdapter(Stream readStream, Stream writeStream)
        {
            WriteStream = new BufferedStream(writeStream);
            ReadStream = new BufferedStream(readStream);
        }

        #endregion

        #region impl

        /// <summary>
        /// With ClientReconnect on, msg is remembered for resend and all pending acknowledgements
        /// are attached to it, emptying that list; this base version reports 0 bytes.
        /// </summary>
        public virtual long Send(TransportMessage msg)
        {
            if (NetworkFlags.ClientReconnect)
            {
                AddUnconfirmMessage(msg);
                msg.AddConfirmations(DequeueAllMessagesToConfirm());
            }

            return 0;
        }

        #endregion

        #region properties

        #region sent / received statistics

        /// <summary>
        /// Process-wide totals over all channels, added with Interlocked in SerializeObject: bytes
        /// written and Stopwatch ticks spent writing, including the time of failed writes.
        /// </summary>
        public static long SerializedBytes = 0;
        public static long SerializedTime = 0;

        #endregion
        public void WaitForReceiveLoopFinish()
        {
            _receiveLoopFinished.WaitOne();
        }

        public bool IsClosed => !_run;

        public string SenderProcess { get; set; }

        public int SenderProcessId { get; set; }

        public string SenderMachineName { get; set; }

        public string ReceiverProcess { get; set; }

        public int ReceiverProcessId { get; set; }

        public string ReceiverMachineName { get; set; }


        /// <summary>
        /// ToArray snapshots the values because Send re-adds each message to the same dictionary;
        /// the nested lock in AddUnconfirmMessage succeeds since Monitor locks are reentrant on the
        /// same thread. channelInit is not used here.
        /// </summary>
        public virtual void Reconnect(Action<ICommunicationChannel> channelInit = null)
        {
            _run = true;
            lock (UnconfirmMessageLock)
            {
                // reinit unconfirmed messages
                foreach (var msg in UnconfirmedMessageQueue.Values.ToArray()) Send(msg);
            }
        }

        /// <summary>
        /// Each step has its own try, so a failure disposing the read stream does not stop the
        /// write stream from being flushed and disposed; nulling the properties lets ReceiveLoop
        /// see the channel is gone.
        /// </summary>
        public virtual void Close()
        {
            _run = false;

            try
            {
                if (ReadStream != null)
                {
                    ReadStream.Dispose();
                    ReadStream = null;
                }
            }
            catch
            {
                // ignore
            }

            try
            {
                WriteStream.Flush();
            }
            catch
            {
                // ignore
            }

            try
            {
                if (WriteStream != null)
                {
                    WriteStream.Dispose();
                    WriteStream = null;
                }
            }
            catch
            {
                // ignore
            }
        }


        /// <summary>
        /// Returns the byte count reported by TransportMessageFactory; ticks are added in finally,
        /// so a failing write counts its time but no bytes before the exception is logged and
        /// rethrown.
        /// </summary>
        protected long SerializeObject(Stream target, TransportMessage graph)
        {
            var s = new Stopwatch();
            s.Start();
            try
            {
                var size = TransportMessageFactory.WriteToStream(target, graph);
                Interlocked.Add(ref SerializedBytes, size);
                return size;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to serialize object");
                throw;
            }
            finally
            {
                Interlocked.Add(ref SerializedTime, s.ElapsedTicks);
            }
        }

        /// <summary>
        /// Returns null instead of throwing once the channel is closed, which callers treat as end
        /// of stream.
        /// </summary>
        protected TransportMessage DeserializeObject(Stream target)
        {
            try
            {
                return TransportMessageFactory.ReadFromStream(target);
            }
            catch (Exception ex)
            {
                if (!_run) return null;
                LogWrapper.LogException(ex, "unable to deserialize object");
                throw;
            }
        }

        /// <summary>
        /// Runs until _run is cleared, a read fails, or the stream ends; its single object
        /// parameter lets it serve as a thread or thread-pool callback.
        /// </summary>
        protected virtual void ReceiveLoop(object o)
        {
            try
            {
                // Reset first so a waiter that starts now waits for this run, not an earlier one.
                _receiveLoopFinished.Reset();
                while (_run)
                {
                    // Close nulls ReadStream, possibly from a handler thread; exit without
                    // reading.
                    if (ReadStream == null)
                    {
                        _receiveLoopFinished.Set();
                        return;
                    }

                    var readObject = DeserializeObject(ReadStream);
                    if (readObject == null)
                    {
                        Close();
                        _receiveLoopFinished.Set();
                        return;
                    }

                    // Queue this message's Id for acknowledgement on the next send and drop every
                    // own message the peer has confirmed.
                    if (NetworkFlags.ClientReconnect)
                    {
                        AddMessageToConfirmList(readObject);
                        if (readObject != null && readObject.ConfirmList != null)
                            foreach (var i in readObject.ConfirmList)
                                RemoveUnconfirmedMessage(i);
                    }

                    // Handling runs on the thread pool so the loop can read the next message at
                    // once; messages may thus be handled concurrently and out of order, and any
                    // handler exception closes the whole channel.
                    ThreadPool.QueueUserWorkItem(x =>
                    {
                        try
                        {
                            // Binds this channel to the worker thread so handler code can resolve
                            // it through ChannelManager.
                            ChannelManager.BindChannelToThread(this);
                            TriggerOnMessageReceived(readObject);
                            Dispatcher.DispatchHelper.Dispatch(readObject, this);
                        }
                        catch (SecurityException s)
                        {
                            LogWrapper.LogException(s, "[EXCEPTION]", LogCategories.Security);
                            Close();
                        }
                        catch (Exception e)
                        {
                            LogWrapper.LogException(e, "unable to process message");
                            Close();
                        }
                    });
                }
            }
            catch (IOException)
            {
                // IOException closes quietly; other exceptions are logged first.
                Close();
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "connection closed");
                Close();
            }

            // Reached after _run was cleared or an exception was caught.
            _receiveLoopFinished.Set();
        }

        /// <summary>
        /// Snapshot and clear under one lock, so each Id is attached to only one outgoing message.
        /// </summary>
        protected Guid[] DequeueAllMessagesToConfirm()
        {
            lock (MessageToConfirmLock)
            {
                var list = MessagesToConfirm.ToArray();
                MessagesToConfirm.Clear();
                return list;
            }
        }

        protected void AddMessageToConfirmList(TransportMessage msg)
        {
            lock (MessageToConfirmLock)
            {
                // With 20 Ids pending, the oldest is dropped and never acknowledged.
                if (MessagesToConfirm.Count >= MaxConfirmMessageSize) MessagesToConfirm.RemoveAt(0);
                MessagesToConfirm.Add(msg.Id);
            }
        }

        protected void AddUnconfirmMessage(TransportMessage msg)
        {
            lock (UnconfirmMessageLock)
            {
                // Example: with 20 messages unconfirmed, sending a 21st evicts the first, which
                // Reconnect will then no longer resend.
                if (UnconfirmedMessageQueue.Count >= MaxConfirmMessageSize)
                {
                    UnconfirmedMessageQueue.Remove(UnconfirmedMessageList[0]);
                    UnconfirmedMessageList.RemoveAt(0);
                }

                UnconfirmedMessageList.Add(msg.Id);
                // Indexer assignment replaces an entry with the same Id instead of throwing.
                UnconfirmedMessageQueue[msg.Id] = msg;
            }
        }

        protected void RemoveUnconfirmedMessage(Guid g)
        {
            lock (UnconfirmMessageLock)
            {
                // Unknown or already removed Ids are ignored.
                if (!UnconfirmedMessageQueue.ContainsKey(g)) return;
                UnconfirmedMessageList.Remove(g);
                UnconfirmedMessageQueue.Remove(g);
            }
        }

        /// <summary>
        /// Reads on the calling thread and discards every message with another Id, without
        /// dispatching it, until the wanted one arrives; at end of stream it closes the channel and
        /// returns null.
        /// </summary>
        public TransportMessage ReadUntil(Guid msgId)
        {
            TransportMessage readObject;
            do
            {
                readObject = DeserializeObject(ReadStream);
                if (readObject == null)
                {
                    Close();
                    return null;
                }
            } while (readObject.Id != msgId);
            return readObject;
        }

        private Dictionary<string, object> _payload;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IDictionary<string, object> Payload => _payload ?? (_payload = new Dictionary<string, object>());

        public Stream ReadStream { get; set; }
        public Stream WriteStream { get; set; }

        #endregion
    }

    /// <summary>
    /// Clears the thread's bound channel for the span of a using block and rebinds the previous
    /// channel on Dispose.
    /// </summary>
    public sealed class WithoutChannel : IDisposable
    {
        private readonly ICommunicationChannel _oldChannel;

        public WithoutChannel()
        {
            _oldChannel = ChannelManager.ResolveChannel();
            ChannelManager.BindChannelToThread(null);
        }

        public void Dispose()
        {
            ChannelManager.BindChannelToThread(_oldChannel);
        }
    }
}
