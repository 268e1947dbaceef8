/*
 * Keeps one VfmFactory per installation id in a lifetime cache with a 20-minute span. Each factory
 * is built from that installation's database connection pool, and Instance returns a single static
 * pool.
 */
using System;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Toolkit.LifetimeCache;

namespace ZalneVio.Common.Factory
{
    public sealed class VfmFactoryPool : LifetimeCache<string, VfmFactory>
    {
        private static readonly VfmFactoryPool _vfmFactoryPool = new VfmFactoryPool();

        public VfmFactoryPool() : base(new TimeSpan(0, 20, 0), CreateVfmFactory) { }

        private static VfmFactory CreateVfmFactory(string installId)
        {
            return new VfmFactory(DbConnectionPool.Pool(installId));
        }

        public static VfmFactoryPool Instance
        {
            get { return _vfmFactoryPool; }
        }
    }
}
