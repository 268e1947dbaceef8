/*
 * Resolves operator tokens from the parse tree to CompareOperators members, and reads the Name
 * attribute text of enum members, which the token lookup compares against.
 */
using System;
using System.Linq;
using System.Reflection;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.Framework.Attributes;

namespace CyroTix.DbLayer.Lib.Parser.Extensions
{
    public static class NodeExtensions
    {
        /// <summary>
        /// Null nodes and nodes other than IdentToken yield Equal. So does a token with no matching
        /// name, because FirstOrDefault returns the enum default. A token ' not like ', for
        /// example, yields NotLike.
        /// </summary>
        public static CompareOperators GetCompareOperator(this Node node)
        {
            if (node != null && node.Ident == NodeIdent.IdentToken)
            {
                // da variantenreich-ignore-start
                var compOp = (
                    from current in Enum.GetValues(typeof(CompareOperators)).Cast<CompareOperators>()
                    select new { enumvalue = current, s = GetNameAttribute(current, (int)current).Trim().ToLower() }
                    into b
                    where b.s == node.Value.Trim().ToLower()
                    select b.enumvalue).FirstOrDefault();
                return compOp;
                // da variantenreich-ignore-end
            }
            return CompareOperators.Equal;
        }

        public static string GetNameAttribute(this CompareOperators e)
        {
            return GetNameAttribute(e, (int)e);
        }

        /// <summary>
        /// Finds the public static field whose integer value equals value and returns its Name
        /// attribute, or e's ToString when the field has none. First throws when no field has that
        /// value.
        /// </summary>
        public static string GetNameAttribute(this Enum e, int value)
        {
            string result = e.ToString();
            // First, get the NameAttribute as object
            object attributes =
                e.GetType().UnderlyingSystemType.GetFields(BindingFlags.GetField | BindingFlags.Public | BindingFlags.Static)
                    .First(x => (int)x.GetValue(null) == value)
                    .GetCustomAttributes(typeof(NameAttribute), false).FirstOrDefault();
            // Verify actually found and return name if it is not null
            if (attributes != null)
            {
                result = ((NameAttribute)attributes).Name;
            }
            return result;
        }
    }
}
