/*
 * Supplies data definitions for one install to a DataWorld, caching them in a file store keyed by
 * install and locale. The constructor loads the DefDbs at once, from the cache when its stored
 * guid matches the server's and otherwise from the server, then attaches hierarchy order and
 * structure objects built over them. View definitions and ribbons are fetched later through
 * callbacks handed to the DataWorld, with views cached per world name the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CyroTix.DefLib.Access;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Hierarchy;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Ribbon;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Formatter.WaveFormatter;
using CyroTix.Toolkit.FileStore;
using CyroTix.Toolkit.Util;
using Unity.Resolution;
using DefDb = CyroTix.DefLib.Core.Db.DefDb;
using DefView = CyroTix.DefLib.Core.View.DefView;
using DefDbWorld = CyroTix.DefLib.Access.Db.DefDbWorld;
using DefViewWorld = CyroTix.DefLib.Access.View.DefViewWorld;

namespace CyroTix.DBLayer.Traditional.Context
{
    public class MobileDefManager : IDefManager
    {
        /// <summary>
        /// Named file store resolved for this install; holds both cached definitions and their guid
        /// files.
        /// </summary>
        private readonly IFileStore _fileStore;
        public const string DefViewCacheGuidFile = "defview.guid";
        public const string DefViewCacheFile = "defview.file";
        public const string DefDbCacheGuidFile = "defdb.guid";
        public const string FileStoreUnityName = "DefStore";

        private readonly HiraOrder _hiraOrder;
        private readonly HiraStructure _hirastructure;

        public DataWorld DefWorld { get; set; }

        public DefDbWorld DbWorld
        {
            get
            {
                return DefWorld.DefDbWorld;
            }
        }

        public DefViewWorld UserViewWorld(SecurityToken securityToken, string worldName)
        {
            return DefWorld[worldName];
        }

        public DefViewWorld MainViewWorld(SecurityToken securityToken)
        {
            return DefWorld["def"];
        }

        /// <summary>
        /// Every language gets the same DataWorld; the locale was fixed from the thread's security
        /// token at construction.
        /// </summary>
        public DataWorld DataWorld(string language)
        {
            return DefWorld;
        }

        public IComparable Key { get { return InstallId; } }

        public string InstallId { get; private set; }

       public string Locale { get; private set; }

        public MobileDefManager(string installId, bool preload)
        {
            _fileStore = UnityBase.Resolve<IFileStore>(FileStoreUnityName, new ParameterOverride("installId", installId));
            InstallId = installId;
            Locale = SecurityToken.FromThread().UiLocale;

            // Views and ribbons are not loaded here; the DataWorld calls DefViewsRequester and
            // RibbonRequester when it needs them.
            DefWorld = new DataWorld(installId,
                new RequestDefViews(DefViewsRequester),
                new RequestRibbon(RibbonRequester));

            foreach (var defdb in GetDefDbs(installId, Locale))
            {
                DefWorld.Add(defdb);
            }

            // Called after every DefDb has been added, with the preload flag passed through from
            // the caller.
            DefWorld.DbDefsLoaded(preload);

            // Built only after the DefDbs are in DefWorld, because HiraOrder and HiraStructure are
            // created from the filled DefDbWorld.
            if (_hiraOrder == null)
            {
                _hiraOrder = new HiraOrder(DefWorld.DefDbWorld);
            }
            DefWorld.DefDbWorld.HiraOrder = _hiraOrder;

            if (_hirastructure == null)
            {
                _hirastructure = new HiraStructure(DefWorld.DefDbWorld);
            }
            DefWorld.DefDbWorld.HiraStructure = _hirastructure;
        }

        /// <summary>
        /// The data file name and the guid file name both include the locale, so each locale
        /// of an install keeps its own guid.
        /// </summary>
        private IEnumerable<DefDb> GetDefDbs(string installId, string locale)
        {
            // Example: install "a" with locale "de" uses a_de_defdb.file and a_de_defdb.guid.
            var defDbFileName = installId + "_" + locale + "_" + "defdb.file";
            var defDbGuidFileName = installId + "_" + locale + "_" + "defdb.guid";

            var fileExists = _fileStore.Exists(defDbFileName);
            var guidFileExists = _fileStore.Exists(defDbGuidFileName);
            if (fileExists && guidFileExists)
            {
                try
                {
                    // check version
                    var localGuid = FileStoreUtil.ReadFile(_fileStore, defDbGuidFileName, Encoding.UTF8);

                    // The server guid acts as the version stamp; a mismatch falls through to a
                    // full reload below.
                    var remoteGuid = CallableFactory.Call<IDefReaderApi>().ReadDefGuid(installId, true);
                    if (localGuid == remoteGuid)
                    {
                        using (var fileStream = _fileStore.LoadFileStreamForReadAsync(defDbFileName))
                        {
                            return WaveFormatter.Deserialize(fileStream) as IEnumerable<DefDb>;
                        }
                    }
                }
                catch(Exception e)
                {
                    try
                    {
                        // A cache that cannot be read is removed so the next start does not hit it
                        // again; deletion errors are logged, and control continues to the server
                        // load.
                        _fileStore.Delete(defDbFileName);
                        _fileStore.Delete(defDbGuidFileName);
                    }
                    catch (Exception ex)
                    {
                        LogWrapper.LogException(ex, "unable to delete local binaries");
                    }
                    LogWrapper.LogException(e, "error reading defdb cache file");
                }
            }

            // nicht im Dateisystem vorhanden, vom Server laden
            var data = CallableFactory.Call<IDefReaderApi>().ReadDefDbs(installId);
            // The guid file is removed before the data is rewritten, so if writing stops midway
            // the pair no longer both exist and the next call reloads from the server.
            _fileStore.Delete(defDbGuidFileName);
            using (var fileStream = _fileStore.LoadFileStreamForWriteAsync(defDbFileName))
            {
                WaveFormatter.Serialize(fileStream, data);
            }
            // The guid is fetched after the data and written last, completing the pair only once
            // the data file is written.
            var guid = CallableFactory.Call<IDefReaderApi>().ReadDefGuid(installId, true);
            FileStoreUtil.WriteFile(_fileStore, defDbGuidFileName, Encoding.UTF8, guid);
            return data;
        }

        private IEnumerable<DefView> DefViewsRequester(string name)
        {
            // GetDefViews runs on a thread-pool task and the caller blocks on Result until it
            // finishes.
            var output = Task.Run(() => GetDefViews(InstallId, Locale, name)).Result;
            if (name == "def")
            {
                return output;
            }

            // For other worlds, def views whose TableNo is missing are appended and marked
            // IsVirtual; with world tables 1,2 and def tables 1,2,3, table 3 is added as virtual.
            var virtualTables = CallableFactory.Call<IDefReaderApi>().ReadDefViews(InstallId, "def");
            var viewComparer = new ViewComparer();
            foreach (var virtualTable in virtualTables)
            {
                if (!output.Contains(virtualTable, viewComparer))
                {
                    virtualTable.IsVirtual = true;
                    output.Add(virtualTable);
                }
            }
            return output;
        }

        private List<DefView> GetDefViews(string installId, string locale, string name)
        {
            // Uses ReadDefGuid with false, unlike the DefDb cache, which passes true.
            var remoteGuid = CallableFactory.Call<IDefReaderApi>().ReadDefGuid(installId, false);
            var guidfileName = installId + "_" + locale + "_" + name + "_" + DefViewCacheGuidFile;
            var cachefileName = installId + "_" + locale + "_" + name + "_" + DefViewCacheFile;
            // A stored guid that differs from the server's removes both files, forcing a fresh
            // read below.
            if (_fileStore.Exists(guidfileName))
            {
                var guid = FileStoreUtil.ReadFile(_fileStore, guidfileName, Encoding.UTF8);
                if (guid != remoteGuid)
                {
                    // entferne Cache
                    _fileStore.Delete(guidfileName);
                    _fileStore.Delete(cachefileName);
                }
            }

            List<DefView> output;

            if (!_fileStore.Exists(cachefileName))
            {
                // The guid file is written before the server read and the cache write, so a failed
                // cache write can leave a guid file without its cache file, which the Exists check
                // treats as a miss next time.
                FileStoreUtil.WriteFile(_fileStore, guidfileName, Encoding.UTF8, remoteGuid);
                output = CallableFactory.Call<IDefReaderApi>().ReadDefViews(InstallId, name);
                try
                {
                    // kill disappeared memos
                    foreach (var defView in output)
                    {
                        // These three views are cleared on the same objects that are returned, so
                        // callers of a fresh load see them as null too.
                        defView.CadView = null;
                        defView.ErbView = null;
                        defView.PropertyView = null;
                    }

                    _fileStore.Delete(cachefileName);
                    using (var fileStream = _fileStore.LoadFileStreamForWriteAsync(cachefileName))
                    {
                        WaveFormatter.Serialize(fileStream, output);
                    }
                }
                catch (Exception ex)
                {
                    // A failed cache write is only logged; the views read from the server are
                    // still returned.
                    LogWrapper.LogException(ex, "error writing cache file " + cachefileName);
                }
                return output;
            }
            try
            {
                using (var fileStream = _fileStore.LoadFileStreamForReadAsync(cachefileName))
                {
                    return WaveFormatter.Deserialize(fileStream) as List<DefView>;
                }
            }
            catch (Exception e)
            {
                // An unreadable cache is dropped along with its guid and the views are read
                // straight from the server without rewriting the cache; the next call writes it
                // again.
                LogWrapper.LogException(e, "error reading cache file " + cachefileName);
                _fileStore.Delete(cachefileName);
                _fileStore.Delete(guidfileName);
                return CallableFactory.Call<IDefReaderApi>().ReadDefViews(InstallId, name);
            }
        }

        private Ribbon RibbonRequester(string defWorldName)
        {
            // Falls back to the def world's ribbon when none exists for the requested world, and
            // throws when neither exists.
            var ribbx = CallableFactory.Call<IDefReaderApi>().ReadViewRibbonFiltered(InstallId, defWorldName);
            if (ribbx == null)
            {
                ribbx = CallableFactory.Call<IDefReaderApi>().ReadViewRibbonFiltered(InstallId, "def");
            }
            if (ribbx == null)
            {
                throw new Exception(
                    "Cannot find Ribbonx definition for DefWorld \"" + defWorldName
                     + (defWorldName.ToLower() == "def" ? "" : "\" or standard DefWorld \"def\""));
            }

            return ribbx;
        }

        public static string BuildCacheId(Guid guid)
        {
            return Util.GetBuildMarker() + "_" + guid;
        }

        /// <summary>
        /// Treats views as equal when their TableNo matches, which DefViewsRequester uses to find
        /// def views absent from a world.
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
    }
}
