/*
 * Permission kinds the app handles; AndroidReadPhoneState implicitly takes the value 5.
 */
namespace CyroTix.Mobile.Helper.Permission
{
    public enum PermissionType
    {
        Camera = 1,
        Storage = 2,
        Microphone = 3,
        iOSPhotos = 4,
        AndroidReadPhoneState
    }
}
