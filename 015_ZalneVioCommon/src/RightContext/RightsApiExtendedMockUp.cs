/*
 * Implements IRightsApiExtended with no rights logic of its own: every member packs its
 * parameters, in declared order, into an object array and hands it with the member's name string
 * to the injected proxy's FakeInvoke. Members with a return type cast FakeInvoke's result to that
 * type, and void members discard it. All behaviour, including what gets returned, therefore comes
 * from the proxy given to the constructor. Calls are independent and keep no state between them
 * beyond the proxy reference.
 */
using System;
using System.Collections.Generic;
using CyroTix.Server.Configuration.Domain.Common.DTO;
using CyroTix.Server.Configuration.Lib.ApiService;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.VfmApi.Lib.Client;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;
using ZalneVio.Common.ComponentRole;
using CyroTix.Restricts.Manager;
using CyroTix.Restricts.Option.Impl;
using CyroTix.Restricts.Restriction.Impl;
using ZalroNor.Context;

namespace ZalneVio.Common.RightContext
{
    /// <summary>
    /// The name string is written by hand in each member and must match exactly what the proxy
    /// expects; a typo compiles fine and only shows when the proxy receives it.
    /// </summary>
    public class RightsApiExtendedMockUp : IRightsApiExtended
    {
        /// <summary>
        /// Assigned only in the constructor and never checked for null, so a null proxy makes the
        /// first call of any member throw NullReferenceException.
        /// </summary>
        private IProxy _proxy;

        /// <summary>
        /// Stores the proxy as given; the same instance serves every later call, so anything the
        /// proxy records accumulates across all members.
        /// </summary>
        public RightsApiExtendedMockUp(IProxy proxy)
        {
            _proxy = proxy;
        }

        #region IRightAPIExtended Member

        public RestrictionSet GetUserRestrictionOptions(string installId, string userName, bool isAdmin, IApiSession apiSession)
        {
            // A reference-type cast, so a null result passes through as null, while an object of
            // another type throws InvalidCastException here.
            return (RestrictionSet)_proxy.FakeInvoke("GetUserRestrictionOptions", new object[] { installId, userName, isAdmin, apiSession });
        }

        public void ClearPools()
        {
            // Parameterless members pass an empty array rather than null, so the proxy always gets
            // an array whose length equals the parameter count, zero here.
            _proxy.FakeInvoke("ClearPools", new object[] { });
        }

        public void WriteChangeLog(string message)
        {
            _proxy.FakeInvoke("WriteChangeLog", new object[] { message });
        }

        public StateTableObjCatReader GetCurrentUserRecord()
        {
            // As with other reference casts, the proxy may return null without an exception; the
            // caller then has to handle a missing record.
            return (StateTableObjCatReader)_proxy.FakeInvoke("GetCurrentUserRecord", new object[] { });
        }

        public List<Guid> GetAvailableRoleIds()
        {
            // The cast needs an actual List<Guid> or subclass; a Guid array or another IList<Guid>
            // would throw InvalidCastException.
            return (List<Guid>)_proxy.FakeInvoke("GetAvailableRoleIds", new object[] { });
        }

        public IReadOnlyList<AvailabilityData> LoadAvailabilities(string installId, string persFunctionName,
            bool isPersFunctionalGroup, GlobalRights rightEditAll)
        {
            // Casting to the interface succeeds for any object implementing
            // IReadOnlyList<AvailabilityData>, such as a List<AvailabilityData> or an
            // AvailabilityData[].
            return (IReadOnlyList<AvailabilityData>)_proxy.FakeInvoke("LoadAvailabilities", new object[] { installId, persFunctionName, isPersFunctionalGroup, rightEditAll });
        }

        public IReadOnlyList<Role> GetRemainingRoleListOfUserInCurrentClient(string installId, string username)
        {
            return (IReadOnlyList<Role>)_proxy.FakeInvoke("GetRemainingRoleListOfUserInCurrentClient", new object[] { installId, username });
        }

        public bool CheckFieldRights(string userId, FieldRights rightName, int tblNo, int fId, Guid? apiSessionGuid)
        {
            // Unboxing to bool needs a boxed bool: a null result throws NullReferenceException and
            // a boxed int such as 1 throws InvalidCastException.
            return (bool)_proxy.FakeInvoke("CheckFieldRights", new object[] { userId, rightName, tblNo, fId, apiSessionGuid });
        }

