using System;

namespace ZalroNor.Attr
{
    /// <summary>
    /// brick control type
    /// </summary>
    public enum BrickUiControl
    {
        /// <summary>
        /// not set
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// standard type command functions
        /// Syntax: TypeName/Function;
        /// </summary>                  
        CmdAPIFunction,
        /// <summary>
        /// custom tuple get/set functions
        /// Syntax: $TupleElementName;
        /// </summary>       
        CmdCustomTupleGetSet,
        /// <summary>
        /// create custom tuple
        /// syntax:#(expr1 expr2 …);
        /// </summary>              
        CmdCustomTuple,
        /// <summary>
        /// placeholder
        /// syntax: $?[ExprName];
        /// </summary>           
        CmdPlaceHolder,
        /// <summary>
        /// Html editor
        /// Syntax: str:%($0=#($1));
        /// </summary>        
        CmdHtmlEditor,
        /// <summary>
        /// Erb marco editor
        /// syntax: str:%($0=#($1));
        /// </summary>         
        CmdErbEditor,
        /// <summary>
        /// Xml editor
        /// syntax: str:%($0=#($1));
        /// </summary>         
        CmdXmlEditor,
        /// <summary>
        /// CSS editor
        /// syntax: str:%($0=#($1));
        /// </summary>          
        CmdCssEditor,
        /// <summary>
        /// Field path selections button
        /// </summary>             
        CmdFieldSelector,
        /// <summary>
        /// Table path selections buton
        /// </summary>            
        CmdTableRightPicker,
        /// <summary>
        /// Field path selections button
        /// </summary>            
        CmdFieldRightPicker,
        /// <summary>
        /// User selections button
        /// </summary>            
        CmdGlobalRightPicker,
        /// <summary>
        /// Opp feature selections button
        /// </summary>           
        CmdOppFeaturePicker,
        /// <summary>
        /// Subrule selections button
        /// </summary>             
        CmdSubRulePicker,
        /// <summary>
        /// Resource selections button
        /// </summary>            
        CmdResourceSelector,
        /// <summary>
        /// literal custom description customRootName="customTargetDir"
        /// </summary>       
        CustomLiteralFolder,
        /// <summary>
        /// literal custom description customRootName="customResourceFile"
        /// </summary>      
        CustomLiteralFile,
        /// <summary>
        /// argument Picker
        /// </summary>              
        CmdArgumentPicker,
        /// <summary>
        /// Header Position Picker
        /// </summary>      
        HeaderPositionPicker,
        /// <summary>
        /// output type picker
        /// </summary>        
        BreadCrumbControl_OutputPicker,
        /// <summary>
        /// CmdEnumPicker type control
        /// </summary>                
        BreadCrumbControl_CmdEnumPicker_TriggerClickTypes,
        /// <summary>
        /// CmdEnumPicker type control
        /// </summary>                
        BreadCrumbControl_CmdEnumPicker_TriggerModifierTypes,
        /// <summary>
        /// Cmd Format String type control
        /// </summary>          
        BreadCrumbControl_CmdFormatFunctionPicker,
        /// <summary>
        /// list type control
        /// </summary>                    
        BreadCrumbControl_ListPicker,
        /// <summary>
        /// picks a package
        /// </summary>              
        BreadCrumbControl_CmdPackagePicker,
        /// <summary>
        /// CmdEnumPicker type control
        /// </summary>            
        BreadCrumbControl_CmdEnumPicker_WindowPosition,
        /// <summary>
        /// table selector
        /// </summary>             
        BreadCrumbControl_CmdTableSelector,
        /// <summary>
        /// barcode picker
        /// </summary>             
        BreadCrumbControl_CmdEnumPicker_BarcodeTypes,
        /// <summary>
        /// barcode height picker
        /// </summary>      
        BreadCrumbControl_CmdEnumPicker_BarcodeHeight,
        /// <summary>
        /// print output picker
        /// </summary>        
        BreadCrumbControl_PrintOutputPicker,
        /// <summary>
        /// static selection of the export filename
        /// </summary> 
        BreadCrumbControl_PrintExportFileNamePicker,
        /// <summary>
        /// printer selection
        /// </summary>          
        BreadCrumbControl_PrinterNamePicker,
        /// <summary>
        /// print form picker
        /// </summary>          
        BreadCrumbControl_PrintFormPicker,
        /// <summary>
        /// print list form picker
        /// </summary>           
        BreadCrumbControl_PrintListFormPicker,
        /// <summary>
        /// multisettings title position
        /// </summary> 
        BreadCrumbControl_CmdEnumPicker_MultiSettings_LegendPositions,
        /// <summary>
        /// multisettings timeranges
        /// </summary>
        BreadCrumbControl_CmdEnumPicker_MultiSettings_TimeRanges,
        /// <summary>
        /// type of the series data
        /// </summary> 
        BreadCrumbControl_CmdEnumPicker_MultiSettings_SeriesTypes,
        /// <summary>
        /// charts series mode
        /// </summary>     
        BreadCrumbControl_CmdEnumPicker_SeriesMode,
        /// <summary>
        /// charts labeling mode
        /// </summary>        
        BreadCrumbControl_CmdEnumPicker_LabelMode,
        /// <summary>
        /// configure the target of a webviewer or htmleditor
        /// </summary>  
        BreadCrumbControl_WebPagePicker,
        /// <summary>
        /// selector which data the Plug function will import
        /// </summary>
        BreadCrumbControl_CmdEnumPicker_ImportSection,
        /// <summary>
        /// selector for a field of the output type setting to manipulate
        /// </summary>
        BreadCrumbControl_CmdImportSettingPropertyPicker,
        /// <summary>
        /// selector for the datepicker update strategy
        /// </summary>  
        BreadCrumbControl_CmdEnumPicker_FixedDatesUpdateOptions,
        /// <summary>
        /// tif settings selector for templatedownload
        /// </summary>       
        BreadCrumbControl_CmdTifSettingsSelector,
        /// <summary>
        /// Selection of a unique field, e.g Values.CounterUniqueFId
        /// </summary>       
        BreadCrumbControl_CmdUniqueFIdPicker,
        /// <summary>
        /// Selection of a fkenn, e.g K_FK_Version, Values.K_FK_Version2,...
        /// </summary>          
        BreadCrumbControl_CmdFKennSelector,
        /// <summary>
        /// Selection of a field shown on print
        /// </summary>         
        BreadCrumbControl_CmdDrawnFieldsPicker,
        /// <summary>
        /// Selection of a role
        /// </summary>            
        BreadCrumbControl_CmdRoleSelector,
        /// <summary>
        /// selection of agrregate function (sum,min,max)
        /// </summary> 
        BreadCrumbControl_CmdAggregateFunctionPicker,
        /// <summary>
        /// export type picker
        /// </summary>        
        BreadCrumbControl_ExportPicker,
        /// <summary>
        /// OutputTypeExportSettingsBase settings
        /// </summary>
        BreadCrumbControl_CmdOutputTypeSettingPropertyPicker_OutputTypeExportSettingsBase,
        /// <summary>
        /// selection of multifunctions (used in selectionscenters)
        /// </summary>
        BreadCrumbControl_CmdMultiFunctionPicker,
        /// <summary>
        /// outputtype settings picker
        /// </summary>        
        BreadCrumbControl_CmdOutputTypePicker,
        /// <summary>
        /// outputtype settings selector
        /// </summary> 
        BreadCrumbControl_CmdOutputTypeSettingPropertyPicker_OutputTypeSettings,
        /// <summary>
        /// selection of view mode for calendar and map
        /// </summary>
        BreadCrumbControl_CmdViewModePicker,
        /// <summary>
        /// refresh interval picker
        /// </summary>  
        BreadCrumbControl_CmdRefreshIntervalPicker,
        /// <summary>
        /// selection for the incREFby2 enum to allow inc the numberbox by 2 instead of 1
        /// </summary>          
        BreadCrumbControl_CmdEnumPicker_SelectionSection,
        /// <summary>
        /// selection for the client selector options #W001_1073
        /// </summary>        
        BreadCrumbControl_CmdEnumPicker_ClientSelectorOption,
        /// <summary>
        /// filtering of select box items
        /// </summary>  
        BreadCrumbControl_FilterPicker,
        /// <summary>
        /// used to select sorting direction for select queries
        /// </summary>
        BreadCrumbControl_CmdSortDirectionPicker,
        /// <summary>
        /// used to select chart axis for charts
        /// </summary>       
        BreadCrumbControl_CmdChartAxisPicker,
        /// <summary>
        /// select config of a outputTarget in detail load
        /// </summary>
        BreadCrumbControl_CmdOutputTargetPicker,
        /// <summary>
        /// select source of a tokenbox in selection centers
        /// </summary>
        BreadCrumbControl_CmdEnumPickerExtended_TokenSource,
        /// <summary>
        /// select element in current context (like select queries, or outputpicker). In BQDatasetSelector only
        /// </summary>
        BreadCrumbControl_SelectionPicker,
        /// <summary>
        /// From here on every member takes its number from its position, one more than the member
        /// before it. Inserting, removing or reordering a member shifts the value of every member
        /// after it, which breaks anything that stored or sent the old number.
        /// </summary>
        CmdAuthenticationResultPicker,
        /// <summary>
        /// This member and the two after it have no doc comment, but they are numbered by position
        /// like every other member.
        /// </summary>
        CmdImageSelector,
        CmdCbImagePicker,
        CmdImageSizePicker,
        /// <summary>
        /// start execution logic in eval graph
        /// </summary>
        CmdStart,
        /// <summary>
        /// value literal decimal
        /// </summary> 
        CmdDecimal,
        /// <summary>
        /// value literal true
        /// </summary>  
        CmdTrue,
        /// <summary>
        /// value literal false
        /// </summary> 
        CmdFalse,
        /// <summary>
        /// value literal double
        /// </summary> 
        CmdDouble,
        /// <summary>
        /// value literal string
        /// </summary>
        CmdString,
        /// <summary>
        /// value literal int
        /// </summary>      
        CmdInteger,
        /// <summary>
        /// value literal long
        /// </summary> 
        CmdLong,
        /// <summary>
        /// value literal large string
        /// </summary>
        CmdLargeString,
        /// <summary>
        /// value literal escape string
        /// </summary>
        CmdEscapeString,
        /// <summary>
        /// value literal static guid
        /// </summary> 
        CmdStaticGuid,
        /// <summary>
        /// value literal date
        /// </summary> 
        CmdDate,
        /// <summary>
        /// value literal time
        /// </summary> 
        CmdTime,
        /// <summary>
        /// picker for literal rule
        /// </summary> 
        CmdRulePicker,
        /// <summary>
        /// startnode for eval graph
        /// </summary>     
        CmdIf,
        /// <summary>
        /// let node in eval graph
        /// </summary>  
        CmdLet,
        /// <summary>
        /// EmptyDictionary literal in eval graph
        /// </summary>
        CmdEmptyDictionary,
        /// <summary>
        /// This member is numbered by position, so moving it changes its own value and the values
        /// of all later members.
        /// </summary>
        CmdDisable,
        /// <summary>
        /// eval graph startnode for subrules
        /// </summary>
        CmdStartArgument,
        /// <summary>
        /// These four members follow each other in sequence, so a new member belongs at the end of
        /// the enum and not between them.
        /// </summary>
        CmdPlug,
        CmdForcedCast,
        CmdIsAssignable,
        CmdColor,
        /// <summary>
        /// translated string placeholder
        /// </summary>
        CmdTranslatedString,
        /// <summary>
        /// This group is also numbered by position, so keep its order.
        /// </summary>
        CmdEmptyList,
        CmdIsType,
        CmdTranslateUiString,
        CmdRegion,
        /// <summary>
        /// Eval Graph switch-case value controll
        /// </summary>
        CmdSwitch,
        /// <summary>
        /// Eval Graph sequence execution
        /// </summary>
        CmdSequence,
        /// <summary>
        /// New members go after FeaturePicker so that existing values stay the same.
        /// </summary>
        CmdCalendarViewMode,
        CustomLiteralImportSchema,
        LanguagePicker,
        FeaturePicker,

