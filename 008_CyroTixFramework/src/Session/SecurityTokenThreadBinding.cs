namespace CyroTix.Framework.Session
{
/// <summary>
/// Use this class if you want to temporarily bind your SecurityToken to current thread. At the end of
/// using block, if you had had SecurityToken already binded, then it will restored.
/// </summary>
/// <example>
/// <![CDATA[
/// using(new SecurityTokenThreadBinding(myToken))
///     Thread.Sleep(30000); 
/// ]]>
/// </example>
public sealed class SecurityTokenThreadBinding : System.IDisposable
{
    private SecurityToken _currentToken;
    private readonly SecurityToken _oldBind;
    private bool _disposed;
    public static bool NoErrorOnShutDown;

    /// <summary>
    /// Just simple binder; if 'st' is null then do nothing
    /// </summary>
    /// <param name="st">SecurityToken object</param>
    /// <param name="secureBinding">true if secure binding</param>
    public SecurityTokenThreadBinding(SecurityToken st, bool secureBinding = false)
    {
        // if we do null-binding we just do nothing
        if (st == null)
            return;
        // we don't need rebind if we already have such binding
        SecurityToken currentToken = SecurityToken.FromThread();
        // Matching on Secret, not reference, means an equal token already bound is left alone and
        // Dispose then does nothing, since both fields stay null.
        if (currentToken != null && currentToken.Secret == st.Secret)
            return;
        // OK init
        _oldBind = currentToken;
        _currentToken = st;
        // _disposed stays true while AppendToThread runs, so if it throws, a later Dispose throws
        // instead of removing a binding that was never made.
        _disposed = true;
        st.AppendToThread(secureBinding);
        _disposed = false;
    }

    /// <summary>
    /// Do dispose
    /// </summary>
    public void Dispose()
    {
        // A second Dispose throws ArgumentException rather than being ignored.
        if (_disposed)
            throw new System.ArgumentException(
                              $"{nameof(SecurityTokenThreadBinding)} cannot be disposed twice");
        _disposed = true;
        _currentToken?.RemoveFromThread();
        // The earlier token is re-attached with secureBinding false, whatever binding it
        // originally had.
        _oldBind?.AppendToThread(false);

        _currentToken = null;
    }
}
}
