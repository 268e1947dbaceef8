/*
 * Serves definition data from files in the installation's data folder, under "defx/db" and
 * "defx/view/<world>". Parsed DefDb lists are cached in memory per installation, while view lists
 * and ribbons are read from disk on every call. It also maintains the guid files that clients
 * compare against their local caches. When installId is null, each method uses the installation of
 * the current thread's security token.
 */
using System.Collections.Generic;
using System.IO;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.DefLib.Core.View.Ribbon.Impl;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.IO;
using CyroTix.Toolkit.Session;
using ZalneVio.Common.Session;
using System;

namespace CyroTix.DBLayer.Traditional.Context
{
	/// <summary>
	/// Server side of definition reading. Parsed database definitions are kept per installation
	/// until a Def cache reset clears all of them.
	/// </summary>
	public class DefReaderApi : IDefReaderApi
	{
		private const string DefFolder = "defx";

		/// <summary>
		/// Keyed by installation id. The reset registered in the static constructor clears every
		/// installation, whatever id it is given.
		/// </summary>
		private static readonly ThreadSafeDictionary<string, List<DefDb>> DefCache = new ThreadSafeDictionary<string, List<DefDb>>();

		private static readonly object GuidLocker = new object();

		static DefReaderApi()
		{
			CacheAggregator.Register(CacheType.Def, (token, installId) => DefCache.Clear());
		}

		/// <summary>
		/// The list is parsed once per installation, and later calls return that same instance
		/// until a Def cache reset.
		/// </summary>
		public List<DefDb> ReadDefDbs(string installId)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;
			return DefCache.TryGetValueOrCreate(installId, () =>
			{
				var path = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId), DefFolder, "db");
				return DefDbWorld.ReadDefDbs(path);
			});
		}

		/// <summary>
		/// No caching here, so each call reads the world's view folder again.
		/// </summary>
		public List<DefView> ReadDefViews(string installId, string defViewWorldName, ViewType viewsToGet = ViewType.Default)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;
			var path = CombineInViewFolder(Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId), DefFolder, "view"), defViewWorldName);
			return DefViewWorld.ReadDefViews(path);
		}

		/// <summary>
		/// Checks for the file through the installation's file system abstraction. It returns null
		/// when the file is missing, and RibbonRequester takes null as a signal to try "def".
		/// </summary>
		public Ribbon? ReadViewRibbon(string? installId, string defViewWorldName)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;
			var path = Path.Combine(CombineInViewFolder(Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId), DefFolder, "view"), defViewWorldName), "ribbon.ribbonx");
			if (!UnityBase.Resolve<IFileSystemFactory>().Create(installId!).FileExists(path))
			{
				return null;
			}
			return XmlSerializerCache.DeserializeFromFile<Ribbon>(path, null!);
		}

		/// <summary>
		/// Modifies the deserialized ribbon in place. In each tab, it keeps only RibbonGroupObject
		/// groups with a positive TableNo for which the current user has the View right. Groups of
		/// any other type are dropped.
		/// </summary>
		public Ribbon? ReadViewRibbonFiltered(string installId, string defViewWorldName)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;
			var path = Path.Combine(CombineInViewFolder(Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId), DefFolder, "view"), defViewWorldName), "ribbon.ribbonx");
			if (!File.Exists(path))
			{
				return null;
			}

			var ribbon = XmlSerializerCache.DeserializeFromFile<Ribbon>(path, null!);
			var rightsSettings = UnityBase.Resolve<IRightsSettingsFactory>().CreateRightsSettings(SecurityToken.FromThread());
			foreach (var ribbonTab in ribbon.RibbonTabs)
			{
				var groups = new List<RibbonGroup>();
				foreach (var group in ribbonTab.RibbonGroups)
				{
					if (group is RibbonGroupObject groupObject)
					{
						if (rightsSettings.CheckTableRight(TableRights.View, groupObject.TableNo) && groupObject.TableNo > 0)
						{
							groups.Add(group);
						}
					}
				}
				ribbonTab.RibbonGroups = groups;
			}

			return ribbon;
		}

		/// <summary>
		/// Rejects world names that resolve outside the view folder. Both paths end with a
		/// separator so that a sibling such as "view2" cannot pass a prefix check against "view".
		/// For example, the folder "/d/defx/view" with the name "../db" gives "/d/defx/db/", which
		/// fails and throws. An empty name resolves to the folder itself and passes.
		/// </summary>
		private static string CombineInViewFolder(string viewFolder, string defViewWorldName)
		{
			var combined = Path.Combine(viewFolder, defViewWorldName);
			var basePath = Path.GetFullPath(viewFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(combined).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException($"Invalid DefWorld name \"{defViewWorldName}\"", nameof(defViewWorldName));
			}
			return combined;
		}

		/// <summary>
		/// The lock makes concurrent callers in this process share one newly written id instead of
		/// each creating their own. An existing file is accepted only when it contains exactly one
		/// underscore. Otherwise it is overwritten with a fresh build-marker id.
		/// </summary>
		public string? ReadDefGuid(string? installId, bool isDefDb)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;
			lock (GuidLocker)
			{
				var path = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId!), DefFolder, isDefDb ? "defdb.guid" : "defview.guid");
				if (File.Exists(path))
				{
					var fileContent = File.ReadAllText(path);
					if (fileContent.Split('_').Length == 2)
					{
						return fileContent;
					}
				}

				var guidString = DefManager.BuildCacheId(Guid.NewGuid());
				File.WriteAllText(path, guidString);
				return guidString;
			}
		}

		/// <summary>
		/// Failures are logged at Info level and swallowed, so callers are never interrupted.
		/// </summary>
		public void DeleteDefGuid(string? installId, bool isDefDb)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;

			try
			{
				var path = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId!), DefFolder, isDefDb ? "defdb.guid" : "defview.guid");
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "error deleting def-guid file", LogCategories.Info, true);
			}
		}

		/// <summary>
		/// Removes the view guid first, then the db guid.
		/// </summary>
		public void DeleteDefGuids(string? installId)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;

			DeleteDefGuid(installId, false);
			DeleteDefGuid(installId, true);
		}

		/// <summary>
		/// Replaces the stored guid without taking GuidLocker. It returns the stored text, which
		/// clients save as their local cache key.
		/// </summary>
		public string? WriteDefGuid(string? installId, Guid guid, bool isDefDb)
		{
			installId = installId ?? SecurityToken.FromThread().InstallId;
			var path = Path.Combine(CallableFactory.Call<IAdminApi>().GetDataPath(installId!), DefFolder, isDefDb ? "defdb.guid" : "defview.guid");
			if(File.Exists(path))
			{
				File.Delete(path);
			}
			var guidString = DefManager.BuildCacheId(guid);
			File.WriteAllText(path, guidString);
			return guidString;
		}
	}
}
