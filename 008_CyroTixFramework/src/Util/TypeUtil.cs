/*
 * Wraps reflection lookups on types, members, methods, fields and parameters, mostly through
 * GetTypeInfo, and returns arrays or null instead of sequences. Member searches walk only the
 * Declared* collections of the given type, so members inherited from base types are not found.
 * Name searches return the first match in enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CyroTix.Framework.Util
{
	public static class TypeUtil
	{
		public static object[] GetCustomAttributes(ParameterInfo paramInfo, Type custAttr, bool inherited)
		{
			return paramInfo.GetCustomAttributes(custAttr, inherited).ToArray();
		}

		/// <summary>
		/// Returns the first matching attribute, or null when none is applied.
		/// </summary>
		public static object GetCustomAttribute(ParameterInfo paramInfo, Type custAttr, bool inherited)
		{
			return paramInfo.GetCustomAttributes(custAttr, inherited).FirstOrDefault();
		}

		public static object GetCustomAttribute(Type typeInfo, Type custAttr, bool inherited)
		{
			return typeInfo.GetTypeInfo().GetCustomAttribute(custAttr, inherited);
		}

		public static object[] GetCustomAttributes(MethodInfo methodInfo, Type custAttr, bool inherited)
		{
			return methodInfo.GetCustomAttributes(custAttr, inherited).ToArray();
		}

		public static object GetCustomAttribute(MethodInfo methodInfo, Type custAttr, bool inherited)
		{
			return methodInfo.GetCustomAttributes(custAttr, inherited).FirstOrDefault();
		}

		public static object[] GetCustomAttributes(MemberInfo memberInfo, Type custAttr, bool inherited)
		{
			return memberInfo.GetCustomAttributes(custAttr, inherited).ToArray();
		}

		public static object[] GetCustomAttributes(Type targetType, Type custAttr, bool inherited)
		{
			return targetType.GetTypeInfo().GetCustomAttributes(custAttr, inherited).ToArray();
		}

		public static object[] GetCustomAttributes(Type targetType, bool inherited)
		{
			return targetType.GetTypeInfo().GetCustomAttributes(inherited).ToArray();
		}

		public static object[] GetCustomAttributes(MethodInfo methodInfo, bool inherited)
		{
			return methodInfo.GetCustomAttributes(inherited).ToArray();
		}

		public static object[] GetCustomAttributes(FieldInfo fieldInfo, bool inherited)
		{
			return fieldInfo.GetCustomAttributes(inherited).ToArray();
		}

		public static object[] GetCustomAttributes(FieldInfo fieldInfo, Type custAttr, bool inherited)
		{
			return fieldInfo.GetCustomAttributes(custAttr, inherited).ToArray();
		}

		public static Type[] GetGenericArguments(Type type)
		{
		    // GenericTypeArguments holds only closed arguments, so for an open definition such as
		    // List<> the array is empty.
		    return type.GetTypeInfo().GenericTypeArguments;
		}

		public static Type[] GetInterfaces(Type type)
		{
			// ImplementedInterfaces also lists interfaces inherited from base types and from other
			// interfaces.
			return type.GetTypeInfo().ImplementedInterfaces.ToArray();
		}

		public static bool ContainsGenericParameters(Type type)
		{
			return type.GetTypeInfo().ContainsGenericParameters;
		}

		/// <summary>
		/// Counts only value types that are neither primitive nor enum: int and any enum give
		/// false, while decimal, DateTime and Guid give true.
		/// </summary>
		public static bool IsStruct(Type targetType)
		{
			if (targetType.GetTypeInfo() is var info && info.IsValueType && !info.IsPrimitive && !info.IsEnum)
				return true;

			return false;
		}

		public static bool IsInterface(Type targetType)
		{
			if (targetType.GetTypeInfo().IsInterface)
				return true;

			return false;
		}

        public static PropertyInfo GetProperty(Type targetType, string propName)
        {
            // Searches only properties declared on the type itself, so an inherited property gives
            // null.
            return targetType.GetTypeInfo().GetDeclaredProperty(propName);
        }

        public static PropertyInfo[] GetProperties(Type targetType)
		{
            return targetType.GetTypeInfo().DeclaredProperties.ToArray();
        }

		public static Type GetBaseType(Type targetType)
		{
			return targetType.GetTypeInfo().BaseType;
		}

		/// <summary>
		/// Both overloads return DeclaringType, the type that declares the member, not
		/// MemberInfo.ReflectedType.
		/// </summary>
		public static Type GetReflectedType(MemberInfo targetType)
		{
			return targetType.DeclaringType;
		}

		public static Type GetReflectedType(MethodInfo targetType)
		{
			return targetType.DeclaringType;
		}

		/// <summary>
		/// Searches fields, then methods, then constructors, then properties, and returns the first
		/// name match. With the default ignoreCase, a field "name" is returned before a property
		/// "Name". publicOnly is not applied to properties.
		/// </summary>
		public static MemberInfo GetMember(Type t, string memberName, bool publicOnly = false, bool staticOnly = false, bool ignoreCase = true)
		{
			var info = t.GetTypeInfo();
			var stringComparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			foreach (var member in info.DeclaredFields)
			{
				if (publicOnly && !member.IsPublic)
					continue;
				if (staticOnly && !member.IsStatic)
					continue;

				if (member.Name.Equals(memberName, stringComparison))
					return member;
			}

			foreach (var member in info.DeclaredMethods)
			{
				if (publicOnly && !member.IsPublic)
					continue;
				if (staticOnly && !member.IsStatic)
					continue;

				if (member.Name.Equals(memberName, stringComparison))
					return member;
			}

			foreach (var member in info.DeclaredConstructors)
			{
				if (publicOnly && !member.IsPublic)
					continue;
				if (staticOnly && !member.IsStatic)
					continue;

				if (member.Name.Equals(memberName, stringComparison))
					return member;
			}

			// For properties, staticOnly is judged by the getter alone.
			foreach (var member in info.DeclaredProperties)
			{
				if (staticOnly && !(member.GetMethod.IsStatic))
					continue;

				if (member.Name.Equals(memberName, stringComparison))
					return member;
			}

			return null;
		}

		/// <summary>
		/// Matches on name only after the filters, without comparing parameter types, so with
		/// overloads the first one enumerated is returned.
		/// </summary>
		public static MethodInfo GetMethod(Type target, string methodName, object[] args = null, bool abstractOnly = false, bool publicOnly = false,
			bool staticOnly = false, bool ignoreCase = true)
		{
			var info = target.GetTypeInfo();
			var stringComparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			foreach (var member in info.DeclaredMethods)
			{
				if (abstractOnly && !member.IsAbstract)
					continue;
				if (publicOnly && !member.IsPublic)
					continue;
				if (staticOnly && !member.IsStatic)
					continue;

				if (member.Name.Equals(methodName, stringComparison))
					return member;
			}

			return null;
		}

		/// <summary>
		/// Copies the declared methods that pass the filters; with both flags false, every declared
		/// method is returned, including private and static ones.
		/// </summary>
		public static MethodInfo[] GetMethods(Type target, bool onlyPublic = false, bool onlyStatic = false)
		{
			var methods = new List<MethodInfo>();
			foreach (var mI in target.GetTypeInfo().DeclaredMethods)
			{
				if (onlyPublic && !mI.IsPublic)
					continue;
				if (onlyStatic && !mI.IsStatic)
					continue;

				methods.Add(mI);
			}

			return methods.ToArray();
		}

		public static bool IsGenericType(Type t)
		{
			return t.GetTypeInfo().IsGenericType;
		}

		/// <summary>
		/// Returns false for non-enum types; otherwise it compares each defined value, unboxed as
		/// int, with val.
		/// </summary>
		public static bool IsEnumDefined(Type t, int val)
		{
			if (!t.GetTypeInfo().IsEnum)
				return false;

			foreach (var enumVal in Enum.GetValues(t))
			{
				if ((int) enumVal == val)
					return true;
			}

			return false;
		}


		/// <summary>
		/// Reads attribute data without creating attribute instances, and the IsAssignableFrom
		/// check also accepts attributes derived from attrType.
		/// </summary>
		public static bool IsAttrDefined(ParameterInfo info, Type attrType)
		{
			var attrTypeInfo = attrType.GetTypeInfo();
			foreach (var custAttr in info.CustomAttributes)
			{
				var typeInfo = custAttr.AttributeType.GetTypeInfo();

				if (attrTypeInfo.IsAssignableFrom(typeInfo))
					return true;
			}

			return false;
		}

		/// <summary>
		/// staticOnly keeps only static fields and noStatic drops them, so setting both returns an
		/// empty array.
		/// </summary>
		public static FieldInfo[] GetFields(Type t, bool publicOnly = false, bool staticOnly = false, bool noStatic = false)
		{
			var typeInfo = t.GetTypeInfo();
			var fields = new List<FieldInfo>();

			foreach (var fieldInfo in typeInfo.DeclaredFields)
			{
				if (publicOnly && !fieldInfo.IsPublic)
					continue;

				if (staticOnly && !fieldInfo.Attributes.HasFlag(FieldAttributes.Static))
					continue;

				if (noStatic && fieldInfo.Attributes.HasFlag(FieldAttributes.Static))
					continue;

				fields.Add(fieldInfo);
			}

			return fields.ToArray();
		}

		/// <summary>
		/// Unlike GetMember, names are compared case-sensitively unless ignoreCase is set.
		/// </summary>
		public static FieldInfo GetField(Type t, string fieldName, bool publicOnly = false, bool staticOnly = false, bool ignoreCase = false)
		{
			var typeInfo = t.GetTypeInfo();
			foreach (var fieldInfo in typeInfo.DeclaredFields)
			{
				if (publicOnly && !fieldInfo.IsPublic)
					continue;

				if (staticOnly && !fieldInfo.Attributes.HasFlag(FieldAttributes.Static))
					continue;

				if (fieldInfo.Name.Equals(fieldName, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
					return fieldInfo;
			}

			return null;
		}

		/// <summary>
		/// Requires the same parameter count and an identical type at each position, so a derived
		/// argument type does not match a base parameter type; returns null when nothing matches.
		/// </summary>
		public static ConstructorInfo GetConstructor(Type targetType, Type[] arguments)
		{
			var targetTypeInfo = targetType.GetTypeInfo();
			var constructors = targetTypeInfo.DeclaredConstructors.ToArray();

			for (var i = 0; i < constructors.Length; i++)
			{
				var parameters = constructors[i].GetParameters();
				if (parameters.Length != arguments.Length)
					continue;

				var match = true;
				// ReSharper disable once ForCanBeConvertedToForeach <- NOT POSSIBLE HERE, BECAUSE OF THE TO-BREAK !
				for (var j = 0; j < parameters.Length; j++)
				{
					// This is the static object.Equals, so a null entry in arguments never matches
					// a parameter type.
					if (!Equals(arguments[j], parameters[j].ParameterType))
					{
						match = false;
						break;
					}
				}

				if (match)
					return constructors[i];
			}

			return null;
		}

		public static Assembly Load(string assemblyString)
		{
			// The string is parsed as an assembly display name, so either a simple name or a full
			// name with version and key can be passed.
			return Assembly.Load(new AssemblyName(assemblyString));
		}

		public static bool IsValueType(Type targetType)
		{
			return targetType.GetTypeInfo().IsValueType;
		}
	}
}
