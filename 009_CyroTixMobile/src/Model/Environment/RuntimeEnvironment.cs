/*
 * Forwards platform name and current culture requests to the static Platform field, which must be
 * assigned before either method runs or a NullReferenceException follows.
 */
#region Using

using System.Globalization;

using CyroTix.Mobile.Interface.Platform;

#endregion

namespace CyroTix.Mobile.Model.Environment
{
    public static class RuntimeEnvironment
    {
        public static IPlatform Platform;

        public static string GetPlatformName()
        {
            return Platform.PlatformName;
        }

        public static CultureInfo GetCurrentCultureInfo()
        {
            return Platform.GetCurrentCultureInfo();
        }
    }
}
