/*
 * Declares the scripting functions that the "VFMAPI" module exposes. Most of them are pickers that
 * return a chosen table number, field id, field type, role, right id, image name, image size,
 * language, sub-rule or argument name. The rest are plain functions: a field-name lookup,
 * image-name completion, language listing and conversion, and two website URL builders. Every
 * method takes an IAppContext first, then its own arguments. Each member carries a BrickDefinition
 * (scope, execution side, optional UI control, category path) and an ApiFunction (display name
 * plus English and German texts), so a new member should supply both attributes in the same shape.
 */
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using CyroTix.BrickSDK1.Attr;
using System;
using CyroTix.Process.Lib.Language.Impl;

namespace CyroTix.UI.Process.API
{
	/// <summary>
	/// The module name "VFMAPI" groups these functions under one API module. Adding or removing a
	/// member changes what implementers must provide and what the attribute metadata lists.
	/// </summary>
	[APIModule("VFMAPI", "ProcessCommand API")]
	public interface IVFMAPIScripting
	{
		/// <summary>
		/// This is a custom-literal picker: InitFunction is FunctionCustomLiteral and
		/// IsCustomLiteral is true. Fourteen members here share that pair, while GetFieldName,
		/// ImageFromPackage, AllLanguages, the two cast functions and the two URL functions do not.
		/// The defno and path parameters carry ArgInfo names in English and German, and the result
		/// is the chosen DefFileNo as an int.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server, Control = BrickUiControl.BreadCrumbControl_CmdTableSelector, Categories = new string[] { "Basics.Def" })]
		[ApiFunction(DisplayName = "DefFileNoPicker", Description = "Returns the selected DefFileNo", DescriptionDe = "Stellt eine Auswahlbox zur Auswahl einer DefFileNo zur Verfügung.", ReturnDescription = "DefFileNo as int", ReturnDescriptionDe = "DefFileNo als Integer Wert", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		int SelectTblNo(IAppContext env,[ArgInfo("defno", "DefFileNo", "DefFileNo")] int defno, [ArgInfo("path", "path", "Pfad")] string path);

		/// <summary>
		/// Its text says the returned FId is common to a field and does not depend on the selected
		/// DefFileNo. So unlike GetFieldName, it takes no table number. Its fId and path parameters
		/// have no ArgInfo attributes.
		/// </summary>
		[BrickDefinition(Control = BrickUiControl.CmdFieldSelector, Scope = BrickScope.Always, Side = WebExecutionSide.Server, Categories = new string[] { "Basics.Def.Field" })]
		[ApiFunction(DisplayName = "FIdPicker", Description = "Returns the common FId of a Field, NOT DEPENDING on the selected DefFileNo.", DescriptionDe = "Stellt ein Auswahlelement zur Auswahl einer FeldId zur Verfügung.", ReturnDescription = "FId as int value", ReturnDescriptionDe = "FId des Feldes, unabhängig von einer DefFileNo.", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		int SelectFId(IAppContext env,  int fId, string path);

		/// <summary>
		/// Control is set explicitly to NotSet, so no dedicated UI control is named here, unlike
		/// most of the other pickers. The field type comes in as a string and goes out as an int.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
	Control = BrickUiControl.NotSet, Categories = new string[] { "Basics.Def.Field" })]
		[ApiFunction(DisplayName = "TypePicker", Description = "Returns the selected FieldType", DescriptionDe = "Stellt ein Auswahlelement zur Auswahl eines Feldtyps zur Verfügung.", ReturnDescription = "Number representing field type", ReturnDescriptionDe = "Feldtyp als Integer Zahl", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		int FieldTypeSelector(IAppContext env, [ArgInfo("type","Type of field","Feldtyp")]string selectedFieldtype);

		/// <summary>
		/// This is a plain function, not a custom literal, with no Control. It needs both the
		/// table's DefFileNo and the field's FId to identify the field whose name it returns.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always, Side = WebExecutionSide.Server, Categories = new string[] { "Basics.Def.Field" })]
		[ApiFunction(DisplayName = "GetFieldName", Description = "Returns the name of a field", DescriptionDe = "Ergibt den Namen des Feldes mit der angegebenen FId auf der Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "Name of field.", ReturnDescriptionDe = "Name des Feldes.")]
		string GetFieldName(IAppContext env, [ArgInfo("defFileNo", "DefFileNo of the field", "DefFileNo der Tabelle")] int defFileNo, [ArgInfo("FId", "Id of the field", "FId des Feldes")] int fId);

		/// <summary>
		/// This has the same signature shape as SelectFId (context, fId, path) and also returns a
		/// common FId. It is limited to drawn fields and uses the breadcrumb drawn-fields control.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always, Side = WebExecutionSide.Server, Control = BrickUiControl.BreadCrumbControl_CmdDrawnFieldsPicker, Categories = new string[] { "Basics.Def.Field" })]
		[ApiFunction(DisplayName = "DrawnFieldPicker", Description = "Returns the common FId of the selected DrawnField", DescriptionDe = "Stellt ein Auswahlelement zur Auswahl einer FeldId eines gezeichneten Feldes zur Verfügung.", ReturnDescription = "FId of drawn field", ReturnDescriptionDe = "FId des gezeichneten Feldes.", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		int SelectDrawnField(IAppContext env,  int fId, string path);

		/// <summary>
		/// This is the only picker in the rights category that returns a string, the role name,
		/// rather than an int id. Its roleName ArgInfo has an empty German text.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
	Control = BrickUiControl.BreadCrumbControl_CmdRoleSelector, Categories = new string[] { "Basics.Rights" })]
		[ApiFunction(DisplayName = "RolePicker", Description = "Role picker", DescriptionDe = "Auswahlfeld zur Auswahl einer Benutzerrolle.", ReturnDescription = "User roll.", ReturnDescriptionDe = "Gewählte Benutzerrolle",InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		string RoleSelector(IAppContext env, [ArgInfo("roleName","Name of the role","")]string roleName, string path);

		/// <summary>
		/// The table right comes in as a string and the result is an int id, per its German return
		/// text. FieldRightPicker and GlobalRightPicker below follow the same string-in, int-out
		/// pattern.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
			Control = BrickUiControl.CmdTableRightPicker, Categories = new string[] { "Basics.Rights" })]
		[ApiFunction(DisplayName = "TableRightPicker", Description = "TableRightPicker - ComboBox to select a TableRight", DescriptionDe = "Auswahlfeld zur Auswahl eines Tabellenrechts.", ReturnDescription = "Tabele right.",ReturnDescriptionDe = "ID des gewählten Tabellenrecht.", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		int TableRightPicker(IAppContext env, string selectedTableRight);

		/// <summary>
		/// Its ApiFunction sets only the display name, English description and the custom-literal
		/// pair. No German or return descriptions are given.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
	Control = BrickUiControl.CmdFieldRightPicker, Categories = new string[] { "Basics.Rights" })]
		[ApiFunction(DisplayName = "FieldRightPicker", Description = "FieldRightPicker - ComboBox to select a Fieldright", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		int FieldRightPicker(IAppContext env, string selectedFieldRight);

		/// <summary>
		/// This is the global counterpart of the table and field right pickers, with its own
		/// CmdGlobalRightPicker control and the same Basics.Rights category.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
			Control = BrickUiControl.CmdGlobalRightPicker, Categories = new string[] { "Basics.Rights" })]
		[ApiFunction(DisplayName = "GlobalRightPicker", Description = "GlobalRightPicker - ComboBox to select a GlobalRight", DescriptionDe = "Auswahlfeld zur Auswahl eines globalen Benutzerrechts. ", ReturnDescription = "Global userright.", ReturnDescriptionDe = "ID des gewählten globalen Benutzerrechts.", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		int GlobalRightPicker(IAppContext env, string selectedGlobalRight);

		/// <summary>
		/// Takes a folder, an image name and a package id, and returns the image name as a string.
		/// ImageCbPicker below takes only the name and package id.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
	Control = BrickUiControl.CmdImageSelector, Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "ImagePicker", Description = "ImageSelector - opens a ImageBrowser to select the name of a image", DescriptionDe = "Auswahldialog zur Auswahl eines Bildes", ReturnDescription = "Name of image", ReturnDescriptionDe = "Vollständiger Name des Bildes", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		string ImageSelector(IAppContext env, string selectedFolder, string imageName, string packageId);

		/// <summary>
		/// This is the only member with Scope Gui; every other member uses Always. It is meant for
		/// custom-button images, per its German description.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Gui,Side=WebExecutionSide.Server,
			Control = BrickUiControl.CmdCbImagePicker, Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "CustomButtonImagePicker", Description = "Opens a ImageBrowser to select the name of a image", DescriptionDe = "Auswahldialog zur Auswahl eines Bildes für einen CustomButton", ReturnDescription = "Name of image", ReturnDescriptionDe = "Vollständiger Name des Bildes", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		string ImageCbPicker(IAppContext env, string imageName, string packageId);

		/// <summary>
		/// This is not a picker, and its Control is NotSet. Given an image name without extension,
		/// its text says the result is the full image name completed with the package that the rule
		/// runs in.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,	
	Control = BrickUiControl.NotSet, Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "ImageFromPackage", Description = "QueryString the correct image name based the package, the rule is executed in", DescriptionDe = "Ergänzt den angegebenen Bildnamen um die Paketinformation.", ReturnDescription = "Full image name", ReturnDescriptionDe = "Vollständiger Bildname")]
		string ImageFromPackage(IAppContext env, [ArgInfo("value", "Image name without extension", "Bildname ohne Endung oder Erweiterung.")]string imageName);

		/// <summary>
		/// Despite the name, its English text says it returns the image folder name. Input and
		/// output are both strings.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
			Control = BrickUiControl.CmdImageSizePicker, Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "ImageSizePicker", Description = "ImageSizePicker - returns the name of the image folder", DescriptionDe = "Auswahldialog zur Auswahl einer Bildgröße.", ReturnDescription = "Image size", ReturnDescriptionDe = "Bildgröße", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		string ImageSizePicker(IAppContext env, string folderName);

		/// <summary>
		/// LHLangs is spelled with global:: because a CyroTix namespace path is also reachable
		/// relative to CyroTix.UI.Process, and a plain name could bind to the wrong one.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
			Control = BrickUiControl.LanguagePicker, Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "LanguagePicker", Description = "LanguagePicker - returns a LHLang language", DescriptionDe = "Gibt eine LHLang Sprache zurück", ReturnDescription = "LHLang", ReturnDescriptionDe = "LHLang", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		global::CyroTix.MultiLang.LHLangs LanguagePicker(IAppContext env, string language);

		/// <summary>
		/// Returns a list of LHLangs values rather than a single pick. It has no Control and no
		/// custom-literal flags.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
			Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "AllLanguages", Description = "AllLanguages - returns all languages we know", DescriptionDe = "Gibt eine Aufzählung aller Sprachwerte zurück", ReturnDescription = "LHLangs list", ReturnDescriptionDe = "LHLangs list")]
		System.Collections.Generic.IList<global::CyroTix.MultiLang.LHLangs> AllLanguages(IAppContext env);

		/// <summary>
		/// This is the string-to-LHLangs direction of the pair with ExplicitCastLanguageToString.
		/// Neither cast sets a Control.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
			Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "ExplicitCastStringToLanguage", Description = "ExplicitCastStringToLanguage - returns a LHLang language from the given string", DescriptionDe = "Gibt eine LHLang Sprache aus dem String zurück", ReturnDescription = "LHLang", ReturnDescriptionDe = "LHLang")]
		global::CyroTix.MultiLang.LHLangs ExplicitCastStringToLanguage(IAppContext env, string language);

		/// <summary>
		/// This is the reverse of ExplicitCastStringToLanguage and takes an LHLangs value. Its
		/// return texts say LHLang although the declared return type is string.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
			Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "ExplicitCastLanguageToString", Description = "ExplicitCastLanguageToString - converts a language to a string", DescriptionDe = "Gibt die Language als String zurueck", ReturnDescription = "LHLang", ReturnDescriptionDe = "LHLang")]
		string ExplicitCastLanguageToString(IAppContext env, global::CyroTix.MultiLang.LHLangs language);



