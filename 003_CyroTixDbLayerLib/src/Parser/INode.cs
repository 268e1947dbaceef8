/*
 * Contract for a node of the SQL parse tree that the transformers rewrite: an ident naming the
 * grammar element, a text value, a parent and ordered children. DbLayer reads trees with
 * GetDescendant and GetChild, edits them with AddChild and ReplaceNodeValue, and turns them back
 * into SQL with GenerateValue.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace CyroTix.DbLayer.Lib.Parser
{
    public interface INode : IComparable
    {
        NodeIdent Ident { get; set; }
        string Value { get; set; }
        NodeType Type { get; set; }
        INode Parent { get; set; }
        List<INode> ChildNodes { get; set; }
        List<INode> ChildNodesRecurse { get; }
        int ChildsCount { get; }
        INode this[int i] { get; }

        object Clone();
        void AddChild(INode childNode);
        void AddChild(NodeIdent ident);
        void AddChild(NodeIdent ident, string value);
        INode GetChild(INode item);
        INode GetChild(NodeIdent ident);
        INode GetDescendant(NodeIdent ident);
        INode GetParentRecursive(NodeIdent ident);
        INode GetAncestor(NodeIdent ident);
        INode GetSibling(NodeIdent ident);
        List<INode> GetChilds(NodeIdent ident);
        bool ChildExists(INode item);
        bool ChildExists(NodeIdent ident);
        void RemoveChild(INode item);
        void RemoveChild(NodeIdent ident);
        void ReplaceChildValues(NodeIdent ident, string value);
        void ReplaceNodeValue(string newValue);
        void GenerateValue(StringBuilder sb);
        string GenerateValue();
        void ResetType();
        void ClearSpaces();
        /// <summary>
        /// This overload appends matches to a list supplied by the caller, which TransformSqlStmts
        /// uses to collect nodes across many trees.
        /// </summary>
        void GetNodes(NodeIdent ident, List<INode> result);
        List<INode> GetNodes(NodeIdent ident);
        List<INode> GetParents(NodeIdent ident);
    }
}
