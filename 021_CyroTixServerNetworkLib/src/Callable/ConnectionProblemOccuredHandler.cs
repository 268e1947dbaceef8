/*
 * Its bool result steers CallableFactory's retry and reconnect decisions after connection
 * problems.
 */
using CyroTix.Framework.ValueTypes;

namespace CyroTix.Server.Network.Lib.Callable
{
	public delegate bool ConnectionProblemOccuredHandler(ConnectionProblem problem, string message);
}