        public Dictionary<string, ClientGroup> GetAllClientGroupsOfUser(string username, Guid? apiSessionGuid)
        {
            // The generic arguments must match exactly; a Dictionary<string, object> holding
            // ClientGroup values still fails the cast.
            return (Dictionary<string, ClientGroup>)_proxy.FakeInvoke("GetAllClientGroupsOfUser", new object[] { username, apiSessionGuid });
        }

        public List<Guid> GetUsersWithGlobalRight(GlobalRights globalRight)
        {
            // The enum value is boxed as GlobalRights, so the proxy sees its type, not just the
            // underlying number.
            return (List<Guid>)_proxy.FakeInvoke("GetUsersWithGlobalRight", new object[] { globalRight });
        }

        public void DeleteRestrictionFromRole(string restrictionXml, string roleName,
            CallSource callSource = CallSource.Server)
        {
            // The default CallSource.Server is put into the array explicitly when the caller omits
            // it, so this slot is never missing or null.
            _proxy.FakeInvoke("DeleteRestrictionFromRole", new object[] { restrictionXml, roleName, callSource });
        }

        public string GetClientToken(int clientId, string clientGroupId)
        {
            return (string)_proxy.FakeInvoke("GetClientToken", new object[] { clientId, clientGroupId });
        }

        public string CreateSession(string installId, string userId, string password, int mandantId, IAppContext env)
        {
            // The password travels inside the array unchanged, next to the mandant number, which
            // is boxed as an int.
            return                 (string)_proxy.FakeInvoke("CreateSession", 
                new object[] {installId, userId, password, mandantId, env});
        }

        public bool CloseSession(Guid token)
        {
            // Both the Guid argument and the bool result are value types, so the token is boxed
            // into the array and a null result throws on unboxing.
            return (bool)_proxy.FakeInvoke("CloseSession", new object[] { token });
        }

        public bool CheckTableRights(string userId, TableRights rightName, int tblNo, Guid? apiSessionGuid)
        {
            // Five parameters become four slots here; table number is boxed as int and the
            // nullable session Guid may be a null entry.
            return (bool)_proxy.FakeInvoke("CheckTableRights", new object[] { userId, rightName, tblNo, apiSessionGuid });
        }

        public bool CheckGlobalRights(string installId, string userId, GlobalRights rightName, Guid? apiSessionGuid)
        {
            // A Guid? without a value boxes to a plain null element, so the proxy cannot tell it
            // apart from any other null argument.
            return (bool)_proxy.FakeInvoke("CheckGlobalRights", new object[] { installId, userId, rightName, apiSessionGuid });
        }

        public void AddRoleToUser(string installId, string username, string roleName, IApiSession apiSession,
            CallSource callSource = CallSource.Server)
        {
            // The session object is placed in the array by reference, so any change the proxy
            // makes to it is visible to the caller.
            _proxy.FakeInvoke("AddRoleToUser", new object[] { installId, username, roleName, apiSession, callSource });
        }

        public void RemoveRoleFromUser(string installId, string username, string roleName,
            CallSource callSource = CallSource.Server)
        {
            // Unlike AddRoleToUser, no session is passed, so the array holds four entries instead
            // of five.
            _proxy.FakeInvoke("RemoveRoleFromUser", new object[] { installId, username, roleName, callSource });
        }

        public RestrictionManager GetRestrictionManagerOfUser(string installId, string username, bool calculateFormulas, Guid? apiSessionGuid)
        {
            // The calculateFormulas flag is only forwarded; whether formulas are evaluated depends
            // entirely on what the proxy returns.
            return (RestrictionManager)_proxy.FakeInvoke("GetRestrictionManagerOfUser", new object[] { installId, username, calculateFormulas, apiSessionGuid });
        }

        public RestrictionManager GetRestrictionManagerOfRole(string roleName, bool calculateFormulas,
            PersonnelFunction personnelFunction, Guid? apiSessionGuid)
        {
            // The PersonnelFunction object goes into the array by reference as the third of four
            // entries.
            return (RestrictionManager)_proxy.FakeInvoke("GetRestrictionManagerOfRole", new object[] { roleName, calculateFormulas, personnelFunction, apiSessionGuid });
        }

        public RestrictionSet GetRestrictionOptions(bool isPersFunctionalGroup, bool allMandators, IApiSession apiSession, bool? isAdmin)
        {
            // isAdmin is a bool?, so a null entry in the fourth slot means no value rather than
            // false.
            return (RestrictionSet)_proxy.FakeInvoke("GetRestrictionOptions", new object[] { isPersFunctionalGroup, allMandators, apiSession, isAdmin });
        }

