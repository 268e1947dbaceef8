/*
 * Converts between a filter operation tree and a flat list of ItemValue rows, in both directions.
 * GetItemValuesFromNode walks the child nodes recursively and emits rows in which bracket runs and
 * join operators may stand alone. GetItemValues then folds such partial rows into the neighbouring
 * condition rows. GetFilterFromItemValues goes the other way, nesting the rows into AND and OR
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation;
using CyroTix.Restricts.FilterOperation.Impl;
using CyroTix.Toolkit.Enums;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Restricts.Helpers
{
    public static class ItemValueFactory
    {
        public static IEnumerable<ItemValue> GetItemValues(FilterOperationAdapter filter)
        {
            // Example: (A AND B) yields rows ["("], [A], [AND], [B], [")"]; the three passes turn
            // this into [A with "("] and [B with AND and ")"].
            List<ItemValue> itemValues = GetItemValuesFromNode(filter);

            for (int i = 0; i < itemValues.Count - 1; i++)
            {
                // A row holding only opening brackets hands them to the next row and is dropped.
                // Since the next row's flag is not cleared by this, a run of open-only rows chains
                // forward; the loop stops before the last row, which has no successor.
                if (itemValues[i].OpenBracketsOnly)
                {
                    itemValues[i + 1].OpenBrackets += itemValues[i].OpenBrackets;
                    itemValues[i].Ignore = true;
                }
            }

            itemValues = itemValues.Where(item => item.Ignore == false).ToList();

            for (int i = 0; i < itemValues.Count - 1; i++)
            {
                // Join-only rows move their operator onto the following condition, so the AND
                // between A and B ends up on B.
                if (itemValues[i].JoinOpOnly)
                {
                    itemValues[i + 1].JoinOp = itemValues[i].JoinOp;
                    itemValues[i].Ignore = true;
                }
            }

            itemValues = itemValues.Where(item => item.Ignore == false).ToList();

            // Runs backwards because closing brackets belong to the condition before them; a run
            // of close-only rows folds step by step into the nearest condition.
            for (int i = itemValues.Count - 1; i > 0; i--)
            {
                if (itemValues[i].CloseBracketsOnly)
                {
                    itemValues[i - 1].CloseBrackets += itemValues[i].CloseBrackets;
                    itemValues[i].Ignore = true;
                }
            }

            itemValues = itemValues.Where(item => item.Ignore == false).ToList();
            return itemValues;
        }

        private static List<ItemValue> GetItemValuesFromNode(INode node)
        {
            List<ItemValue> result = new List<ItemValue>();

            if (node == null)
            {
                return result; // the filter is empty but not null. So the result will be empty.
            }

            ItemValue itemValue = new ItemValue();
            // Also marks that the current row has received at least one token and must be flushed
            // before the next nested expression or at the end.
            bool first = false; // The first element can start with opening brackets or without

            foreach (INode childNode in node.ChildNodes)
            {
                // A nested expression closes the current row, so tokens before it, such as
                // brackets or a join operator, form their own partial row, and the expression's
                // own rows follow.
                if (childNode.Type == NodeType.Expression)
                {
                    if (first)
                    {
                        result.Add(itemValue);
                        first = false;
                        itemValue = new ItemValue();
                    }

                    result.AddRange(GetItemValuesFromNode(childNode));
                }
                else
                {
                    first = true;
                    switch (childNode.Ident)
                    {
                        case NodeIdent.FilterAndOparator:
                            itemValue.JoinOp = JoinOperators.AND;
                            break;
                        case NodeIdent.FilterOrOparator:
                            itemValue.JoinOp = JoinOperators.OR;
                            break;
                        case NodeIdent.OpeningBracketToken:
                            itemValue.OpenBrackets += "(";
                            break;
                        case NodeIdent.FilterFieldOperand:
                            // parse values
                            int tableNo;
                            int fid;
                            UTransFieldOrigin origin = UTransFieldOrigin.None;
                            FilterFieldOperand.ParseColumnNameFunction(childNode.Value, out tableNo, out fid, ref origin, true);
                            itemValue.TableNo = tableNo;
                            itemValue.Fid = fid;
                            break;
                        // Compare operators are IdentToken nodes whose text was padded with spaces
                        // when built; the enum value is parsed back from that text.
                        case NodeIdent.IdentToken:
                            string value = childNode.Value;
                            itemValue.CompOp = CompareOperatorExtensions.GetCompareOperator(value);
                            break;
                        case NodeIdent.FilterLiteralOperand:
                            // Surrounding single and double quotes are stripped from literal text.
                            itemValue.CompVal = childNode.Value?.Trim('\'', '\"');
                            break;
                        case NodeIdent.FilterFormulaOperand:
                            itemValue.Formula = childNode.Value?.Trim();
                            break;
                        case NodeIdent.ClosingBracketToken:
                            itemValue.CloseBrackets += ")";
                            break;
                        // Any node kind not listed above stops the conversion with an exception.
                        default:
                            throw new NotImplementedException(string.Format("Conversion from {0} not implemented yet.", childNode.Ident));
                    }
                }
            }

            if (first)
            {
                result.Add(itemValue);
            }

            return result;
        }

        /// <summary>
        /// Builds a right-nested tree: the first row becomes the left operand and the rest are
        /// converted recursively. So [A, AND B, OR C] gives AND(A, OR(B, C)), and bracket counts
        /// stay on each comparison.
        /// </summary>
        public static FilterOperationAdapter GetFilterFromItemValues(List<ItemValue> itemValues)
        {
            if (itemValues == null || itemValues.Count() == 0)
            {
                return null;
            }

            if (itemValues.Count() == 1)
            {
                return itemValues.ElementAt(0).GetFilter();
            }

            FilterCompareOperation leftFilter = itemValues.ElementAt(0).GetFilter();
            // Works on a copy so the caller's list is not shortened.
            List<ItemValue> itemvaluesRes = new List<ItemValue>(itemValues.ToList());
            itemvaluesRes.RemoveAt(0);
            // The second row's join operator chooses the node; anything other than AND yields OR,
            // and the first row's JoinOp is not used.
            if (itemvaluesRes[0].JoinOp == JoinOperators.AND)
            {
                return new FilterAndOperation(leftFilter, GetFilterFromItemValues(itemvaluesRes));
            }
            else
            {
                return new FilterOrOperation(leftFilter, GetFilterFromItemValues(itemvaluesRes));
            }
        }

    }
}
