namespace CyroTix.Server.Network.Lib.Security.Impl
{
    /// <summary>
    /// Hands the SecurityTokenManager the authenticators the program's start gives it.
    /// </summary>
    public class SecurityTokenAuthenticatorFactory : ISecurityTokenAuthenticatorFactory
    {
        private readonly ISecurityTokenAuthenticator[] _authenticators;

        public SecurityTokenAuthenticatorFactory(params ISecurityTokenAuthenticator[] authenticators)
        {
            _authenticators = authenticators;
        }

        public ISecurityTokenAuthenticator[] CreateAuthenticators()
        {
            return _authenticators;
        }
    }
}
