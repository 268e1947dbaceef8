/*
 * Enters a shared read lock on the passed ReaderWriterLockSlim when constructed and exits it in
 * Dispose, so a using block bounds the read section.
 */
using System;
using System.Threading;

namespace CyroTix.Framework.Threading
{
    public sealed class ReadOnlyLock : IDisposable
    {
        private readonly ReaderWriterLockSlim _slimLock;

        public ReadOnlyLock(ReaderWriterLockSlim locks)
        {
            _slimLock = locks;
            _slimLock.EnterReadLock();
        }

        public void Dispose()
        {
            _slimLock.ExitReadLock();
        }
    }
}
