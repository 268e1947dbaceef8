/*
 * Builds parse trees in which expression nodes hold an ordered child list and token nodes hold a
 * string value. Parent links are set by AddChild and used by the upward searches, while the other
 * lookups walk down through ChildNodes. XML serialization skips Parent and ChildNodes and writes
 * the children through ChildNodesXml instead, whose setter does not set Parent on the children it
 * reads. ReplaceNodeValue and ReplaceChildValues can set a child list to null, so several members
 * check for null before walking children.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace CyroTix.DbLayer.Lib.Parser.Structure
{
    /// <summary>
    /// The debugger shows only Ident, and CompareTo orders nodes by their random _id, not by
    /// content.
    /// </summary>
    [DebuggerDisplay("Ident: {Ident}")]
    [Serializable]
    public class Node : ICloneable, INode, IComparable
    {
        /// <summary>
        /// Token text; it stays null for expression nodes built with Node(ident).
        /// </summary>
        private string _value;
        private NodeType _nodeType;
        private NodeIdent _nodeIdent;
        private INode _parent;

        // PUBLIC Properties
        // Exposing the private variables
        public NodeIdent Ident { get { return _nodeIdent; } set { _nodeIdent = value; } }
        public string Value { get { return _value; } set { _value = value; } }
        public NodeType Type { get { return _nodeType; } set { _nodeType = value; } }

        /// <summary>
        /// Parent and ParentXml are both ignored so XML output does not point back up the tree;
        /// ParentXml throws InvalidCastException if the parent is an INode other than Node.
        /// </summary>
        [XmlIgnoreAttribute]
        public INode Parent { get { return _parent; } set { _parent = value; } }
        [XmlIgnoreAttribute]
        public Node ParentXml { get { return (Node)_parent; } set { _parent = value; } }

        [XmlIgnoreAttribute] // childnodes gets serialized manually as ChildNodesXml
        public List<INode> ChildNodes { get { return _childNodes; } set { _childNodes = value; } }

        /// <summary>
        /// Pre-order list that starts with this node: a root with children A (which holds B) and C
        /// gives [root, A, B, C]; a null child list ends that branch.
        /// </summary>
        [XmlIgnoreAttribute]
        public List<INode> ChildNodesRecurse
        {
            get
            {
                var childs = new List<INode> { this };
                if (ChildNodes == null)
                {
                    return childs;
                }
                foreach (var child in ChildNodes)
                {
                    childs.AddRange(child.ChildNodesRecurse);
                }
                return childs;
            }
        }

        /// <summary>
        /// The getter returns null when ChildNodes is null, and the setter always leaves a list,
        /// which is empty for a null or empty array.
        /// </summary>
        [XmlArray("ChildNodes")]
        public Node[] ChildNodesXml
        {
            get
            {
                return ChildNodes?.Select(item => (Node)item).ToArray();
            }
            set
            {
                ChildNodes = new List<INode>();
                if (value != null && value.Length != 0)
                {
                    ChildNodes = value.Select(item => (INode)item).ToList();
                }
            }
        }

        /// <summary>
        /// With no children the node returns itself instead of throwing; an out-of-range index on a
        /// non-empty list still throws.
        /// </summary>
        public INode this[int i]
        {
            get
            {
                if (_childNodes.Count != 0)
                {
                    return _childNodes[i];
                }

                return this;
            }
        }

        /// <summary>
        /// The catch turns the NullReferenceException from a null child list, as left by
        /// ReplaceNodeValue, into 0.
        /// </summary>
        public int ChildsCount
        {
            get
            {
                try
                {
                    return _childNodes.Count;
                }
                catch
                {
                    return 0;
                }
            }
        }

        // PRIVATE Variables
        // Using a generic list to store the child nodes
        private List<INode> _childNodes = new List<INode>();
        /// <summary>
        /// Each instance gets a new Guid, which Clone does not copy; only CompareTo reads it.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        // CTORs for NodeClass
        public Node()
        {
        }

        /// <summary>
        /// Expression node with an empty child list.
        /// </summary>
        public Node(NodeIdent ident)
        {
            Ident = ident;
            _nodeType = NodeType.Expression;
            _childNodes = new List<INode>();
        }

        /// <summary>
        /// Token node; it keeps the empty list from the field initializer.
        /// </summary>
        public Node(NodeIdent ident, string value)
        {
            Ident = ident;
            _value = value;
            _nodeType = NodeType.Token;
        }

        // PUBLIC METHODS
        //
        // Clone method implementing the ICloneable interface
        public object Clone()
        {
            // Deep copy: the top clone has no Parent, and each cloned child gets the new clone as
            // Parent through AddChild.
            var cloneNode = new Node
            {
                Ident = Ident,
                Value = Value,
                _nodeType = _nodeType,
                ChildNodes = new List<INode>()
            };
            if (ChildNodes != null)
            {
                foreach (var cnInternal in ChildNodes)
                {
                    cloneNode.AddChild(cnInternal.Clone() as Node);
                }
            }
            else
            {
                // A null child list stays null, so a node turned into a token by ReplaceNodeValue
                // stays childless.
                cloneNode.ChildNodes = null;
            }

            return cloneNode;
        }


        /// <summary>
        /// Null is ignored, and the child is not removed from any earlier parent's list.
        /// </summary>
        public void AddChild(INode childNode)
        {
            if (childNode != null)
            {
                childNode.Parent = this;
                ChildNodes.Add(childNode);
            }
        }

        public void AddChild(NodeIdent ident)
        {
            var node = new Node(ident) { Parent = this };
            ChildNodes.Add(node);
        }

        public void AddChild(NodeIdent ident, string value)
        {
            var node = new Node(ident, value) { Parent = this };
            ChildNodes.Add(node);
        }

        public INode GetChild(INode item)
        {
            return _childNodes.FirstOrDefault(curNode => curNode.Equals(item));
        }

        public INode GetChild(NodeIdent ident)
        {
            return ChildNodes?.FirstOrDefault(curNode => curNode.Ident.Equals(ident));
        }

        /// <summary>
        /// Direct children are checked first, then each child's subtree depth-first; the check at
        /// the top of the loop returns the first hit before the next child is searched.
        /// </summary>
        public INode GetDescendant(NodeIdent ident)
        {
            var node = GetChild(ident);
            if (node == null && ChildNodes != null)
            {
                foreach (var child in ChildNodes)
                {
                    if (node != null)
                    {
                        return node;
                    }

                    node = child.GetDescendant(ident);
                }
            }

            return node;
        }

        /// <summary>
        /// At each level the parent is tested first, then the parent's other children, and then the
        /// search climbs one level, so the ancestors' siblings can match too.
        /// </summary>
        public INode GetParentRecursive(NodeIdent ident)
        {
            var parent = Parent;

            if (parent == null)
            {
                return null;
            }

            if (parent.Ident == ident)
            {
                return parent;
            }

            foreach (var child in parent.ChildNodes)
            {
                if (!child.Equals(this) && child.Ident == ident)
                {
                    return child;
                }
            }

            return parent.GetParentRecursive(ident);
        }

        /// <summary>
        /// The direct parent is never tested: each step tests the current node's grandparent, and
        /// the search returns null once a node has no grandparent. For A &gt; B &gt; C,
        /// C.GetAncestor(A's ident) returns A.
        /// </summary>
        public INode GetAncestor(NodeIdent ident)
        {
            var parent = Parent;
            var ancestorId = parent?.Parent;

            if (ancestorId == null)
            {
                return null;
            }

            if (ancestorId.Ident == ident)
            {
                return ancestorId;
            }

            return parent.GetAncestor(ident);
        }

        /// <summary>
        /// This node can be returned itself if its own Ident matches.
        /// </summary>
        public INode GetSibling(NodeIdent ident)
        {
            var parent = Parent;
            return parent?.ChildNodes.FirstOrDefault(curNode => curNode.Ident == ident);
        }

        public List<INode> GetChilds(NodeIdent ident)
        {
            return ChildNodes.Where(curNode => curNode.Ident.Equals(ident)).ToList();
        }

        public bool ChildExists(INode item)
        {
            return ChildNodes.Contains(item);
        }

        public bool ChildExists(NodeIdent ident)
        {
            return ChildNodes.Any(curNode => curNode.Ident.Equals(ident));
        }

        public void RemoveChild(INode item)
        {
            _childNodes.Remove(item);
        }

        public void RemoveChild(NodeIdent ident)
        {
            // Walks backwards so RemoveAt does not shift indexes still to be checked.
            for (var i = ChildNodes.Count - 1; i >= 0; i--)
            {
                if (ChildNodes[i].Ident.Equals(ident))
                {
                    _childNodes.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Matching children become tokens holding value, and their children are dropped without
        /// being searched; non-matching children that have a list are searched recursively.
        /// </summary>
        public void ReplaceChildValues(NodeIdent ident, string value)
        {
            foreach (var child in ChildNodes)
            {
                if (child.Ident.Equals(ident))
                {
                    if (!child.Type.Equals(NodeType.Token))
                    {
                        child.ChildNodes = null;
                        child.Type = NodeType.Token;
                        child.Value = value;
                    }
                    else
                    {
                        child.Value = value;
                    }
                }
                else if (child.ChildNodes != null)
                {
                    (child as Node)?.ReplaceChildValues(ident, value);
                }
            }
        }

        /// <summary>
        /// An expression node loses its children (the list is set to null) and becomes a token.
        /// </summary>
        public void ReplaceNodeValue(string newValue)
        {
            if (!_nodeType.Equals(NodeType.Token))
            {
                _childNodes = null;
                _nodeType = NodeType.Token;
                _value = newValue;
            }
            else
            {
                _value = newValue;
            }
        }


        public string GenerateValue()
        {
            var sb = new StringBuilder();
            GenerateValue(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Appends token values in tree order and recurses into other children; the node's own
        /// value is not included, so a childless token yields nothing, and a non-Node child ends
        /// this level's loop.
        /// </summary>
        public void GenerateValue(StringBuilder sb)
        {
            foreach (var n in _childNodes)
            {
                var node = n as Node;
                if (null == node)
                    return;

                if (NodeType.Token == node._nodeType)
                {
                    sb.Append(node._value);
                }
                else
                {
                    n.GenerateValue(sb);
                }
            }
        }

        private static string GetNodenamePrefix(int elementIndex)
        {
            return $"-{elementIndex}";
        }

        /// <summary>
        /// Each child is set to Expression and then reset in turn, so afterwards nodes with
        /// children are Expression and childless ones are Token; a root with children keeps its
        /// type.
        /// </summary>
        public void ResetType()
        {
            if (ChildNodes != null && ChildNodes.Count > 0)
            {
                foreach (var child in ChildNodes)
                {
                    child.Type = NodeType.Expression;
                    child.ResetType();
                }
            }
            else
            {
                Type = NodeType.Token;
            }
        }

        public void ClearSpaces()
        {
            ClearSpacesRecursively();
        }

        private void ClearSpacesRecursively()
        {
            // Each child is cast to Node, and only token values are trimmed.
            foreach (Node childNode in _childNodes)
            {
                if (childNode._nodeType.Equals(NodeType.Token))
                {
                    childNode._value = childNode._value.Trim();
                }
                else
                {
                    childNode.ClearSpacesRecursively();
                }
            }
        }

        /// <summary>
        /// Collects matches in pre-order without the node itself, and descends only through
        /// Expression nodes, so children of token nodes are not searched.
        /// </summary>
        public void GetNodes(NodeIdent ident, List<INode> result)
        {
            if (_nodeType.Equals(NodeType.Expression))
            {
                foreach (var childNode in _childNodes)
                {
                    if (childNode.Ident.Equals(ident))
                    {
                        result.Add(childNode);
                    }
                    childNode.GetNodes(ident, result);
                }
            }
        }

        public List<INode> GetNodes(NodeIdent ident)
        {
            var result = new List<INode>();

            GetNodes(ident, result);

            return result;
        }

        /// <summary>
        /// Returns at most one node, the nearest ancestor whose Ident matches, or an empty list.
        /// </summary>
        public List<INode> GetParents(NodeIdent ident)
        {
            var result = new List<INode>();

            if (_parent == null)
            {
                return result;
            }

            if (_parent.Ident.Equals(ident))
            {
                result.Add(_parent);
            }
            else
            {
                result = _parent.GetParents(ident);
            }

            return result;
        }

        public int CompareTo(object obj)
        {
            // The arguments are reversed, so nodes sort by descending Guid string, an order that
            // holds steady only within one run.
            return string.Compare(((Node)obj)._id.ToString(), _id.ToString());
        }


        /// <summary>
        /// One line per node, with the prefix growing by two spaces per level; a value is shown in
        /// quotes after the ident.
        /// </summary>
        public string ToSyntaxTreeString(string prefix = "")
        {
            var myself = Ident + (Value != null ? " \"" + Value + "\"" : "");

            return prefix + " " + myself + "\r\n" + (ChildNodes.Any() ? string.Join("", ChildNodes.Select(n => ((Node)n).ToSyntaxTreeString(prefix + "  "))) : "");
        }
    }
}
