using System;
using CyroTix.DBLayer.Traditional.API;
using Xunit;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part004
{
    /// <summary>
    /// The rights bricks' guards: what runs an expression under another identity or without user restrictions.
    /// </summary>
    public class RightsApiTests
    {
        [Fact]
        public void RunAsUser_WithoutUserOrLambdaRunsNothing()
        {
            var ran = false;
            Func<object, object> expression = a => ran = true;

            // An empty user name returns null and never calls the expression.
            Assert.Null(RightsApi.Instance.RunAsUser(new DictionaryAppContext(), "", expression));
            // An expression that is not a delegate also returns null.
            Assert.Null(RightsApi.Instance.RunAsUser(new DictionaryAppContext(), "planner", "no lambda"));
            Assert.False(ran);
        }

        [Fact]
        public void ExecuteWithoutUserRestrictions_RejectsALambdaWithParameterBeforeTouchingRestrictions()
        {
            var ran = false;
            Func<object, object> withParameter = a => ran = true;

            // Assert.Throws matches the exact type, so the guard must throw a plain Exception and
            // not a subclass. The lambda takes a parameter, so it is refused before it can run,
            // and ran stays false.
            Assert.Throws<Exception>(() => RightsApi.Instance.ExecuteWithoutUserRestrictions(new DictionaryAppContext(), withParameter));
            Assert.False(ran);
        }
    }
}
