/*
 * Enumerates the keys under which rule arguments are held, as implicitly numbered enum values that
 * most members pair with a RuleArg attribute giving a string key and an exposeToParentRule flag.
 * Null is pinned to 0 and TableSelectorCatalog to 1. Every later member takes the previous value
 * plus one, so a member's position in this list is its numeric identity. The enum is marked
 * Serializable, and its numbers follow only from position, so inserting, removing or reordering
 * members changes the number behind every later name. A few scattered members and the whole run at
 * the end carry no attribute at all.
 */
namespace CyroTix.Toolkit.Consts {
    /// <summary>
    /// Built-in TOOL|KIT Rule argument names (keys).
    /// Don't forget Attribute in order to loop through these in <see cref="CyroTix.Toolkit.Engine.Rule.RuleArgs.Args"/>.
    /// 
    /// In addition, each bracket (if not commented out) has an ITK My.Text-Label named "RuleArg.0.[ENUM_NAME]" to distinguish
    /// between them in GUIs.
    /// Edit "DefaultTerms.xml" in toolkit-lib to add labels.
    /// </summary>
    [System.Serializable]
    public enum RuleArgNames {
        /// <summary>
        /// Because 0 is the default of any enum, default(RuleArgNames) and an unassigned field of
        /// this type both read as Null, so that case always has a name.
        /// </summary>
        Null = 0,

        #region Standard args.
        /// <summary>
        /// The explicit 1 starts the implicit count: ValueCollection becomes 2,
        /// ExceptionRuleCallStack 3, Locale 4, Hatch 5, and so on down the list, each one more than
        /// the member before it.
        /// </summary>
        TableSelectorCatalog = 1,

        /// <summary>
        /// ValueCollection has no RuleArg attribute, so this enum gives it no string key and no
        /// exposeToParentRule flag.
        /// </summary>
        ValueCollection,

        /// <summary>
        /// The key is written out for each member and is not derived from the member name, so its
        /// spelling and casing can differ from the name, as the lower-case first letter here shows.
        /// </summary>
        [RuleArg("exceptionRuleCallstack", exposeToParentRule: false)]
        ExceptionRuleCallStack,

        [RuleArg("locale", exposeToParentRule: false)]
        Locale,

        [RuleArg("hatch", exposeToParentRule: false)]
        Hatch,

        [RuleArg("width", exposeToParentRule: false)]
        Width,

        [RuleArg("height", exposeToParentRule: false)]
        Height,

        [RuleArg("color", exposeToParentRule: false)]
        Color,

        [RuleArg("CadProjectGroupId", exposeToParentRule: false)]
        CadProjectGroupId,

        [RuleArg("CadGeometryViewer", exposeToParentRule: false)]
        CadGeometryViewer,

        [RuleArg("PackageId", exposeToParentRule: false)]
        PackageId,

        [RuleArg("ObjectCatalogDefNo", exposeToParentRule: false)]
        ObjectCatalogDefNo,

        [RuleArg("Session", exposeToParentRule: false)]
        Session,

        [RuleArg("TransactionHandle", exposeToParentRule: false)]
        TransactionHandle,

        /// <summary>
        /// SourceParent is the first member whose flag is true. From here on the flag changes from
        /// member to member, so it has to be read from each attribute and can't be inferred from
        /// the member's place in the list.
        /// </summary>
        [RuleArg("SourceParent", exposeToParentRule: true)]
        SourceParent,

        [RuleArg("DataContext", exposeToParentRule: true)]
        DataContext,

        [RuleArg("CardStack", exposeToParentRule: true)]
        CardStack,

        [RuleArg("Window", exposeToParentRule: true)]
        Window,

        [RuleArg("CurrentRecord", exposeToParentRule: true)]
        CurrentRecord,

        [RuleArg("CurrentLocale", exposeToParentRule: true)]
        CurrentLocale,

        [RuleArg("SystemErrors", exposeToParentRule: true)]
        SystemErrors,

        [RuleArg("DataRow", exposeToParentRule: true)]
        DataRow,

        [RuleArg("ParentRecord", exposeToParentRule: true)]
        ParentRecord,

        [RuleArg("SecondParentRecord", exposeToParentRule: true)]
        SecondParentRecord,

