/*
 * Exposes package metadata to scripts as a stateless singleton. Each getter reads one field of a
 * PackageInfo and returns a fixed default when the info is null: -1 for the id, an empty string
 * for the texts, and a new empty list for the tables.
 */
using System.Collections.Generic;
using ZalroNor.Context;
using CyroTix.Framework.Session;
using CyroTix.Package.Package;
using CyroTix.Package.Server;
using CyroTix.Server.Network.Lib.Callable;
using PackageInfo = CyroTix.Package.Package.PackageInfo;

namespace CyroTix.Package.Api
{
	public sealed class PackageConfigApi : IPackageConfigApiScripting
	{
		public static readonly IPackageConfigApiScripting Instance = new PackageConfigApi();

		#region PackageInfo

		public int GetPackageInfoId(IAppContext env, PackageInfo info)
		{
			return info?.PackageId ?? -1;
		}

		public string GetPackageInfoShortName(IAppContext env, PackageInfo info)
		{
			return info?.ShortName ?? string.Empty;
		}

		public string GetPackageInfoDescription(IAppContext env, PackageInfo info)
		{
			return info?.Description ?? string.Empty;
		}

		public IList<int> GetPackageInfoTables(IAppContext env, PackageInfo info)
		{
			return info?.Tables ?? new List<int>();
		}

		/// <summary>
		/// Asks the package API for the active packages of the install id bound to the calling
		/// thread. The result depends on that thread's security token, not on env.
		/// </summary>
		public IList<int> GetAllAvailablePackages(IAppContext env)
		{
			return CallableFactory.Call<IPackageApi>().GetActivePackages(SecurityToken.InstallIdFromThread());
		}

		#endregion
	}
}
