/*
 * Maps remote API methods to 32-bit codes and back. A subclass supplies Apis, and each method's
 * code comes from its positions: the type's index in Apis goes in the low 16 bits and the method's
 * index in Calls in the high 16 bits. BuildCaches fills two dictionaries on first use: normalized
 * name to code, and code to the original type and method names. GetCode encodes from a MethodInfo
 * or from names, while ResolveMethod decodes a code back to a MethodInfo through reflection and
 * caches the result. Because codes depend only on array order, reordering Apis or Calls changes
 * the codes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Util;
using CyroTix.Server.Network.Lib.Callable;

namespace CyroTix.Server.CoreApi.Lib.Network
{
    public abstract class StaticRemoteTable
    {
        /// <summary>
        /// The GetCode lookups return this when a name cannot be resolved. It has all 32 bits set,
        /// which GetCode(ushort, ushort) would also produce for type 0xFFFF with method 0xFFFF.
        /// </summary>
        public const uint InvalidCode = 0xffffFFFFu;
        /// <summary>
        /// Stays null until BuildCaches runs. Both fields are volatile so that dictionaries built
        /// on one thread are visible to others once assigned.
        /// </summary>
        volatile Dictionary<string, uint> MethodNames;
        /// <summary>
        /// Maps each code to the raw type and method names from Apis, without normalization,
        /// because ResolveMethod passes them to reflection.
        /// </summary>
        volatile Dictionary<uint, Tuple<string, string>> MethodCodes;

        public abstract CyroTix.Server.Network.Lib.RemoteTable.RemoteApi[] Apis { [SuppressMessage("ReSharper", "UnusedMember.Global")] get; }

        void BuildCaches()
        {
            // The build is skipped only when both dictionaries exist. It fills locals and assigns
            // them at the end, so readers never see a half-filled dictionary. Threads that arrive
            // together may each build a copy, and the last assignment wins.
            if (MethodNames != null && MethodCodes != null) return;
            var methodNames = new Dictionary<string, uint>();
            var methodCodes = new Dictionary<uint, Tuple<string, string>>();

            for (ushort tty = 0; tty < Apis.Length; tty++)
            {
                var type = Apis[tty];
                for (ushort met = 0; met < Apis[tty].Calls.Length; met++)
                {
                    var method = type.Calls[met];
                    // Indexer assignment, not Add. When a type lists the same method name twice,
                    // MethodCodes keeps both codes, but MethodNames ends up holding the later
                    // index's code.
                    methodCodes[GetCode(tty, met)] = new Tuple<string, string>(type.TypeName, method);
                    methodNames[CreateKey(type.TypeName, method)] = GetCode(tty, met);
                }
            }

            MethodNames = methodNames;
            MethodCodes = methodCodes;
        }

        public uint GetCode(ushort typeCode, ushort methodCode)
        {
            // For example, type 2 and method 3 give 2 + (3 << 16) = 0x00030002 = 196610. Because
            // typeCode fits in 16 bits, the addition never reaches the method bits.
            return (uint) (typeCode + (methodCode << 16));
        }

        public ushort GetMethodId(uint code)
        {
            // Reverses GetCode: 0x00030002 >> 16 gives method 3.
            return (ushort) ((code >> 16) & 0xffff);
        }

        public ushort GetTypeId(uint code)
        {
            // Masking 0x00030002 keeps the low half, giving type 2.
            return (ushort) (code & 0xffff);
        }

        public uint GetCode(MethodInfo methodInfo)
        {
            string methodName = methodInfo.Name;
            TypeInfo typeInfo = methodInfo.DeclaringType.GetTypeInfo();

            if (typeInfo != null)
            {
                // Produces "FullName,AssemblyShortName", for example "Ns.IFoo,CyroTix.Lib".
                // CreateKey later drops everything after the first comma, so only FullName affects
                // the lookup.
                string typeName = typeInfo.FullName + "," + typeInfo.Assembly.FullName.Split(',')[0];

                return GetCode(typeName, methodName);
            }

            // This path returns without writing a log entry, unlike the miss in the name-based
            // GetCode.
            return InvalidCode;
        }

        /// <summary>
        /// Normalizes both parts so names with or without assembly details and ".pcl." segments map
        /// to the same key. The key holds the type's full name only: all parts are built into one
        /// assembly, so a caller's "Ns.IXxx, CyroTix" must match the table's "Ns.IXxx, cyrotix.server.coreapi.lib".
        /// </summary>
        public static string CreateKey(string typeName, string methodName)
        {
            // For example, "Ns.pcl.IFoo, Asm, Version=1" becomes "Ns.pcl.IFoo, Asm" in
            // GetCompareableTypeName, is cut to "Ns.pcl.IFoo", and ends as "Ns.IFoo, Login". The
            // dictionary uses the default ordinal comparer, so type and method names must match in
            // case.
            return GetCompareableTypeName(typeName).Split(',')[0].Replace(".pcl.", ".").Trim() + ", " + methodName.Trim();
        }

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public uint GetCode(string typeName, string methodName)
        {
            uint res;
            // The key is built before the caches. Calls from GetCode(MethodInfo) also arrive here,
            // so a miss from either path logs the names as the caller passed them.
            string key = CreateKey(typeName, methodName);
            BuildCaches();
            if (MethodNames.TryGetValue(key, out res)) return res;

            LogWrapper.Write("unable to resolve remote api: " + typeName + "/" + methodName, LogCategories.Error);
            return InvalidCode;
        }

        public static string GetCompareableTypeName(string typeName)
        {
            string[] parts = typeName.Split(',');
            // Keeps the first two parts when there are more than two. For example, "A, B, C"
            // becomes "A, B", while "A,B" and "A" are returned unchanged.
            return parts.Length > 2 ? parts[0].Trim() + ", " + parts[1].Trim() : typeName;
        }

        public object GetProxy(Type apiInterface, IProxy proxy)
        {
            // Activator selects the constructor of the type returned by GetMockUp that accepts
            // proxy as its only argument.
            return Activator.CreateInstance(CyroTix.Server.Network.Lib.RemoteTable.RemoteApi.GetMockUp(apiInterface), proxy);
        }

        /// <summary>
        /// Stores the MethodInfo resolved for each code, including null for codes that failed, so
        /// later calls for those codes do not retry the reflection.
        /// </summary>
        readonly ConcurrentDictionary<uint, MethodInfo> MethodCache = new ConcurrentDictionary<uint, MethodInfo>();


        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public MethodInfo ResolveMethod(uint code)
        {
            // Under concurrency GetOrAdd may run this factory more than once for a code, but only
            // one result is kept.
            return MethodCache.GetOrAdd(code, key =>
                                                  {
                                                      // The split ids are used only in the log messages
                                                      // below.
                                                      ushort typeId = GetTypeId(code);
                                                      ushort methodId = GetMethodId(code);
                                                      BuildCaches();

                                                      Tuple<string,string> codes;
                                                      if (!MethodCodes.TryGetValue(code, out codes))
                                                      {
                                                          LogWrapper.Write(string.Format("unable to resolve function for code: {0} - {1}/{2}",
                                                                              code, typeId, methodId),
                                                                     LogCategories.Error);
                                                          return null;
                                                      }

                                                      // Type.GetType needs an assembly-qualified name
                                                      // unless the type lives in the calling assembly or
                                                      // mscorlib. Otherwise it returns null and this
                                                      // branch logs the failure.
                                                      Type targetType = Type.GetType(codes.Item1);

                                                      if (targetType == null)
                                                      {
                                                          LogWrapper.Write(string.Format("unable to resolve type for code: {0} - {1}/{2} - {3}",
                                                                     code,
                                                                     typeId,
                                                                     methodId, codes.Item1),
                                                                     LogCategories.Error);
                                                          return null;
                                                      }

                                                      MethodInfo method = TypeUtil.GetMethod(targetType, codes.Item2, null, false, false, false, true);

                                                      if (method == null)
                                                      {
                                                          LogWrapper.Write(string.Format("unable to resolve method for code: {0} - {1}/{2} - {3}",
                                                                            code,
                                                                            typeId,
                                                                            methodId, codes.Item2),
                                                                     LogCategories.Error);
                                                          // Every null returned by this factory is also stored
                                                          // by GetOrAdd. This line simply writes it before the
                                                          // factory returns.
                                                          MethodCache[code] = null;
                                                          return null;
                                                      }

                                                      return method;
                                                  });
        }


    }
}