        public MandatorRestrictionOption GetAllMandatorRestrictionOption()
        {
            // No arguments reach the proxy; the returned option object is cast to
            // MandatorRestrictionOption or fails with InvalidCastException.
            return (MandatorRestrictionOption)_proxy.FakeInvoke("GetAllMandatorRestrictionOption", new object[] { });
        }

        public RoleList GetRoleListOfUser(string installId, string username, Guid? apiSessionGuid, bool domainAuthentication)
        {
            // domainAuthentication is boxed as the last of four entries; a missing result comes
            // back as null RoleList.
            return (RoleList)_proxy.FakeInvoke("GetRoleListOfUser", new object[] { installId, username, apiSessionGuid, domainAuthentication });
        }

        public bool UserHasRole(string installId, string username, string roleName, IApiSession apiSession)
        {
            // A null result throws NullReferenceException on the bool unboxing instead of reading
            // as false.
            return (bool)_proxy.FakeInvoke("UserHasRole", new object[] { installId, username, roleName, apiSession });
        }

        public List<Role> GetRemainingRoleListOfUser(string installId, string username, IApiSession apiSession)
        {
            // Needs an actual List<Role>, stricter than GetRemainingRoleListOfUserInCurrentClient,
            // which accepts any IReadOnlyList<Role>.
            return (List<Role>)_proxy.FakeInvoke("GetRemainingRoleListOfUser", new object[] { installId, username, apiSession });
        }

        public IReadOnlyList<RightAdapter> GetAllRightsOfUser(string installId, string username)
        {
            return (IReadOnlyList<RightAdapter>)_proxy.FakeInvoke("GetAllRightsOfUser", new object[] { installId, username });
        }

        public IReadOnlyList<string> GetMandatorListOfUser(string username, Guid? apiSessionGuid)
        {
            // Any string collection implementing IReadOnlyList<string>, including a string array,
            // satisfies this cast.
            return (IReadOnlyList<string>)_proxy.FakeInvoke("GetMandatorListOfUser", new object[] { username, apiSessionGuid });
        }

        public IReadOnlyList<ClientContext> GetClientContextListOfUser(Guid? apiSessionGuid)
        {
            return (IReadOnlyList<ClientContext>)_proxy.FakeInvoke("GetClientContextListOfUser", new object[] { apiSessionGuid });
        }

        public RestrictionSet GetRestrictionOptionsWithClientGroup(string clientGroupId = null)
        {
            // When clientGroupId is omitted the array still has one element, null, so its length
            // stays 1 rather than 0.
            return (RestrictionSet)_proxy.FakeInvoke("GetRestrictionOptionsWithClientGroup", new object[] { clientGroupId });
        }

        public IReadOnlyList<string> GetMandatorListOfUserSso(string username)
        {
            return (IReadOnlyList<string>)_proxy.FakeInvoke("GetMandatorListOfUserSso", new object[] { username });
        }

        public bool IsMandatorAllowedForUser(string username, int mandantid)
        {
            // mandantid is boxed as int; a boxed long or short from the proxy would not unbox to
            // bool and would throw.
            return (bool)_proxy.FakeInvoke("IsMandatorAllowedForUser", new object[] { username, mandantid });
        }

        public IReadOnlyList<string> GetAllMandators(Guid? apiSessionGuid)
        {
            return (IReadOnlyList<string>)_proxy.FakeInvoke("GetAllMandators", new object[] { apiSessionGuid });
        }

        public bool CheckMandatorMapping(string installId, string mandatorName, Role role,  IApiSession apiSession)
        {
            return (bool)_proxy.FakeInvoke("CheckMandatorMapping", new object[] { installId, mandatorName, role, apiSession });
        }

        public List<User> GetAllUsers(string installId, string[] personalTerms, int limit, Dictionary<string, string> filter)
        {
            // The string array and the filter dictionary each occupy one slot, so four entries
            // reach the proxy rather than the terms spread out.
            return (List<User>)_proxy.FakeInvoke("GetAllUsers", new object[] { installId, personalTerms, limit, filter });
        }

        public User GetUserFromGuid(string installId, string[] personalTerms, string userUniqueId)
        {
            // userUniqueId is forwarded as a string, not parsed into a Guid before the call.
            return (User)_proxy.FakeInvoke("GetUserFromGuid", new object[] { installId, personalTerms, userUniqueId });
        }

