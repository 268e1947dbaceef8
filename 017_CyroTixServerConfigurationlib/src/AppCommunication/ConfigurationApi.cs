using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Network.Lib.Dispatcher;

namespace CyroTix.Server.Configuration.Lib.AppCommunication
{
  /// <summary>
  /// Server side of <see cref="IConfigurationApi"/>: the configuration model of the system settings (package
  /// <see cref="SvoAccessManager.SystemSvo"/>, <see cref="DynamicConfigurationModel.GetSvoXmlFromPackage"/>) and the
  /// installation's stored values, one row per language and DbTargetString in the table T_SVO of its database.
  /// </summary>
  public class ConfigurationApi : IConfigurationApi
  {
    /// <inheritdoc />
    public IReadOnlyDictionary<int, DynamicConfigurationModel> LoadConfigurationModels(string installId)
    {
      var packageId = SvoAccessManager.SystemSvo;
      return new Dictionary<int, DynamicConfigurationModel>
      {
        { packageId, DynamicConfigurationModel.LoadFromXmlString(packageId, DynamicConfigurationModel.GetSvoXmlFromPackage(installId, packageId)) }
      };
    }

    /// <summary>
    /// The stored values by language; a caller other than the server does not get the values of secure editors.
    /// </summary>
    public IReadOnlyDictionary<LHLangs, IReadOnlyDictionary<string, string>> Load(string installId, CallSource callSource = CallSource.Server)
    {
      var models = callSource == CallSource.Server ? null : LoadConfigurationModels(installId);
      var values = new Dictionary<LHLangs, Dictionary<string, string>>();
      using (var set = DbConnectionPool.Pool(installId).ExecuteQuery<DataSetRecordSet>(new Statement("SELECT LANGID, TARGET, SVOVALUE FROM T_SVO"), false, false))
      using (var reader = set.CreateDataReader())
      {
        while (reader.Read())
        {
          var target = (string)reader["TARGET"];
          if (models != null && DynamicConfigurationModel.IsSecure(installId, target, models))
            continue;
          var lang = (LHLangs)Convert.ToInt32(reader["LANGID"]);
          if (!values.TryGetValue(lang, out var forLang))
            values[lang] = forLang = new Dictionary<string, string>();
          forLang[target] = reader["SVOVALUE"] == DBNull.Value ? null : (string)reader["SVOVALUE"];
        }
      }
      return values.ToDictionary(x => x.Key, x => (IReadOnlyDictionary<string, string>)x.Value);
    }

    /// <summary>
    /// Writes the values that differ from the stored ones and removes the targets of <paramref name="deleteList"/> in
    /// every language, in one transaction.
    /// </summary>
    public void FindChangesAndSave(string installId, Dictionary<LHLangs, Dictionary<string, string>> fullSvoCollection, List<string> deleteList)
    {
      var stored = Load(installId);
      var deleted = new HashSet<string>(deleteList ?? new List<string>());
      using (var transaction = DbConnectionPool.Pool(installId).CreateTransaction(installId))
      {
        foreach (var target in deleted)
        {
          transaction.ExecuteNonQuery(new Statement("DELETE FROM T_SVO WHERE TARGET = @target",
            new Dictionary<string, object> { { "target", target } }), false);
        }
        foreach (var lang in fullSvoCollection)
        {
          stored.TryGetValue(lang.Key, out var storedForLang);
          foreach (var value in lang.Value)
          {
            string old = null;
            var exists = storedForLang != null && !deleted.Contains(value.Key) && storedForLang.TryGetValue(value.Key, out old);
            if (exists && old == value.Value)
              continue;
            var args = new Dictionary<string, object> { { "lang", (int)lang.Key }, { "target", value.Key }, { "value", (object)value.Value ?? DBNull.Value } };
            transaction.ExecuteNonQuery(new Statement(exists
              ? "UPDATE T_SVO SET SVOVALUE = @value WHERE LANGID = @lang AND TARGET = @target"
              : "INSERT INTO T_SVO (LANGID, TARGET, SVOVALUE) VALUES (@lang, @target, @value)", args), false);
          }
        }
        transaction.Commit();
      }
    }

    /// <summary>
    /// Drops the server's settings of the installation; the next read loads models and values afresh.
    /// </summary>
    public void ClearSvoAccessManagerCache(string installId)
    {
      SvoAccessManager.Instance(installId).Clear();
    }

    /// <inheritdoc />
    public void Save(string installId, Dictionary<LHLangs, Dictionary<string, string>> changes) => throw new NotSupportedException();

    /// <inheritdoc />
    public void RemoveValueFromDb(string target) => throw new NotSupportedException();

    /// <inheritdoc />
    public Dictionary<int, string> UpgradeSvoDefinitions(string installId) => throw new NotSupportedException();

    /// <inheritdoc />
    public string UpgradeSvoDefinitionForPackage(string installid, int packageId) => throw new NotSupportedException();

    /// <inheritdoc />
    public DynamicConfigurationModel LoadConfigurationModel(string installId, int packageId) => throw new NotSupportedException();
  }
}
