/*
 * Defines an immutable unit of work. Each task has a Guid id, an ident, a rule id, an optional
 * error rule id, a retry count, a client number, a description and named arguments. Tasks are
 * built only through CreateTask, which checks the ident, the rule id and the argument types, and
 * caps the retry count. CreateRequeueTask and CreateErrorTask derive follow-up tasks with fresh
 * ids that reuse the same argument dictionary. Priority is the one mutable member; the queue and
 * the serializer set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DBLayer.Traditional.API;

namespace CyroTix.Server.DbLayer.Lib.Task
{
    public sealed class Task
    {
        /// <summary>
        /// IsValidArgument matches values against these types with IsInstanceOfType; null values
        /// are accepted separately.
        /// </summary>
        public static readonly Type[] SupportedArgumentTypes = new[]{typeof(bool), typeof(string), typeof(double), typeof(long), typeof(int), typeof(decimal), typeof(Guid), typeof(DateTime), };
        
        /// <summary>
        /// The dictionary is kept as passed in and handed unchanged to CreateRequeueTask and
        /// CreateErrorTask, so derived tasks share this instance.
        /// </summary>
        private readonly Dictionary<string, object> _arguments;

        private Task(Guid id, string ident, string ruleId, string errorRuleId, int retryCount, int client, string description, Dictionary<string, object> arguments)
        {
            Id = id;
            Ident = ident;
            RuleId = ruleId;
            ErrorRuleId = errorRuleId;
            Client = client;
            Description = description;
            RetryCount = retryCount;
            _arguments = arguments;
        }

        public Guid Id { get; }
        public string Ident { get; }
        public string RuleId { get; }
        public string ErrorRuleId { get; }
        public int RetryCount { get; }
        public int Client { get; }
        public string Description { get; }
        /// <summary>
        /// Serves as the task's key in TaskQueue's sorted dictionary and is written to the priority
        /// column of T_TASK.
        /// </summary>
        internal int Priority { get; set; }

        public string[] ArgumentKeys
        {
            get
            {
                var result = new List<string>();
                foreach (var key in _arguments)
                {
                    result.Add(key.Key);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Builds a snapshot of key/value pairs in the dictionary's enumeration order, read through
        /// GetArgument.
        /// </summary>
        public KeyValuePair<string, object>[] CreateArguments()
        {
            var result = new List<KeyValuePair<string, object>>();
            foreach (var key in ArgumentKeys)
            {
                result.Add(new KeyValuePair<string, object>(key, GetArgument(key)));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns null both for an unknown key and for a key stored with a null value, so the two
        /// cannot be told apart here.
        /// </summary>
        public object GetArgument(string key)
        {
            if (_arguments.TryGetValue(key, out var result)) return result;
            return null;
        }

        public Task CreateRequeueTask()
        {
            // The retry count drops by one without a check: 3 becomes 2, and 0 becomes -1.
            return new Task(Guid.NewGuid(), Ident, RuleId, ErrorRuleId, RetryCount - 1, Client, Description, _arguments);
        }

        public Task CreateErrorTask()
        {
            // The error rule becomes the rule, with no further error rule and zero retries;
            // Priority stays 0 until the task is queued.
            return new Task(Guid.NewGuid(), Ident, ErrorRuleId, null, 0, Client, Description, _arguments);
        }

        /// <summary>
        /// Throws ArgumentException for an empty ident or rule id, or for any argument of an
        /// unsupported type. A null description becomes "". The arguments dictionary must not be
        /// null, because foreach over null throws.
        /// </summary>
        public static Task CreateTask(Guid id, string ident, string ruleId, string errorRuleId, int retryCount, int mandantId, string description, Dictionary<string, object> arguments)
        {
            if (string.IsNullOrEmpty(ident))
                throw new ArgumentException("ident may never be null or empty", "ident");

            if (string.IsNullOrEmpty(ruleId))
                throw new ArgumentException("the ruleId may never be null", "ruleId");

            // Only the upper bound is enforced: 25 becomes 10, while 4 or -2 pass through
            // unchanged.
            retryCount = Math.Min(retryCount, 10);

            foreach (var arg in arguments)
            {
                if (!IsValidArgument(arg.Value))
                    throw new ArgumentException("the argument: " + arg.Key + " has an unsupported type");
            }

            description = description ?? "";

            return new Task(id, ident, ruleId, errorRuleId, retryCount, mandantId, description, arguments);
        }
        
        public static Task CreateTask(string ident, string ruleId, string errorRuleId, int retryCount, int mandantId, string description, Dictionary<string, object> arguments)
        {
            return CreateTask(Guid.NewGuid(), ident, ruleId, errorRuleId, retryCount, mandantId, description, arguments);
        }

        /// <summary>
        /// Null is valid; otherwise the value must be an instance of one of SupportedArgumentTypes.
        /// </summary>
        public static bool IsValidArgument(object o)
        {
            if (o == null)
                return true;

            foreach (var sType in SupportedArgumentTypes)
            {
                if (sType.IsInstanceOfType(o))
                    return true;
            }

            return false;
        }
    }
}