        public IReadOnlyList<Role> GetAllRoles(string installId, Guid? apiSessionGuid)
        {
            return (IReadOnlyList<Role>)_proxy.FakeInvoke("GetAllRoles", new object[] { installId, apiSessionGuid });
        }

        public String GetRoleNameById(Guid guid)
        {
            // Uses System.String, which is the same type as string, so the cast behaves like every
            // other string cast.
            return (String)_proxy.FakeInvoke("GetRoleNameById", new object[] { guid });
        }

        public void DeleteUser(string installId, Guid userId, string username, IApiSession apiSession,
            CallSource callSource = CallSource.Server)
        {
            // Both the user Guid and the username are forwarded; nothing checks that they refer to
            // the same user.
            _proxy.FakeInvoke("DeleteUser", new object[] { installId, userId, username, apiSession, callSource });
        }

        public void RunAfterDeleteUser(IApiSession apiSession, Guid userId)
        {
            // Session comes first here, then the Guid, unlike DeleteUser where installId leads.
            _proxy.FakeInvoke("RunAfterDeleteUser", new object[] { apiSession, userId });
        }

        public void DeleteRole(string installId, String roleName, CallSource callSource = CallSource.Server)
        {
            // The array has three entries, the last being the callSource default when omitted.
            _proxy.FakeInvoke("DeleteRole", new object[] { installId,roleName,callSource });
        }

        public bool UserExist(string installId, string username)
        {
            // Both existence checks send identical argument shapes and differ only by the name
            // string.
            return (bool)_proxy.FakeInvoke("UserExist", new object[] { installId, username });
        }

        public bool LoginExist(string installId, string username)
        {
            return (bool)_proxy.FakeInvoke("LoginExist", new object[] { installId, username });
        }

        public User AddNewUser(string installId, string username, string password, int mandantId,
            RestrictionSet restrictionOptions, string userId, IApiSession apiSession,
            CallSource callSource = CallSource.Server)
        {
            // Eight entries are sent in parameter order, with the RestrictionSet and the session
            // placed by reference.
            return (User)_proxy.FakeInvoke("AddNewUser", new object[] { installId,username, password, mandantId, restrictionOptions,
                userId, apiSession, callSource });
        }

        public bool RoleExist(string installId, string rolename, Guid? apiSessionGuid)
        {
            // A nullable session Guid again shows up as null when absent.
            return (bool)_proxy.FakeInvoke("RoleExist", new object[] { installId, rolename, apiSessionGuid });
        }

        public Role AddNewRole(string installId, string roleName, IApiSession apiSession,
            CallSource callSource = CallSource.Server)
        {
            // The returned Role is whatever object the proxy supplies, cast without copying.
            return (Role)_proxy.FakeInvoke("AddNewRole", new object[] { installId, roleName, apiSession, callSource });
        }

        public void PersistMandatorMapping(string roleName, string mandatorName, bool delete, string vfmUser,
            string installId, CallSource callSource = CallSource.Server)
        {
            // installId sits fifth here, after the delete flag and vfmUser, so a proxy reading
            // arguments by position must expect this order.
            _proxy.FakeInvoke("PersistMandatorMapping", new object[] { roleName, mandatorName, delete, vfmUser,installId, callSource });
        }

        public void ResetPassword(string installId, string userName, CallSource callSource = CallSource.Server)
        {
            // The array holds only three entries: installId, user name and callSource.
            _proxy.FakeInvoke("ResetPassword", new object[] { installId, userName, callSource });
        }

        public void RenameRole(string oldRoleName, string rolename, string installId, CallSource callSource = CallSource.Server)
        {
            // The old name comes before the new name and installId is third, again unlike members
            // where installId leads.
            _proxy.FakeInvoke("RenameRole", new object[] { oldRoleName, rolename, installId, callSource });
        }

        public Role AddExistingSubRoleToRole(Guid parentRoleId, Guid roleId, string installId,
            CallSource callSource = CallSource.Server)
        {
            // Two Guids are boxed as the first two entries, parent before child; swapping them at
            // the call site is not caught here.
            return
                (Role)
                    _proxy.FakeInvoke("AddExistingSubRoleToRole",
                        new object[] { parentRoleId, roleId, installId, callSource });
        }

