/*
 * Runs the startup preload in a fixed order and times it with an AppWatch. It builds the
 * definition view world, then preloads the image cache, then preloads the script cache for the
 * current thread's install id. The loading view's status text is updated before each step.
 */
namespace CyroTix.Mobile.Helper
{
    /// <summary>
    /// Helper class for pre-loading components
    /// </summary>
    using System;

    using CyroTix.DefLib.Access.View;
    using CyroTix.Framework.Session;
    using CyroTix.MultiLang;
    using CyroTix.Mobile.UI.Controls.Alert;
    using CyroTix.Process.Lib.Cache;
    using CyroTix.Shared.Controls.DrawingContext;
    using CyroTix.Toolkit.Util.Performance;

    /// <summary>
    /// LoadHelper.
    /// </summary>
    public static class LoadHelper
    {
        #region Methods

        /// <summary>
        /// Preloads this instance.
        /// </summary>
        /// <returns><c>true</c>, if preload was successful, <c>false</c> otherwise.</returns>
        public static bool Preload()
        {
            // The watch ends when the using block exits, also when a step throws.
            using (new AppWatch(AppCounter.Framework_Preload, AppCounter.Framework_Request, "preload took: "))
            {
                LoadingView.Instance.Status = "8711#Lade Datenstrukturen...".T();
                if (DefViewWorld.CreateDefViewWorld() == null)
                {
                    // A missing world throws instead of returning false, so the only result this
                    // method returns is true.
                    throw new ArgumentException("defworld could not be loaded");
                }

                var text = "8709#Lade Bilder...".T();
                LoadingView.Instance.Status = text;
                ImageCache.Preload();

                LoadingView.Instance.Status = "9006#Lade Regeln...".T();
                // This needs a security token on the calling thread, because the script cache is
                // loaded for that token's install id.
                ScriptCache.Preload(SecurityToken.FromThread().InstallId);

                // This last status stays on the loading view after the method returns.
                LoadingView.Instance.Status = "8713#Lade Übersicht...".T();

                return true;
            }
        }

        #endregion
    }
}
