/*
 * Creates a DefManager for an installation, always with preload enabled.
 */
using CyroTix.DefLib.Access;

namespace CyroTix.DBLayer.Traditional.Context
{
	public class DefManagerFactory : IDefManagerFactory
	{
		#region IDefManagerFactory Members

		public IDefManager Create(string installId)
		{
			return new DefManager(installId, true);
		}

		#endregion
	}
}
