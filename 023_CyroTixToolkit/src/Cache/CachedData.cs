/*
 * Holds reflection results per type in a thread-safe dictionary keyed by string; ReflectionCache
 * keys it by the type's full name. Each item keeps the Type and separate lookup tables for
 * methods, enum value attributes, members, properties and fields. Every table starts empty and is
 * filled lazily by ReflectionCache. A member entry holds two attribute stores: arrays filtered by
 * attribute type, and one full attribute list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyroTix.Framework.Collection;

namespace CyroTix.Toolkit.Cache
{
    /// <summary>
    /// Represents type cache data.
    /// </summary>
    public sealed class CachedData : ThreadSafeDictionary<string, CachedData.CachedDataItem>
    {
        /// <summary>
        /// Cache entry for one type. ReflectionCache upper-cases the keys for methods and members,
        /// but uses property and field names exactly as given. A method key is the name alone, or
        /// the name followed by each argument type's full name and a comma.
        /// </summary>
        public class CachedDataItem
        {
            #region Properties

            public Type Type { get; set; }
            public ThreadSafeDictionary<string, MethodInfoData> MethodInfoDatas { get; set; } = new ThreadSafeDictionary<string, MethodInfoData>();
            /// <summary>
            /// Maps an enum value, taken as an int, to the custom attributes of the first field
            /// with that value; ReflectionCache replaces the whole dictionary when it fills it.
            /// </summary>
            public ThreadSafeDictionary<int, object[]> EnumCustomAttributes { get; set; } = new ThreadSafeDictionary<int, object[]>();
            public ThreadSafeDictionary<string, MemberInfoData> MemberInfoDataDict { get; set; } = new ThreadSafeDictionary<string, MemberInfoData>();
            public ThreadSafeDictionary<string, PropertyInfo> PropertyInfoDict { get; set; } = new ThreadSafeDictionary<string, PropertyInfo>();
            public ThreadSafeDictionary<string, FieldInfo> FieldInfoDict { get; set; } = new ThreadSafeDictionary<string, FieldInfo>();

            #endregion Properties

            #region Constructor

            public CachedDataItem(Type type)
            {
                this.Type = type;
            }

            #endregion Constructor

            #region Cache Classes

            /// <summary>
            /// Represents type member cache data.
            /// </summary>
            public class MemberInfoData
            {
                /// <summary>
                /// Starts empty, and ReflectionCache treats an empty Attributes array as not yet
                /// loaded, so a member with no attributes is queried again on each call.
                /// </summary>
                private List<Attribute> _attributes = new List<Attribute>();

                #region Properties

                public MemberInfo MemberInfo { get; set; }
                /// <summary>
                /// Keyed by the upper-cased full name of an attribute type; each array holds the
                /// attributes of that type found on MemberInfo.
                /// </summary>
                public ThreadSafeDictionary<string, object[]> CustomAttributes { get; set; }

                #endregion Properties

                #region Constructor

                public MemberInfoData(MemberInfo memberInfo)
                {
                    MemberInfo = memberInfo;
                    CustomAttributes = new ThreadSafeDictionary<string, object[]>();
                }

                /// <summary>
                /// The getter returns a new array on each call, so changing it leaves the stored
                /// list unchanged; the setter copies the given array into a new list and throws on
                /// null.
                /// </summary>
                public Attribute[] Attributes
                {
                    get
                    {
                        return _attributes.ToArray();
                    }
                    set
                    {
                        _attributes = value.ToList();
                    }
                }

                #endregion Constructor
            }
            
            /// <summary>
            /// Wraps the MethodInfo stored under a method key in MethodInfoDatas.
            /// </summary>
            public class MethodInfoData
            {
                #region Properties

                public MethodInfo MethodInfo { get; set; }

                #endregion Properties

                #region Constructor

                public MethodInfoData(MethodInfo methodInfo)
                {
                    MethodInfo = methodInfo;
                }

                #endregion Constructor
            }

            #endregion Cache Classes
        }
    }
}
