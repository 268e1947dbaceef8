/*
 * Implements IConfigurationClientApi by forwarding its one cache-clearing call, named via nameof,
 * to the injected proxy's FakeInvoke.
 */
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.Configuration.Lib.AppCommunication
{
  /// <inheritdoc cref="IConfigurationClientApi" />
  public class ConfigurationClientApiMockUp : IConfigurationClientApi
  {
    private IProxy _proxy;

    /// <inheritdoc />
    public ConfigurationClientApiMockUp(IProxy proxy)
    {
      _proxy = proxy;
    }

    /// <inheritdoc />
    public void ClearSvoAccessManagerCache(string installId)
    {
      _proxy.FakeInvoke(nameof(ClearSvoAccessManagerCache), installId);
    }
  }
}
