/*
 * Caches one RightManagerUtil per install id in a LifetimeCache set up with a twenty-minute
 * TimeSpan. Each entry is created on demand from that install's database connection pool. One
 * static instance, created when the type is initialised, is shared through Instance.
 */
using System;
using ZalneVio.Common.Factory;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Toolkit.LifetimeCache;

namespace ZalneVio.Common.Util
{
    /// <summary>
    ///     Pools a RightManagerUtil per install id.
    /// </summary>
    public class RightManagerUtilPool : LifetimeCache<string, RightManagerUtil>
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        public RightManagerUtilPool() : base(new TimeSpan(0, 20, 0), CreateRightManagerUtilPool)
        {
        }

        /// <summary>
        ///     CreateRightManagerUtilPool.
        /// </summary>
        private static RightManagerUtil CreateRightManagerUtilPool(string installId)
        {
            // The cache calls this factory for an install id it has no entry for.
            return new RightManagerUtil(DbConnectionPool.Pool(installId));
        }

        /// <summary>
        ///     Pool.
        /// </summary>
        public static RightManagerUtilPool Instance
        {
            get
            {
                // Returns the same static instance each time.
                return RightManagerUtilPoolField;
            }
        }

        /// <summary>
        ///     RightManagerUtilPoolField.
        /// </summary>
        private static readonly RightManagerUtilPool
            RightManagerUtilPoolField = new RightManagerUtilPool();
    }
}
