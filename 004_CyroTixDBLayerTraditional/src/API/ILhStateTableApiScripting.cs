using System;
using System.Collections.Generic;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;
using CyroTix.DBLayer.Traditional.Invoice;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.DefLib.Access.Db;
using CyroTix.Process.Lib.Language.Impl;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.DB;
using CyroTix.Toolkit.Exceptions;
using FromServerOnly = CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Scripting interface of <see cref="LhStateTableApi"/>: the bricks "LhStateTableApi_&lt;Method&gt;" that the brick
    /// table resolves on this interface by method name. Lambda parameters name the placeholder bricks that stand for
    /// their arguments; the placeholders themselves are evaluated by <see cref="FunctionLambdaPlaceHolder"/>.
    /// Bricks the table names but no piece of the class implements are not members.
    /// </summary>
    [ZalroNor.Attr.APIModule("LhStateTableApi", "LhStateTable API")]
    public interface ILhStateTableApiScripting
    {
        /// <summary>See <see cref="LhStateTableApi.GetUTransRecordSet"/>.</summary>
        IList<IRecord> GetUTransRecordSet(IAppContext env, int utransTableNo, IRecord objCatRecord, SqlString whereClause, string orderClause, int topCount, int? clientId, bool useParentRecord = true);

        /// <summary>See <see cref="LhStateTableApi.FieldValuesEqual3"/>.</summary>
        bool FieldValuesEqual3(IAppContext env, object value1, int fId1, int defno1, object value2, int fId2, int defno2, string locale);

        /// <summary>See <see cref="LhStateTableApi.DeleteLinkingRecord"/>.</summary>
        bool DeleteLinkingRecord(IAppContext env, Guid predecessorGuid, int predecessorDefno, Guid successorGuid, int successorDefno);

        /// <summary>See <see cref="LhStateTableApi.IsCatalogTermInUse"/>.</summary>
        bool IsCatalogTermInUse(IAppContext env, int defDbTableNo, object value, int? clientId);

        /// <summary>See <see cref="LhStateTableApi.GetExecutionDirectory"/>.</summary>
        string GetExecutionDirectory(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetFieldValueItemValue"/>.</summary>
        object GetFieldValueItemValue(IAppContext env, FieldValue fieldValueItem);

        /// <summary>See <see cref="LhStateTableApi.GetDefFileNo"/>.</summary>
        int GetDefFileNo(IAppContext env, FieldValue fieldValueItem);

        /// <summary>See <see cref="LhStateTableApi.GetFId"/>.</summary>
        int GetFId(IAppContext env, FieldValue fieldValueItem);

        /// <summary>See <see cref="LhStateTableApi.UseRestrictions"/>.</summary>
        object UseRestrictions(IAppContext env, bool? useRestrictions, bool? useStoreRestrictions, [LambdaArgumentDefinition(0)] object expression, params object[] args);

        /// <summary>See <see cref="LhStateTableApi.GetTransTableLinksDefNosTopologicallySorted"/>.</summary>
        IList<IList<int>> GetTransTableLinksDefNosTopologicallySorted(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.IsRecordChanged2"/>.</summary>
        bool IsRecordChanged2(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.SetRecordChanged2"/>.</summary>
        bool SetRecordChanged2(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.SetCardChanged"/>.</summary>
        bool SetCardChanged(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsRecordLockable"/>.</summary>
        bool IsRecordLockable(IAppContext env, IRecord rec);

        /// <summary>See <see cref="LhStateTableApi.CreateDoubleSidedTransRecordWithValues2"/>.</summary>
        IRecord CreateDoubleSidedTransRecordWithValues2(IAppContext env, int defDbTableNo, IRecord parent, IRecord secondParent, IRecord source, Guid? guid, IList<FIdPair> fIdPairs, params FieldValue[] values);

        /// <summary>See <see cref="LhStateTableApi.CreateTransRecordWithValues2"/>.</summary>
        FromServerOnly.IRecord CreateTransRecordWithValues2(IAppContext env, int defDbTableNo, FromServerOnly.IRecord parent, FromServerOnly.IRecord source, Guid? guid, IList<FIdPair> fIdPairs, params FieldValue[] values);

        /// <summary>See <see cref="LhStateTableApi.SaveContext2"/>.</summary>
        IList<SysError> SaveContext2(IAppContext env, [LambdaArgumentDefinition(0, HasParameter = false)] Object modificationsTree);

        /// <summary>See <see cref="LhStateTableApi.GetTransRecordCount2"/>.</summary>
        int GetTransRecordCount2(IAppContext env, int defNo, int objCatTableNo, int fId, object search, int? clientId, string locale);

        /// <summary>See <see cref="LhStateTableApi.SetFieldValuesByList"/>.</summary>
        bool SetFieldValuesByList(IAppContext env, IRecord record, IList<int> fieldFids, string locale, [LambdaArgumentDefinition("LhStateTableApi_FidPlaceHolder", 0)] object expr);

        /// <summary>See <see cref="LhStateTableApi.SetDrawnFieldValueWithCatalogValue"/>.</summary>
        bool SetDrawnFieldValueWithCatalogValue(IAppContext env, int drawnFieldFid, int dataFieldFid, int catalogFieldFid, string locale, IRecord record, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.GetValidityTransFieldValue2"/>.</summary>
        object GetValidityTransFieldValue2(IAppContext env, int objCatDefNo, string objCatId, int transDefNo, string transType, DateTime? searchDate, int fId, string locale, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.GetCatalogFieldValue"/>.</summary>
        object GetCatalogFieldValue(IAppContext env, int defNo, string search, int fId, string? locale, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.FieldValuesEquals2"/>.</summary>
        bool FieldValuesEquals2(IAppContext env, object value1, int fId1, int defno1, object value2, int fId2, int defno2, string locale);

        /// <summary>See <see cref="LhStateTableApi.FieldValueItem2"/>.</summary>
        FieldValue FieldValueItem2(IAppContext env, int fId, object value, int defno, String locale);

        /// <summary>See <see cref="LhStateTableApi.FieldValueLock2"/>.</summary>
        object FieldValueLock2(IAppContext env, int fId, string locale, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.FieldValueLock"/>.</summary>
        object FieldValueLock(IAppContext env, int fId, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.LockRecord"/>.</summary>
        IRecord LockRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetObjCatRecordSet"/>.</summary>
        IList<IRecord> GetObjCatRecordSet(IAppContext env, int defNo, SqlString whereClause, string orderClause, int topCount, int? clientId);

        /// <summary>See <see cref="LhStateTableApi.GetTransRecordSetNew3"/>.</summary>
        IList<IRecord> GetTransRecordSetNew3(IAppContext env, int transTableNo, IRecord objCatRecord, SqlString whereClause, string orderClause, int topCount, int? clientId, bool useParentRecord = true);

        /// <summary>See <see cref="LhStateTableApi.SetValueLang"/>.</summary>
        bool SetValueLang(IAppContext env, int fId, object value, string locale, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetAllUTransFromChildTrans"/>.</summary>
        IList<IRecord> GetAllUTransFromChildTrans(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ShowErrorMessageEx"/>.</summary>
        bool ShowErrorMessageEx(IAppContext env, int fId, int errorNumber, string message);

        /// <summary>See <see cref="LhStateTableApi.CurrentCulture"/>.</summary>
        string CurrentCulture(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.CurrentUiCulture"/>.</summary>
        string CurrentUiCulture(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetTempFileName"/>.</summary>
        string GetTempFileName(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetEnvironmentVariable"/>.</summary>
        string GetEnvironmentVariable(IAppContext env, string name);

        /// <summary>See <see cref="LhStateTableApi.CreateObjCatTemplate"/>.</summary>
        IRecord CreateObjCatTemplate(IAppContext env, int defNo, int? clientId, Guid? guid);

        /// <summary>See <see cref="LhStateTableApi.RemoveTemplateFromParent"/>.</summary>
        bool RemoveTemplateFromParent(IAppContext env, IRecord parent, IRecord child);

        /// <summary>See <see cref="LhStateTableApi.GetTransTemplateUTranses"/>.</summary>
        IList<IRecord> GetTransTemplateUTranses(IAppContext env, int? defNo, IRecord transRecord);

        /// <summary>See <see cref="LhStateTableApi.PersistTemplate"/>.</summary>
        IRecord PersistTemplate(IAppContext env, IRecord template);

        /// <summary>See <see cref="LhStateTableApi.CreateUTransTemplate"/>.</summary>
        IRecord CreateUTransTemplate(IAppContext env, int defNo, IRecord otransTemplate, IRecord objCatRecord, int? clientId, Guid? guid);

        /// <summary>See <see cref="LhStateTableApi.ClearTemplateErrors"/>.</summary>
        bool ClearTemplateErrors(IAppContext env, IRecord objCatTemplate);

        /// <summary>See <see cref="LhStateTableApi.CreateTransTemplate"/>.</summary>
        IRecord CreateTransTemplate(IAppContext env, int defNo, IRecord objCatTemplate, int? clientId, Guid? guid);

        /// <summary>See <see cref="LhStateTableApi.CreateDoubleSidedTransTemplate"/>.</summary>
        IRecord CreateDoubleSidedTransTemplate(IAppContext env, int defDbTableNo, IRecord parent, IRecord secondParent, int? clientId, Guid? guid);

        /// <summary>See <see cref="LhStateTableApi.GetObjCatTemplateTranses"/>.</summary>
        IList<IRecord> GetObjCatTemplateTranses(IAppContext env, int? defNo, IRecord objCatRecord);

        /// <summary>See <see cref="LhStateTableApi.FillHiraFields"/>.</summary>
        bool FillHiraFields(IAppContext env, int fId);

        /// <summary>See <see cref="LhStateTableApi.CheckHiraStructures"/>.</summary>
        System.Collections.Generic.IList<CyroTix.Toolkit.Exceptions.SysError> CheckHiraStructures(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.AllMandatoriesFilled"/>.</summary>
        bool AllMandatoriesFilled(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsSaveable"/>.</summary>
        bool IsSaveable(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ErrorDescriptionEx"/>.</summary>
        string ErrorDescriptionEx(IAppContext env, IList<SysError> errors);

        /// <summary>See <see cref="LhStateTableApi.ErrorDescription"/>.</summary>
        string ErrorDescription(IAppContext env, IRecord record, string locale);

        /// <summary>See <see cref="LhStateTableApi.AllCatalogEntriesInCatalog"/>.</summary>
        bool AllCatalogEntriesInCatalog(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.IsFieldEmpty"/>.</summary>
        bool IsFieldEmpty(IAppContext env, int fId, IRecord record, string locale);

        /// <summary>See <see cref="LhStateTableApi.IsFieldFilled"/>.</summary>
        bool IsFieldFilled(IAppContext env, int fId, IRecord record, string locale);

        /// <summary>See <see cref="LhStateTableApi.IsFieldChanged"/>.</summary>
        bool IsFieldChanged(IAppContext env, int fId, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsRecordChanged"/>.</summary>
        bool IsRecordChanged(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsRecordOrDescendantsChanged"/>.</summary>
        bool IsRecordOrDescendantsChanged(IAppContext env, CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly.IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsCreated"/>.</summary>
        bool IsCreated(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsDeleted"/>.</summary>
        bool IsDeleted(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsRecordExisting"/>.</summary>
        bool IsRecordExisting(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ContainsErrorNumber"/>.</summary>
        bool ContainsErrorNumber(IAppContext env, int messageNumber, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ListContainsErrorNumber"/>.</summary>
        bool ListContainsErrorNumber(IAppContext env, int messageNumber, IList<SysError> errors);

        /// <summary>See <see cref="LhStateTableApi.ErrorNumberFromSysError"/>.</summary>
        int ErrorNumberFromSysError(IAppContext env, SysError error);

        /// <summary>See <see cref="LhStateTableApi.ErrorTextFromSysError"/>.</summary>
        string ErrorTextFromSysError(IAppContext env, SysError error);

        /// <summary>See <see cref="LhStateTableApi.IsOpen"/>.</summary>
        bool IsOpen(IAppContext env, string value, int defNo, string locale);

        /// <summary>See <see cref="LhStateTableApi.IsDone"/>.</summary>
        bool IsDone(IAppContext env, string value, int defNo, string locale);

        /// <summary>See <see cref="LhStateTableApi.IsInvoiced"/>.</summary>
        bool IsInvoiced(IAppContext env, string value, [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defNo, [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        /// <summary>See <see cref="LhStateTableApi.IsCanceled"/>.</summary>
        bool IsCanceled(IAppContext env, string value, [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defNo, [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        /// <summary>See <see cref="LhStateTableApi.IsRecordEqual"/>.</summary>
        bool IsRecordEqual(IAppContext env, IRecord record1, IRecord record2);

        /// <summary>See <see cref="LhStateTableApi.IsRecordInRecordSet"/>.</summary>
        bool IsRecordInRecordSet(IAppContext env, IList<IRecord> recordSet, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.CheckSeriesDefinitionString"/>.</summary>
        bool CheckSeriesDefinitionString(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.CalculateDuration"/>.</summary>
        Intervall CalculateDuration(IAppContext env, DateTime? startDate, DateTime? endDate, Intervall? startTime, Intervall? endTime);

        /// <summary>See <see cref="LhStateTableApi.InvoiceLineItem"/>.</summary>
        InvoiceLineItem InvoiceLineItem(IAppContext env, int fIdAmount, int fIdDiscount, int fIdTradeDiscount, int fIdNet, int fIdVat, int fIdGross, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.InvoiceLineItemSummary"/>.</summary>
        bool InvoiceLineItemSummary(IAppContext env, int fIdSumAmount, int fIdSumDiscount, int fIdSumTradeDiscount, int fIdSumNet, int fIdSumVat, int fIdSumGross, IRecord record, params InvoiceLineItem[] invoiceLineItems);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderFilterDefNo"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderFilterDefNo", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        int PlaceHolderFilterDefNo(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderFilter"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderFilter", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderFilter(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderMarked"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderMarked", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderMarked(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderRecord"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderRecord", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.CastObjectToIRecord"/>.</summary>
        IRecord CastObjectToIRecord(IAppContext env, object input);

        /// <summary>See <see cref="LhStateTableApi.CastObjectToIRecordSet"/>.</summary>
        IList<IRecord> CastObjectToIRecordSet(IAppContext env, object input);

        /// <summary>See <see cref="LhStateTableApi.CastObjectToFieldValue"/>.</summary>
        FieldValue CastObjectToFieldValue(IAppContext env, object input);

        /// <summary>See <see cref="LhStateTableApi.CastObjectToFIdPairArray"/>.</summary>
        IList<FIdPair> CastObjectToFIdPairArray(IAppContext env, object o);

        /// <summary>See <see cref="LhStateTableApi.FindRecord"/>.</summary>
        StateTableReader FindRecord(IAppContext env, int defDbTableNo, int fId, object value);

        /// <summary>See <see cref="LhStateTableApi.CreateDoubleSidedTransRecordWithValues"/>.</summary>
        IRecord CreateDoubleSidedTransRecordWithValues(IAppContext env, int defDbTableNo, IRecord parent, IRecord secondParent, IRecord source, IList<FIdPair> fIdPairs, params FieldValue[] values);

        /// <summary>See <see cref="LhStateTableApi.CreateDoubleSidedTransRecord"/>.</summary>
        IRecord CreateDoubleSidedTransRecord(IAppContext env, int defDbTableNo, IRecord parent, IRecord secondParent, int? clientId, Guid? guid = null);

        /// <summary>See <see cref="LhStateTableApi.GetRecordCount"/>.</summary>
        int GetRecordCount(IAppContext env, int defNo, int fId, object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.GetTransRecordCount"/>.</summary>
        int GetTransRecordCount(IAppContext env, int defNo, int objCatTableNo, int fId, object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.CreateObjCatRecord"/>.</summary>
        IRecord CreateObjCatRecord(IAppContext env, int defNo, int? clientId, bool? useRestrictions, bool? useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.GetAllUTransRecords"/>.</summary>
        IList<IRecord> GetAllUTransRecords(IAppContext env, int defNo, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetOTransRecord"/>.</summary>
        IRecord GetOTransRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.CreateUTransRecordSuccessor"/>.</summary>
        IRecord CreateUTransRecordSuccessor(IAppContext env, int defDbTableNo, IRecord predecessor, IRecord parent, Guid? guid = null);

        /// <summary>See <see cref="LhStateTableApi.GetNextFreeUTransSortValue"/>.</summary>
        decimal GetNextFreeUTransSortValue(IAppContext env, int defDbTableNo, IRecord otrans);

        /// <summary>See <see cref="LhStateTableApi.AddUTransToOTrans"/>.</summary>
        IRecord AddUTransToOTrans(IAppContext env, int defDbTableNo, IRecord parent, IRecord utransRecord, int? position);

        /// <summary>See <see cref="LhStateTableApi.CreateUTransRecord"/>.</summary>
        IRecord CreateUTransRecord(IAppContext env, int defDbTableNo, IRecord parent, IRecord parentObjCat, int? position, Guid? guid, Guid? childTransGuid);

        /// <summary>See <see cref="LhStateTableApi.MoveTrans"/>.</summary>
        bool MoveTrans(IAppContext env, IRecord trans, IRecord newParent);

        /// <summary>See <see cref="LhStateTableApi.IsMoving"/>.</summary>
        bool IsMoving(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetValue"/>.</summary>
        object GetValue(IAppContext env, int fId, IRecord record, string locale = null);

        /// <summary>See <see cref="LhStateTableApi.GetOldValue"/>.</summary>
        object GetOldValue(IAppContext env, int fId, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetDbValue"/>.</summary>
        object GetDbValue(IAppContext env, int fId, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetDbOldValue"/>.</summary>
        object GetDbOldValue(IAppContext env, int fId, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.SetValue"/>.</summary>
        bool SetValue(IAppContext env, int fId, object value, IRecord record, string locale = null);

        /// <summary>See <see cref="LhStateTableApi.SetDrawnFieldValue"/>.</summary>
        bool SetDrawnFieldValue(IAppContext env, int fId, object value, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.SetDrawnFieldValueFromCatalogValue"/>.</summary>
        bool SetDrawnFieldValueFromCatalogValue(IAppContext env, int drawnFieldFid, int dataFieldFid, int catalogFieldFid, IRecord record, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.SetDrawnFieldValueFromCatalog"/>.</summary>
        bool SetDrawnFieldValueFromCatalog(IAppContext env, int? drawnFieldFidLabel, int? drawnFieldFidValue, int dataFieldFid, int catalogFieldFid, IRecord record, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.SetDrawnFieldValueFromCatalogLabel"/>.</summary>
        bool SetDrawnFieldValueFromCatalogLabel(IAppContext env, int drawnFieldFid, int dataFieldFid, int catalogFieldFid, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.SetValues"/>.</summary>
        bool SetValues(IAppContext env, IRecord record, params FieldValue[] values);

        /// <summary>See <see cref="LhStateTableApi.SetValuesIfNotEmpty"/>.</summary>
        bool SetValuesIfNotEmpty(IAppContext env, IRecord record, params FieldValue[] values);

        /// <summary>See <see cref="LhStateTableApi.SetFieldValuesLambda"/>.</summary>
        bool SetFieldValuesLambda(IAppContext env, IRecord record, IList<int> fieldFids, [LambdaArgumentDefinition("LhStateTableApi_FidPlaceHolder", 0)] object expr);

        /// <summary>See <see cref="LhStateTableApi.GetFieldValue"/>.</summary>
        FieldValue GetFieldValue(IAppContext env, int fId, object value, int defno);

        /// <summary>See <see cref="LhStateTableApi.GetTableNo"/>.</summary>
        int GetTableNo(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.SaveRecord"/>.</summary>
        bool SaveRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.Random"/>.</summary>
        double Random(IAppContext env, double min, double max);

        /// <summary>See <see cref="LhStateTableApi.ManyRandom"/>.</summary>
        IList<double> ManyRandom(IAppContext env, int n, double min, double max);

        /// <summary>See <see cref="LhStateTableApi.SaveContext"/>.</summary>
        IList<SysError> SaveContext(IAppContext env, [LambdaArgumentDefinition(0, HasParameter = false)] Object modificationsTree);

        /// <summary>See <see cref="LhStateTableApi.RevertRecord"/>.</summary>
        bool RevertRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.TransRecordsForSeriesTemplate"/>.</summary>
        IList<IRecord> TransRecordsForSeriesTemplate(IAppContext env, IRecord template);

        /// <summary>See <see cref="LhStateTableApi.CopyFieldsFromOneRecordToManyRecords"/>.</summary>
        bool CopyFieldsFromOneRecordToManyRecords(IAppContext env, IRecord source, IList<IRecord> destination, IList<FIdPair> fIdPairs);

        /// <summary>See <see cref="LhStateTableApi.CopyFieldsFromOneRecordToAnotherRecord"/>.</summary>
        bool CopyFieldsFromOneRecordToAnotherRecord(IAppContext env, IRecord source, IRecord destination, IList<FIdPair> fIdPairs);

        /// <summary>See <see cref="LhStateTableApi.CopyNotEmptyFieldsFromOneRecordToAnotherRecord"/>.</summary>
        bool CopyNotEmptyFieldsFromOneRecordToAnotherRecord(IAppContext env, IRecord source, IRecord destination, IList<FIdPair> fIdPairs);

        /// <summary>See <see cref="LhStateTableApi.CopyOneRecordToAnotherRecord"/>.</summary>
        bool CopyOneRecordToAnotherRecord(IAppContext env, IRecord source, IRecord destination, [LambdaArgumentDefinition("LhStateTableApi_PlaceHolderSourceRecord", 0)][LambdaArgumentDefinition("LhStateTableApi_PlaceHolderDestinationRecord", 1)][LambdaArgumentDefinition("LhStateTableApi_PlaceHolderDefField", 2)] object fIdExpression);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderDefField"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderDefField", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        DefField PlaceHolderDefField(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderSourceRecord"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderSourceRecord", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderSourceRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderDestinationRecord"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderDestinationRecord", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderDestinationRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.ParentObjCatRecord"/>.</summary>
        IRecord ParentObjCatRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ParentObjCatRecordDefNo"/>.</summary>
        int ParentObjCatRecordDefNo(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.UTransObjCatRecord"/>.</summary>
        IRecord UTransObjCatRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ParentTransRecord"/>.</summary>
        IRecord ParentTransRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.OrderRecordSetByLambdaExpression"/>.</summary>
        IList<IRecord> OrderRecordSetByLambdaExpression(IAppContext env, IList<IRecord> records, [LambdaArgumentDefinition("LhStateTableApi_PlaceHolderRecord1", 0)][LambdaArgumentDefinition("LhStateTableApi_PlaceHolderRecord2", 1)] object orderLambda);

        /// <summary>See <see cref="LhStateTableApi.GetTransForUTrans"/>.</summary>
        IRecord GetTransForUTrans(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.Predecessors"/>.</summary>
        IList<IRecord> Predecessors(IAppContext env, IRecord record, [LambdaArgumentDefinition("LhStateTableApi_PlaceHolderPredecessor", 0)] object precedingRecs, [LambdaArgumentDefinition("LhStateTableApi_PlaceHolderSuccessor", 0)] object succeedingRecs);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderPredecessor"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderPredecessor", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderPredecessor(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderRecord1"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderRecord1", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderRecord1(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderRecord2"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderRecord2", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderRecord2(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderSuccessor"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderSuccessor", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderSuccessor(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.DeleteRecord"/>.</summary>
        bool DeleteRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.FieldValuesEquals"/>.</summary>
        bool FieldValuesEquals(IAppContext env, object value1, int fId1, int defno1, object value2, int fId2, int defno2);

        /// <summary>See <see cref="LhStateTableApi.TransferOTransRecordStartToUTrans"/>.</summary>
        bool TransferOTransRecordStartToUTrans(IAppContext env, IRecord oTransRecord, int fIdChanged, int defNoUtrans, int transferType, bool useOffset);

        /// <summary>See <see cref="LhStateTableApi.ValidityRecordCache"/>.</summary>
        object ValidityRecordCache(IAppContext env, string value, int defNo, DateTime? searchDate, int? maxageseconds, [LambdaArgumentDefinition(0)] object recordExpression);

        /// <summary>See <see cref="LhStateTableApi.SetRecordChanged"/>.</summary>
        bool SetRecordChanged(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ChangeRecordSetOrder"/>.</summary>
        IList<IRecord> ChangeRecordSetOrder(IAppContext env, IList<IRecord> records, int fieldId, int? oldPosition, int? newPosition);

        /// <summary>See <see cref="LhStateTableApi.ChangeRecordPosition"/>.</summary>
        IList<IRecord> ChangeRecordPosition(IAppContext env, IList<IRecord> records, int fieldId, IRecord record, int? newPosition);

        /// <summary>See <see cref="LhStateTableApi.ReorderUTransRecords"/>.</summary>
        bool ReorderUTransRecords(IAppContext env, IRecord record, int defno, bool numericSort, params int[] fieldIds);

        /// <summary>See <see cref="LhStateTableApi.HasError"/>.</summary>
        bool HasError(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.HasRecordWarning"/>.</summary>
        bool HasRecordWarning(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.CreateSysError"/>.</summary>
        SysError CreateSysError(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.HasErrorEx"/>.</summary>
        bool HasErrorEx(IAppContext env, IList<SysError> sysErrors);

        /// <summary>See <see cref="LhStateTableApi.CreateSysErrorArray"/>.</summary>
        IList<SysError> CreateSysErrorArray(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.IsMandatory"/>.</summary>
        bool IsMandatory(IAppContext env, int fId, int defNo);

        /// <summary>See <see cref="LhStateTableApi.SetDataRuleOption"/>.</summary>
        bool SetDataRuleOption(IAppContext env, string key, object value, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.JoinRecordLists"/>.</summary>
        IList<IRecord> JoinRecordLists(IAppContext env, params IList<IRecord> [] lists);

        /// <summary>See <see cref="LhStateTableApi.RefreshRecord"/>.</summary>
        bool RefreshRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetDataRuleOption"/>.</summary>
        object GetDataRuleOption(IAppContext env, string key, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetPcName"/>.</summary>
        string GetPcName(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetPcUserName"/>.</summary>
        string GetPcUserName(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetUserName"/>.</summary>
        string GetUserName(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetCurrentDate"/>.</summary>
        System.DateTime GetCurrentDate(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetCurrentDateTime"/>.</summary>
        CyroTix.Toolkit.DB.Intervall GetCurrentDateTime(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetCurrentDateTime1"/>.</summary>
        DateTime GetCurrentDateTime1(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetMandators"/>.</summary>
        IList<int> GetMandators(IAppContext env, string userId);

        /// <summary>See <see cref="LhStateTableApi.GetMandatorName"/>.</summary>
        string GetMandatorName(IAppContext env, int? mandatorId);

        /// <summary>See <see cref="LhStateTableApi.MakeFIdPair"/>.</summary>
        FIdPair MakeFIdPair(IAppContext env, int fId1, int fId2);

        /// <summary>See <see cref="LhStateTableApi.MakeFIdPairList"/>.</summary>
        IList<FIdPair> MakeFIdPairList(IAppContext env, params FIdPair[] fIdPairs);

        /// <summary>See <see cref="LhStateTableApi.GetFIdPairsFromTable"/>.</summary>
        IList<FIdPair> GetFIdPairsFromTable(IAppContext env, int defno, params int[] excludedFIds);

        /// <summary>See <see cref="LhStateTableApi.GetFIdPairsFromCheckedFields"/>.</summary>
        IList<FIdPair> GetFIdPairsFromCheckedFields(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.HasRecordCheckedField"/>.</summary>
        bool HasRecordCheckedField(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.IsRecordTemplate"/>.</summary>
        bool IsRecordTemplate(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetOTransRecordSet"/>.</summary>
        IList<IRecord> GetOTransRecordSet(IAppContext env, int? defno, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.TransRecords"/>.</summary>
        IList<IRecord> TransRecords(IAppContext env, IRecord record, int defno, IList<int> sortFids);

        /// <summary>See <see cref="LhStateTableApi.GetSequenceNumber"/>.</summary>
        string GetSequenceNumber(IAppContext env, int fId, string seqNoDef, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.Count"/>.</summary>
        int Count(IAppContext env, object obj);

        /// <summary>See <see cref="LhStateTableApi.ShowErrorMessage"/>.</summary>
        bool ShowErrorMessage(IAppContext env, int fId, string message);

        /// <summary>See <see cref="LhStateTableApi.ShowInfoMessage"/>.</summary>
        bool ShowInfoMessage(IAppContext env, int fId, string message);

        /// <summary>See <see cref="LhStateTableApi.ShowInfoMessageEx"/>.</summary>
        bool ShowInfoMessageEx(IAppContext env, int fId, int warningNumber, string message);

        /// <summary>See <see cref="LhStateTableApi.GetCurrentRecord"/>.</summary>
        IRecord GetCurrentRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.ErrorMessage"/>.</summary>
        string ErrorMessage(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ErrorMessageEx"/>.</summary>
        string ErrorMessageEx(IAppContext env, IList<SysError> errors);

        /// <summary>See <see cref="LhStateTableApi.ErrorNumber"/>.</summary>
        int ErrorNumber(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetSysErrorsFromRecord"/>.</summary>
        IList<SysError> GetSysErrorsFromRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetFirstErrorNumber"/>.</summary>
        int GetFirstErrorNumber(IAppContext env, IList<SysError> sysErrors);

        /// <summary>See <see cref="LhStateTableApi.GetRecordSet"/>.</summary>
        IList<IRecord> GetRecordSet(IAppContext env, int defNo, string whereClause, int? clientId, bool useRestrictions, bool useStoreRestrictions, int? ifTransObjCatTableNo);

        /// <summary>See <see cref="LhStateTableApi.GetRecordSetNew"/>.</summary>
        IList<IRecord> GetRecordSetNew(IAppContext env, int defNo, SqlString whereClause, int? clientId, bool useRestrictions, bool useStoreRestrictions, int? ifTransObjCatTableNo);

        /// <summary>See <see cref="LhStateTableApi.GetTransRecordSet"/>.</summary>
        IList<IRecord> GetTransRecordSet(IAppContext env, int defNo, IRecord objCatRecord, string whereClause, int? clientId, bool useRestrictions, bool useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.GetTransRecordSeNew"/>.</summary>
        IList<IRecord> GetTransRecordSeNew(IAppContext env, int defNo, IRecord objCatRecord, SqlString whereClause, int? clientId, bool useRestrictions, bool useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.GetFirstRecord"/>.</summary>
        IRecord GetFirstRecord(IAppContext env, IList<IRecord> records);

        /// <summary>See <see cref="LhStateTableApi.GetFirstNRecords"/>.</summary>
        IList<IRecord> GetFirstNRecords(IAppContext env, IList<IRecord> records, int count);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderUpdatedRecord"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderUpdatedRecord", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        RuleException PlaceHolderUpdatedRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderInsertedRecord"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderInsertedRecord", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderInsertedRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderDeletedRecord"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderDeletedRecord", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        RuleException PlaceHolderDeletedRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.DefFileNoPlaceHolder"/>.</summary>
        [ApiFunction(DisplayName = "DefFileNoPlaceHolder", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        int DefFileNoPlaceHolder(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.FidPlaceHolder"/>.</summary>
        [ApiFunction(DisplayName = "FidPlaceHolder", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        int FidPlaceHolder(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PlaceHolderSetToDoneRecord"/>.</summary>
        [ApiFunction(DisplayName = "PlaceHolderSetToDoneRecord", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        IRecord PlaceHolderSetToDoneRecord(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.GetValidityTransRecord2"/>.</summary>
        IRecord GetValidityTransRecord2(IAppContext env, IRecord objCatRecord, int defNoTrans, string transType, DateTime date);

        /// <summary>See <see cref="LhStateTableApi.GetLastValidityRecord"/>.</summary>
        IRecord GetLastValidityRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, string transName);

        /// <summary>See <see cref="LhStateTableApi.GetFirstValidityRecord"/>.</summary>
        IRecord GetFirstValidityRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, string transName);

        /// <summary>See <see cref="LhStateTableApi.GetActiveValidityTransRecord"/>.</summary>
        IRecord GetActiveValidityTransRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, string transName);

        /// <summary>See <see cref="LhStateTableApi.GetPreviousValidityRecord"/>.</summary>
        IRecord GetPreviousValidityRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName);

        /// <summary>See <see cref="LhStateTableApi.GetPreviousValidityRecordEx"/>.</summary>
        IRecord GetPreviousValidityRecordEx(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName, Guid? ignoreGuid);

        /// <summary>See <see cref="LhStateTableApi.GetNextValidityTransRecord"/>.</summary>
        IRecord GetNextValidityTransRecord(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName);

        /// <summary>See <see cref="LhStateTableApi.GetNextValidityTransRecordEx"/>.</summary>
        IRecord GetNextValidityTransRecordEx(IAppContext env, IRecord objCatRecord, int defNoTrans, DateTime startDate, string transName, Guid? ignoreGuid);

        /// <summary>See <see cref="LhStateTableApi.GetPersonalFunctionGroupsRecordset"/>.</summary>
        IList<IRecord> GetPersonalFunctionGroupsRecordset(IAppContext env, string id, int? clientId, bool? useRestrictions, bool? useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.FieldOrder"/>.</summary>
        FieldOrder FieldOrder(IAppContext env, int fId, bool? sortOrder);

        /// <summary>See <see cref="LhStateTableApi.OrderRecordSet"/>.</summary>
        IList<IRecord> OrderRecordSet(IAppContext env, IList<IRecord> records, params FieldOrder[] fieldOrderList);

        /// <summary>See <see cref="LhStateTableApi.FilterRecordSet"/>.</summary>
        IList<IRecord> FilterRecordSet(IAppContext env, IList<IRecord> recordSet, [LambdaArgumentDefinition("LhStateTableApi_PlaceHolderFilter", 0)] object filterExpression);

        /// <summary>See <see cref="LhStateTableApi.TransRecordPredecessor"/>.</summary>
        IRecord TransRecordPredecessor(IAppContext env, IRecord record, int? defno);

        /// <summary>See <see cref="LhStateTableApi.TransRecordSuccessors"/>.</summary>
        IList<IRecord> TransRecordSuccessors(IAppContext env, IRecord record, int? defno);

        /// <summary>See <see cref="LhStateTableApi.TransRecordSuccessorsEx"/>.</summary>
        IList<FromServerOnly.IRecord> TransRecordSuccessorsEx(IAppContext env, FromServerOnly.IRecord record, int? defno, [LambdaArgumentDefinition("LhStateTableApi_PlaceHolderSuccessor", 0)] object filterTree);

        /// <summary>See <see cref="LhStateTableApi.CreateTransRecordWithValues"/>.</summary>
        FromServerOnly.IRecord CreateTransRecordWithValues(IAppContext env, int defDbTableNo, FromServerOnly.IRecord parent, FromServerOnly.IRecord source, IList<FIdPair> fIdPairs, params FieldValue[] values);

        /// <summary>See <see cref="LhStateTableApi.CreateTransRecord"/>.</summary>
        FromServerOnly.IRecord CreateTransRecord(IAppContext env, int defDbTableNo, FromServerOnly.IRecord parent, int? clientId, Guid? guid = null);

        /// <summary>See <see cref="LhStateTableApi.GetRecord"/>.</summary>
        FromServerOnly.IRecord GetRecord(IAppContext env, int defNo, int fId, object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.GetRecordEx"/>.</summary>
        FromServerOnly.IRecord GetRecordEx(IAppContext env, int defNo, int? ifTransObjCatDefNo, int fId, object search, int? clientId, bool? useRestrictions, bool? useStoreRestrictions);

        /// <summary>See <see cref="LhStateTableApi.GetCatalogValue"/>.</summary>
        object GetCatalogValue(IAppContext env, int defNo, string search, int fId, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.GetCatalogValueByGuid"/>.</summary>
        object GetCatalogValueByGuid(IAppContext env, int defNo, Guid search, int fId, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.FormatRecord"/>.</summary>
        string FormatRecord(IAppContext env, IRecord? record, string format, bool ignoreBogus);

        /// <summary>See <see cref="LhStateTableApi.FormatRecord2"/>.</summary>
        string FormatRecord2(IAppContext env, IRecord? record, string format, bool ignoreBogus, params KeyValuePair<string, object>[] arguments);

        /// <summary>See <see cref="LhStateTableApi.GetValidityTransFieldValue"/>.</summary>
        object GetValidityTransFieldValue(IAppContext env, int objCatDefNo, string objCatId, int transDefNo, string transType, DateTime? searchDate, int fId, int? maxageseconds);

        /// <summary>See <see cref="LhStateTableApi.GetRecordSetNew2"/>.</summary>
        IList<IRecord> GetRecordSetNew2(IAppContext env, int defNo, SqlString whereClause, int? clientId, int? ifTransObjCatTableNo);

        /// <summary>See <see cref="LhStateTableApi.GetTransRecordSeNew2"/>.</summary>
        IList<IRecord> GetTransRecordSeNew2(IAppContext env, int defNo, IRecord parentRecord, SqlString whereClause, int? clientId);

        /// <summary>See <see cref="LhStateTableApi.GetRecordNew"/>.</summary>
        FromServerOnly.IRecord GetRecordNew(IAppContext env, int defNo, int? ifTransObjCatDefNo, int fId, object search, int? clientId, bool? useRestrictions = null, bool? useStoreRestrictions = null);

        /// <summary>See <see cref="LhStateTableApi.GetRecordCountNew"/>.</summary>
        int GetRecordCountNew(IAppContext env, int defNo, int fId, object search, int? clientId);

        /// <summary>See <see cref="LhStateTableApi.GetTransRecordCountNew"/>.</summary>
        int GetTransRecordCountNew(IAppContext env, int defNo, int objCatTableNo, int fId, object search, int? clientId);

        /// <summary>See <see cref="LhStateTableApi.CreateObjCatRecordNew"/>.</summary>
        IRecord CreateObjCatRecordNew(IAppContext env, int defNo, int? clientId, Guid? guid);

        /// <summary>See <see cref="LhStateTableApi.GetNextRecord"/>.</summary>
        IRecord GetNextRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetPrevRecord"/>.</summary>
        IRecord GetPrevRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ExecuteRuleOnServerAndPassSaveContext"/>.</summary>
        object ExecuteRuleOnServerAndPassSaveContext(IAppContext env, string ruleName, params KeyValuePair<string, object>[] arguments);

        /// <summary>See <see cref="LhStateTableApi.GetCurrentMandatorId"/>.</summary>
        int GetCurrentMandatorId(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.CurrentUserLocale"/>.</summary>
        string CurrentUserLocale(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.CurrentUserCurrency"/>.</summary>
        int CurrentUserCurrency(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.FieldValueLang"/>.</summary>
        object FieldValueLang(IAppContext env, int fId, string locale, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.GetRecordNew2"/>.</summary>
        IRecord? GetRecordNew2(IAppContext env, int defNo, int? ifTransObjCatDefNo, int fId, object search, int? clientId, string locale, int? orderFId = -1, bool? orderDirection = true, bool? useRestrictions = null, bool? useStoreRestrictions = null);

        /// <summary>See <see cref="LhStateTableApi.GetRecordCount3"/>.</summary>
        int GetRecordCount3(IAppContext env, int defNo, int fId, object search, int? clientId, string locale);

        /// <summary>See <see cref="LhStateTableApi.FieldOldValue"/>.</summary>
        object FieldOldValue(IAppContext env, int fId, string locale, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.FieldDbValue"/>.</summary>
        object FieldDbValue(IAppContext env, int fId, string locale, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.FieldDbOldValue"/>.</summary>
        object FieldDbOldValue(IAppContext env, int fId, string locale, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.HasTransRecordPredecessor"/>.</summary>
        bool HasTransRecordPredecessor(IAppContext env, IRecord record, int? defno);

        /// <summary>See <see cref="LhStateTableApi.HasTransRecordSuccessors"/>.</summary>
        bool HasTransRecordSuccessors(IAppContext env, IRecord record, int? defno, [LambdaArgumentDefinition("LhStateTableApi_PlaceHolderSuccessor", 0)] object filterTree);

        /// <summary>See <see cref="LhStateTableApi.WasCreated"/>.</summary>
        bool WasCreated(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.PreventUpdateSeries"/>.</summary>
        bool PreventUpdateSeries(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.IsUpdateSeriesPrevented"/>.</summary>
        bool IsUpdateSeriesPrevented(IAppContext env);

        /// <summary>See <see cref="LhStateTableApi.PreventUpdateSeries2"/>.</summary>
        bool PreventUpdateSeries2(IAppContext env, IRecord seriesTemplate);

        /// <summary>See <see cref="LhStateTableApi.IsUpdateSeriesPrevented2"/>.</summary>
        bool IsUpdateSeriesPrevented2(IAppContext env, IRecord seriesTemplate);

        /// <summary>See <see cref="LhStateTableApi.CheckRecord"/>.</summary>
        bool CheckRecord(IAppContext env, IRecord record);

        /// <summary>See <see cref="LhStateTableApi.ObjectToDbFormat"/>.</summary>
        object ObjectToDbFormat(IAppContext env, int tblNo, int fId, string dbFormat);

        /// <summary>See <see cref="LhStateTableApi.ObjectToUserFormat"/>.</summary>
        object ObjectToUserFormat(IAppContext env, int tblNo, int fId, object o);

        /// <summary>See <see cref="LhStateTableApi.GetFirstTrans"/>.</summary>
        IRecord GetFirstTrans(IAppContext env, IRecord parent, int transTblNo);

        /// <summary>See <see cref="LhStateTableApi.GetLastTrans"/>.</summary>
        IRecord GetLastTrans(IAppContext env, IRecord parent, int transTblNo);

        /// <summary>See <see cref="LhStateTableApi.GetFirstUTrans"/>.</summary>
        IRecord GetFirstUTrans(IAppContext env, IRecord parent, int utransTableNo);

        /// <summary>See <see cref="LhStateTableApi.GetLastUTrans"/>.</summary>
        IRecord GetLastUTrans(IAppContext env, IRecord parent, int utransTableNo);
    }
}
