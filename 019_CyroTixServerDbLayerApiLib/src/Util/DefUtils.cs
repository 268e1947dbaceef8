/*
 * Static helpers that look up definition metadata for database tables, fields and views by table
 * number, taking the current installation and definition world from the thread's SecurityToken.
 * Table, field and type-check helpers all go through DbWorld, which caches one DefDbWorld per
 * installation id. View helpers go through ViewWorld, which caches DefViewWorld objects per
 * installation and view world name. A callback registered in the static constructor clears both
 * caches when the Def cache type is invalidated, and lookups for unknown table or field numbers
 * mostly return null, false, 0 or an empty value.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Toolkit.Cache;
using CyroTix.Toolkit.Server;
using DefDb = CyroTix.DefLib.Access.Db.DefDb;

namespace CyroTix.Server.DbLayer.Api.Lib.Util
{
    public static class DefUtils
    {
        /// <summary>
        /// Keyed by installation id; entries are built lazily by DbWorld and removed by ClearCache.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, DefDbWorld> DbWorldCache = new ThreadSafeDictionary<string, DefDbWorld>();
        /// <summary>
        /// Outer key is the installation id, inner key the view world name; the inner plain
        /// Dictionary is only read or written while holding the lock on DbWorldCache.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, Dictionary<string, DefViewWorld>> ViewWorldCache = new ThreadSafeDictionary<string, Dictionary<string, DefViewWorld>>();

        static DefUtils()
        {
            // On Def cache invalidation a client first asks the admin API to clear the Def cache;
            // then the def guids of the installation are deleted, the local caches are dropped
            // through ClearCache and the web cache is told to refresh.
            CacheAggregator.Register(CacheType.Def, (token, installId) =>
            {
                if (CallableFactory.IsClient)
                {
                    CallableFactory.Call<IAdminApi>().ClearCache(CacheType.Def);
                }

                CallableFactory.Call<IDefReaderApi>().DeleteDefGuids(installId);
                ClearCache(installId);
                CallableFactory.Call<IWebCacheApi>().Refresh(CacheType.Def);
            });
        }

        public static bool IsDoubleSidedTrans(int transTblNo)
        {
            // False for unknown table numbers, because null fails the type pattern.
            return DefDb(transTblNo) is DefDbTrans t && t.IsDoubleSidedTrans;
        }

        /// <summary>
        /// Extension on the table number, as in 12.DefDb(); null when there is no world or no table
        /// with that number.
        /// </summary>
        public static DefDb DefDb(this int defDbTableNo)
        {
            var defDbWorld = DbWorld();
            if (defDbWorld == null)
            {
                return null;
            }

            return defDbWorld.Tables.TryGetValue(defDbTableNo, out var defDb) ? defDb : null;
        }

        /// <summary>
        /// Same lookup as DefDb, but against the core definitions in BaseDefWorld instead of the
        /// access-layer tables.
        /// </summary>
        public static CyroTix.DefLib.Core.Db.DefDb DbDefCore(int tableNo)
        {
            var defDbWorld = DbWorld();
            if (defDbWorld == null)
            {
                return null;
            }

            return defDbWorld.BaseDefWorld.DefDbs.TryGetValue(tableNo, out var defDb) ? defDb : null;
        }

        public static DefView View(int tableNo)
        {
            return ViewWorld().Tables(tableNo);
        }

        /// <summary>
        /// useCore switches between the core base types and the access-layer types; an unknown
        /// table gives false in both modes.
        /// </summary>
        public static bool IsTrans(int tableNo, bool useCore = false)
        {
            if (useCore)
            {
                return DbDefCore(tableNo) is DefDbTransBase;
            }

            if (DefDb(tableNo) is DefDbTrans)
            {
                return true;
            }

            return false;
        }

        public static bool IsUTrans(int tableNo, bool useCore = false)
        {
            if (useCore)
            {
                return DbDefCore(tableNo) is DefDbUTransBase;
            }

            if (DefDb(tableNo) is DefDbUTrans)
            {
                return true;
            }

            return false;
        }

        public static int ChildTransTblNo(int utransTblNo)
        {
            // Returns 0 when the table is missing or is not a utrans definition, otherwise the
            // child number from the core definition.
            return DbDefCore(utransTblNo) is DefDbUTransBase b ? b.Child : 0;
        }

        public static bool IsObjCat(int defTblNo, bool useCore = false)
        {
            if (useCore)
            {
                return DbDefCore(defTblNo) is DefDbObjCatBase;
            }

            return DefDb(defTblNo) is DefDbObjCat;
        }

        public static bool IsCat(int tableNo, bool useCore = false)
        {
            if (useCore)
            {
                return DbDefCore(tableNo) is DefDbCatalogBase;
            }

            var dbDef = DefDb(tableNo);
            // Without useCore a catalog is an obj cat that is not an object, so a DefDbObject
            // returns false even though it passes the first test.
            return dbDef is DefDbObjCat && !(dbDef is DefDbObject);
        }

        /// <summary>
        /// False for missing tables and for tables that are not obj cats.
        /// </summary>
        public static bool ObjCatExists(int tableNo)
        {
            if (DefDb(tableNo) == null)
            {
                return false;
            }

            if (!IsObjCat(tableNo))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cache des Repositorie-World-Objektes
        /// </summary>
        public static DefDbWorld DbWorld(string installId = null)
        {
            // A null installId falls back to the installation of the current thread's
            // SecurityToken; the world is created once per id and reused afterwards.
            installId = installId ?? SecurityToken.FromThread().InstallId;
            return DbWorldCache.TryGetValueOrCreate(installId, () => DefDbWorld.CreateDefDbWorld(installId));
        }

        public static Field Field(this int defDbTableNo, int fieldId)
        {
            var table = DefDb(defDbTableNo);
            if (null != table)
            {
                return table.FieldsFId(fieldId);
            }

            return null;
        }

        /// <summary>
        /// The field of the table with the id of <paramref name="fieldId"/>.
        /// </summary>
        public static Field Field(this int defDbTableNo, CyroTix.DefLib.Common.Enum.FKenns fieldId)
        {
            return Field(defDbTableNo, (int)fieldId);
        }

        /// <summary>
        /// Resolves the field, then returns the field of the same table whose id is that field's
        /// GetLangFId; null if the first lookup fails, and the second lookup can also give null.
        /// </summary>
        public static Field LangField(int defDbTableNo, int fieldId)
        {
            var x = Field(defDbTableNo, fieldId);
            if (x != null)
            {
                return Field(defDbTableNo, x.GetLangFId());
            }

            return null;
        }

        public static IField IField(int defDbTableNo, int fieldId)
        {
            var table = DefDb(defDbTableNo);
            if (null != table)
            {
                return table.IFieldsFId(fieldId);
            }

            return null;
        }

        public static DefDbUTrans UTransDefDb(int childDefDbTableNo, int oTransDefDbTableNo, int objCatDefDbTableNo)
        {
            // Linear scan over all tables of the current world, returning the first utrans whose
            // child, otrans and parent table numbers all match, or null.
            return DbWorld().Tables.Values.OfType<DefDbUTrans>().FirstOrDefault(u => u.Child.TableNo == childDefDbTableNo && u.OTrans.TableNo == oTransDefDbTableNo && u.Parent.TableNo == objCatDefDbTableNo);
        }

        public static void ClearCache(string installId)
        {
            // Shares its lock with ViewWorld, so view worlds are not built or added while the
            // caches are being cleared.
            lock (DbWorldCache)
            {
                // The view worlds of every installation are dropped, not only those of installId;
                // a null or empty installId clears only the view cache and keeps all DbWorld
                // entries.
                ViewWorldCache?.Clear();
                if (DbWorldCache == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(installId))
                {
                    return;
                }

                if (DbWorldCache.ContainsKey(installId))
                {
                    DbWorldCache.Remove(installId);
                }
            }
        }

        /// <summary>
        /// Cache des Repositorie-World-Objektes
        /// </summary>
        public static DefViewWorld ViewWorld(string viewWorldName = null)
        {
            // A null or empty name falls back to the thread token's DefWorld, while the
            // installation key always comes from the thread token.
            if (string.IsNullOrEmpty(viewWorldName))
            {
                viewWorldName = SecurityToken.FromThread().DefWorld;
            }

            DefViewWorld viewWorld;
            lock (DbWorldCache)
            {
                var st = SecurityToken.FromThread();
                // The first request for an installation adds its inner dictionary, and the first
                // request for a name builds the view world with CreateDefViewWorld; later calls
                // get the cached instance.
                if (!ViewWorldCache.TryGetValue(st.InstallId, out var worldCachePerInstallation))
                {
                    worldCachePerInstallation = new Dictionary<string, DefViewWorld>();
                    ViewWorldCache.Add(st.InstallId, worldCachePerInstallation);
                }

                if (!worldCachePerInstallation.TryGetValue(viewWorldName, out viewWorld))
                {
                    viewWorld = DefViewWorld.CreateDefViewWorld(viewWorldName);
                    worldCachePerInstallation.Add(viewWorldName, viewWorld);
                }
            }

            return viewWorld;
        }

        public static DefView DefView(string viewWorldName, int defDbTableNo)
        {
            return ViewWorld(viewWorldName)?.Tables(defDbTableNo);
        }

        public static DefView DefView(int defDbTableNo)
        {
            return DefView(SecurityToken.FromThread().DefWorld, defDbTableNo);
        }

        /// <summary>
        /// Determines if a trans field can be filled with global data from its parent catalog.
        /// </summary>
        /// <param name="parentObjCatNo">The no of the parent catalog/obj cat.</param>
        /// <param name="transNo">The no of the trans table.</param>
        /// <param name="fid">The fid of the field in trans table from which the value is.</param>
        /// <returns>
        /// True if the parent is no global obj cat or the field's catalog is global or missing. False if a table or the field is missing or the field's catalog is not global.
        /// </returns>
        public static bool CanFillLocalField(int parentObjCatNo, int transNo, int fid)
        {
            var catalog = DefDb(parentObjCatNo);
            var transTable = DefDb(transNo);
            if (catalog == null || transTable == null)
            {
                return false;
            }

            // A parent that is not an obj cat, or is not global, allows filling whatever the fid
            // is.
            if (!(catalog is DefDbObjCat cat) || !cat.IsGlobal)
            {
                return true;
            }

            var field = transTable.FieldsFId(fid);
            if (field == null)
            {
                return false;
            }

            // A field without a catalog counts as fillable; only a non-global catalog blocks it.
            if (field.Catalog != null && !field.Catalog.IsGlobal)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the fids of fields whose catalog is not global, the same case CanFillLocalField
        /// rejects; empty when a table is missing or the parent is not a global obj cat.
        /// </summary>
        public static List<int> GetInactivLocalFields(int parentObjCatNo, int transNo)
        {
            var ret = new List<int>();
            var catalog = DefDb(parentObjCatNo);
            var transTable = DefDb(transNo);
            if (catalog == null || transTable == null)
            {
                return ret;
            }

            if (!(catalog is DefDbObjCat cat) || !cat.IsGlobal)
            {
                return ret;
            }

            return transTable.Fields.Where(f => f.Catalog != null && !f.Catalog.IsGlobal).Select(ff => ff.FId).ToList();
        }

        public static CardField CardField(int defNo, int fId)
        {
            // Searches all card fields of the card view in the current def world and returns the
            // first with the given fid, or null.
            return DefView(SecurityToken.FromThread().DefWorld, defNo).CardView.AllCardFields.FirstOrDefault(f => f.FId == fId);
        }

        /// <summary>
        /// Builds "{ColumnName}_{TableNo}_{CatalogSourceFId}" from the language field, so column
        /// NAME in table 12 with source 0 gives "NAME_12_0".
        /// </summary>
        public static string GetColumnBindingName(IViewField field, Field langField)
        {
            return string.Format("{0}_{1}_{2}", langField.ColumnName, langField.Table.TableNo, field.CatalogSourceFId);
        }

        public static string GetColumnBindingName(IViewField field)
        {
            // Takes the table number of the view field's db field and its own fid, then delegates
            // to the numeric overload, which resolves the language field.
            return GetColumnBindingName(field.DbField.Table.TableNo, field.FId, field.CatalogSourceFId);
        }

        public static string GetColumnBindingName(int tblNo, int fId, int catalogSourceFid = 0)
        {
            var langField = LangField(tblNo, fId);
            // Empty string when no language field is found for the fid.
            return langField == null ? string.Empty : string.Format("{0}_{1}_{2}", langField.ColumnName, tblNo, catalogSourceFid);
        }

        public static string GetColumnDisplayName(OverviewField field)
        {
            // A null field gives an empty string.
            return field?.Name.ToString() ?? string.Empty;
        }
    }
}
