using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CyroTix.Toolkit.Extension
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// Only attributes declared directly on the member are considered, because inherit is
        /// false; when several are present, the first one wins.
        /// </summary>
        public static T? GetCustomAttribute<T>(this MethodInfo targetType)
            where T : Attribute
        {
            var attribs = targetType.GetCustomAttributes(typeof(T), false);
            // ReSharper disable once UseNullPropagation
            return attribs.Length > 0 ? attribs[0] as T : null;
        }

        /// <summary>
        /// GetField returns null for an unknown name, so the following call throws
        /// NullReferenceException.
        /// </summary>
        public static T? GetCustomAttributeFromFieldValue<T>(this Type targetType, string nameOfEnumValue)
            where T : Attribute
        {
            // ReSharper disable once PossibleNullReferenceException
            var attribs = targetType.GetField(nameOfEnumValue).GetCustomAttributes(typeof(T), false);
            // ReSharper disable once UseNullPropagation
            return attribs.Length > 0 ? attribs[0] as T : null;
        }

        public static T? GetCustomAttribute<T>(this Type targetType)
            where T : Attribute
        {
            var attribs = targetType.GetCustomAttributes(typeof(T), false);
            // ReSharper disable once UseNullPropagation
            return attribs.Length > 0 ? attribs[0] as T : null;
        }

        /// <summary>
        /// GetTypes throws ReflectionTypeLoadException when some types in the assembly cannot be
        /// loaded.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithCustomTypes(this Assembly asm,
            Type customType)
        {
            return asm.GetTypes()
                .Where(s => s.GetCustomAttributes(customType, false).Length > 0);
        }

        /// <summary>
        /// GetMethods returns only public methods, including inherited ones.
        /// </summary>
        public static IEnumerable<MethodInfo> GetMethodsWithCustomType(this Type type, Type customType)
        {
            return type.GetMethods()
                .Where(s => s.GetCustomAttributes(customType, false).Length > 0);
        }
    }
}
