using System;
using Xunit;
using ZalroNor.Error;
using ZalroNor.Error.Impl;

namespace CyroTix.Tests.Part001
{
    public class ErrorManagerTests
    {
        [Fact]
        public void RuleErrorsAreKeptPerInstallationInLoggedOrder()
        {
            // Instance returns the same manager for the same id, so a fresh id keeps errors from
            // other tests out of this list.
            string install = "errors-" + Guid.NewGuid();
            var manager = AppRuntimeErrorManager.Instance(install);
            var first = new AppRuntimeException(new InvalidOperationException("boom"), 7, "7.R1.Calc", true);

            manager.LogException(first);
            manager.LogException(new AppRuntimeException(null, 7, "7.R2.Calc", false));

            Assert.Same(manager, AppRuntimeErrorManager.Instance(install));
            Assert.Empty(AppRuntimeErrorManager.Instance("other-" + Guid.NewGuid()).RetrieveErrorList());
            var list = manager.RetrieveErrorList();
            Assert.Equal(2, list.Length);
            var entry = Assert.IsType<ErrorEntry>(list[0]);
            Assert.Same(first, entry.Exception);
            Assert.Equal("7.R1.Calc", entry.Exception.RuleId);
            // The entry keeps the logged exception object itself, and its text is fixed: it is not
            // the inner message "boom".
            Assert.Equal("appruntime exception", entry.Text);
        }
    }
}
