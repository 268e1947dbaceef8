using System;
using System.Text.RegularExpressions;
using Unity;
using Unity.Resolution;

namespace  CyroTix.Process.Lib.Language.Constraint.Impl
{
    public class CastDefinition : ICastDefinition
    {
        /// <summary>
        /// The pattern is unanchored, so Match succeeds on any substring shaped like "Name,
        /// Assembly"; an input such as "System.Int32, mscorlib" passes.
        /// </summary>
        private static readonly Regex _typeCheck = new Regex (@"[a-zA-Z0-9_\.]*, [a-zA-Z0-9_\.]*(, Version=[0-9\.]*)?(, Culture=neutral)?(, PublicKeyToken=[0-9a-zA-Z]*)?", RegexOptions.Compiled);
        private readonly string _from;
        private readonly string _to;
        private readonly string _function;

        /// <summary>
        /// Create new cast definition
        /// </summary>
        /// <param name="fromType">Full qualified source type name</param>
        /// <param name="toType">Full qualified target type name</param>
        /// <param name="functionName">function that does the cast</param>
        /// <exception cref="ArgumentException">When type names are not FQNs</exception>
        public CastDefinition(string fromType, string toType, string functionName)
        {
            // check type names
            if (!_typeCheck.Match(fromType).Success)
            {
                throw new ArgumentException ("only full qualified names with / without Verison are accepted");
            }

            if (!_typeCheck.Match(toType).Success)
            {
                throw new ArgumentException ("only full qualified names with / without Verison are accepted");
            }

            // purge and store
            _from = CastConstraint.PurgeTypeName(fromType);
            _to = CastConstraint.PurgeTypeName(toType);
            _function = functionName;

        }

        /// <summary>
        /// Key is rebuilt on every read from the purged source and target names.
        /// </summary>
        public string Key { get { return CastConstraint.CreateCastKey(_from, _to); } }
        public string Function { get { return _function; } }
    }
}
