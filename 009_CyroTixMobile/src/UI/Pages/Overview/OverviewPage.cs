/*
 * Builds the overview page whose content is an OverviewView and whose title joins the current
 * client's name with the install id of the thread's security token.
 */
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Mobile.UI.Controls;
using CyroTix.Mobile.UI.Settings;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Server.VfmApi.Lib.Client;
using System;
using System.Linq;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Pages.Overview
{
    public class OverviewPage : NavPage
    {
        public OverviewPage(NavPage previousPage)
        {
            var mandant = GetCurrentMandant();
            // If the lookup returned null, the null client name concatenates as empty, which gives
            // a title of " - " followed by the install id.
            BuildPage(
                previousPage,
                () => new OverviewView(this),
                mandant?.ClientName + " - " + SecurityToken.FromThread()?.InstallId
                );
        }

        /// <summary>
        /// Casts the base page's ContentView, so it throws InvalidCastException if that holds any
        /// other view type.
        /// </summary>
        public OverviewView View => (OverviewView)ContentView;

        public override string PageName => "Overview";

        private ClientContext GetCurrentMandant()
        {
            try
            {
                // Matches the client by the token's MandantId, and FirstOrDefault yields null when
                // no client has that id.
                return CallableFactory.Call<IMandantApi>().GetAllMandants().FirstOrDefault(item => item.ClientId == SecurityToken.FromThread().MandantId);
            }
            catch (Exception ex)
            {
                // The view is not yet assigned during construction, in which case no alert is
                // shown.
                LogWrapper.LogException(ex, "unable to get mandant Id, Method: GetCurrentMandant");
                ((Page)View?.ContainerPage)?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.NavigatingBackFailed, UiResource.DisplayMessage.AlertCancelText);
                return null;
            }
        }
    }
}
