/*
 * Holds a type reference that scripts write as #"Type" or #"Type,Assembly". The name is stored as
 * text, normalised so it always carries an assembly part, and is resolved to a Type only when
 * Value is first read. Rendering splits the stored name back into type and assembly and leaves out
 * mscorlib.
 */
using System;
using System.Diagnostics;
using ZalroNor.Configuration;
using CyroTix.Process.Lib.Exception;
using CyroTix.Process.Lib.Language;
using CyroTix.Process.Lib.Util;

namespace CyroTix.Process.Lib.Interpreter.Blocks
{
    [DebuggerDisplay("TypeLiteral: {LightweightValue}")]
    public sealed class TypeLiteralBlock : BlockAdapter
    {
        private Type _typeValue;
        private string _namespace;
        private string _assembly;

        public TypeLiteralBlock(string typeName, IBlockProperty[] props) : base(props)
        {
            if (String.IsNullOrEmpty(typeName))
            {
                throw new ArgumentException($"type: {typeName} is not a valid type");
            }
            // A name with no comma gets ",mscorlib", so "System.Int32" becomes
            // "System.Int32,mscorlib". A generic name whose brackets contain commas already splits
            // into two or more parts and is kept as is.
            if (typeName.Split(',').Length < 2)
            {
                typeName += ",mscorlib";
            }
            LightweightValue = typeName;
        }

        protected override void GetFormatedSourceInternal(ScriptBuilder sb, bool formatted)
        {
            if (Assembly == "mscorlib")
            {
                sb.Append("#\"" + Namespace + "\"");
            }
            else
            {
                sb.Append("#\"" + Namespace + "," + Assembly + "\"");
            }
        }

        /// <summary>
        /// Compares the normalised text, so "System.Int32" equals "System.Int32,mscorlib" but not
        /// "System.Int32, mscorlib" with a space.
        /// </summary>
        public bool Equals(BlockAdapter other)
        {
            if (!(other is TypeLiteralBlock rhs)) return false;
            return LightweightValue.Equals(rhs.LightweightValue);
        }

        public Type Value
        {
            // Tries the alias collection with the stored name, then with the FullTypeMapper-mapped
            // name, then ScriptHelper.ResolveType. Only a non-null result is cached, so an
            // unresolved name is looked up again on every read.
            get {
                if (_typeValue != null) return _typeValue;
                // With proper types AND with native names
                _typeValue =
                        ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(LightweightValue)
                        ?? ConfigurationTypeAliasCollection.TryGetTypeOrReplacement(new FullTypeMapper().Map(LightweightValue));
                if (_typeValue == null)
                {
                    _typeValue = ScriptHelper.ResolveType(LightweightValue);
                }
                return _typeValue;
            }
        }
        public string LightweightValue { get; private set; }

        private string Namespace => _namespace ?? (_namespace = ScriptHelper.SplitTypeName(LightweightValue)[0].Trim());

        private string Assembly
        {
            get
            {
                if (_assembly!=null) return _assembly;
                string[] types = ScriptHelper.SplitTypeName(LightweightValue);
                // Falls back to mscorlib when the split yields no assembly part.
                if (types.Length == 1 || types[1] == null)
                {
                    _assembly = "mscorlib";
                }
                else
                {
                    _assembly = types[1].Trim();
                }
                return _assembly;
            }
        }
        private string Culture
        {
            get
            {
                return "";
            }
        }

        private string PublicKeyToken
        {
            get
            {
                return "";
            }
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

        /// <summary>
        /// Static form for assembly-qualified names taken from Type objects. It drops the assembly
        /// when it is empty or mscorlib and removes every space, so a split of ["MyNs.MyType",
        /// "MyLib"] gives #"MyNs.MyType,MyLib".
        /// </summary>
        public static string ConvertToTypeLiteral(string type)
        {
            string[] splittedType = ScriptHelper.SplitTypeName(type);
            if (String.IsNullOrEmpty(splittedType[1]) || splittedType[1] == "mscorlib")
            {
                 return ("#\"" + splittedType[0] + "\"").Replace(" ", "");
            }
            return ("#\"" + splittedType[0] + "," + splittedType[1] + "\"").Replace(" ", "");
        }
    }
}
