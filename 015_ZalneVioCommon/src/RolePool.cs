/*
 * Single shared cache of roles keyed by RoleKey, given a 20-minute TimeSpan and CreateRole as the
 * base cache's factory. CreateRole asks the factory for the key's install id to build the role by
 * name, passing null as the second argument.
 */
using System;
using ZalneVio.Common.Factory;
using CyroTix.Toolkit.LifetimeCache;

namespace ZalneVio.Common
{
    public sealed class RolePool : LifetimeCache<RoleKey, Role>
    {
        private static readonly RolePool RolePoolInstance = new RolePool();

        public RolePool() : base(new TimeSpan(0, 20, 0), CreateRole)
        {
        }

        private static Role CreateRole(RoleKey key)
        {
            return VfmFactoryPool.Instance.Get(key.InstallId).BuildUpRole(key.RoleName, null);
        }

        public static RolePool Instance => RolePoolInstance;
    }
}