        [RuleArg("OldCard", exposeToParentRule: true)]
        OldCard,

        [RuleArg("NewCard", exposeToParentRule: true)]
        NewCard,

        [RuleArg("CurrentButton", exposeToParentRule: true)]
        CurrentButton,

        /// <summary>
        /// The key "Model" differs from the member name CardModel. Renaming the member leaves the
        /// key unchanged, and changing the key changes neither the member's name nor its number.
        /// </summary>
        [RuleArg("Model", exposeToParentRule: false)]
        CardModel,

        [RuleArg("KeyboardKey", exposeToParentRule: true)]
        KeyBoardKey,

        /// <summary>
        /// FieldId is keyed "FId", another member whose name and key differ.
        /// </summary>
        [RuleArg("FId", exposeToParentRule: true)]
        FieldId,

        [RuleArg("DisabledFieldList", exposeToParentRule: false)]
        DisabledFieldList,

        [RuleArg("Hiddenfieldlist", exposeToParentRule: true)]
        Hiddenfieldlist,

        [RuleArg("Field", exposeToParentRule: false)]
        Field,

        [RuleArg("WindowGuid", exposeToParentRule: true)]
        WindowGuid,

        [RuleArg("PersonnelFunction", exposeToParentRule: false)]
        PersonnelFunction,

        /// <summary>
        /// All possible clients.
        /// </summary>
        [RuleArg("AllClients", exposeToParentRule: false)]
        AllMandators,

        [RuleArg("DefNo", exposeToParentRule: true)]
        DefDbNo,

        [RuleArg("SeqNoDef", exposeToParentRule: false)]
        SequenceNumberDefinition,

        [RuleArg("RuleParameters", exposeToParentRule: false)]
        RuleParameters,

        /// <summary>
        /// LetVariableContext and the PackageProgressionStop below it have no RuleArg attribute
        /// even though they sit among attributed members. Adding one later would not change their
        /// numbers.
        /// </summary>
        LetVariableContext,


        PackageProgressionStop,

        [RuleArg("Debugger Call Stack", exposeToParentRule: false)]
        DebuggerCallStack,

        /// <summary>
        /// Current rule's name.
        /// </summary>
        [RuleArg("Rulename", exposeToParentRule: false)]
        RuleName,

        /// <summary>
        /// Current rule's Identifier. Also identified as "RangeRuleId" for historic reasons.
        /// </summary>
        [RuleArg("RuleId", exposeToParentRule: true)]
        RangeRuleId,

        /// <summary>
        /// Calling Rule's Name.
        /// </summary>
        [RuleArg("RuleBasename", exposeToParentRule: false)]
        RuleBaseName,

        /// <summary>
        /// Call Stack. Can be used to find all calling rules.
        /// </summary>
        [RuleArg("RuleAllocation", exposeToParentRule: false)]
        RuleAllocation,

        /// <summary>
        /// The member Change maps to the key "View", so a text search for one of these words won't
        /// turn up the other.
        /// </summary>
        [RuleArg("View", exposeToParentRule: false)]
        Change,

        [RuleArg("changerange", exposeToParentRule: false)]
        ChangeRange,

        [RuleArg("changerangeid", exposeToParentRule: false)]
        ChangeRangeId,

        [RuleArg("isfieldchange", exposeToParentRule: false)]
        IsFieldChange,

        [RuleArg("UseUserRestrictions", exposeToParentRule: false)]
        UseUserRestrictions,

        [RuleArg("UseStoreRestrictions", exposeToParentRule: false)]
        UseStoreRestrictions,

        /// <summary>
        /// From common TOOL|KIT events: Is the passed value when rule was called..
        /// AND the value to be returned from called rule.
        /// </summary>
        [RuleArg("Value", exposeToParentRule: false)]
        Value,

        [RuleArg("DefCat", exposeToParentRule: false)]
        DefCat,

        [RuleArg("DefCatMember", exposeToParentRule: false)]
        DefCatMember,

        [RuleArg("DefCatKey", exposeToParentRule: false)]
        DefCatKey,

        [RuleArg("MessageId", exposeToParentRule: false)]
        MessageId,

        [RuleArg("Message", exposeToParentRule: false)]
        Message,

