/*
 * Builds an IDefManager for a given installId string; Create is its only member.
 */
namespace CyroTix.DefLib.Access
{
	public interface IDefManagerFactory
	{
		 IDefManager Create(string installId);
	}
}
