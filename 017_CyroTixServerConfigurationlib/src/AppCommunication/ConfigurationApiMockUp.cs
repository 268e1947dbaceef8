/*
 * Implements IConfigurationApi by passing every call to the injected proxy's FakeInvoke, with the
 * method name taken from nameof and the arguments in their declared order. Methods that return a
 * value cast the proxy's object result to the interface's return type, so the proxy must return
 * that exact type for the given name. Void methods discard whatever the proxy returns. The proxy
 * is set once in the constructor and shared by all calls.
 */
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using System.Collections.Generic;

namespace CyroTix.Server.Configuration.Lib.AppCommunication
{
  /// <inheritdoc cref="IConfigurationApi" />
  public class ConfigurationApiMockUp : IConfigurationApi
  {
    /// <summary>
    /// Single proxy that receives every forwarded call; it is assigned only in the constructor.
    /// </summary>
    private IProxy _proxy;

    /// <inheritdoc />
    public ConfigurationApiMockUp(IProxy proxy)
    {
      _proxy = proxy;
    }

    /// <inheritdoc />
    public void Save(string installId, Dictionary<LHLangs, Dictionary<string, string>> changes)
    {
      _proxy.FakeInvoke(nameof(Save), installId, changes);
    }

    /// <inheritdoc />
    public void FindChangesAndSave(string installId, Dictionary<LHLangs, Dictionary<string, string>> fullSvoCollection, List<string> deleteList)
    {
      _proxy.FakeInvoke(nameof(FindChangesAndSave), installId, fullSvoCollection, deleteList);
    }

    /// <inheritdoc />
    public IReadOnlyDictionary<LHLangs, IReadOnlyDictionary<string, string>> Load(string installId, CallSource callSource)
    {
      // The cast needs the proxy to return an IReadOnlyDictionary keyed by language, or an
      // InvalidCastException is thrown here.
      return (IReadOnlyDictionary<LHLangs, IReadOnlyDictionary<string, string>>)_proxy.FakeInvoke(nameof(Load), installId, callSource);
    }

    /// <inheritdoc />
    public void RemoveValueFromDb(string target)
    {
      _proxy.FakeInvoke(nameof(RemoveValueFromDb), target);
    }

    /// <inheritdoc />
    public Dictionary<int, string> UpgradeSvoDefinitions(string installId)
    {
      // The cast here is to the concrete Dictionary type, so a read-only dictionary from the proxy
      // would not pass.
      return (Dictionary<int, string>)_proxy.FakeInvoke(nameof(UpgradeSvoDefinitions), installId);
    }

    /// <inheritdoc />
    public string UpgradeSvoDefinitionForPackage(string installid, int packageId)
    {
      // The name passed to the proxy is the method name, so the proxy has to answer
      // "UpgradeSvoDefinitionForPackage" with a string result.
      return (string)_proxy.FakeInvoke(nameof(UpgradeSvoDefinitionForPackage), installid, packageId);
    }

    /// <inheritdoc />
    public DynamicConfigurationModel LoadConfigurationModel(string installId, int packageId)
    {
      return (DynamicConfigurationModel)_proxy.FakeInvoke(nameof(LoadConfigurationModel), installId, packageId);
    }

    /// <inheritdoc />
    public IReadOnlyDictionary<int, DynamicConfigurationModel> LoadConfigurationModels(string installId)
    {
      return (IReadOnlyDictionary<int, DynamicConfigurationModel>)_proxy.FakeInvoke(nameof(LoadConfigurationModels), installId);
    }

    /// <inheritdoc />
    public void ClearSvoAccessManagerCache(string installId)
    {
      _proxy.FakeInvoke(nameof(ClearSvoAccessManagerCache), installId);
    }
  }
}
