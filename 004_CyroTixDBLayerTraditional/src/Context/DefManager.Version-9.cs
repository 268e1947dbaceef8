/*
 * Builds the definition world for one installation. DefDb definitions come from the server through
 * IDefReaderApi or, on a client, from a temp-folder cache that is checked against a guid kept on
 * the server. View lists and ribbons are not loaded here. Two private methods are handed to
 * DataWorld as callbacks, and it calls them by world name when it needs that data. On a client,
 * each world's views are cached as a separate file, and the whole set is deleted whenever the
 * server's view guid no longer matches the local defview.guid.
 */
using System.IO;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.Framework.Session;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db.Hierarchy;
using CyroTix.DefLib.Access.View;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Framework.Logging;
using System.Linq;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter;
using System.Collections.Generic;
using System;
using CyroTix.Toolkit;
using CyroTix.Toolkit.Util;
using DefView = CyroTix.DefLib.Core.View.DefView;

namespace CyroTix.DBLayer.Traditional.Context
{
	[Serializable]
	public class DefManager : IDefManager
	{
		/// <summary>
		/// Names of the files in the client cache folder that hold the last known server guid. The
		/// server keeps its own copies of these guids under the same names.
		/// </summary>
		public const string
			DefViewCacheGuidFile = "defview.guid",
			DefDbCacheGuidFile = "defdb.guid";

		private readonly HiraOrder _hiraOrder;
		private readonly HiraStructure _hirastructure;

		private DataWorld _theWorld;

		public DataWorld DefWorld
		{
			get => _theWorld;
			set => _theWorld = value;
		}

		public CyroTix.DefLib.Access.Db.DefDbWorld DbWorld => _theWorld.DefDbWorld;

		/// <summary>
		/// The security token is not used; the world is looked up only by its name.
		/// </summary>
		public CyroTix.DefLib.Access.View.DefViewWorld UserViewWorld(SecurityToken securityToken, string worldName)
		{
			return _theWorld[worldName];
		}

		/// <summary>
		/// Always returns the standard world named "def", whatever the token.
		/// </summary>
		public CyroTix.DefLib.Access.View.DefViewWorld MainViewWorld(SecurityToken securityToken)
		{
			return _theWorld["def"];
		}

		/// <summary>
		/// The language argument is ignored, so every language gets the same world.
		/// </summary>
		public DataWorld DataWorld(string language)
		{
			return _theWorld;
		}

		/// <summary>
		/// Managers are keyed by installation id.
		/// </summary>
		public IComparable Key => InstallId;

		public string InstallId { get; private set; }

		public DefManager()
		{
		}

		/// <summary>
		/// InstallId is set before the DataWorld is built because both callbacks read it. Every
		/// DefDb is added before DbDefsLoaded runs with the preload flag. The hierarchy order and
		/// structure objects are created only after loading and are then attached to the
		/// DefDbWorld.
		/// </summary>
		public DefManager(string installId, bool preload)
		{
			using (new DebugWatch("creating DefManager for: " + installId + " with preload: " + preload))
			{
				InstallId = installId;;
				_theWorld =
					new DataWorld(installId, DefViewsRequester, RibbonRequester);
				foreach (DefDb defDb in GetDefDbs(installId))
				{
					_theWorld.Add(defDb);
				}
				_theWorld.DbDefsLoaded(preload);

				if (_hiraOrder == null)
				{
					_hiraOrder = new HiraOrder(_theWorld.DefDbWorld);
				}
				_theWorld.DefDbWorld.HiraOrder = _hiraOrder;

				if (_hirastructure == null)
				{
					_hirastructure = new HiraStructure(_theWorld.DefDbWorld);
				}
				_theWorld.DefDbWorld.HiraStructure = _hirastructure;
			}
		}

