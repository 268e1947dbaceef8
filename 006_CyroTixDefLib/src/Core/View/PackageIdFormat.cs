using System.Linq;

namespace CyroTix.DefLib.Core.View
{
    /// <summary>
    /// Stored form of package id lists, the same as CardTab.PackageIdStore: "3 7" for {3, 7},
    /// "" for empty or {0}; "" reads back as {0}.
    /// </summary>
    internal static class PackageIdFormat
    {
        internal static string ToStore(int[] packageId)
        {
            if (packageId == null || packageId.Length == 0 || (packageId.Length == 1 && packageId[0] == 0))
            {
                return "";
            }
            return packageId.Aggregate("", (c, p) => c + " " + p).Trim();
        }

        internal static int[] FromStore(string value)
        {
            return string.IsNullOrEmpty(value)
                ? new int[1]
                : value.Split(' ').Select(int.Parse).ToArray();
        }
    }
}