        public User CopyUser(User origUser, string username, string password, string vfmUsername, string installId,
            int mandantId, RestrictionSet restrictionOptions, string userId, 
            CallSource callSource = CallSource.Server)
        {
            // The original User object is passed by reference, followed by eight further values,
            // nine entries in all.
            return
                (User)
                    _proxy.FakeInvoke("CopyUser",
                        new object[]
                        {
                            origUser, username, password, vfmUsername, installId, mandantId, restrictionOptions,
                            userId, callSource
                        });
        }

        public Role CopyRole(string origRoleName, string rolename, string vfmUsername, string installId, string machineName, string envusername,
            CallSource callSource = CallSource.Server)
        {
            // Seven entries, including machineName and envusername, which no other member of this
            // class forwards.
            return
                (Role)
                    _proxy.FakeInvoke("CopyRole",
                        new object[]
                        {
                            origRoleName, rolename, vfmUsername, installId, machineName, envusername, callSource
                        });
        }

        public UserRestriction PersistRoleRestriction(object restriction, string roleName, string vfmUser,
            string installId, IApiSession apiSession, CallSource callSource = CallSource.Server)
        {
            // restriction is typed object, so any value, including null, is placed in the first
            // slot unchecked.
            return (UserRestriction)_proxy.FakeInvoke("PersistRoleRestriction", new object[] { restriction, roleName, vfmUser, installId, apiSession, callSource });
        }

        public void DeleteObsoleteRestrictions(Guid restrictionId, string roleName, List<object> restrictionList,
            string installId, CallSource callSource = CallSource.Server)
        {
            // The list is forwarded as a single element, not expanded into separate array entries.
            _proxy.FakeInvoke("DeleteObsoleteRestrictions", new object[] { restrictionId, roleName, restrictionList, installId, callSource });
        }

        public void RemoveSubRoleFromRole(Role parentRole, Role subRole, string installId,
            CallSource callSource = CallSource.Server)
        {
            _proxy.FakeInvoke("RemoveSubRoleFromRole",
                        new object[] { parentRole, subRole, installId, callSource });
        }

        public void GetTableRightsOfRole(string installId, Role role)
        {
            // Despite returning void, it still calls the proxy; any result is discarded, so
            // effects can only come from the proxy or changes it makes to the passed Role.
            _proxy.FakeInvoke("GetTableRightsOfRole", new object[] { installId, role });
        }

        public void GetGlobalRightsOfRole(string installId, Role role)
        {
            // Same pattern as GetTableRightsOfRole, differing only in the name string.
            _proxy.FakeInvoke("GetGlobalRightsOfRole", new object[] { installId, role });
        }

        public void GetFieldRightsOfRole(string installId, Role role)
        {
            // Same pattern again; the proxy result, if any, is dropped.
            _proxy.FakeInvoke("GetFieldRightsOfRole", new object[] { installId, role });
        }

        public void SaveGlobalTableFieldRights(string installId, List<RightAdapter> rightList, string roleName,
            CallSource callSource = CallSource.Server)
        {
            // The whole list of rights goes in one slot, before roleName and callSource.
            _proxy.FakeInvoke("SaveGlobalTableFieldRights", new object[] { installId, rightList, roleName, callSource });
        }

        public List<Role> GetRemainingRoleList(string installId, Role role)
        {
            // Requires an actual List<Role>; an array of roles from the proxy would throw
            // InvalidCastException.
            return (List<Role>)_proxy.FakeInvoke("GetRemainingRoleList", new object[] { installId, role });
        }

        public PasswordChangeResult ChangePassword(string installId, string version, int mandantId, string username, string pwHash, string newPw,
            bool pwExpired)
        {
            // Seven entries in order, with both the hash and the new password forwarded as given
            // and the expiry flag last.
            return
                (PasswordChangeResult)
                    _proxy.FakeInvoke("ChangePassword",
                        new object[] { installId, version, mandantId, username, pwHash, newPw, pwExpired });
        }

        public void UpdatePersonalFunctionGroup(string rolename, bool isPersFunctionGroup, string installId,
            int tblNoPers, CallSource callSource = CallSource.Server)
        {
            // tblNoPers is boxed as int in the fourth slot.
            _proxy.FakeInvoke("UpdatePersonalFunctionGroup", new object[] { rolename, isPersFunctionGroup, installId, tblNoPers, callSource });
        }

        public Guid GetUserGuid(string username)
        {
            // Unboxing to Guid means a null result throws NullReferenceException; a missing user
            // can only come back as some Guid value, such as Guid.Empty.
            return (Guid)_proxy.FakeInvoke("GetUserGuid", new object[] { username });
        }