        // Names the API definitions use for the controls above.
        None = NotSet,
        FunctionBlock = CmdAPIFunction,
        Start = CmdStart,
        TableRightPicker = CmdTableRightPicker,
        FieldRightPicker = CmdFieldRightPicker,
        GlobalRightPicker = CmdGlobalRightPicker,
        SubRuleSelector = CmdSubRulePicker,
        ArgumentNameSelector = CmdArgumentPicker,
        ImageSelector = CmdImageSelector,
        ImageSizePicker = CmdImageSizePicker,
        CustomButtonImageSelector = CmdCbImagePicker,
        RolePicker = BreadCrumbControl_CmdRoleSelector,
        DrawnFieldIdPicker = BreadCrumbControl_CmdDrawnFieldsPicker,
        FieldIdPicker = BreadCrumbControl_CmdUniqueFIdPicker,
        FieldTypeSelector = BreadCrumbControl_CmdFKennSelector,
        CmbDefFileNo = BreadCrumbControl_CmdTableSelector,
        FlyOutBrowserWindowWebPagePicker = BreadCrumbControl_WebPagePicker,
        FlyOutSelectionPicker = BreadCrumbControl_SelectionPicker,
        Output = BreadCrumbControl_OutputPicker,
        LiteralTextEditor = CmdLargeString,

        // Controls without an equivalent above.
        ACTIONSTEP = FeaturePicker + 1,
        Argument,
        Reference,
        Hidden,
        LiteralTextSelector,
        EnumComboBox,
        EnumPicker,
        EnumPickerDialog,
    };
}