		/// <summary>
		/// On a client, the cached file is used only when both the cache file and the guid file
		/// exist and the stored text equals the server's defdb guid. A mismatch falls through to a
		/// server read. Any exception deletes both files, logs the error, and also falls through.
		/// On the server, the cache is skipped and the definitions are always read directly.
		/// </summary>
		private IEnumerable<DefDb> GetDefDbs(string installId)
		{
			if (CallableFactory.IsClient)
			{
				// check local cache
				var cacheFileName = Path.Combine(Path.GetTempPath(), "CyroTix", installId, "defdb.file");
				var guidFileName = Path.Combine(Path.GetTempPath(), "CyroTix", installId, DefDbCacheGuidFile);
				if (File.Exists(cacheFileName) && File.Exists(guidFileName))
{
                    try
                    {
                        // request db-guid from server
                        var cacheGuid = File.ReadAllText(guidFileName)!;
                        // ReadDefGuid with true reads the server's defdb guid. If that file is
                        // missing or malformed, it first creates a new one.
                        var serverGuid = CallableFactory.Call<IDefReaderApi>().ReadDefGuid(installId, true)!;

                        if (cacheGuid == serverGuid)
                        {
                            // local is up to date..
                            using (var fs = new FileStream(cacheFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                return WaveFormatter.Deserialize(fs) as IEnumerable<DefDb>;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // delete local files.. might be corrupted..
                        try
                        {
                            File.Delete(cacheFileName);
                            File.Delete(guidFileName);
                        }
                        catch (Exception e)
                        {
                            LogWrapper.LogException(e, "unable to delete local binaries", LogCategories.Info);
                        }

                        LogWrapper.LogException(ex, "error reading defdb cache file", LogCategories.Error, true);
                    }
                }
			}

			// binary updates required
			var result = CallableFactory.Call<IDefReaderApi>().ReadDefDbs(installId);

			// update local cache
			if (CallableFactory.IsClient)
			{
				// Reached after a server read. On a client, the cache folder is created if needed
				// and the fresh result is written, replacing any older file.
				var cachePath = Path.Combine(Path.GetTempPath(), "CyroTix", installId);
				var cacheFileName = Path.Combine(cachePath, "defdb.file");
				var guidFileName = Path.Combine(cachePath, DefDbCacheGuidFile);

				if (!Directory.Exists(cachePath))
				{
					Directory.CreateDirectory(cachePath);
				}

				using (var fs = new FileStream(cacheFileName, FileMode.Create))
				{
					WaveFormatter.Serialize(fs, result);
					fs.Seek(0, SeekOrigin.Begin);
					fs.Close();
				}

				// save guid to guidfile
				var guid = CallableFactory.Call<IDefReaderApi>().WriteDefGuid(installId, Guid.NewGuid(), true);
				// WriteDefGuid stores a new id on the server and returns that exact text. Saving
				// it locally makes the next comparison on this client match.
				File.WriteAllText(guidFileName, guid!);
			}

			return result!;
		}

		/// <summary>
		/// For any world other than "def", the views of "def" are merged in. A "def" view is added
		/// only if its TableNo is not already present, and it is marked IsVirtual. For example, if
		/// the world has table 5 and "def" has tables 5 and 7, only 7 is appended. The "def" list
		/// is fetched from the server, not from the cache.
		/// </summary>
		private IEnumerable<DefView> DefViewsRequester(string name)
		{
			var defviews = GetDefViews(InstallId, name);

			if (name != "def")
			{
				var tableDefViews = CallableFactory.Call<IDefReaderApi>().ReadDefViews(InstallId, "def");
				var viewComparer = new ViewComparer();
				foreach (var tableView in tableDefViews)
				{
					if (!defviews.Contains(tableView, viewComparer))
					{
						tableView.IsVirtual = true;
						defviews.Add(tableView);
					}
				}
			}

			return defviews;
		}

		/// <summary>
		/// On the server, this reads directly. On a client, it first compares the server's view
		/// guid with defview.guid. If they differ, every *.defview.file is deleted and the new guid
		/// is stored, then the lookup continues per world name.
		/// </summary>
		private List<DefView> GetDefViews(string installId, string name)
		{
			if (!CallableFactory.IsClient)
			{
				return CallableFactory.Call<IDefReaderApi>().ReadDefViews(InstallId, name);
			}

			// check local cache
			var cachePath = Path.Combine(Path.GetTempPath(), "CyroTix", installId);
			if (!Directory.Exists(cachePath))
			{
				Directory.CreateDirectory(cachePath);
			}

			var cacheKey = CallableFactory.Call<IDefReaderApi>().ReadDefGuid(installId, false)!;
			var cacheKeyFile = Path.Combine(cachePath, DefViewCacheGuidFile);
			var cacheKeyFileExists = false;
			if (File.Exists(cacheKeyFile))
			{
				// Counts as valid only when the stored text matches the current server guid
				// exactly.
				cacheKeyFileExists = File.ReadAllText(cacheKeyFile) == cacheKey;
			}

			if (!cacheKeyFileExists)
			{
				// remove all local cache-files..
				foreach (var localCacheFile in Directory.GetFiles(cachePath, "*.defview.file"))
				{
					try
					{
						File.Delete(localCacheFile);
					}
					catch (Exception ex)
					{
						LogWrapper.LogException(ex, "error deleting defview cache file " + localCacheFile, LogCategories.Error, true);
					}
				}

				// rewrite new guid..
				try
				{
					File.WriteAllText(cacheKeyFile, cacheKey);
				}
				catch (Exception ex)
				{
					LogWrapper.LogException(ex, "error setting cache key file " + cacheKeyFile, LogCategories.Error, true);
				}
			}

			// see, whether our file exists..
			var fileName = Path.Combine(cachePath, name + ".defview.file");
			// Cache miss: the views are fetched and written to disk. A write failure is only
			// logged, and the fetched list is still returned.
			if (!File.Exists(fileName))
			{
				var result = CallableFactory.Call<IDefReaderApi>().ReadDefViews(InstallId, name);

				try
				{
					using (var fs = new FileStream(fileName, FileMode.Create))
					{
						WaveFormatter.Serialize(fs, result);
						fs.Seek(0, SeekOrigin.Begin);
						fs.Close();
					}
				}
				catch (Exception ex)
				{
					LogWrapper.LogException(ex, "error writing cache file " + fileName, LogCategories.Error, true);
				}

				return result;
			}

			// An unreadable cache file is logged and deleted, and then the views are fetched from
			// the server again.
			try
			{
				using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					var result = WaveFormatter.Deserialize(fs) as List<DefView>;
					fs.Close();
					return result!;
				}
			}
			catch (Exception ex)
			{
				LogWrapper.LogException(ex, "error reading cache file " + fileName, LogCategories.Error, true);
				try
				{
					File.Delete(fileName);
				}
				catch
				{
				}
				return CallableFactory.Call<IDefReaderApi>().ReadDefViews(InstallId, name);
			}
		}

		/// <summary>
		/// Falls back to the ribbon of world "def" and throws only when neither exists. If the name
		/// is "def" in any letter case, the message leaves out the fallback clause.
		/// </summary>
		private Ribbon RibbonRequester(string defWorldName)
		{
			var ribbon = CallableFactory.Call<IDefReaderApi>().ReadViewRibbon(InstallId, defWorldName);
			if (ribbon == null)
			{
				ribbon = CallableFactory.Call<IDefReaderApi>().ReadViewRibbon(InstallId, "def");
			}
			if (ribbon == null)
			{
				throw new Exception($"Cannot find Ribbonx definition for DefWorld \"{defWorldName}"
					+ (defWorldName.ToLower() == "def"
					? "" : "\" or standard DefWorld \"def\""));
			}
			return ribbon;
		}

		/// <summary>
		/// Views count as equal when their TableNo matches, even if their other fields differ.
		/// </summary>
		public class ViewComparer : IEqualityComparer<DefView>
		{
			public bool Equals(DefView view1, DefView view2)
			{
				return view1.TableNo == view2.TableNo;
			}

			public int GetHashCode(DefView view)
			{
				return view.TableNo.GetHashCode();
			}
		}

		/// <summary>
		/// Produces "&lt;build marker&gt;_&lt;guid&gt;". ReadDefGuid accepts a stored value only
		/// when splitting on '_' yields exactly two parts.
		/// </summary>
		public static string BuildCacheId(Guid guid)
		{
			return $"{Util.GetBuildMarker()}_{guid}";
		}
	}
}
