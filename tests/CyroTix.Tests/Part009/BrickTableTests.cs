/*
 * Resolves script brick names through the app's brick table and checks the interface, the
 * implementing type and the method found for each name. A static constructor first hooks
 * AssemblyResolve so the table's old assembly names load the current assembly. One test then
 * invokes the method found, with an app context holding a button list, and checks that a button
 * with the rule id was added.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Scripting;
using CyroTix.Process.Lib.Api;
using CyroTix.Toolkit.Consts;
using ZalroNor.Context.Impl;
using Xunit;

namespace CyroTix.Tests.Part009
{
    /// <summary>
    /// The app's brick table names its script APIs by the old assembly names ("..., cyrotix.mobile"), which the start's
    /// AssemblyResolve handler maps to the one assembly.
    /// </summary>
    public class BrickTableTests
    {
        /// <summary>
        /// The static constructor runs before the first test of the class, so the handler is in
        /// place before the table loads any type names.
        /// </summary>
        static BrickTableTests()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name.StartsWith("cyrotix.", StringComparison.OrdinalIgnoreCase) ? typeof(MobileBrickTable).Assembly : null;
        }

        [Fact]
        public void ScriptBrickName_ReachesTheAppsImplementation()
        {
            // The cast to the concrete table gives access to ResolveApiObject.
            var table = (MobileBrickTable)MobileBrickTable.Instance;
            // The tuple holds the scripting interface (Item1), the implementing type (Item2) and
            // the method to call (Item3).
            var info = table.ResolveFunctionNameToExecutionInfos("MobileCustomButtonsApi_AddButton");

            Assert.Equal(typeof(IMobileCustomButtonsApiScripting), info.Item1);
            Assert.Equal(typeof(MobileCustomButtonsApi), info.Item2);
            Assert.Same(MobileCustomButtonsApi.Instance, table.ResolveApiObject(info.Item2));

            var buttons = new List<CustomButtonModel>();
            var env = new DictionaryAppContext();
            // The button brick finds its target list in the context under this argument name.
            env.Add(buttons, RuleArgNames.MobileCustomButtonList);
            info.Item3.Invoke(table.ResolveApiObject(info.Item2),
                new object[] { env, "Neu", "neu.png", "7.Rule.New", 1, new KeyValuePair<string, object>[0] });

            Assert.Equal("7.Rule.New", Assert.Single(buttons).ActionRule);
        }

        [Fact]
        public void LongLiteralBrick_YieldsALong()
        {
            var info = MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("BaseApiDefinition_LiteralLong");

            Assert.Equal(typeof(long), info.Item3.ReturnType);
        }

        [Fact]
        public void UnknownBrickName_ResolvesToNothing()
        {
            // An unknown brick gives null rather than an exception.
            Assert.Null(MobileBrickTable.Instance.ResolveFunctionNameToExecutionInfos("MobilePageApi_NoSuchBrick"));
        }
    }
}
