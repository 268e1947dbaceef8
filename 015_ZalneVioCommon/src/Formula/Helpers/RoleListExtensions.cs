/*
 * Flattens roles and their nested sub-roles into one list with no duplicate RoleId, keeping
 * first-seen order. Sub-roles are resolved by GetSubRoles through the rights API for the current
 * thread's installation.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using ZalneVio.Common.RightContext;

namespace ZalneVio.Common.Formula.Helpers
{
	public static class RoleListExtensions
	{
		public static List<Role> GetRolesRecursive(this RoleList rolelist)
		{
			// A null list yields an empty list rather than throwing.
			if (rolelist == null)
				return new List<Role>();
			var allRoles = new List<Role>();
			foreach (var role in rolelist)
			{
				if (allRoles.All(r => r.RoleId != role.RoleId))
					allRoles.Add(role);
				foreach (var subrole in GetSubRoles(role))
					if (allRoles.All(r => r.RoleId != subrole.RoleId))
						allRoles.Add(subrole);
			}
			return allRoles;
		}

		public static List<Role> GetRolesRecursive(this Role role)
		{
			var allRoles = new List<Role>();

			if (allRoles.All(r => r.RoleId != role.RoleId))
				allRoles.Add(role);
			foreach (var subrole in GetSubRoles(role))
				if (allRoles.All(r => r.RoleId != subrole.RoleId))
					allRoles.Add(subrole);
			return allRoles;
		}

		/// <summary>
		/// Sub-roles are matched by name against all roles of the caller's installation; a name
		/// with no match is skipped.
		/// </summary>
		static IEnumerable<Role> GetSubRoles(Role role)
		{
			if (!role.SubRoleList.Any())
				return new List<Role>();

			SecurityToken st = SecurityToken.FromThread();
			IReadOnlyList<Role> allRoles = CallableFactory.Call<IRightsApiExtended>().GetAllRoles(st.InstallId);

			var subRolesList = new List<Role>();
			foreach (Role srole in role.SubRoleList)
			{
				Role subrole = allRoles.FirstOrDefault(r => r.Name == srole.Name);
				if (subrole != null)
					subRolesList.Add(subrole);
				// Recursion follows the SubRoleList entries themselves, not the matched
				// installation roles. Each nested level that has sub-roles fetches the full role
				// list again.
				subRolesList.AddRange(GetSubRoles(srole));
			}
			return subRolesList;
		}
	}
}
