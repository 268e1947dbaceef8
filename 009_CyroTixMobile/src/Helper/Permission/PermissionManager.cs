/*
 * Static front for the platform permission service; each check is forwarded to an
 * IPermissionManager taken from the Bootstrapper container.
 */
using System.Threading.Tasks;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Interface.Permission;
using Unity;

namespace CyroTix.Mobile.Helper.Permission {
    public static class PermissionManager {

        private static readonly IPermissionManager ResolvedPermissionManager;

        /// <summary>
        /// Resolution happens once, when the class is first used, so the container must already
        /// hold a registration for IPermissionManager at that point.
        /// </summary>
        static PermissionManager() {
            ResolvedPermissionManager = Bootstrapper.Container.Resolve<IPermissionManager>();
        }

        public static async Task<bool> CheckPermission(PermissionType permissionType) {
            return await ResolvedPermissionManager.CheckPermission(permissionType);
        }
    }
}
