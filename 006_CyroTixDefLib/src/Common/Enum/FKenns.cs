namespace CyroTix.DefLib.Common.Enum
{
    /// <summary>
    /// Field identifiers keyed by number; several names share one value (for example Worker and
    /// DmsAktionAusführender are both 9111), so a switch over this enum cannot hold both, and
    /// ToString returns only one of the names.
    /// </summary>
    public enum FKenns
    {
        AllGehoertZu = 20,
        AllType = 23,
        AllState = 13,
        /// <summary>
        /// Comment, ExamObjProtectClass, ExamObjProtect and ExamTransComment all equal 209, so
        /// changing one value splits names that now refer to the same field.
        /// </summary>
        Comment = 209,
        ArtikelLager = 2748,
        DmsDokumentDateiname = 9003,
        DmsDokumentPfad = 9004,
        DmsDokumentDateityp = 9005,
        DmsDokumentKategorie = 9006,
        DmsDokumentStichwörter = 9008,
        DmsDokumentAutor = 9009,
        DmsDokumentQuelle = 9010,
        DmsDokumentBemerkung = 9011,
        DmsDokumentVerantwortlicher = 9012,
        DmsDokumentErfasstVon = 9013,
        DmsDokumentGeändertVon = 9014,
        DmsDokumentVeröffentlichtAm = 9015,
        DmsDokumentZeitVeröffentlicht = 9016,
        DmsDokumentErfasstAm = 9017,
        DmsDokumentZeitErfasst = 9018,
        DmsDokumentGeändertAm = 9019,
        DmsDokumentZeitGeändert = 9020,
        DmsDocType = 9021,
        DmsFileExtension = 9031,
        DmsFileSize = 9032,
        DmsCategorie2 = 9033,
        DmsCategorie3 = 9034,
        DmsDokumentRevisionsnr = 9023,
        DmsDokumentProgramm = 9024,
        DmsDokumentTastenkürzel = 9025,
        DmsDokumentReihenfolge = 9027,
        DmsDokumentEltern = 9028,
        DmsDateCreated = 9035,
        DmsTimeCreated = 9036,
        DmsDocumentRetention = 9037,
        DmsDocumentRetentionPeriod = 9038,
        DmsDocumentRetentionDate = 9039,
        DmsExternalVersionNumber = 9040,
        /// <summary>
        /// Lies far outside the 9000 to 9300 document range used by the neighbouring Dms fields.
        /// </summary>
        DmsDeleteUnlinked = 17384,
        DmsLinkZugeordneterMandant = 9201,
        DmsLinkZugeordneteTabelle = 9202,
        DmsLinkZugeordneteId = 9203,
        DmsLinkZugeordGuid = 9204,
        DmsLinkTypInstanz = 9205,
        DmsLinkBemerkung = 9207,
        DmsLinkCadFrameId = 9209,
        DmsLinkCadId = 9210,
        DmsLinkExportiertAm = 9211,
        DmsLinkZeitExportiert = 9212,
        DmsLinkImportiertAm = 9213,
        DmsLinkZeitImportiert = 9214,
        DmsLinkLängengrad = 9215,
        DmsLinkBreitengrad = 9216,
        DmsLinkHöhe = 9217,
        DmsLinkPositionX = 9218,
        DmsLinkPositionY = 9219,
        DmsLinkPositionZ = 9220,
        DmsLinkSeite = 9221,
        DmsLinkSpalte = 9222,
        DmsLinkZeile = 9223,
        DmsLinkVersion = 9224,
        DmsLinkObjectGuid = 9225,
        DmsLinkCadWidth = 9226,
        DmsLinkCadLength = 9227,
        DmsLinkCadRotation = 9228,
        DmsAktionDateiname = 9105,
        DmsAktionPfadBearbeitung = 9106,
        DmsAktionKategorie = 9109,
        DmsAktionBemerkung = 9110,
        DmsAktionAusführender = 9111,
        /// <summary>
        /// Alias of DmsAktionAusführender; both name field 9111.
        /// </summary>
        Worker = 9111,
        DmsVersionNo = 9112,
        DmsHash = 9113,
        DmsGlobalVersionNo = 9114,
        DmsActionPath = 9115,
        DmsComputer = 9116,
        DmsDefaultCheckout = 9030,

        /// <summary>
        /// The only negative member; it is used as the "no field" marker and must not collide with
        /// a real identifier.
        /// </summary>
        NotApplicable = -1,
        PersonalVorname = 2938,
        TransDescr = 11,
        TransStartDate = 138,
        TransStartTime = 148,
        TransEndDate = 139,
        TransEndTime = 140,
        TransDuration = 61,
        TransSeriesFortschBase = 2264,
        TransSeriesFortsch = 74,
        TransSeriesIntervall = 72,
        TransSeriesIntervallArt = 73,
        TransSeriesStartDate = 2261,
        TransSeriesEndDate = 2262,
        TransSeriesGuid = 19999,
        TransSeriesViewInMonth = 2346,
        TransSeriesValidityCorrection = 2263,
        TransSeriesValidDayType = 2259,
        TransSeriesDefString = 2347,
        TransSeriesPlaintextString = 2348,
        TransSeriesCalculationDate = 2349,
        TransSeriesCarryForwardBasedOnExecutionDate = 20601,
        TransSeriesCarryForwardBaseModifiable = 20602,
        /// <summary>
        /// An offset rather than a field; if it is added to a field id, the result stays below
        /// MultiLangOffset only while ids stay under 1000000.
        /// </summary>
        TransLinkOffset = 21000000,
        TransValidityStatus = 3090,
        UniqueId = 999,
        /// <summary>The row's Guid (column G), the same field as UniqueId.</summary>
        Guid = UniqueId,
        /// <summary>Table number of the row's parent, the same field as ParentTableNo.</summary>
        TableNo = ParentTableNo,
        /// <summary>
        /// Shares nothing with UniqueId (999); the parent key is field 1.
        /// </summary>
        ParentUniqueId = 1,
        ParentId = 7,
        ParentTableNo = 4,
        OtransParentGuid = 2156,
        /// <summary>
        /// The Otrans and Ltrans pairs below share values, so each pair names the same stored
        /// field.
        /// </summary>
        LtransParentGuid = 2156,
        OtransParentTableNo = 2155,
        LtransParentTableNo = 2155,
        OtransMandatorId = 5502,
        LtransMandatorId = 5502,
        UtransSortOrder = 2853,
        /// <summary>
        /// Equal to TestStepPosition (2878).
        /// </summary>
        TransSortOrder = 2878,
        OtransGuid = 20000,
        LtransGuid = 20000,
        OtransTableNo = 20001,
        LtransTableNo = 20001,
        ChildTransGuid = 20003,
        RtransGuid = 20003,
        ChildTransTableNo = 20004,
        RtransTableNo = 20004,
        ChildTransParentGuid = 20005,
        RtransParentGuid = 20005,
        ChildTransParentTableNo = 20006,
        RtransParentTableNo = 20006,
        ChildTransMandatorId = 20007,
        RtransMandatorId = 20007,
        OutdoorSign = 2,
        MandatorId = 550,
        VariantId = 7002,
        FlagTemplate = 7901,
        FlagHidden = 7902,
        FlagLocked = 7903,
        FlagDeleted = 7900,
        TransCalendarInvisible = 7905,
        Filter = 4210,
        UserName = 7004,
        PcName = 7005,
        PcUserName = 7006,
        TimeStamp = 7007,
        XparentUniqueId = 7008,
        XparentId = 7009,
        XparentTableNo = 7010,
        XmandatorId = 7011,
        UserLocale = 7012,
        /// <summary>
        /// The speed-up columns are a range from 100000 up to 200000; real field ids inside that
        /// range would be mistaken for speed-up columns.
        /// </summary>
        SpeedUpColumnOffset = 100000,
        SpeedUpColumnMax = 200000,
        TransId = 6,
        /// <summary>Id, name and begin date of a transaction (Bewegung), the same fields as TransId, TransDescr and TransStartDate.</summary>
        PosId = TransId,
        PosListName = TransDescr,
        PosBeginOn = TransStartDate,
        /// <summary>
        /// Equal to TestStepId (5), and ObjCatDescr equals TestStepCatalogDescr and ExamObjCatDescr
        /// (12).
        /// </summary>
        ObjCatId = 5,
        ObjCatDescr = 12,
        /// <summary>Name (descriptor) field of objects and catalogs, the same field as ObjCatDescr.</summary>
        ObjCatName = ObjCatDescr,
        ObjCatMemo = 59,
        ObjCatCosts = 54,
        PrimaryKey = 1000,
        MandatorMandatorId = 549,
        PersonalDefWorld = 840,
        PersonalPassword = 841,
        PersonalDomainUserName = 798,
        PersonalUserType = 795,
        PersonalAccessType = 3012,
        PersonalLogin = 18545,
        PersonalPwChangeDate = 19602,
        ImportSession = 7861,
        TransRestrInstrPers = 719,
        ColorCatalog = 800,
        ColorDefinition = 389,
        HatchCatalog = 801,
        HatchDefinition = 26000,
        HatchWidth = 26001,
        HatchHeight = 26002,
        Symbol = 804,
        DashboardKpiSelectionId = 6631,
        DashboardKpiCronMonth = 6632,
        DashboardKpiCronTag = 6633,
        DashboardKpiCronStunde = 6634,
        DashboardKpiCronMinute = 6635,
        DashboardKpiCronWochentag = 6636,
        DashboardKpiAusfBedingung = 6637,
        DashboardKpiResultValue = 6638,
        DashboardKpiResultRow = 6639,
        DashboardKpiResultCol = 6640,
        DashboardKpiResultRowName = 6641,
        DashboardKpiStatus = 6642,
        DashboardKpiResultColumnName = 6643,
        DashboardKpiRowLimit = 6644,
        DashboardRemarks = 6645,
        DashboardKpiBelongTo = 6646,

        // Validation
        AsUTransCount = 100001, 
        CatKeyNo = 22000,
        ValidationTransFilter = 10517, 

        //project group
        CadDrawingGroupId = 25202,

        // Cad Drawing
        CadDrawingSource = 12217,
        CadDrawingModel = 12266,
        CadDrawingUnits = 17110,
        CadDrawingUnitsScale = 17117,

        /// <summary>
        /// Equal to TestStepHash.
        /// </summary>
        UniqueDataHash = 2881,
        Classification = 3180,
        ObjectTypeTerm = 3020,

        // Test step (test program)
        TestStepId = 5,
        TestStepCatalogDescr = 12,
        TestStepDescr = 11,
        TestStepReference = 223,
        TestStepType = 2896,
        TestStepKenn = 2911,
        TestDevice = 2910,
        TestStepPlanParams = 2898,
        TestStepTestParams = 2883,
        TestStepExamParams = 2903,
        TestStepUnit = 2877,
        TestStepPassed = 2899,
        TestStepExamSerialValues = 2901,
        TestStepExamSerialUnit = 2879,
        TestStepExamValue = 2900,
        TestStepExamSign = 2875,
        TestStepExamUnit = 2876,
        TestStepExamMaxValue = 2905,
        TestStepExamMaxValueSign = 2871,
        TestStepExamMaxValueUnit = 2872,
        TestStepExamMinValue = 2906,
        TestStepExamMinValueSign = 2873,
        TestStepExamMinValueUnit = 2874,
        TestStepComment = 2902,
        TestStepInstruction = 2897,
        TestStepPosition = 2878,
        TestStepHash = 2881,
        TestStepSource = 2912,
        TestStepTemplateFlag = 2884,
        TestStepTemplateParams = 2882,
        StepExclusiveUse = 18647,

        // Exam
        ExamObjType = 23,
        ExamObjCatDescr = 12,
        ExamObjProtectClass = 209,
        ExamObjDepartment = 33,
        ExamObjProtect = 209,
        ExamObjVoltage = 58,
        ExamObjBuildingId = 104,
        ExamObjectEbeneId = 105,
        ExamObjFlaecheId = 107,
        ExamObjectBuildingId = 104,
        ExamObjectCustomerId = 19378,
        ExamObjectPropertyId = 103,
        ExamObjectPlaneId = 105,
        ExamObjectDistributioncabinetId = 118,
        ExamObjectRcdId = 1905,
        ExamObjectCircuitId = 120,
        ExamObjManufacturer = 18,
        ExamObjectRoomId = 106,
        ExamObjectSerialNo = 53,
        ExamTransStartDate = 138,
        ExamTransStartTime = 148,
        ExamTransEndDate = 139,
        ExamTransEndTime = 140,
        ExamDate = 3100,
        ExamTransTestRegulation = 188,
        ExamTransTestPassed = 147,
        ExamTransTestErrors = 187,
        ExamTransTestNorm = 180,
        ExamTransToDo = 208,
        ExamTransComment = 209,
        ExamTransInstruction = 2897,
        ExamTransForeignOwn = 141,
        ExamTransFa = 142,
        ExamTransWorker = 20106,
        Operator = 143,
        ExternalOperator = 20106,
        ExamCostValue = 1378,
        /// <summary>
        /// A five-digit id that is not in the ranges used nearby.
        /// </summary>
        ExamTestDevice = 77777,
        ExamTransDeadlineWorkOrder = 78,

        //Multilanguage
        MultiLangOffset = 1000000 * 1,

        FlagNonActive = 18620,

        BelongTo                        = 11690,

        CalendarFirstDayOfWeek          = 19499,
        CalendarWorkWeekSunday          = 19541,
        CalendarWorkWeekMonday          = 19542,
        CalendarWorkWeekTuesday         = 19543,
        CalendarWorkWeekWednesday       = 19544,
        CalendarWorkWeekThursday        = 19545,
        CalendarWorkWeekFriday          = 19546,
        CalendarWorkWeekSaturday        = 19547,
        CalendarDayDefinitionBusinessDay= 19487,
        CalendarDayDefinitionHoliday    = 19488,
        CalendarDayDefinitionCatalog    = 19489,
        SapId                           = 20134,

        ProtectionClass                 = 20137,
        AppliedPartType                 = 20138,

        ClientCurrency                  = 20372,
        ClientTimeZone                  = 20788,

        CrTimeStamp                     = 20899,
        
        /// <summary>
        /// The trailing comma is allowed, so new members can be appended without editing this line.
        /// </summary>
        Archiving = 966,
        /// <summary>Cost centre field of the personnel table (126): no field id is known, so FieldsFId finds none and callers leave the column out.</summary>
        Costcenter = NotApplicable,
        /// <summary>Profile field of the personnel table (126) for personnel function groups: no field id is known, so FieldsFId finds none and callers leave the column out.</summary>
        W = NotApplicable,
        /// <summary>Date of a series appointment (table 3), the same field as TransStartDate (SetSeriesOf960's series date).</summary>
        Xd_Serientermin = TransStartDate,
        /// <summary>Guid of the series an appointment belongs to, the same field as TransSeriesGuid.</summary>
        _global_Serie = TransSeriesGuid,
        /// <summary>Store field that restricts the storage catalog (table 53) by store, the same field as ArtikelLager.</summary>
        fid_pr_store = ArtikelLager,
        /// <summary>Field naming the container a record is mapped to (its "belongs to"), the same field as AllGehoertZu.</summary>
        mapping_relationship_container = AllGehoertZu,
    }
}
