using System;
using System.Collections.Generic;
using CyroTix.Config.Editors.Api;
using CyroTix.Server.Configuration.Lib.SvoTreeComponents.Model.Editors;
using CyroTix.Server.Configuration.SvoTreeComponents.BrickUtilities;
using Xunit;

namespace CyroTix.Tests.Part013
{
    public class SvoApiFactoryTests
    {
        /// <summary>
        /// Every argument gets the name "arg". Only the argument types and the target vary between
        /// cases.
        /// </summary>
        private static Editor EditorWith(string target, params Type[] argumentTypes)
        {
            var arguments = new List<EditorArgumentDefinition>();
            foreach (var type in argumentTypes)
            {
                var argument = new EditorArgumentDefinition { Name = "arg" };
                argument.SetArgumentType(type);
                arguments.Add(argument);
            }
            return new IntListEditor { TargetString = target, Arguments = arguments };
        }

        [Fact]
        public void AnEditorWithOneIntArgumentAndATargetIsAValidBrick()
        {
            // IsValidEditor signals failure by throwing, so no exception means the editor is
            // valid.
            SvoApiFactory.IsValidEditor(EditorWith("Options.Value", typeof(int)), 7);
        }

        [Fact]
        public void EditorsWithOtherArgumentsAreRefused()
        {
            // Two int arguments, or one string argument, are refused.
            Assert.Throws<ArgumentException>(() => SvoApiFactory.IsValidEditor(EditorWith("Options.Value", typeof(int), typeof(int)), 7));
            Assert.Throws<ArgumentException>(() => SvoApiFactory.IsValidEditor(EditorWith("Options.Value", typeof(string)), 7));
        }
    }
}
