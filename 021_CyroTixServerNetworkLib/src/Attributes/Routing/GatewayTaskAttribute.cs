/*
 * Memberless method attribute; IGatewayApi.ResolveToken carries it.
 */
using System;

namespace CyroTix.Server.Network.Lib.Attributes.Routing
{
	[AttributeUsage(AttributeTargets.Method)]
	public class GatewayTaskAttribute : Attribute
	{
		
	}
}
