/*
 * Creates an array of security token authenticators.
 */
namespace CyroTix.Server.Network.Lib.Security
{
    public interface ISecurityTokenAuthenticatorFactory
    {
        ISecurityTokenAuthenticator[] CreateAuthenticators();
    }
}
