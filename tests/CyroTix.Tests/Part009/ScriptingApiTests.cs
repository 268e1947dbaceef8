using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Process.UI.API;
using CyroTix.Toolkit.Consts;
using ZalroNor.Context.Impl;
using Xunit;

namespace CyroTix.Tests.Part009
{
    public class ScriptingApiTests
    {
        [Fact]
        public void AddButton_PutsTheRuleButtonsInTheListOrderedByIndex()
        {
            var buttons = new List<CustomButtonModel>();
            var env = new DictionaryAppContext();
            env.Add(buttons, RuleArgNames.MobileCustomButtonList);

            // The buttons are added out of order: index 5 first, then index 1.
            MobileCustomButtonsApi.Instance.AddButton(env, "Später", "b.png", "7.Rule.Later", 5);
            // The trailing key-value pairs become the button's Arguments.
            MobileCustomButtonsApi.Instance.AddButton(env, "Zuerst", "a.png", "7.Rule.First", 1,
                new KeyValuePair<string, object>("id", 42));

            Assert.Equal(new[] { "Zuerst", "Später" }, buttons.Select(b => b.Label));
            Assert.Equal("7.Rule.First", buttons[0].ActionRule);
            Assert.Equal(42, buttons[0].Arguments.Single(a => a.Key == "id").Value);
        }

        [Fact]
        public void AddButton_OutsideAButtonRuleAddsNothing()
        {
            // Without a button list in the context, the brick returns false.
            Assert.False(MobileCustomButtonsApi.Instance.AddButton(new DictionaryAppContext(), "x", "x.png", "r", 0));
        }

        [Fact]
        public void Alert_WithoutAPageInTheRuleContextShowsNothing()
        {
            Assert.False(MobilePageApi.Instance.Alert(new DictionaryAppContext(), "Titel", "Text"));
            // Without a page, Action returns 0.
            Assert.Equal(0, MobilePageApi.Instance.Action(new DictionaryAppContext(), "Titel", "Text", "Ja", "Nein"));
        }

        [Fact]
        public void MeasurePerformance_RunsTheMeasuredBlock()
        {
            var ran = false;
            // The block is passed as a Func<object>. MeasurePerformance must invoke it and return
            // true.
            Assert.True(DiagnosticsApi.Instance.MeasurePerformance(new DictionaryAppContext(), "block",
                new Func<object>(() => ran = true)));
            Assert.True(ran);
        }

        [Fact]
        public void TranslatePackageString_OutsideAPackageRuleFails()
        {
            Assert.Throws<NullReferenceException>(() => UiApi.Instance.TranslatePackageString(new DictionaryAppContext(), "Text"));
        }

        [Fact]
        public void OverviewRule_AddsItsGroupButNoIconToAGroupNotAdded()
        {
            TestPlatform.Ensure();
            var tabs = new List<TabViewModel>();
            var env = new DictionaryAppContext();
            env.Add(tabs, RuleArgNames.MobileOverviewPageGroups);

            // AddGroup returns true once a tab list is in the context.
            Assert.True(OverviewPageApi.Instance.AddGroup(env, "verkauf", "Verkauf", "Aufträge", "verkauf.png"));
            // Icons go only into groups already added. "einkauf" was never added, so AddIcon
            // returns false and nothing changes.
            Assert.False(OverviewPageApi.Instance.AddIcon(env, "einkauf", "bestellung", "Bestellungen", "7.Rule.Buy"));

            var tab = Assert.Single(tabs);
            // A tab added by a rule is not a custom tab.
            Assert.Equal(("verkauf", "Verkauf", "Aufträge", false), (tab.Name, tab.Label, tab.Description, tab.IsCustomTab));
            Assert.Empty(tab.Groups);
            // Without the tab list in the context, AddGroup returns false.
            Assert.False(OverviewPageApi.Instance.AddGroup(new DictionaryAppContext(), "x", "X", null, null));
        }
    }
}
