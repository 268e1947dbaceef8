using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ZalneVio.Common.RightContext;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.CoreApi.Lib.Model;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.Util
{
    /// <summary>
    ///     Utility classes for the Rights.Manager Client forms.
    /// </summary>
    public static class RightsUtil
    {
        /// <summary>
        ///     Delete all rights cache.
        /// </summary>
        public static void ClearRightsCache()
        {
            // Cached API proxies are dropped first so that the calls below and later reads reach
            // fresh server-side state.
            CallableFactory.ClearCache(typeof (IRightsApiExtended), true);
            CallableFactory.ClearCache(typeof (IRightsApi), true);
            CallableFactory.ClearCache(typeof (CyroTix.Server.VfmApi.Lib.IMandantApi), true);

            // Server pools are cleared through a newly created proxy, after the old proxies were
            // removed.
            CallableFactory.Call<IRightsApiExtended>().ClearPools();
            RightsSettings.ClearCache();
            // The component role table cache is keyed by installation, so only the current
            // thread's install id is cleared.
            ComponentRole.ComponentRoleTableCache.ClearCache(SecurityToken.FromThread().InstallId);
        }

        /// <summary>
        ///     Read all RM rights.
        ///     Atm this only works with Table/Global Rights.
        /// </summary>
        public static List<RightAdapter> ReadAllRights()
        {
            List<RightAdapter> rights = new List<RightAdapter>();

            //read all possible table rights
            foreach (KeyValuePair<int, DefDb> table in DefDbWorld.CreateDefDbWorld().Tables)
            {
                // Starts from zero and ORs in every defined flag, so each table gets the full
                // TableRights mask; the zero member is skipped since it adds nothing.
                TableRights allRights = 0;

                foreach (TableRights val in Enum.GetValues(typeof (TableRights)))
                {
                    if (val != 0)
                        allRights |= val;
                }

                // One entry per table known to the definition world; an empty world yields only
                // the global entry below.
                TableRight right = new TableRight(table.Key, allRights);

                rights.Add(right);
            }

            //read all possible global rights
            List<int> gblRights = new List<int>();
            // Every nonzero GlobalRights value is collected into a single GlobalRight, so the list
            // always ends with exactly one global entry.
            gblRights.AddRange(from GlobalRights gr in Enum.GetValues(typeof(GlobalRights)) select (int)gr into g where g != 0 select g);

            GlobalRight gblRight = new GlobalRight(gblRights);
            rights.Add(gblRight);

            return rights;
        }

        /// <summary>
        ///     Read all field rights of a table.
        /// </summary>
        public static List<RightAdapter> ReadAllFieldRights(int tableNo)
        {
            List<RightAdapter> rights = new List<RightAdapter>();

            // Throws if tableNo is not a known table, since the indexer is used without a check.
            DefDb defDb = DefDbWorld.CreateDefDbWorld().Tables[tableNo];
            FieldRights allRights = 0;

            //read all possible field rights
            foreach (CyroTix.DefLib.Access.Db.Field field in defDb.Fields)
            {
                // Internal and virtual fields get no field right entry.
                if (!field.IsInternal && !field.IsVirtual)
                {
                    // allRights is declared outside the loop, so after the first field it already
                    // holds the full mask and the OR repeats the same value.
                    foreach (FieldRights val in Enum.GetValues(typeof (FieldRights)))
                    {
                        if (val != 0)
                            allRights |= val;
                    }

                    FieldRight right = new FieldRight(field.FId, tableNo, allRights);

                    rights.Add(right);
                }
            }

            return rights;
        }

        /// <summary>
        ///     Checks if the given password string is ok with all password guidelines.
        /// </summary>
        /// <param name="value">The password to check</param>
        /// <param name="userId">User id (login name) to check. If not set, current user is used</param>
        /// <param name="installId">Install id of the given user. If not set, current installid is used.</param>
        /// <returns>Null if everything is ok, or an error message with the specific reason.</returns>
        public static string CheckPasswordGuideLines(string value, string userId = null, string installId = null)
        {
            userId = userId ?? SecurityToken.FromThread().UserId;
            installId = installId ?? SecurityToken.FromThread().InstallId;
            // With no active policy for this user, any password passes, including an empty one.
            if (!CallableFactory.Call<IRightsApi>().PasswordPolicyActive(userId, installId))
            {
                return null;
            }

            PasswordGuideline guide = CallableFactory.Call<IRightsApi>().PasswordGuideLineOptions(installId);

            int minLength = guide.MinLength;

            // Wenn kein String eingegeben wird setzt der MinLength-Check aus, um zu verulfachen, dass das Passwortfeld geleert wird.
            int inputPwdLength = value.Length;

            // An empty password passes the length check so the field can be cleared; for example,
            // with MinLength 8, "" passes and "abc12" fails.
            if ((inputPwdLength == 0 || inputPwdLength >= minLength) == false)
                return LangHelper.T("3243#Das Passwort muss mindestens {0} Zeichen lang sein", minLength.ToString(CultureInfo.InvariantCulture));

            // LoginNameCheck
            if (guide.PreventLoginName)
            {
                string loginName = userId;
                // The comparison ignores case, so login "Admin" rejects "myadmin1"; an empty login
                // skips the check.
                if (!string.IsNullOrEmpty(loginName) && value.ToLower().Contains(loginName.ToLower()))
                {
                    return LangHelper.T("7616#Das Passwort darf nicht den Loginnamen enthalten.");
                }
            }

            // Komplexitätsanforderungen
            if (!guide.Complexity)
            {
                return null;
            }

            Dictionary<string, bool> complexityAspects = new Dictionary<string, bool>();

            // The pattern checks for at least one such character; the "+" does not require more.
            complexityAspects.Add(LangHelper.T("7607#Großbuchstaben von A bis Z"), Regex.IsMatch(value, "[A-Z]+"));
            complexityAspects.Add(LangHelper.T("7608#Kleinbuchstaben von a bis z"), Regex.IsMatch(value, "[a-z]+"));
            complexityAspects.Add(LangHelper.T("7609#Ziffern von 0 bis 9"), Regex.IsMatch(value, "[0-9]+"));
            complexityAspects.Add(LangHelper.T("7610#Mindestens ein Sonderzeichen (z.b. !, $, #, %)"), Regex.IsMatch(value, "[-~!=@#§$%&^*()_+{}:|\"?`;',./[\\]]+"));

            string missingConditions = "";
            // The first failed aspect only gets remembered; the message is returned when a second
            // one fails, so a password missing just one aspect passes. The message names the first
            // missing aspect. Dictionary order follows insertion here.
            foreach (var item in complexityAspects.Where(kvp => kvp.Value == false))
            {
                if (missingConditions != "")
                {
                    return LangHelper.T("7615#Das Passwort entspricht nicht den Komplexitätsrichtlinien. Bedingung {0} nicht erfüllt.", missingConditions);
                }
                missingConditions = item.Key;
            }

            // All passed!
            return null;
        }
    }
}
