using CyroTix.MultiLang;
using CyroTix.Package.Server;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CyroTix.Server.Configuration.Lib.AppCommunication
{
  /// <summary>
  /// The server side of <see cref="IConfigurationApi"/>: the configuration models are the system options (package 0)
  /// and the packages' option definitions; the option values of an installation are kept in <c>svo.json</c> in its
  /// data path (per language, target to value), written and read only here.
  /// </summary>
  public class ConfigurationApi : IConfigurationApi
  {
    private const string ValuesFile = "svo.json";
    private static readonly object FileLock = new object();

    /// <inheritdoc />
    public void Save(string installId, Dictionary<LHLangs, Dictionary<string, string>> changes)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Stores the full collection of values, without the targets of <paramref name="deleteList"/>.
    /// </summary>
    public void FindChangesAndSave(string installId, Dictionary<LHLangs, Dictionary<string, string>> fullSvoCollection, List<string> deleteList)
    {
      var values = fullSvoCollection.ToDictionary(lang => lang.Key,
        lang => lang.Value.Where(v => deleteList == null || !deleteList.Contains(v.Key)).ToDictionary(v => v.Key, v => v.Value));
      lock (FileLock)
      {
        File.WriteAllText(ValuesPath(installId), JsonConvert.SerializeObject(values, Formatting.Indented));
      }
    }

    /// <summary>
    /// The stored values per language; none when nothing was saved yet.
    /// </summary>
    public IReadOnlyDictionary<LHLangs, IReadOnlyDictionary<string, string>> Load(string installId, CallSource callSource = CallSource.Server)
    {
      Dictionary<LHLangs, Dictionary<string, string>> values = null;
      lock (FileLock)
      {
        var path = ValuesPath(installId);
        if (File.Exists(path))
          values = JsonConvert.DeserializeObject<Dictionary<LHLangs, Dictionary<string, string>>>(File.ReadAllText(path));
      }
      return (values ?? new Dictionary<LHLangs, Dictionary<string, string>>())
        .ToDictionary(lang => lang.Key, lang => (IReadOnlyDictionary<string, string>)lang.Value);
    }

    /// <inheritdoc />
    public void RemoveValueFromDb(string target)
    {
      throw new NotSupportedException();
    }

    /// <inheritdoc />
    public Dictionary<int, string> UpgradeSvoDefinitions(string installId)
    {
      throw new NotSupportedException();
    }

    /// <inheritdoc />
    public string UpgradeSvoDefinitionForPackage(string installid, int packageId)
    {
      throw new NotSupportedException();
    }

    /// <inheritdoc />
    public DynamicConfigurationModel LoadConfigurationModel(string installId, int packageId)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The system options (package 0) and the option models of the installation's packages.
    /// </summary>
    public IReadOnlyDictionary<int, DynamicConfigurationModel> LoadConfigurationModels(string installId)
    {
      var models = new Dictionary<int, DynamicConfigurationModel>
      {
        { 0, DynamicConfigurationModel.LoadFromXmlString(0, DynamicConfigurationModel.GetSvoXmlFromPackage(installId, 0)) }
      };
      // Without a package API on this server there are no package options.
      var packages = CallableFactory.Call<IPackageApi>()?.PackageSvoConfigurationFromAllPackages(installId);
      if (packages != null)
      {
        foreach (var package in packages.Where(p => p.Key != 0))
          models[package.Key] = DynamicConfigurationModel.LoadFromXmlString(package.Key, package.Value);
      }
      return models;
    }

    /// <summary>
    /// Drops the installation's loaded packages and values, so they are read again.
    /// </summary>
    public void ClearSvoAccessManagerCache(string installId)
    {
      SvoAccessManager.Instance(installId).Clear();
    }

    private static string ValuesPath(string installId)
    {
      return Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId), ValuesFile);
    }
  }
}
