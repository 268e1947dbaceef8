using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using CyroTix.BrickSDK1;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Process.Lib.Language.Impl;

// ReSharper disable InconsistentNaming
namespace CyroTix.Process.UI.API
{
    /// <summary>
    /// Globale UI Funktionalitäten, z.B. Text-Übersetzung.
    /// </summary>
    [APIModule("UiApi", "Toolkit Gui API")]
    public interface IUiApiScripting
    {
        /// <summary>
        /// Liefert einen lokalisierten Text aus der Übersetzungstabelle.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="text">Nummer des Textes und ggf. Text, falls die Nummer nicht existiert in der Übersetzungstabelle</param>
        /// <returns>IText Element</returns>
        [ApiFunction(DisplayName = "TranslateStringOld", Description = "Returns a translated string from the translation database into the UI language")]
        [BrickDefinition(Scope = BrickScope.Always, Side = WebExecutionSide.Both, Categories = new[] { "Application.Localisation" }, IsVisibleInCategoryTree = false)]
        string TranslateStringToLocal(IAppContext env, [ArgInfo("text", "nnnnn#Default Text", "")] string text);

        /// <summary>
        /// Liefert einen lokalisierten Text aus der Übersetzungstabelle mittels ID.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="langId">ID des gewünschten Texts.</param>
        /// <returns>IText Element</returns>
        [ApiFunction(DisplayName = "TranslateIdOld", Description = "Returns a translated string from the translation database into the UI language by a given ID")]
        [BrickDefinition(Scope = BrickScope.Always, Side = WebExecutionSide.Both, Categories = new[] { "Application.Localisation" }, IsVisibleInCategoryTree = false)]
        string TranslateIdToLocal(IAppContext env, [ArgInfo("langId", "Language database id", "")] int langId);

        /// <summary>
        /// Liefert einen lokalisierten Text aus der Übersetzungstabelle in der aktuell zugeordneten Benutzersprache.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="text">Textnummer</param>
        /// <returns>IText Element</returns>
        [ApiFunction(DisplayName = "TranslateString", Description = "Returns the translated string from the translation database into the UI language of the user",
            DescriptionDe = "Liest den Text mit der angegebenen Nummer für die aktuelle UI Sprache des Anwenders aus der Übersetzungstabelle des Systems.",
            ReturnDescription = "Translated string",
            ReturnDescriptionDe = "Text aus der System-Übersetzungstabelle",
            IsCustomLiteral = true, InitFunction = typeof(FunctionCustomLiteral))]
        [BrickDefinition(Control = BrickUiControl.CmdLargeString,
                         Icon = "string",
                         Scope = BrickScope.Always,
                         Side = WebExecutionSide.Both,
                         Categories = new[] { "Application.Localisation" })]
        string TranslatedString(IAppContext env, [ArgInfo("text", "Number#Default Text", "Nummer#OptionalerText")] string text);

        /// <summary>
        /// Liefert einen lokalisierten Text aus einem Paket.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="text">Nummer des Textes und ggf. Text, falls die Nummer nicht existiert in der Übersetzungstabelle</param>
        /// <returns>Der gelesene Text des Pakets, der in der Datenbank für die gegebene Nummer hinterlegt ist.</returns>
        [ApiFunction(DisplayName = "TranslatePackageString", Description = "Returns the translated string (into the ui language of the current user) from the package",
            DescriptionDe = "Liest den Text mit der angegebenen Nummer für die aktuelle Datensprache aus der Übersetzungstabelle des Pakets.",
            ReturnDescription = "Translated string",
            ReturnDescriptionDe = "Text aus der Paket-Übersetzungstabelle",
            IsCustomLiteral = true, InitFunction = typeof(FunctionCustomLiteral))]
        [BrickDefinition(Scope = BrickScope.Always, Icon = "string", IsVisibleInCategoryTree = false, Categories = new[] { "Application.Localisation" },
            Control = BrickUiControl.CmdLargeString, Side = WebExecutionSide.Both)]
        string TranslatePackageString(IAppContext env, [ArgInfo("text", "Number#Default Text", "Nummer#Übersetzung als Kommentar")] string text);

        /// <summary>
        /// Liefert einen lokalisierten Text aus einem Paket.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="text">Nummer des Textes und ggf. Text, falls die Nummer nicht existiert in der Übersetzungstabelle</param>
        /// <returns>Der gelesene Text des Pakets, der in der Datenbank für die gegebene Nummer hinterlegt ist.</returns>
        [ApiFunction(DisplayName = "TranslatePackageStringUi", Description = "Returns the translated string from the package into the UI language of the user",
            DescriptionDe = "Liest den Text mit der angegebenen Nummer für die aktuelle UI Sprache des Anwenders aus der Übersetzungstabelle des Pakets.",
            ReturnDescription = "Translated string",
            ReturnDescriptionDe = "Text aus der Paket-Übersetzungstabelle",
            IsCustomLiteral = true, InitFunction = typeof(FunctionCustomLiteral))]
        [BrickDefinition(Icon = "string", Scope = BrickScope.Always,
            Control = BrickUiControl.CmdTranslatedString, Side = WebExecutionSide.Both, Categories = new[] { "Application.Localisation" })]
        string TranslatePackageStringUi(IAppContext env, [ArgInfo("text", "Number#Default Text", "Nummer#Übersetzung als Kommentar")] string text);

