/*
 * Keeps one process-wide registry of listeners and builds it lazily from ListenerFactory on the
 * first StartListeners call. It funnels each registered listener's OnChannelEstablished into the
 * single static OnStreamEstablished event. Registration subscribes the forwarding handler and
 * removal unsubscribes it, so a listener stops forwarding only once it goes through
 * RemoveListener. Stopping carries on past listeners that fail.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Configuration;

namespace CyroTix.Server.Network.Lib.Listener
{
    [ComVisible(false)]
    public static class ListenerManager
    {
        #region Members

        private static List<ListenerAdapter> _listeners = new List<ListenerAdapter>();
        private static bool _listenersLoaded;
        #endregion

        #region Events
        public static event OnChannelEstablished OnStreamEstablished;
        #endregion

        #region Methods

        public static void AddListener(ListenerAdapter listener)
        {
            // IndexOf uses the list's equality check, so registering the same instance twice
            // throws instead of subscribing the handler twice and forwarding each channel twice.
            if (_listeners.IndexOf(listener) >= 0)
            {
                throw new Exception("listener already registered");
            }

            listener.OnChannelEstablished += ListenerOnChannelEstablished;
            _listeners.Add(listener);
            LogWrapper.Write("Listener successfully loaded: " + listener.Name, LogCategories.Info);
        }

        public static void RemoveListener(ListenerAdapter listener)
        {
            if (_listeners.IndexOf(listener) < 0)
            {
                throw new Exception("listener not registered");
            }

            listener.OnChannelEstablished -= ListenerOnChannelEstablished;
            _listeners.Remove(listener);
            LogWrapper.Write("Listener successfully removed: " + listener.Name + "/" + listener.Protocol,
                LogCategories.Info);
        }

        /// <summary>
        /// Starts the registered listeners of the network service
        /// </summary>
        public static void StartListeners(INetworkConfiguration conf)
        {
            // Only the first call builds and registers the factory's listeners. Later calls
            // restart whatever is registered without building duplicates.
            if (!_listenersLoaded)
            {
                foreach (var name in ListenerFactory.GetListeners())
                {
                    ListenerManager.AddListener(ListenerFactory.BuildUp(name, conf));
                }
                _listenersLoaded = true;
            }

            foreach (var listener in _listeners)
            {
                listener.Start();
            }
        }

        /// <summary>
        /// Stops the listeners.
        /// </summary>
        public static void StopListeners()
        {
            foreach (var listener in _listeners)
            {
                // Each Stop is wrapped on its own, so a failing listener is logged and the
                // remaining ones are still stopped.
                try
                {
                    listener.Stop();
                }
                catch (Exception e)
                {
                    LogWrapper.LogException(e, "unable to stop listener", LogCategories.None, true);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// A list assigned here is used directly by start and stop. Its listeners get no forwarding
        /// subscription unless they were added through AddListener.
        /// </summary>
        public static List<ListenerAdapter> ListenersCollection
        {
            get { return _listeners; }
            set { _listeners = value; }
        }

        #endregion

        #region Eventhandlers
        private static void ListenerOnChannelEstablished(ListenerAdapter source, ICommunicationChannel channel)
        {
            // The source listener is dropped, and with no subscriber the channel is simply not
            // passed on.
            OnStreamEstablished?.Invoke(channel);
        }
        #endregion
    }
}
