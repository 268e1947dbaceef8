using System;
using System.Collections.Generic;
using Xunit;
using ZalroNor.Configuration;
using ZalroNor.Configuration.Static;

namespace CyroTix.Tests.Part001
{
    public class BrickTableTests
    {
        public interface IEchoApi { string Echo(string text); }

        public sealed class EchoApi : IEchoApi
        {
            public static EchoApi Instance = new EchoApi();
            public string Echo(string text) => text;
        }

        [Fact]
        public void ApiInterfaceResolvesToItsRegisteredImplementation()
        {
            // StaticApis is static, so the test swaps it and restores the old table in finally.
            var old = BrickTable.StaticApis;
            try
            {
                BrickTable.StaticApis = new[]
                {
                    new BrickApi
                    {
                        // The interface is named with its short assembly name and culture only,
                        // with no version or key, and the lookup must still match it.
                        TypeName = typeof(IEchoApi).FullName + ", " + typeof(IEchoApi).Assembly.GetName().Name + ", Culture=neutral",
                        TypeImpl = typeof(EchoApi).AssemblyQualifiedName
                    }
                };

                Type impl = BrickTable.Instance.ResolveInterfaceToType(typeof(IEchoApi));

                Assert.Equal(typeof(EchoApi), impl);
                // ResolveApiObject must return the implementation's static Instance, not a new
                // object.
                Assert.Same(EchoApi.Instance, BrickTable.Instance.ResolveApiObject(impl));
                Assert.Null(BrickTable.Instance.ResolveInterfaceToType(typeof(IDisposable)));
            }
            finally
            {
                BrickTable.StaticApis = old;
            }
        }

        [Fact]
        public void UnknownFunctionHasNoExecutionInfos()
        {
            Assert.Null(BrickTable.Instance.ResolveFunctionNameToExecutionInfos("No_Such_Function"));
        }

        [Fact]
        public void OldTypeNamesAreReplacedByTheirCurrentType()
        {
            // A string array under the old mscorlib name maps to IList<string>. A name that loads
            // as it stands comes back unchanged.
            Assert.Equal(typeof(IList<string>), ConfigurationTypeAliasCollection.TryGetTypeOrReplacement("System.String[],mscorlib"));
            Assert.Equal(typeof(int), ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(typeof(int).AssemblyQualifiedName));
        }
    }
}
