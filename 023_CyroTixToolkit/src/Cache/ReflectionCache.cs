using System;
using System.Linq;
using System.Reflection;
using CyroTix.Framework;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Util;
using CyroTix.Toolkit.Util;

namespace CyroTix.Toolkit.Cache
{
    public static class ReflectionCache
    {
        private static readonly CachedData Data = new CachedData();
        private static readonly ThreadSafeDictionary<string, Type> TypeLookUp = new ThreadSafeDictionary<string, Type>();
        private static readonly ThreadSafeDictionary<MethodInfo, ParameterInfo[]> ParameterLookup = new ThreadSafeDictionary<MethodInfo, ParameterInfo[]>(); 

        #region MethodInfo

        /// <summary>
        /// Resolves the passed method name and the object type.
        /// </summary>
        /// <param name="targetType">The type to resolve.</param>
        /// <param name="methodName">The name of the method.</param>
        /// <returns>
        /// The method info for the method.
        /// </returns>
        public static MethodInfo ResolveMethod(Type targetType, string methodName)
        {
            #region Prerequisite checks

            Guard.NotNull("targetType may never be null", targetType);
            Guard.NotNullOrEmpty("methodName may never be null or empty", methodName);

            #endregion Prerequisite checks

            // Failures are logged with the method and type names and then rethrown, so callers
            // still see the original exception.
            try
            {
                string tn = targetType.FullName;
                // Upper-casing makes the cache key case-insensitive. For example, "Save" and
                // "SAVE" share one entry.
                string mn = methodName.ToUpper();

                CachedData.CachedDataItem ci;
                CachedData.CachedDataItem.MethodInfoData mi;

                // A missing type entry is created before the method lookup. Two threads can each
                // create one, and the later write wins.
                if (Data.TryGetValue(tn, out ci))
                {
                    if (ci.MethodInfoDatas.TryGetValue(mn, out mi))
                    {
                        return mi.MethodInfo;
                    }
                }
                else
                {
                    ci = new CachedData.CachedDataItem(targetType);
                    Data[tn] = ci;
                }

                // The result is stored even when it is null, so a method that was not found is not
                // searched for again.
                mi = new CachedData.CachedDataItem.MethodInfoData(TypeUtil.GetMethod(targetType, methodName, null, false, true, false, true));
                ci.MethodInfoDatas[mn] = mi;

                return ci.MethodInfoDatas[mn].MethodInfo;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to resolve method: " + methodName + " on type: " + targetType.FullName);
                throw;
            }
        }

        /// <summary>
        /// Resolves the passed method name, the types and the object type.
        /// </summary>
        /// <param name="targetType">The type to resolve.</param>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="arguments">The types of the arguments of the method.</param>
        /// <returns>
        /// The method info for the method.
        /// </returns>
        public static MethodInfo ResolveMethod(Type targetType, string methodName, Type[] arguments)
        {
            CachedData.CachedDataItem ci;
            CachedData.CachedDataItem.MethodInfoData mi;

            string tn = targetType.FullName;

            /* Create the signature-string that identifies the method parameters */
            var sb = new System.Text.StringBuilder();

            sb.Append(methodName);
            // There are no null checks, so a null targetType, methodName or arguments array throws
            // NullReferenceException.
            foreach (Type t in arguments)
            {
                sb.Append(t.FullName);
                sb.Append(",");
            }

            string mn = sb.ToString().ToUpper();

            if (Data.TryGetValue(tn, out ci))
            {
                if (ci.MethodInfoDatas.TryGetValue(mn, out mi))
                {
                    return mi.MethodInfo;
                }
            }
            else
            {
                ci = new CachedData.CachedDataItem(targetType);
                Data[tn] = ci;
            }

            mi = new CachedData.CachedDataItem.MethodInfoData(TypeUtil.GetMethod(targetType, methodName, arguments, false, false, false, true));
            ci.MethodInfoDatas[mn] = mi;

            return mi.MethodInfo;
        }

