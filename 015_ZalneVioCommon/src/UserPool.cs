/*
 * Single shared cache of users keyed by UserKey, given a 20-minute TimeSpan and CreateUser as the
 * base cache's factory. CreateUser looks up the key's API session when it has one and has the
 * install's factory build the user with it.
 */
using System;
using ZalneVio.Common.Factory;
using CyroTix.Server.DbLayer.Api.Lib.Cache;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Toolkit.LifetimeCache;

namespace ZalneVio.Common
{
    public class UserPool : LifetimeCache<UserKey, User>
    {
        private static readonly UserPool Pool = new UserPool();

        public UserPool() : base(new TimeSpan(0, 20, 0), CreateUser)
        {
        }

        private static User CreateUser(UserKey key)
        {
            var vfm = VfmFactoryPool.Instance.Get(key.InstallId);
            // If the session cache returns nothing or an object that is not an IApiSession, the as
            // cast yields null and the user is built without a session.
            var session = key.ApiSessionGuid != null
                       ? ApiSessionCache.Get(key.ApiSessionGuid.ToString(), null) as IApiSession
                       : null;
            return vfm.BuildUpUser(key.Username, session);
        }

        public static UserPool Instance => Pool;
    }
}
