/*
 * Builds the merged RightsSettings for one security token. Data-management admins and customizers
 * return at once with only the Administrator global right. Everyone else is looked up in UserPool,
 * and the user's role list is loaded from the rights API if it is not already on the user. Each
 * valid role and its whole sub-role tree are then folded into shared collections: a set of global
 * rights, table rights per table number, and field rights per table and field id. The client id
 * assignments, client groups, restriction options and flattened role names are attached before the
 * settings are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalneVio.Common.Factory;
using ZalneVio.Common.RightContext;
using ZalneVio.Common.Util;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.Session
{
    /// <summary>
    ///     RightsSettingsFactory.
    /// </summary>
    public sealed class RightsSettingsFactory : IRightsSettingsFactory
    {
        /// <summary>
        ///     Create RightsSettings.
        /// </summary>
        public RightsSettings CreateRightsSettings(SecurityToken securityToken)
        {
            // These accumulators are passed by reference to ReadSubRoles, which adds to
            // globalRights, tableRights and fieldRights in place, so rights from every role level
            // end up in the same instances.
            HashSet<int> globalRights = new HashSet<int>();
            Dictionary<int, TableRights> tableRights = new Dictionary<int, TableRights>();
            Dictionary<int, Dictionary<int, FieldRights>> fieldRights = new Dictionary<int, Dictionary<int, FieldRights>>();
            Dictionary<int, string> userClientGroupsAssignment = new Dictionary<int, string>();
            Dictionary<string, ClientGroup> clientGroups = new Dictionary<string, ClientGroup>();


            // In this path the table rights, field rights, client assignments and client groups
            // stay empty, the role-name array is empty and the restriction set is null.
            if (securityToken.IsDataManagementAdmin || securityToken.IsCustomizer)
            {
                globalRights.Add((int)GlobalRights.Administrator);

                // filderung nicht noten, da admin/customizer
                string[] names = { };

                return new RightsSettings(globalRights, tableRights, fieldRights, userClientGroupsAssignment, clientGroups, names, null);
            }

            // The user is keyed by install id plus user id; a missing user is logged and then
            // raised as a plain Exception.
            User user = UserPool.Instance.Get(new UserKey(securityToken.InstallId, securityToken.UserId));
            if (user == null)
            {
                LogWrapper.Write("Error in RightsSettingsFactory.CreateRightsSettings. User can not be found. Login: " + securityToken.UserId, LogCategories.None);
                throw new Exception("Error in RightsSettingsFactory.CreateRightsSettings. User can not be found. Login: " + securityToken.UserId);
            }

            RoleList roleList = user.Roles;

            // The role list is fetched by username only when the user has none, and it is stored
            // back on the user object.
            if (roleList == null)
            {
                roleList = CallableFactory.Call<IRightsApiExtended>().GetRoleListOfUser(securityToken.InstallId, user.Username);
                user.Roles = roleList;
            }
            
            // The second check covers the API call above returning null.
            if (roleList == null)
            {
                LogWrapper.Write("Error in RightsSettingsFactory.CreateRightsSettings. Roles of user can not be found. Login: " + securityToken.UserId, LogCategories.None);
                throw new Exception("Error in RightsSettingsFactory.CreateRightsSettings. Roles of user can not be found. Login: " + securityToken.UserId);
            }

            // The Role.IsValid filter applies only to these top-level roles. Each role's own
            // rights are merged first, then its sub-roles.
            foreach (Role role in roleList.Where(Role.IsValid))
            {
                foreach (RightAdapter right in role.Rights)
                {
                    GlobalRight gblRights = right as GlobalRight;
                    if (gblRights != null)
                    {
                        // A global right granted by several roles ends up in the set only once.
                        foreach (int gblRight in gblRights.GblRightList)
                        {
                            if (!globalRights.Contains(gblRight))
                                globalRights.Add(gblRight);
                        }
                    }

                    TableRight tblRights = right as TableRight;
                    if (tblRights != null)
                    {
                        TableRights allRights;
                        // Rights for the same table are combined with bitwise OR, so a flag
                        // granted by any role stays. For example, if one role grants flag A for
                        // table 5 and another grants flag B, table 5 holds A|B.
                        if (tableRights.TryGetValue(tblRights.TblNo, out allRights))
                            tableRights[tblRights.TblNo] = allRights | tblRights.TblRights;
                        else
                            tableRights.Add(tblRights.TblNo, tblRights.TblRights);
                    }

                    // The setting is read again for every right, and it defaults to false. When it
                    // is off, FieldRight entries are skipped and fieldRights stays empty.
                    if (SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.UseFieldRights", null, false))
                    {
                        FieldRight fldRights = right as FieldRight;
                        if (fldRights != null)
                        {
                            Dictionary<int, FieldRights> rights;
                            if (fieldRights.TryGetValue(fldRights.TblNo, out rights))
                            {
                                FieldRights fields;
                                if (rights.TryGetValue(fldRights.FId, out fields))
                                    rights[fldRights.FId] = fields | fldRights.FieldRights;
                                else
                                    rights.Add(fldRights.FId, fldRights.FieldRights);
                            }
                            else
                                rights = new Dictionary<int, FieldRights> { { fldRights.FId, fldRights.FieldRights } };

                            // When the table already has an entry this reassigns the same inner
                            // dictionary. For a new table it inserts the one-entry dictionary
                            // created above.
                            fieldRights[fldRights.TblNo] = rights;
                        }
                    }
                }

                // The sub-role tree is merged into the same collections using the same OR rules.
                ReadSubRoles(role, tableRights, globalRights, fieldRights);
            }

            // Only Item1 of each tuple is kept, keyed by client id.
            foreach (KeyValuePair<int, Tuple<string, string>> usercl in VfmFactoryPool.Instance.Get(securityToken.InstallId).GetUserClientIdList(securityToken.UserId, null))
            {
                userClientGroupsAssignment[usercl.Key] = usercl.Value.Item1;
            }

            clientGroups = CallableFactory.Call<IRightsApiExtended>().GetAllClientGroupsOfUser();

            // The admin flag passed here comes from the merged global rights, so it is true when
            // any role granted Administrator.
            RestrictionSet restrictionSettings = CallableFactory.Call<IRightsApiExtended>().GetRestrictionOptions(false, false, null, globalRights.Contains((int)GlobalRights.Administrator));

            // The role names come from the flattened role list. If FlatList returns null, an empty
            // array is used.
            string[] roleNames = roleList?.FlatList()?.ToArray() ?? new string[0];
            return new RightsSettings(globalRights, tableRights, fieldRights, userClientGroupsAssignment, clientGroups, roleNames, restrictionSettings);
        }

        /// <summary>
        ///     Reads all sub roles and its rights recursively.
        /// </summary>
        /// <param name="role">Current role</param>
        /// <param name="tableRights">List of table rights</param>
        /// <param name="globalRights">List of global rights</param>
        /// <param name="fieldRights">List of field rights</param>
        private static void ReadSubRoles(Role role, Dictionary<int, TableRights> tableRights, HashSet<int> globalRights, Dictionary<int, Dictionary<int, FieldRights>> fieldRights)
        {
            // Walks the sub-role tree depth-first and applies the same global, table and field
            // merge as CreateRightsSettings, without the IsValid filter. The recursion stops at
            // roles whose SubRoleList is empty.
            foreach (Role subRole in role.SubRoleList)
            {
                foreach (RightAdapter right in subRole.Rights)
                {
                    GlobalRight gblRights = right as GlobalRight;
                    if (gblRights != null)
                    {
                        foreach (int gblRight in gblRights.GblRightList)
                        {
                            if (!globalRights.Contains(gblRight))
                                globalRights.Add(gblRight);
                        }
                    }

                    TableRight tblRights = right as TableRight;
                    if (tblRights != null)
                    {
                        TableRights allRights;
                        if (tableRights.TryGetValue(tblRights.TblNo, out allRights))
                            tableRights[tblRights.TblNo] = allRights | tblRights.TblRights;
                        else
                            tableRights.Add(tblRights.TblNo, tblRights.TblRights);
                    }

                    if (SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.UseFieldRights", null, false))
                    {
                        FieldRight fldRights = right as FieldRight;
                        if (fldRights != null)
                        {
                            Dictionary<int, FieldRights> rights;
                            if (fieldRights.TryGetValue(fldRights.TblNo, out rights))
                            {
                                FieldRights fields;
                                if (rights.TryGetValue(fldRights.FId, out fields))
                                    rights[fldRights.FId] = fields | fldRights.FieldRights;
                                else
                                    rights.Add(fldRights.FId, fldRights.FieldRights);
                            }
                            else
                                rights = new Dictionary<int, FieldRights> { { fldRights.FId, fldRights.FieldRights } };

                            // Same write-back as in CreateRightsSettings: for a table already
                            // present this reassigns the existing inner dictionary, and for a new
                            // table it adds the fresh one.
                            fieldRights[fldRights.TblNo] = rights;
                        }
                    }
                }

                // Sub-sub-roles are merged into the same accumulators before the loop moves on to
                // the next sibling.
                ReadSubRoles(subRole, tableRights, globalRights, fieldRights);
            }
        }
    }
}
