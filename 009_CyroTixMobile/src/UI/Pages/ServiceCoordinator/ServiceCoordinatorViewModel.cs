/*
 * Loads favorites from the selection server and turns them into tree groups for the Service
 * Coordinator view. Refresh replaces Items with the new groups. On failure it logs the exception
 * and rethrows it.
 */
using System;
using System.Collections.ObjectModel;
using CyroTix.Framework;
using CyroTix.Framework.Logging;
using CyroTix.Server.Network.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Interface;
using CyroTix.Selection.Common.Server;
using CyroTix.Selection.Common.ServiceCoordinator;
using CyroTix.Toolkit.PersonnelFunction;

namespace CyroTix.Mobile.UI.Pages.ServiceCoordinator
{
    public class ServiceCoordinatorViewModel
    {
        public ObservableCollection<GroupInfo> Items { get; set; }

        public void Refresh()
        {
            try
            {
                // If loading throws, Items keeps its old value, which is null before the first
                // success.
                var favorites = CallableFactory.Call<ISelectionApi>().LoadFavorites(null, false, false);
                var itemsSource = TreeviewItemsSourceFactory.Create(favorites, true);

                var groups = itemsSource.Groups;

                Items = groups;
            }
            catch (Exception exception)
            {
                LogWrapper.LogException(exception, "Method: Refresh", LogCategories.None);
                throw;
            }
        }
    }
}
