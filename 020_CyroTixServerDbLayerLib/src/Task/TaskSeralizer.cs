/*
 * Converts tasks to and from T_TASK rows. FromRow reads columns by name and turns the ARG JSON
 * object into argument values through JsonApi. It then rebuilds the task through Task.CreateTask,
 * so the usual checks apply, and restores Priority. ToStatement goes the other way: it builds a
 * parameterised INSERT whose arg column holds each argument's serialized JSON under its key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.Db.Connectionlib.SQL;
using Newtonsoft.Json.Linq;

namespace CyroTix.Server.DbLayer.Lib.Task
{
    public static class TaskSeralizer
    {
        public static Task FromRow(DataRow row)
        {
            var columnguidnr = row.Table.Columns["ID"];
            var columnidentnr = row.Table.Columns["IDENT"];
            var columnRuleIdentnr = row.Table.Columns["RULEID"];
            var columnErrorRuleIdentnr = row.Table.Columns["ERRORRULEID"];
            var columnDescriptionnr = row.Table.Columns["DESCRIPTION"];
            var columnArgnr = row.Table.Columns["ARG"];
            var columnClientnr = row.Table.Columns["CLIENT"];
            var columnPriorityNr = row.Table.Columns["PRIORITY"];
            var columnRetryCountNr = row.Table.Columns["RETRYCOUNT"];

            // These columns are cast directly, so DBNull in ID, CLIENT, DESCRIPTION, PRIORITY,
            // RETRYCOUNT or ARG throws InvalidCastException; only the ident and rule id columns
            // map DBNull to null.
            var id = (Guid)row[columnguidnr];
            var client = (int)row[columnClientnr];
            // A DBNull ident or rule id becomes null here, and CreateTask then rejects it with
            // ArgumentException.
            var ident = (string)(row[columnidentnr] is DBNull ? null : row[columnidentnr]);
            var ruleId = (string)(row[columnRuleIdentnr] is DBNull ? null : row[columnRuleIdentnr]);
            var errorRuleId = (string)(row[columnErrorRuleIdentnr] is DBNull ? null : row[columnErrorRuleIdentnr]);
            var description = (string)row[columnDescriptionnr];
            var priority = (int)row[columnPriorityNr];
            var retryCount = (int)row[columnRetryCountNr];

            var argStr = (string)row[columnArgnr];

            var dict = new Dictionary<string, object>();
            // A null or empty ARG gives a task without arguments.
            var jObj = string.IsNullOrEmpty(argStr) ? new JObject() : JObject.Parse(argStr);
            foreach (var pair in jObj)
            {
                // The cast requires every property of the ARG object to be a JSON object itself.
                var val = JsonApi.Instance.DeserializeFromJson(null, (JObject) pair.Value);
                dict[pair.Key] = val;
            }

            // Going through CreateTask means a stored retry count above 10 is capped on load, and
            // unsupported argument types throw.
            var task = Task.CreateTask(
                id, 
                ident, 
                ruleId, 
                errorRuleId, 
                retryCount, 
                client, 
                description, 
                dict);

            // CreateTask has no priority parameter, so the stored value is set afterwards;
            // TaskQueue uses it as the in-memory key.
            task.Priority = priority;

            return task;
        }

        public static Statement ToStatement(Task task)
        {
            var jsonArgs = new JObject();
            
            foreach (var key in task.ArgumentKeys)
            {
                var arg = task.GetArgument(key);
                // Each argument is serialized on its own and stored under its key, the shape
                // FromRow reads back.
                var jarg = JsonApi.Instance.SerializeToJson(null, arg);
                jsonArgs.Add(key, jarg);
            }

            const string t_TASK_CREATE_STATEMENT = 
                "INSERT INTO T_TASK(" +
                "id, " +
                "ident, " +
                "priority, " +
                "client, " +
                "ruleid, " +
                "errorruleid, " +
                "retrycount, " +
                "description, " +
                "arg" +
                ") " +
                "VALUES(" +
                "@id, " +
                "@ident, " +
                "@priority, " +
                "@client, " +
                "@ruleid, " +
                "@errorruleid, " +
                "@retrycount, " +
                "@description, " +
                "@arg" +
                ")";

            // Names match the @ placeholders, so entry order does not matter; priority is the key
            // Queue assigned.
            var statementArgs = new Dictionary<string, object>
            {
                {"id", task.Id},
                {"ident", task.Ident},
                {"ruleid", task.RuleId},
                {"priority", task.Priority},
                {"client", task.Client},
                {"description", task.Description},
                {"errorruleid", task.ErrorRuleId},
                {"retrycount", task.RetryCount},
                {"arg", jsonArgs.ToString(Newtonsoft.Json.Formatting.None)},
            };
            return new Statement(t_TASK_CREATE_STATEMENT, statementArgs);
        }
    }
}
