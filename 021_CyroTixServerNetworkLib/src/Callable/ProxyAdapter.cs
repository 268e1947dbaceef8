/*
 * Base for IProxy implementations bound to an interface type, providing a caching wrapper around
 * call execution. CacheInvoke runs the delegate directly unless the method has a CacheAttribute
 * and is registered in the cache. In that case it looks up a key built from the method, the
 * thread's SecurityToken and the arguments, and invokes only on a miss.
 */
using System;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Attributes;

namespace CyroTix.Server.Network.Lib.Callable
{
	public abstract class ProxyAdapter : IProxy
	{
		protected ProxyAdapter(Type interfaceType)
		{
			TargetType = interfaceType ?? throw new NullReferenceException(nameof(interfaceType) + " cannot be null");
		}

		public MethodReturnValue CacheInvoke(MethodCall call, InvokeDelegate invokeDel)
		{
			var cacheAttribute = CallableCache.ResolveCacheAttriute(call.Api, call.Method);
			if (cacheAttribute == null)
				return invokeDel(call);

			var cacheMethodKey = new CallableCacheMethodKey(cacheAttribute.SecurityTokenBehavior, call.Api, call.Method);
			var cacheAttr = CallableCache.IsCacheMethod(cacheMethodKey);
			if (cacheAttr == null)
				return invokeDel(call);

			var ck = new CallableCacheKey(cacheMethodKey, SecurityToken.FromThread(), call.Arguments);

			var retval = CallableCache.RetrieveCacheValue(ck);

			if (retval == null)
			{
				var mr = invokeDel(call);
				// Failures are passed on and never cached, so the next call tries again.
				if (mr.Exception != null)
					return new MethodReturnValue(mr.Exception, null);
			
				// Only the return value is stored; out arguments are not kept.
				var newMr = new MethodReturnValue(null, mr.ReturnValue);
				CallableCache.InsertCacheValue(ck, newMr);

				retval = CallableCache.RetrieveCacheValue(ck);
			}

			// ReturnClonedObject returns a new MethodReturnValue around the cached ReturnValue
			// rather than the cached wrapper itself.
			if (cacheAttr.Behavior == CacheBehavior.ReturnClonedObject)
			{
				return new MethodReturnValue(null, retval.ReturnValue);
			}
			return retval;
		}

		protected Type TargetType { get; }

		public abstract object FakeInvoke(string methodName, object[] args);
	}
}
