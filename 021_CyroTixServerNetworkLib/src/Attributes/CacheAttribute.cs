/*
 * Marks a method for result caching: the token behavior goes into the cache key, and Behavior
 * picks the cached wrapper or a new one.
 */
using System;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Network.Lib.Attributes
{
	public enum CacheBehavior
	{
		ReturnCacheObject,
		ReturnClonedObject
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CacheAttribute : Attribute
	{
		public CacheAttribute(CacheSecurityTokenBehavior securityTokenBehavior)
		{
			SecurityTokenBehavior = securityTokenBehavior;
		}
		
		public CacheSecurityTokenBehavior SecurityTokenBehavior { get; set; }

		/// <summary>
		/// Defaults to ReturnCacheObject, the first enum member.
		/// </summary>
		public CacheBehavior Behavior { get; set; }
	}
}
