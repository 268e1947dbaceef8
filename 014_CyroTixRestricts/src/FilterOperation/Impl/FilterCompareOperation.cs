using System;
using System.Linq;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Extensions;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Restricts.FilterOperand;
using CyroTix.Restricts.FilterOperand.Impl;

namespace CyroTix.Restricts.FilterOperation.Impl
{
    [Serializable]
    public class FilterCompareOperation : FilterOperationAdapter
    {
        public int OpenBrackets { get; set; }
        public int CloseBrackets { get; set; }
        #region constructors
        public FilterCompareOperation()
        {
        }

        /// <summary>
        /// IsNull and IsNotNull never get a right operand, even if one is passed.
        /// </summary>
        public FilterCompareOperation(FilterOperandAdapter leftOperant, CompareOperators compareOperator, FilterOperandAdapter rightOperant, int openBrackets, int closeBrackets)
            : base(NodeIdent.FilterCompareOperation, NodeType.Expression, leftOperant, new Node(NodeIdent.IdentToken, compareOperator.GetNameAttribute()), (compareOperator == CompareOperators.IsNull || compareOperator == CompareOperators.IsNotNull) ? null : rightOperant, openBrackets, closeBrackets)
        {
            OpenBrackets = openBrackets;
            CloseBrackets = closeBrackets;
        }

        public FilterCompareOperation(FilterOperandAdapter leftOperant, CompareOperators compareOperator, FilterOperandAdapter rightOperant) : this(leftOperant, compareOperator, rightOperant, 0, 0)
        {
        }

        #endregion /> constructors <

        /// <summary>
        /// Copies the node. When returnColumnName is set, it may rewrite the right literal and
        /// contains-tests for the database.
        /// </summary>
        public override FilterOperationAdapter Copy(bool bracket, DefDb defdb, UTransFieldOrigin origin = UTransFieldOrigin.None, bool returnColumnName = false)
        {
            var leftOperand = LeftOperand.Copy(defdb, origin, returnColumnName);
            var compOp = FilterOperator.GetCompareOperator();
            int openBrackets = bracket ? OpenBrackets + 1 : OpenBrackets;
            int closeBrackets = bracket ? CloseBrackets + 1 : CloseBrackets;
            FilterOperandAdapter rightOperand = null;
            if (returnColumnName && this.LeftOperand is FilterFieldOperand
                && this.RightOperand is FilterLiteralOperand)
            {
                FilterFieldOperand localLeftOperand = (FilterFieldOperand)this.LeftOperand;
                // only check for a string-like right operand
                if (this.RightOperand.Value.Contains("'")
                    && localLeftOperand.ColumnTableNo != 0)
                {
                    DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ColumnValueFunction columnValFunct
                        = new DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ColumnValueFunction("ColumnValue");
                    rightOperand = new FilterLiteralOperand(columnValFunct.CallFunction(localLeftOperand.ColumnTableNo.ToString(System.Globalization.CultureInfo.InvariantCulture), localLeftOperand.ColumnFid.ToString(System.Globalization.CultureInfo.InvariantCulture), this.RightOperand.Value, null).GenerateValue(), true);
                }
            }
            if (rightOperand == null)
            {
                rightOperand = this.RightOperand?.Copy(defdb, origin, returnColumnName);
            }

            // IsContained becomes CHARINDEX(',' + left + ',', ',' + right + ',') - 1 >= 0 (a 0-based
            // index, as IndexOf in CreateIsContainedExpression), and IsNotContained becomes the
            // same expression < 0. Wrapping both sides in commas keeps
            // whole list items from matching partial items, e.g. "1" does not match inside
            // "10,11". The copied operands are changed in place.
            if (returnColumnName)
            {
                if (compOp == CompareOperators.IsContained || compOp == CompareOperators.IsNotContained)
                {
                    if (rightOperand != null)
                    {
                        // hack for Microsoft Dynamic CRM - Which treats commas as seperation and not as comma
                        string newLeftOperand = "(CHARINDEX(',' + " + leftOperand.Value.Trim() + " + ',', ',' + " + rightOperand.Value.Trim() + " + ',') - 1)";
                        leftOperand.Value = newLeftOperand;
                        compOp = compOp == CompareOperators.IsContained ? CompareOperators.GreaterThanOrEqual : CompareOperators.LessThan;
                        rightOperand.Value = "0";
                    }
                }
            }

            return new FilterCompareOperation(leftOperand, compOp, rightOperand, openBrackets, closeBrackets);
        }

        public override FilterOperandAdapter Copy(DefDb defdb, UTransFieldOrigin origin = UTransFieldOrigin.None, bool returnColumnName = false)
        {
            return Copy(false, defdb, origin, returnColumnName);
        }

        /// <summary>
        /// Builds the expression that should be a drop-in replacement for filter
        /// statements using the string method Contains.  That is, it should work
        /// with the data fields as well.  The intent is that this module can be
        /// replaced should Microsoft add CRM data Field mapping to their Contains
        /// expression translation in the future.
        /// </summary>
        /// <param name="leftOperand">expression, string or function; carefully so
        /// that is should represent the data item upon which Contains will operate</param>
        /// <param name="middleOperand">middle operand for the current expression
        /// solution (that is, using "IndexOf()")</param>
        /// <param name="rightOperand">string, function, or whatever function code
        /// appears in the test expression.</param>
        /// <param name="isNegated">true if the original test was negated. The "Contained"
        /// test is true or less-than 0 when negated.</param>
        /// <returns>A valid expression to fragment an SQL "where" clause that is a
        /// Boolean-valued key</returns>
        public static string CreateIsContainedExpression(string leftOperand, string middleOperand, string rightOperand, bool isNegated)
        {
            // Example: left a, middle IndexOf, right b gives (","+b+",")IndexOf(","+a+",") >= 0,
            // or < 0 when negated.
            string sReturn
                = "(\",\"+" + rightOperand + "+\",\")" + middleOperand + "(\",\"+" + leftOperand + "+\",\") "
                    + (isNegated ? "<" : ">=") + " 0";
            return sReturn;
        }

        /// <summary>
        /// Produces the infix operator that is used in place of "Contains"
        /// </summary>
        public static string FilterOperatorIsContainedLinqOperator
        {
            get { return "IndexOf"; }
        }
    }
}
