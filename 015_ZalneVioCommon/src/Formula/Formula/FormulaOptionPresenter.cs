/*
 * Wraps a FormulaOption for display, taking its text from the enum member's language attribute and
 * falling back to an empty string. Equality and hash code depend only on the wrapped option, so
 * two presenters of the same option compare equal.
 */
using ZalneVio.Common.Formula.FormulaOptions;
using CyroTix.MultiLang;

namespace ZalneVio.Common.Formula.Formula
{
    public class FormulaOptionPresenter
    {
        public FormulaOptionPresenter(FormulaOption formulaOption)
        {
            FormulaOption = formulaOption;
        }

        public FormulaOption FormulaOption { get; private set; }

        public string Name
        {
            get { return LangAttribute.ConvertEnumAttrToLang(FormulaOption, 0)?.ToString() ?? string.Empty; }
        }

        public string DisplayName
        {
            get { return Name; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as FormulaOptionPresenter;
            return other != null && FormulaOption == other.FormulaOption;
        }

        public override int GetHashCode()
        {
            // The hash is the option's integer value, consistent with Equals.
            return (int)FormulaOption;
        }
    }
}