        /// <summary>
        /// Gets the custom attribute of type 'attributeType ' a method of the object with the name 'methodName '.
        /// </summary>
        /// <param name="method">The name of the method.</param>
        /// <param name="targetType">The object Type.</param>
        /// <param name="custAttr">The type of the custom attribute.</param>
        /// <returns>
        /// The first custom attribute of the type 'attributeType '
        /// </returns>
        public static object ResolveCustomAttribute(string method, Type targetType, Type custAttr)
        {
            return ResolveCustomAttributes(method, targetType, custAttr)?.FirstOrDefault();
        }

        /// <summary>
        /// Returns an array of all ParameterInfos of the passed parameter.
        /// If used the first time asked from the parameter, the info are asked from the parameter and stored in a cache
        /// </summary>
        /// <param name="methodInfo">Method to get the info from</param>
        /// <returns></returns>
        public static ParameterInfo[] GetParameters(MethodInfo methodInfo)
        {
            // Each method's parameters are read once. After that, every caller gets the same array
            // instance.
            return ParameterLookup.TryGetValueOrCreate(methodInfo, methodInfo.GetParameters);
        }

        /// <summary>
        /// Gets the custom attributes of type Attribute from a member of the object with the name 'memberName'.
        /// </summary>
        /// <param name="method">The name of the member.</param>
        /// <param name="targetType">The object Type.</param>
        /// <param name="custAttr"></param>
        /// <returns>
        /// The custom attributes of type 'attributeType '.
        /// </returns>
        public static object[] ResolveCustomAttributes(string method, Type targetType, Type custAttr)
        {
            MethodInfo methodInfo = ResolveMethod(targetType, method);
            // Returns null instead of throwing when no method matches the name.
            return methodInfo == null ? null : ResolveCustomAttributes(methodInfo, custAttr);
        }

        /// <summary>
        /// Gets the custom attributes of type Attribute from a member 'info '.
        /// </summary>
        /// <param name="info">The member info.</param>
        /// <param name="custAttr"></param>
        /// <returns>
        /// The custom attributes of type 'attributeType '.
        /// </returns>
        public static object[] ResolveCustomAttributes(MethodInfo info, Type custAttr)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // The key is built from the reflected type, so the same method reached through two
            // derived types is cached twice.
            string tn = TypeUtil.GetReflectedType(info).FullName;

            CachedData.CachedDataItem ci;
            // Only the name is used as the key, so overloads share one entry, which is replaced
            // when a different overload is asked for.
            string mn = info.Name.ToUpper();
            CachedData.CachedDataItem.MemberInfoData mi;

            if (Data.TryGetValue(tn, out ci))
            {
                if (ci.MemberInfoDataDict.TryGetValue(mn, out mi) && Equals(mi.MemberInfo, info))
                {
                    string attrName = custAttr.FullName.ToUpper();

                    object[] attr;
                    if (mi.CustomAttributes.TryGetValue(attrName, out attr))
                    {
                        return attr;
                    }

                    // The member is already cached but this attribute type is not, so only the
                    // attribute list is read and added.
                    attr = TypeUtil.GetCustomAttributes(info, custAttr, false);

                    mi.CustomAttributes[attrName] = attr;

                    return attr;
                }
            }
            else
            {
                ci = new CachedData.CachedDataItem(TypeUtil.GetReflectedType(info));
                Data[tn] = ci;
            }

            mi = new CachedData.CachedDataItem.MemberInfoData(info);
            // This also runs when the type entry existed but the member did not. In that case it
            // adds the member to the existing entry.
            ci.MemberInfoDataDict[info.Name.ToUpper()] = mi;

            // Inherited attributes are not included here. The untyped overload below does include
            // them.
            object[] attrs = TypeUtil.GetCustomAttributes(info, custAttr, false);
            mi.CustomAttributes[custAttr.FullName.ToUpper()] = attrs;

            return attrs;
        }

