/*
 * Declares an asynchronous check of whether one PermissionType is granted.
 */
using CyroTix.Mobile.Helper.Permission;
using System.Threading.Tasks;

namespace CyroTix.Mobile.Interface.Permission
{
    public interface IPermissionManager
    {
        Task<bool> CheckPermission(PermissionType permissionType);
    }
}