		/// <summary>
		/// Its English text limits the choice to rules in the current rule's category or its
		/// subcategories. The picked rule is returned by name.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
	Control = BrickUiControl.CmdSubRulePicker, Categories = new string[] { "Coding.Literals" })]
		[ApiFunction(DisplayName = "SubRulePicker", Description = "Returns the selected rule. Only rules of the current rule's category or it's sub categories can be chosen.", DescriptionDe = "Zeigt einen Auswahldialog zur Auswahl einer SubRule an", ReturnDescription = "Rule name", ReturnDescriptionDe = "Regelname", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		string SubRulePicker(IAppContext env, [ArgInfo("rulename", "Name", "Name")]string ruleName);
		/// <summary>
		/// This is the only member in the Coding.Structures category. It returns the chosen rule
		/// argument name as a string.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Server,
	Control = BrickUiControl.CmdArgumentPicker, Categories = new string[] { "Coding.Structures" })]
		[ApiFunction(DisplayName = "ArgumentPicker", Description = "Returns the selected rule argument name", DescriptionDe = "Auswahldialog für ArgumentNamen.", ReturnDescription = "ArgumentName as string", ReturnDescriptionDe = "ArgumentName als String", InitFunction = typeof(FunctionCustomLiteral), IsCustomLiteral = true)]
		string ArgumentPicker(IAppContext env, String argumentName);



		/// <summary>
		/// Side is Client for this and WebsiteUrl, and Server for all other members. Per the German
		/// text, the URL stored for the InstallID gets the InstallID and current user added, and
		/// then urlPath is appended.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Client,
	Categories = new string[] { "Application" })]
		[ApiFunction(DisplayName = "WebsiteSessionUrl", Description = "Returns the url of the website", DescriptionDe = "Liest die in der InstallID hinterlegte URL aus und fügt die InstallID und den aktuellen Benutzer hinzu und hängt den übergebenen zusätzlichen Pfad daran an.", ReturnDescription = "Web session URL", ReturnDescriptionDe = "Websession URL.")]
		string WebsiteSessionUrl(IAppContext env, [ArgInfo("urlPath", "Additional path", "Zusätzlicher Pfad")]string urlPath);

		/// <summary>
		/// This is WebsiteSessionUrl without the urlPath argument. Its German text describes the
		/// same InstallID and user additions with nothing appended.
		/// </summary>
		[BrickDefinition(Scope = BrickScope.Always,Side=WebExecutionSide.Client,
	Categories = new string[] { "Application" })]
		[ApiFunction(DisplayName = "WebsiteUrl", Description = "Returns the url of the website", DescriptionDe = "Liest die in der InstallID hinterlegte URL aus und fügt die InstallID und den aktuellen Benutzer hinzu.", ReturnDescription = "URL of website.", ReturnDescriptionDe = "URL der Website.")]
		string WebsiteUrl(IAppContext env);

	}
}
