/*
 * Defines the base for network listeners. Each listener carries a name and a protocol type,
 * exposes abstract Start/Stop and channel events for subclasses to raise, and offers
 * TriggerOnStreamRequest so a subclass can poll its request handlers and accept a connection only
 * when every handler agrees.
 */
using System;
using System.Net.Sockets;
using CyroTix.Framework.Configuration;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Channel;
using CyroTix.Server.Network.Lib.Configuration;

namespace CyroTix.Server.Network.Lib.Listener
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class ListenerAdapter
    {
        #region Members
        private string _name;
        private Type _formatter;
        #endregion

        #region Events
        public abstract event OnChannelEstablishedDelegate OnChannelEstablished;
        public abstract event OnChannelPostInitDelegate OnChannelPostInit;
        #endregion

        public abstract void Start();
        public abstract void Stop();

        #region Propertties

        protected int MiSessionTimeout = 1200;

        public virtual string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public virtual Type Protocol
        {
            get { return this._formatter; }
            set { this._formatter = value; }
        }

        #endregion

        #region Constructor
        protected ListenerAdapter(string sListenerName)
        {
            this._name = sListenerName;
        }
        #endregion

        /// <summary>
        /// Combines the handlers' answers with a logical AND and stops at the first false, so later
        /// handlers are not invoked. An empty list yields true. Example: handlers returning true,
        /// false, true run only the first two, and the result is false.
        /// </summary>
        protected bool TriggerOnStreamRequest(object info, Delegate[] invocationList)
        {
            var result = true;
            foreach (OnStreamRequestHandler handler in invocationList)
            {
                var res = true;
                try
                {
                    res = handler.Invoke(this, info);
                }
                catch (Exception e)
                {
                    // this method is called from inside of critical connection establishing
                    // code part. any let-loose exception can cause the application to exit
                    LogWrapper.LogException(e, "unable to process OnStreamRequest delegate", LogCategories.None, true);
                    // A handler that throws counts as a refusal, after the exception has been
                    // logged.
                    res = false;
                }
                finally
                {
                    // all have to be true to be applicable
                    result &= res;
                }

                if (result == false)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Subclasses that can open a channel on demand must override this, because the base always
        /// throws NotSupportedException.
        /// </summary>
        public virtual ICommunicationChannel TriggerNewConnection()
        {
            throw new NotSupportedException();
        }
    }
}
