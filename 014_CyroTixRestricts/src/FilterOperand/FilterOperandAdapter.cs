/*
 * Abstract base for filter operands, which are parser Nodes whose Ident, Type and Value are set by
 * the protected constructor. The XmlInclude attributes let XmlSerializer write and read the four
 * concrete subclasses through this base type. Copy is the shared contract for duplicating an
 * operand against an optional DefDb.
 */
using System;
using System.Xml.Serialization;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.Restricts.FilterOperand.Impl;
using CyroTix.DefLib.Access.Db;

namespace CyroTix.Restricts.FilterOperand
{
    [Serializable]
    [XmlInclude(typeof(FilterFieldOperand))]
    [XmlInclude(typeof(FilterLiteralOperand))]
    [XmlInclude(typeof(FilterSubselectOperand))]
    [XmlInclude(typeof(FilterFormulaOperand))]
    public abstract class FilterOperandAdapter : Node
    {
        public abstract FilterOperandAdapter Copy(DefDb defdb, DefLib.Common.Enum.UTransFieldOrigin origin = DefLib.Common.Enum.UTransFieldOrigin.Current, bool returnColumnName = false);

        protected FilterOperandAdapter() : base() { }

        protected FilterOperandAdapter(NodeIdent ident, NodeType type, string value)
        {
            Ident = ident;
            Type = type;
            Value = value;
        }
    }
}