        [RuleArg("Text", exposeToParentRule: false)]
        Text,

        /// <summary>
        /// TransName is keyed "transType". Below it, ChangedFids is keyed "ChangedFields" and
        /// CatalogNo "CatalogNumber", so the member name doesn't show the key in any of these three
        /// cases.
        /// </summary>
        [RuleArg("transType", exposeToParentRule: false)]
        TransName,

        [RuleArg("UpdateSeriesFields", exposeToParentRule: false)]
        UpDateSeriesFields,

        [RuleArg("ChangedFields", exposeToParentRule: false)]
        ChangedFids,

        [RuleArg("CatalogNumber", exposeToParentRule: false)]
        CatalogNo,

        [RuleArg("UTransPosition", exposeToParentRule: false)]
        UtransPosition,

        [RuleArg("Terms", exposeToParentRule: false)]
        Terms,

        [RuleArg("Term", exposeToParentRule: false)]
        Term,

        [RuleArg("Enumerable", exposeToParentRule: false)]
        Enumerable,

        /// <summary>
        /// Alternative name for Model.
        /// </summary>
        [RuleArg("Context", exposeToParentRule: false)]
        Context,

        /// <summary>
        /// SerieTemplate and the unattributed SeriesTemplate at the end of the enum are separate
        /// members with different numbers, and only this one has a key.
        /// </summary>
        [RuleArg("SerieTemplate", exposeToParentRule: true)]
        SerieTemplate,

        [RuleArg("FileExtension", exposeToParentRule: true)]
        FileExtension,

        [RuleArg("FilePath", exposeToParentRule: true)]
        FilePath,

        [RuleArg("WebLink", exposeToParentRule: true)]
        WebLink,

        [RuleArg("Guid", exposeToParentRule: true)]
        Guid, // Processing-Guid

        /// <summary>
        /// PressedKey has no attribute, unlike KeyBoardKey above, which is keyed "KeyboardKey".
        /// </summary>
        PressedKey,

        [RuleArg("TransRecord", exposeToParentRule: true)]
        TransRecord,

        [RuleArg("OTransRecord", exposeToParentRule: true)]
        OTransRecord,

        [RuleArg("AffectedRecord", exposeToParentRule: true)]
        AffectedRecord, // Locator for Packageconfiguration.

        [RuleArg("RangeIdentifier", exposeToParentRule: true)]
        RangeIdentifier, // GuidStorageContainers

        [RuleArg("SapId", exposeToParentRule: true)]
        SapId,

        /// <summary>
        /// Special to <see cref="DmsLib.Dms.Consts.RuleContextType"/>.
        /// </summary>
        [RuleArg("ContextType", exposeToParentRule: false)]
        ContextType,

        [RuleArg("CrosstabContext", exposeToParentRule: false)]
        CrosstabContext,

        [RuleArg("SelectionResult", exposeToParentRule: false)]
        SelectionResult,

        [RuleArg("UiAutomation", exposeToParentRule: false)]
        UiAutomation,

        [RuleArg("WebserviceUrl", exposeToParentRule: false)]
        WebserviceUrl,

        [RuleArg("RestPostData", exposeToParentRule: false)]
        RestPostData,

        [RuleArg("RestVerb", exposeToParentRule: false)]
        RestVerb,

        [RuleArg("IsCellContext", exposeToParentRule: false)]
        IsCellContext,


        [RuleArg("StateTableImportResult", exposeToParentRule: false)]
        StateTableImportResult,

        [RuleArg("ImportSourceSettings", exposeToParentRule: true)]
        ImportSourceSettings,

        [RuleArg("ImportingRecord", exposeToParentRule: true)]
        ImportingRecord,

        /// <summary>
        /// The key text "ImportSessoinId" is spelled differently from the member name
        /// ImportSessionId, and the attribute carries it exactly as written here.
        /// </summary>
        [RuleArg("ImportSessoinId", exposeToParentRule: true)]
        ImportSessionId,

        [RuleArg("ImportDefFilenumbers", exposeToParentRule: true)]
        ImportDefFilenumbers,

        [RuleArg("ImportTifSetting", exposeToParentRule: true)]
        ImportTifSetting,

