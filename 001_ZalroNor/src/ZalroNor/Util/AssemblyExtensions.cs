using System;
using System.Linq;
using System.Reflection;

namespace ZalroNor.Util
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// The assembly's types without failing on types that cannot be loaded: when GetTypes throws
        /// ReflectionTypeLoadException, the types that did load are returned.
        /// </summary>
        public static Type[] GetTypesSecure(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
