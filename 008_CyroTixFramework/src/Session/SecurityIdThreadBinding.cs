namespace CyroTix.Framework.Session
{
/// <summary>
/// Binds a security id (not a whole token) to the current thread for the calls made inside the using block; the id
/// bound before is restored at its end.
/// </summary>
public sealed class SecurityIdThreadBinding : System.IDisposable
{
    private readonly System.Guid? _oldId;

    public SecurityIdThreadBinding(System.Guid securityId)
    {
        _oldId = SecurityToken.GetCurrentSecurityId();
        SecurityToken.AppendSecurityId(securityId);
    }

    public void Dispose()
    {
        SecurityToken.AppendSecurityId(_oldId);
    }
}
}