        [RuleArg("ImportSettingProperty", exposeToParentRule: true)]
        ImportSettingProperty,

        [RuleArg("ImportType", exposeToParentRule: true)]
        ImportType,

        [RuleArg("ImportSchema", exposeToParentRule: true)]
        ImportSchema,

        [RuleArg("ImportSchemaId", exposeToParentRule: true)]
        ImportSchemaId,

        [RuleArg("ImportSchemaName", exposeToParentRule: true)]
        ImportSchemaName,

        [RuleArg("ImportSetting", exposeToParentRule: true)]
        ImportSetting,

        [RuleArg("ImportSettingId", exposeToParentRule: true)]
        ImportSettingId,

        [RuleArg("ImportSettingName", exposeToParentRule: true)]
        ImportSettingName,

        [RuleArg("ImportOption", exposeToParentRule: true)]
        ImportOption,

        [RuleArg("ImportOptionId", exposeToParentRule: true)]
        ImportOptionId,

        [RuleArg("ImportOptionName", exposeToParentRule: true)]
        ImportOptionName,

        [RuleArg("ExportedRecord", exposeToParentRule: true)]
        ExportedRecord,

        [RuleArg("ExportSelectedCatalogs", exposeToParentRule: true)]
        ExportSelectedCatalogs,

        [RuleArg("ExportDocuments", exposeToParentRule: true)]
        ExportDocuments,

        [RuleArg("ExportSchema", exposeToParentRule: true)]
        ExportSchema,

        [RuleArg("ExportSettingProperty", exposeToParentRule: true)]
        ExportSettingProperty,


        [RuleArg("CadContextMenu", exposeToParentRule: true)]
        CadContextMenu,

        [RuleArg("WebContextGuid", exposeToParentRule: false)]
        WebContextGuid,

        [RuleArg("WebHeader", exposeToParentRule: false)]
        WebHeader,

        [RuleArg("WebContextMenu", exposeToParentRule: false)]
        WebContextMenu,

        [RuleArg("WebTableSelectorValues", exposeToParentRule: false)]
        WebTableSelectorValues,

        [RuleArg("CompactMenu", exposeToParentRule: false)]
        CompactMenu,

        [RuleArg("CompactContext", exposeToParentRule: false)]
        CompactContext,

        /// <summary>
        /// Contextual bricks are surrounded by call sites.
        /// </summary>
        LibBrickCallSite,

        /// <summary>
        /// From here to the end of the enum no member has a RuleArg attribute, so none of them has
        /// a string key or flag defined in this enum.
        /// </summary>
        FieldWatchBreakSignalName,

        /// <summary>
        /// TransRec is a different member from the attributed TransRecord above and has its own
        /// number.
        /// </summary>
        TransRec,

        UseParentRecord,

        MainWindow,

        Ribbon,

        RestrictionOptions,

        RestrictionSetWithRequestedClients,

        DockSite,

        TestReadKey,

        TestReadKey2,

        Test,

        SpecialNavisionContextName,

        CardSaved_dKdVzkJCWFcUE4ECQlM82Q,

        ServerSide,

        DmsLinkRecord,

        RangeName,

        StartArg,

        SnmpTrapMessage,

        RestContext,

        CurrentMobilePage,

        MobileOverviewPageGroups,

        MobileCustomButtonList,

        PackageName,

        ComplexReferenceLibrary,

        PackageRequestedInForm,

        ClosingFollowsGlobalBrackets,

        FollowsGlobalBrackets,

        GlobalBracketType,

        Hermes,

        FollowsGlobalNavigation,

        ContainerId,

        FormNavigationProperties,

        FormNavigationList,

        JumpMarkReceiver,

        FormNavigationJumpMarks,

        FormNavigationCurrentJumpMark,

        AgentMessage,

        DelayStateTableCommit,

        FormName,

        CommandScriptLine,

        CreatedRecordInCurrentCommit,

        ImportHandling,

        TransTableNo,

        /// <summary>
        /// SeriesTemplate is the last member. Appending new members after it keeps every existing
        /// number, while inserting a member anywhere earlier shifts all the numbers that follow.
        /// </summary>
        SeriesTemplate

        #endregion Standard arguments.
    }
}
