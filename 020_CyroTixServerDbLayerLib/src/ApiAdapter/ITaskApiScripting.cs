/*
 * Declares the task-queue operations exposed to scripts: queuing a rule for parallel execution,
 * waiting for it and removing it. QueueTask hands back a Guid, and that Guid is the handle
 * WaitForTask and RemoveTask take, so callers must queue first and keep the id. All three members
 * carry the same BrickDefinition (category Modules.Task, client scope, executed on server and
 * client) alongside their ApiFunction metadata.
 */
namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    using System;
    using System.Collections.Generic;

    using BrickSDK1.Attr;
    using ZalroNor.APIDefinition.Attribute;
    using ZalroNor.Context;


    public interface ITaskApiScripting
    {
        /// <summary>
        /// When a script omits them, client defaults to -1, retryCount to 0 and errorRuleId to null
        /// through DefaultContextSource. The arguments parameter is params and must come last. It
        /// passes any number of named key-value pairs on to the rule, for example ("mailTo", "x"),
        /// ("count", 3).
        /// </summary>
        [BrickDefinition(Categories = new[] { "Modules.Task" }, Scope = BrickScope.Client, Side = WebExecutionSide.ServerAndClient)]
        [ApiFunction(DisplayName = "QueueTask", Description = "Queues a task", DescriptionDe = "Fügt einen Task in für die parallele Ausführung ein",
            ReturnDescription = "The task id", ReturnDescriptionDe = "Die Id des Tasks")]
        Guid QueueTask(
            IAppContext context,
            [ArgInfo("ruleId", "identification string of the task", "Identifikationsstring für den Task (z.b. Mail)", "BaseApiDefinition_GetSubScript")] string ruleId,
            [ArgInfo("ident", "identification string of the task", "Identifikationsstring für den Task (z.b. Mail)")] string ident,
            [ArgInfo("mandantId", "the client id", "Mandant in welchem die Regel ausgeführt werden soll", IsOptional = true), DefaultContextSource(typeof(int), -1)] int client,
            [ArgInfo("description", "a description of what the task is meant to do", "Beschreibung des Tasks")] string description,
            [ArgInfo("retrycount", "in case the rule throws an exception how often should the rule rescheduled for a retry (default: 0, max: 10)", "Wie oft die Regeln erneut ausgeführt werden soll falls die Regel eine Exception auslöst", IsOptional = true), DefaultContextSource(typeof(int), 0)] int retryCount,
            [ArgInfo("errorRuleId", "identification string of the task", "Identifikationsstring für den Task (z.b. Mail)", "BaseApiDefinition_GetSubScript", IsOptional = true), DefaultContextSource(typeof(string), null)] string errorRuleId,
            [ArgInfo("arguments", "Optional named argument of rule", "Optionales benanntes Argument, das an die Regel übergeben wird", "BaseApiDefinition_ExecutionArgument", IsOptional = true)] params KeyValuePair<string, object>[] arguments);

        /// <summary>
        /// Per its return description, true means the task finished or could not be found, and
        /// false means the timeout ran out first.
        /// </summary>
        [ApiFunction(DisplayName = "WaitForTask", Description = "Waits for the completion of a task", DescriptionDe = "Wartet bis ein bestimmter Task fertig ist (oder die Timeout Zeit abgelaufen ist)",
            ReturnDescription = "true if the task was completed (or not found), false if the task took longer than the timeout", ReturnDescriptionDe = "true falls der Task abgearbeitet wurde (oder nicht gefunden wurde), false falls die Timeout Zeit erreicht wurde")]
        [BrickDefinition(Categories = new[] { "Modules.Task" }, Scope = BrickScope.Client, Side = WebExecutionSide.ServerAndClient)]
        bool WaitForTask(
            IAppContext context,
            [ArgInfo("taskId", "id of the task", "Id des Task", IsOptional = false)] Guid taskId,
            [ArgInfo("timeout", "the maximum timeout in ms (5 Minutes maximum)", "Timeout des Task in ms (maximal 10 Minuten)", IsOptional = true)] int timeout);

        /// <summary>
        /// taskId has no ArgInfo here, unlike in WaitForTask.
        /// </summary>
        [ApiFunction(DisplayName = "RemoveTask", Description = "Queues a task", DescriptionDe = "Fügt einen Task in für die parallele Ausführung ein", ReturnDescription = "The task id", ReturnDescriptionDe = "Die Id des Tasks")]
        [BrickDefinition(Categories = new[] { "Modules.Task" }, Scope = BrickScope.Client, Side = WebExecutionSide.ServerAndClient)]
        bool RemoveTask(IAppContext context, Guid taskId);
    }
}
