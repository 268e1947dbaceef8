/*
 * Reasons passed to OnConnectionProblemOccured; CallableFactory raises EstablishFailed and
 * ConnectionLost.
 */
namespace CyroTix.Server.Network.Lib.Callable
{
	public enum ConnectionProblem
	{
		EstablishFailed,
		ConnectionLost,
		Expired
	}
}
