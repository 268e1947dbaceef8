using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ZalroNor.Context;
using ZalneVio.Common.ComponentRole;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Access.FieldIdentifier;
using CyroTix.Framework.Session;
using CyroTix.Selection.Common.Components;
using CyroTix.Selection.Common.Components.Impl.Field;
using CyroTix.Selection.Common.Data;
using CyroTix.Selection.Common.Output;
using CyroTix.Selection.Common.ServiceCoordinator;
using CyroTix.Selection.Common.Server.Data;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Serialization;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.RecordSet.Reader;
using CyroTix.Db.Connectionlib.Transaction;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.Export;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Restricts.Extension;

namespace CyroTix.Selection.Common.Server
{
  /// <summary>
  /// Server side of <see cref="ISelectionApi"/> for the selection page and the service coordinator. The installation's
  /// selections are <see cref="SelectionData"/> stored as XML files (one per selection, named by its id) in the
  /// folder "Selections" of the installation's data path; a selection reads its fields (<see cref="SelectionData.Fields"/>)
  /// from the record table of its main table (or of its trans table) through the SQL layer with the session's restrictions.
  /// </summary>
  public class SelectionApi : ISelectionApi
  {
    /// <summary>
    /// Subfolder of the installation's data path that holds one XML file per selection, named by
    /// the selection's id.
    /// </summary>
    private const string SelectionFolder = "Selections";

