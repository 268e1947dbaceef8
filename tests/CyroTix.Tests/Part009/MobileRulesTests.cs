using System;
using System.Collections.Generic;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Mobile.Scripting;
using CyroTix.Tests.Part008;
using CyroTix.Toolkit.Consts;
using Unity;
using Xunit;
using ZalroNor;
using ZalroNor.Context;
using ZalroNor.Context.Impl;

namespace CyroTix.Tests.Part009
{
    /// <summary>
    /// The app's rule triggers run the mobile rule through the phone's runtime with the page in the rule context,
    /// where the page bricks find it.
    /// </summary>
    [Collection(UnityCollection.Name)]
    public class MobileRulesTests
    {
        private sealed class Source : IScriptSource
        {
            public string Id { get; set; }
        }

        private sealed class Sources : IScriptSourceLoader
        {
            public IScriptSource Load(string id) => new Source { Id = id };
            public string[] ScriptList => new string[0];
        }

        private sealed class Script : IExecutableScript
        {
            public string Id { get; set; }
            public IAppContext Context;
            public object Run(IAppContext context, string ruleId = null)
            {
                Context = context;
                return null;
            }
        }

        private sealed class Compiler : ICompilerService
        {
            public Script Last;
            public IExecutableScript Compile(IScriptSource source) => Last = new Script { Id = source.Id };
        }

        private sealed class CardPage : CyroTix.Mobile.UI.Pages.NavPage
        {
            public override string PageName => "Card";
        }

        /// <summary>
        /// The mobile runtime as the app's Bootstrapper registers it, over this class's sources and the given compiler;
        /// gives the user's token to run the rules under.
        /// </summary>
        private static SecurityToken StartRuntime(Compiler compiler)
        {
            var container = new UnityContainer();
            container.RegisterType<IAppRuntime, AppRuntimeMobile>();
            container.RegisterInstance<IScriptSourceLoader>(new Sources());
            container.RegisterInstance<ICompilerService>(compiler);
            // As the app's Bootstrapper: the phone ignores the token's culture.
            container.RegisterType<ICultureSettings, IgnoreCultureSettings>();
            UnityBase.Reinit(container);
            AppRuntimeFactory.ClearRuntimes();
            return new SecurityToken("anna", "install-009", 7, "de-DE", "DEF", TokenSource.Mobile, TokenType.User, "de", "de-DE",
                LHCurrencies.Euro, LHCurrencies.Euro, "12", "Europe/Berlin");
        }

        [Fact]
        public void ButtonRule_RunsWithThePageAndTheButtonsArguments()
        {
            TestPlatform.Ensure();
            // The app's start names its main thread once; rules from other threads go through the (inline) main loop.
            try { MainThreadInvoker.Init(); } catch (NotSupportedException) { }
            var compiler = new Compiler();
            var token = StartRuntime(compiler);
            try
            {
                using (token.Bind())
                {
                    var page = new CardPage();

                    MobileRules.Action(page, "7.Rule.Approve", new[] { new KeyValuePair<string, object>("id", 42) });

                    Assert.Equal("7.Rule.Approve", compiler.Last.Id);
                    var ruleContext = compiler.Last.Context;
                    Assert.Same(page, ruleContext.Find(RuleArgNames.CurrentMobilePage));
                    Assert.Equal(42, ((ParameterContext)ruleContext.Find(RuleArgNames.RuleParameters)).Find("id"));
                    // The page bricks of the rule find the page there.
                    Assert.True(MobilePageApi.Instance.Alert(ruleContext, "Titel", "Text"));
                }
            }
            finally
            {
                AppRuntimeFactory.ClearRuntimes();
                UnityBase.Reinit();
            }
        }

        [Fact]
        public void SubRule_OfARuleWithoutADot_RunsAndGivesTheCallersParametersBack()
        {
            var compiler = new Compiler();
            var token = StartRuntime(compiler);
            try
            {
                using (token.Bind())
                {
                    var env = new DictionaryAppContext();
                    env.Add("Main", RuleArgNames.ComplexReferenceLibrary);
                    var parameters = new ParameterContext();
                    parameters.Add(1, "id");
                    env.Add(parameters, RuleArgNames.RuleParameters);

                    CyroTix.Process.UI.API.BaseApiDefinition.Instance.ExecuteSubRule(env, "Helper", new KeyValuePair<string, object>("id", 42));

                    Assert.Equal("Helper", compiler.Last.Id);
                    Assert.Equal(1, parameters.Find("id"));
                }
            }
            finally
            {
                AppRuntimeFactory.ClearRuntimes();
                UnityBase.Reinit();
            }
        }
    }
}
