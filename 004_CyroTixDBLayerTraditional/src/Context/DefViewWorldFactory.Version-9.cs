/*
 * Builds a DefViewWorld for the current thread's session: "DEF" when the token has no user id,
 * otherwise the token's DefWorld.
 */
using CyroTix.DefLib.Access.View;
using CyroTix.Framework.Session;

namespace CyroTix.DBLayer.Traditional.Context
{
	public abstract class DefViewWorldFactory
	{
		public static DefViewWorld CreateDefViewWorld()
		{
			var securityToken = SecurityToken.FromThread();
			return string.IsNullOrEmpty(securityToken.UserId)
				? DefViewWorld.CreateDefViewWorld("DEF")
				: DefViewWorld.CreateDefViewWorld(securityToken.DefWorld);
		}
	}
}
