using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Attr;
using ZalroNor.Context;
using CyroTix.BrickSDK1;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Process.Lib.Language.Impl;
using System.Collections.Generic;

namespace CyroTix.Process.UI.API
{
    /// <summary>
    /// Functions for diagnostics, e.g. measuring the performance of client side rules, throwing exceptions.
    /// </summary>
    [APIModule("DiagnosticsApi", "Api with Diagnostics Functions")]
    public interface IDiagnosticsApiScripting
    {
        /// <summary>
        /// PerformanceLog
        /// </summary>
        /// <param name="env">env</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" }, IsVisibleInCategoryTree = false, ContextUse = ContextUseFlag.None)]
        [ApiFunction(DisplayName = "PerformanceLog", Description = "Returns a placeholder for the filtered record", InitFunction = typeof(FunctionLambdaPlaceHolder))]
        object MeasurePerformancePlaceHolderLog(IAppContext env);

        /// <summary>
        /// Measures the performance of its modificationstack.
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="modificationsTree">Tree of recorded data modifications</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Diagnostics" }, Side = WebExecutionSide.Client)]
        [ApiFunction(DisplayName = "Performance", Description = "returns a named numerical appstatistics value",
            DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = ".")]
        bool MeasurePerformance(IAppContext env, string message, [LambdaArgumentDefinition("DiagnosticsApi_MeasurePerformancePlaceHolderLog", 0, HasParameter = false)] object modificationsTree);

        /// <summary>
        /// Gibt die Statistik zum gegebenen Namen zurück
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="name">Statistic Name</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Diagnostics" }, Side = WebExecutionSide.Client)]
        [ApiFunction(DisplayName = "AppStatisticsLong", Description = "returns a named numerical appstatistics value",
            DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = ".")]
        long AppStatisticsLong(IAppContext env, string name);

        /// <summary>
        /// IsWebClient
        /// </summary>
        /// <param name="env">env</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Web" }, Side = WebExecutionSide.Client)]
        [ApiFunction(DisplayName = "IsWebClient", Description = "Returns true if the rule is executed within the web client.",
            DescriptionDe = "Prüft, ob die aktuelle Regel im Browser ausgeführt wird.",
            ReturnDescription = "true - If WebClient",
            ReturnDescriptionDe = "True, wenn die aktuelle Regel im Browser ausgeführt wird.")]
        bool IsWebClient(IAppContext env);

