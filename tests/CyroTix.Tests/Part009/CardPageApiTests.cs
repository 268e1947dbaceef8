using System.Collections.Generic;
using CyroTix.Mobile.Scripting;
using CyroTix.Toolkit.Consts;
using ZalroNor.Context.Impl;
using Xunit;

namespace CyroTix.Tests.Part009
{
    /// <summary>
    /// The field-state rules get the card's hidden and disabled field lists in their context (MobileRules.FieldStates);
    /// the bricks fill them.
    /// </summary>
    public class CardPageApiTests
    {
        [Fact]
        public void FieldStateRule_HidesAndDisablesFieldsInTheCardsLists()
        {
            var hidden = new List<int>();
            var disabled = new List<int>();
            var env = new DictionaryAppContext();
            env.Add(hidden, RuleArgNames.Hiddenfieldlist);
            env.Add(disabled, RuleArgNames.DisabledFieldList);

            // Each brick returns true only when its list is present in the context.
            Assert.True(CardPageApi.Instance.HideField(env, 12));
            Assert.True(CardPageApi.Instance.DisableField(env, 7));

            Assert.Equal(new[] { 12 }, hidden);
            Assert.Equal(new[] { 7 }, disabled);
        }

        [Fact]
        public void OutsideACardRule_TheBricksChangeNothing()
        {
            var env = new DictionaryAppContext();
            // An empty context holds neither list, so every brick returns false and changes
            // nothing.
            Assert.False(CardPageApi.Instance.HideField(env, 12));
            Assert.False(CardPageApi.Instance.DisableField(env, 12));
            Assert.False(CardPageApi.Instance.FillCardTableSelector(env, 12, new[] { 1, 2 }));
            Assert.False(CardPageApi.Instance.IsCardContentChanged(env));
        }
    }
}
