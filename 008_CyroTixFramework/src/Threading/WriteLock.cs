/*
 * Enters the exclusive write lock on the passed ReaderWriterLockSlim when constructed and exits it
 * in Dispose, so a using block bounds the write section.
 */
using System;
using System.Threading;

namespace CyroTix.Framework.Threading
{
    public sealed class WriteLock : IDisposable
    {
        private readonly ReaderWriterLockSlim _slimLock;

        public WriteLock(ReaderWriterLockSlim locks)
        {
            _slimLock = locks;
            _slimLock.EnterWriteLock();
        }

        public void Dispose()
        {
            _slimLock.ExitWriteLock();
        }
    }
}
