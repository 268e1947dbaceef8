using CyroTix.Process.Lib.Interpreter;
using CyroTix.Toolkit.Consts;
using ZalroNor.Context;
using ZalroNor.Configuration.Static;
using ZalroNor.Context.Impl;
using Xunit;

namespace CyroTix.Tests.Part013
{
    public class InterpreterTests
    {
        private static ScriptResolver NewResolver()
        {
            // The same BrickTable is passed as both resolver arguments.
            var table = new BrickTable();
            return new ScriptResolver(table, table);
        }

        [Fact]
        public void LetVariablesAndLiteralsEvaluate()
        {
            Assert.Equal(5, ScriptInterpreter.Execute(new DictionaryAppContext(), "[|$a = 5, $b = \"x\"| -> $a]", NewResolver()));
            Assert.Equal("x", ScriptInterpreter.Execute(new DictionaryAppContext(), "[|$a = 5, $b = \"x\"| -> $b]", NewResolver()));
        }

        [Fact]
        public void StartArgumentsComeFromTheRuleParameters()
        {
            var env = new DictionaryAppContext();
            var parameters = new ParameterContext();
            parameters.Add(42, "count");
            // The parameters are registered under the RuleParameters key. The script's start
            // argument @count is then filled by name from them.
            env.Add(parameters, RuleArgNames.RuleParameters);

            Assert.Equal(42, ScriptInterpreter.Execute(env, "[!Script [[@count #\"System.Int32\"]] #\"System.Int32\" @count]", NewResolver()));
        }
    }
}
