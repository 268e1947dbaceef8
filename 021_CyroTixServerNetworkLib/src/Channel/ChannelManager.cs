/*
 * Keeps a process-wide list of open communication channels. Channels reported by ListenerManager's
 * stream-established event are added, and each channel's OnClose event removes it again.
 * OnNewChannel and OnChannelRemoved are raised after the list lock is released. A thread-static
 * current channel lets code running on a thread find the channel it serves. Without one,
 * ResolveChannel returns null on a client and the server channel otherwise.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel.Impl;
using CyroTix.Server.Network.Lib.Listener;

namespace CyroTix.Server.Network.Lib.Channel
{
  [ComVisible(false)]
  public static class ChannelManager
  {
    /// <summary>
    /// Every read and write of this list happens inside lock (Lock), and the list itself is never
    /// handed out.
    /// </summary>
    private static readonly List<ICommunicationChannel> Channels;
    private static readonly object Lock;
    /// <summary>
    /// Each thread sees its own value, and it stays null until BindChannelToThread runs on that
    /// thread.
    /// </summary>
    [ThreadStatic]
    private static ICommunicationChannel _currentChannel;

    static ChannelManager()
    {
      Channels = new List<ICommunicationChannel>();
      Lock = new object();
      // The static constructor runs on first use of ChannelManager, so this subscription only
      // exists from that point on.
      ListenerManager.OnStreamEstablished += ChannelManager_OnStreamEstablished;
    }

    public static event OnNewChannelHandler OnNewChannel;
    public static event OnChannelClosedHandler OnChannelRemoved;

    public static void CloseAll()
    {
      lock (Lock)
      {
        // Closing a channel raises OnClose, which calls Remove on this same list; iterating a copy
        // keeps the loop valid, and the Monitor lock is reentrant, so Remove can take it again on
        // this thread.
        var array = Channels.ToArray();
        foreach (ICommunicationChannel channel in array)
        {
          try
          {
            channel.Close();
          }
          catch (Exception e)
          {
            // A channel that throws is logged and the remaining channels are still closed.
            LogWrapper.LogException(e, "shutdown: problem by closing channel", LogCategories.None);
          }
        }
      }
    }

    public static int ChannelCount
    {
      get
      {
        lock (Lock)
        {
          return Channels.Count;
        }
      }
    }

    public static void BindChannelToThread(ICommunicationChannel channel)
    {
      // Passing null clears the binding, so ResolveChannel falls back to the client or server
      // rule.
      _currentChannel = channel;
    }

    /// <summary>
    /// Order matters: a thread-bound channel wins even on a client; only without one does the
    /// client check yield null.
    /// </summary>
    public static ICommunicationChannel ResolveChannel()
    {
      if (_currentChannel != null)
        return _currentChannel;

      if (CallableFactory.IsClient)
        return null;
      
      return ServerCommunicationChannel.ServerChannel;
    }

    public static void Add(ICommunicationChannel channel)
    {
      lock (Lock)
      {
        Channels.Add(channel);
      }
      // The subscription and the event run outside the lock, so slow handlers don't hold up other
      // threads using the list.
      channel.OnClose += Channel_OnClose;
      OnNewChannel?.Invoke(channel);
    }

    public static void Remove(ICommunicationChannel channel)
    {
      lock (Lock)
      {
        // List.Remove drops the first matching entry and does nothing if the channel is absent,
        // but OnChannelRemoved is raised either way.
        Channels.Remove(channel);
      }
      OnChannelRemoved?.Invoke(channel);
    }

    public static void ChannelManager_OnStreamEstablished(ICommunicationChannel channel)
    {
      Add(channel);
    }

    public static void Channel_OnClose(object source)
    {
      ICommunicationChannel channel = (ICommunicationChannel)source;
      // Unsubscribing first means a later OnClose from the same channel no longer reaches Remove.
      channel.OnClose -= Channel_OnClose;
      Remove(channel);
    }
  }
}