        public Role GetRoleFromGuid(string installId, Guid roleId, bool loadSubRoles)
        {
            // loadSubRoles is only forwarded; whether sub-roles are filled depends on the returned
            // object.
            return (Role)_proxy.FakeInvoke("GetRoleFromGuid", new object[] { installId, roleId, loadSubRoles });
        }

        public void SetRoleIcon(string iconName, string rolename, string installId, 
            CallSource callSource = CallSource.Server)
        {
            _proxy.FakeInvoke("SetRoleIcon", new object[] { iconName, rolename, installId, callSource });
        }

        public void AddPersonalFunctionGroup(string roleName, string persFunctionGroupDesc, string installId,
            int mandantId, string[] standardTerms, RestrictionSet restrictionOptions, string userId, CallSource callSource = CallSource.Server)
        {
            // The standardTerms array and RestrictionSet each take one slot, giving eight entries
            // in total.
            _proxy.FakeInvoke("AddPersonalFunctionGroup", new object[] { roleName, persFunctionGroupDesc, installId, mandantId, standardTerms, restrictionOptions, userId, callSource });
        }

        public void RenameDomainUser(string installId, string username, string newDomainUserName,
            RestrictionSet restrictionOptions, string userId, int mandantId, CallSource callSource = CallSource.Server)
        {
            // mandantId comes sixth here, after userId, unlike AddNewUser where it follows the
            // password.
            _proxy.FakeInvoke("RenameDomainUser", new object[] { installId, username, newDomainUserName, restrictionOptions, userId, mandantId, callSource });
        }

        public List<User> GetUserListOfRole(string roleName, string installId, bool implicitMappings)
        {
            // implicitMappings is boxed as the third entry; the result must be an actual
            // List<User>.
            return (List<User>)_proxy.FakeInvoke("GetUserListOfRole", new object[] { roleName, installId, implicitMappings });
        }

        public void AddStandardRole(string username, string userid, string installId, IApiSession apiSession,
            CallSource callSource = CallSource.Server)
        {
            // Note the lowercase userid parameter is sent second, after username.
            _proxy.FakeInvoke("AddStandardRole", new object[] { username, userid, installId, apiSession, callSource });
        }

        public void AddNewPersonnelFunctionGroup(string roleName, string installId, IApiSession apiSession, CallSource callSource = CallSource.Server)
        {
            _proxy.FakeInvoke("AddNewPersonnelFunctionGroup", new object[] { roleName, installId, apiSession, callSource });
        }

        public void SaveRoleStartDate(string installId, DateTime startDate, string roleName,
            CallSource callSource = CallSource.Server)
        {
            // The DateTime is boxed, so the array holds its own copy of the value.
            _proxy.FakeInvoke("SaveRoleStartDate", new object[] { installId, startDate, roleName, callSource });
        }

        public void SaveRoleEndDate(string installId, DateTime endDate, string roleName,
            CallSource callSource = CallSource.Server)
        {
            // Mirrors SaveRoleStartDate with the end date in the second slot.
            _proxy.FakeInvoke("SaveRoleEndDate", new object[] { installId, endDate, roleName, callSource });
        }

        public void SaveRolePasswordPolicy(string installId, bool passwordPolicy, string roleName,
            CallSource callSource = CallSource.Server)
        {
            // The policy flag is boxed as bool in the second slot.
            _proxy.FakeInvoke("SaveRolePasswordPolicy", new object[] { installId, passwordPolicy, roleName, callSource });
        }

        public Guid GetStandardRoleGuid(string installId)
        {
            // A null result fails on the Guid unboxing just like GetUserGuid.
            return (Guid)_proxy.FakeInvoke("GetStandardRoleGuid", new object[] { installId });
        }

        public void AddGlobalRightsToRole(IList<int> rightList, string roleName, IApiSession apiSession,
            CallSource callSource = CallSource.Server)
        {
            // The IList<int> of right numbers is forwarded as one element, not spread.
            _proxy.FakeInvoke("AddGlobalRightsToRole", new object[] { rightList, roleName, apiSession, callSource });
        }

        public void AddTableRightsToRole(IList<int> rightList, int tableNo, string roleName, IApiSession apiSession,
            CallSource callSource = CallSource.Server)
        {
            // The table number sits between the rights list and the role name.
            _proxy.FakeInvoke("AddTableRightsToRole", new object[] { rightList, tableNo, roleName, apiSession, callSource });
        }
        #endregion

    }
}
