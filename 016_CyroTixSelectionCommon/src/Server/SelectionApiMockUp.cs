#pragma warning disable 659,660,661
using System;
using System.Collections.Generic;
using ZalroNor.Context;
using ZalneVio.Common.ComponentRole;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Data;
using CyroTix.Selection.Common.Output;
using CyroTix.Selection.Common.ServiceCoordinator;
using CyroTix.Selection.Common.Server.Data;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Serialization;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.RecordSet.Reader;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Export;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Selection.Common.Server
{
  /// <summary>
  /// Test double for ISelectionApi. It does no work of its own. Every member hands its method name
  /// and its arguments, in parameter order, to the proxy and returns what the proxy gives back. A
  /// change to the interface therefore needs a matching member here, or this class stops compiling.
  /// </summary>
  public class SelectionApiMockUp : ISelectionApi
  {
    private IProxy _proxy;

    public SelectionApiMockUp(IProxy proxy)
    {
      // The proxy is stored without a null check. A null proxy shows up only at the first call, as
      // a NullReferenceException, not here.
      _proxy = proxy;
    }

    /// <param name="outputtypeid">type id only (without namespace)</param>
    /// <param name="prop">"mandatorcategory" or "actiontype"</param>
    public List<Guid> ExistSettingsWithPropertyValue(string outputtypeid, string prop, string value)
    {
      // The string passed first is the only name the proxy sees for this call. It must match the
      // method name exactly. Renaming the method without changing the string leaves the proxy
      // seeing the old name. This holds for every member below.
      return (List<Guid>)_proxy.FakeInvoke("ExistSettingsWithPropertyValue", outputtypeid, prop, value);
    }

    #region Outputsets
    /// <summary>
    ///Deletes the given Outputset, also all Fieldsets referenced and not referenced by another Outputset will be deleted
    /// </summary>
    public void DeleteOutputset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId)
    {
      // The cascade to Fieldsets described above is not performed here. Only the call is reported.
      _proxy.FakeInvoke("DeleteOutputset", id, isDefault, personnelFunction, packageId);
    }
    #endregion

    #region CombiSelections
    public List<CombiSelectionData> GetCombiSelectionDatas(PersonnelFunction personnelFunction, int? packageIdOnly,
                                                           List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids)
    {
      // Casts to reference types let a null result pass through unchanged. Callers then receive
      // null, not an empty list.
      return (List<CombiSelectionData>)_proxy.FakeInvoke("GetCombiSelectionDatas", personnelFunction, packageIdOnly,
                                                         typeIds, standardonly, selTypeInfoMainTable, outputTypeId, notthisGuid, theseGuids);
    }

    public CombiSelectionData FillCombiSelectionData(PersonnelFunction personnelFunction, CombiSelectionData combiSelection)
    {
      return (CombiSelectionData)_proxy.FakeInvoke("FillCombiSelectionData", personnelFunction, combiSelection);
    }

    public void SaveCombiSelectionData(CombiSelectionData component, bool overwriteExisting, PersonnelFunction personnelFunction,
                                       List<Guid> availabilitiesToSave)
    {
      _proxy.FakeInvoke("SaveCombiSelectionData", component, overwriteExisting, personnelFunction, availabilitiesToSave);
    }

    public void DeleteCombiSelection(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId)
    {
      _proxy.FakeInvoke("DeleteCombiSelection", id, isDefault, personnelFunction, packageId);
    }
    #endregion

    #region ExportSettings
    public ExportSettingData FillExportSettingData(PersonnelFunction personnelFunction, ExportSettingData exportSettingData)
    {
      return (ExportSettingData)_proxy.FakeInvoke("FillExportSettingData", personnelFunction, exportSettingData);
    }

    public void SaveExportSettingData(ExportSettingData exportSettingData, bool overwriteExisting, PersonnelFunction personnelFunction,
                                      List<Guid> availabilitiesToSave)
    {
      _proxy.FakeInvoke("SaveExportSettingData", exportSettingData, overwriteExisting, personnelFunction, availabilitiesToSave);
    }

    public List<ExportSettingData> GetExportSettingDatas(PersonnelFunction personnelFunction, int? packageIdOnly, List<string> typeIds,
                                                         bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids)
    {
      return (List<ExportSettingData>)_proxy.FakeInvoke("GetExportSettingDatas", personnelFunction, packageIdOnly, typeIds,
                                                         standardonly, selTypeInfoMainTable, outputTypeId, notthisGuid, theseGuids);
    }

    public void DeleteExportSetting(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId)
    {
      _proxy.FakeInvoke("DeleteExportSetting", id, isDefault, personnelFunction, packageId);
    }
    #endregion

    #region FreeSqlSelections
    public DataTableSurrogate InternalGetFreeSqlResult(SqlString sqlString, int skip, int pagesize, IList<int> sortColumnIndexes, string filterwhereclause)
    {
      // skip, pagesize, the sort indexes and the filter clause are forwarded as given. No paging
      // or range check is applied here.
      return (DataTableSurrogate)_proxy.FakeInvoke("InternalGetFreeSqlResult", sqlString, skip, pagesize, sortColumnIndexes, filterwhereclause);
    }

    public int GetFreeSqlResultRecordCount(IAppContext env, string ruleName, IList<string> sqlParameters, string filterWhereClause)
    {
      // The cast to int unboxes the proxy's result. If the recorded result is null, this throws
      // NullReferenceException; if it is a boxed value of another type, such as a long, it throws
      // InvalidCastException. The same holds for every int and bool member.
      return (int)_proxy.FakeInvoke("GetFreeSqlResultRecordCount", env, ruleName, sqlParameters, filterWhereClause);
    }
    public DataTableSurrogate GetDataForFreeSql(IAppContext env, string ruleName, IList<string> sqlParameters, string filterWhereClause, int skip, int pagesize, IList<int> sortColumnIndexes)
    {
      return (DataTableSurrogate)_proxy.FakeInvoke("GetDataForFreeSql", env, ruleName, sqlParameters, filterWhereClause, skip, pagesize, sortColumnIndexes);
    }

    public void CheckFreeSqlRulePaging(IAppContext env, string ruleName, IList<string> sqlParameters, int pagesize)
    {
      // The result of the proxy is discarded. Any exception the proxy raises propagates to the
      // caller unchanged; void members keep this rule throughout.
      _proxy.FakeInvoke("CheckFreeSqlRulePaging", env, ruleName, sqlParameters, pagesize);
    }

    public DataSetRecordSet GetColors()
    {
      return (DataSetRecordSet)_proxy.FakeInvoke("GetColors");
    }

    public List<FreeSqlSelectionData> GetFreeSqlSelectionDatas(PersonnelFunction personnelFunction, int? packageIdOnly, bool? standardonly, 
      int? selTypeInfoMainTable, Guid? notthisGuid, List<Guid> theseGuids)
    {
      return (List<FreeSqlSelectionData>)_proxy.FakeInvoke("GetFreeSqlSelectionDatas", personnelFunction, packageIdOnly, standardonly, selTypeInfoMainTable,
                                                           notthisGuid, theseGuids);
    }

    public FreeSqlSelectionData FillFreeSqlSelectionData(PersonnelFunction personnelFunction, FreeSqlSelectionData selectionData)
    {
      return (FreeSqlSelectionData)_proxy.FakeInvoke("FillFreeSqlSelectionData", personnelFunction, selectionData);
    }

    public void SaveFreeSqlSelectionData(FreeSqlSelectionData selectionData, PersonnelFunction personnelFunction,
                                       List<Guid> availabilitiesToSave)
    {
      _proxy.FakeInvoke("SaveFreeSqlSelectionData", selectionData, personnelFunction, availabilitiesToSave);
    }

    public void DeleteFreeSqlSelection(Guid id, bool isStandardComponent, PersonnelFunction personnelFunction, int? packageId)
    {
      _proxy.FakeInvoke("DeleteFreeSqlSelection", id, isStandardComponent, personnelFunction, packageId);
    }

    public List<FreeSqlRuleData> GetFreeSqlRuleDatas(PersonnelFunction personnelFunction, int? packageIdOnly, bool? standardonly,
                                                     int? selTypeInfoMainTable, Guid? notthisGuid, List<Guid> theseGuids)
    {
      return (List<FreeSqlRuleData>)_proxy.FakeInvoke("GetFreeSqlRuleDatas", personnelFunction, packageIdOnly, standardonly, selTypeInfoMainTable, notthisGuid,
                                                      theseGuids);
    }

    public FreeSqlRuleData FillFreeSqlRuleData(PersonnelFunction personnelFunction, Guid id)
    {
      // Only the id is forwarded, not a data object to fill, unlike the Combi and Export Fill
      // members.
      return (FreeSqlRuleData)_proxy.FakeInvoke("FillFreeSqlRuleData", personnelFunction, id);
    }

    public void SaveFreeSqlRuleData(FreeSqlRuleData freeSqlRuleData, PersonnelFunction personnelFunction,
                                    List<Guid> availabilitiesToSave)
    {
      _proxy.FakeInvoke("SaveFreeSqlRuleData", freeSqlRuleData, personnelFunction, availabilitiesToSave);
    }
    #endregion

    #region components
    public bool UserCanUseFreeSqlRule(string ruleFullName, PersonnelFunction personnelFunction)
    {
      // Casting to bool unboxes the result, so a null recorded result throws instead of reading as
      // false.
      return (bool)_proxy.FakeInvoke("UserCanUseFreeSqlRule", ruleFullName, personnelFunction);
    }

    /// <returns>null or forbidden error message</returns>
    public List<string> UserCanDeleteCheck(Guid componentId, PersonnelFunction personnelFunction, bool isDefault, SelectionComponentTypeInfo selectionComponentTypeInfo, int? packageId)
    {
      // The list comes back exactly as the proxy returns it. Per the contract above, null means no
      // objection, so callers must not treat a null result as an error.
      return (List<string>)_proxy.FakeInvoke("UserCanDeleteCheck", componentId, personnelFunction, isDefault, selectionComponentTypeInfo, packageId);
    }

    /// <summary>
    /// Returns error message or null
    /// </summary>
    public string UserCanChangeIsStandardComponent(SelectionComponentTypeInfo selectionComponentTypeInfo, int? packageId)
    {
      // A null string from the proxy passes the cast and means there is no error message.
      return (string)_proxy.FakeInvoke("UserCanChangeIsStandardComponent", selectionComponentTypeInfo, packageId);
    }

    /// <returns>null or forbidden error message</returns>
    public List<string> UserCanUpdateCheck(PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave, bool isDefault, SelectionComponentTypeInfo selectionComponentTypeInfo, IComponentData componentData)
    {
      return (List<string>)_proxy.FakeInvoke("UserCanUpdateCheck", personnelFunction, availabilitiesToSave, isDefault, selectionComponentTypeInfo, componentData);
    }
    #endregion

    /// <summary>
    /// returns a list of all output types (type of DatabaseobjectDefinition) related to selections. Returns also the schema extension output type: DDODefinition
    /// </summary>
    public List<Type> GetOutputTypesList(string selectionComponentType, bool withOutputTypeEditorOnly)
    {
      // The returned list holds Type objects as the proxy supplies them. Nothing here filters them
      // by selection component type or by the editor flag.
      return (List<Type>)_proxy.FakeInvoke("GetOutputTypesList", selectionComponentType, withOutputTypeEditorOnly);
    }

    #region Lookups
    public List<Dictionary<FKenns, object>> ReadPredsuccessors(int direction, Guid? actTransGuid, ClientTransaction clientTransaction)
    {
      // The dictionaries are cast as a whole list. Any element type mismatch shows up only when a
      // caller reads the entries, not at this cast.
      return (List<Dictionary<FKenns, object>>)_proxy.FakeInvoke("ReadPredsuccessors", direction, actTransGuid, clientTransaction);
    }

    public List<Dictionary<FKenns, object>> ReadUTransLinkInfos(FKenns id, Guid? actTransGuid, ClientTransaction clientTransaction)
    {
      return (List<Dictionary<FKenns, object>>)_proxy.FakeInvoke("ReadUTransLinkInfos", id, actTransGuid, clientTransaction);
    }
    #endregion

    #region ReaderRecordSet
    public ReaderRecordSetWrapper ReadRecordSet(ReaderRecordSetWrapper readerRecordSetWrapper, List<int> usedCatalogTermsOnly, Guid settingsId, ClientTransaction clientTransaction)
    {
      // The wrapper passed in is forwarded, and the one returned by the proxy is used instead. The
      // result need not be the same instance as the argument.
      return (ReaderRecordSetWrapper)_proxy.FakeInvoke("ReadRecordSet", readerRecordSetWrapper, usedCatalogTermsOnly, settingsId, clientTransaction);
    }
    #endregion

    #region SelectionResult
    /// <summary>
    /// Executes the Selection and returns its ExecutionResult as a (forward only) ReaderRecordSetWrapper. Does filtering and paging, but never sorting!
    /// </summary>
    public ExecutionResult GetSelectionResult(Guid selectionId, PagingSettings pagingSettings, List<string> filters)
    {
      // The filters list is forwarded as is. Null and empty lists reach the proxy unchanged.
      return (ExecutionResult)_proxy.FakeInvoke("GetSelectionResult", selectionId, pagingSettings, filters);
    }

    public ExecutionResult ExecuteById(PersonnelFunction personnelFunction, int mandatorId, Guid selectionId, PagingSettings pagingSettings, List<FilterData> addFilters, int sortindex, string sortorder)
    {
      // sortindex and sortorder are forwarded without range or value checks.
      return (ExecutionResult)_proxy.FakeInvoke("ExecuteById", personnelFunction, mandatorId, selectionId, pagingSettings, addFilters, sortindex, sortorder);
    }

    /// <summary>
    /// just for code snippets
    /// </summary>
    public ExecutionResult ExecuteByName(PersonnelFunction personnelFunction, int mandatorId, string selectionName, SelectionComponentTypeInfo selectionComponentTypeInfo, PagingSettings pagingSettings)
    {
      // The name lookup is not done here. selectionName goes to the proxy as given, including null
      // or empty.
      return (ExecutionResult)_proxy.FakeInvoke("ExecuteByName", personnelFunction, mandatorId, selectionName, selectionComponentTypeInfo, pagingSettings);
    }

    public ExecutionResult ExecuteByData(PersonnelFunction personnelFunction, int mandatorId, SelectionData selectionData, PagingSettings pagingSettings)
    {
      return (ExecutionResult)_proxy.FakeInvoke("ExecuteByData", personnelFunction, mandatorId, selectionData, pagingSettings);
    }

    public int GetSelectionRecordCountFromSelection(SelectionData selectionData, PersonnelFunction personnelFunction)
    {
      return (int)_proxy.FakeInvoke("GetSelectionRecordCountFromSelection", selectionData, personnelFunction);
    }

    public int GetSelectionRecordCount(Guid selId, PersonnelFunction personnelFunction)
    {
      return (int)_proxy.FakeInvoke("GetSelectionRecordCount", selId, personnelFunction);
    }

    public ExecutionResult GetExecutionResult(SelectionData selectionData, PersonnelFunction personnelFunction, bool addGuids, bool addColorfield,
                                              PagingSettings pagingSettings, List<string> defaultFieldsetFields, List<FilterData> addFilters,
                                              bool forwardonlyreader, ClientTransaction clientTransaction, bool translateFieldsetFields, List<SortFlag> sortList, bool? showTemplates, IRestrictionOption subselectRestriction,
                                              List<HavingFilter> addHavings, string timestempFilter, List<int> clientIdsComplete, List<int> clientIdsTimestempFiltered)
    {
      // Seventeen arguments are passed by position. When the interface gains or reorders a
      // parameter, this list must change in the same order, or the proxy matches values to the
      // wrong slots.
      return (ExecutionResult)_proxy.FakeInvoke("GetExecutionResult", selectionData, personnelFunction, addGuids, addColorfield,
                                         pagingSettings, defaultFieldsetFields, addFilters, forwardonlyreader, clientTransaction, translateFieldsetFields, sortList, showTemplates, subselectRestriction, addHavings,
                                         timestempFilter, clientIdsComplete, clientIdsTimestempFiltered);
    }
    #endregion

    #region ExportSelectionResult
    public List<IRecord> WorkStateTableExport(StateTableExport stateTableExport, Dictionary<string, string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, bool rulesCannotAddRecords)
    {
      // The rule dictionary and the pre-rule results are passed by reference. Any change the proxy
      // makes to them is visible to the caller.
      return (List<IRecord>)_proxy.FakeInvoke("WorkStateTableExport", stateTableExport, rules, env, exportPreRulesResults, rulesCannotAddRecords);
    }

    /// <returns>Dictionary with key: ruleName, value: results of this rule</returns>
    public Dictionary<string, IEnumerable<ExportPreRuleResult>> ExecuteExportServerPreRules(IEnumerable<string> rules, IAppContext env,
                                                                                            Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, 
                                                                                            string rulePickerRuleGlobal, List<object> arguments)
    {
      return (Dictionary<string, IEnumerable<ExportPreRuleResult>>)_proxy.FakeInvoke("ExecuteExportServerPreRules", rules, env, exportPreRulesResults, rulePickerRuleGlobal, arguments);
    }

    public void ExecuteExportServerPostRules(IEnumerable<string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults,
                                             List<string> logmessages)
    {
      // logmessages is passed by reference, so messages appear in it only if the proxy adds them.
      _proxy.FakeInvoke("ExecuteExportServerPostRules", rules, env, exportPreRulesResults, logmessages);
    }
    
    public void CancelExportDoWorkForUiOnServer(Guid settingsId)
    {
      _proxy.FakeInvoke("CancelExportDoWorkForUiOnServer", settingsId);
    }

    public void CleanUpAfterExportDoWorkForUiOnServer(Guid settingsId)
    {
      _proxy.FakeInvoke("CleanUpAfterExportDoWorkForUiOnServer", settingsId);
    }
    public void RunExportDoWorkForUiOnServer(Guid settingsId, SelectionData selectionData, PersonnelFunction personnelFunction)
    {
      _proxy.FakeInvoke("RunExportDoWorkForUiOnServer", settingsId, selectionData, personnelFunction);
    }
    public byte[] GetRequestedExportFileChunk(Guid settingsId, long chunkStart, int maxChunkSize)
    {
      return (byte[])_proxy.FakeInvoke("GetRequestedExportFileChunk", settingsId, chunkStart, maxChunkSize);
    }
    #endregion

    #region ReaderRecordSetWrapper
    public void AddReaderRecordSetWrapperToCache(ReaderRecordSetWrapper readerRecordSetWrapper)
    {
      // No local state is kept. Adding here only reports the call to the proxy.
      _proxy.FakeInvoke("AddReaderRecordSetWrapperToCache", readerRecordSetWrapper);
    }

    public ReaderRecordSetWrapper GetReaderRecordSetWrapperFromCache(Guid readerRecordSetWrapperId)
    {
      // Returns whatever the proxy recorded for this id. This class keeps no cache of its own, so
      // the Add and Remove calls do not affect what this returns.
      return (ReaderRecordSetWrapper)_proxy.FakeInvoke("GetReaderRecordSetWrapperFromCache", readerRecordSetWrapperId);
    }

    public void RemoveReaderRecordSetWrapperFromCache(Guid readerRecordSetWrapperId)
    {
      _proxy.FakeInvoke("RemoveReaderRecordSetWrapperFromCache", readerRecordSetWrapperId);
    }
    #endregion

    #region Selections ########################################################################
    public List<SelectionData> LoadSelections(PersonnelFunction personnelFunction, bool doNotFill)
    {
      // doNotFill is forwarded as is. How far the selections are filled depends only on the
      // proxy's result.
      return (List<SelectionData>)_proxy.FakeInvoke("LoadSelections", personnelFunction, doNotFill);
    }

    public SelectionData LoadSelection(PersonnelFunction personnelFunction, Guid id)
    {
      return (SelectionData)_proxy.FakeInvoke("LoadSelection", personnelFunction, id);
    }

    /// <summary>
    /// Returns true if exists, false if not
    /// </summary>
    public bool SelectionExists(Guid id)
    {
      // A null result throws on the unboxing cast rather than meaning "does not exist".
      return (bool)_proxy.FakeInvoke("SelectionExists", id);
    }

    /// <summary>
    /// Returns true if Filter with given Id exists and false if not
    /// </summary>
    public bool FilterExists(Guid id)
    {
      return (bool)_proxy.FakeInvoke("FilterExists", id);
    }

    /// <summary>
    /// Returns true if List with given Id exists and false if not (was an existing fieldset)
    /// </summary>
    public bool ListExists(Guid id)
    {
      return (bool)_proxy.FakeInvoke("ListExists", id);
    }

    /// <summary>
    /// Returns true if Output with given Id exists and false if not (was an existing outputset)
    /// </summary>
    public bool OutputExists(Guid id)
    {
      return (bool)_proxy.FakeInvoke("OutputExists", id);
    }

    /// <summary>
    /// looks first for personal favorites, if there are none for this user, then it looks
    /// for other favorites. Every favorite has the user and function know to which it belongs.
    /// </summary>
    public List<FavoriteInfo>  LoadFavorites(PersonnelFunction personnelFunction, bool loadFreeSqlSelections, bool onlyForThisUserOrRole = false)
    {
      // onlyForThisUserOrRole defaults to false at the caller's site. The proxy always receives
      // the concrete value, never a marker for "not given".
      return (List<FavoriteInfo>)_proxy.FakeInvoke("LoadFavorites", personnelFunction, loadFreeSqlSelections, onlyForThisUserOrRole);
    }
    public void SaveServCoordMyFavorites(Dictionary<Guid, int> myFavorites, PersonnelFunction personnelFunction)
    {
      _proxy.FakeInvoke("SaveServCoordMyFavorites", myFavorites, personnelFunction);
    }
    public List<string> LoadTemplateSubFolders(string folder)
    {
      return (List<string>)_proxy.FakeInvoke("LoadTemplateSubFolders", folder);
    }
    public List<string> LoadTemplateResources(string subFolder)
    {
      return (List<string>)_proxy.FakeInvoke("LoadTemplateResources", subFolder);
    }
    public byte[] LoadTemplateResource(string subFolder, string fileName)
    {
      return (byte[])_proxy.FakeInvoke("LoadTemplateResource", subFolder, fileName);
    }

    public List<SelectionData> LoadSelectionsForCombiSelections(PersonnelFunction personnelFunction, Type outputType, Guid filterAvailability)
    {
      return (List<SelectionData>)_proxy.FakeInvoke("LoadSelectionsForCombiSelections", personnelFunction, outputType, filterAvailability);
    }

    /// <summary>
    /// Load all selections with their fields and put these lists together to form
    /// a new list. Perhaps you want to sort these again.
    /// </summary>
    /// <returns>Combination of Selections, PrivateSelections and SelectionsForSubselectAppSetting sorted by type</returns>
    public AllSelectionLists GetAllSelectionLists(PersonnelFunction personnelFunction, int selTypeInfoMainTable)
    {
      // The result is cast to AllSelectionLists directly. Its contents and their order come from
      // the proxy.
      return (AllSelectionLists)_proxy.FakeInvoke("GetAllSelectionLists", personnelFunction, selTypeInfoMainTable);
    }

    public List<AvailabilityData> LoadAvailabilitiesForComponent(Guid componentId)
    {
      return (List<AvailabilityData>)_proxy.FakeInvoke("LoadAvailabilitiesForComponent", componentId);
    }
    #endregion

    #region fieldset

    /// <summary>
    /// Get all standard and private Fieldsets of a user. If sorted, standard Fieldsets are first
    /// followed by privat Fieldsets.
    /// </summary>
    public List<FieldsetData> GetFieldsetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId,
                                               Guid? notthisGuid, List<Guid> theseGuids)
    {
      // Sorting, when asked for, is up to the proxy. This member does not reorder the list.
      return (List<FieldsetData>)_proxy.FakeInvoke("GetFieldsetDatas", personnelFunction, sorted, packageIdOnly, typeIds, standardonly, selTypeInfoMainTable, outputTypeId, notthisGuid, theseGuids);
    }

    /// <summary>
    /// Saves Fieldset with all its fields. If there is a Id of a Fieldset in it, this Fieldset with this id is updated.
    /// </summary>
    /// <returns>true if all goes well; false if an existing Fieldset is overwritten and overwriteExisting is false</returns>
    public bool SaveFieldsetData(FieldsetData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave)
    {
      // The bool comes straight from the proxy. Whether false means "existing Fieldset not
      // overwritten" depends only on what the proxy returns.
      return (bool)_proxy.FakeInvoke("SaveFieldsetData", component, overwriteExisting, personnelFunction, availabilitiesToSave);
    }

    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    public FieldsetData FillFieldsetData(PersonnelFunction personnelFunction, Guid id)
    {
      return (FieldsetData)_proxy.FakeInvoke("FillFieldsetData", personnelFunction, id);
    }

    /// <summary>
    /// Deletes the given Fieldset with all its entries in all tables used
    /// or only the availability of this user from this fieldset. "remove availability" is "not isDefault"
    /// </summary>
    public void DeleteFieldset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId)
    {
      // isDefault picks between a full delete and removing only the availability. Here it is just
      // forwarded, so both cases reach the proxy the same way.
      _proxy.FakeInvoke("DeleteFieldset", id, isDefault, personnelFunction, packageId);
    }
    #endregion

    /// <summary>
    /// Returns the selection name without loading it completely
    /// </summary>
    public string GetSelectionName(Guid id)
    {
      // The name is what the proxy returns, so null passes through the cast.
      return (string)_proxy.FakeInvoke("GetSelectionName", id);
    }

    public SelectionComponentTypeInfo GetSelectionInfo(Guid id)
    {
      return (SelectionComponentTypeInfo)_proxy.FakeInvoke("GetSelectionInfo", id);
    }

    public void CompareEngineResultWithTestResult(SelectionData selectionData, bool logSqlMode)
    {
      // The proxy gets the call and its arguments only. No comparison takes place in this class.
      _proxy.FakeInvoke("CompareEngineResultWithTestResult", selectionData, logSqlMode);
    }

    #region selection
    public List<SelectionData> GetSelectionDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds,
                                                 bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids)
    {
      return (List<SelectionData>)_proxy.FakeInvoke("GetSelectionDatas", personnelFunction, sorted, packageIdOnly, typeIds, standardonly, selTypeInfoMainTable, outputTypeId, notthisGuid, theseGuids);
    }

    public SelectionData FillSelectionData(PersonnelFunction personnelFunction, Guid id)
    {
      return (SelectionData)_proxy.FakeInvoke("FillSelectionData", personnelFunction, id);
    }

    /// <summary>
    /// Saves Selection with all its fields. If there is a Id of a Selection in it, this Selection with this id is updated.
    /// </summary>
    /// <returns>true if all goes well; false if an existing Selection is overwritten and overwriteExisting is false</returns>
    public bool SaveSelectionData(SelectionData component, bool overwriteExisting, bool packageimport, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave)
    {
      // The argument order here must follow the parameter order, because the proxy gets the values
      // by position only. Swapping the two bools, overwriteExisting and packageimport, would go
      // unnoticed by the compiler.
      return (bool)_proxy.FakeInvoke("SaveSelectionData", component, overwriteExisting, packageimport, personnelFunction, availabilitiesToSave);
    }

    /// <summary>
    /// Changes the information on how a completed selection has to be shown - as calendar view or as normal view
    /// </summary>
    public void ChangeCalendarViewFlag(Guid id, bool isCalendarView, PersonnelFunction personnelFunction)
    {
      _proxy.FakeInvoke("ChangeCalendarViewFlag", id, isCalendarView, personnelFunction);
    }

    public void AttachSelectionToPackage(Guid selId, int packageId, bool justcheck)
    {
      // justcheck is forwarded unchanged, so a check call and a real attach differ only by this
      // flag in what the proxy sees.
      _proxy.FakeInvoke("AttachSelectionToPackage", selId, packageId, justcheck);
    }

    public void AttachOutputsetToPackage(Guid selId, int packageId, bool justcheck)
    {
      _proxy.FakeInvoke("AttachOutputsetToPackage", selId, packageId, justcheck);
    }

    public void AttachFiltersetToPackage(Guid selId, int packageId, bool justcheck)
    {
      _proxy.FakeInvoke("AttachFiltersetToPackage", selId, packageId, justcheck);
    }

    /// <summary>
    /// Deletes the given Selection with all its entries in all tables used
    /// or only the availability of this user from this selection. "remove availability" is "not isDefault"
    /// </summary>
    public void DeleteSelection(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId)
    {
      _proxy.FakeInvoke("DeleteSelection", id, isDefault, personnelFunction, packageId);
    }
    #endregion

    #region filterSet
    public List<FiltersetData> GetFiltersetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId,
                                                 Guid? notthisGuid, List<Guid> theseGuids, Guid? filterAvailability)
    {
      // This list member alone takes filterAvailability, as the last argument. It must stay last
      // to keep positional order with the parameters.
      return (List<FiltersetData>)_proxy.FakeInvoke("GetFiltersetDatas", personnelFunction, sorted, packageIdOnly, typeIds, standardonly, selTypeInfoMainTable, outputTypeId, notthisGuid, theseGuids, filterAvailability);
    }

    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    public bool SaveFiltersetData(FiltersetData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave)
    {
      // The bool result is unboxed from the proxy's value. A null result throws.
      return (bool)_proxy.FakeInvoke("SaveFiltersetData", component, overwriteExisting, personnelFunction, availabilitiesToSave);
    }

    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    public FiltersetData FillFiltersetData(PersonnelFunction personnelFunction, Guid id)
    {
      return (FiltersetData)_proxy.FakeInvoke("FillFiltersetData", personnelFunction, id);
    }

    /// <summary>
    /// Deletes the given Filterset and all its entries in all tables used
    /// or only the availability of this user from this selection. "remove availability" is "not isDefault"
    /// public - Server is only selection client
    /// </summary>
    public void DeleteFilterset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId)
    {
      _proxy.FakeInvoke("DeleteFilterset", id, isDefault, personnelFunction, packageId);
    }

    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    public string GetFiltersetName(Guid id)
    {
      return (string)_proxy.FakeInvoke("GetFiltersetName", id);
    }
    #endregion

    #region outputSet
    public List<OutputsetData> GetOutputsetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds,
                                                 bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids)
    {
      return (List<OutputsetData>)_proxy.FakeInvoke("GetOutputsetDatas", personnelFunction, sorted, packageIdOnly, typeIds, standardonly, selTypeInfoMainTable, outputTypeId, notthisGuid, theseGuids);
    }

    /// <summary>
    /// Saves Outputset with all its fields. If there is a Id of an Outputset in it, this Outputset with this id is updated.
    /// </summary>
    /// <returns>true if all goes well; false if an existing outputset is overwritten and overwriteExisting is false</returns>
    public bool SaveOutputsetData(OutputsetData outputset, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave)
    {
      // The parameter here is named outputset, not component. The proxy sees only the value, so
      // the name has no effect.
      return (bool)_proxy.FakeInvoke("SaveOutputsetData", outputset, overwriteExisting, personnelFunction, availabilitiesToSave);
    }

    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    public OutputsetData FillOutputsetData(PersonnelFunction personnelFunction, Guid id)
    {
      return (OutputsetData)_proxy.FakeInvoke("FillOutputsetData", personnelFunction, id);
    }
    #endregion
  }
}
