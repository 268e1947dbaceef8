/*
 * Caches one DataTable of component-role assignments per installation and filters it in memory.
 * Each cached row carries the name of the first listed component table whose key column holds the
 * row's component id. When that table is loaded, every user with the Administrator global right
 * also gets extra rows for non-standard free SQL rules that have no assignment of their own, with
 * the user's Guid as ROLEID. CreateAvailabilityDataList turns the rows for the thread's
 * installation into AvailabilityData objects and can keep only those that
 * CheckAvailabilityLevelForUser accepts. ClearCache drops an installation's table and the cached
 * LoadAvailabilities results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalneVio.Common.Formula.Helpers;
using ZalneVio.Common.RightContext;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.ComponentRole
{
    public static class ComponentRoleTableCache
    {
        public const string ColumnComponentId = "COMPONENTID";
        public const string ColumnRoleId = "ROLEID";
        public const string ComponentRoleTableName = "T_COMPONENT_ROLE";
        public const string ColumnId = "G";
        private const string ColumnComponentTablename = "COMPONENTTABLENAME";

        /// <summary>
        /// Maps each component table to the key column compared with COMPONENTID. The same list
        /// validates tableName in GetDataRows and builds the CASE expression, so adding a table
        /// here covers both.
        /// </summary>
        private static readonly IDictionary<string, string> ComponentTables = new Dictionary<string, string>
        {
            {"T_SELECTION", "G"},
            {"T_SELECTION_FIELDSET", "G"},
            {"T_SELECTION_FILTERSET", "G"},
            {"T_SELECTION_OUTPUTSET", "G"},
            {"T_SELECTION_COMBI", "G"},
            {"T_SELECTION_COMBI_SEL", "G"},
            {"T_SELECTION_FREESQL", "G"},
            {"T_SELECTION_FREESQL_RULES", "G"},
            {"T_SELECTION_EXPORT", "G"},
            {"T_IMPORT_OPTION", "ID"},
            {"T_IMPORT_SCHEMA", "ID"},
            {"T_IMPORT_SETTING", "ID"},
            {"T_DASHBOARD_LAYOUT", "DASHKEY"},
            {"T_PRINTOPTIONS", "G"}
        };

        /// <summary>
        /// One table per installId, kept until ClearCache removes it.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, DataTable> CacheDict =
            new ThreadSafeDictionary<string, DataTable>();

        public static void ClearCache(string installId)
        {
            // The next GetDataRows for this installId runs the full query again.
            CacheDict.Remove(installId);
            CallableFactory.ClearCache(typeof (IRightsApiExtended), "LoadAvailabilities", true);
        }

        public static DataRow[] GetDataRows(string installId, string tableName, Guid componentId)
        {
            // Worked case: a component id X plus tableName "T_SELECTION" gives "COMPONENTID = 'X'
            // AND COMPONENTTABLENAME = 'T_SELECTION'". Guid.Empty plus an empty name leaves the
            // filter empty.
            var filterClause = "";
            if (componentId != Guid.Empty)
                filterClause = string.Format("{0} = '{1}'", ColumnComponentId, componentId);

            if (!string.IsNullOrEmpty(tableName))
            {
                // The lookup uses the upper-cased name, so "t_selection" passes this check. The
                // filter below still uses the name as given.
                if (!ComponentTables.ContainsKey(tableName.ToUpper()))
                    throw new ArgumentException(tableName + " is unkown in GetColumnComponentTablenameExpression!");
                filterClause = string.IsNullOrEmpty(filterClause)
                    ? "COMPONENTTABLENAME = '" + tableName + "'"
                    : filterClause + " AND COMPONENTTABLENAME = '" + tableName + "'";
            }

            // The lambda builds the table stored under installId, so the query and the
            // administrator lookup below run only when that table is built.
            var dataTable = CacheDict.TryGetValueOrCreate(installId, () =>
            {
                var sql = "SELECT T_COMPONENT_ROLE.G, T_COMPONENT_ROLE.ROLEID, T_COMPONENT_ROLE.COMPONENTID, " +
                          GetColumnComponentTablenameExpression() + " AS COMPONENTTABLENAME FROM T_COMPONENT_ROLE";
                // A component found in no listed table gets NULL from the CASE. This outer filter
                // drops such rows.
                sql = "SELECT * FROM (" + sql + ") AS T WHERE T.COMPONENTTABLENAME IS NOT NULL";
                //Die Record-Formeln den Administratoren ebenfalls anzeigen
                foreach (var userLogin in CallableFactory.Call<IRightsApiExtended>()
                    .GetUsersWithGlobalRight(GlobalRights.Administrator))
                {
                    // Appended once per administrator. Each UNION adds one row per non-standard
                    // rule with a fresh NEWID() as G and that administrator's Guid as ROLEID.
                    sql = string.Format(
                        "{0} UNION SELECT NEWID() AS G, '{1}' AS ROLEID, T_SELECTION_FREESQL_RULES.G AS COMPONENTID, 'T_SELECTION_FREESQL_RULES' AS COMPONENTTABLENAME FROM T_SELECTION_FREESQL_RULES WHERE ISSTANDARD = 0",
                        sql, userLogin);
                    //Records, die bereits auf Recordebene zugewiesen wurden sollen nicht zweimal angezeigt werden
                    sql +=
                        " AND (SELECT COUNT(T_COMPONENT_ROLE.G) FROM T_COMPONENT_ROLE WHERE T_COMPONENT_ROLE.COMPONENTID = T_SELECTION_FREESQL_RULES.G) = 0";
                }
                using (
                    var availabilityRecordSet =
                        DbConnectionPool.Pool(installId).ExecuteQuery<DataSetRecordSet>(
                            new Statement(sql),
                            true))
                {
                    return ((DataSet) availabilityRecordSet).Tables[0];
                }
            });

            // An empty filter returns every cached row.
            return dataTable.Select(filterClause);
        }

        /// <summary>
        /// Builds "CASE WHEN (SELECT COUNT(key) FROM table WHERE key =
        /// T_COMPONENT_ROLE.COMPONENTID) &gt; 0 THEN 'table' ... END" in dictionary enumeration
        /// order. SQL picks the first matching WHEN, so if an id exists in two tables, the earlier
        /// entry wins.
        /// </summary>
        private static string GetColumnComponentTablenameExpression()
        {
            var expression = "CASE ";

            foreach (var entry in ComponentTables)
            {
                expression += "WHEN (SELECT COUNT(" + entry.Value + ") FROM " + entry.Key + " WHERE " + entry.Value +
                              " = T_COMPONENT_ROLE.COMPONENTID) > 0 THEN '" + entry.Key + "' ";
            }

            expression += "END";

            return expression;
        }

        public static List<AvailabilityData> CreateAvailabilityDataList(bool checkavailabilities = false,
            PersonnelFunction personnelFunction = null, GlobalRights rightEditAll = GlobalRights.None)
        {
            // An empty table name and Guid.Empty select every row of the current installation.
            var dataRows = GetDataRows(SecurityToken.InstallIdFromThread(), "",
                Guid.Empty);
            var availabilities = new List<AvailabilityData>();
            for (var i = 0; i < dataRows.Length; i++)
            {
                // The row's ROLEID is what gets checked. It can be a role id or, for administrator
                // rows, a user Guid.
                if (checkavailabilities &&
                    !CheckAvailabilityLevelForUser(personnelFunction, rightEditAll, (Guid) dataRows[i][ColumnRoleId]))
                    continue;
                // These casts need non-null Guid values in G, COMPONENTID and ROLEID.
                var newAvailabilityData = new AvailabilityData((Guid) dataRows[i]["G"],
                    (Guid) dataRows[i][ColumnComponentId],
                    (Guid) dataRows[i][ColumnRoleId])
                {
                    ComponentTableName = dataRows[i][ColumnComponentTablename].ToString()
                };
                availabilities.Add(newAvailabilityData);
            }
            return availabilities;
        }

        /// <summary>
        /// Checks run in order. A personnel functional group decides alone: only roles of that
        /// group among the user's recursive roles count, and rightEditAll is ignored. Otherwise the
        /// rules are tried in turn: holding rightEditAll, then id equal to the user's own Guid,
        /// then id equal to any of the user's roles taken recursively.
        /// </summary>
        public static bool CheckAvailabilityLevelForUser(PersonnelFunction personnelFunction,
            GlobalRights rightEditAll, Guid id)
        {
            var st = SecurityToken.FromThread();
            if (personnelFunction != null && personnelFunction.IsPersFunctionalGroup)
                //Wenn es sich bei der Sprecherfunktion um eine Personalfunktionsgruppe handelt, dann nur die Komponenten laden, 
                //auf die der Benutzer die Berechtigung hat, die die Personalfunktionsgruppe im bestätigten Selektionskontext hat
                return
                    RoleListExtensions.GetRolesRecursive(
                            CallableFactory.Call<IRightsApiExtended>()
                                .GetRoleListOfUser(
                                    st.InstallId, st.UserId)).Where(
                                        role => role.IsPersFunctionalGroup && role.Name == personnelFunction.Name)
                        .ToList().Any(r => r.RoleId == id);

            //Für Mitarbeiter mit Recht ALL_COMPONENT_ROLE wird alles angezeigt
            if (RightsSettings.GetRightSettings().CheckGlobalRight(rightEditAll))
                return true;
            //Eigens angelegte ROLE/USER/COMPONENT-Relationen werden immer angezeigt
            if (
                CallableFactory.Call<IRightsApiExtended>().GetUserGuid(st.UserId) ==
                id)
                return true;
            //Ist der Benutzer auf Komponenten berechtigt, die einer seiner Rollen zugewiesen sind, dann darf er diese in der Auflistung sehen
            return
                RoleListExtensions.GetRolesRecursive(
                        CallableFactory.Call<IRightsApiExtended>()
                            .GetRoleListOfUser(st.InstallId, st.UserId)).Any(r => r.RoleId == id);
        }
    }
}
