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
  /// Server API of selections, filtersets, outputsets and their execution. Clients reach it through
  /// CallableFactory.Call&lt;ISelectionApi&gt;() (proxy: <see cref="SelectionApiMockUp"/>).
  /// </summary>
  public interface ISelectionApi
  {
    /// <param name="outputtypeid">type id only (without namespace)</param>
    /// <param name="prop">"mandatorcategory" or "actiontype"</param>
    List<Guid> ExistSettingsWithPropertyValue(string outputtypeid, string prop, string value);
    #region Outputsets
    /// <summary>
    ///Deletes the given Outputset, also all Fieldsets referenced and not referenced by another Outputset will be deleted
    /// </summary>
    void DeleteOutputset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId);
    #endregion
    #region CombiSelections
    List<CombiSelectionData> GetCombiSelectionDatas(PersonnelFunction personnelFunction, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids);
    CombiSelectionData FillCombiSelectionData(PersonnelFunction personnelFunction, CombiSelectionData combiSelection);
    void SaveCombiSelectionData(CombiSelectionData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    void DeleteCombiSelection(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId);
    #endregion
    #region ExportSettings
    ExportSettingData FillExportSettingData(PersonnelFunction personnelFunction, ExportSettingData exportSettingData);
    void SaveExportSettingData(ExportSettingData exportSettingData, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    List<ExportSettingData> GetExportSettingDatas(PersonnelFunction personnelFunction, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids);
    void DeleteExportSetting(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId);
    #endregion
    #region FreeSqlSelections
    DataTableSurrogate InternalGetFreeSqlResult(SqlString sqlString, int skip, int pagesize, IList<int> sortColumnIndexes, string filterwhereclause);
    int GetFreeSqlResultRecordCount(IAppContext env, string ruleName, IList<string> sqlParameters, string filterWhereClause);
    void CheckFreeSqlRulePaging(IAppContext env, string ruleName, IList<string> sqlParameters, int pagesize);
    /// <summary>
    /// One page of the result of the free SQL rule (as GetFreeSqlResultRecordCount counts it).
    /// </summary>
    DataTableSurrogate GetDataForFreeSql(IAppContext env, string ruleName, IList<string> sqlParameters, string filterWhereClause, int skip, int pagesize, IList<int> sortColumnIndexes);
    DataSetRecordSet GetColors();
    List<FreeSqlSelectionData> GetFreeSqlSelectionDatas(PersonnelFunction personnelFunction, int? packageIdOnly, bool? standardonly, int? selTypeInfoMainTable, Guid? notthisGuid, List<Guid> theseGuids);
    FreeSqlSelectionData FillFreeSqlSelectionData(PersonnelFunction personnelFunction, FreeSqlSelectionData selectionData);
    void SaveFreeSqlSelectionData(FreeSqlSelectionData selectionData, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    void DeleteFreeSqlSelection(Guid id, bool isStandardComponent, PersonnelFunction personnelFunction, int? packageId);
    List<FreeSqlRuleData> GetFreeSqlRuleDatas(PersonnelFunction personnelFunction, int? packageIdOnly, bool? standardonly, int? selTypeInfoMainTable, Guid? notthisGuid, List<Guid> theseGuids);
    FreeSqlRuleData FillFreeSqlRuleData(PersonnelFunction personnelFunction, Guid id);
    void SaveFreeSqlRuleData(FreeSqlRuleData freeSqlRuleData, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    #endregion
    #region components
    bool UserCanUseFreeSqlRule(string ruleFullName, PersonnelFunction personnelFunction);
    /// <returns>null or forbidden error message</returns>
    List<string> UserCanDeleteCheck(Guid componentId, PersonnelFunction personnelFunction, bool isDefault, SelectionComponentTypeInfo selectionComponentTypeInfo, int? packageId);
    /// <summary>
    /// Returns error message or null
    /// </summary>
    string UserCanChangeIsStandardComponent(SelectionComponentTypeInfo selectionComponentTypeInfo, int? packageId);
    /// <returns>null or forbidden error message</returns>
    List<string> UserCanUpdateCheck(PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave, bool isDefault, SelectionComponentTypeInfo selectionComponentTypeInfo, IComponentData componentData);
    #endregion
    /// <summary>
    /// returns a list of all output types (type of DatabaseobjectDefinition) related to selections. Returns also the schema extension output type: DDODefinition
    /// </summary>
    List<Type> GetOutputTypesList(string selectionComponentType, bool withOutputTypeEditorOnly);
    #region Lookups
    List<Dictionary<FKenns, object>> ReadPredsuccessors(int direction, Guid? actTransGuid, ClientTransaction clientTransaction);
    List<Dictionary<FKenns, object>> ReadUTransLinkInfos(FKenns id, Guid? actTransGuid, ClientTransaction clientTransaction);
    #endregion
    #region ReaderRecordSet
    ReaderRecordSetWrapper ReadRecordSet(ReaderRecordSetWrapper readerRecordSetWrapper, List<int> usedCatalogTermsOnly, Guid settingsId, ClientTransaction clientTransaction);
    #endregion
    #region SelectionResult
    /// <summary>
    /// Executes the Selection and returns its ExecutionResult as a (forward only) ReaderRecordSetWrapper. Does filtering and paging, but never sorting!
    /// </summary>
    ExecutionResult GetSelectionResult(Guid selectionId, PagingSettings pagingSettings, List<string> filters);
    ExecutionResult ExecuteById(PersonnelFunction personnelFunction, int mandatorId, Guid selectionId, PagingSettings pagingSettings, List<FilterData> addFilters, int sortindex, string sortorder);
    /// <summary>
    /// just for code snippets
    /// </summary>
    ExecutionResult ExecuteByName(PersonnelFunction personnelFunction, int mandatorId, string selectionName, SelectionComponentTypeInfo selectionComponentTypeInfo, PagingSettings pagingSettings);
    ExecutionResult ExecuteByData(PersonnelFunction personnelFunction, int mandatorId, SelectionData selectionData, PagingSettings pagingSettings);
    int GetSelectionRecordCountFromSelection(SelectionData selectionData, PersonnelFunction personnelFunction);
    int GetSelectionRecordCount(Guid selId, PersonnelFunction personnelFunction);
    ExecutionResult GetExecutionResult(SelectionData selectionData, PersonnelFunction personnelFunction, bool addGuids, bool addColorfield, PagingSettings pagingSettings, List<string> defaultFieldsetFields, List<FilterData> addFilters, bool forwardonlyreader, ClientTransaction clientTransaction, bool translateFieldsetFields, List<SortFlag> sortList, bool? showTemplates, IRestrictionOption subselectRestriction, List<HavingFilter> addHavings, string timestempFilter, List<int> clientIdsComplete, List<int> clientIdsTimestempFiltered);
    #endregion
    #region ExportSelectionResult
    List<IRecord> WorkStateTableExport(StateTableExport stateTableExport, Dictionary<string, string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, bool rulesCannotAddRecords);
    /// <returns>Dictionary with key: ruleName, value: results of this rule</returns>
    Dictionary<string, IEnumerable<ExportPreRuleResult>> ExecuteExportServerPreRules(IEnumerable<string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, string rulePickerRuleGlobal, List<object> arguments);
    void ExecuteExportServerPostRules(IEnumerable<string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, List<string> logmessages);
    /// <summary>
    /// Runs the export of the export setting over the selection on the server; the file is then fetched with GetRequestedExportFileChunk.
    /// </summary>
    void RunExportDoWorkForUiOnServer(Guid settingsId, SelectionData selectionData, PersonnelFunction personnelFunction);
    /// <returns>the bytes of the exported file from chunkStart on, at most maxChunkSize; empty at its end</returns>
    byte[] GetRequestedExportFileChunk(Guid settingsId, long chunkStart, int maxChunkSize);
    void CancelExportDoWorkForUiOnServer(Guid settingsId);
    void CleanUpAfterExportDoWorkForUiOnServer(Guid settingsId);
    #endregion
    #region ReaderRecordSetWrapper
    void AddReaderRecordSetWrapperToCache(ReaderRecordSetWrapper readerRecordSetWrapper);
    ReaderRecordSetWrapper GetReaderRecordSetWrapperFromCache(Guid readerRecordSetWrapperId);
    void RemoveReaderRecordSetWrapperFromCache(Guid readerRecordSetWrapperId);
    #endregion
    #region Selections ########################################################################
    List<SelectionData> LoadSelections(PersonnelFunction personnelFunction, bool doNotFill);
    SelectionData LoadSelection(PersonnelFunction personnelFunction, Guid id);
    /// <summary>
    /// Returns true if exists, false if not
    /// </summary>
    bool SelectionExists(Guid id);
    /// <summary>
    /// Returns true if Filter with given Id exists and false if not
    /// </summary>
    bool FilterExists(Guid id);
    /// <summary>
    /// Returns true if List with given Id exists and false if not (was an existing fieldset)
    /// </summary>
    bool ListExists(Guid id);
    /// <summary>
    /// Returns true if Output with given Id exists and false if not (was an existing outputset)
    /// </summary>
    bool OutputExists(Guid id);
    /// <summary>
    /// looks first for personal favorites, if there are none for this user, then it looks
    /// for other favorites. Every favorite has the user and function know to which it belongs.
    /// </summary>
    List<FavoriteInfo>  LoadFavorites(PersonnelFunction personnelFunction, bool loadFreeSqlSelections, bool onlyForThisUserOrRole = false);
    List<SelectionData> LoadSelectionsForCombiSelections(PersonnelFunction personnelFunction, Type outputType, Guid filterAvailability);
    /// <summary>
    /// Load all selections with their fields and put these lists together to form
    /// a new list. Perhaps you want to sort these again.
    /// </summary>
    /// <returns>Combination of Selections, PrivateSelections and SelectionsForSubselectAppSetting sorted by type</returns>
    AllSelectionLists GetAllSelectionLists(PersonnelFunction personnelFunction, int selTypeInfoMainTable);
    List<AvailabilityData> LoadAvailabilitiesForComponent(Guid componentId);
    /// <summary>
    /// Saves the user's own favorites: selection id -> position in the list (see TreeviewItemsSource.GetMyFavorites).
    /// </summary>
    void SaveServCoordMyFavorites(Dictionary<Guid, int> myFavorites, PersonnelFunction personnelFunction);
    /// <summary>
    /// Names of the sub folders of a template folder of the selection resources.
    /// </summary>
    List<string> LoadTemplateSubFolders(string folder);
    /// <summary>
    /// File names of the template resources in a sub folder.
    /// </summary>
    List<string> LoadTemplateResources(string subFolder);
    /// <summary>
    /// Content of one template resource.
    /// </summary>
    byte[] LoadTemplateResource(string subFolder, string fileName);
    #endregion
    #region fieldset
    /// <summary>
    /// Get all standard and private Fieldsets of a user. If sorted, standard Fieldsets are first
    /// followed by privat Fieldsets.
    /// </summary>
    List<FieldsetData> GetFieldsetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids);
    /// <summary>
    /// Saves Fieldset with all its fields. If there is a Id of a Fieldset in it, this Fieldset with this id is updated.
    /// </summary>
    /// <returns>true if all goes well; false if an existing Fieldset is overwritten and overwriteExisting is false</returns>
    bool SaveFieldsetData(FieldsetData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    FieldsetData FillFieldsetData(PersonnelFunction personnelFunction, Guid id);
    /// <summary>
    /// Deletes the given Fieldset with all its entries in all tables used
    /// or only the availability of this user from this fieldset. "remove availability" is "not isDefault"
    /// </summary>
    void DeleteFieldset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId);
    #endregion
    /// <summary>
    /// Returns the selection name without loading it completely
    /// </summary>
    string GetSelectionName(Guid id);
    SelectionComponentTypeInfo GetSelectionInfo(Guid id);
    void CompareEngineResultWithTestResult(SelectionData selectionData, bool logSqlMode);
    #region selection
    List<SelectionData> GetSelectionDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids);
    SelectionData FillSelectionData(PersonnelFunction personnelFunction, Guid id);
    /// <summary>
    /// Saves Selection with all its fields. If there is a Id of a Selection in it, this Selection with this id is updated.
    /// </summary>
    /// <returns>true if all goes well; false if an existing Selection is overwritten and overwriteExisting is false</returns>
    bool SaveSelectionData(SelectionData component, bool overwriteExisting, bool packageimport, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    /// <summary>
    /// Changes the information on how a completed selection has to be shown - as calendar view or as normal view
    /// </summary>
    void ChangeCalendarViewFlag(Guid id, bool isCalendarView, PersonnelFunction personnelFunction);
    void AttachSelectionToPackage(Guid selId, int packageId, bool justcheck);
    void AttachOutputsetToPackage(Guid selId, int packageId, bool justcheck);
    void AttachFiltersetToPackage(Guid selId, int packageId, bool justcheck);
    /// <summary>
    /// Deletes the given Selection with all its entries in all tables used
    /// or only the availability of this user from this selection. "remove availability" is "not isDefault"
    /// </summary>
    void DeleteSelection(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId);
    #endregion
    #region filterSet
    List<FiltersetData> GetFiltersetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids, Guid? filterAvailability);
    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    bool SaveFiltersetData(FiltersetData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    FiltersetData FillFiltersetData(PersonnelFunction personnelFunction, Guid id);
    /// <summary>
    /// Deletes the given Filterset and all its entries in all tables used
    /// or only the availability of this user from this selection. "remove availability" is "not isDefault"
    /// public - Server is only selection client
    /// </summary>
    void DeleteFilterset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId);
    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    string GetFiltersetName(Guid id);
    #endregion
    #region outputSet
    List<OutputsetData> GetOutputsetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids);
    /// <summary>
    /// Saves Outputset with all its fields. If there is a Id of an Outputset in it, this Outputset with this id is updated.
    /// </summary>
    /// <returns>true if all goes well; false if an existing outputset is overwritten and overwriteExisting is false</returns>
    bool SaveOutputsetData(OutputsetData outputset, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave);
    /// <summary>
    /// public - Server is only selection client
    /// </summary>
    OutputsetData FillOutputsetData(PersonnelFunction personnelFunction, Guid id);
    #endregion
  }
}
