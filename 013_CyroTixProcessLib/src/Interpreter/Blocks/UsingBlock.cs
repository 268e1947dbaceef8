/*
 * Pairs a body block with a Scope built from a dictionary of namespaces and exposes both. Two
 * using blocks are equal when their scopes and their bodies are equal.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    public sealed class UsingBlock : BlockAdapter
    {
        public UsingBlock(Dictionary<string, string> namespaces, BlockAdapter body, IBlockProperty[] props) : base(props)
        {
            _scope = new Scope(namespaces,null);
            _body = body;
        }

        /// <summary>
        /// Scope equality is checked first, then the bodies are compared through object.Equals.
        /// </summary>
        public bool Equals(BlockAdapter other)
        {
            if (!(other is UsingBlock rhs)) return false;
            if (!_scope.Equals(rhs._scope)) return false;
            if (!_body.Equals((object)rhs._body)) return false;
            return true;
        }

        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            sb.Append("[^");
            sb.Append("]");
        }

        public override string Source
        {
            get
            {
                ScriptBuilder sb = new ScriptBuilder();
                GetFormatedSource(sb, true);
                return sb.ToString();
            }
        }

        public BlockAdapter Body
        {
            get
            {
                return _body;
            }
        }

        public Scope Scope
        {
            get
            {
                return _scope;
            }
        }

        private Scope _scope;
        private BlockAdapter _body;
    }
}
