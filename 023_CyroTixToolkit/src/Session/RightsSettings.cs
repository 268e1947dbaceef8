using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;

namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// The rights of one user session: global, table and field rights, mandators, roles and restriction options.
    /// Created by the registered <see cref="IRightsSettingsFactory"/> and cached per security token.
    /// </summary>
    [Serializable]
    public class RightsSettings
    {
        /// <summary>
        /// Settings per security token id.
        /// </summary>
        private static readonly ConcurrentDictionary<string, RightsSettings> Cache = new ConcurrentDictionary<string, RightsSettings>();

        private readonly HashSet<int> _globalRights;
        private readonly Dictionary<int, TableRights> _tableRights;
        private readonly Dictionary<int, Dictionary<int, FieldRights>> _fieldRights;
        private readonly Dictionary<int, string> _userClientGroupsAssignment;
        private readonly Dictionary<string, ClientGroup> _clientGroups;
        private readonly string[] _roleNames;

        /// <summary>
        /// Creates the settings.
        /// </summary>
        /// <param name="globalRights">numbers of the granted <see cref="GlobalRights"/></param>
        /// <param name="tableRights">rights per table number</param>
        /// <param name="fieldRights">rights per table number and field id</param>
        /// <param name="userClientGroupsAssignment">mandators (id to name) the user may work in</param>
        /// <param name="clientGroups">client groups of the user by id</param>
        /// <param name="roleNames">names of all roles of the user</param>
        /// <param name="restrictionSet">restriction options of the user</param>
        public RightsSettings(HashSet<int> globalRights, Dictionary<int, TableRights> tableRights, Dictionary<int, Dictionary<int, FieldRights>> fieldRights,
            Dictionary<int, string> userClientGroupsAssignment, Dictionary<string, ClientGroup> clientGroups, string[] roleNames, RestrictionSet restrictionSet)
        {
            _globalRights = globalRights ?? new HashSet<int>();
            _tableRights = tableRights ?? new Dictionary<int, TableRights>();
            _fieldRights = fieldRights ?? new Dictionary<int, Dictionary<int, FieldRights>>();
            _userClientGroupsAssignment = userClientGroupsAssignment ?? new Dictionary<int, string>();
            _clientGroups = clientGroups ?? new Dictionary<string, ClientGroup>();
            _roleNames = roleNames ?? new string[0];
            RestrictionSet = restrictionSet;
        }

        /// <summary>
        /// Restriction options of the user.
        /// </summary>
        public RestrictionSet RestrictionSet { get; }

        /// <summary>
        /// Client groups of the user by id.
        /// </summary>
        public IReadOnlyDictionary<string, ClientGroup> ClientGroups => _clientGroups;

        /// <summary>
        /// True for rights administrators (and customizers), who hold every right.
        /// </summary>
        public bool IsRightsAdmin => _globalRights.Contains((int)GlobalRights.Administrator);

        /// <summary>
        /// Settings of the current thread's user.
        /// </summary>
        public static RightsSettings GetRightSettings()
        {
            return GetRightSettings(SecurityToken.FromThread());
        }

        /// <summary>
        /// Settings of the token's user, created once per token by the registered <see cref="IRightsSettingsFactory"/>.
        /// Null without a token.
        /// </summary>
        public static RightsSettings GetRightSettings(SecurityToken securityToken)
        {
            if (securityToken == null)
                return null;

            return Cache.GetOrAdd(securityToken.Id, _ => UnityBase.Resolve<IRightsSettingsFactory>().CreateRightsSettings(securityToken));
        }

        /// <summary>
        /// Drops the cached settings of all tokens.
        /// </summary>
        public static void ClearCache()
        {
            Cache.Clear();
        }

        /// <summary>
        /// Drops the cached settings of one token.
        /// </summary>
        public static void RemoveToken(SecurityToken securityToken)
        {
            if (securityToken != null)
                Cache.TryRemove(securityToken.Id, out _);
        }

        /// <summary>
        /// Whether the user has the role.
        /// </summary>
        public bool CheckRole(string roleName)
        {
            return _roleNames.Contains(roleName);
        }

        /// <summary>
        /// Whether the user holds the global right.
        /// </summary>
        public bool CheckGlobalRight(GlobalRights right)
        {
            return IsRightsAdmin || _globalRights.Contains((int)right);
        }

        /// <summary>
        /// Whether the user holds all the given rights on the table.
        /// </summary>
        public bool CheckTableRight(TableRights right, int tblNo)
        {
            if (IsRightsAdmin)
                return true;

            TableRights granted;
            return _tableRights.TryGetValue(tblNo, out granted) && (granted & right) == right;
        }

        /// <summary>
        /// Whether the user holds the field right. A field without own rights is not restricted.
        /// </summary>
        public bool CheckFieldRight(FieldRights right, int tblNo, int fId)
        {
            if (IsRightsAdmin)
                return true;

            Dictionary<int, FieldRights> fields;
            FieldRights granted;
            if (!_fieldRights.TryGetValue(tblNo, out fields) || !fields.TryGetValue(fId, out granted))
                return true;

            return (granted & right) == right;
        }

        /// <summary>
        /// Whether the user holds all the given rights on the field.
        /// </summary>
        public bool CheckFieldRights(int tblNo, int fId, params FieldRights[] rights)
        {
            return rights.All(r => CheckFieldRight(r, tblNo, fId));
        }

        /// <summary>
        /// Whether the user may work in the mandator.
        /// </summary>
        public bool CheckMandatorRight(int mandatorId)
        {
            return IsRightsAdmin || _userClientGroupsAssignment.ContainsKey(mandatorId);
        }

        /// <summary>
        /// Ids of the (active) mandators assigned to the user.
        /// </summary>
        public List<int> GetMandantorIdList()
        {
            return _userClientGroupsAssignment.Keys.ToList();
        }
    }
}
