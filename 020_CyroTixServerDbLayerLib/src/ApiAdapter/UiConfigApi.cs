/*
 * Reads, writes and deletes UI layout and configuration strings in the T_UserSettings table, with
 * T_LAYOUTROLE linking card layouts to role IDs through CONFKEY. Rows are selected by ConfKey and,
 * depending on the method, by the current user's GUID, a Mandantid or NULL, and the PC name. The
 * user GUID comes from the thread's SecurityToken through IRightsApiExtended. Every statement runs
 * through IRecordApi from CallableFactory with named parameters. The PC filter is applied only
 * when the "Layout.MainWindow.LayoutSavePcAndUser" entry allows it, and stored values longer than
 * 102400 characters are never returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JetBrains.Annotations;
using ZalneVio.Common.RightContext;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Clientlib;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.Network.Lib.Serverlib;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
    /// <summary>
    /// Holds no fields, so every call resolves its services and the current user anew from
    /// CallableFactory and the thread's SecurityToken.
    /// </summary>
    public sealed class UiConfigApi : IUiConfigApi
    {
        #region Card-Perspektive

        /// <summary>
        /// Überprüft, ob ein Layout für die übergebene Perspektive existiert
        /// </summary>
        /// <param name="confKey">Konfigurationsschlüssel für die gesuchte Perspektive</param>
        /// <returns>true, wenn die Perspektive existiert, andernfalls false</returns>
        public bool CardLayoutExist(string confKey)
        {
            // The key is bound as a parameter and matched exactly, so the caller must pass the
            // full stored key, not only the perspective name.
            Dictionary<string, object> args = new Dictionary<string, object>()
            {
                { "@confKey", confKey }
            };

            // No Username, Pcname or Mandantid condition is applied, so a row saved by any user on
            // any PC counts as existing.
            Statement st = new Statement("SELECT Z FROM T_USERSETTINGS WHERE ConfKey = @confKey", args);

            try
            {
                // The record set is disposed as soon as the row check is done; the answer is true
                // when the query returns at least one row.
                using (DataSetRecordSet rs = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
                {
                    return rs.Tables[0].Rows.Any();
                }
            }
            catch (Exception e)
            {
                // Any failure, including a database error, is logged and reported as false, so
                // callers cannot tell a missing layout from a failed query.
                LogWrapper.LogException(e, "UiConfigApi: CardLayoutExist failed.", LogCategories.Sql, true);
                return false;
            }
        }

        /// <summary>
        /// Lädt vorhandene Card-Layouts für die aktuelle Person an der aktuellen Maschine
        /// </summary>
        /// <param name="clientName">Name des aktuellen Rechners für den die Layouts gefiltert werden sollen</param>
        /// <param name="confKey">letzte Teil des ConfigKey nach dem Schema RalroRo.Card.Model.CardLayout.CardLayoutItem#[ConfKey]</param>
        /// <returns>Eine Liste von Strings mit xml Kodierten Card Layouts</returns>
        public List<string> GetCardWideLayouts(string clientName, string confKey)
        {

            // The flag is read from the first entry of SvoAccessManager on each call; when true,
            // the query below adds a Pcname condition and only layouts saved on clientName are
            // returned.
            bool isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");

            // The user GUID is bound as a string here, while SaveCardLayout binds it as a Guid;
            // both are compared against the Username column.
            string userGuid = CallableFactory.Call<IRightsApiExtended>().GetUserGuid(SecurityToken.FromThread().UserId).ToString();
            // The pattern keeps rows whose key starts with the given key followed by
            // "#cardglobal". For example, confKey "Card#Sales" becomes "Card#Sales#cardglobal%",
            // which matches "Card#Sales#cardglobal1" and "Card#Sales#cardglobalTeam".
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", userGuid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", confKey + "#cardglobal%" } 
                                              };

            // Mandantid IS NULL restricts the result to rows saved without a Mandantid, as
            // SaveCardLayout writes them. When the flag is false, rows from every PC of the user
            // match.
            Statement st = new Statement("SELECT UIConfig FROM T_UserSettings WHERE Username = @username "
                                         + " AND Mandantid IS NULL "
                                         + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                                         + " AND ConfKey LIKE @confKey",
                args);

            // An empty list, not null, is returned when no row matches.
            List<string> result = new List<string>();

            // Errors from the query itself are not caught here and reach the caller; only per-row
            // read errors are handled inside the loop.
            using (DataSetRecordSet rs = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
            using (IDataReader dr = rs.CreateDataReader())
            {
                while (dr.Read())
                {
                    // A failing row is logged and skipped, and the loop goes on with the next row,
                    // so one bad value does not lose the others.
                    try
                    {
                        // Rows with a NULL UIConfig are skipped, so the list can be shorter than
                        // the number of matching rows.
                        if (dr.IsDBNull(0))
                        {
                            continue;
                        }

                        result.Add(dr[0].ToString());
                    }
                    catch (Exception e)
                    {
                        LogWrapper.LogException(e, "UiConfigApi: GetCardWideLayouts failed.", LogCategories.Sql, true);
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Grab the guid of the user and together with pcname they get compared to all the saved CardLayouts
        /// Load the Confkeys and UIConfig of every row
        /// add them to a dictionary with key=ConfKey and value=UIConfig
        /// </summary>
        /// <param name="clientName">Name des aktuellen Rechners für den die Layouts gefiltert werden sollen</param>
        /// <param name="configKey">Prefix of the confkey. Eg: CyroTix.GUI.MainWindow</param>
        /// <returns>A dictionary with all the entries</returns>
        public Dictionary<string, string> GetAllCardConfigurations([NotNull] string clientName, [NotNull] string configKey)
        {
            // Same PC filtering rule as GetCardWideLayouts: with the flag on, only rows saved for
            // clientName are read.
            bool isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");

            string userGuid = CallableFactory.Call<IRightsApiExtended>().GetUserGuid(SecurityToken.FromThread().UserId).ToString();
            // The prefix is wrapped in "%" on both sides, so it matches anywhere in the key. For
            // example, "GUI.MainWindow" matches "App.GUI.MainWindow#left" and also
            // "X.GUI.MainWindowExtra".
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", userGuid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", "%" + configKey + "%" } 
                                              };

            // Both the key and the value are read, so the caller gets each stored ConfKey together
            // with its configuration string.
            Statement st = new Statement("SELECT CONFKEY, UIConfig FROM T_UserSettings WHERE Username = @username "
                                         + " AND Mandantid IS NULL "
                                         + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                                         + " AND ConfKey LIKE @confKey",
                args);

            // Keyed by the full ConfKey as stored, not by the prefix passed in.
            Dictionary<string, string> result = new Dictionary<string, string>();

            using (DataSetRecordSet rs = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
            using (IDataReader dr = rs.CreateDataReader())
            {
                while (dr.Read())
                {
                    try
                    {
                        // Only the key column is tested for NULL. A NULL UIConfig reaches the
                        // dictionary as an empty string, because DBNull.ToString() yields "".
                        if (dr.IsDBNull(0))
                        {
                            continue;
                        }

                        // The indexer overwrites instead of throwing. When the PC filter is off
                        // and the same key exists for several PCs, the value of the last row read
                        // is kept.
                        result[dr[0].ToString()] = dr[1].ToString();
                    }
                    catch (Exception e)
                    {
                        // A row that fails to read is logged and skipped, and the remaining rows
                        // are still collected.
                        LogWrapper.LogException(e, "UiConfigApi: GetCardWideLayouts failed.", LogCategories.Sql, true);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lädt vorhandene Card-Layouts für die aktuelle Person an den Zugriffsgruppen
        /// </summary>
        /// <param name="confKey">Perspektivenname</param>
        /// <returns>Eine Liste von Strings mit xml Kodierten Card Layouts</returns>
        public List<string> GetRoleLayouts(string confKey)
        {
            // Role IDs of the current user; they decide which role-assigned layouts are visible.
            List<Guid> availableRoles = CallableFactory.Call<IRightsApiExtended>().GetAvailableRoleIds();

            // No roles yields null, not an empty list, so callers must handle both null and empty
            // results. Returning early also avoids an empty WHERE group, since WhereForRoleLayouts
            // returns "" for an empty list.
            if (!availableRoles.Any())
            {
                return null;
            }

            // The trailing "|" separates the perspective name from the suffix. For confKey
            // "Sales", a row key "CyroTix.Card.Model.CardLayout.CardLayoutItem#Sales|Team" yields
            // "Team" after the prefix is cut off.
            string configKeyFilter = "CyroTix.Card.Model.CardLayout.CardLayoutItem#" + confKey + "|";
            // The "%" turns the filter into a prefix match on the full key, including the trailing
            // "|".
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@confKey", configKeyFilter + "%" },
                                              };

            // WhereForRoleLayouts adds the @roleidN parameters to this same args dictionary while
            // the text is built. The Statement therefore receives them, so args must not be
            // replaced between the two steps. A layout linked to several of the user's roles comes
            // back once per matching T_LAYOUTROLE row.
            Statement st = new Statement("select T_UserSettings.CONFKEY from T_UserSettings "
                                         + "INNER JOIN T_LAYOUTROLE on T_UserSettings.CONFKEY = T_LayoutRole.CONFKEY "
                                         + "WHERE ( " + WhereForRoleLayouts(availableRoles, args) + " ) "
                                         + "AND T_UserSettings.ConfKey LIKE @confKey",
                                         args);

            List<string> result = new List<string>();

            // Query or read errors are logged and whatever was collected up to that point is
            // returned, possibly an empty list.
            try
            {

                using (DataSetRecordSet rs = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
                using (IDataReader dr = rs.CreateDataReader())
                {

                    while (dr.Read())
                    {
                        if (dr.IsDBNull(0))
                        {
                            continue;
                        }

                        // The prefix is cut off, leaving only the part after the "|". Example: for
                        // confKey "Sales", the filter
                        // "CyroTix.Card.Model.CardLayout.CardLayoutItem#Sales|" has 51 characters,
                        // and the row key "…#Sales|Team" yields "Team".
                        result.Add(dr[0].ToString().Substring(configKeyFilter.Length));
                    }
                }
            }
            catch (Exception e)
            {
                LogWrapper.LogException(e, "UiConfigApi: GetRoleLayouts failed.", LogCategories.Sql, true);
            }

            return result;
        }

        /// <summary>
        /// erstellt die für die Rollenfilterung benötigte Where clausul
        /// </summary>
        /// <param name="availableRoles">die Guids der Rollen, die dem aktuellen Nutzer zugewiesen sind</param>
        /// <param name="args">Die Where clausul ggf auch args für Sql-Statement</param>
        /// <returns>Beispiel: " T_LAYOUTROLE.ROLEID = @roleid0 OR  T_LAYOUTROLE.ROLEID = @roleid1"</returns>
        private static string WhereForRoleLayouts(List<Guid> availableRoles, Dictionary<string, object> args)
        {
            // Builds one equality test per role joined by OR. With two roles, the text is "
            // T_LAYOUTROLE.ROLEID = @roleid0 OR  T_LAYOUTROLE.ROLEID = @roleid1", and @roleid0 and
            // @roleid1 are added to args. An empty list gives "".
            bool first = true;
            // Only a non-null args lets the caller receive the added parameters; with null, they
            // go into a new local dictionary.
            args = args ?? new Dictionary<string, object>();
            string result = "";
            for (int index = 0; index < availableRoles.Count; index++)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    result += " OR ";
                }
                result += " T_LAYOUTROLE.ROLEID = @roleid" + index;
                // Dictionary.Add throws if a key already exists, so args must not already contain
                // any @roleidN key when this is called.
                args.Add("@roleid" + index, availableRoles[index]);
            }
            return result;
        }

        /// <summary>
        /// Lädt das Kartenlayout für eine Perspektive
        /// </summary>
        /// <param name="confKey">Perspektivenname</param>
        /// <returns>Das Kartenlayout als xml-String</returns>
        public string LoadCardLayout(string confKey)
        {
            // Reads UICONFIG of the first row with exactly this key, whatever user or PC saved it.
            // The result is null when there is no row, the value is longer than 102400 characters,
            // or the query fails.
            return LoadRowEntryOfConfKey(confKey, "UICONFIG");
        }

        /// <summary>
        /// Speichert das Kartenlayout für eine Perspektive
        /// </summary>
        /// <param name="clientName">Der aktuelle Rechnername</param>
        /// <param name="typeName"> type of CardLayout, has the form CyroTix.Card.Model.CardLayout.CardLayoutItem
        /// </param>
        /// <param name="xmlConfiguration">xml-String des Kartenlayouts</param>
        /// <param name="confKey">Perspektivenname</param>
        /// <param name="roleIds">die zugeordneten Rollen</param>
        public void SaveCardLayout(string clientName, string typeName, string xmlConfiguration, string confKey, List<Guid> roleIds)
        {
            // The stored key is typeName + "#" + confKey. For example,
            // "CyroTix.Card.Model.CardLayout.CardLayoutItem" with "Sales|Team" gives
            // "…CardLayoutItem#Sales|Team", the form that GetRoleLayouts searches for. An empty or
            // null confKey is stored as is, without the type.
            if (!string.IsNullOrEmpty(confKey))
            {
                confKey = typeName + "#" + confKey;
            }

            // The layout is owned by the current user; DeleteCardLayout later finds this owner
            // again through the USERNAME column.
            Guid userGuid = CallableFactory.Call<IRightsApiExtended>().GetUserGuid(SecurityToken.FromThread().UserId);
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", userGuid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", confKey },
                                                  { "@config", xmlConfiguration }
                                              };

            // Unlike the configuration methods, PCNAME is always part of this check and of the
            // update, regardless of the LayoutSavePcAndUser setting. Mandantid is always NULL.
            Statement st = new Statement("SELECT Z FROM T_UserSettings WHERE Username = @username AND PCNAME = @pcname AND Mandantid IS NULL AND ConfKey = @confkey",
                args);
            using (DataSetRecordSet ds = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
            {
                string query;
                // An existing row of this user, PC and key is updated. Before that, the role links
                // for the given role IDs are removed, so the inserts below do not add a second
                // link for the same role. Links for roles not in the list stay in place.
                if (ds.Tables[0].Rows.Any())
                {
                    query = "UPDATE T_UserSettings SET UIConfig=@config WHERE Username = @username AND PCNAME = @pcname AND Mandantid IS NULL AND ConfKey = @confKey";
                    if (roleIds != null)
                    {
                        // Keyed by statement text; the index in the parameter name makes each text
                        // unique, so Add does not throw even when roleIds holds the same Guid
                        // twice.
                        Dictionary<string, Dictionary<string, object>> queries = new Dictionary<string, Dictionary<string, object>>();

                        for (int index = 0; index < roleIds.Count; index++)
                        {
                            string delStmt = "DELETE FROM T_LAYOUTROLE WHERE CONFKEY = @confkey AND ROLEID = @roleId" + index;

                            queries.Add(delStmt,
                                new Dictionary<string, object>()
                                {
                                    { "@roleId" + index, roleIds[index] },
                                    { "@confkey", confKey }
                                });
                        }

                        foreach (KeyValuePair<string, Dictionary<string, object>> queryPair in queries)
                        {
                            // Each DELETE runs as its own statement with its own parameter set.
                            CallableFactory.Call<IRecordApi>().InternalExecuteNonQuery(queryPair.Key, null, 0, 0, queryPair.Value);
                        }
                    }
                }
                else
                {
                    // A new row is written with Mandantid NULL, matching the filters used by
                    // GetCardWideLayouts and GetAllCardConfigurations.
                    query =
                        "INSERT INTO T_UserSettings (ConfKey, UIConfig, Username, PCNAME, Mandantid) VALUES (@confKey, @config, @username, @pcname, NULL)";
                }

                // The single args dictionary serves both the UPDATE and the INSERT text, since
                // both use the same parameter names.
                CallableFactory.Call<IRecordApi>().InternalExecuteNonQuery(query, null, 0, 0, args);
                
                // Null roleIds leaves T_LAYOUTROLE untouched. An empty list issues no statements.
                // Otherwise one row per entry is inserted, each with its own Guid.NewGuid() as
                // @guid, so duplicate IDs in the list produce duplicate links.
                if (roleIds != null)
                {
                    Dictionary<string, Dictionary<string, object>> queries = new Dictionary<string, Dictionary<string, object>>();

                    for (int index = 0; index < roleIds.Count; index++)
                    {
                        string insertStmt =
                            "INSERT INTO T_LAYOUTROLE (G, CONFKEY, ROLEID) VALUES (@guid, @confkey, @roleId" + index + " )";

                        queries.Add(insertStmt,
                            new Dictionary<string, object>()
                            {
                                { "@guid", Guid.NewGuid() },
                                { "@roleId" + index, roleIds[index] },
                                { "@confkey", confKey }
                            });
                    }

                    foreach (KeyValuePair<string, Dictionary<string, object>> queryPair in queries)
                    {
                        CallableFactory.Call<IRecordApi>().InternalExecuteNonQuery(queryPair.Key, null, 0, 0, queryPair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Löscht alle Layouts der übergebenen Perspektive
        /// </summary>
        /// <param name="confKey">Perspektivenname</param>
        public void DeleteCardLayout(string confKey)
        {
            // The owner is looked up by exact key from the first matching row. If there is no row,
            // the value is NULL or not a GUID, or the lookup fails, nothing at all is deleted.
            Guid username;
            if (!Guid.TryParse(LoadUserNameOfLayout(confKey), out username))
            {
                return;
            }

            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", username },
                                                  { "@confKey", confKey }
                                              };

            // Removes only that owner's rows of this key, on every PC.
            Statement st = new Statement("DELETE FROM T_UserSettings WHERE USERNAME = @username AND ConfKey = @confKey",
                args);

            // Runs as a query call; the returned record set is not used.
            CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false);

            // Role links are removed by key alone, for all roles. The reused args still carries
            // @username, which this text does not reference.
            st = new Statement("DELETE FROM T_LAYOUTROLE WHERE CONFKEY = @confKey",
                args);

            CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false);
        }

        #endregion

        #region Konfiguration


        /// <summary>
        /// Lädt die Konfigurierung für den aktuell angemeldeten Nutzer.
        /// </summary>
        /// <param name="clientName">Name des aktuellen Rechners für den die Konfigurierung geladen werden soll</param>
        /// <param name="typeName">UI Kurzname der Konfiguration</param>
        /// <param name="confKey">Typname der Konfiguration</param>
        /// <param name="userDependant">Sollen Benutzer-Eigene Konfigurationen geladen werden?</param>
        /// <param name="mandantid">Gibt an, zu welchem Mandanten diese Einstelliungen gelten.
        /// <param name="isMachineDependant">Laden nur für diese Maschine?</param>
        /// Falls userDependant auf false gesetzt ist, wird diese Angabe ignoriert</param>
        public string ConfigurationLoad(string clientName, string typeName, string confKey = "", bool userDependant = true, int mandantid = 0, bool isMachineDependant = true)
        {
            // The key used in the table is typeName alone, or typeName + "#" + confKey. For
            // example, ("Grid", "Orders") gives "Grid#Orders" and ("Grid", "") gives "Grid". The
            // same rule appears in Save, Delete and Exist, so all four address the same row.
            if (!String.IsNullOrEmpty(confKey))
            {
                typeName = typeName + "#" + confKey;
            }

            // From here on, confKey holds the combined key, which is what the query binds.
            confKey = typeName;

            // A caller's true can be turned into false by the global setting, but a caller's false
            // is never raised to true.
            if (isMachineDependant)
            {
                isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");
            }

            SecurityToken securityToken = SecurityToken.FromThread();
            // For shared configurations, no user lookup is done and the filter uses Username IS
            // NULL instead of the parameter.
            string userGuid = userDependant ? CallableFactory.Call<IRightsApiExtended>().GetUserGuid(securityToken.UserId).ToString() : "";
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", userGuid },
                                                  { "@mandantId", mandantid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", confKey }
                                              };

            // Example: userDependant true, mandantid 0 and PC filter off give "Username =
            // @username AND Mandantid IS NULL AND ConfKey = @confKey". A mandantid of 0 therefore
            // stands for rows whose Mandantid is NULL.
            Statement st = new Statement("SELECT UIConfig FROM T_UserSettings WHERE " 
                                         + (userDependant ? "Username = @username " : "Username IS NULL ") 
                                         + " AND " + (mandantid != 0 ? "Mandantid = @mandantId " : "Mandantid IS NULL ")
                                         + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                                         + " AND ConfKey = @confKey",
                args);

            // Query errors are not caught here; only the read and size check below are inside the
            // try.
            using (DataSetRecordSet ds = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
            {

                // No matching row yields null, the same value an oversized or unreadable entry
                // yields.
                if (ds.Tables[0].Rows.Count <= 0)
                {
                    return null;
                }

                try
                {
                    // If several rows match, for example one per PC when the PC filter is off,
                    // only the first row is used.
                    string result = ds.Tables[0].Rows[0][0].ToString();

                    // Values longer than 102400 characters are removed from the table as well as
                    // withheld. A later load then finds no row and returns null.
                    if (result.Length > 102400)
                    {
                        // to avoid huge configurations which could block the whole economy
                        // we simply delete a config which is huge cause its definitively wrong.
                        ConfigurationDelete(clientName, typeName, "", userDependant, mandantid, isMachineDependant);

                        return null;
                    }

                    return result;
                }
                catch (Exception e)
                {
                    // Logged under LogCategories.None, unlike the card methods, which log under
                    // Sql.
                    LogWrapper.LogException(e, "unable to read configuration", LogCategories.None);
                    return null;
                }
            }
        }

        /// <summary>
        /// Lädt alle Configurationen eines Types bzw Confkeys
        /// </summary>
        /// <param name="clientName">Name des aktuellen Rechners für den die Konfigurierung geladen werden soll</param>
        /// <param name="typeName">UI Kurzname der Konfiguration</param>
        /// <param name="confKey">Typname der Konfiguration</param>
        /// <param name="mandantid">Gibt an, zu welchem Mandanten diese Einstelliungen gelten.
        /// <param name="isMachineDependant">Laden nur für diese Maschine?</param>
        public Dictionary<string, string> ConfigurationLoadForAllUsers(string clientName, string typeName, string confKey = "", int mandantid = 0, bool isMachineDependant = true)
        {
            // Builds the combined key the same way as ConfigurationLoad, so the same entry is read
            // here for every user.
            if (!String.IsNullOrEmpty(confKey))
            {
                typeName = typeName + "#" + confKey;
            }

            confKey = typeName;

            if (isMachineDependant)
            {
                isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");
            }

            // There is no Username parameter; rows of all users are read, and shared rows with a
            // NULL Username are dropped below.
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@mandantId", mandantid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", confKey }
                                              };

            // The WHERE clause matches ConfigurationLoad without its Username condition, so
            // Mandantid and the PC rule work the same way.
            Statement st = new Statement("SELECT UIConfig, USERNAME FROM T_UserSettings WHERE "
                                         + (mandantid != 0 ? "Mandantid = @mandantId" : "Mandantid IS NULL ")
                                         + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                                         + " AND ConfKey = @confKey",
                args);

            Dictionary<string, string> result = new Dictionary<string, string>();

            using (DataSetRecordSet ds = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
            {
                using (IDataReader dr = ds.CreateDataReader())
                {
                    while (dr.Read())
                    {
                        try
                        {
                            // Rows missing a value or a user are skipped.
                            if (dr.IsDBNull(0) || dr.IsDBNull(1))
                            {
                                continue;
                            }

                            string value = dr[0].ToString();
                            string user = dr[1].ToString();
                            // The first row per user wins and later rows of the same user are
                            // ignored. For duplicates, this is the opposite rule to
                            // GetAllCardConfigurations.
                            if (!result.ContainsKey(user))
                            {
                                result.Add(user, value);
                            }
                        }
                        catch (Exception e)
                        {
                            // A single read error discards everything collected so far and returns
                            // an empty dictionary, not a partial one.
                            LogWrapper.LogException(e, "unable to read configuration", LogCategories.None);
                            return new Dictionary<string, string>();
                        }
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Speichert die Konfigurierung für den aktuell angemeldeten Nutzer.
        /// </summary>
        /// <param name="clientName">Der Rechnername für den die Konfigurierung geladen werden soll</param>
        /// <param name="typeName">UI Kurzname der Konfiguration</param>
        /// <param name="xmlConfiguration">XML-Kodierte Konfiguration</param>
        /// <param name="confKey">Typname der Konfiguration</param>
        /// <param name="userDependant"> Sollen Benutzer-Eigene Konfigurationen geladen werden?</param>
        /// <param name="mandantid">Gibt an, zu welchem Mandanten diese Einstelliungen gelten.
        /// <param name="isMachineDependant">Laden nur für diese Maschine?</param>
        public void ConfigurationSave(string clientName, string typeName, string xmlConfiguration, string confKey = "", bool userDependant = true, int mandantid = 0, bool isMachineDependant = true)
        {
            // Combines typeName and confKey into the stored key exactly as ConfigurationLoad does,
            // so a save followed by a load with the same arguments reaches the same row.
            if (!String.IsNullOrEmpty(confKey))
            {
                typeName = typeName + "#" + confKey;
            }

            confKey = typeName;

            if (isMachineDependant)
            {
                // Applies the same setting as the load, so a save and a load with the same flags
                // agree on whether Pcname is part of the key.
                isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");
            }

            SecurityToken securityToken = SecurityToken.FromThread();
            // The user GUID is looked up even when userDependant is false; in that case the
            // filters below use Username IS NULL instead.
            Guid userGuid = CallableFactory.Call<IRightsApiExtended>().GetUserGuid(securityToken.UserId);

            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", userGuid },
                                                  { "@mandantId", mandantid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", confKey },
                                                  { "@config", xmlConfiguration }
                                              };

            // The existence check uses the same conditions as ConfigurationLoad. If it finds at
            // least one row, those rows are updated; otherwise a new row is inserted.
            Statement st = new Statement("SELECT Z FROM T_UserSettings WHERE " 
                                         + (userDependant ? " Username = @username " : "Username IS NULL ") 
                                         + " AND " + (mandantid != 0 ? "Mandantid = @mandantId " : "Mandantid IS NULL ")
                                         + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                                         + " AND ConfKey = @confkey",
                args);

            using (DataSetRecordSet ds = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
            {
                string query;
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The UPDATE repeats the SELECT's conditions, so every row the check found
                    // gets the new value, not just one.
                    query =
                        "UPDATE T_UserSettings SET UIConfig=@config WHERE "
                        + (userDependant ? "Username = @username" : "Username IS NULL ")
                        + " AND " + (mandantid != 0 ? "Mandantid = @mandantId " : "Mandantid IS NULL ")
                        + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                        + " AND ConfKey = @confKey";
                }
                else
                {
                    // Columns left out of the filter are written as NULL. For example, with the PC
                    // rule off, Pcname becomes NULL, and the row is later found from any PC. With
                    // mandantid 0, Mandantid becomes NULL, matching the "Mandantid IS NULL"
                    // filter.
                    query =
                        "INSERT INTO T_UserSettings (ConfKey, UIConfig, Username, Mandantid, Pcname)"
                        + " VALUES (@confKey, @config,"
                        + (userDependant ? "@username " : " NULL ") + ", "
                        + (mandantid != 0 ? "@mandantId" : " NULL ") + ", "
                        + (isMachineDependant ? "@pcname " : " NULL ") + ")";
                }

                CallableFactory.Call<IRecordApi>().InternalExecuteNonQuery(query, null, 0, 0, args);
            }
        }

        /// <summary>
        /// Speichert die Konfigurierung für einen User
        /// </summary>
        /// <param name="clientName">Name des Clients</param>
        /// <param name="configurationList">Dic mit Key = guid des Users und der Guid und Value = xmlConfiguration</param>
        /// <param name="configurationTypeList">Dic mit Key = guid des Users und Value = Typ</param>
        /// <param name="confKey">Typname der Konfiguration</param>
        /// <param name="mandantid">Gibt an, zu welchem Mandanten diese Einstelliungen gelten.</param>
        /// <param name="isMachineDependant">Laden nur für diese Maschine?</param>
        public void ConfigurationSaveForAllUser(
            string clientName,
            Dictionary<string, string> configurationList,
            Dictionary<string, string> configurationTypeList,
            string confKey = "",
            int mandantid = 0,
            bool isMachineDependant = true)
        {
            // A null list is a no-op; no database call is made.
            if (configurationList == null)
            {
                return;
            }

            if (isMachineDependant)
            {
                // One resolution of the setting applies to every user in the loop.
                isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");
            }

            // Each key is a user GUID as text and each value is that user's configuration. Entries
            // with a null value or without a type in configurationTypeList are skipped.
            foreach (KeyValuePair<string, string> pair in configurationList)
            {
                string xmlKodiert = pair.Value;
                if (xmlKodiert == null || !configurationTypeList.ContainsKey(pair.Key))
                {
                    continue;
                }

                string typeName = configurationTypeList[pair.Key];

                // The same confKey suffix is added to every user's type, e.g. type "Grid" with
                // confKey "Orders" gives "Grid#Orders".
                if (!String.IsNullOrEmpty(confKey))
                {
                    typeName = typeName + "#" + confKey;
                }

                string xmlConfiguration = xmlKodiert;

                // Oversized values are skipped silently, not truncated, so that user's existing
                // row stays unchanged.
                if (xmlConfiguration.Length > 102400)
                {
                    continue;
                } // to avoid huge configurations which could block the whole economy

                Dictionary<string, object> args = new Dictionary<string, object>()
                                                  {
                                                      { "@mandantId", mandantid },
                                                      { "@pcname", clientName },
                                                      { "@type", typeName },
                                                      { "@username", pair.Key },
                                                      { "config", xmlConfiguration }
                                                  };

                // The user always comes from the dictionary key, so this method never writes
                // shared rows with a NULL Username.
                Statement st = new Statement("SELECT Z FROM T_UserSettings WHERE Username = @username AND " + (mandantid != 0 ? "Mandantid = @mandantId " : "Mandantid IS NULL ")
                                             + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                                             + " AND ConfKey = @type",
                    args);

                using (DataSetRecordSet ds = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
                {
                    string query;
                    // The update or insert choice is made per user, so one call can update some
                    // users and create rows for others.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        query =
                            "UPDATE T_UserSettings SET UIConfig=@config WHERE Username = @username AND "
                            + (mandantid != 0 ? "Mandantid = @mandantId " : "Mandantid IS NULL ")
                            + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                            + " AND ConfKey = @type";
                    }
                    else
                    {
                        // Mandantid and Pcname are written as NULL under the same conditions as in
                        // ConfigurationSave, so these rows can be read by ConfigurationLoad and
                        // ConfigurationLoadForAllUsers.
                        query =
                            "INSERT INTO T_UserSettings (ConfKey, UIConfig, Username, Mandantid, Pcname) VALUES (@type,@config,@username,"
                            + (mandantid != 0 ? "@mandantId" : " NULL ") + ","
                            + (isMachineDependant ? "@pcname" : " NULL ") + ")";
                    }

                    CallableFactory.Call<IRecordApi>().InternalExecuteNonQuery(query, null, 0, 0, args);
                }
            }
        }

        /// <summary>
        /// Löscht die Konfigurierung für den aktuell angemeldeten Nutzer.
        /// </summary>
        /// <param name="clientName">Der Rechnername für den die Konfigurierung geladen werden soll.</param>
        /// <param name="typeName">Typname der Konfiguration</param>
        /// <param name="confKey">UI Kurzname der Konfiguration</param>
        /// <param name="userDependant">Sollen Benutzer-Eigene Konfigurationen geladen werden?</param>
        /// <param name="mandantid">Gibt an, zu welchem Mandanten diese Einstelliungen gelten.
        /// <param name="isMachineDependant">Löschen nur für diese Maschine?</param>
        public void ConfigurationDelete(string clientName, string typeName, string confKey = "", bool userDependant = true, int mandantid = 0, bool isMachineDependant = true)
        {
            // Uses the same key composition as ConfigurationLoad, so the same typeName and confKey
            // delete the row that was loaded.
            if (!String.IsNullOrEmpty(confKey))
            {
                typeName = typeName + "#" + confKey;
            }

            confKey = typeName;

            if (isMachineDependant)
            {
                // Delete uses the same setting as the other configuration methods, so flags and
                // setting together must match those used when saving.
                isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");
            }

            SecurityToken securityToken = SecurityToken.FromThread();
            string userGuid = userDependant ? CallableFactory.Call<IRightsApiExtended>().GetUserGuid(securityToken.UserId).ToString() : "";
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", userGuid },
                                                  { "@mandantId", mandantid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", confKey }
                                              };

            // The conditions mirror the load filter, and all matching rows are removed. Example: a
            // row saved with isMachineDependant false has a NULL Pcname. A delete with true while
            // the setting is on adds "Pcname = @pcname" and does not remove that row.
            Statement st =
                new Statement("DELETE FROM T_UserSettings WHERE "
                              + (userDependant ? "Username = @username " : "Username IS NULL ")
                              + " AND " + (mandantid != 0 ? "Mandantid = @mandantId " : "Mandantid IS NULL ")
                              + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                              + " AND ConfKey = @confKey",
                    args);

            // Runs as a query call; the returned record set is not used.
            CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false);
        }

        /// <summary>
        /// Existiert eine Konfiguration für den aktuell angemeldeten Nutzer.
        /// </summary>
        /// <param name="clientName">Der Rechnername für den die Konfigurierung geladen werden soll.</param>
        /// <param name="typeName">Typname der Konfiguration</param>
        /// <param name="confKey">UI Kurzname der Konfiguration</param>
        /// <param name="userDependant">Sollen Benutzer-Eigene Konfigurationen geladen werden?</param>
        /// <param name="mandantid">Gibt an, zu welchem Mandanten diese Einstelliungen gelten.
        /// <param name="isMachineDependant">Prüfung nur für diese Maschine?</param>
        public bool ConfigurationExist(string clientName, string typeName, string confKey = "", bool userDependant = true, int mandantid = 0, bool isMachineDependant = true)
        {
            // Uses the same key composition as ConfigurationLoad, so the check refers to the same
            // row a load would read.
            if (!String.IsNullOrEmpty(confKey))
            {
                typeName = typeName + "#" + confKey;
            }

            confKey = typeName;

            if (isMachineDependant)
            {
                isMachineDependant = SvoAccessManager.Instance()[0].BoolEntry("Layout.MainWindow.LayoutSavePcAndUser");
            }

            SecurityToken securityToken = SecurityToken.FromThread();
            string userGuid = userDependant ? CallableFactory.Call<IRightsApiExtended>().GetUserGuid(securityToken.UserId).ToString() : "";
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@username", userGuid },
                                                  { "@mandantId", mandantid },
                                                  { "@pcname", clientName },
                                                  { "@confKey", confKey }
                                              };

            // Same conditions as ConfigurationLoad, so a true result means a load with the same
            // arguments finds a row, unless that row's value is oversized.
            Statement st = new Statement("SELECT Z FROM T_UserSettings WHERE " 
                                         + (userDependant ? "Username = @username " : "Username IS NULL ") 
                                         + " AND " + (mandantid != 0 ? "Mandantid = @mandantId" : "Mandantid IS NULL ")
                                       + " " + (isMachineDependant ? " AND Pcname = @pcname" : " ")
                                         + " AND ConfKey = @confKey",
                args);
            using (DataSetRecordSet ds = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
            {
                // True for one or more matching rows.
                return ds.Tables[0].Rows.Count > 0;
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// The column name is inserted into the SQL text, not bound as a parameter; the callers
        /// pass only the fixed names UICONFIG and USERNAME. The key alone selects the row, with no
        /// user, PC or Mandantid condition.
        /// </summary>
        private static string LoadRowEntryOfConfKey(string confKey, string column)
        {
            Dictionary<string, object> args = new Dictionary<string, object>()
                                              {
                                                  { "@confKey", confKey }
                                              };

            Statement st = new Statement("SELECT " + column + " FROM T_USERSETTINGS WHERE ConfKey = @confKey",
                args);

            try
            {
                using (DataSetRecordSet rs = CallableFactory.Call<IRecordApi>().InternalExecuteQuery(st, null, 0, 0, false))
                {
                    // No matching row gives null.
                    if (!rs.Tables[0].Rows.Any())
                    {
                        return null;
                    }

                    // Only the first row's value is used. It is returned only if it has at most
                    // 102400 characters; otherwise the result is null.
                    string result = rs.Tables[0].Rows[0][0].ToString();

                    //Zeichenlänge von 102.400 begrenzen, ansonsten gibt es programmende Probleme beim laden
                    //War bei einer Pilotinstallation der Fall und wurde wahrschienlich mit einer der alten Builds erzeugt
                    return result.Length <= 102400 ? result : null; 
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into null, the same value as "not found".
                LogWrapper.LogException(e, "UiConfigApi: LoadUsingConfKey failed.", LogCategories.Sql, true);
                return null;
            }
        }

        /// <summary>
        /// Returns the Username column of the first row with this exact key as text.
        /// DeleteCardLayout parses it as a GUID to find the owner.
        /// </summary>
        private static string LoadUserNameOfLayout(string confKey)
        {
            return LoadRowEntryOfConfKey(confKey, "USERNAME");
        }


        #region delete

        /// <summary>
        /// Removes every T_USERSETTINGS row owned by the current user, on all PCs and for every
        /// Mandantid, except rows whose key is the single ConfKey excluded in the statement.
        /// T_LAYOUTROLE links are not touched.
        /// </summary>
        public void DeleteCurrentUserSettings()
        {
            Guid userGuid = CallableFactory.Call<IRightsApiExtended>().GetUserGuid(SecurityToken.FromThread().UserId);
            CallableFactory.Call<IRecordApi>().InternalExecuteNonQuery("DELETE FROM T_USERSETTINGS WHERE USERNAME = @userGuid AND CONFKEY != 'ZalneVio.GUI.PasswordHistory'",
                                                            null,
                                                            0,
                                                            0,
                                                            new Dictionary<string, object>()
                                                                  {
                                                                      { "userGuid", userGuid }
                                                                  });
        }
        #endregion

        #endregion
    }
}
