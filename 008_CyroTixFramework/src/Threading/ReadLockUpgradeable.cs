/*
 * Holds an upgradeable read lock on the passed ReaderWriterLockSlim from construction until
 * Dispose, so a using block bounds it; the lock itself is never disposed here.
 */
using System;
using System.Threading;

namespace CyroTix.Framework.Threading
{
    public sealed class ReadLockUpgradeable : IDisposable
    {
        private readonly ReaderWriterLockSlim _locks;

        public ReadLockUpgradeable(ReaderWriterLockSlim locks)
        {
            _locks = locks;
            _locks.EnterUpgradeableReadLock();
        }

        public void Dispose()
        {
            _locks.ExitUpgradeableReadLock();
        }
    }
}
