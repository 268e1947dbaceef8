using System;
using System.Collections.Generic;
using CyroTix.Toolkit.Session;
using ZalneVio.Common;
using ZalneVio.Common.RightContext;
using Xunit;

namespace CyroTix.Tests.Part015
{
    /// <summary>What a user's role list grants (RoleList: global, table and field rights, password policy).</summary>
    public class RoleListRulesTests
    {
        /// <summary>
        /// Each role is valid from MinValue to MaxValue, so its dates only matter where a test
        /// narrows them.
        /// </summary>
        private static Role NewRole(string name, params RightAdapter[] rights)
            => new Role { Name = name, RoleId = Guid.NewGuid(), StartDate = DateTime.MinValue, EndDate = DateTime.MaxValue, Rights = new List<RightAdapter>(rights) };

        private static RoleList ListOf(params Role[] roles)
        {
            var list = new RoleList();
            foreach (var role in roles)
                list.AddRole(role);
            return list;
        }

        [Fact]
        public void AdministratorRight_GrantsEveryGlobalTableAndFieldRight()
        {
            // Administrator is the only right given, yet table and field checks on a table and
            // field never named must still pass.
            var list = ListOf(NewRole("Admin", new GlobalRight(new List<int> { (int)GlobalRights.Administrator })));

            Assert.True(list.GlobalRight(GlobalRights.ImportEdit));
            Assert.True(list.TableRight(TableRights.View, 126));
            Assert.True(list.FieldRight(FieldRights.Read, 126, 5));
        }

        [Fact]
        public void TableRight_NeedsEveryRequestedFlag_OnThatTable()
        {
            var list = ListOf(NewRole("Planner", new TableRight(126, TableRights.View)));

            Assert.True(list.TableRight(TableRights.View, 126));
            Assert.False(list.TableRight(TableRights.View, 127));
            // Every requested flag is needed: a role granting only View fails View|Update on the
            // same table.
            Assert.False(list.TableRight(TableRights.View | TableRights.Update, 126));
        }

        [Fact]
        public void SubRoleRights_Count_ButExpiredRolesGrantNothing()
        {
            var parent = NewRole("Team");
            ((RoleList)parent.SubRoleList).AddRole(NewRole("Import", new GlobalRight(new List<int> { (int)GlobalRights.ImportExecute })));
            var expired = NewRole("Old", new GlobalRight(new List<int> { (int)GlobalRights.SelectionEdit }));
            // Start and end both lie in the past, so this role is expired and its SelectionEdit
            // right must not count.
            expired.StartDate = DateTime.Now.AddDays(-10);
            expired.EndDate = DateTime.Now.AddDays(-1);

            var list = ListOf(parent, expired);

            Assert.True(list.GlobalRight(GlobalRights.ImportExecute));
            Assert.False(list.GlobalRight(GlobalRights.SelectionEdit));
            Assert.Same(((RoleList)parent.SubRoleList).RoleLst[0], list.GetRoleByName("Import"));
            // Parents are listed before their sub roles, in the order they were added.
            Assert.Equal(new[] { "Team", "Import", "Old" }, list.FlatList());
        }

        [Fact]
        public void FieldRight_EntryRestrictsTheField_OthersStayOpen()
        {
            // An entry for field 7 takes Write away from that field; field 8 has no entry and
            // stays writable.
            var list = ListOf(NewRole("Clerk", new FieldRight(7, 126, FieldRights.Write)));

            Assert.False(list.FieldRight(FieldRights.Write, 126, 7));
            Assert.True(list.FieldRight(FieldRights.Write, 126, 8));
        }

        [Fact]
        public void PasswordPolicy_IsActiveWhenAValidRoleHasIt()
        {
            var strict = NewRole("Strict");
            strict.PasswordPolicy = true;

            Assert.True(ListOf(NewRole("Loose"), strict).PasswordPolicyActive());
            Assert.False(ListOf(NewRole("Loose")).PasswordPolicyActive());
        }

        [Fact]
        public void AddRole_KeepsOneEntryPerRoleId()
        {
            var role = NewRole("Planner");
            // The same role added twice has the same RoleId and leaves one entry.
            var list = ListOf(role, role);

            Assert.Equal(1, list.CountItemsInRoleList());
        }
    }
}
