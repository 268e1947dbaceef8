/*
 * Maps pairs of CLR types to cast definitions loaded from the resolved IBrickTable, and answers
 * whether a value of one type can be used as another. Each lookup goes through CreateCastKey,
 * which strips version and culture from both assembly-qualified names and joins them, so table
 * entries and queried types must agree on that key format. NeedCast decides from assignability
 * alone, while CanCast and GetCast consult the dictionary, falling back to a nullable type's
 * underlying type. Generic parameters are treated as object throughout.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using ZalroNor;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;

namespace CyroTix.Process.Lib.Language.Constraint.Impl
{
    public sealed class CastConstraint : IConstraint
    {
        /// <summary>
        /// Backing field for Instance, created on the first read of the property.
        /// </summary>
        private static CastConstraint _instance;
        public static CastConstraint Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CastConstraint();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Keyed by each definition's Key; a later table entry with the same key overwrites an
        /// earlier one.
        /// </summary>
        private readonly Dictionary<string, ICastDefinition> _castingDictionary =
            new Dictionary<string, ICastDefinition>();

        public CastConstraint()
        {
            // The table is resolved from the Unity container, so that registration must already
            // exist when the constructor runs.
            IBrickTable table = UnityBase.Resolve<IBrickTable>();
            for (int i = 0; i < table.Casts.Length; i++)
            {
                Tuple<string, string, string> castInfo = table.Casts[i];
                CastDefinition def = new CastDefinition(castInfo.Item1, castInfo.Item2, castInfo.Item3);
                _castingDictionary[def.Key] = def;
            }
        }

        public string GetCast(Type source, Type target)
        {
            if (source.IsGenericParameter)
            {
                source = typeof(object);
            }

            if (target.IsGenericParameter)
            {
                target = typeof(object);
            }

            // If the exact pair is absent and the target is Nullable<T>, the lookup is retried
            // with T, so a cast registered as int to long also serves int to long?.
            string strKey = CreateCastKey(source, target);
            if (_castingDictionary.ContainsKey(strKey))
            {
                return _castingDictionary[CreateCastKey(source, target)].Function;
            }

            Type nullableUnderlyingType = Nullable.GetUnderlyingType(target);
            if (nullableUnderlyingType != null)
            {
                string nullableKey = CreateCastKey(source, nullableUnderlyingType);
                if (_castingDictionary.ContainsKey(nullableKey))
                {
                    return _castingDictionary[nullableKey].Function;
                }
            }

            // Null means no registered cast, and callers must check for it.
            return null;
        }

        public bool NeedCast(Type source, Type target)
        {
            if (source.IsGenericParameter)
            {
                source = typeof(object);
            }

            if (target.IsGenericParameter)
            {
                target = typeof(object);
            }

            // A generic IList<> source needs no cast to the non-generic IList, whatever
            // assignability reports.
            if (TypeUtil.IsGenericType(source) &&
                source.GetGenericTypeDefinition() == typeof(IList<>) &&
                target == typeof(System.Collections.IList))
            {
                return false;
            }

            TypeInfo targetInfo = target.GetTypeInfo();
            TypeInfo sourceInfo = source.GetTypeInfo();
            Type nullableUnderlyingType = Nullable.GetUnderlyingType(target);
            // For a non-nullable target the answer is plain assignability: a cast is needed only
            // when target cannot be assigned from source.
            if (nullableUnderlyingType == null)
            {
                return !targetInfo.IsAssignableFrom(sourceInfo);
            }

            // For Nullable<T>, a source assignable to T needs no cast.
            if (nullableUnderlyingType.GetTypeInfo().IsAssignableFrom(sourceInfo))
            {
                return false;
            }

            return !targetInfo.IsAssignableFrom(sourceInfo);
        }

        /// <summary>
        /// True when a registered cast exists directly, or when the source is Nullable&lt;T&gt; and
        /// T either equals the target or has a registered cast to it; for example, int? to int
        /// returns true.
        /// </summary>
        public bool CanCast(Type sourceType, Type targetType)
        {
            if (CanCastWithoutUnderlyingType(sourceType, targetType))
            {
                return true;
            }

            Type underlyingType = Nullable.GetUnderlyingType(sourceType);
            if (underlyingType == null)
            {
                return false;
            }

            if (underlyingType == targetType)
            {
                return true;
            }

            // Unlike the first check, this lookup does not also unwrap a nullable target.
            string strKey = CreateCastKey(underlyingType, targetType);
            return _castingDictionary.ContainsKey(strKey);
        }

        /// <summary>
        /// Looks up the exact pair and then the pair with a nullable target unwrapped, without ever
        /// unwrapping the source.
        /// </summary>
        public bool CanCastWithoutUnderlyingType(Type sourceType, Type targetType)
        {
            if (sourceType.IsGenericParameter)
            {
                sourceType = typeof(object);
            }

            if (targetType.IsGenericParameter)
            {
                targetType = typeof(object);
            }

            string strKey = CreateCastKey(sourceType, targetType);
            bool result = _castingDictionary.ContainsKey(strKey);
            if (!result)
            {
                Type nullableUnderlyingType = Nullable.GetUnderlyingType(targetType);
                if (nullableUnderlyingType != null)
                {
                    string nullableKey = CreateCastKey(sourceType, nullableUnderlyingType);
                    result = _castingDictionary.ContainsKey(nullableKey);
                }
            }

            return result;
        }

        public bool CompatibleTypes(Type source, Type target)
        {
            if (source.IsGenericParameter)
            {
                source = typeof(object);
            }

            if (target.IsGenericParameter)
            {
                target = typeof(object);
            }

            // Types that need no cast count as compatible before any dictionary lookup is made.
            if (!NeedCast(source, target))
            {
                return true;
            }

            return CanCast(source, target);
        }

        public bool CanAccept(FunctionAdapter target, FunctionAdapter argument, int argumentIndex)
        {
            throw new NotImplementedException("not implemented in pcl yet");
        }

        private bool CanApplyConstraint(Type targetType, Type sourceType)
        {
            throw new NotImplementedException("not implemented in pcl yet");
        }

        /// <summary>
        /// Matches the final "]]" and any text after it, leaving generic names without their outer
        /// assembly part.
        /// </summary>
        private static readonly Regex SkipListEnd = new Regex(@"\]\][^\]]*$", RegexOptions.Compiled);
        private static readonly Regex VersionSkipType = new Regex(", Version=[0-9\\.]*", RegexOptions.Compiled);
        private static readonly Regex CultureSkip = new Regex(", Culture=[a-zA-Z]*", RegexOptions.Compiled);
        /// <summary>
        /// Group 1 captures the assembly name that follows the first type name and comma.
        /// </summary>
        private static readonly Regex AssemblyName = new Regex(@"[a-zA-Z0-9_\.]*, ([a-zA-Z0-9_\.]*)", RegexOptions.Compiled);
        //"System.Int32, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
        //"System.Collections.Generic.IEnumerable`1[[System.Int32, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]], mscorlib"
        public static string PurgeTypeName(string type)
        {
            if (type == null)
            {
                return null;
            }

            // Version and culture parts are removed before the trailing part of a generic name is
            // cut.
            string str = SkipListEnd.Replace(CultureSkip.Replace(VersionSkipType.Replace(type, ""), ""), "]]");
            var match = AssemblyName.Match(type).Groups[1];
            // The assembly name is lowercased, so "Foo.Bar, MyLib" becomes "Foo.Bar, mylib".
            return str.Substring(0, match.Index) + match.Value.ToLower() + str.Substring(match.Index + match.Length, str.Length - match.Index - match.Length);
        }

        public static string CreateCastKey(Type from, Type to)
        {
            if (from.IsGenericParameter)
            {
                from = typeof(object);
            }

            if (to.IsGenericParameter)
            {
                to = typeof(object);
            }

            // Both names pass through PurgeTypeName, so keys do not depend on assembly version or
            // culture.
            return PurgeTypeName(from.AssemblyQualifiedName) + "_" + PurgeTypeName(to.AssemblyQualifiedName);
        }

        /// <summary>
        /// Joins with the same underscore as the Type overload, so it yields matching keys only
        /// when given names already purged.
        /// </summary>
        public static string CreateCastKey(string from, string to)
        {
            return from + "_" + to;
        }
    }
}
