/*
 * Keeps one process-wide Unity container behind static members and forwards every resolve call to
 * whichever container is current.
 */
using System;
using System.Linq;
using Unity;
using Unity.Resolution;

namespace CyroTix.Framework.Unity
{
    public static class UnityBase
    {
	    public static IUnityContainer Container { get; private set; }

		static UnityBase()
        {
            Container = new UnityContainer();
        }

        /// <summary>
        /// Disposes the current container before installing the passed one or a fresh empty one, so
        /// later resolutions see only the new registrations.
        /// </summary>
        public static void Reinit(UnityContainer container = null)
        {
            Container?.Dispose();
            Container = container ?? new UnityContainer();
        }
        
        public static T Resolve<T>(params ResolverOverride[] overrides)
        {
            return Container.Resolve<T>(overrides);
        }

        public static T Resolve<T>(string name, params ResolverOverride[] overrides)
        {
            return Container.Resolve<T>(name, overrides);
        }

        /// <summary>
        /// Resolves one instance per registration whose registered type is exactly T, using each
        /// registration's name.
        /// </summary>
        public static T[] ResolveAll<T>()
        {
            return Container.Registrations.Where(cm => cm.RegisteredType == typeof(T)).Select(x => (T)Resolve(x.RegisteredType, x.Name)).ToArray();
        }

        
		public static object Resolve(Type targetType, string name = null)
        {
            return Container.Resolve(targetType, name);
        }
    }
}
