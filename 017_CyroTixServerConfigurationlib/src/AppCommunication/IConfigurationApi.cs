using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model;
using CyroTix.Server.Network.Lib.Attributes;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Server.Network.Lib.Dispatcher;
using System.Collections.Generic;

namespace CyroTix.Server.Configuration.Lib.AppCommunication
{
  /// <summary>
  /// ConfigurationApi
  /// </summary>
  public interface IConfigurationApi
  {
    /// <summary>
    ///   Save values to database. Value for each single SVO, language and package is given. Use it for partial update for example
    ///   at the change of package id or language.
    ///   The Data is 3-dimensional and even so stored in the database.
    ///
    ///   <para>Key -> LHLang</para>
    ///   <para>Value -> Dic&lt;Key - SVO, Value -> Value&gt;</para>
    ///
    /// </summary>
    /// <param name="installId"></param>
    /// <param name="changes"></param>
    /// <returns></returns>
    [DataManagamentAdministratorPermission]
    void Save(string installId, Dictionary<LHLangs, Dictionary<string, string>> changes);

    /// <summary>
    ///   Save values to database, which current checked for changes. All values are given.
    ///
    ///   <para>Key -> LHLang</para>
    ///   <para>Value -> Dic&lt;Key - SVO, Value -> Value&gt;</para>
    ///
    /// </summary>
    /// <param name="installId"></param>
    /// <param name="fullSvoCollection"></param>
    /// <param name="deleteList"> Only values with changes will be send to server. Values which are not use anymore should be deleted from database.</param>
    /// <returns></returns>
    [DataManagamentAdministratorPermission]
    void FindChangesAndSave(string installId, Dictionary<LHLangs, Dictionary<string, string>> fullSvoCollection, List<string> deleteList);

    /// <param name="installId"></param>
    /// <param name="callSource"> Mark source where call will be started, because security is different by each call and those are managed by different GUI tools and to use different security constraints</param>
    /// <returns></returns>
    IReadOnlyDictionary<LHLangs, IReadOnlyDictionary<string, string>> Load(string installId, CallSource callSource = CallSource.Server);

    /// <summary>
    ///   Remove one value from the database
    /// </summary>
    /// <param name="target"></param>
    [DataManagementCustomizerPermission]
    void RemoveValueFromDb(string target);

    /// <summary>
    ///   Return all used packages, active and not, from the database. Upgrade is done svo by svo and package by package.
    ///   Packages are updated one after one and. Each package is in one single transaction.
    ///   After definition has done hand back changes and continue with each language and after each language with every
    ///   other package.
    ///   Definitions are executed where they are found. For each lang transaction will be closed.
    ///
    ///   isAdmin : all values set;
    ///   else only important values for test.
    /// </summary>
    /// <param name="installId"></param>
    /// <returns></returns>
    /// Key -> Package id
    /// Value -> Task, where are exceptions and what was done. Task is done. Nothing left.
    Dictionary<int, string> UpgradeSvoDefinitions(string installId);

    /// <summary>
    ///  Returns the remaining upgrade task for a given package
    /// </summary>
    /// <param name="installid"></param>
    /// <param name="packageId"></param>
    /// <returns></returns>
    string UpgradeSvoDefinitionForPackage(string installid, int packageId);

    /// <summary>
    ///   Load the configuration model of a single package
    /// </summary>
    /// <param name="installId"></param>
    /// <param name="packageId"></param>
    /// <returns></returns>
    DynamicConfigurationModel LoadConfigurationModel(string installId, int packageId);

    /// <summary>
    ///   Load configuration model. Status and values are without translation!
    /// </summary>
    /// <param name="installId"></param>
    /// <returns></returns>
    [Cache(CacheSecurityTokenBehavior.Ignore)]
    IReadOnlyDictionary<int, DynamicConfigurationModel> LoadConfigurationModels(string installId);

    /// <summary>
    ///   Command the server to reset the cache for a specific installation
    /// </summary>
    /// <param name="installId">The installation ID</param>
    void ClearSvoAccessManagerCache(string installId);
  }

  /// <summary>
  /// Configuration client API
  /// </summary>
  public interface IConfigurationClientApi
  {
    /// <summary>
    ///   Command the server to reset the cache for a specific installation
    /// </summary>
    /// <param name="installId">The installation ID</param>
    void ClearSvoAccessManagerCache(string installId);
  }
}
