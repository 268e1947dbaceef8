/*
 * Chooses the format function list by editor source type. Date and time each get their own
 * adapter, and every other value falls back to the default list holding only None. Each call
 * builds a new adapter.
 */
namespace ZalneVio.Common.Formula.Formula.FormatFunctions
{
    public static class FormatFunctionsFactory
    {
        public static FormatFunctionsAdapter Create(FormulaEditorSourceType formulaEditorSourceType)
        {
            switch (formulaEditorSourceType)
            {
                case FormulaEditorSourceType.FormulaEditorSourceTypeDate:
                    return new FormatFunctionsDate();

                case FormulaEditorSourceType.FormulaEditorSourceTypeTime:
                    return new FormatFunctionsTime();

            default:
                    return new FormatFunctionsDefault();
            }
        }
    }
}