        /// <summary>
        /// Liefert einen lokalisierten Text aus einem Paket.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="text">Nummer des Textes und ggf. Text, falls die Nummer nicht existiert in der Übersetzungstabelle</param>
        /// <returns>Der gelesene Text des Pakets, der in der Datenbank für die gegebene Nummer hinterlegt ist.</returns>
        [ApiFunction(DisplayName = "TranslatePackageStringData", Description = "Returns the translated string (into the data language of the current user) from the package",
            DescriptionDe = "Liest den Text mit der angegebenen Nummer für die aktuelle Datensprache aus der Übersetzungstabelle des Pakets.",
            ReturnDescription = "Translated string",
            ReturnDescriptionDe = "Text aus der Paket-Übersetzungstabelle",
            IsCustomLiteral = true, InitFunction = typeof(FunctionCustomLiteral))]
        [BrickDefinition(Icon = "string", Scope = BrickScope.Always, Side = WebExecutionSide.Both,
            Control = BrickUiControl.CmdLargeString, Categories = new[] { "Application.Localisation" })]
        string TranslatePackageStringData(IAppContext env, [ArgInfo("text", "Number#Default Text", "Nummer#Übersetzung als Kommentar")] string text);

        /// <summary>
        /// Liefert einen lokalisierten Text aus einem gegebenem Paket.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="packageId">ID des gewünschten Pakets.</param>
        /// <param name="text">Nummer des Textes und ggf. Text, falls die Nummer nicht existiert in der Übersetzungstabelle</param>
        /// <param name="locale">locale setting</param>
        /// <returns>Der gelesene Text des Pakets, der in der Datenbank für die gegebene Nummer hinterlegt ist.</returns>
        [ApiFunction(DisplayName = "TranslateDynamicPackageString", Description = "Returns the translated string from the package into the given or the current data language",
            DescriptionDe = "Liest den Text mit der angegebenen Nummer für die angegebene bzw. aktuelle Datensprache aus der Übersetzungstabelle des angegebenen Pakets.",
            ReturnDescription = "Translated string",
            ReturnDescriptionDe = "Text aus der Paket-Übersetzungstabelle")]
        [BrickDefinition(Categories = new[] { "Application.Localisation" }, Scope = BrickScope.Always, Side = WebExecutionSide.Both)]
        string TranslateDynamicPackageString(IAppContext env,
            [ArgInfo("packageId", "Package Id", "")] int packageId,
            [ArgInfo("text", "Number#Default Text", "Nummer#Übersetzung als Kommentar")] string text,
            [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        /// <summary>
        /// Drucke Parameter-Informationen einer aufgerufenen Regel in das Debug Ausgabefenster des Clients.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="executionpath">Auszuführendes Ausdrucksobjekt</param>
        /// <param name="prefix">String zum Prefix.</param>
        /// <param name="parameterName">Name des Parameters, dessen Wert gedruckt werden soll.</param>
        /// <returns>Objekt, welches durch die Automation bestimmt wird.</returns>
        [ApiFunction(DisplayName = "DebugPrintParameters", Description = "Prints rule parameter information to the Debug Output Window of the client",
            DescriptionDe = "Druckt den Wert eines benannten Parameters, der einer Regel beim Aufruf übergeben wurde.",
            ReturnDescription = "Return value of expression.",
            ReturnDescriptionDe = "Rückgabewert des Ausdrucks.")]
        [BrickDefinition(Categories = new[] { "Coding.Debug" }, Scope = BrickScope.Always, Side = WebExecutionSide.Client)]
        object DebugPrintParameters(IAppContext env,
            [ArgInfo("expression", "Any valid expression", "Ausdruck der ausgeführt wird.")] object executionpath,
            [ArgInfo("prefix", "A string to prefix each printed line with", "Zeichnkette, die jeder gedruckten Zeile vorangestellt wird.", IsOptional = true)] string prefix,
            [ArgInfo("parameterName", "Name of a parameter to print", "Name des Parameters, dessen Wert gedruckt werden soll.")] params string[] parameterName);

        /// <summary>
        /// Schreibt eine Nachricht in die Trace Protokolldatei. Im debug mode kann man dieses Protokoll online betrachten.
        /// </summary>
        /// <param name="env">Umgebung nach der die Aktion geschehen soll.</param>
        /// <param name="executiontree">Gibt zurück, was im Baum an erster Stelle steht.</param>
        /// <param name="msg">Nachricht, die in das Trace Protokoll geschrieben wird.</param>
        /// <returns>Ausdruck der im zweiten Argument steht.</returns>
        [ApiFunction(DisplayName = "Trace", Description = "Trace function")]
        [BrickDefinition(Categories = new[] { "Coding.Debug" }, Scope = BrickScope.Always, IsVisibleInCategoryTree = false, Side = WebExecutionSide.Both)]
        object Trace(IAppContext env, [ArgInfo("expression", "The expression to execute", "", IsOptional = true)] object executiontree,
            [ArgInfo("text", "The text to output to trace window", "")] string msg);
    }
}
