using System;
using System.Linq;
using System.Reflection;
using CyroTix.BrickSDK1.Attr;
using CyroTix.Framework.Unity;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Enums;
using Unity;
using Xunit;
using ZalroNor;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.APIDefinitionFactory;
using ZalroNor.APIDefinitionFactory.Impl;
using ZalroNor.Configuration;
using ZalroNor.Context;
using ZalroNor.Factory;
using ZalroNor.Loader;

namespace CyroTix.Tests.Part001
{
    /// <summary>
    /// The brick lookup the interpreter uses: AppStackFactory.Resolve over the definition factory the start registers
    /// for BrickFunctionTypes.ApiFunction, fed by the brick table.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public class AppStackFactoryTests
    {
        /// <summary>
        /// Add carries the API and brick attributes, a lambda and a params array. Plain has none of
        /// these.
        /// </summary>
        public interface ISampleScripting
        {
            [ApiFunction(DisplayName = "Add numbers", Description = "adds", DescriptionDe = "addiert", ReturnDescription = "sum")]
            [BrickDefinition(Scope = BrickScope.Mobile, Side = WebExecutionSide.Client)]
            int Add(IAppContext env, [ArgInfo("a", "first", "erster")] int a, [LambdaArgumentDefinition("P")] Func<int, int> map, params int[] more);

            string Plain(IAppContext env);
        }

        private sealed class Table : IBrickTable
        {
            public BrickApi[] Apis => new[]
            {
                new BrickApi
                {
                    // One entry names a missing method and another a type that cannot load. Both
                    // must be left out of the resolved functions.
                    TypeName = typeof(ISampleScripting).AssemblyQualifiedName,
                    Bricks = new[]
                    {
                        Tuple.Create("Sample_Add", "Add"),
                        Tuple.Create("Sample_Plain", "Plain"),
                        Tuple.Create("Sample_Missing", "NoSuchMethod")
                    }
                },
                new BrickApi { TypeName = "No.Such.IApi, no.such.assembly", Bricks = new[] { Tuple.Create("None_X", "X") } }
            };
            public Tuple<Type, Type, MethodInfo> ResolveFunctionNameToExecutionInfos(string functionUniqueId) => null;
            public Tuple<string, string, string>[] Casts => new Tuple<string, string, string>[0];
            public Type ResolveInterfaceToType(Type apiInterface) => null;
        }

        private sealed class Loader : IScriptLoader
        {
            public ZalroNor.IExecutableScript GetCallable(string installId, string id) => null;
            /// <summary>
            /// ExistingScriptList is expected to pass this list through unchanged.
            /// </summary>
            public string[] ScriptList(string installId) => new[] { "7.R1.Rule" };
            public void ClearCache() { }
        }

        private static AppStackFactory CreateFactory()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IBrickTable>(new Table());
            container.RegisterInstance<IScriptLoader>(new Loader());
            // The definition factory is registered under the ApiFunction name, which is the name
            // AppStackFactory resolves it by.
            container.RegisterType<IApiDefinitionFactory, ApiFunctionDefinitionFactory>(BrickFunctionTypes.ApiFunction.ToString());
            UnityBase.Reinit(container);
            // Factories are kept per install id. Clearing them forces a new one built on this
            // container.
            AppStackFactory.ClearFactories();
            return AppStackFactory.Instance("install-001");
        }

        [Fact]
        public void BrickOfTheTableResolvesToItsApiMethod()
        {
            try
            {
                var definition = CreateFactory().Resolve("Sample_Add");

                Assert.NotNull(definition);
                Assert.Equal("Sample_Add", definition.InternName);
                Assert.Equal(typeof(ISampleScripting).GetMethod("Add"), definition.Method);
                Assert.Equal("Add numbers", definition.DisplayName);
                Assert.Equal(typeof(int), definition.ReturnType);
                // Four parameters: env, a, map and more. The context parameter counts too.
                Assert.Equal(4, definition.Parameter.Length);
                Assert.True(definition.Parameter[0].IsContextParameter);
                Assert.Equal("map", definition.LambdaParameter.Single().Name);
                Assert.Equal(typeof(int[]), definition.ParamsArrayType);
                // An index past the last parameter falls to the params array, so 9 gives more, the
                // parameter at index 3.
                Assert.Same(definition.Parameter[3], definition.GetParameterDefinition(9));
                var brick = definition.CustomAttributes.OfType<BrickDefinitionAttribute>().Single();
                Assert.Equal(BrickScope.Mobile, brick.Scope);
            }
            finally
            {
                AppStackFactory.ClearFactories();
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void FunctionWithoutAttributeIsNamedAfterItsMethod()
        {
            try
            {
                var definition = CreateFactory().Resolve("Sample_Plain");

                Assert.Equal("Plain", definition.DisplayName);
                // Without an ApiFunction attribute, the display name is the method name and there
                // is no description.
                Assert.Null(definition.Description);
                Assert.Null(definition.ParamsArrayType);
                // Without a params array, an index past the end gives null. Plain has only env, at
                // index 0.
                Assert.Null(definition.GetParameterDefinition(1));
            }
            finally
            {
                AppStackFactory.ClearFactories();
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void UnknownBricksAndMissingMethodsAreLeftOut()
        {
            try
            {
                var factory = CreateFactory();

                Assert.Null(factory.Resolve("Sample_Missing"));
                Assert.Null(factory.Resolve("None_X"));
                // Only the two bricks that resolve are listed. The names are sorted so the check
                // does not depend on list order.
                Assert.Equal(new[] { "Sample_Add", "Sample_Plain" }, factory.ApiFunctionList.Select(d => d.InternName).OrderBy(n => n).ToArray());
                Assert.Equal(new[] { "7.R1.Rule" }, factory.ExistingScriptList());
            }
            finally
            {
                AppStackFactory.ClearFactories();
                UnityBase.Reinit();
            }
        }
    }
}