        public static Attribute[] ResolveCustomAttributes(MemberInfo memberInfo)
        {
            if (memberInfo == null)
            {
                throw new ArgumentNullException(nameof(memberInfo));
            }

            CachedData.CachedDataItem ci;

            string tn = TypeUtil.GetReflectedType(memberInfo).FullName;
            string mn = memberInfo.Name.ToUpper();
            CachedData.CachedDataItem.MemberInfoData mi;

            if (Data.TryGetValue(tn, out ci))
            {
                if (ci.MemberInfoDataDict.TryGetValue(mn, out mi) && Equals(mi.MemberInfo, memberInfo))
                {
                    // An empty array is treated as "not loaded yet", so a member with no
                    // attributes is read again on every call.
                    if (mi.Attributes.Length == 0)
                    {
                        // Includes inherited attributes. The Cast throws if any returned object is
                        // not an Attribute.
                        mi.Attributes = memberInfo.GetCustomAttributes(true).Cast<Attribute>().ToArray();
                    }

                    return mi.Attributes;
                }
            }
            else
            {
                ci = new CachedData.CachedDataItem(TypeUtil.GetReflectedType(memberInfo));
                Data[tn] = ci;
            }

            mi = new CachedData.CachedDataItem.MemberInfoData(memberInfo) { Attributes = memberInfo.GetCustomAttributes(true).Cast<Attribute>().ToArray() };
            ci.MemberInfoDataDict[mn] = mi;

            return mi.Attributes;
        }

        /// <summary>
        /// Gets all custom attributes that are included from the value
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <typeparam name="TEnum"></typeparam>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static TAttribute[] ResolveCustomAttributes<TAttribute, TEnum>(int enumValue) where TAttribute : Attribute
        {
            // TEnum has no enum constraint. The int cast below throws InvalidCastException for an
            // enum whose underlying type is not int.
            string tn = typeof(TEnum).FullName;

            if (Data.ContainsKey(tn))
            {
                if (Data[tn].EnumCustomAttributes.ContainsKey(enumValue))
                {
                    // Only exact type matches are kept, so attributes derived from TAttribute are
                    // left out.
                    return Data[tn].EnumCustomAttributes[enumValue].Where((attr) => attr != null && attr.GetType() == typeof(TAttribute)).Cast<TAttribute>().ToArray();
                }
            }
            else
            {
                Data[tn] = new CachedData.CachedDataItem(typeof(TEnum));
            }

            var fields = TypeUtil.GetFields(typeof(TEnum), true, true, false);
            // Members that share a value, for example enum aliases, use the attributes of the
            // first one.
            var enumFields = fields.GroupBy((enumEntry) => (int) enumEntry.GetValue(null)).ToDictionary((group) => group.Key,
                (group) => TypeUtil.GetCustomAttributes(group.First(), false));

            var enumCustomAttributes = new ThreadSafeDictionary<int, object[]>(enumFields);
            Data[tn].EnumCustomAttributes = enumCustomAttributes;

            // A value that matches no single member, such as a combination of flags, has no attributes.
            object[] attributes;
            if (!Data[tn].EnumCustomAttributes.TryGetValue(enumValue, out attributes))
            {
                return new TAttribute[0];
            }

            return attributes.Where((attr) => attr != null && attr.GetType() == typeof(TAttribute)).Cast<TAttribute>().ToArray();
        }

        /// <summary>
        /// Gets the field or property member 's '.
        /// </summary>
        /// <param name="type">The object.</param>
        /// <param name="s">The name of the field or the property.</param>
        /// <returns>
        /// A field or property object.
        /// </returns>
        public static MemberInfo GetFieldOrProperty(Type type, string s)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            string tn = type.FullName;

            if (Data.ContainsKey(tn))
            {
                // The name is upper-cased, so lookups ignore case. This dictionary also holds
                // entries stored by the attribute methods above.
                if (Data[tn].MemberInfoDataDict.ContainsKey(s.ToUpper()))
                {
                    return Data[tn].MemberInfoDataDict[s.ToUpper()].MemberInfo;
                }
            }
            else
            {
                Data[tn] = new CachedData.CachedDataItem(type);
            }

            // A member that is not found is cached as null and returned as null again on later
            // calls.
            MemberInfo member = TypeUtil.GetMember(type, s, false, false, true);

