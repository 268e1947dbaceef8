using System;
using System.Collections.Generic;
using CyroTix.Server.Network.Lib.Callable;
using Xunit;
using ZalroNor.APIDefinition.Impl.WebServices;
using ZalroNor.Profiler;
using ZalroNor.ServerAPI.Profiler;
using ZalroNor.Webservices;

namespace CyroTix.Tests.Part001
{
    public class ServerApiTests
    {
        /// <summary>
        /// Records each forwarded method name with its argument array, and answers every call with
        /// Result.
        /// </summary>
        private sealed class RecordingProxy : IProxy
        {
            public readonly List<Tuple<string, object[]>> Calls = new List<Tuple<string, object[]>>();
            public object Result;
            public object FakeInvoke(string methodName, params object[] args)
            {
                Calls.Add(Tuple.Create(methodName, args));
                return Result;
            }
        }

        [Fact]
        public void ClientProxiesForwardTheCallByMethodName()
        {
            var proxy = new RecordingProxy { Result = 3L };
            var options = new WebServiceBrickOptions { SecurityMode = LanronoWebserviceBasicHttpSecurityMode.Transport };

            // The mock-ups forward the method name and the arguments as given, a null argument
            // included, and return whatever the proxy returns.
            new WebServiceApiMockUp(proxy).SetWebServiceBrickOptions("http://service", options);
            long count = new ProfilerServerApiMockUp(proxy).CallCount("rule", null);

            Assert.Equal(3L, count);
            Assert.Equal("SetWebServiceBrickOptions", proxy.Calls[0].Item1);
            Assert.Equal(new object[] { "http://service", options }, proxy.Calls[0].Item2);
            Assert.Equal("CallCount", proxy.Calls[1].Item1);
            Assert.Equal(new object[] { "rule", null }, proxy.Calls[1].Item2);
        }

        [Fact]
        public void ServerProfilerApiAnswersFromTheServerStatistics()
        {
            // The server statistics are shared between tests, so the rule name is made unique.
            string rule = "api_" + Guid.NewGuid();
            var api = new ProfilerServerApi();

            // The values come back unchanged: 2 calls, 100 ticks, 5 compilation ticks, plus 40
            // ticks under brick b1.
            api.UpdateRuleCallStatistics(rule, 2, 100, 5, "site");
            api.UpdateBrickExecutionStatistics(rule, "b1", 1, 40, "Brick");

            Assert.Equal(2, api.CallCount(rule));
            Assert.Equal(100, api.TotalElapsedTicks(rule));
            Assert.Equal(5, api.CompilationTime(rule));
            Assert.Equal(40, api.TotalElapsedTicks(rule, "b1"));
            Assert.Equal("Brick", api.Remark(rule, "b1"));
            // Without a brick name, Remark gives null.
            Assert.Null(api.Remark(rule, null));
            Assert.Contains(rule, api.AvailableRuleProfiles());
            Assert.Equal(new[] { "b1" }, api.AvailableBrickProfiles(rule));
        }
    }
}
