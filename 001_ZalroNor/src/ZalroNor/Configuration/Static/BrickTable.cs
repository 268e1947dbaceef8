/*
 * Holds static, process-wide state for BrickTable: a shared instance, a cache mapping string keys
 * to two types and a method, a cache of string triples, and an API array.
 */
using CyroTix.Framework.Collection;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZalroNor.Configuration.Static
{
    public partial class BrickTable : IBrickTable, IApiResolver
    {
        private static readonly ThreadSafeDictionary<string, Tuple<Type, Type, MethodInfo>> ResolveCache
            = new ThreadSafeDictionary<string, Tuple<Type, Type, MethodInfo>>();
        private static readonly Dictionary<string, Tuple<string, string, string>> UnresolvedCache = new Dictionary<string, Tuple<string, string, string>>();
        
        public static BrickTable Instance = new BrickTable();
        
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        public static BrickApi[] StaticApis;
    }
}
