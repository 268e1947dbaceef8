using CyroTix.Framework.Session;

namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// Represents a factory that creates <see cref="RightsSettings"/>.
    /// </summary>
    public interface IRightsSettingsFactory
    {
        /// <summary>
        /// Creates <see cref="RightsSettings"/> for the supplied user.
        /// </summary>
        /// <param name="securityToken">User whose settings should be created.</param>
        /// <returns>The user rights in the form of <see cref="RightsSettings"/>.</returns>
        RightsSettings CreateRightsSettings(SecurityToken securityToken);
    }
}
