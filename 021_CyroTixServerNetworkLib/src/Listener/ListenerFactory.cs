using System;
using System.Net;
using CyroTix.Server.Network.Lib.Listener.Impl;

namespace CyroTix.Server.Network.Lib.Listener
{
    /// <summary>
    /// this defines the types of available listeners. this is only uses
    /// to build listener configuration files and creates the finally
    /// base configuration file
    /// </summary>
    public static class ListenerFactory
    {
        /// <summary>
        /// Return a list describes enabled listeners
        /// </summary>
        /// <returns></returns>
        public static string[] GetListeners()
        {
            // Every name returned here must be one BuildUp accepts.
            return new string[] { "vFMListener10" };
        }

        /// <summary>
        /// Builds a TCP listener on all local addresses at conf.ServerPort. Any other name throws
        /// ArgumentException.
        /// </summary>
        public static ListenerAdapter BuildUp(string name, Configuration.INetworkConfiguration conf)
        {
            if (name == "vFMListener10")
            {
                return new TCPListener(new IPEndPoint(IPAddress.Any, conf.ServerPort), name);
            }
            throw new ArgumentException("unknown name: " + name);
        }
    }
}
