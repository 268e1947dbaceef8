using ZalneVio.Common.Formula.Formula;
using ZalneVio.Common.Formula.FormulaVariables;
using Xunit;

namespace CyroTix.Tests.Part015
{
    public class FormulaVariablesTests
    {
        /// <summary>
        /// Every kind starts with None. Only date, time and personnel fields add a variable, and
        /// each adds exactly one.
        /// </summary>
        [Theory]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeDate, new[] { FormulaVariable.None, FormulaVariable.Today })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeTime, new[] { FormulaVariable.None, FormulaVariable.Now })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypePersonnel, new[] { FormulaVariable.None, FormulaVariable.PersonnelFunction })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeNumeric, new[] { FormulaVariable.None })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeDecimal, new[] { FormulaVariable.None })]
        [InlineData(FormulaEditorSourceType.FormulaEditorSourceTypeDefault, new[] { FormulaVariable.None })]
        public void Factory_OffersTheVariablesOfEachFieldKind(FormulaEditorSourceType type, FormulaVariable[] expected)
        {
            Assert.Equal(expected, FormulaVariablesFactory.Create(type).FormulaVariables4Field);
        }
    }
}
