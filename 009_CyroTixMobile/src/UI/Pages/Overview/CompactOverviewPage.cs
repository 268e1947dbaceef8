/*
 * Builds the compact overview navigation page and titles it with the current client's name and the
 * install id from the thread's security token. It passes BuildPage a factory that creates a
 * CompactOverviewView bound to this page, and View reads that content back. The client lookup runs
 * in the constructor before BuildPage. If the lookup fails or finds no match, the name is null and
 * the title begins with " - ".
 */
using System;
using System.Linq;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using static CyroTix.Mobile.UI.Settings.UiResource;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Server.VfmApi.Lib.Client;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Overview
{
    public sealed class CompactOverviewPage : NavPage
    {
        #region Construction
        public CompactOverviewPage(NavPage previousPage)
        {
            var currentMandant = this.GetCurrentMandant();
            this.BuildPage(previousPage,
                () => { return new CompactOverviewView(this); },
                currentMandant?.ClientName
                + " - "
                + SecurityToken.FromThread()?.InstallId);
        }
        #endregion

        #region Members
        /// <summary>
        /// Casts ContentView to CompactOverviewView, so any other content type throws
        /// InvalidCastException, while a null ContentView yields null.
        /// </summary>
        public CompactOverviewView View { get { return (CompactOverviewView)this.ContentView; } }
        #endregion

        #region Access
        public override string PageName { get { return "CompactOverview"; } }


        private ClientContext GetCurrentMandant()
        {
            try
            {
                // FirstOrDefault returns null when no client's ClientId equals the token's
                // MandantId. If FromThread returns null, the MandantId access throws and the catch
                // below handles it.
                return CallableFactory.Call<IMandantApi>().GetAllMandants().FirstOrDefault(item => item.ClientId == SecurityToken.FromThread().MandantId);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex,
                    "unable to get mandant Id, Method: GetCurrentMandant");
                // The null-conditional chain skips the alert when no view or container page
                // exists, and the method still returns null.
                View?.ContainerPage?.DisplayAlert(
                        DisplayMessage.AlertWarningTitle,
                        DisplayMessage.NavigatingBackFailed,
                        DisplayMessage.AlertCancelText);
                return null;
            }
        }
        #endregion
    }
}
