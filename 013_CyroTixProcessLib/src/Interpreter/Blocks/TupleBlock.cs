/*
 * Represents a typed tuple literal as a list of member types plus one value block per position,
 * rendered as <types>(values).
 */
using System;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    public class TupleBlock : BlockAdapter
    {
        /// <summary>
        /// Both arrays are kept as given, and rendering walks both of them.
        /// </summary>
        public TupleBlock(Type[] memberTypes, BlockAdapter[] values, IBlockProperty[] props) : base(props)
        {
            _memberTypes = memberTypes;
            _values = values;
        }

        /// <summary>
        /// Returns the stored value array itself, not a copy.
        /// </summary>
        public override BlockAdapter[] Arguments
        {
            get
            {
                return _values;
            }
        }

        /// <summary>
        /// Types are written space-separated through ConvertToTypeLiteral. In unformatted mode each
        /// value is preceded by a space; in formatted mode it starts on a new line.
        /// </summary>
        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            string spacer = "";
            sb.Append('<');
            foreach (var tType in _memberTypes)
            {
                sb.Append(spacer);
                sb.Append(TypeLiteralBlock.ConvertToTypeLiteral(tType.AssemblyQualifiedName));
                spacer = " ";
            }
            sb.Append('>');
            sb.Append('(');
            using (sb.CreateBlock(!formatted))
            {
                for (int i=0; i<_values.Length;i++ )
                {
                    if (!formatted)
                    {
                        sb.Append(" ");
                    }
                    else
                    {
                        sb.AppendLine("");
                    }
                    BlockAdapter block = Arguments[i];
                    if (block != null)
                    {
                        block.GetFormatedSource(sb, formatted);
                    }
                    else
                    {
                        // A missing value is written as null followed by a line break.
                        sb.AppendLine("null");
                    }
                }
                sb.Append(')');
            }
        }

        public override string Source { get; }

        public Type[] MemberTypes
        {
            get
            {
                return _memberTypes;
            }
        }

        private Type[] _memberTypes;
        private BlockAdapter[] _values;
    }
}
