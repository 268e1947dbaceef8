/*
 * Maps each script function id to an interface type, an implementation type and a method name, and
 * resolves those names to reflection objects when the scripting runtime asks for them. The static
 * constructor builds the table once, grouped per interface in StaticApis, and then flattens it
 * into UnresolvedCache keyed by id. ResolveFunctionNameToExecutionInfos first sends ids that start
 * with "ExecuteRule_" and are known to ScriptCache's ServerLibs to a shared placeholder tuple.
 * Every other id is looked up in UnresolvedCache and resolved through ReflectionCache, with the
 * result held in ResolveCache. ResolveInterfaceToType scans the grouped table instead, and
 * ResolveApiObject fetches the object behind an implementation type from its static "Instance"
 * field. All lookup state is static, so every instance of the class reads and fills the same
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZalroNor;
using ZalroNor.Configuration;
using ZalroNor.Configuration.Static;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Util;
using CyroTix.Toolkit.Cache;
using CyroTix.Process.Lib.Cache;
using CyroTix.UI.Process.API;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.Process.GUI.Brick;
using CyroTix.Process.UI.API;
using CyroTix.Package.Api;
using CyroTix.Process.Lib.Api;
using CyroTix.Selection.Common.Scripting;
using CyroTix.Mobile.Scripting;

namespace CyroTix.Mobile.Scripting
{
    /// <summary>
    /// This class resolves function names into object classes.
    /// A static table maps each named function to its interface, implementation class and method name.
    /// </summary>
    public class MobileBrickTable : IBrickTable, IApiResolver
    {
        /// <summary>
        /// A cache to resolve apis faster on consequent calls
        /// </summary>
        static readonly ThreadSafeDictionary<string, Tuple<Type, Type, MethodInfo>> ResolveCache =
            new ThreadSafeDictionary<string, Tuple<Type, Type, MethodInfo>>();

        /// <summary>
        /// A dictionary of all api functions.
        /// </summary>
        static readonly Dictionary<string, Tuple<string, string, string>> UnresolvedCache = new Dictionary<string, Tuple<string, string, string>>();

        /// <summary>
        /// Shared result for function ids that name a server library rule instead of a table entry.
        /// Both types are typeof(object) and the MethodInfo is null, so it matches no real table
        /// row. Because one instance is returned for every such id, callers may also tell it apart
        /// by reference. It is built by a static field initializer, which runs before the static
        /// constructor body, so it already exists when the table is filled.
        /// </summary>
        static readonly Tuple<Type, Type, MethodInfo> ServerLibRule = new Tuple<Type, Type, MethodInfo>(typeof (object), typeof (object), null);

        /// <summary>
        /// The grouped table: one BrickApi per interface, each holding its interface name,
        /// implementation name and list of (function id, method name) pairs. The static constructor
        /// assigns it once. The Apis property and ResolveInterfaceToType read it on every call. The
        /// field is public and writable. Replacing it later changes what Apis and
        /// ResolveInterfaceToType see, but UnresolvedCache keeps the ids copied from the array that
        /// was present when the constructor ran.
        /// </summary>
        public static BrickApi[] StaticApis;

        /// <summary>
        /// Process-wide instance created in the static constructor. It is typed as IBrickTable, so
        /// code that needs the IApiResolver members must go through the class or cast. The instance
        /// has no fields of its own, and every member reads the static tables.
        /// </summary>
        public static IBrickTable Instance { get; private set; }

        /// <summary>
        /// The runtime runs this body once, before the first access to any static member or the
        /// first instance creation. The static field initializers above (ResolveCache,
        /// UnresolvedCache, ServerLibRule) have already run by then. If the body throws, for
        /// example because an id is added twice to UnresolvedCache, the type fails to initialize
        /// and every later use of MobileBrickTable throws TypeInitializationException.
        /// </summary>
        static MobileBrickTable()
        {
            // Creating the instance before the table is filled does no harm, because the instance
            // holds no state. Its properties read StaticApis only when they are called, and by
            // then this constructor has finished.
            Instance = new MobileBrickTable();

            // Each Tuple pairs a function id (Item1), which script code uses to call the function,
            // with the method name (Item2) to look up on the interface. Most ids are the
            // implementation class name, an underscore and the method name, as in "StringAPI_Left"
            // → "Left". Some ids do not follow that pattern, for example "if" → "SpecialIf", "#t"
            // → "LiteralTrue", "Regionize" → "SpecialRegion", "Plug" → "SpecialPlug" and
            // "ForcedCast" → "SpecialForcedCast". Method names may repeat across interfaces, such
            // as "Alert" in BaseApiDefinition and MobilePageApi. Function ids must be unique
            // across the whole array, because they become dictionary keys below.
            var bricks = new BrickApi[]
            {
                new BrickApi()
                {
                    // Type names use the form "Namespace.Type, assembly, Culture=neutral" with no
                    // version or key. ResolveInterfaceToType resolves each TypeName to its type
                    // and compares that, so the type counts, not the string's spelling. The
                    // interface and the implementation may live in different assemblies.
                    TypeName = "CyroTix.Process.Lib.Api.IBrowserWindowApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.UI.Process.API.BrowserWindowApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("BrowserWindowApi_AddUrlParameter", "AddUrlParameter"),
                        new Tuple<string, string>("BrowserWindowApi_CustomPageUrl", "CustomPageUrl"),
                        new Tuple<string, string>("BrowserWindowApi_WebPagePicker", "WebPagePicker")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.DBLayer.Traditional.API.ILhStateTableApiScripting, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.DBLayer.Traditional.API.LhStateTableApi, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("LhStateTableApi_GetUTransRecordSet", "GetUTransRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_FieldValuesEqual3", "FieldValuesEqual3"),
                        new Tuple<string, string>("LhStateTableApi_DeleteLinkingRecord", "DeleteLinkingRecord"),
                        new Tuple<string, string>("LhStateTableApi_IsCatalogTermInUse", "IsCatalogTermInUse"),
                        new Tuple<string, string>("LhStateTableApi_GetExecutionDirectory", "GetExecutionDirectory"),
                        new Tuple<string, string>("LhStateTableApi_GetFieldValueItemValue", "GetFieldValueItemValue"),
                        new Tuple<string, string>("LhStateTableApi_GetDefFileNo", "GetDefFileNo"),
                        new Tuple<string, string>("LhStateTableApi_GetFId", "GetFId"),
                        new Tuple<string, string>("LhStateTableApi_UseRestrictions", "UseRestrictions"),
                        new Tuple<string, string>("LhStateTableApi_GetTransTableLinksDefNosTopologicallySorted", "GetTransTableLinksDefNosTopologicallySorted"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordChanged2", "IsRecordChanged2"),
                        new Tuple<string, string>("LhStateTableApi_SetRecordChanged2", "SetRecordChanged2"),
                        new Tuple<string, string>("LhStateTableApi_SetCardChanged", "SetCardChanged"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordLockable", "IsRecordLockable"),
                        new Tuple<string, string>("LhStateTableApi_CreateDoubleSidedTransRecordWithValues2", "CreateDoubleSidedTransRecordWithValues2"),
                        new Tuple<string, string>("LhStateTableApi_CreateTransRecordWithValues2", "CreateTransRecordWithValues2"),
                        new Tuple<string, string>("LhStateTableApi_RecordHash", "RecordHash"),
                        new Tuple<string, string>("LhStateTableApi_SaveContext2", "SaveContext2"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordCount2", "GetTransRecordCount2"),
                        new Tuple<string, string>("LhStateTableApi_SetFieldValuesByList", "SetFieldValuesByList"),
                        new Tuple<string, string>("LhStateTableApi_SetDrawnFieldValueWithCatalogValue", "SetDrawnFieldValueWithCatalogValue"),
                        new Tuple<string, string>("LhStateTableApi_GetValidityTransFieldValue2", "GetValidityTransFieldValue2"),
                        new Tuple<string, string>("LhStateTableApi_GetCatalogFieldValue", "GetCatalogFieldValue"),
                        new Tuple<string, string>("LhStateTableApi_FieldValuesEquals2", "FieldValuesEquals2"),
                        new Tuple<string, string>("LhStateTableApi_FieldValueItem2", "FieldValueItem2"),
                        new Tuple<string, string>("LhStateTableApi_FieldValueLock2", "FieldValueLock2"),
                        new Tuple<string, string>("LhStateTableApi_FieldValueLock", "FieldValueLock"),
                        new Tuple<string, string>("LhStateTableApi_LockRecord", "LockRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetObjCatRecordSet", "GetObjCatRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordSetNew3", "GetTransRecordSetNew3"),
                        new Tuple<string, string>("LhStateTableApi_SetValueLang", "SetValueLang"),
                        new Tuple<string, string>("LhStateTableApi_GetAllUTransFromChildTrans", "GetAllUTransFromChildTrans"),
                        new Tuple<string, string>("LhStateTableApi_ShowErrorMessageEx", "ShowErrorMessageEx"),
                        new Tuple<string, string>("LhStateTableApi_CurrentCulture", "CurrentCulture"),
                        new Tuple<string, string>("LhStateTableApi_CurrentUiCulture", "CurrentUiCulture"),
                        new Tuple<string, string>("LhStateTableApi_GetTempFileName", "GetTempFileName"),
                        new Tuple<string, string>("LhStateTableApi_GetEnvironmentVariable", "GetEnvironmentVariable"),
                        new Tuple<string, string>("LhStateTableApi_CreateObjCatTemplate", "CreateObjCatTemplate"),
                        new Tuple<string, string>("LhStateTableApi_RemoveTemplateFromParent", "RemoveTemplateFromParent"),
                        new Tuple<string, string>("LhStateTableApi_GetTransTemplateUTranses", "GetTransTemplateUTranses"),
                        new Tuple<string, string>("LhStateTableApi_PersistTemplate", "PersistTemplate"),
                        new Tuple<string, string>("LhStateTableApi_CreateUTransTemplate", "CreateUTransTemplate"),
                        new Tuple<string, string>("LhStateTableApi_ClearTemplateErrors", "ClearTemplateErrors"),
                        new Tuple<string, string>("LhStateTableApi_CreateTransTemplate", "CreateTransTemplate"),
                        new Tuple<string, string>("LhStateTableApi_CreateDoubleSidedTransTemplate", "CreateDoubleSidedTransTemplate"),
                        new Tuple<string, string>("LhStateTableApi_GetObjCatTemplateTranses", "GetObjCatTemplateTranses"),
                        new Tuple<string, string>("LhStateTableApi_FillHiraFields", "FillHiraFields"),
                        new Tuple<string, string>("LhStateTableApi_CheckHiraStructures", "CheckHiraStructures"),
                        new Tuple<string, string>("LhStateTableApi_AllMandatoriesFilled", "AllMandatoriesFilled"),
                        new Tuple<string, string>("LhStateTableApi_IsSaveable", "IsSaveable"),
                        new Tuple<string, string>("LhStateTableApi_ErrorDescriptionEx", "ErrorDescriptionEx"),
                        new Tuple<string, string>("LhStateTableApi_ErrorDescription", "ErrorDescription"),
                        new Tuple<string, string>("LhStateTableApi_AllCatalogEntriesInCatalog", "AllCatalogEntriesInCatalog"),
                        new Tuple<string, string>("LhStateTableApi_IsFieldEmpty", "IsFieldEmpty"),
                        new Tuple<string, string>("LhStateTableApi_IsFieldFilled", "IsFieldFilled"),
                        new Tuple<string, string>("LhStateTableApi_IsFieldChanged", "IsFieldChanged"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordChanged", "IsRecordChanged"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordOrDescendantsChanged", "IsRecordOrDescendantsChanged"),
                        new Tuple<string, string>("LhStateTableApi_IsCreated", "IsCreated"),
                        new Tuple<string, string>("LhStateTableApi_IsDeleted", "IsDeleted"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordExisting", "IsRecordExisting"),
                        new Tuple<string, string>("LhStateTableApi_ContainsErrorNumber", "ContainsErrorNumber"),
                        new Tuple<string, string>("LhStateTableApi_ListContainsErrorNumber", "ListContainsErrorNumber"),
                        new Tuple<string, string>("LhStateTableApi_ErrorNumberFromSysError", "ErrorNumberFromSysError"),
                        new Tuple<string, string>("LhStateTableApi_ErrorTextFromSysError", "ErrorTextFromSysError"),
                        new Tuple<string, string>("LhStateTableApi_CheckValidityTrans", "CheckValidityTrans"),
                        new Tuple<string, string>("LhStateTableApi_CheckValidityTransSequel", "CheckValidityTransSequel"),
                        new Tuple<string, string>("LhStateTableApi_IsOpen", "IsOpen"),
                        new Tuple<string, string>("LhStateTableApi_IsDone", "IsDone"),
                        new Tuple<string, string>("LhStateTableApi_IsInvoiced", "IsInvoiced"),
                        new Tuple<string, string>("LhStateTableApi_IsCanceled", "IsCanceled"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordEqual", "IsRecordEqual"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordInRecordSet", "IsRecordInRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_CheckSeriesDefinitionString", "CheckSeriesDefinitionString"),
                        new Tuple<string, string>("LhStateTableApi_CalculateDuration", "CalculateDuration"),
                        new Tuple<string, string>("LhStateTableApi_InvoiceLineItem", "InvoiceLineItem"),
                        new Tuple<string, string>("LhStateTableApi_InvoiceLineItemSummary", "InvoiceLineItemSummary"),
                        new Tuple<string, string>("LhStateTableApi_MarkSerieAsDeleted", "MarkSerieAsDeleted"),
                        new Tuple<string, string>("LhStateTableApi_UpdateSeriesElement", "UpdateSeriesElement"),
                        new Tuple<string, string>("LhStateTableApi_UpdateSeriesView", "UpdateSeriesView"),
                        new Tuple<string, string>("LhStateTableApi_UpdateSeriesSerieStart", "UpdateSeriesSerieStart"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordListForPeriodicUpdate", "GetTransRecordListForPeriodicUpdate"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderFilterDefNo", "PlaceHolderFilterDefNo"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderFilter", "PlaceHolderFilter"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderMarked", "PlaceHolderMarked"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderRecord", "PlaceHolderRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetMarkCountForPeriodicUpdate", "GetMarkCountForPeriodicUpdate"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordListFromPeriodicUpdateList", "GetRecordListFromPeriodicUpdateList"),
                        new Tuple<string, string>("LhStateTableApi_MarkRecordsForPeriodicUpdate", "MarkRecordsForPeriodicUpdate"),
                        new Tuple<string, string>("LhStateTableApi_PeriodicUpdateSingleOld", "PeriodicUpdateSingleOld"),
                        new Tuple<string, string>("LhStateTableApi_PeriodicUpdateSingle", "PeriodicUpdateSingle"),
                        new Tuple<string, string>("LhStateTableApi_RemoveRecordFromSeries", "RemoveRecordFromSeries"),
                        new Tuple<string, string>("LhStateTableApi_PeriodicUpdate", "PeriodicUpdate"),
                        new Tuple<string, string>("LhStateTableApi_PeriodicUpdateList", "PeriodicUpdateList"),
                        new Tuple<string, string>("LhStateTableApi_CheckSeriesdefinitionWithPeriodicUpdateBase", "CheckSeriesdefinitionWithPeriodicUpdateBase"),
                        new Tuple<string, string>("LhStateTableApi_SerieRecords", "SerieRecords"),
                        new Tuple<string, string>("LhStateTableApi_FillsSeriesView", "FillsSeriesView"),
                        new Tuple<string, string>("CastObjectToPeriodicUpdateElementList", "CastObjectToPeriodicUpdateElementList"),
                        new Tuple<string, string>("CastObjectToIRecord", "CastObjectToIRecord"),
                        new Tuple<string, string>("CastObjectToIRecordSet", "CastObjectToIRecordSet"),
                        new Tuple<string, string>("CastObjectToFieldValue", "CastObjectToFieldValue"),
                        new Tuple<string, string>("CastObjectToFIdPairArray", "CastObjectToFIdPairArray"),
                        new Tuple<string, string>("LhStateTableApi_FindRecord", "FindRecord"),
                        new Tuple<string, string>("LhStateTableApi_CreateDoubleSidedTransRecordWithValues", "CreateDoubleSidedTransRecordWithValues"),
                        new Tuple<string, string>("LhStateTableApi_CreateDoubleSidedTransRecord", "CreateDoubleSidedTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordCount", "GetRecordCount"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordCount", "GetTransRecordCount"),
                        new Tuple<string, string>("LhStateTableApi_CreateObjCatRecord", "CreateObjCatRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetAllUTransRecords", "GetAllUTransRecords"),
                        new Tuple<string, string>("LhStateTableApi_GetOTransRecord", "GetOTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_CreateUTransRecordSuccessor", "CreateUTransRecordSuccessor"),
                        new Tuple<string, string>("LhStateTableApi_GetNextFreeUTransSortValue", "GetNextFreeUTransSortValue"),
                        new Tuple<string, string>("LhStateTableApi_AddUTransToOTrans", "AddUTransToOTrans"),
                        new Tuple<string, string>("LhStateTableApi_CreateUTransRecord", "CreateUTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_MoveTrans", "MoveTrans"),
                        new Tuple<string, string>("LhStateTableApi_IsMoving", "IsMoving"),
                        new Tuple<string, string>("LhStateTableApi_GetValue", "GetValue"),
                        new Tuple<string, string>("LhStateTableApi_GetOldValue", "GetOldValue"),
                        new Tuple<string, string>("LhStateTableApi_GetDbValue", "GetDbValue"),
                        new Tuple<string, string>("LhStateTableApi_GetDbOldValue", "GetDbOldValue"),
                        new Tuple<string, string>("LhStateTableApi_SetValue", "SetValue"),
                        new Tuple<string, string>("LhStateTableApi_SetDrawnFieldValue", "SetDrawnFieldValue"),
                        new Tuple<string, string>("LhStateTableApi_SetDrawnFieldValueFromCatalogValue", "SetDrawnFieldValueFromCatalogValue"),
                        new Tuple<string, string>("LhStateTableApi_SetDrawnFieldValueFromCatalog", "SetDrawnFieldValueFromCatalog"),
                        new Tuple<string, string>("LhStateTableApi_SetDrawnFieldValueFromCatalogLabel", "SetDrawnFieldValueFromCatalogLabel"),
                        new Tuple<string, string>("LhStateTableApi_SetValues", "SetValues"),
                        new Tuple<string, string>("LhStateTableApi_SetValuesIfNotEmpty", "SetValuesIfNotEmpty"),
                        new Tuple<string, string>("LhStateTableApi_SetFieldValuesLambda", "SetFieldValuesLambda"),
                        new Tuple<string, string>("LhStateTableApi_IntPlaceHolder", "IntPlaceHolder"),
                        new Tuple<string, string>("LhStateTableApi_GetFieldValue", "GetFieldValue"),
                        new Tuple<string, string>("LhStateTableApi_GetTableNo", "GetTableNo"),
                        new Tuple<string, string>("LhStateTableApi_SaveRecord", "SaveRecord"),
                        new Tuple<string, string>("LhStateTableApi_Random", "Random"),
                        new Tuple<string, string>("LhStateTableApi_ManyRandom", "ManyRandom"),
                        new Tuple<string, string>("LhStateTableApi_SaveContext", "SaveContext"),
                        new Tuple<string, string>("LhStateTableApi_RevertRecord", "RevertRecord"),
                        new Tuple<string, string>("LhStateTableApi_TransRecordsForSeriesTemplate", "TransRecordsForSeriesTemplate"),
                        new Tuple<string, string>("LhStateTableApi_CopyFieldsFromOneRecordToManyRecords", "CopyFieldsFromOneRecordToManyRecords"),
                        new Tuple<string, string>("LhStateTableApi_CopyFieldsFromOneRecordToAnotherRecord", "CopyFieldsFromOneRecordToAnotherRecord"),
                        new Tuple<string, string>("LhStateTableApi_CopyNotEmptyFieldsFromOneRecordToAnotherRecord", "CopyNotEmptyFieldsFromOneRecordToAnotherRecord"),
                        new Tuple<string, string>("LhStateTableApi_CopyOneRecordToAnotherRecord", "CopyOneRecordToAnotherRecord"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderDefField", "PlaceHolderDefField"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderSourceRecord", "PlaceHolderSourceRecord"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderDestinationRecord", "PlaceHolderDestinationRecord"),
                        new Tuple<string, string>("LhStateTableApi_ParentObjCatRecord", "ParentObjCatRecord"),
                        new Tuple<string, string>("LhStateTableApi_ParentObjCatRecordDefNo", "ParentObjCatRecordDefNo"),
                        new Tuple<string, string>("LhStateTableApi_UTransObjCatRecord", "UTransObjCatRecord"),
                        new Tuple<string, string>("LhStateTableApi_ParentTransRecord", "ParentTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_OrderRecordSetByLambdaExpression", "OrderRecordSetByLambdaExpression"),
                        new Tuple<string, string>("LhStateTableApi_GetTransForUTrans", "GetTransForUTrans"),
                        new Tuple<string, string>("LhStateTableApi_Predecessors", "Predecessors"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderPredecessor", "PlaceHolderPredecessor"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderRecord1", "PlaceHolderRecord1"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderRecord2", "PlaceHolderRecord2"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderSuccessor", "PlaceHolderSuccessor"),
                        new Tuple<string, string>("LhStateTableApi_DeleteRecord", "DeleteRecord"),
                        new Tuple<string, string>("LhStateTableApi_FieldValuesEquals", "FieldValuesEquals"),
                        new Tuple<string, string>("LhStateTableApi_TransferOTransRecordStartToUTrans", "TransferOTransRecordStartToUTrans"),
                        new Tuple<string, string>("LhStateTableApi_ValidityRecordCache", "ValidityRecordCache"),
                        new Tuple<string, string>("LhStateTableApi_SetRecordChanged", "SetRecordChanged"),
                        new Tuple<string, string>("LhStateTableApi_ChangeRecordSetOrder", "ChangeRecordSetOrder"),
                        new Tuple<string, string>("LhStateTableApi_ChangeRecordPosition", "ChangeRecordPosition"),
                        new Tuple<string, string>("LhStateTableApi_ReorderUTransRecords", "ReorderUTransRecords"),
                        new Tuple<string, string>("LhStateTableApi_HasError", "HasError"),
                        new Tuple<string, string>("LhStateTableApi_HasRecordWarning", "HasRecordWarning"),
                        new Tuple<string, string>("LhStateTableApi_CreateSysError", "CreateSysError"),
                        new Tuple<string, string>("LhStateTableApi_HasErrorEx", "HasErrorEx"),
                        new Tuple<string, string>("LhStateTableApi_CreateSysErrorArray", "CreateSysErrorArray"),
                        new Tuple<string, string>("LhStateTableApi_IsMandatory", "IsMandatory"),
                        new Tuple<string, string>("LhStateTableApi_SetDataRuleOption", "SetDataRuleOption"),
                        new Tuple<string, string>("LhStateTableApi_JoinRecordLists", "JoinRecordLists"),
                        new Tuple<string, string>("LhStateTableApi_RefreshRecord", "RefreshRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetDataRuleOption", "GetDataRuleOption"),
                        new Tuple<string, string>("LhStateTableApi_GetPcName", "GetPcName"),
                        new Tuple<string, string>("LhStateTableApi_GetPcUserName", "GetPcUserName"),
                        new Tuple<string, string>("LhStateTableApi_GetUserName", "GetUserName"),
                        new Tuple<string, string>("LhStateTableApi_GetCurrentDate", "GetCurrentDate"),
                        new Tuple<string, string>("LhStateTableApi_GetCurrentDateTime", "GetCurrentDateTime"),
                        new Tuple<string, string>("LhStateTableApi_GetCurrentDateTime1", "GetCurrentDateTime1"),
                        new Tuple<string, string>("LhStateTableApi_GetMandators", "GetMandators"),
                        new Tuple<string, string>("LhStateTableApi_GetMandatorName", "GetMandatorName"),
                        new Tuple<string, string>("LhStateTableApi_MakeFIdPair", "MakeFIdPair"),
                        new Tuple<string, string>("LhStateTableApi_MakeFIdPairList", "MakeFIdPairList"),
                        new Tuple<string, string>("LhStateTableApi_GetFIdPairsFromTable", "GetFIdPairsFromTable"),
                        new Tuple<string, string>("LhStateTableApi_GetFIdPairsFromCheckedFields", "GetFIdPairsFromCheckedFields"),
                        new Tuple<string, string>("LhStateTableApi_HasRecordCheckedField", "HasRecordCheckedField"),
                        new Tuple<string, string>("LhStateTableApi_IsRecordTemplate", "IsRecordTemplate"),
                        new Tuple<string, string>("LhStateTableApi_GetOTransRecordSet", "GetOTransRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_RollOutSerie", "RollOutSerie"),
                        new Tuple<string, string>("LhStateTableApi_TransRecords", "TransRecords"),
                        new Tuple<string, string>("LhStateTableApi_GetSequenceNumber", "GetSequenceNumber"),
                        new Tuple<string, string>("LhStateTableApi_Count", "Count"),
                        new Tuple<string, string>("LhStateTableApi_ShowErrorMessage", "ShowErrorMessage"),
                        new Tuple<string, string>("LhStateTableApi_ShowInfoMessage", "ShowInfoMessage"),
                        new Tuple<string, string>("LhStateTableApi_ShowInfoMessageEx", "ShowInfoMessageEx"),
                        new Tuple<string, string>("LhStateTableApi_GetCurrentRecord", "GetCurrentRecord"),
                        new Tuple<string, string>("LhStateTableApi_ErrorMessage", "ErrorMessage"),
                        new Tuple<string, string>("LhStateTableApi_ErrorMessageEx", "ErrorMessageEx"),
                        new Tuple<string, string>("LhStateTableApi_ErrorNumber", "ErrorNumber"),
                        new Tuple<string, string>("LhStateTableApi_GetSysErrorsFromRecord", "GetSysErrorsFromRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetFirstErrorNumber", "GetFirstErrorNumber"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordSet", "GetRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordSetNew", "GetRecordSetNew"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordSet", "GetTransRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordSeNew", "GetTransRecordSeNew"),
                        new Tuple<string, string>("LhStateTableApi_GetFirstRecord", "GetFirstRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetFirstNRecords", "GetFirstNRecords"),
                        new Tuple<string, string>("LhStateTableApi_GetValidityTransRecord", "GetValidityTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetAllValidityTransRecords", "GetAllValidityTransRecords"),
                        new Tuple<string, string>("LhStateTableApi_UpdateValidityTransSequel", "UpdateValidityTransSequel"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderUpdatedRecord", "PlaceHolderUpdatedRecord"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderInsertedRecord", "PlaceHolderInsertedRecord"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderDeletedRecord", "PlaceHolderDeletedRecord"),
                        new Tuple<string, string>("LhStateTableApi_DefFileNoPlaceHolder", "DefFileNoPlaceHolder"),
                        new Tuple<string, string>("LhStateTableApi_FidPlaceHolder", "FidPlaceHolder"),
                        new Tuple<string, string>("LhStateTableApi_PlaceHolderSetToDoneRecord", "PlaceHolderSetToDoneRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetValidityTransRecord2", "GetValidityTransRecord2"),
                        new Tuple<string, string>("LhStateTableApi_GetLastValidityRecord", "GetLastValidityRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetFirstValidityRecord", "GetFirstValidityRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetActiveValidityTransRecord", "GetActiveValidityTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetPreviousValidityRecord", "GetPreviousValidityRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetPreviousValidityRecordEx", "GetPreviousValidityRecordEx"),
                        new Tuple<string, string>("LhStateTableApi_GetNextValidityTransRecord", "GetNextValidityTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetNextValidityTransRecordEx", "GetNextValidityTransRecordEx"),
                        new Tuple<string, string>("LhStateTableApi_GetPersonalFunctionGroupsRecordset", "GetPersonalFunctionGroupsRecordset"),
                        new Tuple<string, string>("LhStateTableApi_FieldOrder", "FieldOrder"),
                        new Tuple<string, string>("LhStateTableApi_OrderRecordSet", "OrderRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_FilterRecordSet", "FilterRecordSet"),
                        new Tuple<string, string>("LhStateTableApi_TransRecordPredecessor", "TransRecordPredecessor"),
                        new Tuple<string, string>("LhStateTableApi_TransRecordSuccessors", "TransRecordSuccessors"),
                        new Tuple<string, string>("LhStateTableApi_TransRecordSuccessorsEx", "TransRecordSuccessorsEx"),
                        new Tuple<string, string>("LhStateTableApi_CreateTransRecordWithValues", "CreateTransRecordWithValues"),
                        new Tuple<string, string>("LhStateTableApi_CreateTransRecord", "CreateTransRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetRecord", "GetRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordEx", "GetRecordEx"),
                        new Tuple<string, string>("LhStateTableApi_GetCatalogValue", "GetCatalogValue"),
                        new Tuple<string, string>("LhStateTableApi_GetCatalogValueByGuid", "GetCatalogValueByGuid"),
                        new Tuple<string, string>("LhStateTableApi_FormatRecord", "FormatRecord"),
                        new Tuple<string, string>("LhStateTableApi_FormatRecord2", "FormatRecord2"),
                        new Tuple<string, string>("LhStateTableApi_GetValidityTransFieldValue", "GetValidityTransFieldValue"),
                        new Tuple<string, string>("LhStateTableApi_CheckOverlappingTimePeriod", "CheckOverlappingTimePeriod"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordSetNew2", "GetRecordSetNew2"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordSeNew2", "GetTransRecordSeNew2"),
                        new Tuple<string, string>("LhStateTableApi_GetAllValidityTransRecordsNew", "GetAllValidityTransRecordsNew"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordNew", "GetRecordNew"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordCountNew", "GetRecordCountNew"),
                        new Tuple<string, string>("LhStateTableApi_GetTransRecordCountNew", "GetTransRecordCountNew"),
                        new Tuple<string, string>("LhStateTableApi_CreateObjCatRecordNew", "CreateObjCatRecordNew"),
                        new Tuple<string, string>("LhStateTableApi_GetNextRecord", "GetNextRecord"),
                        new Tuple<string, string>("LhStateTableApi_GetPrevRecord", "GetPrevRecord"),
                        new Tuple<string, string>("LhStateTableApi_ExecuteRuleOnServerAndPassSaveContext", "ExecuteRuleOnServerAndPassSaveContext"),
                        new Tuple<string, string>("LhStateTableApi_GetCurrentMandatorId", "GetCurrentMandatorId"),
                        new Tuple<string, string>("LhStateTableApi_CurrentUserLocale", "CurrentUserLocale"),
                        new Tuple<string, string>("LhStateTableApi_CurrentUserCurrency", "CurrentUserCurrency"),
                        new Tuple<string, string>("LhStateTableApi_FieldValueLang", "FieldValueLang"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordNew2", "GetRecordNew2"),
                        new Tuple<string, string>("LhStateTableApi_GetRecordCount3", "GetRecordCount3"),
                        new Tuple<string, string>("LhStateTableApi_FieldOldValue", "FieldOldValue"),
                        new Tuple<string, string>("LhStateTableApi_FieldDbValue", "FieldDbValue"),
                        new Tuple<string, string>("LhStateTableApi_FieldDbOldValue", "FieldDbOldValue"),
                        new Tuple<string, string>("LhStateTableApi_CreateSeriesTransFromTemplate", "CreateSeriesTransFromTemplate"),
                        new Tuple<string, string>("LhStateTableApi_HasTransRecordPredecessor", "HasTransRecordPredecessor"),
                        new Tuple<string, string>("LhStateTableApi_HasTransRecordSuccessors", "HasTransRecordSuccessors"),
                        new Tuple<string, string>("LhStateTableApi_WasCreated", "WasCreated"),
                        new Tuple<string, string>("LhStateTableApi_PreventUpdateSeries", "PreventUpdateSeries"),
                        new Tuple<string, string>("LhStateTableApi_IsUpdateSeriesPrevented", "IsUpdateSeriesPrevented"),
                        new Tuple<string, string>("LhStateTableApi_PreventUpdateSeries2", "PreventUpdateSeries2"),
                        new Tuple<string, string>("LhStateTableApi_IsUpdateSeriesPrevented2", "IsUpdateSeriesPrevented2"),
                        new Tuple<string, string>("LhStateTableApi_CheckRecord", "CheckRecord"),
                        new Tuple<string, string>("LhStateTableApi_ObjectToDbFormat", "ObjectToDbFormat"),
                        new Tuple<string, string>("LhStateTableApi_ObjectToUserFormat", "ObjectToUserFormat"),
                        new Tuple<string, string>("LhStateTableApi_GetFirstTrans", "GetFirstTrans"),
                        new Tuple<string, string>("LhStateTableApi_GetLastTrans", "GetLastTrans"),
                        new Tuple<string, string>("LhStateTableApi_GetFirstUTrans", "GetFirstUTrans"),
                        new Tuple<string, string>("LhStateTableApi_GetLastUTrans", "GetLastUTrans")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.DBLayer.Traditional.API.IDefLibApiScripting, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.DBLayer.Traditional.API.DefLibApi, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("DefLibApi_GetIndexFromCurrencyCode", "GetIndexFromCurrencyCode"),
                        new Tuple<string, string>("DefLibApi_GetCurrencies", "GetCurrencies"),
                        new Tuple<string, string>("DefLibApi_FIdCurrency", "FIdCurrency"),
                        new Tuple<string, string>("DefLibApi_FIdCurrencyReference", "FIdCurrencyReference"),
                        new Tuple<string, string>("DefLibApi_AllAvailableObjectDefFileNo2", "AllAvailableObjectDefFileNo2"),
                        new Tuple<string, string>("DefLibApi_AllAvailableCatalogDefFileNo2", "AllAvailableCatalogDefFileNo2"),
                        new Tuple<string, string>("DefLibApi_FIdLang", "FIdLang"),
                        new Tuple<string, string>("DefLibApi_IsMultiLangField", "IsMultiLangField"),
                        new Tuple<string, string>("DefLibApi_IsMultiLang", "IsMultiLang"),
                        new Tuple<string, string>("DefLibApi_TableNo", "TableNo"),
                        new Tuple<string, string>("DefLibApi_ContainsTableNo", "ContainsTableNo"),
                        new Tuple<string, string>("DefLibApi_IsReadOnly", "IsReadOnly"),
                        new Tuple<string, string>("DefLibApi_IsMandatory", "IsMandatory"),
                        new Tuple<string, string>("DefLibApi_IsMandatoryCatalog", "IsMandatoryCatalog"),
                        new Tuple<string, string>("DefLibApi_Label", "Label"),
                        new Tuple<string, string>("DefLibApi_Tooltip", "Tooltip"),
                        new Tuple<string, string>("DefLibApi_Comment", "Comment"),
                        new Tuple<string, string>("DefLibApi_Length", "Length"),
                        new Tuple<string, string>("DefLibApi_Type", "Type"),
                        new Tuple<string, string>("DefLibApi_Unit", "Unit"),
                        new Tuple<string, string>("DefLibApi_Tag", "Tag"),
                        new Tuple<string, string>("DefLibApi_TagEx", "TagEx"),
                        new Tuple<string, string>("DefLibApi_DefTagValueEx", "DefTagValueEx"),
                        new Tuple<string, string>("DefLibApi_DefTagValue", "DefTagValue"),
                        new Tuple<string, string>("DefLibApi_TransTagValueEx", "TransTagValueEx"),
                        new Tuple<string, string>("DefLibApi_TransTagValue", "TransTagValue"),
                        new Tuple<string, string>("DefLibApi_UTransTagValueEx", "UTransTagValueEx"),
                        new Tuple<string, string>("DefLibApi_UTransTagValue", "UTransTagValue"),
                        new Tuple<string, string>("DefLibApi_TagExists", "TagExists"),
                        new Tuple<string, string>("DefLibApi_DefTagExists", "DefTagExists"),
                        new Tuple<string, string>("DefLibApi_TransTagExists", "TransTagExists"),
                        new Tuple<string, string>("DefLibApi_UTransTagExists", "UTransTagExists"),
                        new Tuple<string, string>("DefLibApi_AllDefNoWithDefTag", "AllDefNoWithDefTag"),
                        new Tuple<string, string>("DefLibApi_AllTransesForObjCatWithDefTag", "AllTransesForObjCatWithDefTag"),
                        new Tuple<string, string>("DefLibApi_AllUTransesForTransWithDefTag", "AllUTransesForTransWithDefTag"),
                        new Tuple<string, string>("DefLibApi_IsInternal", "IsInternal"),
                        new Tuple<string, string>("CastObjectToDefField", "CastObjectToDefField"),
                        new Tuple<string, string>("CastObjectToDefCatMember", "CastObjectToDefCatMember"),
                        new Tuple<string, string>("DefLibApi_ParentTblNo", "ParentTblNo"),
                        new Tuple<string, string>("DefLibApi_TransTblNo", "TransTblNo"),
                        new Tuple<string, string>("DefLibApi_OTransTblNo", "OTransTblNo"),
                        new Tuple<string, string>("DefLibApi_IsTypeCat", "IsTypeCat"),
                        new Tuple<string, string>("DefLibApi_IsTermCat", "IsTermCat"),
                        new Tuple<string, string>("DefLibApi_GetObjForCat", "GetObjForCat"),
                        new Tuple<string, string>("DefLibApi_GetTypeCat", "GetTypeCat"),
                        new Tuple<string, string>("DefLibApi_GetTermCat", "GetTermCat"),
                        new Tuple<string, string>("DefLibApi_IsObjCatGlobal", "IsObjCatGlobal"),
                        new Tuple<string, string>("DefLibApi_GetDefNosForHierachy", "GetDefNosForHierachy"),
                        new Tuple<string, string>("DefLibApi_GetFidsForHierachy", "GetFidsForHierachy"),
                        new Tuple<string, string>("DefLibApi_IsCatalog", "IsCatalog"),
                        new Tuple<string, string>("DefLibApi_IsDoubleSidedTrans", "IsDoubleSidedTrans"),
                        new Tuple<string, string>("DefLibApi_OtherSideObjCatDefNo", "OtherSideObjCatDefNo"),
                        new Tuple<string, string>("DefLibApi_MainSideCatDefNo", "MainSideCatDefNo"),
                        new Tuple<string, string>("DefLibApi_OtherSideTransDefNo", "OtherSideTransDefNo"),
                        new Tuple<string, string>("DefLibApi_IsObject", "IsObject"),
                        new Tuple<string, string>("DefLibApi_IsRessourceObject", "IsRessourceObject"),
                        new Tuple<string, string>("DefLibApi_IsTrans", "IsTrans"),
                        new Tuple<string, string>("DefLibApi_IsUTrans", "IsUTrans"),
                        new Tuple<string, string>("DefLibApi_UTranses", "UTranses"),
                        new Tuple<string, string>("DefLibApi_GetOTransTableNumbers", "GetOTransTableNumbers"),
                        new Tuple<string, string>("DefLibApi_AllTransDefFileNo", "AllTransDefFileNo"),
                        new Tuple<string, string>("DefLibApi_TblName", "TblName"),
                        new Tuple<string, string>("DefLibApi_TblPlural", "TblPlural"),
                        new Tuple<string, string>("DefLibApi_TblSingular", "TblSingular"),
                        new Tuple<string, string>("DefLibApi_Fields", "Fields"),
                        new Tuple<string, string>("DefLibApi_GetAllFIds", "GetAllFIds"),
                        new Tuple<string, string>("DefLibApi_FieldsWithNamedTag", "FieldsWithNamedTag"),
                        new Tuple<string, string>("DefLibApi_FIdsWithNamedTag", "FIdsWithNamedTag"),
                        new Tuple<string, string>("DefLibApi_FIdWithTagNameAndValue", "FIdWithTagNameAndValue"),
                        new Tuple<string, string>("DefLibApi_FirstFieldsWithNamedTag", "FirstFieldsWithNamedTag"),
                        new Tuple<string, string>("DefLibApi_DefFieldWithTagNameAndValue", "DefFieldWithTagNameAndValue"),
                        new Tuple<string, string>("DefLibApi_FirstFIdsWithNamedTag", "FirstFIdsWithNamedTag"),
                        new Tuple<string, string>("DefLibApi_ContainsField", "ContainsField"),
                        new Tuple<string, string>("DefLibApi_CardContainsField", "CardContainsField"),
                        new Tuple<string, string>("DefLibApi_Field", "Field"),
                        new Tuple<string, string>("DefLibApi_AllAvailableTransDefFileNo", "AllAvailableTransDefFileNo"),
                        new Tuple<string, string>("DefLibApi_AllAvailableObjectDefFileNo", "AllAvailableObjectDefFileNo"),
                        new Tuple<string, string>("DefLibApi_AllAvailableCatalogDefFileNo", "AllAvailableCatalogDefFileNo"),
                        new Tuple<string, string>("DefLibApi_CpRangeFields", "CpRangeFields"),
                        new Tuple<string, string>("DefLibApi_CpRangeExists", "CpRangeExists"),
                        new Tuple<string, string>("DefLibApi_CpFieldExists", "CpFieldExists"),
                        new Tuple<string, string>("DefLibApi_CpFieldLabel", "CpFieldLabel"),
                        new Tuple<string, string>("DefLibApi_CpFieldTooltip", "CpFieldTooltip"),
                        new Tuple<string, string>("DefLibApi_CpFieldUnit", "CpFieldUnit"),
                        new Tuple<string, string>("DefLibApi_CpFieldView", "CpFieldView"),
                        new Tuple<string, string>("DefLibApi_CpFieldIsMandatory", "CpFieldIsMandatory"),
                        new Tuple<string, string>("DefLibApi_CpFieldIsReadonly", "CpFieldIsReadonly"),
                        new Tuple<string, string>("DefLibApi_ContainsKey", "ContainsKey"),
                        new Tuple<string, string>("DefLibApi_ContainsValue", "ContainsValue"),
                        new Tuple<string, string>("DefLibApi_Member", "Member"),
                        new Tuple<string, string>("DefLibApi_MemberByValue", "MemberByValue"),
                        new Tuple<string, string>("DefLibApi_MemberList", "MemberList"),
                        new Tuple<string, string>("DefLibApi_Key", "Key"),
                        new Tuple<string, string>("DefLibApi_Value", "Value"),
                        new Tuple<string, string>("DefLibApi_Description", "Description"),
                        new Tuple<string, string>("DefLibApi_Color", "Color"),
                        new Tuple<string, string>("DefLibApi_Pattern", "Pattern"),
                        new Tuple<string, string>("DefLibApi_Icon", "Icon"),
                        new Tuple<string, string>("DefLibApi_CatalogTblNoWithFid", "CatalogTblNoWithFid"),
                        new Tuple<string, string>("DefLibApi_DefCatWithFid", "DefCatWithFid"),
                        new Tuple<string, string>("DefLibApi_HiraNameWithFid", "HiraNameWithFid"),
                        new Tuple<string, string>("DefLibApi_IsEditableWithFid", "IsEditableWithFid"),
                        new Tuple<string, string>("DefLibApi_IsReadOnlyWithFid", "IsReadOnlyWithFid"),
                        new Tuple<string, string>("DefLibApi_IsMandatoryWithFid", "IsMandatoryWithFid"),
                        new Tuple<string, string>("DefLibApi_IsMandatoryCatalogWithFid", "IsMandatoryCatalogWithFid"),
                        new Tuple<string, string>("DefLibApi_IsDateWithFid", "IsDateWithFid"),
                        new Tuple<string, string>("DefLibApi_LabelWithFid", "LabelWithFid"),
                        new Tuple<string, string>("DefLibApi_TooltipWithFid", "TooltipWithFid"),
                        new Tuple<string, string>("DefLibApi_CommentWithFid", "CommentWithFid"),
                        new Tuple<string, string>("DefLibApi_LengthWithFid", "LengthWithFid"),
                        new Tuple<string, string>("DefLibApi_TypeWithFid", "TypeWithFid"),
                        new Tuple<string, string>("DefLibApi_UnitWithFid", "UnitWithFid"),
                        new Tuple<string, string>("DefLibApi_TagValueWithFid", "TagValueWithFid"),
                        new Tuple<string, string>("DefLibApi_TagExistsWithFid", "TagExistsWithFid"),
                        new Tuple<string, string>("DefLibApi_IsInternalWidthFid", "IsInternalWidthFid"),
                        new Tuple<string, string>("DefLibApi_UTransFieldOriginIsChild", "UTransFieldOriginIsChild"),
                        new Tuple<string, string>("DefLibApi_UTransFieldOriginIsParent", "UTransFieldOriginIsParent"),
                        new Tuple<string, string>("DefLibApi_GetTagNamesWithFId", "GetTagNamesWithFId"),
                        new Tuple<string, string>("DefLibApi_GetDefTagNames", "GetDefTagNames"),
                        new Tuple<string, string>("DefLibApi_GetTransTagNames", "GetTransTagNames"),
                        new Tuple<string, string>("DefLibApi_GetUTransTagNames", "GetUTransTagNames"),
                        new Tuple<string, string>("DefLibApi_FId", "FId"),
                        new Tuple<string, string>("DefLibApi_CatalogTblNo", "CatalogTblNo"),
                        new Tuple<string, string>("DefLibApi_DefCat", "DefCat"),
                        new Tuple<string, string>("DefLibApi_HiraName", "HiraName"),
                        new Tuple<string, string>("DefLibApi_IsEditable", "IsEditable"),
                        new Tuple<string, string>("DefLibApi_GetDefWorldName", "GetDefWorldName"),
                        new Tuple<string, string>("DefLibApi_AllDefCatMemberTags", "AllDefCatMemberTags"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberTagExists", "DefCatMemberTagExists"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberTagValue", "DefCatMemberTagValue"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberMembersWithTag", "DefCatMemberMembersWithTag"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberMembersWithTagAndValue", "DefCatMemberMembersWithTagAndValue"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberKeysWithTag", "DefCatMemberKeysWithTag"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberKeysWithTagAndValue", "DefCatMemberKeysWithTagAndValue"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberValuesWithTag", "DefCatMemberValuesWithTag"),
                        new Tuple<string, string>("DefLibApi_DefCatMemberValuesWithTagAndValue", "DefCatMemberValuesWithTagAndValue"),
                        new Tuple<string, string>("DefLibApi_DbTblName", "DbTblName"),
                        new Tuple<string, string>("DefLibApi_DbColumnName", "DbColumnName"),
                        new Tuple<string, string>("DefLibApi_DbColumnNameByDefField", "DbColumnNameByDefField"),
                        new Tuple<string, string>("DefLibApi_GetRangeFields", "GetRangeFields"),
                        new Tuple<string, string>("DefLibApi_GetRangesId", "GetRangesId"),
                        new Tuple<string, string>("DefLibApi_GetRangeName", "GetRangeName"),
                        new Tuple<string, string>("DefLibApi_GetLanguages", "GetLanguages"),
                        new Tuple<string, string>("DefLibApi_GetDefNosForHierachy2", "GetDefNosForHierachy2"),
                        new Tuple<string, string>("DefLibApi_CardViewTranses", "CardViewTranses"),
                        new Tuple<string, string>("DefLibApi_CardViewUTranses", "CardViewUTranses")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.DBLayer.Traditional.API.IRightsApiScripting, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.DBLayer.Traditional.API.RightsApi, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("RightsApi_AuthenticationResultPicker", "AuthenticationResultPicker"),
                        new Tuple<string, string>("RightsApi_CreateAuthenticationRuleResult", "CreateAuthenticationRuleResult"),
                        new Tuple<string, string>("RightsApi_SetLdapInformation", "SetLdapInformation"),
                        new Tuple<string, string>("RightsApi_OpenDirectoryEntry", "OpenDirectoryEntry"),
                        new Tuple<string, string>("RightsApi_DirectoryEntryPlaceHolder", "DirectoryEntryPlaceHolder"),
                        new Tuple<string, string>("RightsApi_GetLdapInformation", "GetLdapInformation"),
                        new Tuple<string, string>("RightsApi_RemoveRoleFromUser", "RemoveRoleFromUser"),
                        new Tuple<string, string>("RightsApi_CloseCurrentSession", "CloseCurrentSession"),
                        new Tuple<string, string>("RightsApi_GetCurrentMainLanguage", "GetCurrentMainLanguage"),
                        new Tuple<string, string>("RightsApi_ChangeUserPassword", "ChangeUserPassword"),
                        new Tuple<string, string>("RightsApi_AuthenticateLdapUser", "AuthenticateLdapUser"),
                        new Tuple<string, string>("RightsApi_GetLdapUserInformation", "GetLdapUserInformation"),
                        new Tuple<string, string>("RightsApi_GetSystemUsers", "GetSystemUsers"),
                        new Tuple<string, string>("RightsApi_GetRoleList", "GetRoleList"),
                        new Tuple<string, string>("RightsApi_ExistsRole", "ExistsRole"),
                        new Tuple<string, string>("RightsApi_ValidateSecurityToken", "ValidateSecurityToken"),
                        new Tuple<string, string>("RightsApi_GetCurrentInstallId", "GetCurrentInstallId"),
                        new Tuple<string, string>("RightsApi_GetCurrentInstallIdUrl", "GetCurrentInstallIdUrl"),
                        new Tuple<string, string>("RightsApi_CurrentSecurityToken", "CurrentSecurityToken"),
                        new Tuple<string, string>("RightsApi_CreateUserSession", "CreateUserSession"),
                        new Tuple<string, string>("RightsApi_DeleteUser", "DeleteUser"),
                        new Tuple<string, string>("RightsApi_CloseUserSession", "CloseUserSession"),
                        new Tuple<string, string>("RightsApi_CreateUser", "CreateUser"),
                        new Tuple<string, string>("RightsApi_HasUserRole", "HasUserRole"),
                        new Tuple<string, string>("RightsApi_GetRolesForUser", "GetRolesForUser"),
                        new Tuple<string, string>("RightsApi_HasUserGlobalRight", "HasUserGlobalRight"),
                        new Tuple<string, string>("RightsApi_HasUserTableRight", "HasUserTableRight"),
                        new Tuple<string, string>("RightsApi_HasUserFieldRight", "HasUserFieldRight"),
                        new Tuple<string, string>("RightsApi_CompleteUserCreation", "CompleteUserCreation"),
                        new Tuple<string, string>("RightsApi_ClearRightsCache", "ClearRightsCache"),
                        new Tuple<string, string>("RightsApi_AddPersFunctionGroupRole", "AddPersFunctionGroupRole"),
                        new Tuple<string, string>("RightsApi_CreateUserRestriction", "CreateUserRestriction"),
                        new Tuple<string, string>("RightsApi_AddRole", "AddRole"),
                        new Tuple<string, string>("RightsApi_AssignRoleToUser", "AssignRoleToUser"),
                        new Tuple<string, string>("RightsApi_RunAsUser", "RunAsUser"),
                        new Tuple<string, string>("RightsApi_CreatePersFunctionGroupRole", "CreatePersFunctionGroupRole"),
                        new Tuple<string, string>("RightsApi_AddGlobalRightsToRole", "AddGlobalRightsToRole"),
                        new Tuple<string, string>("RightsApi_AddTableRightsToRole", "AddTableRightsToRole"),
                        new Tuple<string, string>("RightsApi_ExecuteWithoutUserRestrictions", "ExecuteWithoutUserRestrictions"),
                        new Tuple<string, string>("RightsApi_IsSingleClientLicense", "IsSingleClientLicense"),
                        new Tuple<string, string>("RightsApi_RunAsToken", "RunAsToken"),
                        new Tuple<string, string>("RightsApi_CreateUserStandardRole", "CreateUserStandardRole"),
                        new Tuple<string, string>("RightsApi_VerifyPasswordHashAgainstPassword", "VerifyPasswordHashAgainstPassword")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.UI.API.IStringAPIScripting, cyrotix.mobile, Culture=neutral",
                    TypeImpl = "CyroTix.Process.GUI.Brick.StringAPI, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("StringAPI_CastStringToSqlString", "CastStringToSqlString"),
                        new Tuple<string, string>("StringAPI_ConcatSqlString", "ConcatSqlString"),
                        new Tuple<string, string>("StringAPI_CastSqlStringToOleString", "CastSqlStringToOleString"),
                        new Tuple<string, string>("StringAPI_GetSqlStringOleArgument", "GetSqlStringOleArgument"),
                        new Tuple<string, string>("StringAPI_FormatSqlNew", "FormatSqlNew"),
                        new Tuple<string, string>("StringAPI_GetSqlStringArgument", "GetSqlStringArgument"),
                        new Tuple<string, string>("StringAPI_CastSqlStringToString", "CastSqlStringToString"),
                        new Tuple<string, string>("StringAPI_GetSysErrorNumber", "GetSysErrorNumber"),
                        new Tuple<string, string>("StringAPI_StringToByteArray", "StringToByteArray"),
                        new Tuple<string, string>("StringAPI_ByteArrayToString", "ByteArrayToString"),
                        new Tuple<string, string>("StringAPI_RegexMatchResult", "RegexMatchResult"),
                        new Tuple<string, string>("StringAPI_MatchRegex", "MatchRegex"),
                        new Tuple<string, string>("StringAPI_Concat", "Concat"),
                        new Tuple<string, string>("StringAPI_Replace", "Replace"),
                        new Tuple<string, string>("StringAPI_Left", "Left"),
                        new Tuple<string, string>("StringAPI_Mid", "Mid"),
                        new Tuple<string, string>("StringAPI_Right", "Right"),
                        new Tuple<string, string>("StringAPI_Head", "Head"),
                        new Tuple<string, string>("StringAPI_Tail", "Tail"),
                        new Tuple<string, string>("StringAPI_IndexOf", "IndexOf"),
                        new Tuple<string, string>("StringAPI_UrlEncode", "UrlEncode"),
                        new Tuple<string, string>("StringAPI_UrlDecode", "UrlDecode"),
                        new Tuple<string, string>("StringAPI_ValueAtKey", "ValueAtKey"),
                        new Tuple<string, string>("StringAPI_KeyAtValue", "KeyAtValue"),
                        new Tuple<string, string>("StringAPI_ContainsValue", "ContainsValue"),
                        new Tuple<string, string>("StringAPI_ContainsKey", "ContainsKey"),
                        new Tuple<string, string>("StringAPI_KeyValuePairValue", "KeyValuePairValue"),
                        new Tuple<string, string>("StringAPI_KeyValuePairKey", "KeyValuePairKey"),
                        new Tuple<string, string>("StringAPI_GenericKeyValuePairValue", "GenericKeyValuePairValue"),
                        new Tuple<string, string>("StringAPI_GenericKeyValuePairKey", "GenericKeyValuePairKey"),
                        new Tuple<string, string>("StringAPI_SpecialEquals", "SpecialEquals"),
                        new Tuple<string, string>("StringAPI_SpecialNotEqual", "SpecialNotEqual"),
                        new Tuple<string, string>("StringAPI_Compare", "Compare"),
                        new Tuple<string, string>("StringAPI_Format", "Format"),
                        new Tuple<string, string>("StringAPI_FormatSql", "FormatSql"),
                        new Tuple<string, string>("StringAPI_FormatSqlWithParams", "FormatSqlWithParams"),
                        new Tuple<string, string>("StringAPI_IsNullOrEmpty", "IsNullOrEmpty"),
                        new Tuple<string, string>("StringAPI_NotIsNullOrEmpty", "NotIsNullOrEmpty"),
                        new Tuple<string, string>("StringAPI_StringLength", "StringLength"),
                        new Tuple<string, string>("StringAPI_StringTrim", "StringTrim"),
                        new Tuple<string, string>("StringAPI_StringList", "StringList"),
                        new Tuple<string, string>("StringAPI_ContainsStrings", "ContainsStrings"),
                        new Tuple<string, string>("StringAPI_ContainsStringEx", "ContainsStringEx"),
                        new Tuple<string, string>("StringAPI_ToLower", "ToLower"),
                        new Tuple<string, string>("StringAPI_ToUpper", "ToUpper"),
                        new Tuple<string, string>("StringAPI_SafeSqlValue", "SafeSqlValue"),
                        new Tuple<string, string>("StringAPI_CrLf", "CrLf"),
                        new Tuple<string, string>("StringAPI_Join", "Join"),
                        new Tuple<string, string>("StringAPI_JoinSql", "JoinSql"),
                        new Tuple<string, string>("StringAPI_JoinPlaceHolder", "JoinPlaceHolder"),
                        new Tuple<string, string>("StringAPI_Split", "Split"),
                        new Tuple<string, string>("StringAPI_StringToDateTime", "StringToDateTime"),
                        new Tuple<string, string>("StringAPI_StringToDateTimeNew", "StringToDateTimeNew"),
                        new Tuple<string, string>("StringAPI_DateTimeToString", "DateTimeToString"),
                        new Tuple<string, string>("StringAPI_StringToTime", "StringToTime"),
                        new Tuple<string, string>("StringAPI_DateEqual", "DateEqual"),
                        new Tuple<string, string>("StringAPI_DateGreater", "DateGreater"),
                        new Tuple<string, string>("StringAPI_DateGreaterEqual", "DateGreaterEqual"),
                        new Tuple<string, string>("StringAPI_DateLesser", "DateLesser"),
                        new Tuple<string, string>("StringAPI_DateLesserEqual", "DateLesserEqual"),
                        new Tuple<string, string>("StringAPI_DateDiff", "DateDiff"),
                        new Tuple<string, string>("StringAPI_DateTimeCombine", "DateTimeCombine"),
                        new Tuple<string, string>("StringAPI_DateTimeDiff", "DateTimeDiff"),
                        new Tuple<string, string>("StringAPI_DateAdd", "DateAdd"),
                        new Tuple<string, string>("StringAPI_DateTimeAdd", "DateTimeAdd"),
                        new Tuple<string, string>("StringAPI_DateTimeEquals", "DateTimeEquals"),
                        new Tuple<string, string>("StringAPI_DateTimeGreaterThan", "DateTimeGreaterThan"),
                        new Tuple<string, string>("StringAPI_DateTimeGreaterThanOrEqual", "DateTimeGreaterThanOrEqual"),
                        new Tuple<string, string>("StringAPI_DateTimeLessThan", "DateTimeLessThan"),
                        new Tuple<string, string>("StringAPI_DateTimeLessThanOrEqual", "DateTimeLessThanOrEqual"),
                        new Tuple<string, string>("StringAPI_Day", "Day"),
                        new Tuple<string, string>("StringAPI_Month", "Month"),
                        new Tuple<string, string>("StringAPI_Year", "Year"),
                        new Tuple<string, string>("StringAPI_Date", "Date"),
                        new Tuple<string, string>("StringAPI_IsDateEmpty", "IsDateEmpty"),
                        new Tuple<string, string>("StringAPI_TimeEqual", "TimeEqual"),
                        new Tuple<string, string>("StringAPI_TimeGreater", "TimeGreater"),
                        new Tuple<string, string>("StringAPI_TimeGreaterEqual", "TimeGreaterEqual"),
                        new Tuple<string, string>("StringAPI_TimeLesser", "TimeLesser"),
                        new Tuple<string, string>("StringAPI_TimeLesserEqual", "TimeLesserEqual"),
                        new Tuple<string, string>("StringAPI_TimeDiff", "TimeDiff"),
                        new Tuple<string, string>("StringAPI_TimeAdd", "TimeAdd"),
                        new Tuple<string, string>("StringAPI_Minute", "Minute"),
                        new Tuple<string, string>("StringAPI_Hour", "Hour"),
                        new Tuple<string, string>("StringAPI_TimeOfDay", "TimeOfDay"),
                        new Tuple<string, string>("StringAPI_GetTimeHours", "GetTimeHours"),
                        new Tuple<string, string>("StringAPI_GetTimeMinutes", "GetTimeMinutes"),
                        new Tuple<string, string>("StringAPI_IsRuleExceptionEmpty", "IsRuleExceptionEmpty"),
                        new Tuple<string, string>("StringAPI_CreateRuleException", "CreateRuleException"),
                        new Tuple<string, string>("StringAPI_CreateRuleException2", "CreateRuleException2"),
                        new Tuple<string, string>("StringAPI_CreateRuleExceptionList", "CreateRuleExceptionList"),
                        new Tuple<string, string>("StringAPI_IntToSortString", "IntToSortString"),
                        new Tuple<string, string>("StringAPI_Trim", "Trim"),
                        new Tuple<string, string>("StringAPI_TrimStart", "TrimStart"),
                        new Tuple<string, string>("StringAPI_TrimEnd", "TrimEnd"),
                        new Tuple<string, string>("StringAPI_HtmlToText", "HtmlToText"),
                        new Tuple<string, string>("StringAPI_RegexReplace", "RegexReplace"),
                        new Tuple<string, string>("StringAPI_CreateDateTime", "CreateDateTime"),
                        new Tuple<string, string>("StringAPI_RealIndexOf", "RealIndexOf"),
                        new Tuple<string, string>("StringAPI_GetSqlCommandString", "GetSqlCommandString"),
                        new Tuple<string, string>("StringAPI_IsStringList", "IsStringList"),
                        new Tuple<string, string>("StringAPI_Format2", "Format2"),
                        new Tuple<string, string>("StringAPI_StartsWith", "StartsWith"),
                        new Tuple<string, string>("StringAPI_EndsWith", "EndsWith")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.UI.API.IBaseApiDefinitionScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Process.UI.API.BaseApiDefinition, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("BaseApiDefinition_FieldValueToUserFormat", "FieldValueToUserFormat"),
                        new Tuple<string, string>("BaseApiDefinition_SetSystemTime", "SetSystemTime"),
                        new Tuple<string, string>("BaseApiDefinition_StartWaveInstance", "StartWaveInstance"),
                        new Tuple<string, string>("BaseApiDefinition_StartNewWaveInstance", "StartNewWaveInstance"),
                        new Tuple<string, string>("BaseApiDefinition_AsyncResult", "AsyncResult"),
                        new Tuple<string, string>("BaseApiDefinition_IsFinished", "IsFinished"),
                        new Tuple<string, string>("BaseApiDefinition_WaitFor", "WaitFor"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteRuleAsync", "ExecuteRuleAsync"),
                        new Tuple<string, string>("BaseApiDefinition_IODirectoryDelete", "IODirectoryDelete"),
                        new Tuple<string, string>("BaseApiDefinition_IODirectoryCopy", "IODirectoryCopy"),
                        new Tuple<string, string>("BaseApiDefinition_IODirectoryCreate", "IODirectoryCreate"),
                        new Tuple<string, string>("BaseApiDefinition_StartProcess", "StartProcess"),
                        new Tuple<string, string>("BaseApiDefinition_KillProcess", "KillProcess"),
                        new Tuple<string, string>("BaseApiDefinition_GetRegistryValue", "GetRegistryValue"),
                        new Tuple<string, string>("BaseApiDefinition_SetRegistryValue", "SetRegistryValue"),
                        new Tuple<string, string>("BaseApiDefinition_GetProcessIdByName", "GetProcessIdByName"),
                        new Tuple<string, string>("BaseApiDefinition_IOFileExists", "IOFileExists"),
                        new Tuple<string, string>("BaseApiDefinition_IODirectoryExists", "IODirectoryExists"),
                        new Tuple<string, string>("BaseApiDefinition_IOCopyFile", "IOCopyFile"),
                        new Tuple<string, string>("BaseApiDefinition_IOMoveFile", "IOMoveFile"),
                        new Tuple<string, string>("BaseApiDefinition_IODeleteFile", "IODeleteFile"),
                        new Tuple<string, string>("BaseApiDefinition_IOCreateDirectory", "IOCreateDirectory"),
                        new Tuple<string, string>("BaseApiDefinition_IOPathGetFileName", "IOPathGetFileName"),
                        new Tuple<string, string>("BaseApiDefinition_IOPathGetFileNameWithoutExtension", "IOPathGetFileNameWithoutExtension"),
                        new Tuple<string, string>("BaseApiDefinition_IOPathGetDirectoryName", "IOPathGetDirectoryName"),
                        new Tuple<string, string>("BaseApiDefinition_IOPathGetExtension", "IOPathGetExtension"),
                        new Tuple<string, string>("BaseApiDefinition_Sha256", "Sha256"),
                        new Tuple<string, string>("BaseApiDefinition_IOResourceDeleteFile", "IOResourceDeleteFile"),
                        new Tuple<string, string>("BaseApiDefinition_IOResourceFileWrite", "IOResourceFileWrite"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteRuleWithSession", "ExecuteRuleWithSession"),
                        new Tuple<string, string>("CastObjectToInterval", "CastObjectToInterval"),
                        new Tuple<string, string>("CastObjectToNullableInterval", "CastObjectToNullableInterval"),
                        new Tuple<string, string>("CastObjectToColor", "CastObjectToColor"),
                        new Tuple<string, string>("CastObjectToNullableColor", "CastObjectToNullableColor"),
                        new Tuple<string, string>("CastObjectToSysError", "CastObjectToSysError"),
                        new Tuple<string, string>("CastObjectToSysErrorList", "CastObjectToSysErrorList"),
                        new Tuple<string, string>("CastDoubleToInt", "CastDoubleToInt"),
                        new Tuple<string, string>("CastDoubleToLong", "CastDoubleToLong"),
                        new Tuple<string, string>("CastIntToDouble", "CastIntToDouble"),
                        new Tuple<string, string>("CastLongToDouble", "CastLongToDouble"),
                        new Tuple<string, string>("CastObjectToString", "CastObjectToString"),
                        new Tuple<string, string>("CastObjectToInt", "CastObjectToInt"),
                        new Tuple<string, string>("CastObjectToLong", "CastObjectToLong"),
                        new Tuple<string, string>("CastObjectToNullableInt", "CastObjectToNullableInt"),
                        new Tuple<string, string>("CastObjectToNullableLong", "CastObjectToNullableLong"),
                        new Tuple<string, string>("CastObjectToDecimal", "CastObjectToDecimal"),
                        new Tuple<string, string>("CastObjectToNullableDecimal", "CastObjectToNullableDecimal"),
                        new Tuple<string, string>("CastObjectToBool", "CastObjectToBool"),
                        new Tuple<string, string>("CastObjectToNullableBool", "CastObjectToNullableBool"),
                        new Tuple<string, string>("CastObjectToDataRow", "CastObjectToDataRow"),
                        new Tuple<string, string>("CastObjectToDouble", "CastObjectToDouble"),
                        new Tuple<string, string>("CastObjectToGuid", "CastObjectToGuid"),
                        new Tuple<string, string>("CastObjectToNullableGuid", "CastObjectToNullableGuid"),
                        new Tuple<string, string>("CastObjectToIEnumerable", "CastObjectToIEnumerable"),
                        new Tuple<string, string>("BaseApiDefinition_ExplicitCastObjectToString", "ExplicitCastObjectToString"),
                        new Tuple<string, string>("CastRuleExceptionToSysError", "CastRuleExceptionToSysError"),
                        new Tuple<string, string>("CastObjectToArrayList", "CastObjectToArrayList"),
                        new Tuple<string, string>("CastObjectToByteArray", "CastObjectToByteArray"),
                        new Tuple<string, string>("CastObjectToKeyValuePairStrStr", "CastObjectToKeyValuePairStrStr"),
                        new Tuple<string, string>("CastObjectToKeyValuePairStrObj", "CastObjectToKeyValuePairStrObj"),
                        new Tuple<string, string>("BaseApiDefinition_TestDefaultContextBrick", "TestDefaultContextBrick"),
                        new Tuple<string, string>("BaseApiDefinition_Fail", "Fail"),
                        new Tuple<string, string>("BaseApiDefinition_ServerAdd", "ServerAdd"),
                        new Tuple<string, string>("BaseApiDefinition_ClientSub", "ClientSub"),
                        new Tuple<string, string>("BaseApiDefinition_SetValue", "SetValue"),
                        new Tuple<string, string>("BaseApiDefinition_GetValue", "GetValue"),
                        new Tuple<string, string>("BaseApiDefinition_DummyBrick", "DummyBrick"),
                        new Tuple<string, string>("BaseApiDefinition_DummyBrickJan", "DummyBrickJan"),
                        new Tuple<string, string>("BaseApiDefinition_LambdaPlaceHolder", "LambdaPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_ExceptionPlaceHolder", "ExceptionPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_LetPlaceHolder", "LetPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_LiteralRange", "LiteralRange"),
                        new Tuple<string, string>("BaseApiDefinition_Argument", "Argument"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteRule", "ExecuteRule"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteCallbackRule", "ExecuteCallbackRule"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteRuleOnServer", "ExecuteRuleOnServer"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteRuleOnServerAsync", "ExecuteRuleOnServerAsync"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteSubRule", "ExecuteSubRule"),
                        new Tuple<string, string>("BaseApiDefinition_ExecutionArgument", "ExecutionArgument"),
                        new Tuple<string, string>("BaseApiDefinition_ExecuteRuleOnAllClients", "ExecuteRuleOnAllClients"),
                        new Tuple<string, string>("BaseApiDefinition_IsExisting", "IsExisting"),
                        new Tuple<string, string>("BaseApiDefinition_IsNonExisting", "IsNonExisting"),
                        new Tuple<string, string>("BaseApiDefinition_DefaultIfNull", "DefaultIfNull"),
                        new Tuple<string, string>("BaseApiDefinition_IsGuidEmpty", "IsGuidEmpty"),
                        new Tuple<string, string>("BaseApiDefinition_SpecialSwitch", "SpecialSwitch"),
                        new Tuple<string, string>("Regionize", "SpecialRegion"),
                        new Tuple<string, string>("Plug", "SpecialPlug"),
                        new Tuple<string, string>("BaseApiDefinition_GetSubScript", "GetSubScript"),
                        new Tuple<string, string>("BaseApiDefinition_GetAbsolutScript", "GetAbsolutScript"),
                        new Tuple<string, string>("BaseApiDefinition_CallBaseScript", "CallBaseScript"),
                        new Tuple<string, string>("BaseApiDefinition_StopDependencyProgression", "StopDependencyProgression"),
                        new Tuple<string, string>("BaseApiDefinition_Sequence", "Sequence"),
                        new Tuple<string, string>("BaseApiDefinition_ExitScript", "ExitScript"),
                        new Tuple<string, string>("BaseApiDefinition_ContextLogger", "ContextLogger"),
                        new Tuple<string, string>("BaseApiDefinition_Disable", "Disable"),
                        new Tuple<string, string>("ForcedCast", "SpecialForcedCast"),
                        new Tuple<string, string>("BaseApiDefinition_IsType", "IsType"),
                        new Tuple<string, string>("BaseApiDefinition_IsAssignable", "IsAssignable"),
                        new Tuple<string, string>("BaseApiDefinition_IOResourceFileRead", "IOResourceFileRead"),
                        new Tuple<string, string>("BaseApiDefinition_IOResourceFileReadBinary", "IOResourceFileReadBinary"),
                        new Tuple<string, string>("BaseApiDefinition_IOFileWrite", "IOFileWrite"),
                        new Tuple<string, string>("BaseApiDefinition_IOFileWrite2", "IOFileWrite2"),
                        new Tuple<string, string>("BaseApiDefinition_IOFileRead", "IOFileRead"),
                        new Tuple<string, string>("BaseApiDefinition_IOReadBinaryFile", "IOReadBinaryFile"),
                        new Tuple<string, string>("BaseApiDefinition_IOWriteBinaryFile", "IOWriteBinaryFile"),
                        new Tuple<string, string>("BaseApiDefinition_IOWritePngFile", "IOWritePngFile"),
                        new Tuple<string, string>("BaseApiDefinition_IOWriteJpegFile", "IOWriteJpegFile"),
                        new Tuple<string, string>("BaseApiDefinition_IoForEachLineInFile", "IoForEachLineInFile"),
                        new Tuple<string, string>("BaseApiDefinition_IoForEachLineInFileEx", "IoForEachLineInFileEx"),
                        new Tuple<string, string>("BaseApiDefinition_IoWriteContext", "IoWriteContext"),
                        new Tuple<string, string>("BaseApiDefinition_IoWriteContextEx", "IoWriteContextEx"),
                        new Tuple<string, string>("BaseApiDefinition_IoWriteLine", "IoWriteLine"),
                        new Tuple<string, string>("BaseApiDefinition_LinePlaceholder", "LinePlaceholder"),
                        new Tuple<string, string>("BaseApiDefinition_FileHandlePlaceholder", "FileHandlePlaceholder"),
                        new Tuple<string, string>("BaseApiDefinition_LineCountPlaceholder", "LineCountPlaceholder"),
                        new Tuple<string, string>("BaseApiDefinition_ForEachFileInFolder", "ForEachFileInFolder"),
                        new Tuple<string, string>("BaseApiDefinition_CompareFileLastWriteTime", "CompareFileLastWriteTime"),
                        new Tuple<string, string>("BaseApiDefinition_CompareFileNamePlaceHolder1", "CompareFileNamePlaceHolder1"),
                        new Tuple<string, string>("BaseApiDefinition_CompareFileNamePlaceHolder2", "CompareFileNamePlaceHolder2"),
                        new Tuple<string, string>("BaseApiDefinition_ExecutionFileNamePlaceHolder", "ExecutionFileNamePlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_SpecialStart", "SpecialStart"),
                        new Tuple<string, string>("BaseApiDefinition_StartArgumentPlaceHolder", "StartArgumentPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_CreateArrayList", "CreateArrayList"),
                        new Tuple<string, string>("BaseApiDefinition_AddToArray", "AddToArray"),
                        new Tuple<string, string>("BaseApiDefinition_GetValueFromArray", "GetValueFromArray"),
                        new Tuple<string, string>("BaseApiDefinition_RemoveFromArray", "RemoveFromArray"),
                        new Tuple<string, string>("BaseApiDefinition_ObserveDirectory", "ObserveDirectory"),
                        new Tuple<string, string>("CastDateTimeToDouble", "CastDateTimeToDouble"),
                        new Tuple<string, string>("CastDoubleToDateTime", "CastDoubleToDateTime"),
                        new Tuple<string, string>("CastDecimalToDouble", "CastDecimalToDouble"),
                        new Tuple<string, string>("CastDoubleToDecimal", "CastDoubleToDecimal"),
                        new Tuple<string, string>("CastDoubleToBool", "CastDoubleToBool"),
                        new Tuple<string, string>("CastBoolToDouble", "CastBoolToDouble"),
                        new Tuple<string, string>("CastDoubleToString", "CastDoubleToString"),
                        new Tuple<string, string>("BaseApiDefinition_ExplicitCastStringToInt", "ExplicitCastStringToInt"),
                        new Tuple<string, string>("BaseApiDefinition_ExplicitCastStringToDouble", "ExplicitCastStringToDouble"),
                        new Tuple<string, string>("BaseApiDefinition_ExplicitCastDoubleToInt", "ExplicitCastDoubleToInt"),
                        new Tuple<string, string>("BaseApiDefinition_ExplicitCastDecimalToInt", "ExplicitCastDecimalToInt"),
                        new Tuple<string, string>("CastIntToString", "CastIntToString"),
                        new Tuple<string, string>("CastLongToString", "CastLongToString"),
                        new Tuple<string, string>("CastStringToBool", "CastStringToBool"),
                        new Tuple<string, string>("CastBoolToString", "CastBoolToString"),
                        new Tuple<string, string>("BaseApiDefinition_ExplicitCastGuidToString", "ExplicitCastGuidToString"),
                        new Tuple<string, string>("BaseApiDefinition_ExplicitCastStringToGuid", "ExplicitCastStringToGuid"),
                        new Tuple<string, string>("CastBoolToInt", "CastBoolToInt"),
                        new Tuple<string, string>("CastIntToBool", "CastIntToBool"),
                        new Tuple<string, string>("CastBoolToLong", "CastBoolToLong"),
                        new Tuple<string, string>("CastLongToBool", "CastLongToBool"),
                        new Tuple<string, string>("CastObjectToDateTime", "CastObjectToDateTime"),
                        new Tuple<string, string>("CastObjectToNullableDateTime", "CastObjectToNullableDateTime"),
                        new Tuple<string, string>("CastNullableDateTimeToDateTime", "CastNullableDateTimeToDateTime"),
                        new Tuple<string, string>("#f", "LiteralFalse"),
                        new Tuple<string, string>("#t", "LiteralTrue"),
                        new Tuple<string, string>("BaseApiDefinition_LiteralDecimal", "LiteralDecimal"),
                        new Tuple<string, string>("BaseApiDefinition_LiteralDouble", "LiteralDouble"),
                        new Tuple<string, string>("BaseApiDefinition_LiteralInteger", "LiteralInteger"),
                        new Tuple<string, string>("BaseApiDefinition_LiteralString", "LiteralString"),
                        new Tuple<string, string>("BaseApiDefinition_CustomLiteralColor", "CustomLiteralColor"),
                        new Tuple<string, string>("BaseApiDefinition_BestContrastingColor", "BestContrastingColor"),
                        new Tuple<string, string>("BaseApiDefinition_GetColorByRgbValue", "GetColorByRgbValue"),
                        new Tuple<string, string>("BaseApiDefinition_GetStringValueByColor", "GetStringValueByColor"),
                        new Tuple<string, string>("BaseApiDefinition_LiteralLong", "LiteralLong"),
                        new Tuple<string, string>("BaseApiDefinition_GetEmptyGuid", "GetEmptyGuid"),
                        new Tuple<string, string>("BaseApiDefinition_NewGuid", "NewGuid"),
                        new Tuple<string, string>("BaseApiDefinition_Empty", "Empty"),
                        new Tuple<string, string>("BaseApiDefinition_DateTime", "DateTime"),
                        new Tuple<string, string>("BaseApiDefinition_StringToDateTime", "StringToDateTime"),
                        new Tuple<string, string>("BaseApiDefinition_DateTimeToString", "DateTimeToString"),
                        new Tuple<string, string>("BaseApiDefinition_Time", "Time"),
                        new Tuple<string, string>("BaseApiDefinition_GetSpace", "GetSpace"),
                        new Tuple<string, string>("BaseApiDefinition_Add", "Add"),
                        new Tuple<string, string>("BaseApiDefinition_Div", "Div"),
                        new Tuple<string, string>("BaseApiDefinition_Mul", "Mul"),
                        new Tuple<string, string>("BaseApiDefinition_Sub", "Sub"),
                        new Tuple<string, string>("BaseApiDefinition_And", "And"),
                        new Tuple<string, string>("BaseApiDefinition_Or", "Or"),
                        new Tuple<string, string>("BaseApiDefinition_Not", "Not"),
                        new Tuple<string, string>("BaseApiDefinition_Xor", "Xor"),
                        new Tuple<string, string>("BaseApiDefinition_Nor", "Nor"),
                        new Tuple<string, string>("BaseApiDefinition_Nand", "Nand"),
                        new Tuple<string, string>("BaseApiDefinition_IntList", "IntList"),
                        new Tuple<string, string>("BaseApiDefinition_JoinIntLists", "JoinIntLists"),
                        new Tuple<string, string>("BaseApiDefinition_ContainsInt", "ContainsInt"),
                        new Tuple<string, string>("BaseApiDefinition_FilterIntList", "FilterIntList"),
                        new Tuple<string, string>("BaseApiDefinition_IntFilterPlaceHolder", "IntFilterPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_Sum", "Sum"),
                        new Tuple<string, string>("BaseApiDefinition_Abs", "Abs"),
                        new Tuple<string, string>("BaseApiDefinition_Mod", "Mod"),
                        new Tuple<string, string>("BaseApiDefinition_SumPlaceHolder", "SumPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_GetCommandLineArgument", "GetCommandLineArgument"),
                        new Tuple<string, string>("BaseApiDefinition_Unknown", "Unknown"),
                        new Tuple<string, string>("BaseApiDefinition_EvalBlock", "EvalBlock"),
                        new Tuple<string, string>("BaseApiDefinition_Alert", "Alert"),
                        new Tuple<string, string>("BaseApiDefinition_IsMatch", "IsMatch"),
                        new Tuple<string, string>("BaseApiDefinition_GetMatches", "GetMatches"),
                        new Tuple<string, string>("BaseApiDefinition_Sqlify", "Sqlify"),
                        new Tuple<string, string>("BaseApiDefinition_GreaterEqual", "GreaterEqual"),
                        new Tuple<string, string>("BaseApiDefinition_Greater", "Greater"),
                        new Tuple<string, string>("BaseApiDefinition_Lesser", "Lesser"),
                        new Tuple<string, string>("BaseApiDefinition_LessEqual", "LessEqual"),
                        new Tuple<string, string>("BaseApiDefinition_IsNull", "IsNull"),
                        new Tuple<string, string>("BaseApiDefinition_Equal", "Equal"),
                        new Tuple<string, string>("BaseApiDefinition_Unequal", "Unequal"),
                        new Tuple<string, string>("BaseApiDefinition_SpecialTryCatch", "SpecialTryCatch"),
                        new Tuple<string, string>("if", "SpecialIf"),
                        new Tuple<string, string>("BaseApiDefinition_SpecialLet", "SpecialLet"),
                        new Tuple<string, string>("BaseApiDefinition_CancelError", "CancelError"),
                        new Tuple<string, string>("BaseApiDefinition_CancelError2", "CancelError2"),
                        new Tuple<string, string>("BaseApiDefinition_CancelSave", "CancelSave"),
                        new Tuple<string, string>("BaseApiDefinition_CancelError3", "CancelError3"),
                        new Tuple<string, string>("BaseApiDefinition_CancelRuleIfError", "CancelRuleIfError"),
                        new Tuple<string, string>("BaseApiDefinition_CancelSave2", "CancelSave2"),
                        new Tuple<string, string>("BaseApiDefinition_While", "While"),
                        new Tuple<string, string>("BaseApiDefinition_ForEach", "ForEach"),
                        new Tuple<string, string>("BaseApiDefinition_Select", "Select"),
                        new Tuple<string, string>("BaseApiDefinition_Where", "Where"),
                        new Tuple<string, string>("BaseApiDefinition_Distinct", "Distinct"),
                        new Tuple<string, string>("BaseApiDefinition_GenericSelect", "GenericSelect"),
                        new Tuple<string, string>("BaseApiDefinition_GenericWhere", "GenericWhere"),
                        new Tuple<string, string>("BaseApiDefinition_GenericDistinct", "GenericDistinct"),
                        new Tuple<string, string>("BaseApiDefinition_AggregateList", "AggregateList"),
                        new Tuple<string, string>("BaseApiDefinition_Break", "Break"),
                        new Tuple<string, string>("BaseApiDefinition_Continue", "Continue"),
                        new Tuple<string, string>("BaseApiDefinition_ForEachPlaceHolder", "ForEachPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_SelectPlaceHolder", "SelectPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_WherePlaceHolder", "WherePlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_DistinctPlaceHolder", "DistinctPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_AggregateLastStepPlaceHolder", "AggregateLastStepPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_AggregateCurrentStepPlaceHolder", "AggregateCurrentStepPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollection", "TypedCollection"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionInsert", "TypedCollectionInsert"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionRemoveAt", "TypedCollectionRemoveAt"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionGetMember", "TypedCollectionGetMember"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionSetMember", "TypedCollectionSetMember"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionAdd", "TypedCollectionAdd"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionClear", "TypedCollectionClear"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionContains", "TypedCollectionContains"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionContainsUsingLambdafunction", "TypedCollectionContainsUsingLambdafunction"),
                        new Tuple<string, string>("BaseApiDefinition_EmptyTypedCollection", "EmptyTypedCollection"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionJoin", "TypedCollectionJoin"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionIndexOf", "TypedCollectionIndexOf"),
                        new Tuple<string, string>("BaseApiDefinition_ContainsItemPlaceholder", "ContainsItemPlaceholder"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionSort", "TypedCollectionSort"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionSortFirstElementPlaceHolder", "TypedCollectionSortFirstElementPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_TypedCollectionSortSecondElementPlaceHolder", "TypedCollectionSortSecondElementPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_ConvertIntToUtc", "ConvertIntToUtc"),
                        new Tuple<string, string>("BaseApiDefinition_ConvertUtcToInt", "ConvertUtcToInt"),
                        new Tuple<string, string>("BaseApiDefinition_MakeNewRule", "MakeNewRule"),
                        new Tuple<string, string>("BaseApiDefinition_RuleExists", "RuleExists"),
                        new Tuple<string, string>("BaseApiDefinition_LargeString", "LargeString"),
                        new Tuple<string, string>("BaseApiDefinition_EscapeString", "EscapeString"),
                        new Tuple<string, string>("BaseApiDefinition_EscapeString2", "EscapeString2"),
                        new Tuple<string, string>("BaseApiDefinition_StaticGuid", "StaticGuid"),
                        new Tuple<string, string>("BaseApiDefinition_ToDictionary", "ToDictionary"),
                        new Tuple<string, string>("BaseApiDefinition_ToDictionaryKeyPlaceHolder", "ToDictionaryKeyPlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_ToDictionaryValuePlaceHolder", "ToDictionaryValuePlaceHolder"),
                        new Tuple<string, string>("BaseApiDefinition_EmptyDictionary", "EmptyDictionary"),
                        new Tuple<string, string>("BaseApiDefinition_KeyValuePairsToDictionary", "KeyValuePairsToDictionary"),
                        new Tuple<string, string>("BaseApiDefinition_MergeDictionaries", "MergeDictionaries"),
                        new Tuple<string, string>("BaseApiDefinition_DictionarySetValue", "DictionarySetValue"),
                        new Tuple<string, string>("BaseApiDefinition_DictionaryGetValue", "DictionaryGetValue"),
                        new Tuple<string, string>("BaseApiDefinition_DictionaryContainsKey", "DictionaryContainsKey"),
                        new Tuple<string, string>("BaseApiDefinition_DictionaryRemoveKey", "DictionaryRemoveKey"),
                        new Tuple<string, string>("BaseApiDefinition_DictionaryClear", "DictionaryClear"),
                        new Tuple<string, string>("BaseApiDefinition_DictionaryKeys", "DictionaryKeys"),
                        new Tuple<string, string>("BaseApiDefinition_DictionaryValues", "DictionaryValues"),
                        new Tuple<string, string>("BaseApiDefinition_MakeGenericKeyValuePair", "MakeGenericKeyValuePair"),
                        new Tuple<string, string>("CastKeyValuePairStrObjToKeyValuePairStrStr", "CastKeyValuePairStrObjToKeyValuePairStrStr"),
                        new Tuple<string, string>("CastKeyValuePairStrStrToKeyValuePairStrObj", "CastKeyValuePairStrStrToKeyValuePairStrObj"),
                        new Tuple<string, string>("CastKeyValuePairStrGuidToKeyValuePairStrObj", "CastKeyValuePairStrGuidToKeyValuePairStrObj"),
                        new Tuple<string, string>("CastIListKeyValuePairStrObjToIListKeyValuePairStrStr", "CastIListKeyValuePairStrObjToIListKeyValuePairStrStr"),
                        new Tuple<string, string>("CastIListKeyValuePairStrStrToIListKeyValuePairStrObj", "CastIListKeyValuePairStrStrToIListKeyValuePairStrObj"),
                        new Tuple<string, string>("CastIListKeyValuePairStrGuidToIListKeyValuePairStrObj", "CastIListKeyValuePairStrGuidToIListKeyValuePairStrObj"),
                        new Tuple<string, string>("BaseApiDefinition_LetVariableSet", "LetVariableSet"),
                        new Tuple<string, string>("CastDictionaryStrStrToIListKeyValuePairStrObj", "CastDictionaryStrStrToIListKeyValuePairStrObj"),
                        new Tuple<string, string>("BaseApiDefinition_CreateShortcut", "CreateShortcut"),
                        new Tuple<string, string>("BaseApiDefinition_DesktopPath", "DesktopPath"),
                        new Tuple<string, string>("BaseApiDefinition_ProgramsMenuPath", "ProgramsMenuPath"),
                        new Tuple<string, string>("BaseApiDefinition_CrLf", "CrLf"),
                        new Tuple<string, string>("BaseApiDefinition_CastObjectToOleDbConnection", "CastObjectToOleDbConnection"),
                        new Tuple<string, string>("BaseApiDefinition_GetSysErrors", "GetSysErrors"),
                        new Tuple<string, string>("BaseApiDefinition_MakeTuple", "MakeTuple"),
                        new Tuple<string, string>("BaseApiDefinition_GetTupleValue", "GetTupleValue"),
                        new Tuple<string, string>("BaseApiDefinition_SetTupleValue", "SetTupleValue"),
                        new Tuple<string, string>("BaseApiDefinition_IOPathIsValid", "IOPathIsValid"),
                        new Tuple<string, string>("BaseApiDefinition_GetDataPath", "GetDataPath"),
                        new Tuple<string, string>("BaseApiDefinition_IsOldApi", "IsOldApi"),
                        new Tuple<string, string>("BaseApiDefinition_Round", "Round"),
                        new Tuple<string, string>("BaseApiDefinition_Floor", "Floor")
                }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.UI.Process.API.IVFMAPIScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.UI.Process.API.VFMAPI, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("VFMAPI_ImageSelector", "ImageSelector"),
                        new Tuple<string, string>("VFMAPI_SelectTblNo", "SelectTblNo"),
                        new Tuple<string, string>("VFMAPI_SelectFId", "SelectFId"),
                        new Tuple<string, string>("VFMAPI_SubRulePicker", "SubRulePicker"),
                        new Tuple<string, string>("VFMAPI_GlobalRightPicker", "GlobalRightPicker"),
                        new Tuple<string, string>("VFMAPI_FieldRightPicker", "FieldRightPicker"),
                        new Tuple<string, string>("VFMAPI_RoleSelector", "RoleSelector"),
                        new Tuple<string, string>("VFMAPI_SelectDrawnField", "SelectDrawnField"),
                        new Tuple<string, string>("VFMAPI_TableRightPicker", "TableRightPicker"),
                        new Tuple<string, string>("VFMAPI_ArgumentPicker", "ArgumentPicker")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.UI.API.IDiagnosticsApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Process.UI.API.DiagnosticsApi, cyrotix.process.pcl.lib, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("DiagnosticsApi_TriggerList", "TriggerList"),
                        new Tuple<string, string>("DiagnosticsApi_IsClientTrigger", "IsClientTrigger"),
                        new Tuple<string, string>("DiagnosticsApi_MeasurePerformancePlaceHolderLog", "MeasurePerformancePlaceHolderLog"),
                        new Tuple<string, string>("DiagnosticsApi_MeasurePerformance", "MeasurePerformance"),
                        new Tuple<string, string>("DiagnosticsApi_AppStatisticsLong", "AppStatisticsLong"),
                        new Tuple<string, string>("DiagnosticsApi_IsWebClient", "IsWebClient"),
                        new Tuple<string, string>("DiagnosticsApi_ThrowException", "ThrowException"),
                        new Tuple<string, string>("DiagnosticsApi_ServerSessionCount", "ServerSessionCount"),
                        new Tuple<string, string>("DiagnosticsApi_ServerUserCount", "ServerUserCount"),
                        new Tuple<string, string>("DiagnosticsApi_ServerMemoryUsage", "ServerMemoryUsage"),
                        new Tuple<string, string>("DiagnosticsApi_ServerThreadCount", "ServerThreadCount"),
                        new Tuple<string, string>("DiagnosticsApi_ServerDebugMessage", "ServerDebugMessage"),
                        new Tuple<string, string>("DiagnosticsApi_MemoryUsage", "MemoryUsage"),
                        new Tuple<string, string>("DiagnosticsApi_Break", "Break"),
                        new Tuple<string, string>("DiagnosticsApi_DebugLogInfo", "DebugLogInfo"),
                        new Tuple<string, string>("DiagnosticsApi_DebugLogWarning", "DebugLogWarning"),
                        new Tuple<string, string>("DiagnosticsApi_DebugLogError", "DebugLogError"),
                        new Tuple<string, string>("DiagnosticsApi_LogInfo", "LogInfo"),
                        new Tuple<string, string>("DiagnosticsApi_LogWarning", "LogWarning"),
                        new Tuple<string, string>("DiagnosticsApi_LogError", "LogError"),
                        new Tuple<string, string>("DiagnosticsApi_IsOnServer", "IsOnServer")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.Lib.Api.IAppNavApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Mobile.Scripting.AppNavApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("AppNavApi_ShowTableSearch", "ShowTableSearch"),
                        new Tuple<string, string>("AppNavApi_ShowCard", "ShowCard"),
                        new Tuple<string, string>("AppNavApi_ShowGlobalSearch", "ShowGlobalSearch"),
                        new Tuple<string, string>("AppNavApi_ShowServiceCoordinator", "ShowServiceCoordinator"),
                        new Tuple<string, string>("AppNavApi_ShowObjectCatalogOverview", "ShowObjectCatalogOverview"),
                        new Tuple<string, string>("AppNavApi_ShowSelection", "ShowSelection"),
                        new Tuple<string, string>("AppNavApi_ShowInfo", "ShowInfo"),
                        new Tuple<string, string>("AppNavApi_LogOff", "LogOff"),
                        new Tuple<string, string>("AppNavApi_ShowRecord", "ShowRecord"),
                        new Tuple<string, string>("AppNavApi_ShowRecordList", "ShowRecordList"),
                        new Tuple<string, string>("AppNavApi_ShowBrowser", "ShowBrowser"),
                        new Tuple<string, string>("AppNavApi_ShowCompactOverview", "ShowCompactOverview"),
                        new Tuple<string, string>("AppNavApi_ShowNewRecord", "ShowNewRecord"),
                        new Tuple<string, string>("AppNavApi_NavigateToUrl", "NavigateToUrl"),
                        new Tuple<string, string>("AppNavApi_ShowLoadingOverlay", "ShowLoadingOverlay")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Package.Api.IPackageConfigApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Package.Api.PackageConfigApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("PackageConfigApi_GetAllAvailablePackages", "GetAllAvailablePackages")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.Lib.Api.IBaseSelectionApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Selection.Common.Scripting.BaseSelectionApi, cyrotix.selection.pcl.common, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("SelectionApi_SelectionPicker", "SelectionPicker"),
                        new Tuple<string, string>("SelectionApi_GetSelectionId", "GetSelectionId")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.Lib.Api.ICardPageApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Mobile.Scripting.CardPageApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("CardPageApi_HideField", "HideField"),
                        new Tuple<string, string>("CardPageApi_DisableField", "DisableField"),
                        new Tuple<string, string>("CardPageApi_FillCardTableSelector", "FillCardTableSelector"),
                        new Tuple<string, string>("CardPageApi_IsCardContentChanged", "IsCardContentChanged"),
                        new Tuple<string, string>("CardPageApi_SetCardContentChanged", "SetCardContentChanged")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.Lib.Api.IOverviewPageApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Mobile.Scripting.OverviewPageApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("OverviewPageApi_AddIcon", "AddIcon"),
                        new Tuple<string, string>("OverviewPageApi_AddGroup", "AddGroup")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.Lib.Api.IMobilePageApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Mobile.Scripting.MobilePageApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("MobilePageApi_Alert", "Alert"),
                        new Tuple<string, string>("MobilePageApi_Action", "Action")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.Lib.Api.IMobileCustomButtonsApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Mobile.Scripting.MobileCustomButtonsApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("MobileCustomButtonsApi_AddButton", "AddButton")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.Lib.Api.IAppMenuApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Mobile.Scripting.AppMenuApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("AppMenuApi_AddMenuItem", "AddMenuItem"),
                        new Tuple<string, string>("AppMenuApi_AddMenuSeparator", "AddMenuSeparator")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.Process.UI.API.IUiApiScripting, cyrotix.process.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.Process.UI.API.UiApi, cyrotix.mobile, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("UiApi_TranslateStringToLocal", "TranslateStringToLocal"),
                        new Tuple<string, string>("UiApi_TranslateIdToLocal", "TranslateIdToLocal"),
                        new Tuple<string, string>("UiApi_TranslatedString", "TranslatedString"),
                        new Tuple<string, string>("UiApi_TranslatePackageString", "TranslatePackageString"),
                        new Tuple<string, string>("UiApi_TranslateDynamicPackageString", "TranslateDynamicPackageString"),
                        new Tuple<string, string>("UiApi_TranslatePackageStringUi", "TranslatePackageStringUi"),
                        new Tuple<string, string>("UiApi_TranslatePackageStringData", "TranslatePackageStringData")
                    }
                },
                new BrickApi()
                {
                    TypeName = "CyroTix.DBLayer.Traditional.API.IXmlApiScripting, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    TypeImpl = "CyroTix.DBLayer.Traditional.API.XmlApi, cyrotix.dblayer.traditional.pcl.lib, Culture=neutral",
                    Bricks = new Tuple<string, string>[]
                    {
                        new Tuple<string, string>("XmlApi_MakeKeyValuePair", "MakeKeyValuePair")
                    }
                }            
            };

            // The array is kept as built, grouped per interface, for Apis and
            // ResolveInterfaceToType. The loop below stores the same data a second time as a flat
            // dictionary keyed by function id, which ResolveFunctionNameToExecutionInfos reads.
            StaticApis = bricks;
            // Entries are visited in array order. Order has no effect on the dictionary's
            // contents, but it decides which insertion throws when two groups share an id.
            foreach (var api in StaticApis)
            {
                // Each group contributes one dictionary entry per pair in its Bricks array. The
                // group's TypeName and TypeImpl are copied into every one of those entries.
                foreach (var brick in api.Bricks)
                {
                    // Key is the function id, and the value is (interface name, implementation
                    // name, method name). For example, ("LhStateTableApi_GetValue", "GetValue") in
                    // the LhStateTableApi group becomes key "LhStateTableApi_GetValue" →
                    // ("…ILhStateTableApiScripting, cyrotix.dblayer.traditional.pcl.lib,
                    // Culture=neutral", "…LhStateTableApi, cyrotix.dblayer.traditional.pcl.lib,
                    // Culture=neutral", "GetValue"). Only strings are stored here, and no type is
                    // loaded until an id is first resolved. Dictionary.Add throws
                    // ArgumentException on a repeated key, which would abort the static
                    // constructor. Keys use the default ordinal, case-sensitive string comparison.
                    UnresolvedCache.Add(brick.Item1, new Tuple<string, string, string>(api.TypeName, api.TypeImpl, brick.Item2));
                }
            }
        }

        /// <summary>
        /// Returns the object that serves calls for an implementation type. It reads the static
        /// field named "Instance" on implType, and GetValue(null) is the reflection form for
        /// reading a static field, which has no target object. The value is whatever the field
        /// holds at the moment of the call, so it is not cached here. A typical input is the second
        /// item of a tuple from ResolveFunctionNameToExecutionInfos or the result of
        /// ResolveInterfaceToType.
        /// </summary>
        public object ResolveApiObject(Type implType)
        {
            // The three boolean arguments are passed to TypeUtil.GetField as they stand. The field
            // name "Instance" is the only contract this class places on implementation types.
            return TypeUtil.GetField(implType, "Instance", true, true, false).GetValue(null);
        }

        /// <summary>
        /// Finds the interface type, the implementing type and the method that correspond with the given id.
        /// The id is the "Brick Unique Name" of the function.
        /// </summary>
        /// <param name="functionUniqueId">The id of the method to find.</param>
        /// <returns>The interface type, the implementing type and the method, or null if the id is unknown.</returns>
        public Tuple<Type, Type, MethodInfo> ResolveFunctionNameToExecutionInfos(string functionUniqueId)
        {
            // Receives the server library definition only so TryGetValue can run. The value itself
            // is not used, since only the presence of the id matters.
            ServerLibDefinition serverLibDef;
            // && short-circuits, so the ServerLibs lookup runs only for ids with the
            // "ExecuteRule_" prefix, and ordinary table ids never touch ScriptCache. StartsWith is
            // an instance call, so a null id throws NullReferenceException here. The check runs on
            // every call, before ResolveCache is consulted, so ServerLibs is asked afresh each
            // time and server library ids are never stored in ResolveCache by this method.
            if (functionUniqueId.StartsWith("ExecuteRule_")
                && ScriptCache.Instance.ServerLibs.TryGetValue(functionUniqueId, out serverLibDef))
            {
                // A prefixed id that ServerLibs knows gets the shared placeholder instead of a
                // table lookup. For example, "ExecuteRule_X" with X present in ServerLibs returns
                // ServerLibRule. The same prefixed id absent from ServerLibs falls through to the
                // table and, since no table id uses that prefix, ends in the null case below.
                return ServerLibRule;
            }
            // Function ids are the keys of ResolveCache. The lambda holds the only code that turns
            // table strings into Type and MethodInfo objects, so ReflectionCache is consulted only
            // from within that lambda. The lambda captures functionUniqueId and reads only the
            // static UnresolvedCache, which is never written after the static constructor.
            return ResolveCache.TryGetValueOrCreate(
                functionUniqueId,
                () =>
                {
                    // Holds the (interface name, implementation name, method name) triple copied
                    // from the static table.
                    Tuple<string, string, string> unresolved;
                    // The lookup is exact and case-sensitive: "stringapi_left" does not find the
                    // entry for "StringAPI_Left".
                    if (UnresolvedCache.TryGetValue(functionUniqueId, out unresolved))
                    {
                        // Item1 is the interface name, so class1 is the scripting interface, e.g.
                        // IStringAPIScripting for "StringAPI_Left".
                        Type class1 = ReflectionCache.GetType(unresolved.Item1);
                        // Item2 is the implementation name, so class2 is the concrete type, e.g.
                        // StringAPI for "StringAPI_Left". That is the type whose static Instance
                        // field ResolveApiObject reads.
                        Type class2 = ReflectionCache.GetType(unresolved.Item2);

                        // The method is looked up on the interface (class1), not on the
                        // implementation, using only its name from the table. An interface
                        // MethodInfo can be invoked through reflection on any object that
                        // implements that interface, so one MethodInfo serves the implementation
                        // object.
                        MethodInfo method = ReflectionCache.ResolveMethod(class1, unresolved.Item3);
                        // The tuple keeps this order: (interface, implementation, method). For
                        // "StringAPI_Left" it is (IStringAPIScripting, StringAPI, the interface's
                        // Left method). ServerLibRule uses the same shape, which lets callers
                        // handle both results through one type.
                        return new Tuple<Type, Type, MethodInfo>(class1, class2, method);
                    }
                    // An id missing from the table, including a prefixed "ExecuteRule_" id that
                    // ServerLibs did not know, gives null to the lambda's caller. That is the
                    // "unknown id" result named in the summary.
                    return null;
                });
        }

        /// <summary>
        /// Maps a scripting interface to its implementation type through the table entry whose
        /// interface name resolves to it.
        /// </summary>
        public Type ResolveInterfaceToType(Type apiInterface)
        {
            // TypeName names the interface by the assembly of its original library (for example
            // "CyroTix.Process.UI.API.IUiApiScripting, cyrotix.process.pcl.lib, Culture=neutral");
            // an entry matches when that name resolves to the interface, which the start's mapping of
            // the old library names to the one assembly makes it do.
            // This is a linear scan over every entry, and the first match wins.
            foreach (var api in Apis)
            {
                // Only the interface name goes through ReflectionCache. The comparison is
                // reference equality on Type objects, which is how the runtime identifies the same
                // loaded type. Each call resolves names again, starting from the first entry, and
                // stops at the first match, so an interface listed twice would always yield the
                // earlier entry's implementation.
                if (ReflectionCache.GetType(api.TypeName) == apiInterface)
                {
                    // The implementation name is resolved with Type.GetType directly, not through
                    // ReflectionCache. For an assembly-qualified name that cannot be found,
                    // Type.GetType returns null, so a matching entry can still produce null here.
                    // The result is a type, not an object, and ResolveApiObject turns it into the
                    // served object.
                    return Type.GetType(api.TypeImpl);
                }
            }
            // Reached when no entry's interface name resolves to apiInterface, for example an
            // interface that has no group in the table. The caller gets null rather than an
            // exception.
            return null;
        }

        /// <summary>
        /// The cast table comes from the separate CastTable class and is passed through unchanged.
        /// Its entries are (string, string, string) triples kept apart from the function table, so
        /// cast entries never appear in UnresolvedCache.
        /// </summary>
        public Tuple<string, string, string>[] Casts
        {
            // Each read returns whatever CastTable.Casts holds at that moment. This class keeps no
            // copy.
            get { return CastTable.Casts; }
        }

        /// <summary>
        /// Exposes the grouped table built in the static constructor. Through the static field
        /// every instance shares it.
        /// </summary>
        public BrickApi[] Apis
        {
            // Returns the array reference itself, not a copy, so a caller that changes an element
            // or a BrickApi in it changes what ResolveInterfaceToType scans. UnresolvedCache and
            // ResolveCache are not affected by such a change.
            get { return StaticApis; }
        }
    }
}
