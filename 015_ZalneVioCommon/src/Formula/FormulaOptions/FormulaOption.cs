/*
 * Two ways to widen a filter: to records assigned directly to members of a personnel function
 * group, or to groups the person belongs to.
 */
using CyroTix.MultiLang;

namespace ZalneVio.Common.Formula.FormulaOptions
{
    public enum FormulaOption
    {
        [Lang("1478#Filter erweitern auf Datensätze, die direkt den Angehörigen dieser Personalfunktionsgruppe zugewiesen sind.")]
        AddMembersOfPersonnelFunctionGroup,
        [Lang("1479#Filter erweitern auf Datensätze, die einer Personalfunktionsgruppe dieser Person zugewiesen sind.")]
        AddPersonnelFunctionGroupsOfMember
    }
}
