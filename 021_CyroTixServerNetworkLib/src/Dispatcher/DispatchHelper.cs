/*
 * Static pass-through that resolves an ICallDispatcher from UnityBase on first use and forwards
 * message dispatch and hook registration or waiting to it.
 */
using System;
using CyroTix.Framework.Unity;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Message;

namespace CyroTix.Server.Network.Lib.Dispatcher
{
  public static class DispatchHelper
  {
    private static volatile ICallDispatcher _callDispatcher;

    /// <summary>
    /// Resolution is lazy: concurrent first calls may each call Resolve, and whichever assignment
    /// lands last is the one kept.
    /// </summary>
    private static ICallDispatcher Dispatcher => _callDispatcher ?? (_callDispatcher = UnityBase.Resolve<ICallDispatcher>());

    public static void Dispatch(TransportMessage msg, ICommunicationChannel channel)
    {
      Dispatcher.Dispatch(msg, channel);
    }

    public static TransportMessage Hook(Guid messageId, int timeout)
    {
      return Dispatcher.Hook(messageId, timeout);
    }

    public static void RegisterHook(ICommunicationChannel channel, Guid messageId)
    {
      Dispatcher.RegisterHook(channel, messageId);
    }

    public static void UnregisterHook(ICommunicationChannel channel, Guid messageId)
    {
      Dispatcher.UnregisterHook(channel, messageId);
    }
  }
}
