/*
 * Exposes the rights system to scripted rules. It answers role and right queries, manages users,
 * roles, rights and row restrictions, opens and closes sessions, and runs caller-supplied
 * delegates under another user, mandant or token. Most methods follow one pattern: they read an
 * IApiSession from the rule context only when running on the server. With no session they check
 * the current thread's cached RightsSettings. Otherwise they call IRightsApiExtended through
 * CallableFactory. Every successful change ends with ClearRightsCache so later checks re-read
 * rights. Most failures are logged and turned into false or null, while the RunAsUser, RunAsClient
 * and ExecuteWithoutUserRestrictions paths rethrow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ZalroNor.APIDefinition.Attribute;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DbLayer.Lib;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Logging;
using CyroTix.Process.Lib.Util;
using CyroTix.Restricts.Extension;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Restricts.Target.Impl;
using CyroTix.Server.Configuration.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Server.Network.Lib.Security.Impl;
using CyroTix.Server.VfmApi.Lib;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util;
using ZalroNor.Context;
using ZalneVio.Common;
using ZalneVio.Common.RightContext;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Stateless implementation of the scripting rights interface. All per-call state comes from
    /// the IAppContext argument and the SecurityToken bound to the current thread, so one shared
    /// instance can serve every caller.
    /// </summary>
    public sealed class RightsApi: IRightsApiScripting
    {
        /// <summary>
        /// Shared singleton handed to scripting. The class keeps no instance fields, so concurrent
        /// callers share nothing through this object.
        /// </summary>
        public static readonly IRightsApiScripting Instance = new RightsApi();

        /// <summary>
        /// Field number passed to StateTableAccess.GetFieldValue by CompleteUserCreation and
        /// AddPersFunctionGroupRole to read a string value from the current record.
        /// </summary>
        private const int UserIdField = 5;

        /// <summary>
        /// Returns whether a user holds the named role. userId defaults to the thread's user. Any
        /// exception is logged and reported as false, so callers cannot tell "no role" from "lookup
        /// failed".
        /// </summary>
        public bool HasUserRole(IAppContext env, string roleName, string userId = null)
        {
            try
            {
                var token = SecurityToken.FromThread();
                // On a client CallableFactory.IsClient forces session to null, so the rule context
                // is never consulted there. The same idiom recurs in most methods below.
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                // The fast path applies only when there is no session and the target is the
                // thread's own user. The comparison is exact string equality, so userId "Admin"
                // against token user "admin" still takes the remote path.
                if (null == session && (string.IsNullOrEmpty(userId) || userId == token.UserId))
                    return RightsSettings.GetRightSettings().CheckRole(roleName);

                // Empty and null userId both mean "the current user" for the remote call.
                userId = string.IsNullOrEmpty(userId) ? token.UserId : userId;

                // The remote check receives the install id of the current token and the whole
                // session object, not just its id.
                return CallableFactory.Call<IRightsApiExtended>().UserHasRole(token.InstallId, userId, roleName,
                    session);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "HasUserRole", LangHelper.T("3600#Die Rollen für diesen Benutzer konnten nicht korrekt ausgelesen werden"));
                LogWrapper.Write("HasUserRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Lists the names of the user's roles, including nested sub-roles flattened by Recurse. It
        /// returns null, not an empty list, when anything throws, so callers must check for null.
        /// </summary>
        public IList<string> GetRolesForUser(IAppContext env, string userId = null)
        {
            try
            {
                var token = SecurityToken.FromThread();
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);
                userId = string.IsNullOrEmpty(userId) ? token.UserId : userId;

                // Only the session id is forwarded, and session?.Id yields null on a client or
                // when the context holds no session.
                return Recurse(CallableFactory.Call<IRightsApiExtended>().GetRoleListOfUser(token.InstallId, userId, session?.Id, false));
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "RolesForUser", LangHelper.T("3600#Die Rollen für diesen Benutzer konnten nicht korrekt ausgelesen werden"));
                LogWrapper.Write("GetRolesForUser failed " + ex.InnerExceptionMessage());
                return null;
            }
        }

        /// <summary>
        /// Reads the main language straight from the thread's SecurityToken without any remote
        /// call.
        /// </summary>
        public string GetCurrentMainLanguage(IAppContext env)
        {
            return SecurityToken.FromThread().MainLanguage;
        }

        public string GetCurrentInstallId(IAppContext env)
        {
            return SecurityToken.FromThread().InstallId;
        }

        /// <summary>
        /// Needs a remote IAdminApi lookup, unlike GetCurrentInstallId. It is not wrapped in
        /// try/catch, so failures propagate to the caller.
        /// </summary>
        public string GetCurrentInstallIdUrl(IAppContext env)
        {
            return CallableFactory.Call<IAdminApi>().GetInstallIdData(SecurityToken.InstallIdFromThread()).Url;
        }

        /// <summary>
        /// Delegates the validation of an arbitrary token string to the IRightsApi service. The
        /// thread's own token plays no part here.
        /// </summary>
        public bool ValidateSecurityToken(IAppContext env, string targetToken)
        {
            return CallableFactory.Call<IRightsApi>().ValidateToken(targetToken);
        }

        /// <summary>
        /// Checks a global right given as an integer. Exceptions yield false.
        /// </summary>
        public bool HasUserGlobalRight(IAppContext env, int globalRightId)
        {
            try
            {
                // The integer is cast without range checking, so any value maps onto GlobalRights,
                // including values that no member defines.
                var globalRightEnum = (GlobalRights)globalRightId;
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                // Without a session the cached rights of the thread's token decide. With a session
                // the remote check runs for the token's user and the session id. The first remote
                // argument is passed as null.
                return null == session
                    ? RightsSettings.GetRightSettings().CheckGlobalRight(globalRightEnum)
                    : CallableFactory.Call<IRightsApiExtended>().CheckGlobalRights(null, SecurityToken.FromThread().UserId, globalRightEnum, session.Id);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "HasUserGlobalRight", LangHelper.T("3599#Beim Abfragen des Rechts sind Fehler aufgetreten"));
                LogWrapper.Write("HasUserGlobalRight failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Checks a table right for the table definition defno, following the same
        /// local-versus-remote split as HasUserGlobalRight. Errors give false.
        /// </summary>
        public bool HasUserTableRight(IAppContext env, int tblRightId, int defno)
        {
            try
            {
                var session = CallableFactory.IsClient
                    ? null
                    : env.Find<IApiSession>(RuleArgNames.Session);

                return null == session
                    ? RightsSettings.GetRightSettings().CheckTableRight((TableRights) tblRightId, defno)
                    : CallableFactory.Call<IRightsApiExtended>()
                        .CheckTableRights(SecurityToken.FromThread().UserId, (TableRights) tblRightId, defno,
                            session.Id);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "HasUserTableRight", LangHelper.T("3599#Beim Abfragen des Rechts sind Fehler aufgetreten"));
                LogWrapper.Write("HasUserTableRight failed " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks a right on field fId of table defno. When the setting
        /// Security.RightsManagement.UseFieldRights is off, it grants every field right without
        /// consulting the user's rights at all.
        /// </summary>
        public bool HasUserFieldRight(IAppContext env, int fId, int fieldRightid, int defno)
        {
            try
            {
                // Indexer 0 on SvoAccessManager selects the settings source used throughout this
                // class for rights and password options.
                if (
                    !SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.UseFieldRights"))
                    return true;
                var session = CallableFactory.IsClient
                    ? null
                    : env.Find<IApiSession>(RuleArgNames.Session);

                return null == session
                    ? RightsSettings.GetRightSettings().CheckFieldRight((FieldRights) fieldRightid, defno, fId)
                    : CallableFactory.Call<IRightsApiExtended>()
                        .CheckFieldRights(SecurityToken.FromThread().UserId, (FieldRights) fieldRightid, defno, fId,
                            session.Id);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "HasUserFieldRight", LangHelper.T("3599#Beim Abfragen des Rechts sind Fehler aufgetreten"));
                LogWrapper.Write("HasUserFieldRight failed " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Rule step run for a user record. For a newly created record it assigns the standard
        /// role. For any other record it only refreshes the rights cache. Returns false when the
        /// record or the user values are missing.
        /// </summary>
        public bool CompleteUserCreation(IAppContext env)
        {
            try
            {
                var currentRecord = env.Find<StateTableReader>(RuleArgNames.CurrentRecord);
                if (currentRecord == null)
                {
                    DebugLog.Log(env, LogCategories.Error, "CompleteUserCreation", LangHelper.T("3630#Der aktuelle Datensatz ist null"));
                    return false;
                }

                // The change range is optional. When absent, or not a ChangeRangeAdapter, the
                // record is treated as new and the standard-role path runs.
                var changeRangeAdapter = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;
                var session = env.Find<IApiSession>(RuleArgNames.Session);
                // An existing record that was only edited skips role assignment, but the cache is
                // still cleared so that edited user data takes effect.
                if (null != changeRangeAdapter &&
                    !changeRangeAdapter.WasRecordCreated(currentRecord, session))
                    return ClearRightsCache(env);

                // Both the record's unique id and the field value are required. An empty Guid or a
                // null field value leads to the error log and false below.
                var uId = currentRecord.Key.UniqueId;
                var uName = StateTableAccess.GetFieldValue<string>(env, UserIdField, null);

                if (null != uName && Guid.Empty != uId)
                {
                    var apiSession = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);
                    // The standard role is keyed by the field value and the record's Guid as a
                    // string. The caller's session is passed only on the server.
                    CallableFactory.Call<IRightsApiExtended>().AddStandardRole(uName, uId.ToString(), null, apiSession);
                    return ClearRightsCache(env);
                }

                DebugLog.Log(env, LogCategories.Error, "CompleteUserCreation", LangHelper.T("3598#Das Abschließen der Benutzer-Erstellung konnte nicht korrekt ausgeführt werden"));
                return false;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "CompleteUserCreation", LangHelper.T("3598#Das Abschließen der Benutzer-Erstellung konnte nicht korrekt ausgeführt werden"));
                LogWrapper.Write("CompleteUserCreation failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Drops every cached rights answer. It clears the CallableFactory proxies' caches for the
        /// three rights-related interfaces, asks the rights service to clear its pools, then clears
        /// the local RightsSettings cache. It returns true only if all steps ran. If one step
        /// throws, the earlier steps stay done and the later ones are skipped.
        /// </summary>
        public bool ClearRightsCache(IAppContext env)
        {
            try
            {
                CallableFactory.ClearCache(typeof(IRightsApiExtended), true);
                CallableFactory.ClearCache(typeof(IRightsApi), true);
                CallableFactory.ClearCache(typeof(IMandantApi), true);
                CallableFactory.Call<IRightsApiExtended>().ClearPools();
                RightsSettings.ClearCache();

                // Most mutating methods return this value, so a failed cache clear makes an
                // otherwise successful change report false.
                return true;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "ClearRightsCache", LangHelper.T("3597#Der Cache für die Rechte konnte nicht vollständig gelöscht werden"));
                LogWrapper.Write("ClearRightsCache failed " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Assigns the standard role to an existing user by id. The mandantId parameter is accepted
        /// for the scripting signature.
        /// </summary>
        public bool CreateUserStandardRole(IAppContext env, [ArgInfo(
                "userId", "User Id", "Benutzer, der der Standard Benutzerrolle zugewiesen werden soll.")]
            string userId, [ArgInfo("mandantId", "the current mandator", "MandantenId", IsOptional = true)] [DefaultContextSource(typeof(int), -1)]int mandantId)
        {
            try
            {
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                // Two remote calls are needed: the user's Guid is resolved first, because
                // AddStandardRole takes both the id and its Guid as a string.
                CallableFactory.Call<IRightsApiExtended>().AddStandardRole(userId,
                    CallableFactory.Call<IRightsApiExtended>().GetUserGuid(userId).ToString(), null, session);

                return ClearRightsCache(env);
            }
            catch (Exception exception)
            {
                DebugLog.Log(env, exception, "CreateUserRole", "unable to create user");
                return false;
            }
        }

        /// <summary>
        /// Creates a user and reports success only when the service returns a non-null result and
        /// the rights cache was cleared. Errors are logged and give false.
        /// </summary>
        public bool CreateUser(IAppContext env, string userName, string userId, string password, [ArgInfo("mandantId", "the current mandator", "MandantenId", IsOptional = true)] [DefaultContextSource(typeof(int), -1)]int mandantId,
            [ArgInfo("isPasswordHashed", "Is the password already encrypted or plain text?", "Liegt das Passwort bereits verschlüsselt oder als Klartext vor?", IsOptional = true)] [DefaultContextSource(typeof(bool), false)]bool isPasswordHashed)
        {
            try
            {
                // -1 is the declared default for mandantId and means the mandant of the thread's
                // token.
                if (mandantId == -1)
                    mandantId = SecurityToken.FromThread().MandantId;

                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                // A plain password is hashed with Util.ComputeHash before sending, while an
                // already hashed one is passed through unchanged. Because of &&, the cache is
                // cleared only when AddNewUser returned something.
                return CallableFactory.Call<IRightsApiExtended>()
                    .AddNewUser(null, userName, isPasswordHashed ? password : Util.ComputeHash(password), mandantId, null, userId, session) != null && ClearRightsCache(env);
            }
            catch (Exception exception)
            {
                DebugLog.Log(env, exception, "CreateUser", "unable to create user");
                return false;
            }
        }

        /// <summary>
        /// Deletes a user identified by id. The Guid is resolved first because DeleteUser needs
        /// both forms.
        /// </summary>
        public bool DeleteUser(IAppContext env, string userId)
        {
            try
            {
                var uId = CallableFactory.Call<IRightsApiExtended>().GetUserGuid(userId);
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                CallableFactory.Call<IRightsApiExtended>().DeleteUser(null, uId, userId, session);
                return ClearRightsCache(env);
            }
            catch (Exception exception)
            {
                DebugLog.Log(env, exception, "DeleteUser", "unable to delete user");
                return false;
            }
        }

        /// <summary>
        /// Opens a session for the given credentials and returns what the service's CreateSession
        /// returns. There is no try/catch, so errors reach the caller.
        /// </summary>
        public string CreateUserSession(IAppContext env, string userId, string password, string installId, int mandantId)
        {
            // -1 selects the current token's mandant, and a null installId selects the current
            // token's install. The rule context is passed only on the server.
            if (mandantId == -1)
                mandantId = SecurityToken.FromThread().MandantId;
            var context = CallableFactory.IsClient ? null : env;
            installId = installId ?? SecurityToken.FromThread().InstallId;

            return CallableFactory.Call<IRightsApiExtended>().CreateSession(installId, userId, password, mandantId, context);
        }

        /// <summary>
        /// Closes the session whose Guid is embedded in the given token string. The password
        /// argument is not used for this.
        /// </summary>
        public bool CloseUserSession(IAppContext env, string securityToken, string password)
        {
            var sid = SecurityToken.GuidFromToken(securityToken);
            return CallableFactory.Call<IRightsApiExtended>().CloseSession(sid);
        }       

        /// <summary>
        /// Passes Guid.Empty as the session id to CloseSession. Which session that closes is
        /// decided by the service.
        /// </summary>
        public bool CloseCurrentSession(IAppContext env)
        {
            return CallableFactory.Call<IRightsApiExtended>().CloseSession(Guid.Empty);
        }

        /// <summary>
        /// Rule step that takes the value of field UserIdField from the current record and creates
        /// a personnel function group with that name through CreatePersFunctionGroupRole.
        /// </summary>
        public bool AddPersFunctionGroupRole(IAppContext env)
        {
            try
            {
                var currentRecord = env.Find<StateTableReader>(RuleArgNames.CurrentRecord);
                if (currentRecord == null)
                {
                    DebugLog.Log(env, LogCategories.Error, "AddPersonalFunctionGroupRole", LangHelper.T("3630#Der aktuelle Datensatz ist null"));
                    return false;
                }

                // On a client the field is read with a null context, matching the client/server
                // idiom used for sessions elsewhere.
                var value = StateTableAccess.GetFieldValue<string>(CallableFactory.IsClient ? null : env, UserIdField, null);

                if (value == null)
                {
                    DebugLog.Log(env, LogCategories.Error, "AddPersonalFunctionGroupRole", LangHelper.T("3669#Es wurde keine Rolle gefunden"));
                    return false;
                }

                // The final result, including the cache clear, comes from
                // CreatePersFunctionGroupRole, which also rejects an empty name.
                return CreatePersFunctionGroupRole(env, value);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "AddPersonalFunctionGroupRole", LangHelper.T("3596#Die Personalfunktionsgruppe konnte nicht richtig hinzugefügt werden"));
                LogWrapper.Write("AddPersFunctionGroupRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Returns the raw token string of the thread's SecurityToken.
        /// </summary>
        public string CurrentSecurityToken(IAppContext env)
        {
            return SecurityToken.FromThread().Token;
        }

        /// <summary>
        /// Creates a role. It succeeds only when AddNewRole returns non-null and the cache clear
        /// succeeds.
        /// </summary>
        public bool AddRole(IAppContext env,
            [ArgInfo("role name", "Rollenname", "Rollenname")]
            string roleName)
        {
            try
            {
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                return CallableFactory.Call<IRightsApiExtended>().AddNewRole(null, roleName, session) != null &&
                       ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "AddRole", LangHelper.T("5836#Die Rolle konnte nicht angelegt werden."));
                LogWrapper.Write("AddRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Adds an existing role to a user, then clears the cache. Whether the role or user exist
        /// is left to the service, and its exceptions become false.
        /// </summary>
        public bool AssignRoleToUser(IAppContext env, string roleName,
            string userId)
        {
            try
            {
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                CallableFactory.Call<IRightsApiExtended>().AddRoleToUser(null, userId, roleName, session);

                return ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "AssignRoleToUser", LangHelper.T("5837#Die Rolle konnte nicht zugeordnet werden."));
                LogWrapper.Write("AssignRoleToUser failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Stores a row restriction on a role. The restriction limits table tblNo to rows where
        /// field fId compares to filtervalue using filterOperator. It refuses tables defined as
        /// DefDbUTrans and returns false for them.
        /// </summary>
        public bool CreateUserRestriction(IAppContext env, string roleName, int tblNo, int fId,
            string filtervalue, string filterOperator)
        {
            try
            {
                var restTbl = DefUtils.DefDb(tblNo);
                // DefUtils.DefDb resolves the table definition for tblNo, and its type decides
                // whether a restriction is allowed at all.
                if (restTbl is DefDbUTrans)
                {
                    DebugLog.Log(env, LogCategories.Info, "CreateUserRestriction",
                        LangHelper.T("5839#Für Unterbewegungen können keine Restriktionen vergeben werden."));
                    LogWrapper.Write(
                        "CreateUserRestriction failed. Für Unterbewegungen können keine Restriktionen vergeben werden.");
                    return false;
                }

                // The restriction targets the definition's database table. Its filter is built
                // from an ItemValue, whose operator text is converted by GetCompareOperator.
                var strdRes = new UserRestriction
                {
                    RestrictionTarget =
                        new DbTableRestrictionTarget(restTbl.DbTable),
                    Filter = new global::CyroTix.Restricts.Helpers.ItemValue
                    {
                        TableNo = tblNo,
                        Fid = fId,
                        CompOp = filterOperator.GetCompareOperator(),
                        CompVal = filtervalue
                    }.GetFilter()
                };

                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                // Persisted together with the role name and the current token's user and install
                // id. Success needs a non-null result and a successful cache clear.
                return CallableFactory.Call<IRightsApiExtended>().PersistRoleRestriction(strdRes, roleName,
                           SecurityToken.FromThread().UserId, SecurityToken.FromThread().InstallId, session) != null &&
                       ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "CreateUserRestriction", LangHelper.T("5830#Die Restriktion konnte nicht angelegt werden."));
                LogWrapper.Write("CreateUserRestriction failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Runs a Func&lt;object, object&gt; as another user. It creates a temporary session for
        /// userId, binds it to the thread while the delegate runs, then removes it. The delegate
        /// receives the whole args array as its single argument. Returns null without running
        /// anything when userId is empty, expression has the wrong type or the caller lacks rights.
        /// </summary>
        public object RunAsUser(IAppContext env, string userId, object expression, params object[] args)
        {
            if (string.IsNullOrEmpty(userId))
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsUser", "userId unzureichend");
                return null;
            }

            // Only the exact delegate type Func<object, object> is accepted. Any other delegate or
            // object is rejected with a log entry and null.
            if (!(expression is Func<object, object> func))
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsUser", "expression unzureichend");
                return null;
            }

            // RunAsUser requires the Administrator global right, checked against the caller's own
            // token before any identity switch. Without it the method logs and returns null
            // without running anything.
            if (!RightsSettings.GetRightSettings(SecurityToken.FromThread()).CheckGlobalRight(GlobalRights.Administrator))
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsUser", "Benutzer hat nicht die erforderlichen Rechte");
                return null;
            }

            // The caller's token supplies the install and mandant for the new session, so the
            // switch stays within the caller's install and mandant.
            var sessionToken = SecurityToken.FromThread();
            SecurityToken token = null;
            try
            {
                var context = CallableFactory.IsClient ? null : env;
                // The session is requested with an empty password string. The returned token
                // string is parsed into a SecurityToken for binding.
                token = SecurityToken.FromString(CallableFactory.Call<IRightsApiExtended>()
                    .CreateSession(sessionToken.InstallId, userId, string.Empty,
                        sessionToken.MandantId, context));
                // On a client the new token must also be registered with the local authenticator,
                // or calls made inside the delegate could not authenticate with it.
                if (CallableFactory.IsClient)
                    ClientSecurityAuthenticator.Instance.AddToken(token);
                // While the binding is active, SecurityToken.FromThread resolves to the temporary
                // user's token. The binding is disposed before the finally block runs.
                using (token.Bind(false))
                {
                    // The personnel function is rebuilt under the temporary identity, so rules
                    // inside the delegate see the target user's function, not the caller's.
                    env.Add(
                        PersonnelFunctionFactory.GetOrCreatePersonnelFunction(null),
                        RuleArgNames.PersonnelFunction,
                        Side.ServerAndClient);

                    return func(args);
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "RunAsUser", "Baustein RunAsUser für Benutzer " + userId + " fehlgeschlagen");
                LogWrapper.Write("Brick RunAsUser failed " + ex.InnerExceptionMessage());
                // Unlike most methods here the exception is rethrown after logging, so a failing
                // delegate stops the calling rule.
                throw;
            }
            finally
            {
                // The token is null only if CreateSession or parsing failed. Otherwise the
                // temporary token is removed on the server and, on a client, from the local
                // authenticator too.
                if (token != null)
                {
                    CallableFactory.Call<IRightsApi>().RemoveSecurityToken(token.Secret);
                    if (CallableFactory.IsClient)
                        ClientSecurityAuthenticator.Instance.RemoveSecurityToken(token.Secret, true);
                }

                // Runs after the binding is gone, so the personnel function in the context is
                // rebuilt again for the thread's identity at that point.
                env.Add(
                    PersonnelFunctionFactory.GetOrCreatePersonnelFunction(null),
                    RuleArgNames.PersonnelFunction,
                    Side.ServerAndClient);
            }
        }

        /// <summary>
        /// Runs a Func&lt;object, object&gt; under a token for mandant clientId, with the same
        /// binding and personnel-function handling as RunAsUser. Returns null when clientId is 0,
        /// expression has the wrong type, or a mandant check fails.
        /// </summary>
        public object RunAsClient(IAppContext env, int clientId, object expression, params object[] args)
        {
            if (0 == clientId)
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsClient", "clientId unzureichend");
                return null;
            }

            if (!(expression is Func<object, object> func))
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsClient", "expression unzureichend");
                return null;
            }

            // Two separate checks apply: the caller needs the mandator right for clientId, and
            // clientId must appear in the caller's mandant id list. The log message treats a
            // missing entry as a deactivated mandant.
            if (!RightsSettings.GetRightSettings(SecurityToken.FromThread()).CheckMandatorRight(clientId))
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsClient", "Benutzer hat nicht die erforderlichen Rechte");
                return null;
            }

            if (!RightsSettings.GetRightSettings(SecurityToken.FromThread()).GetMandantorIdList().Contains(clientId))
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsClient", "Mandant ist deaktiviert");
                return null;
            }

            try
            {
                // The client token comes from the rights service for the mandant. Its string is
                // parsed and, on a client, registered locally before binding.
                var token = SecurityToken.FromString(
                    CallableFactory.Call<IRightsApiExtended>().GetClientToken(clientId, "-1"));
                if (CallableFactory.IsClient)
                    ClientSecurityAuthenticator.Instance.AddToken(token);
                using (token.Bind(false))
                {
                    env.Add(
                        PersonnelFunctionFactory.GetOrCreatePersonnelFunction(null),
                        RuleArgNames.PersonnelFunction,
                        Side.ServerAndClient);

                    return func(args);
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "RunAsClient", $"Baustein RunAsClient für Mandant {clientId} fehlgeschlagen");
                LogWrapper.Write("Brick RunAsClient failed " + ex.InnerExceptionMessage());
                throw;
            }
            finally
            {
                // Restores the personnel function for whatever identity is bound once the client
                // token's binding has ended, whether the delegate succeeded or threw.
                env.Add(
                    PersonnelFunctionFactory.GetOrCreatePersonnelFunction(null),
                    RuleArgNames.PersonnelFunction,
                    Side.ServerAndClient);
            }
        }

        /// <summary>
        /// Creates a personnel function group under roleName. It logs and returns false for an
        /// empty name, otherwise it returns the cache-clear result.
        /// </summary>
        public bool CreatePersFunctionGroupRole(IAppContext env, string roleName)
        {
            try
            {
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                if (string.IsNullOrEmpty(roleName))
                {
                    DebugLog.Log(env, LogCategories.Error, "CreatePersonalFunctionGroupRole", LangHelper.T("5849#Der Rollenname muss angegeben werden."));
                    return false;
                }

                // The second argument to AddNewPersonnelFunctionGroup is passed as null.
                CallableFactory.Call<IRightsApiExtended>().AddNewPersonnelFunctionGroup(roleName, null, session);
                return ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "CreatePersonalFunctionGroupRole", LangHelper.T("3596#Die Personalfunktionsgruppe konnte nicht richtig hinzugefügt werden"));
                LogWrapper.Write("CreatePersonalFunctionGroupRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Grants the listed global rights to a role. A null array or an empty role name returns
        /// false without logging. An empty array is still sent to the service and ends in a cache
        /// clear.
        /// </summary>
        public bool AddGlobalRightsToRole(IAppContext env, string roleName, params int[] globalRightIds)
        {
            try
            {
                if (null == globalRightIds)
                    return false;

                if (string.IsNullOrEmpty(roleName))
                    return false;

                var listGlobalRights = globalRightIds.ToList();

                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                CallableFactory.Call<IRightsApiExtended>().AddGlobalRightsToRole(listGlobalRights, roleName, session);

                return ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "AddGlobalRightsToRole", LangHelper.T("5850#Fehler beim Hinzufügen von Rechten zu einer Rolle."));
                LogWrapper.Write("AddGlobalRightsToRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Grants table rights on table definition defno to a role. The guard rules match
        /// AddGlobalRightsToRole: null ids or an empty role name return false without logging.
        /// </summary>
        public bool AddTableRightsToRole(IAppContext env, string roleName, int defno,
            params int[] tableRightsIds)
        {
            try
            {
                if (null == tableRightsIds)
                    return false;

                if (string.IsNullOrEmpty(roleName))
                    return false;

                var listTableRights = tableRightsIds.ToList();

                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                CallableFactory.Call<IRightsApiExtended>()
                    .AddTableRightsToRole(listTableRights, defno, roleName, session);

                return ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "AddTableRightsToRole", LangHelper.T("5850#Fehler beim Hinzufügen von Rechten zu einer Rolle."));
                LogWrapper.Write("AddTableRightsToRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Runs a Func&lt;object&gt; with the thread token's user restrictions removed, and
        /// restores the restrictions afterwards. It returns the delegate's result and rethrows its
        /// exceptions after logging.
        /// </summary>
        public object ExecuteWithoutUserRestrictions(IAppContext env, object executeExpression)
        {
            // A wrong delegate type throws here, before any restrictions are touched, instead of
            // returning null as the RunAs methods do.
            if (!(executeExpression is Func<object> exec))
            {
                DebugLog.Log(env, LogCategories.Info, "ExecuteWithoutUserRestrictions",
                    LangHelper.T("5910#LambdaPlaceHolder ist nicht korrekt"));
                LogWrapper.Write("LamdbaPlaceHolder in ExecuteWithoutUserRestrictions is buggy");
                throw new Exception("LamdbaPlaceHolder in ExecuteWithoutUserRestrictions is buggy");
            }

            // The current options are cloned without user restrictions and written over the
            // token's set. When the token has no options, nothing is overwritten and the delegate
            // runs as is.
            var restrictionOptions =
                RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread());
            if (null != restrictionOptions)
            {
                var withoutUserRestrictions = restrictionOptions.CloneAndRemoveUserRestrictions();
                RestrictionSet.OverwriteRestrictions(SecurityToken.FromThread(), withoutUserRestrictions);
            }

            try
            {
                return exec();
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "ExecuteWithoutUserRestrictions", LangHelper.T("5911#Fehler beim Ausführen eines Ausdrucks mit entfernten Anwenderrechten"));
                LogWrapper.Write("ExecuteWithoutUserRestrictions failed " + ex.InnerExceptionMessage());
                throw;
            }
            finally
            {
                // Always resets the token's restrictions, including when no override was made or
                // the delegate threw, so the relaxation cannot outlive this call.
                RestrictionSet.ResetRestrictions(SecurityToken.FromThread());
            }
        }

        /// <summary>
        /// True when LicenseGuard reports no client ability, that is, the license covers a single
        /// mandant.
        /// </summary>
        public bool IsSingleClientLicense(IAppContext env)
        {
            return !LicenseGuard.ClientAbility();
        }

        /// <summary>
        /// Runs a Func&lt;object, object&gt; under a token given as a string, with the same binding
        /// and personnel-function handling as RunAsUser. Unlike the other RunAs methods it swallows
        /// exceptions and returns null. An empty token string also returns null after logging.
        /// </summary>
        public object RunAsToken(IAppContext env, string token, object expression, params object[] args)
        {
            if (!(expression is Func<object, object> func))
            {
                DebugLog.Log(env, LogCategories.Error, "RunAsToken", "expression unzureichend");
                return null;
            }

            SecurityToken.FromThread();
            SecurityToken guestToken = null;
            try
            {
                if (string.IsNullOrEmpty(token))
                {
                    DebugLog.Log(env, LogCategories.Error, "RunAsToken", "Benutzer-Session unzulässig");
                    return null;
                }

                guestToken = SecurityToken.FromString(token);

                // The guest token is registered with the local authenticator whether or not the
                // code runs as a client.
                ClientSecurityAuthenticator.Instance.AddToken(guestToken);
                using (guestToken.Bind(false))
                {
                    env.Add(
                        PersonnelFunctionFactory.GetOrCreatePersonnelFunction(null),
                        RuleArgNames.PersonnelFunction,
                        Side.ServerAndClient);

                    return func(args);
                }
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "RunAsToken", "Baustein RunAsToken für fehlgeschlagen");
                LogWrapper.Write("Brick RunAsToken failed " + ex.InnerExceptionMessage());
                return null;
            }
            finally
            {
                // The guest token registered above is removed again; the caller's own token stays.
                if (guestToken != null)
                    ClientSecurityAuthenticator.Instance.RemoveSecurityToken(guestToken.Secret, true);
                env.Add(
                    PersonnelFunctionFactory.GetOrCreatePersonnelFunction(null),
                    RuleArgNames.PersonnelFunction,
                    Side.ServerAndClient);
            }
        }

        /// <summary>
        /// Lists all role names of the current install, flattened with sub-roles through Recurse.
        /// Returns null on any error.
        /// </summary>
        public IList<string> GetRoleList(IAppContext env)
        {
            try
            {
                var token = SecurityToken.FromThread();
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                return Recurse(CallableFactory.Call<IRightsApiExtended>().GetAllRoles(token.InstallId, session?.Id));
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "GetRoleList", LangHelper.T("6584#Rollen konnten nicht korrekt ausgelesen werden."));
                LogWrapper.Write("GetRoleList failed " + ex.InnerExceptionMessage());
                return null;
            }
        }

        /// <summary>
        /// Asks the service whether a role name exists in the current install. Errors are logged
        /// only through LogWrapper and give false.
        /// </summary>
        public bool ExistsRole(IAppContext env, string role)
        {
            try
            {
                var token = SecurityToken.FromThread();
                var session = CallableFactory.IsClient ? null : env.Find<IApiSession>(RuleArgNames.Session);

                return CallableFactory.Call<IRightsApiExtended>().RoleExist(token.InstallId, role, session?.Id);
            }
            catch (Exception ex)
            {
                LogWrapper.Write("ExistsRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        public IList<string> GetSystemUsers(IAppContext env)
        {
            try
            {
                return null;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "GetSystemUsers", "SystemUser konnten nicht ermittelt werden.");
                LogWrapper.Write("GetSystemUsers failed " + ex.InnerExceptionMessage());
                return null;
            }
        }

        /// <summary>
        /// Changes the current user's password. It returns a JSON-shaped string {"status": bool,
        /// "message": " text"} in every case, with a space before the message text. The userId
        /// parameter is not used: the user, install and mandant come from the thread's token.
        /// Checks run in a fixed order and the first failing one decides the message.
        /// </summary>
        public string ChangeUserPassword(IAppContext env, [ArgInfo("userId", "User Id", "")]
            string userId, [ArgInfo("oldPw", "old password", "")]
            string oldPw, [ArgInfo("newPw", "new password", "")]
            string newPw, [ArgInfo("newPw", "new password confirmation", "")]
            string newPwConfirm)
        {
            string message;
            try
            {
                var security = SecurityToken.FromThread();
                // The confirmation must always match, even when no password policy is active.
                if (newPw != newPwConfirm)
                {
                    message = LangHelper.T("3226#Die Passwortwiederholung war nicht korrekt. Geben Sie das Passwort erneut ein.");
                    return "{ \"status\": false, \"message\": \" " + message + "\" }";
                }

                // All later rule checks apply only when the policy is active for the current user
                // and install. Otherwise the password goes straight to hashing.
                if (CallableFactory.Call<IRightsApi>().PasswordPolicyActive(SecurityToken.FromThread().UserId, SecurityToken.FromThread().InstallId))
                {
                    if (newPw == oldPw)
                    {
                        message = LangHelper.T("7618#Das angegebene Passwort darf nicht identisch mit ihrem bisherigen Passwort sein.");
                        return "{ \"status\": false, \"message\": \" " + message + "\" }";
                    }
                    // The minimum length setting defaults to 0, which accepts any length including
                    // an empty password.
                    int lengthSetting = SvoAccessManager.Instance()[0].IntEntry("Security.RightsManagement.MinimumPasswordLength",
                        null, 0);
                    if (newPw.Length < lengthSetting)
                    {
                        message = LangHelper.T("3243#Das Passwort muss mindestens {0} Zeichen lang sein", lengthSetting.ToString(CultureInfo.InvariantCulture));
                        return "{ \"status\": false, \"message\": \" " + message + "\" }";
                    }

                    if (SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.PreventLoginName"))
                    {
                        var loginName = SecurityToken.FromThread().UserId;
                        // Case-insensitive containment: with login "Admin", the password
                        // "myadmin1" is rejected.
                        if (!string.IsNullOrEmpty(loginName) && newPw.ToLower().Contains(loginName.ToLower()))
                        {
                            message = LangHelper.T("7616#Das Passwort darf nicht den Loginnamen enthalten.");
                            return "{ \"status\": false, \"message\": \" " + message + "\" }";
                        }
                    }

                    // The blacklist is one string of terms separated by semicolons, and empty
                    // entries are dropped. With "abc;;123", the password "x123y" fails on "123"
                    // and the message names that term.
                    var settingValue =
                        SvoAccessManager.Instance()[0].StringEntry(
                            "Security.RightsManagement.PwBlackList", LHLangs.Default);
                    if (!string.IsNullOrEmpty(settingValue))
                        foreach (var forbiddenTerm in settingValue.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                            if (newPw.ToLower().Contains(forbiddenTerm.ToLower()))
                            {
                                message = LangHelper.T("8908#Das Passwort darf nicht den Begriff '{0}' enthalten.", forbiddenTerm);
                                return "{ \"status\": false, \"message\": \" " + message + "\" }";
                            }

                    // Four character classes are tested: uppercase A-Z, lowercase a-z, digits and
                    // a fixed set of special characters. Each entry is keyed by its translated
                    // description.
                    if (SvoAccessManager.Instance()[0].BoolEntry("Security.RightsManagement.PwComplexity"))
                    {
                        var dict = new Dictionary<string, bool>();
                        dict.Add(LangHelper.T("7607#Großbuchstaben von A bis Z"),
                            Regex.IsMatch(newPw, @"[A-Z]+"));
                        dict.Add(LangHelper.T("7608#Kleinbuchstaben von a bis z"),
                            Regex.IsMatch(newPw, @"[a-z]+"));
                        dict.Add(LangHelper.T("7609#Ziffern von 0 bis 9"),
                            Regex.IsMatch(newPw, @"[0-9]+"));
                        dict.Add(LangHelper.T("7610#Mindestens ein Sonderzeichen (z.b. !, $, #, %)"),
                            Regex.IsMatch(newPw, @"[-~!=@#§$%&^*()_+{}:|""?`;',./[\]]+"));

                        // lastKey holds the first unmet condition. The method returns only when a
                        // second unmet one appears, so at most one missing class is accepted.
                        // "Abcdefg1" misses only the special class and passes. "Abcdefgh" misses
                        // digits and specials, and the message names digits.
                        var lastKey = "";
                        foreach (var unfulfilledCondition in dict.Where(kvp => kvp.Value != true))
                        {
                            if (lastKey != "")
                            {
                                message = LangHelper.T("7615#Das Passwort entspricht nicht den Komplexitätsrichtlinien. Bedingung {0} nicht erfüllt.", lastKey);
                                return "{ \"status\": false, \"message\": \" " + message + "\" }";
                            }

                            lastKey = unfulfilledCondition.Key;
                        }
                    }
                }
                // The new password is sent as a hash, while the old one goes as a transport hash
                // built with the service's salt. The product version and mandant are passed along.
                var newHash = Util.ComputeHash(newPw);

                var passwordChangeResult =
                    CallableFactory.Call<IRightsApiExtended>().ChangePassword(security.InstallId,
                        Util.GetProductVersion().ToString(), security.MandantId, security.UserId,
                        Util.BuildTransportHash(oldPw, CallableFactory.Call<IRightsApi>().Salt()), newHash, false);

                // A non-empty Message from the service means refusal. It is passed through
                // LangHelper.T before being returned.
                if (!string.IsNullOrEmpty(passwordChangeResult.Message))
                {
                    message = LangHelper.T(passwordChangeResult.Message);
                    return "{ \"status\": false, \"message\": \" " + message + "\" }";
                }

                // The cache is cleared only on success, and its result does not affect the
                // reported status.
                ClearRightsCache(env);
                message = LangHelper.T("723#Das Passwort wurde geändert");
                return "{ \"status\": true, \"message\": \" " + message + "\" }";
            }
            catch (Exception ex)
            {
                // Any exception, including a null new password reaching Length or ToLower,
                // produces a generic untranslated failure message.
                LogWrapper.Write("ChangeUserPassword failed " + ex.InnerExceptionMessage());
                message = "ChangeUserPassword failed";
                return "{ \"status\": false, \"message\": \" " + message + "\" }";
            }
        }

        /// <summary>
        /// Removes a role from a user, then returns the cache-clear result. No session is passed to
        /// the service here.
        /// </summary>
        public bool RemoveRoleFromUser(IAppContext env, string roleName, string userId)
        {
            try
            {
                CallableFactory.Call<IRightsApiExtended>().RemoveRoleFromUser(null, userId, roleName);
                return ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "RemoveRoleFromUser", "RemoveRoleFromUser für user " + userId + " fehlgeschlagen.");
                LogWrapper.Write("RemoveRoleFromUser failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Looks up the USERID for a login name with a parameterized query through the shared
        /// connection pool. Returns null when nothing matches. With several matches only the first
        /// row's first column is used.
        /// </summary>
        public string GetUserIdByLogin(IAppContext env, string login)
        {
            var stm = new Statement(
                "SELECT USERID FROM T_OBJ26 WHERE [LOGIN] = @login",
                new Dictionary<string, object> { { "@login", login } });
            var ds = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(stm);
            if (null == ds || ds.Count <= 0)
                return null;

            return ds.Val2Str(0, 0);
        }

        /// <summary>
        /// Reports whether a client group link record would make a group reach itself. Records of
        /// any other type, and any exception, give false.
        /// </summary>
        public bool HasClientGroupCircularReference(IAppContext env, IRecord record)
        {
            try
            {
                if (!(record is StateTableTransReader stateTable))
                    return false;

                var session = env.Find<IApiSession>(RuleArgNames.Session);
                var changeRangeAdapter = env.Find<IChangeRange>(RuleArgNames.ChangeRange) as ChangeRangeAdapter;

                // Starts the walk from the link record's parent group and looks for the name held
                // in the link's TransDescr field.
                if (RecursiveCheck(stateTable.Parent(changeRangeAdapter, session),
                    stateTable.Value<string>(changeRangeAdapter, FKenns.TransDescr, session), changeRangeAdapter, session))
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                LogWrapper.Write("HasClientGroupCircularReference failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Depth-first search over client group links. It returns true as soon as the parent or any
        /// group reached through ClientGroupToGroupLink records from it has an ObjCatId equal to
        /// groupNameToCheck.
        /// </summary>
        private static bool RecursiveCheck(StateTableObjCatReader parentObject, string groupNameToCheck,
            ChangeRangeAdapter changeRange, IApiSession session)
        {
            // Checking the starting group itself catches a group linked directly to itself.
            if (parentObject.Value<string>(changeRange, FKenns.ObjCatId, session) == groupNameToCheck) return true;

            // Loads the link records for the current group's ObjCatId. Each record's parent is
            // tested and then searched recursively, so the match can lie at any depth.
            foreach (var transRecord in CallableFactory.Call<IRecordApi>().GetTransRecords(NamedTables.ClientGroup, NamedTables.ClientGroupToGroupLink, 11, parentObject.Value<string>(changeRange, FKenns.ObjCatId, session)))
            {
                var parent = transRecord.Parent(changeRange, session);
                if (parent.Value<string>(changeRange, FKenns.ObjCatId, session) == groupNameToCheck)
                    return true;
                if (RecursiveCheck(parent, groupNameToCheck, changeRange, session))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes a role in the thread's install. It returns true whenever the delete call did not
        /// throw; the cache-clear result is ignored.
        /// </summary>
        public bool DeleteRole(IAppContext env,
            [ArgInfo("role name", "Rollenname", "Rollenname")]
            string roleName)
        {
            try
            {
                CallableFactory.Call<IRightsApiExtended>().DeleteRole(SecurityToken.InstallIdFromThread(), roleName);
                ClearRightsCache(env);

                return true;
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "DeleteRole", LangHelper.T("1042#Fehler beim Löschen"));
                LogWrapper.Write("DeleteRole failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Removes a role restriction by rebuilding the same UserRestriction that
        /// CreateUserRestriction would build from these arguments. It refuses DefDbUTrans tables in
        /// the same way.
        /// </summary>
        public bool DeleteUserRestriction(IAppContext env, string roleName, int tblNo, int fId,
string filtervalue, string filterOperator)
        {
            try
            {
                var restTbl = DefUtils.DefDb(tblNo);
                if (restTbl is DefDbUTrans)
                {
                    DebugLog.Log(env, LogCategories.Info, "DeleteUserRestriction",
                        LangHelper.T("10061#Für Unterbewegungen können keine Restriktionen vergeben oder gelöscht werden."));
                    LogWrapper.Write(
                        "DeleteUserRestriction failed. Für Unterbewegungen können keine Restriktionen vergeben oder gelöscht werden.");
                    return false;
                }

                var strdRes = new UserRestriction
                {
                    RestrictionTarget =
                        new DbTableRestrictionTarget(restTbl.DbTable),
                    Filter = new global::CyroTix.Restricts.Helpers.ItemValue
                    {
                        TableNo = tblNo,
                        Fid = fId,
                        CompOp = filterOperator.GetCompareOperator(),
                        CompVal = filtervalue
                    }.GetFilter()
                };

                // Only the filter's XML form and the role name reach the service, so the table,
                // field, value and operator must be the ones used when the restriction was
                // created.
                CallableFactory.Call<IRightsApiExtended>().DeleteRestrictionFromRole(strdRes.Filter2Xml, roleName);

                return ClearRightsCache(env);
            }
            catch (Exception ex)
            {
                DebugLog.Log(env, ex, "DeleteUserRestriction", LangHelper.T("10060#Die Restriktion konnte nicht gelöscht werden."));
                LogWrapper.Write("DeleteUserRestriction failed " + ex.InnerExceptionMessage());
                return false;
            }
        }

        /// <summary>
        /// Counts the sessions known to SecurityTokenManager that pass every enabled filter. Null
        /// entries are skipped. Example: tokenSource Unknown, clientId -1 and all exclusions off
        /// counts every non-null session.
        /// </summary>
        public int GetSessionCount(IAppContext env, TokenSource tokenSource, int clientId, bool excludeChildSessions, bool excludeSystemSessions, bool excludeDatamanagementSessions)
        {
            var count = 0;
            var sessions = SecurityTokenManager.GetAllSessions(true);

            foreach (var session in sessions)
            {
                if (session == null)
                    continue;

                // TokenSource.Unknown acts as a wildcard for the source filter, just as clientId
                // -1 does for the mandant filter.
                if (tokenSource != TokenSource.Unknown && session.TokenSource != tokenSource)
                    continue;

                // With a clientId such as 3, only sessions of mandant 3 are counted.
                if (clientId != -1 && clientId != session.MandantId)
                    continue;

                // These exclusions combine with the source filter. Asking for TokenSource.Child
                // while excluding child sessions always yields 0.
                if (excludeChildSessions && session.TokenSource == TokenSource.Child)
                    continue;

                if (excludeSystemSessions && session.TokenSource == TokenSource.System)
                    continue;

                // Customizer and data management sessions are dropped together under one flag.
                if (excludeDatamanagementSessions && (session.IsCustomizer || session.IsDatamanagement))
                    continue;

                count++;
            }

            return count;
        }

        /// <summary>
        /// Casts an integer to TokenSource without range checking, so scripts can pass enum values
        /// by position.
        /// </summary>
        public TokenSource TokenSourcePicker(IAppContext env, int enumPos)
        {
            return (TokenSource)enumPos;
        }

        public TokenSource GetCurrentTokenSource(IAppContext env)
        {
            return SecurityToken.FromThread().TokenSource;
        }

        /// <summary>
        /// Casts an integer to AuthenticationResult without range checking, so any integer gives a
        /// value of that enum type.
        /// </summary>
        public AuthenticationResult AuthenticationResultPicker(IAppContext env, int enumPos)
        {
            return (AuthenticationResult)enumPos;
        }

        /// <summary>
        /// Bundles the given values into a new AuthenticationRuleResult, taking the result, user
        /// id, locale and world as they are passed.
        /// </summary>
        public AuthenticationRuleResult CreateAuthenticationRuleResult(IAppContext env, AuthenticationResult authenticationResult, string userId, string locale, string defWorld)
        {
            return new AuthenticationRuleResult(authenticationResult, userId, locale, defWorld);
        }

        public bool VerifyPasswordHashAgainstPassword(IAppContext env, string passHash, string nonHashedPassword)
        {
            return false;
        }

        public bool VerifyPasswordHashAgainstPassword2(IAppContext env, string passwordHash, string passwordHashFromDb)
        {
            return false;
        }

        /// <summary>
        /// Flattens a role tree into names depth-first, with each parent before its sub-roles.
        /// Example: A with sub-roles B and C, where B has D, gives [A, B, D, C]. Duplicate names
        /// are kept.
        /// </summary>
        private static List<string> Recurse(IEnumerable<Role> roleList)
        {
            var roleNameList = new List<string>();
            foreach (var role in roleList)
            {
                roleNameList.Add(role.Name);
                // Recursion happens only when the sub-role list is a RoleList with at least one
                // item. Other list types are not descended into.
                if (!(role.SubRoleList is RoleList subRoleList && subRoleList.CountItemsInRoleList() >= 1)) continue;
                roleNameList.AddRange(Recurse(role.SubRoleList));
            }

            return roleNameList;
        }

    }
}
