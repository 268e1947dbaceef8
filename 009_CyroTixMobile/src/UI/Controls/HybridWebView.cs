using System;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls
{
    /// <summary>
    /// Web view whose page script can call back into the app: the platform renderer passes the
    /// data a script sends to <see cref="InvokeAction"/>, which hands it to the registered action.
    /// </summary>
    public class HybridWebView : WebView
    {
        private Action<string> _action;

        /// <summary>
        /// Registers the action that receives the data sent by page script; a later call replaces
        /// it.
        /// </summary>
        public void RegisterAction(Action<string> callback)
        {
            _action = callback;
        }

        /// <summary>
        /// Drops the registered action.
        /// </summary>
        public void Cleanup()
        {
            _action = null;
        }

        /// <summary>
        /// Hands data sent by page script to the registered action; without one it is ignored.
        /// </summary>
        public void InvokeAction(string data)
        {
            _action?.Invoke(data);
        }
    }
}
