using System.Collections.ObjectModel;
using ZalneVio.Common.Formula.Formula;

namespace ZalneVio.Common.Formula.FormulaOptions
{
    /// <summary>
    /// The options offered for one kind of field.
    /// </summary>
    public class FormulaOptionsAdapter
    {
        public FormulaOptionsAdapter(params FormulaOption[] formulaOptions)
        {
            FormulaOptions4Field = new ObservableCollection<FormulaOption>(formulaOptions);
        }

        public ObservableCollection<FormulaOption> FormulaOptions4Field { get; private set; }
    }

    public static class FormulaOptionsFactory
    {
        /// <summary>
        /// The options widen a personnel function, so only personnel fields get them, in the
        /// filter editor and in restrictions mode alike; every other field gets none.
        /// </summary>
        public static FormulaOptionsAdapter Create(FormulaEditorSourceType formulaEditorSourceType, bool restrictionsmode)
        {
            if (formulaEditorSourceType == FormulaEditorSourceType.FormulaEditorSourceTypePersonnel)
                return new FormulaOptionsAdapter(FormulaOption.AddMembersOfPersonnelFunctionGroup, FormulaOption.AddPersonnelFunctionGroupsOfMember);

            return new FormulaOptionsAdapter();
        }
    }
}