        /// <summary>
        /// ThrowException
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="msg">msg</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "ThrowException", Description = "Throws an exception with the given message.",
            DescriptionDe = "Löst eine Ausnahme mit der angegebenen Nachricht aus.",
            ReturnDescription = "Exception",
            ReturnDescriptionDe = "Ausnahme")]
        object ThrowException(IAppContext env,
            [ArgInfo("message", "Exception message", "Nachricht, die mit der Ausnahme übergeben wird.")] string msg);

        /// <summary>
        /// ServerSessionCount
        /// </summary>
        /// <param name="env">env</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Diagnostics" }, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "SessionCount", Description = "Returns the number of total users using the LHServer.",
            DescriptionDe = "Ergibt die Anzahl der im Server geöffneten Verbindungen.",
            ReturnDescription = "Server session count.",
            ReturnDescriptionDe = "Anzahl der im Server geöffneten Verbindungen.")]
        int ServerSessionCount(IAppContext env);

        /// <summary>
        /// ServerUserCount
        /// </summary>
        /// <param name="env">env</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Diagnostics" }, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "ChannelCount", Description = "Returns the number of total users using the LHServer.",
            DescriptionDe = "Ergibt die Anzahl der gerade am Server angemeldeten Benutzer. ",
            ReturnDescription = "Server user count.",
            ReturnDescriptionDe = "Anzahl der am Server angemeldeten Benutzer. ")]
        int ServerUserCount(IAppContext env);

        /// <summary>
        /// ServerMemoryUsage
        /// </summary>
        /// <param name="env">env</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Diagnostics" }, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "ServerMemoryUsage", Description = "Returns the amout of used memory by the LHServer.",
            DescriptionDe = "Ergibt den aktuellen Speicherverbrauch des Servers.",
            ReturnDescription = "Server memory usage.",
            ReturnDescriptionDe = "Speicherverbrauch des Servers.")]
        long ServerMemoryUsage(IAppContext env);

        /// <summary>
        /// ServerThreadCount
        /// </summary>
        /// <param name="env">env</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Diagnostics" }, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "ServerThreadCount", Description = "Returns the amout of used memory by the LHServer.",
            DescriptionDe = "Ergibt die Anzahl der im Server ausgeführten Threads.",
            ReturnDescription = "Server threads.",
            ReturnDescriptionDe = "Anzahl der im Server ausgeführten Threads.")]
        int ServerThreadCount(IAppContext env);

        /// <summary>
        /// ServerDebugMessage
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="msg">msg</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Coding.Diagnostics" }, Side = WebExecutionSide.Server)]
        [ApiFunction(DisplayName = "ServerDebugMessage", Description = "Writes a debug message to the server window.",
            DescriptionDe = "Schreibt die angegebene Nachricht in das Serverfenster.",
            ReturnDescription = "The given message.",
            ReturnDescriptionDe = "Die übergebene Nachricht.")]
        string ServerDebugMessage(IAppContext env,
            [ArgInfo("message", "Debug Message", "Debug Nachricht")] string msg);

        /// <summary>
        /// MemoryUsage
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "TestDefaultContextBrick", Description = "")]
        long MemoryUsage(IAppContext env);

        /// <summary>
        /// Break
        /// </summary>
        /// <param name="env">env</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "DebuggerBreakpoint", Description = "When the brick is reached the debugger is opened",
            DescriptionDe = "Setzt einen Breakpoint.",
            ReturnDescription = "Null",
            ReturnDescriptionDe = "Null")]
        object Break(IAppContext env);

        /// <summary>
        /// DebugLogInfo
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="message">message</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "DebugLogInfo", Description = "Prints a infomative message to the Debuggers Output window",
            DescriptionDe = " Schreibt die angegebene Nachricht als Info in das Ausgabefenster.",
            ReturnDescription = "The given message.",
            ReturnDescriptionDe = "Die übergebene Nachricht.")]
        object DebugLogInfo(IAppContext env,
            [ArgInfo("message", "Diagnostic output", "Info-Nachricht")] string message);

        /// <summary>
        /// DebugLogWarning
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="message">message</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "DebugLogWarning", Description = "Prints a warningly message to the Debuggers Output window",
            DescriptionDe = "Schreibt die angegebene Nachricht als Warnung in das Ausgabefenster.",
            ReturnDescription = "The given message.",
            ReturnDescriptionDe = "Die übergebene Nachricht.")]
        object DebugLogWarning(IAppContext env,
            [ArgInfo("message", "Diagnostic output", "Warnungs-Nachricht")] string message);

        /// <summary>
        /// DebugLogError
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="message">message</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "DebugLogError", Description = "Prints a errornous message to the Debuggers Output window",
            DescriptionDe = "Schreibt die angegebene Nachricht als Fehler in das Ausgabefenster.",
            ReturnDescription = "The given message.",
            ReturnDescriptionDe = "Die übergebene Nachricht.")]
        object DebugLogError(IAppContext env,
            [ArgInfo("message", "Diagnostic output", "Fehler-Nachricht")] string message);

        /// <summary>
        /// LogInfo
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="message">message</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "LogInfo", Description = "Prints an info message to the Log System",
            DescriptionDe = "Schreibt die angegebene Nachricht als Info in das Log-System.",
            ReturnDescription = "The given message.",
            ReturnDescriptionDe = "Die übergebene Nachricht.")]
        object LogInfo(IAppContext env,
            [ArgInfo("message", "Diagnostic output", "Info-Nachricht.")] string message);

        /// <summary>
        /// LogWarning
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="message">message</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "LogWarning", Description = "Prints a warning message to the Log System",
            DescriptionDe = "Schreibt die angegebene Nachricht als Warnung in das Log-System.",
            ReturnDescription = "The given message.",
            ReturnDescriptionDe = "Die übergebene Nachricht.")]
        object LogWarning(IAppContext env,
            [ArgInfo("message", "Diagnostic output", "Warnungs-Nachricht.")] string message);

        /// <summary>
        /// LogError
        /// </summary>
        /// <param name="env">env</param>
        /// <param name="message">message</param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "LogError", Description = "Prints an error message to the Log System",
            DescriptionDe = "Schreibt die angegebene Nachricht als Fehler in das Log-System.",
            ReturnDescription = "The given message.",
            ReturnDescriptionDe = "Die übergebene Nachricht.")]
        object LogError(IAppContext env,
            [ArgInfo("message", "Diagnostic output", "Fehler-Nachricht.")] string message);

        /// <summary>
        /// IsOnServer
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "IsOnServer", Description = "Returns true, if containing rule is running on server",
            DescriptionDe = "Ergibt true, wenn die beinhaltende Regel auf dem lanrono Server ausgeführt wird",
            ReturnDescription = "true, if containing rule is running on server",
            ReturnDescriptionDe = "true, wenn die beinhaltende Regel auf dem lanrono Server ausgeführt wird")]
        bool IsOnServer(IAppContext env);

        /// <summary>
        /// List all client triggers.
        /// </summary>
        /// <param name="env"></param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "TriggerList", Description = "Returns true, if containing rule is running on server",
            DescriptionDe = "Ergibt true, wenn die beinhaltende Regel auf dem lanrono Server ausgeführt wird",
            ReturnDescription = "true, if containing rule is running on server",
            ReturnDescriptionDe = "true, wenn die beinhaltende Regel auf dem lanrono Server ausgeführt wird")]
        IList<string> TriggerList(IAppContext env);

        /// <summary>
        /// Checks whether a rule is a client trigger.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="rule"></param>
        /// <returns></returns>
        [BrickDefinition(Side = WebExecutionSide.Both, Categories = new[] { "Coding.Diagnostics" })]
        [ApiFunction(DisplayName = "IsClientTrigger", Description = "Returns true, if containing rule is running on server",
            DescriptionDe = "Ergibt true, wenn die beinhaltende Regel auf dem lanrono Server ausgeführt wird",
            ReturnDescription = "true, if containing rule is running on server",
            ReturnDescriptionDe = "true, wenn die beinhaltende Regel auf dem lanrono Server ausgeführt wird")]
        bool IsClientTrigger(IAppContext env, string rule);

    }
}
