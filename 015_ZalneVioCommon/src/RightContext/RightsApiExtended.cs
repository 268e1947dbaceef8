using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using ZalroNor.Context;
using ZalneVio.Common.ComponentRole;
using ZalneVio.Common.Factory;
using ZalneVio.Common.Formula.Helpers;
using ZalneVio.Common.Persister;
using ZalneVio.Common.Security;
using ZalneVio.Common.Util;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.DefLib.Access.Db;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Restricts.Manager;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Restriction.Impl;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.Network.Lib.Security;
using CyroTix.Server.VfmApi.Lib.Client;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common.RightContext
{
    /// <summary>
    /// Server side of <see cref="IRightsApiExtended"/>: hands on to the installation's <see cref="VfmFactory"/>,
    /// <see cref="RightManagerUtil"/> and <see cref="DbPersister"/> and to the pooled users and roles. A null installId
    /// means the installation of the calling session.
    /// </summary>
    public class RightsApiExtended : IRightsApiExtended
    {
        /// <summary>
        /// A null installId means the installation of the thread's security token.
        /// </summary>
        private static string Install(string installId) => installId ?? SecurityToken.InstallIdFromThread();

        /// <summary>
        /// With no Guid, or when the cache holds nothing that is an IApiSession, the checks run
        /// without a session.
        /// </summary>
        private static IApiSession Session(Guid? apiSessionGuid) =>
            apiSessionGuid != null ? ApiSessionCache.Get(apiSessionGuid.ToString(), null) as IApiSession : null;

        private static User PooledUser(string installId, string username) => UserPool.Instance.Get(new UserKey(installId, username));

        /// <summary>
        /// The token of the calling session for the given client (a child of the session), made once per client and group.
        /// </summary>
        public string GetClientToken(int clientId, string clientGroupId)
        {
            // An existing child token for this client and group is reused, so a second call
            // returns the same token.
            var parent = SecurityToken.FromThread().Secret;
            var token = SecurityTokenAuthenticator.Instance.GetChildToken(parent, clientId, clientGroupId)
                        ?? SecurityTokenAuthenticator.Instance.CreateClientToken(parent, clientId, clientGroupId);
            return token.Token;
        }

        /// <summary>
        /// A session for the user (by user id) and client with his password; an administrator may leave the password
        /// empty (a script running as the user). The installation's licence decides as at every sign-in.
        /// </summary>
        public string CreateSession(string installId, string userId, string password, int mandantId, IAppContext env)
        {
            var caller = SecurityToken.FromThread();
            // A null or empty password both mean a sign-in without a password. Administrator is
            // checked for the caller's own installation and user, not for installId.
            var withoutPassword = string.IsNullOrEmpty(password);
            if (withoutPassword && !CheckGlobalRights(caller.InstallId, caller.UserId, GlobalRights.Administrator))
                throw new AuthenticationException(LangHelper.T("8726#Anmeldung fehlgeschlagen.") + " (" + AuthenticationResult.PasswordInvalid + ")");

            // The transport hash is salted with the factory's temporary salt; without a password
            // no hash is sent, and the last argument tells Authenticate so.
            var pwHash = withoutPassword ? null : CyroTix.Toolkit.Util.Util.BuildTransportHash(password, VfmFactory.GetTempSalt());
            var result = VfmFactoryPool.Instance.Get(installId).Authenticate(userId, pwHash, mandantId, null, null, null, env,
                true, caller.TokenSource, true, withoutPassword);
            // The licence check runs on the authentication result, so the token returned is
            // whatever it lets through.
            return RightsApi.CheckLicence(result, installId, mandantId, caller.TokenSource).Token;
        }

        /// <summary>
        /// Ends the session (the calling one for <see cref="Guid.Empty"/>); false when no such session was known.
        /// </summary>
        public bool CloseSession(Guid token)
        {
            // Guid.Empty means the caller's own session. With no token on the thread the secret
            // stays Empty, and the method returns false.
            var secret = token == Guid.Empty ? SecurityToken.FromThread()?.Secret ?? Guid.Empty : token;
            // An unknown token gives false and nothing is removed.
            if (secret == Guid.Empty || SecurityTokenManager.ResolveToken(secret) == null)
                return false;
            CallableFactory.Call<IRightsApi>().RemoveSecurityToken(secret);
            return true;
        }

        public bool CheckTableRights(string userId, TableRights rightName, int tblNo, Guid? apiSessionGuid = null)
        {
            // Table and field rights are always checked in the caller's installation.
            var installId = Install(null);
            var user = PooledUser(installId, userId);
            // An unknown user yields false rather than an exception.
            return user != null && user.TableRight(rightName, tblNo, installId, Session(apiSessionGuid));
        }

        public bool CheckGlobalRights(string installId, string userId, GlobalRights rightName, Guid? apiSessionGuid = null)
        {
            installId = Install(installId);
            var user = PooledUser(installId, userId);
            // An unknown user yields false, in the given installation or the caller's one.
            return user != null && user.GlobalRight(rightName, installId, Session(apiSessionGuid));
        }

        /// <summary>
        /// Maps the role to the user (once).
        /// </summary>
        public void AddRoleToUser(string installId, string username, string roleName, IApiSession apiSession = null,
            CallSource callSource = CallSource.Server)
        {
            PersistUserRole(Install(installId), username, roleName, false, apiSession);
        }

        public void RemoveRoleFromUser(string installId, string username, string roleName, CallSource callSource = CallSource.Server)
        {
            PersistUserRole(Install(installId), username, roleName, true, null);
        }

        private static void PersistUserRole(string installId, string username, string roleName, bool delete, IApiSession apiSession)
        {
            // An unknown user or role throws before anything is written.
            var user = PooledUser(installId, username) ?? throw new ArgumentException("user " + username + " not found");
            var role = RolePool.Instance.Get(new RoleKey(installId, roleName)) ?? throw new ArgumentException("role " + roleName + " not found");
            DbPersisterPool.Instance.Get(installId).PersistUserRole(user, role, delete, apiSession);
            // Pooled users are dropped so that the next lookup reloads the changed role mapping.
            UserPool.Instance.Clear();
        }

        public RestrictionManager GetRestrictionManagerOfUser(string installId, string username, bool calculateFormulas, Guid? apiSessionGuid = null)
        {
            throw new NotSupportedException();
        }

        public RestrictionManager GetRestrictionManagerOfRole(string roleName, bool calculateFormulas,
            PersonnelFunction personnelFunction, Guid? apiSessionGuid = null)
        {
            // The restriction manager is built for this one role in the caller's installation.
            return VfmFactoryPool.Instance.Get(Install(null)).BuildUpRestrictionManager(new[] { roleName }, Session(apiSessionGuid), calculateFormulas, personnelFunction);
        }

        /// <summary>
        /// The options that limit the calling session's data: its client (all the user's clients with allMandators)
        /// and, unless the user is an administrator, the restrictions of his roles (of the personnel function group's
        /// roles only with isPersFunctionalGroup).
        /// </summary>
        public RestrictionSet GetRestrictionOptions(bool isPersFunctionalGroup, bool allMandators, IApiSession apiSession = null, bool? isAdmin = null)
        {
            var token = SecurityToken.FromThread();
            var vfm = VfmFactoryPool.Instance.Get(token.InstallId);
            // A given isAdmin skips the rights check.
            var admin = isAdmin ?? CheckGlobalRights(token.InstallId, token.UserId, GlobalRights.Administrator, apiSession?.Id);
            var options = new RestrictionSet
            {
                allMandators ? new MandatorRestrictionOption(vfm.GetUserClients(token.UserId, apiSession)) : new MandatorRestrictionOption(token.MandantId)
            };
            // Administrators get only the client option, never role restrictions.
            if (admin)
                return options;

            // Sub roles count too. Distinct builds a role reached through several parents only
            // once.
            var roles = GetRoleListOfUser(token.InstallId, token.UserId, apiSession?.Id).GetRolesRecursive()
                .Where(role => !isPersFunctionalGroup || role.IsPersFunctionalGroup).Select(role => role.Name).Distinct().ToArray();
            // Formulas are calculated here, and only UserRestriction entries become options.
            var restrictions = vfm.BuildUpRestrictionManager(roles, apiSession, true, null).OfType<UserRestriction>().ToList();
            if (restrictions.Count > 0)
            {
                // The world is created only when there is a restriction, and all options share it.
                var world = DefDbWorld.CreateDefDbWorld();
                options.AddRange(restrictions.Select(restriction => new UserRestrictionOption(restriction, world)));
            }
            return options;
        }

        public MandatorRestrictionOption GetAllMandatorRestrictionOption()
        {
            throw new NotSupportedException();
        }

        public RoleList GetRoleListOfUser(string installId, string username, Guid? apiSessionGuid = null, bool domainAuthentication = false)
        {
            return RightManagerUtilPool.Instance.Get(Install(installId)).GetRoleListOfUser(username, Session(apiSessionGuid), domainAuthentication);
        }

        /// <summary>
        /// True if the user has the role or one of its sub roles.
        /// </summary>
        public bool UserHasRole(string installId, string username, string roleName, IApiSession apiSession = null)
        {
            // Names are compared exactly, including case.
            return GetRoleListOfUser(installId, username, apiSession?.Id).GetRolesRecursive().Any(role => role.Name == roleName);
        }

        public List<Role> GetRemainingRoleListOfUser(string installId, string username, IApiSession apiSession = null)
        {
            throw new NotSupportedException();
        }

        public IReadOnlyList<RightAdapter> GetAllRightsOfUser(string installId, string username)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The names of the clients the user may work in.
        /// </summary>
        public IReadOnlyList<string> GetMandatorListOfUser(string username, Guid? apiSessionGuid = null)
        {
            // Client names come from the caller's installation, whatever user is asked about.
            return VfmFactoryPool.Instance.Get(Install(null)).GetUserClientNames(username, Session(apiSessionGuid)).Select(client => client.ClientName).ToList();
        }

        /// <summary>
        /// The clients the calling session's user may work in.
        /// </summary>
        public IReadOnlyList<ClientContext> GetClientContextListOfUser(Guid? apiSessionGuid = null)
        {
            var token = SecurityToken.FromThread();
            return VfmFactoryPool.Instance.Get(token.InstallId).GetUserClientNames(token.UserId, Session(apiSessionGuid));
        }

        public RestrictionSet GetRestrictionOptionsWithClientGroup(string clientGroupId = null)
        {
            throw new NotSupportedException();
        }

        public IReadOnlyList<string> GetMandatorListOfUserSso(string username)
        {
            throw new NotSupportedException();
        }

        public bool IsMandatorAllowedForUser(string username, int mandantid)
        {
            throw new NotSupportedException();
        }

        public IReadOnlyList<string> GetAllMandators(Guid? apiSessionGuid = null)
        {
            throw new NotSupportedException();
        }

        public bool CheckMandatorMapping(string installId, string mandatorName, Role role, IApiSession apiSession = null)
        {
            throw new NotSupportedException();
        }

        public List<User> GetAllUsers(string installId, string[] personalTerms, int limit = 0,
            Dictionary<string, string> filter = null)
        {
            throw new NotSupportedException();
        }

        public User GetUserFromGuid(string installId, string[] personalTerms, string userUniqueId)
        {
            throw new NotSupportedException();
        }

        public IReadOnlyList<Role> GetAllRoles(string installId = null, Guid? apiSessionGuid = null)
        {
            return RightManagerUtilPool.Instance.Get(Install(installId)).GetAllRoles(Session(apiSessionGuid));
        }

        /// <summary>
        /// The name of the role with the given Guid; null when there is none.
        /// </summary>
        public string GetRoleNameById(Guid guid)
        {
            // A Guid matching no role gives null.
            return RightManagerUtilPool.Instance.Get(Install(null)).SearchRoleById(guid)?.Name;
        }

        /// <summary>
        /// Deletes the user and what hangs on him (<see cref="RunAfterDeleteUser"/>).
        /// </summary>
        public void DeleteUser(string installId, Guid userId, string username, IApiSession apiSession = null, CallSource callSource = CallSource.Server)
        {
            installId = Install(installId);
            DbPersisterPool.Instance.Get(installId).DeleteUser(installId, userId, username, null, apiSession);
            // Pooled users are dropped so that the deleted user is no longer served from the pool.
            UserPool.Instance.Clear();
        }

        public void RunAfterDeleteUser(IApiSession apiSession, Guid userId)
        {
            DbPersisterPool.Instance.Get(Install(null)).RunAfterDeleteUser(userId, apiSession);
        }

        public void DeleteRole(string installId, string roleName, CallSource callSource = CallSource.Server)
        {
            installId = Install(installId);
            var role = RolePool.Instance.Get(new RoleKey(installId, roleName)) ?? throw new ArgumentException("role " + roleName + " not found");
            DbPersisterPool.Instance.Get(installId).DeleteRole(role);
            // Deleting a role drops every pool, users included, not only the roles.
            ClearPools();
        }

        public bool UserExist(string installId, string username)
        {
            return RightManagerUtilPool.Instance.Get(Install(installId)).UserExist(username);
        }

        public bool LoginExist(string installId, string username)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stores the user (login and user id the user name) with the password hash; an existing user of that name gets
        /// the new password.
        /// </summary>
        public User AddNewUser(string installId, string username, string password, int mandantId, RestrictionSet restrictionOptions,
            string userId, IApiSession apiSession, CallSource callSource = CallSource.Server)
        {
            installId = Install(installId);
            // Login name and user name are both the given name.
            var user = new User(username) { LoginName = username };
            DbPersisterPool.Instance.Get(installId).PersistUser(user, password, installId, mandantId, restrictionOptions, userId, apiSession);
            // Pooled users are dropped so that the stored user and password are read back from the
            // database.
            UserPool.Instance.Clear();
            return user;
        }

        public bool RoleExist(string installId, string rolename, Guid? apiSessionGuid = null)
        {
            return RightManagerUtilPool.Instance.Get(Install(installId)).RoleExist(rolename, Session(apiSessionGuid));
        }

        /// <summary>
        /// Stores the role as the root of its own tree (an existing role of that name is kept).
        /// </summary>
        public Role AddNewRole(string installId, string roleName, IApiSession apiSession = null, CallSource callSource = CallSource.Server)
        {
            installId = Install(installId);
            // A RoleTree equal to the role's own name makes it the root of its tree.
            var role = new Role { Name = roleName, RoleTree = roleName };
            DbPersisterPool.Instance.Get(installId).PersistRole(role, apiSession);
            RolePool.Instance.Clear();
            return role;
        }

        public void PersistMandatorMapping(string roleName, string mandatorName, bool delete, string vfmUser, string installId, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void ResetPassword(string installId, string userName, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void RenameRole(string oldRoleName, string rolename, string installId, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public Role AddExistingSubRoleToRole(Guid parentRoleId, Guid roleId, string installId, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public User CopyUser(User origUser, string username, string password, string vfmUsername,
            string installId, int mandantId, RestrictionSet restrictionOptions, string userId,
            CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public Role CopyRole(string origRoleName, string rolename, string vfmUsername, string installId, string machineName,
            string envusername, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stores the restriction (a <see cref="UserRestriction"/>) for the role.
        /// </summary>
        public UserRestriction PersistRoleRestriction(object restriction, string roleName, string vfmUser, string installId, IApiSession apiSession = null, CallSource callSource = CallSource.Server)
        {
            // Any object that is not a UserRestriction throws InvalidCastException here; null
            // passes through as null.
            var userRestriction = (UserRestriction)restriction;
            DbPersisterPool.Instance.Get(Install(installId)).PersistRestriction(userRestriction, roleName, vfmUser, apiSession);
            return userRestriction;
        }

        public void DeleteObsoleteRestrictions(Guid restrictionId, string roleName, List<object> restrictionList, string installId, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void RemoveSubRoleFromRole(Role parentRole, Role subRole, string installId, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void GetTableRightsOfRole(string installId, Role role)
        {
            throw new NotSupportedException();
        }

        public void GetGlobalRightsOfRole(string installId, Role role)
        {
            throw new NotSupportedException();
        }

        public void GetFieldRightsOfRole(string installId, Role role)
        {
            throw new NotSupportedException();
        }

        public void SaveGlobalTableFieldRights(string installId, List<RightAdapter> rightList, string roleName,
            CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public List<Role> GetRemainingRoleList(string installId, Role role)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Checks the user's old password (salted hash, as at sign-in; an expired password is no hindrance) and then
        /// stores the new password hash. A refused change comes back as the message; no session is made here, the user
        /// signs in with the new password.
        /// </summary>
        public PasswordChangeResult ChangePassword(string installId, string version, int mandantId, string username,
            string pwHash, string newPw, bool pwExpired)
        {
            // pwChanging lets the check pass where a normal sign-in would be refused for the
            // password change; no app context is given, and the token source is the system.
            var result = VfmFactoryPool.Instance.Get(installId).Authenticate(username, pwHash, mandantId, null, null, null, null, true,
                TokenSource.System, pwChanging: true);
            // A null result and every result other than Succeeded give the same message, so the
            // caller never learns why the check failed.
            if (result?.Item1 != AuthenticationResult.Succeeded)
                return new PasswordChangeResult("8726#Anmeldung fehlgeschlagen.", null);

            // The authentication above made a token only to check the old password; it is removed
            // at once, so no session is left behind.
            SecurityTokenAuthenticator.Instance.RemoveSecurityToken(result.Item2.Secret, true);
            // The new password is stored under the user id the authentication returned, not under
            // the name that was passed in.
            DbPersisterPool.Instance.Get(installId).ChangePassword(result.Item2.UserId, newPw, installId, true);
            return new PasswordChangeResult(null, null);
        }

        public void UpdatePersonalFunctionGroup(string rolename, bool isPersFunctionGroup, string installId, int tblNoPers,
            CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The Guid (T_OBJ26.G) of the user with the user id; <see cref="Guid.Empty"/> when there is none.
        /// </summary>
        public Guid GetUserGuid(string username)
        {
            // Only pooled users are found; any other name gives Guid.Empty.
            return PooledUser(Install(null), username)?.UserId ?? Guid.Empty;
        }

        public Role GetRoleFromGuid(string installId, Guid roleId, bool loadSubRoles = false)
        {
            throw new NotSupportedException();
        }

        public void SetRoleIcon(string iconName, string rolename, string installId, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void AddPersonalFunctionGroup(string roleName, string persFunctionGroupDesc, string installId, int mandantId,
            string[] standardTerms, RestrictionSet restrictionOptions, string userId,
            CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void RenameDomainUser(string installId, string username, string newDomainUserName,
            RestrictionSet restrictionOptions, string userId, int mandantId, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public List<User> GetUserListOfRole(string roleName, string installId, bool implicitMappings = false)
        {
            var util = RightManagerUtilPool.Instance.Get(Install(installId));
            // The role id is looked up by name first and passed along with the name.
            return util.GetUserListOfRole(util.GetRoleId(roleName), roleName, implicitMappings);
        }

        public void AddStandardRole(string username, string userid, string installId, IApiSession apiSession = null, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Stores the role (<see cref="AddNewRole"/>) and marks it a personnel function group.
        /// </summary>
        public void AddNewPersonnelFunctionGroup(string roleName, string installId, IApiSession apiSession = null, CallSource callSource = CallSource.Server)
        {
            installId = Install(installId);
            // AddNewRole already clears the role pool, but the mark is written after it, so the
            // pool is cleared again below.
            AddNewRole(installId, roleName, apiSession);
            DbPersisterPool.Instance.Get(installId).ResetPersonalFunctionGroup(roleName, true);
            RolePool.Instance.Clear();
        }

        public void SaveRoleStartDate(string installId, DateTime startDate, string roleName, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void SaveRoleEndDate(string installId, DateTime endDate, string roleName, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public void SaveRolePasswordPolicy(string installId, bool passwordPolicy, string roleName, CallSource callSource = CallSource.Server)
        {
            throw new NotSupportedException();
        }

        public Guid GetStandardRoleGuid(string installId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds the global rights to those of the role.
        /// </summary>
        public void AddGlobalRightsToRole(IList<int> rightList, string roleName, IApiSession apiSession = null,
            CallSource callSource = CallSource.Server)
        {
            var installId = Install(null);
            // An unknown role throws before any right is changed.
            var role = VfmFactoryPool.Instance.Get(installId).BuildUpRole(roleName, apiSession) ?? throw new ArgumentException("role " + roleName + " not found");
            // Only the first GlobalRight of the role is extended; no other one is touched.
            var globalRight = role.Rights.OfType<GlobalRight>().FirstOrDefault();
            if (globalRight == null)
                role.Rights.Add(new GlobalRight(rightList.Distinct().ToList()));
            else
                globalRight.GblRightList.AddRange(rightList.Where(right => !globalRight.GblRightList.Contains(right)).Distinct());
            // The whole role's global right is written, then the role pool is dropped so it is
            // read back.
            DbPersisterPool.Instance.Get(installId).PersistGlobalRight(role, apiSession);
            RolePool.Instance.Clear();
        }

        /// <summary>
        /// Adds the table rights (flags of <see cref="TableRights"/>) on the table to those of the role.
        /// </summary>
        public void AddTableRightsToRole(IList<int> rightList, int tableNo, string roleName, IApiSession apiSession = null,
            CallSource callSource = CallSource.Server)
        {
            var installId = Install(null);
            var role = VfmFactoryPool.Instance.Get(installId).BuildUpRole(roleName, apiSession) ?? throw new ArgumentException("role " + roleName + " not found");
            // Folds the codes into one flag value by OR, e.g. 1 and 4 give 5. An empty list gives
            // 0: a new table entry then carries no rights, and an existing one is left unchanged.
            var rights = rightList.Aggregate((TableRights)0, (all, right) => all | (TableRights)right);
            var tableRight = role.Rights.OfType<TableRight>().FirstOrDefault(right => right.TblNo == tableNo);
            if (tableRight == null)
                role.Rights.Add(new TableRight(tableNo, rights));
            else
                tableRight.TblRights |= rights;
            // The role's table rights are written, then the role pool is dropped so they are read
            // back.
            DbPersisterPool.Instance.Get(installId).PersistTableRight(role, apiSession);
            RolePool.Instance.Clear();
        }

        public RestrictionSet GetUserRestrictionOptions(string installId, string userName, bool isAdmin, IApiSession apiSession = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Drops the pooled users, roles and the installations' factories, persisters and rights helpers, so that what
        /// is read next comes from the database.
        /// </summary>
        public void ClearPools()
        {
            // Users and roles are dropped first, then the per-installation helpers that load them.
            UserPool.Instance.Clear();
            RolePool.Instance.Clear();
            VfmFactoryPool.Instance.Clear();
            RightManagerUtilPool.Instance.Clear();
            DbPersisterPool.Instance.Clear();
        }

        public void WriteChangeLog(string message)
        {
            throw new NotSupportedException();
        }

        public StateTableObjCatReader GetCurrentUserRecord()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The Guids of the calling session user's roles and their sub roles.
        /// </summary>
        public List<Guid> GetAvailableRoleIds()
        {
            var token = SecurityToken.FromThread();
            // A sub role reached through several parents would appear more than once without
            // Distinct.
            return GetRoleListOfUser(token.InstallId, token.UserId).GetRolesRecursive().Select(role => role.RoleId).Distinct().ToList();
        }

        public IReadOnlyList<AvailabilityData> LoadAvailabilities(string installId, string persFunctionName, bool isPersFunctionalGroup, GlobalRights rightEditAll)
        {
            throw new NotSupportedException();
        }

        public IReadOnlyList<Role> GetRemainingRoleListOfUserInCurrentClient(string installId, string username)
        {
            throw new NotSupportedException();
        }

        public bool CheckFieldRights(string userId, FieldRights rightName, int tblNo, int fId, Guid? apiSessionGuid = null)
        {
            var installId = Install(null);
            var user = PooledUser(installId, userId);
            return user != null && user.FieldRight(rightName, tblNo, fId, installId, Session(apiSessionGuid));
        }

        /// <summary>
        /// The client groups the user may work in, by id. The installation keeps no client groups (no table or setting
        /// of this source defines one), so a user belongs to none.
        /// </summary>
        public Dictionary<string, ClientGroup> GetAllClientGroupsOfUser(string username = null, Guid? apiSessionGuid = null)
        {
            // A new, empty dictionary is made on every call, so callers may change it freely.
            return new Dictionary<string, ClientGroup>();
        }

        public List<Guid> GetUsersWithGlobalRight(GlobalRights globalRight)
        {
            return RightManagerUtilPool.Instance.Get(Install(null)).GetUsersWithGlobalRight(globalRight);
        }

        /// <summary>
        /// Deletes the role's restrictions whose filter is the given one.
        /// </summary>
        public void DeleteRestrictionFromRole(string restrictionXml, string roleName,
            CallSource callSource = CallSource.Server)
        {
            var installId = Install(null);
            // The restrictions are built without calculating formulas and without a session. Every
            // restriction whose filter differs from the given XML (exact ordinal match) is kept;
            // if none match, all are kept.
            var kept = VfmFactoryPool.Instance.Get(installId).BuildUpRestrictionManager(new[] { roleName }, null, false, null)
                .OfType<UserRestriction>().Where(restriction => restriction.Filter2Xml != restrictionXml).ToList();
            // The persister is given the restrictions that remain, not the ones to delete.
            DbPersisterPool.Instance.Get(installId).DeleteObsoleteRestrictions(roleName, kept);
        }
    }
}
