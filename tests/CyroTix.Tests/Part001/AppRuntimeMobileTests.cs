using System.Collections.Generic;
using CyroTix.Framework.Unity;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Consts;
using Unity;
using Xunit;
using ZalroNor;
using ZalroNor.Context;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part001
{
    /// <summary>
    /// Rule execution on the phone: AppRuntimeFactory hands out the registered AppRuntimeMobile, which loads the script
    /// source, compiles it and runs it with a context of its own.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public class AppRuntimeMobileTests
    {
        private sealed class Source : IScriptSource
        {
            public string Id { get; set; }
        }

        private sealed class Sources : IScriptSourceLoader
        {
            public readonly List<string> Loaded = new List<string>();
            public IScriptSource Load(string id)
            {
                Loaded.Add(id);
                // Ids that contain Missing load as null, standing for an absent script.
                return id.Contains("Missing") ? null : new Source { Id = id };
            }
            public string[] ScriptList => new string[0];
        }

        private sealed class Script : IExecutableScript
        {
            public string Id { get; set; }
            public IAppContext Context;
            public object Run(IAppContext context, string ruleId = null)
            {
                Context = context;
                // Returns the rule id with "!" appended, so the result shows which id reached Run.
                return ruleId + "!";
            }
        }

        private sealed class Compiler : ICompilerService
        {
            public Script Last;
            public IExecutableScript Compile(IScriptSource source) => Last = new Script { Id = source.Id };
        }

        private static (IAppRuntime, Sources, Compiler) Runtime()
        {
            var sources = new Sources();
            var compiler = new Compiler();
            var container = new UnityContainer();
            container.RegisterType<IAppRuntime, AppRuntimeMobile>();
            container.RegisterInstance<IScriptSourceLoader>(sources);
            container.RegisterInstance<ICompilerService>(compiler);
            // Unity and AppRuntimeFactory are process-wide. Each test sets them up here and resets
            // them in finally, and the Unity collection keeps these tests from running in
            // parallel.
            UnityBase.Reinit(container);
            AppRuntimeFactory.ClearRuntimes();
            return (AppRuntimeFactory.Instance("install-001"), sources, compiler);
        }

        [Fact]
        public void RuleRunsWithItsOwnContextAndPairedArguments()
        {
            try
            {
                var (runtime, sources, compiler) = Runtime();
                Assert.IsType<AppRuntimeMobile>(runtime);
                // The factory keeps one runtime per install id.
                Assert.Same(runtime, AppRuntimeFactory.Instance("install-001"));

                var caller = new DictionaryAppContext();
                // The trailing arguments pair up as name and value: A = 1, B = "x".
                var result = runtime.ExecuteBaseOrSubRule("System.Lib.Calc", caller, "A", 1, "B", "x");

                // The System prefix stands for package 0, so "System.Lib.Calc" is loaded and run
                // as "0.Lib.Calc".
                Assert.Equal("0.Lib.Calc!", result);
                Assert.Equal(new[] { "0.Lib.Calc" }, sources.Loaded);
                var ruleContext = compiler.Last.Context;
                // The rule gets a new context that carries PackageId 0. The paired arguments land
                // on the caller's context under RuleParameters.
                Assert.NotSame(caller, ruleContext);
                Assert.Equal(0, ruleContext.Find(RuleArgNames.PackageId));
                var parameters = (ParameterContext)caller.Find(RuleArgNames.RuleParameters);
                Assert.Equal(1, parameters.Find("A"));
                Assert.Equal("x", parameters.Find("B"));
            }
            finally
            {
                AppRuntimeFactory.ClearRuntimes();
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void MobileRulesAreMappedToTheirCustomFolderAndMissingScriptsGiveNull()
        {
            try
            {
                var (runtime, sources, _) = Runtime();

                Assert.Null(runtime.ExecuteBaseOrSubRule("7.Mobile.Missing", new DictionaryAppContext()));
                // A Mobile rule is looked up in its Custom folder: 7.Mobile.Missing becomes
                // 7.Mobile.Custom.Missing.
                Assert.Equal("7.Mobile.Custom.Missing", sources.Loaded[0]);
            }
            finally
            {
                AppRuntimeFactory.ClearRuntimes();
                UnityBase.Reinit();
            }
        }
    }
}