    /// <summary>
    /// Built once and shared by all calls, so each request does not construct a serializer; the
    /// same instance deserializes every selection file.
    /// </summary>
    private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SelectionData));

    /// <summary>
    /// Throws ArgumentException when no file exists for the id. A stored selection without a name
    /// throws NullReferenceException here.
    /// </summary>
    public string GetSelectionName(Guid id)
    {
      return LoadSelectionFile(id).Name.ToString();
    }

    /// <summary>
    /// Same lookup as GetSelectionName, so a missing file throws ArgumentException.
    /// </summary>
    public SelectionComponentTypeInfo GetSelectionInfo(Guid id)
    {
      return LoadSelectionFile(id).SelectionComponentTypeInfo;
    }

    /// <summary>
    /// The rows of the selection's page (<see cref="PagingSettings.Skip"/>, <see cref="PagingSettings.PageSize"/>; no page
    /// size gives all rows) in the order of its first field, then of the records' unique ids. Each filter word must be
    /// part of one of the selection's visible text fields. The result always holds the unique id column; it covers one
    /// mandator when the session's restrictions hold one (the client finds a row's table by its unique fields then).
    /// </summary>
    public ExecutionResult GetSelectionResult(Guid selectionId, PagingSettings pagingSettings, List<string> filters)
    {
      // The file is read again on every call, so a changed selection file takes effect on the next
      // request.
      var selection = LoadSelectionFile(selectionId);
      var mainTable = selection.MainTable;
      var transTable = selection.TransTable;
      // Records come from the trans table when one is set, else from the main table. Main 5 and
      // trans 0 give table 5; main 5 and trans 12 give table 12.
      var tblNo = transTable != 0 ? transTable : mainTable;
      // Both the column definitions and the query below use this one table, so an unknown table
      // number stops here with ArgumentException.
      var defDb = DefUtils.DefDb(tblNo);
      if (defDb == null)
        throw new ArgumentException("table " + tblNo + " not found");

      // The client finds the records by the unique id column, so the result always holds it (hidden).
      var identifiers = (selection.Fields ?? new List<string>()).Select(f => new UniqueLhFieldIdentifier(f)).ToList();
      // The unique id is added at the front only when no field already holds it; a selection that
      // lists it keeps its own position. Fields [A, B] become [UniqueId, A, B].
      if (identifiers.All(i => i.Fid != (int)FKenns.UniqueId))
        identifiers.Insert(0, new UniqueLhFieldIdentifier(mainTable, 0, transTable, (int)FKenns.UniqueId));
      // Every entry is tied to the queried table. A field id unknown to that table still gets a
      // column, with a null label and FieldType.None.
      var fieldmap = new FieldMapper();
      // VisibleIndex is the position in the full list, hidden unique id included, so an added
      // unique id shifts the other fields to start at 1.
      fieldmap.AddRange(identifiers.Select((identifier, i) =>
      {
        var field = defDb.FieldsFId(identifier.Fid);
        return new FieldMapEntry(identifier.ToString(), field?.Name?.ToString(), field?.FieldType ?? FieldType.None)
          { FId = identifier.Fid, TableNo = tblNo, IsSelectedColumn = true, IsUnvisible = identifier.Fid == (int)FKenns.UniqueId, VisibleIndex = i };
      }));

      // TextCondition fills this with the parameters its condition refers to, and the same
      // dictionary goes to Query.
      var args = new Dictionary<string, object>();
      // Only visible fields the table defines are searched, so filter words never match the hidden
      // unique id.
      var visibleFields = fieldmap.Where(e => !e.IsUnvisible).Select(e => defDb.FieldsFId(e.FId)).Where(f => f != null).ToList();
      // No filter list gives no condition and all rows. Otherwise the words are joined with single
      // spaces into one search text.
      var condition = filters == null ? null : SearchApi.TextCondition(tblNo, visibleFields, string.Join(" ", filters), args);
      // The statement selects the fields in fieldmap order; the renaming loop below depends on
      // that order.
      var sql = SearchApi.SelectSql(tblNo, fieldmap.Select(e => e.FId), condition);

      // The same restrictions serve the query and OneMandatorResult, so the flag describes exactly
      // the mandators the rows were read under.
      var restrictions = SearchApi.Restrictions(null);
      var table = SearchApi.Query(sql, restrictions, args);
      // Column i gets the alias and label of fieldmap[i]. The result must have at least as many
      // columns as the fieldmap, or the indexer throws.
      for (var i = 0; i < fieldmap.Count; i++)
      {
        table.Columns[i].ColumnName = fieldmap[i].ColumnNameAlias;
        table.Columns[i].Caption = fieldmap[i].Label;
      }
      // Ordered here, not by the statement (see SearchApi.Sorted): by the first visible field, then the unique id.
      var order = fieldmap.Where(e => !e.IsUnvisible).Take(1).Concat(fieldmap.Where(e => e.FId == (int)FKenns.UniqueId)).Select(e => e.ColumnNameAlias);
      table = SearchApi.Sorted(table, order, false);
      // No paging settings means a default PagingSettings instance.
      var paging = pagingSettings ?? new PagingSettings();
      // The table holds the whole result, so TotalRecords counts every row and only the surrogate
      // cuts out the page. A page size of zero or less is passed as -1, which gives all rows.
      return new ExecutionResult
      {
        SelectionComponentTypeInfo = selection.SelectionComponentTypeInfo,
        QueryId = selectionId,
        QueryName = selection.Name.ToString(),
        Fieldmap = fieldmap,
        TotalRecords = table.Rows.Count,
        OneMandatorResult = restrictions.GetMandatorIds().Count == 1,
        DataTableSurrogate = new DataTableSurrogate(table, paging.Skip, paging.PageSize > 0 ? paging.PageSize : -1)
      };
    }

    /// <summary>
    /// The selections marked as favourites (the installation's selections carry no owner, so every user gets them).
    /// </summary>
    public List<FavoriteInfo> LoadFavorites(PersonnelFunction personnelFunction, bool loadFreeSqlSelections, bool onlyForThisUserOrRole = false)
    {
      // A missing folder gives an empty list, whereas loading a single selection throws.
      var folder = SelectionFolderPath();
      if (!Directory.Exists(folder))
        return new List<FavoriteInfo>();
      // Files are ordered by name, ignoring case, so the favourites come back in a fixed order.
      // Every file is read in full, and one file that cannot be deserialized makes the whole call
      // throw. A null PreName leaves the label starting with a space.
      return Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
        .Select(ReadSelectionFile)
        .Where(s => s.IsFavorite)
        .Select(s => new FavoriteInfo(s.Id, s.Name.ToString(), s.PreName + " " + s.Name, s.SelectionComponentTypeInfo, false, s.IsStandardComponent, s.FavIcon))
        .ToList();
    }

    /// <summary>
    /// The install id comes from the calling thread, so the folder depends on the session the call
    /// runs under.
    /// </summary>
    private static string SelectionFolderPath()
    {
      return Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(SecurityToken.InstallIdFromThread()), SelectionFolder);
    }

    /// <summary>
    /// Guid format "D" is lowercase hex with hyphens, so a file name in another form or case is not
    /// found on a case-sensitive file system.
    /// </summary>
    private static SelectionData LoadSelectionFile(Guid id)
    {
      var file = Path.Combine(SelectionFolderPath(), id.ToString("D") + ".xml");
      if (!File.Exists(file))
        throw new ArgumentException("selection " + id + " not found");
      return ReadSelectionFile(file);
    }

    /// <summary>
    /// The stream is closed even when deserializing fails; malformed XML throws
    /// InvalidOperationException from XmlSerializer.
    /// </summary>
    private static SelectionData ReadSelectionFile(string file)
    {
      using (var stream = File.OpenRead(file))
        return (SelectionData)Serializer.Deserialize(stream);
    }

    public List<Guid> ExistSettingsWithPropertyValue(string outputtypeid, string prop, string value) => throw new NotSupportedException();
    public void DeleteOutputset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId) => throw new NotSupportedException();
    public List<CombiSelectionData> GetCombiSelectionDatas(PersonnelFunction personnelFunction, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids) => throw new NotSupportedException();
    public CombiSelectionData FillCombiSelectionData(PersonnelFunction personnelFunction, CombiSelectionData combiSelection) => throw new NotSupportedException();
    public void SaveCombiSelectionData(CombiSelectionData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public void DeleteCombiSelection(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId) => throw new NotSupportedException();
    public ExportSettingData FillExportSettingData(PersonnelFunction personnelFunction, ExportSettingData exportSettingData) => throw new NotSupportedException();
    public void SaveExportSettingData(ExportSettingData exportSettingData, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public List<ExportSettingData> GetExportSettingDatas(PersonnelFunction personnelFunction, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids) => throw new NotSupportedException();
    public void DeleteExportSetting(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId) => throw new NotSupportedException();
    public DataTableSurrogate InternalGetFreeSqlResult(SqlString sqlString, int skip, int pagesize, IList<int> sortColumnIndexes, string filterwhereclause) => throw new NotSupportedException();
    public int GetFreeSqlResultRecordCount(IAppContext env, string ruleName, IList<string> sqlParameters, string filterWhereClause) => throw new NotSupportedException();
    public void CheckFreeSqlRulePaging(IAppContext env, string ruleName, IList<string> sqlParameters, int pagesize) => throw new NotSupportedException();
    public DataTableSurrogate GetDataForFreeSql(IAppContext env, string ruleName, IList<string> sqlParameters, string filterWhereClause, int skip, int pagesize, IList<int> sortColumnIndexes) => throw new NotSupportedException();
    public DataSetRecordSet GetColors() => throw new NotSupportedException();
    public List<FreeSqlSelectionData> GetFreeSqlSelectionDatas(PersonnelFunction personnelFunction, int? packageIdOnly, bool? standardonly, int? selTypeInfoMainTable, Guid? notthisGuid, List<Guid> theseGuids) => throw new NotSupportedException();
    public FreeSqlSelectionData FillFreeSqlSelectionData(PersonnelFunction personnelFunction, FreeSqlSelectionData selectionData) => throw new NotSupportedException();
    public void SaveFreeSqlSelectionData(FreeSqlSelectionData selectionData, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public void DeleteFreeSqlSelection(Guid id, bool isStandardComponent, PersonnelFunction personnelFunction, int? packageId) => throw new NotSupportedException();
    public List<FreeSqlRuleData> GetFreeSqlRuleDatas(PersonnelFunction personnelFunction, int? packageIdOnly, bool? standardonly, int? selTypeInfoMainTable, Guid? notthisGuid, List<Guid> theseGuids) => throw new NotSupportedException();
    public FreeSqlRuleData FillFreeSqlRuleData(PersonnelFunction personnelFunction, Guid id) => throw new NotSupportedException();
    public void SaveFreeSqlRuleData(FreeSqlRuleData freeSqlRuleData, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public bool UserCanUseFreeSqlRule(string ruleFullName, PersonnelFunction personnelFunction) => throw new NotSupportedException();
    public List<string> UserCanDeleteCheck(Guid componentId, PersonnelFunction personnelFunction, bool isDefault, SelectionComponentTypeInfo selectionComponentTypeInfo, int? packageId) => throw new NotSupportedException();
    public string UserCanChangeIsStandardComponent(SelectionComponentTypeInfo selectionComponentTypeInfo, int? packageId) => throw new NotSupportedException();
    public List<string> UserCanUpdateCheck(PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave, bool isDefault, SelectionComponentTypeInfo selectionComponentTypeInfo, IComponentData componentData) => throw new NotSupportedException();
    public List<Type> GetOutputTypesList(string selectionComponentType, bool withOutputTypeEditorOnly) => throw new NotSupportedException();
    public List<Dictionary<FKenns, object>> ReadPredsuccessors(int direction, Guid? actTransGuid, ClientTransaction clientTransaction) => throw new NotSupportedException();
    public List<Dictionary<FKenns, object>> ReadUTransLinkInfos(FKenns id, Guid? actTransGuid, ClientTransaction clientTransaction) => throw new NotSupportedException();
    public ReaderRecordSetWrapper ReadRecordSet(ReaderRecordSetWrapper readerRecordSetWrapper, List<int> usedCatalogTermsOnly, Guid settingsId, ClientTransaction clientTransaction) => throw new NotSupportedException();
    public ExecutionResult ExecuteById(PersonnelFunction personnelFunction, int mandatorId, Guid selectionId, PagingSettings pagingSettings, List<FilterData> addFilters, int sortindex, string sortorder) => throw new NotSupportedException();
    public ExecutionResult ExecuteByName(PersonnelFunction personnelFunction, int mandatorId, string selectionName, SelectionComponentTypeInfo selectionComponentTypeInfo, PagingSettings pagingSettings) => throw new NotSupportedException();
    public ExecutionResult ExecuteByData(PersonnelFunction personnelFunction, int mandatorId, SelectionData selectionData, PagingSettings pagingSettings) => throw new NotSupportedException();
    public int GetSelectionRecordCountFromSelection(SelectionData selectionData, PersonnelFunction personnelFunction) => throw new NotSupportedException();
    public int GetSelectionRecordCount(Guid selId, PersonnelFunction personnelFunction) => throw new NotSupportedException();
    public ExecutionResult GetExecutionResult(SelectionData selectionData, PersonnelFunction personnelFunction, bool addGuids, bool addColorfield, PagingSettings pagingSettings, List<string> defaultFieldsetFields, List<FilterData> addFilters, bool forwardonlyreader, ClientTransaction clientTransaction, bool translateFieldsetFields, List<SortFlag> sortList, bool? showTemplates, IRestrictionOption subselectRestriction, List<HavingFilter> addHavings, string timestempFilter, List<int> clientIdsComplete, List<int> clientIdsTimestempFiltered) => throw new NotSupportedException();
    public List<IRecord> WorkStateTableExport(StateTableExport stateTableExport, Dictionary<string, string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, bool rulesCannotAddRecords) => throw new NotSupportedException();
    public Dictionary<string, IEnumerable<ExportPreRuleResult>> ExecuteExportServerPreRules(IEnumerable<string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, string rulePickerRuleGlobal, List<object> arguments) => throw new NotSupportedException();
    public void ExecuteExportServerPostRules(IEnumerable<string> rules, IAppContext env, Dictionary<string, IEnumerable<ExportPreRuleResult>> exportPreRulesResults, List<string> logmessages) => throw new NotSupportedException();
    public void RunExportDoWorkForUiOnServer(Guid settingsId, SelectionData selectionData, PersonnelFunction personnelFunction) => throw new NotSupportedException();
    public byte[] GetRequestedExportFileChunk(Guid settingsId, long chunkStart, int maxChunkSize) => throw new NotSupportedException();
    public void CancelExportDoWorkForUiOnServer(Guid settingsId) => throw new NotSupportedException();
    public void CleanUpAfterExportDoWorkForUiOnServer(Guid settingsId) => throw new NotSupportedException();
    public void AddReaderRecordSetWrapperToCache(ReaderRecordSetWrapper readerRecordSetWrapper) => throw new NotSupportedException();
    public ReaderRecordSetWrapper GetReaderRecordSetWrapperFromCache(Guid readerRecordSetWrapperId) => throw new NotSupportedException();
    public void RemoveReaderRecordSetWrapperFromCache(Guid readerRecordSetWrapperId) => throw new NotSupportedException();
    public List<SelectionData> LoadSelections(PersonnelFunction personnelFunction, bool doNotFill) => throw new NotSupportedException();
    public SelectionData LoadSelection(PersonnelFunction personnelFunction, Guid id) => throw new NotSupportedException();
    public bool SelectionExists(Guid id) => throw new NotSupportedException();
    public bool FilterExists(Guid id) => throw new NotSupportedException();
    public bool ListExists(Guid id) => throw new NotSupportedException();
    public bool OutputExists(Guid id) => throw new NotSupportedException();
    public List<SelectionData> LoadSelectionsForCombiSelections(PersonnelFunction personnelFunction, Type outputType, Guid filterAvailability) => throw new NotSupportedException();
    public AllSelectionLists GetAllSelectionLists(PersonnelFunction personnelFunction, int selTypeInfoMainTable) => throw new NotSupportedException();
    public List<AvailabilityData> LoadAvailabilitiesForComponent(Guid componentId) => throw new NotSupportedException();
    public void SaveServCoordMyFavorites(Dictionary<Guid, int> myFavorites, PersonnelFunction personnelFunction) => throw new NotSupportedException();
    public List<string> LoadTemplateSubFolders(string folder) => throw new NotSupportedException();
    public List<string> LoadTemplateResources(string subFolder) => throw new NotSupportedException();
    public byte[] LoadTemplateResource(string subFolder, string fileName) => throw new NotSupportedException();
    public List<FieldsetData> GetFieldsetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids) => throw new NotSupportedException();
    public bool SaveFieldsetData(FieldsetData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public FieldsetData FillFieldsetData(PersonnelFunction personnelFunction, Guid id) => throw new NotSupportedException();
    public void DeleteFieldset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId) => throw new NotSupportedException();
    public void CompareEngineResultWithTestResult(SelectionData selectionData, bool logSqlMode) => throw new NotSupportedException();
    public List<SelectionData> GetSelectionDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids) => throw new NotSupportedException();
    public SelectionData FillSelectionData(PersonnelFunction personnelFunction, Guid id) => throw new NotSupportedException();
    public bool SaveSelectionData(SelectionData component, bool overwriteExisting, bool packageimport, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public void ChangeCalendarViewFlag(Guid id, bool isCalendarView, PersonnelFunction personnelFunction) => throw new NotSupportedException();
    public void AttachSelectionToPackage(Guid selId, int packageId, bool justcheck) => throw new NotSupportedException();
    public void AttachOutputsetToPackage(Guid selId, int packageId, bool justcheck) => throw new NotSupportedException();
    public void AttachFiltersetToPackage(Guid selId, int packageId, bool justcheck) => throw new NotSupportedException();
    public void DeleteSelection(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId) => throw new NotSupportedException();
    public List<FiltersetData> GetFiltersetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids, Guid? filterAvailability) => throw new NotSupportedException();
    public bool SaveFiltersetData(FiltersetData component, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public FiltersetData FillFiltersetData(PersonnelFunction personnelFunction, Guid id) => throw new NotSupportedException();
    public void DeleteFilterset(Guid id, bool isDefault, PersonnelFunction personnelFunction, int? packageId) => throw new NotSupportedException();
    public string GetFiltersetName(Guid id) => throw new NotSupportedException();
    public List<OutputsetData> GetOutputsetDatas(PersonnelFunction personnelFunction, bool sorted, int? packageIdOnly, List<string> typeIds, bool? standardonly, int? selTypeInfoMainTable, string outputTypeId, Guid? notthisGuid, List<Guid> theseGuids) => throw new NotSupportedException();
    public bool SaveOutputsetData(OutputsetData outputset, bool overwriteExisting, PersonnelFunction personnelFunction, List<Guid> availabilitiesToSave) => throw new NotSupportedException();
    public OutputsetData FillOutputsetData(PersonnelFunction personnelFunction, Guid id) => throw new NotSupportedException();
  }
}
