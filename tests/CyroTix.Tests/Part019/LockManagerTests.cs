using System;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.Locking;
using CyroTix.Tests.Part008;
using Unity;
using Unity.Lifetime;
using Xunit;

namespace CyroTix.Tests.Part019
{
    [Collection(UnityCollection.Name)]
    public class LockManagerTests
    {
        public LockManagerTests()
        {
            // Binding a token needs the culture settings that the start registers.
            if (!UnityBase.Container.IsRegistered<ICultureSettings>())
                UnityBase.Container.RegisterType<ICultureSettings, IgnoreCultureSettings>(new ContainerControlledLifetimeManager());
        }

        private static SecurityToken NewToken(string user)
        {
            return new SecurityToken(user, "inst1", 7, "de-AT", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-AT",
                LHCurrencies.Euro, LHCurrencies.Euro, "12");
        }

        [Fact]
        public void ChangeRangeReleasedByAnotherSession_LeavesALaterLockOfTheRecordWhenTheFirstSessionEnds()
        {
            var locks = new LockManager();
            var record = new StateTableKey(Guid.NewGuid(), 100, 0);
            var anna = NewToken("anna");
            var annasRange = Guid.NewGuid();
            var carlsRange = Guid.NewGuid();

            using (anna.Bind())
                Assert.Null(locks.AcquireLock(annasRange, record, LockPriority.Normal));
            using (NewToken("bert").Bind())
                locks.ReleaseLockForChangeRange(annasRange);
            using (NewToken("carl").Bind())
                Assert.Null(locks.AcquireLock(carlsRange, record, LockPriority.Normal));

            // Ending Anna's session must not remove Carl's lock, even though it is on a record
            // Anna once locked.
            locks.ClearLockListFor(anna);

            Assert.True(locks.AlreadyLocked(carlsRange, record));
        }
    }
}
