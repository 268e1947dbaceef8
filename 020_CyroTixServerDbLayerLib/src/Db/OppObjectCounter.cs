/*
 * Keeps a record count for each installation and object table, read from the database once and
 * then adjusted in memory. CheckInit loads the count on first use through the internal count of
 * IFilterApi. AllowCreation passes the cached count to LicenseGuard.CanCreateRecord, and Create
 * and Delete raise or lower it. The three public methods return early for tables that are not
 * DefDbObject tables, so only object tables get counted.
 */
using CyroTix.Db.Connectionlib.SQL;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.License;
using CyroTix.Toolkit.Session;

namespace CyroTix.Server.DbLayer.Lib.Db
{
    public static class OppObjectCounter
    {
        /// <summary>
        /// Outer key is the installation id, inner key the object table number, value the cached
        /// record count.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, ThreadSafeDictionary<int, int>> OppObjectCounterCache = new ThreadSafeDictionary<string, ThreadSafeDictionary<int, int>>();

        static void CheckInit(string installId, int objDefDbTableNo, IApiSession session)
        {
            // Unlike the public callers, which skip non-object tables, this throws for them.
            if (!(DefUtils.DefDb(objDefDbTableNo) is DefDbObject))
                throw new System.InvalidOperationException("Keine Objekttabellennummer");

            // TryGetValueOrCreate runs the count query only when the entry is missing, so later
            // calls reuse the cached value.
            OppObjectCounterCache.TryGetValueOrCreate(installId, () => new ThreadSafeDictionary<int, int>())
                .TryGetValueOrCreate(objDefDbTableNo, () => CallableFactory.Call<IFilterApi>().InternalCount(objDefDbTableNo, -1, "", new SqlArgSet(), session, RestrictionSet.GetRestrictionOptions(SecurityToken.FromThread())));
        }

        public static bool AllowCreation(string installId, IApiSession session, int objDefDbTableNo)
        {
            if (!(DefUtils.DefDb(objDefDbTableNo) is DefDbObject))
                return true;

            CheckInit(installId, objDefDbTableNo, session);

            return LicenseGuard.CanCreateRecord(objDefDbTableNo, OppObjectCounterCache[installId][objDefDbTableNo], installId);
        }

        public static void Create(string installId, IApiSession session, int objDefDbTableNo)
        {
            if (!(DefUtils.DefDb(objDefDbTableNo) is DefDbObject))
                return;

            CheckInit(installId, objDefDbTableNo, session);

            // Example: a cached count of 5 becomes 6.
            OppObjectCounterCache[installId].Replace(objDefDbTableNo, (before) => before + 1);
        }

        public static void Delete(string installId, IApiSession session, int objDefDbTableNo)
        {
            if (!(DefUtils.DefDb(objDefDbTableNo) is DefDbObject))
                return;

            CheckInit(installId, objDefDbTableNo, session);

            OppObjectCounterCache[installId].Replace(objDefDbTableNo, (before) =>
            {
                // The count is clamped at zero: 0 stays 0 and 3 becomes 2.
                if (before > 0)
                    before--;

                return before;
            });
        }
    }
}
