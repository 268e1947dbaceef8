/*
 * Holds one role read from a database row, with its nested-set bounds, validity period, rights and
 * sub-roles. FillFromDataTableReader fills the row fields and derives IsMulti from the bounds.
 * IsValid checks the period against the current time, and RoleList uses it when searching rights.
 * GetRestrictionManager fetches the role's restriction manager through the rights API once and
 * keeps it, but that cached manager is not serialized with the rest of the role.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using ZalneVio.Common.RightContext;
using CyroTix.Restricts.Manager;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.PersonnelFunction;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common
{
    [Serializable]
    [DebuggerDisplay("Role: {Name}")]
    public sealed class Role
    {
        /// <summary>
        /// Not serialized, so after deserialization it is null and the next GetRestrictionManager
        /// call fetches it again.
        /// </summary>
        [NonSerialized]
        private RestrictionManager _manager;

        private List<RightAdapter> _rights = new List<RightAdapter>();

        private RoleList _subRoles = new RoleList();
        /// <summary>
        /// Builds a new collection on each read, so adding to or removing from it does not change
        /// _subRoles.
        /// </summary>
        public ObservableCollection<Role> SubRoles => new ObservableCollection<Role>(_subRoles.RoleLst);

        public string Name { get; set; }

        /// <summary>
        /// The setter casts with as, so any value that is not a RoleList leaves _subRoles null; the
        /// RoleList searches check for that null.
        /// </summary>
        public IEnumerable<Role> SubRoleList { get { return _subRoles; } set { _subRoles = value as RoleList; } }

        public int RoleLft { get; set; }

        public int RoleRgt { get; set; }

        public Guid ParentRoleId { get; set; }

        public Guid RoleId { get; set; }

        public string RoleTree { get; set; }

        public bool IsMulti { get; set; }

        public bool IsPersFunctionalGroup { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public List<RightAdapter> Rights { get { return _rights; } set { _rights = value; } }

        // FirstLevelGroup Icon is user_group by default, if product specific image is set,
        // this image will be taken
        public string Icon { get; set; }

        public bool PasswordPolicy { get; set; }

        /// <summary>
        /// The first call decides the result: later calls return the stored manager even if
        /// calculateFormulas or apiSession differ. A null apiSession passes a null id.
        /// </summary>
        public RestrictionManager GetRestrictionManager(bool calculateFormulas, IApiSession apiSession = null)
        {
            return (_manager ?? (_manager = CallableFactory.Call<IRightsApiExtended>().GetRestrictionManagerOfRole(
                Name, calculateFormulas, new PersonnelFunction(Name, IsPersFunctionalGroup, ""), apiSession?.Id)));
        }

        public void RemoveTableRights()
        {
            _rights.RemoveAll(elem => elem.GetType() == typeof(TableRight));
        }

        public void RemoveGlobalRights()
        {
            _rights.RemoveAll(elem => elem.GetType() == typeof(GlobalRight));
        }

        /// <summary>
        /// MinValue and MaxValue are the defaults FillFromDataTableReader uses for NULL dates, so a
        /// role with neither date is valid at any time. Both bounds are inclusive; a role ending
        /// today at 18:00 is valid at 17:59 and invalid at 18:01.
        /// </summary>
        public static bool IsValid(Role role)
        {
            // Role is always valid if no start / end date is defined
            if (role.StartDate == DateTime.MinValue && role.EndDate == DateTime.MaxValue)
            {
                return true;
            }

            // Role is valid if the current date lies between start and end date
            if (role.StartDate <= DateTime.Now && role.EndDate >= DateTime.Now)
            {
                return true;
            }

            return false;
        }

        public override string ToString()
        {
            // Joins name and id with an underscore, so two roles with the same name still print
            // differently.
            return Name + "_" + RoleId;
        }

        internal void FillFromDataTableReader(DataTableReader reader)
        {
            Name = reader["NAME"].ToString();
            RoleId = new Guid(reader["G"].ToString());
            RoleTree = reader["ROLETREE"].ToString();
            RoleLft = Convert.ToInt32(reader["LFT"]);
            RoleRgt = Convert.ToInt32(reader["RGT"]);
            // A NULL flag counts as false.
            IsPersFunctionalGroup = reader["PERS_FUNCTIONALGROUP"] != DBNull.Value && Convert.ToBoolean(reader["PERS_FUNCTIONALGROUP"]);
            Icon = reader["ICON"] != DBNull.Value ? reader["ICON"].ToString() : "user_group";
            // Dates are parsed from their string form with DateTime.Parse, which follows the
            // current culture.
            StartDate = reader["STARTDATE"] != DBNull.Value ? DateTime.Parse(reader["STARTDATE"].ToString()) : DateTime.MinValue;
            EndDate = reader["ENDDATE"] != DBNull.Value ? DateTime.Parse(reader["ENDDATE"].ToString()) : DateTime.MaxValue;
            // Unlike the functional-group flag, a NULL PWPOLICY counts as true, so the policy is
            // on unless the column says false.
            PasswordPolicy = reader["PWPOLICY"] == DBNull.Value || Convert.ToBoolean(reader["PWPOLICY"]);

            // If RoleRgt not be RoleLft+1, then it is a group with sub roles
            if (Convert.ToInt32(reader["RGT"]) != Convert.ToInt32(reader["LFT"]) + 1)
            {
                // Nested-set bounds: LFT 3 and RGT 4 enclose nothing, so the role is a leaf; LFT 3
                // and RGT 8 enclose two more roles, so it is a group. IsMulti is only ever set to
                // true here, never reset to false.
                IsMulti = true;
            }
        }
    }
}
