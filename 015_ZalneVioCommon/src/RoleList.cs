/*
 * Keeps a list of top-level roles and answers rights questions by walking them and their sub-roles
 * depth first. Roles outside their validity period are skipped together with their whole subtree,
 * and any valid role holding a global right entry of 1 answers yes to every global, table or field
 * query. Global and table rights grant access when found; field rights work the other way, since a
 * matching field right entry turns the answer to false. Each search recurses into a role's
 * SubRoleList, which is a RoleList or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalneVio.Common.RightContext;
using CyroTix.Toolkit.Session;

namespace ZalneVio.Common
{
    [Serializable]
    public sealed class RoleList : IEnumerable<Role>
    {
        private readonly List<Role> _roleLst = new List<Role>();

        public List<Role> RoleLst { get { return _roleLst; } }

        /// <summary>
        /// Duplicates are judged by RoleId alone, so a second role with the same id is silently
        /// ignored even if its name or rights differ.
        /// </summary>
        public void AddRole(Role role)
        {
            if (!_roleLst.Exists(elem => elem.RoleId == role.RoleId))
            {
                _roleLst.Add(role);
            }
        }

        public int CountItemsInRoleList()
        {
            return _roleLst.Count;
        }

        /// <summary>
        /// Role does not override Equals, so this removes only that exact instance, not another
        /// object with the same RoleId.
        /// </summary>
        public void RemoveRole(Role role)
        {
            _roleLst.Remove(role);
        }

        public Role GetRoleByName(string roleName)
        {
            return SearchRolesByName(roleName, _roleLst);
        }

        /// <summary>
        /// Searches depth first: a role's own name, then its sub-roles, before the next sibling.
        /// The comparison is exact and case-sensitive, the first match wins, validity dates are not
        /// checked, and null comes back when nothing matches.
        /// </summary>
        public static Role SearchRolesByName(string roleName, List<Role> roleLst)
        {
            Role role = null;

            foreach (var itmRole in roleLst)
            {
                if (itmRole.Name == roleName)
                {
                    role = itmRole;
                    break;
                }

                if (role == null)
                {
                    var rl = (RoleList)itmRole.SubRoleList;
                    if (rl != null)
                    {
                        role = SearchRolesByName(roleName, rl._roleLst);
                    }
                }
            }

            return role;
        }

        public bool TableRight(TableRights rightName, int tblNo)
        {
            return SearchTableRight(_roleLst, rightName, tblNo);
        }

        public bool GlobalRight(GlobalRights rightName)
        {
            return SearchGlobalRight(_roleLst, rightName);
        }

        /// <summary>
        /// Once bResult is true it stays true: later roles can only set it true again, and their
        /// sub-roles are no longer searched. A false from a sub-list lets the search go on to the
        /// next sibling.
        /// </summary>
        private static bool SearchGlobalRight(List<Role> roleLst, GlobalRights rightName)
        {
            bool bResult = false;

            foreach (var itmRole in roleLst)
            {
                if (!Role.IsValid(itmRole)) continue;

                // A global right entry equal to 1 grants any right, whatever rightName was asked
                // for.
                if (itmRole.Rights.OfType<GlobalRight>().Any(gblRight => gblRight.GblRightList.Any(t => t == 1)))
                {
                    return true;
                }
                if (itmRole.Rights.OfType<GlobalRight>().Any(gblRight => gblRight.GblRightList.Any(t => t == (int)rightName)))
                {
                    bResult = true;
                }

                if (!bResult)
                {
                    var rl = (RoleList)itmRole.SubRoleList;
                    if (rl != null)
                    {
                        bResult = SearchGlobalRight(rl._roleLst, rightName);
                    }
                }
            }

            return bResult;
        }

        public bool PasswordPolicyActive()
        {
            return PasswordPolicyActive(_roleLst);
        }

        /// <summary>
        /// True as soon as any valid role, or any role below a valid role, has PasswordPolicy set;
        /// a role with an invalid period hides its whole subtree. An empty list gives false.
        /// </summary>
        public bool PasswordPolicyActive(List<Role> roleLst)
        {
            bool bResult = false;

            foreach (var itmRole in roleLst)
            {
                if (!Role.IsValid(itmRole)) continue;

                if (itmRole.PasswordPolicy)
                {
                    bResult = true;
                    break;
                }

                // A sub role with an active password policy ends the search at once.
                var rl = (RoleList)itmRole.SubRoleList;
                if (rl != null)
                {
                    bResult = PasswordPolicyActive(rl._roleLst);
                    if (bResult) break;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Same walk as SearchGlobalRight, with the table-right test in place of the global one.
        /// </summary>
        private static bool SearchTableRight(IEnumerable<Role> roleLst, TableRights rightName, int tblNo)
        {
            bool bResult = false;

            foreach (var itmRole in roleLst)
            {
                if (!Role.IsValid(itmRole)) continue;

                if (itmRole.Rights.OfType<GlobalRight>().Any(gblRight => gblRight.GblRightList.Any(t => t == 1)))
                {
                    return true;
                }                
                // The entry must be for the same table and contain every flag in rightName. With
                // rightName 6 an entry of 4 fails, since 4 & 6 is 4, while an entry of 7 passes,
                // since 7 & 6 is 6.
                if (itmRole.Rights.OfType<TableRight>().Any(tblRight => tblRight.TblNo == tblNo && (tblRight.TblRights & rightName) == rightName))
                {
                    bResult = true;
                }

                if (!bResult)
                {
                    var rl = (RoleList)itmRole.SubRoleList;
                    if (rl != null)
                    {
                        bResult = SearchTableRight(rl._roleLst, rightName, tblNo);
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Lists names in pre-order, each role before its sub-roles, with no check for repeats, so
        /// a role reached through two branches appears twice. With no argument it starts from this
        /// list's top-level roles, and validity dates are not checked.
        /// </summary>
        public List<string> FlatList(IEnumerable<Role> roleList = null)
        {
            if (roleList == null) roleList = RoleLst;

            var returnList = new List<string>();
            foreach(var item in roleList)
            {
                returnList.Add(item.Name);
                var rl = (RoleList)item.SubRoleList;
                if (rl != null && rl.CountItemsInRoleList() > 0)
                {
                    returnList.AddRange(FlatList(item.SubRoleList));
                }
            }
            return returnList;
        }

        public bool FieldRight(FieldRights rightName, int tblNo, int fId)
        {
            return SearchFieldRight(_roleLst, rightName, tblNo, fId);
        }

        /// <summary>
        /// Starts at true, so an empty list or one with no matching entries allows the field. A
        /// matching field right entry marks the field as restricted: the result turns false and the
        /// loop stops.
        /// </summary>
        private static bool SearchFieldRight(IEnumerable<Role> roleLst, FieldRights rightName, int tblNo, int fId)
        {
            bool bResult = true;

            foreach (var itmRole in roleLst)
            {
                if (!Role.IsValid(itmRole)) continue;

                if (itmRole.Rights.OfType<GlobalRight>().Any(gblRight => gblRight.GblRightList.Any(t => t == 1)))
                {
                    return true;
                }
                if (itmRole.Rights.OfType<FieldRight>().Any(fldRight => fldRight.TblNo == tblNo && fldRight.FId == fId && (fldRight.FieldRights & rightName) == rightName))
                {
                    bResult = false;
                }

                if (!bResult)
                {
                    break;
                }

                // A false from this sub-list survives: the next valid sibling breaks at the check
                // above, unless it holds the global right of 1, which returns true first.
                var rl = (RoleList)itmRole.SubRoleList;
                if (rl != null)
                {
                    bResult = SearchFieldRight(rl._roleLst, rightName, tblNo, fId);
                }
            }

            return bResult;
        }

        #region IEnumerable<Role> Members

        /// <summary>
        /// Yields straight from the live list, so adding or removing roles during enumeration makes
        /// the list enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerator<Role> GetEnumerator()
        {
            foreach (var role in _roleLst)
            {
                yield return role;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
