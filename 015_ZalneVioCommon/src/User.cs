/*
 * Holds a user's identity, profile fields and role list, and answers table, global, field and
 * password-policy questions for that user. Each check loads Roles through the factory for the
 * given install id only while Roles is still null, then keeps it on this instance, so later checks
 * reuse it and ignore the installId or session they pass for loading. Table and field checks first
 * ask the rights API whether the user has the Administrator global right, while the global check
 * instead lets the name supervisor in any case pass every check. The role searches themselves are
 * done by RoleList.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZalneVio.Common.Factory;
using ZalneVio.Common.RightContext;
using CyroTix.Restricts.Manager;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common
{
    [Serializable]
    [DebuggerDisplay("User: {UserId}")]
    public class User
    {
        public User(string username)
        {
            Username = username;
        }

        public string Username { get; set; }

        public Guid UserId { get; set; }

        public RoleList Roles { get; set; }

        public string DefPath { get; set; }

        public string Locale { get; set; }

        public string UserType { get; set; }

        public string DomainUserName { get; set; }

        public string LoginName { get; set; }

        public List<string> DomainRoles { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string CostCenter { get; set; }

        public string Department { get; set; }

        public RestrictionManager RestrictionManager { get; set; }

        /// <summary>
        /// If the role list can't be built and stays null, the answer is false.
        /// </summary>
        public bool TableRight(TableRights rightName, int tblNo, string installId, IApiSession apiSession)
        {
            var api = CallableFactory.Call<IRightsApiExtended>();
            // Checks if the user has the Administrator Right
            if (api.CheckGlobalRights(null, Username, GlobalRights.Administrator, apiSession?.Id)) return true;
            // Check rights if the user has the specified tableright
            if (Roles == null)
            {
                var vfm = VfmFactoryPool.Instance.Get(installId);
                Roles = vfm.BuildUpRoleList(this, apiSession, false);
            }

            return Roles != null && Roles.TableRight(rightName, tblNo);
        }

        public bool GlobalRight(GlobalRights rightName, string installId, IApiSession apiSession)
        {
            // Compared after ToLower, so Supervisor and SUPERVISOR also pass; no rights API call
            // is made here, unlike TableRight and FieldRight.
            if (Username.ToLower() == "supervisor") return true;
            // Check rights if the user has the specified globalright
            if (Roles == null)
            {
                var vfm = VfmFactoryPool.Instance.Get(installId);
                Roles = vfm.BuildUpRoleList(this, apiSession, false);
            }

            return Roles != null && Roles.GlobalRight(rightName);
        }


        public bool PasswordPolicyActive(string installId)
        {
            if (Roles == null)
            {
                var vfm = VfmFactoryPool.Instance.Get(installId);
                // No session is available here, so the role list is built with a null session.
                Roles = vfm.BuildUpRoleList(this, null, false);
            }

            return Roles != null && Roles.PasswordPolicyActive();
        }

        public bool FieldRight(FieldRights rightName, int tblNo, int fId, string installId, IApiSession apiSession)
        {
            var api = CallableFactory.Call<IRightsApiExtended>();
            // Checks if the user has the Administrator Right
            if (api.CheckGlobalRights(null, Username, GlobalRights.Administrator, apiSession?.Id)) return true;
            // Check rights if the user has the specified fieldright
            if (Roles == null)
            {
                var vfm = VfmFactoryPool.Instance.Get(installId);
                Roles = vfm.BuildUpRoleList(this, apiSession, false);
            }

            // A null role list gives true here, the opposite of the other checks, since RoleList
            // treats field right entries as restrictions and with no roles none apply.
            return Roles == null || Roles.FieldRight(rightName, tblNo, fId);
        }
    }
}
