/*
 * Serves as the abstract base for binary filter operations, and because it derives from
 * FilterOperandAdapter an operation can itself be an operand, so conditions nest into trees. The
 * protected constructor lays out the child node list in output order: any opening bracket tokens,
 * then the left operand, the operator node and the optional right operand, then the closing
 * bracket tokens. The operand properties hold direct references but can be rebuilt from their
 * stored positions in that list. The XML serializer round-trips those positions instead of the
 * operands themselves.
 */
using System;
using CyroTix.DbLayer.Lib;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Restricts.FilterOperand;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.Restricts.FilterOperation.Impl;

namespace CyroTix.Restricts.FilterOperation
{
    /// <summary>
    /// The XmlInclude attributes let the XML serializer write and read the concrete operation and
    /// operand types wherever a base-typed member holds them.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(FilterOrOperation))]
    [System.Xml.Serialization.XmlInclude(typeof(FilterAndOperation))]
    [System.Xml.Serialization.XmlInclude(typeof(FilterCompareOperation))]
    [System.Xml.Serialization.XmlInclude(typeof(FilterFieldOperand))]
    [System.Xml.Serialization.XmlInclude(typeof(FilterFormulaOperand))]
    [System.Xml.Serialization.XmlInclude(typeof(FilterSubselectOperand))]
    [System.Xml.Serialization.XmlInclude(typeof(FilterLiteralOperand))]
    public abstract class FilterOperationAdapter : FilterOperandAdapter
    {
        private FilterOperandAdapter _leftOperand;
        private FilterOperandAdapter _rightOperand;
        /// <summary>
        /// Implementations build a new operation from copies of both operands; when bracket is true
        /// the copy gets one more pair of brackets around it.
        /// </summary>
        public abstract FilterOperationAdapter Copy(bool bracket, DefDb defdb, UTransFieldOrigin origin = UTransFieldOrigin.None, bool returnColumnName = false);

        protected FilterOperationAdapter()
        {
        }

        protected FilterOperationAdapter(NodeIdent ident, NodeType type, FilterOperandAdapter leftOperant, Node filteroperator, FilterOperandAdapter rightOperant, int openBrackets, int closeBrackets)
        {
            Ident = ident;
            Type = type;
            // Example: openBrackets 2 puts the left operand at index 2, the operator at 3 and a
            // right operand at 4, which is what the index properties later report.
            for (int i = 0; i < openBrackets; i++)
            {
                ChildNodes.Add(new Node(NodeIdent.OpeningBracketToken, "("));
            }
            LeftOperand = leftOperant;

            ChildNodes.Add(LeftOperand);
            FilterOperator = filteroperator;
            if (filteroperator.Ident == NodeIdent.IdentToken)
            {
                // Add spaces to string to prevent an empty patten
                filteroperator.Value = string.Format(" {0} ", filteroperator.Value.Trim());
            }
            ChildNodes.Add(filteroperator);
            // A null right operand leaves a unary operation, as FilterCompareOperation passes for
            // IsNull and IsNotNull; the right index then stays -1 and RightOperand returns null.
            if (rightOperant != null)
            {
                RightOperand = rightOperant;
                ChildNodes.Add(RightOperand);
            }
            for (int i = 0; i < closeBrackets; i++)
            {
                ChildNodes.Add(new Node(NodeIdent.ClosingBracketToken, ")"));
            }
        }

        public FilterOperandAdapter LeftOperand
        {
            get
            {
                // After deserialization the reference is null, so it is looked up by the stored
                // index; the as cast yields null if that child is not an operand.
                if (_leftOperand == null && _leftOperandIndex > -1)
                {
                    _leftOperand = ChildNodes[_leftOperandIndex] as FilterOperandAdapter;
                }
                return _leftOperand;
            }
            set
            {
                _leftOperand = value;
            }
        }

        public FilterOperandAdapter RightOperand
        {
            get
            {
                if (_rightOperand == null && _rightOperandIndex > -1)
                {
                    _rightOperand = ChildNodes[_rightOperandIndex] as FilterOperandAdapter;
                }
                return _rightOperand;
            }
            set
            {
                _rightOperand = value;
            }
        }

        /// <summary>
        /// Implement XmlIgnore to prevent serializer to serialize would overwrite the right index
        /// </summary>
        public bool ShouldSerializeLeftOperand()
        {
            return false;
        }

        public bool ShouldSerializeRightOperand()
        {
            return false;
        }

        int _leftOperandIndex = -1;
        public int LeftOperandIndex
        {
            get
            {
                // Reading the index recomputes it from the operand's current position, so the
                // serialized value matches the child list; with no operand the stored value, -1 by
                // default, is returned.
                if (LeftOperand != null)
                {
                    _leftOperandIndex = ChildNodes.IndexOf(LeftOperand);
                }
                return _leftOperandIndex;
            }
            set
            {
                _leftOperandIndex = value;
            }
        }
        int _rightOperandIndex = -1;
        public int RightOperandIndex
        {
            get
            {
                if (RightOperand != null)
                {
                    _rightOperandIndex = ChildNodes.IndexOf(RightOperand);
                }
                return _rightOperandIndex;
            }
            set
            {
                _rightOperandIndex = value;
            }
        }
        public Node FilterOperator { get; set; }
    }
}