            Data[tn].MemberInfoDataDict[s.ToUpper()] =
                new CachedData.CachedDataItem.MemberInfoData(member);

            return Data[tn].MemberInfoDataDict[s.ToUpper()].MemberInfo;
        }

        /// <summary>
        /// Gets the value of a field or property.
        /// </summary>
        /// <param name="type">The type of the value.</param>
        /// <param name="s">Name of the field or property.</param>
        /// <param name="instance">The instance of the object. Use null for static members.</param>
        /// <param name="indexer">The parameters of the indexer. Use null for non indexer properties and fields.</param>
        /// <returns>The value of the field or property.</returns>
        public static T GetFieldOrPropertyValue<T>(Type type, string s, object instance, object[] indexer)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

/* Get the member's info meta object */
            MemberInfo mi = GetFieldOrProperty(type, s);

            object result = null;
            // The result stays null when the member is neither a field nor a property.
            var field = mi as FieldInfo;
            if (field != null)
            {
                result = field.GetValue(instance);
            }

            var property = mi as PropertyInfo;
            if (property != null)
            {
                result = property.GetValue(instance, indexer);
            }

            // Casting null to a value type T throws NullReferenceException.
            return (T)result;
        }

        /// <summary>
        /// Returns the type identified by its name.
        /// </summary>
        /// <param name="typeName">The type-name short- or long name</param>
        /// <returns>
        /// The Type identified by the type-name, or null if the type could not be found
        /// </returns>
        public static Type GetType(string typeName)
        {
            Type type;

            // Both successful and failed lookups are cached, so an unresolved name keeps returning
            // null for the rest of the process.
            if (!TypeLookUp.TryGetValue(typeName, out type))
            {
                // Tries the name without version information first, then the name exactly as
                // given.
                type = Type.GetType(Util.Util.GetTypeWithoutVersion(typeName));
                if (type == null)
                {
                    type = Type.GetType(typeName);
                }

                TypeLookUp[typeName] = type;
            }

            return type;
        }

        /// <summary>
        /// Gets the property with the name 's ' of a type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="s">The name.</param>
        /// <returns>
        /// The property
        /// </returns>
        public static PropertyInfo GetProperty(Type type, string s)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            string tn = type.FullName;

            if (Data.ContainsKey(tn))
            {
                // Property and field names are matched case-sensitively, unlike
                // GetFieldOrProperty.
                if (Data[tn].PropertyInfoDict.ContainsKey(s))
                {
                    return Data[tn].PropertyInfoDict[s];
                }
            }
            else
            {
                Data[tn] = new CachedData.CachedDataItem(type);
            }

            // Walks up the base types and returns the first declaration found, starting from the
            // most derived type.
            PropertyInfo property = GetLowestProperty(type, s);

            // A null result is cached, so a missing property is not looked up again.
            Data[tn].PropertyInfoDict[s] = property;

            return Data[tn].PropertyInfoDict[s];
        }

        private static PropertyInfo GetLowestProperty(Type type, string name)
        {
            // Ends at the root of the hierarchy and returns null if no type declares the name.
            while (type != null)
            {
                var temp = TypeUtil.GetProperty(type, name);

                if (temp != null)
                {
                    return temp;
                }

                type = TypeUtil.GetBaseType(type);
            }

            return null;
        }

        /// <summary>
        /// Gets the field with the name 's ' of a type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="s">The name.</param>
        /// <returns>
        /// The Field
        /// </returns>
        public static FieldInfo GetField(Type type, string s)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            string tn = type.FullName;

            if (Data.ContainsKey(tn))
            {
                if (Data[tn].FieldInfoDict.ContainsKey(s))
                {
                    return Data[tn].FieldInfoDict[s];
                }
            }
            else
            {
                Data[tn] = new CachedData.CachedDataItem(type);
            }

            FieldInfo field = TypeUtil.GetField(type, s, false, false, false);

            Data[tn].FieldInfoDict[s] = field;

            return Data[tn].FieldInfoDict[s];
        }

        #endregion Methods
    }
}
