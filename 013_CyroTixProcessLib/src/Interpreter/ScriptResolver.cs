/*
 * Maps a function name used in a script to a target object and a MethodInfo. Names starting with
 * "ExecuteRule_" go to an IExecuteScriptWrapper, names in SpecialNames are renamed, and dotted
 * names are expanded through the scope stack. Every other name is looked up in the brick table as
 * it stands. Whenever the table lookup finds nothing, an ArgumentException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Unity.Resolution;

using CyroTix.Framework.Unity;
using CyroTix.Framework.Util;
using ZalroNor;
using ZalroNor.Configuration;

namespace CyroTix.Process.Lib.Interpreter
{
  public class ScriptResolver
  {
    public Dictionary<string, string> SpecialNames { get; } = new Dictionary<string, string>();
    private readonly IBrickTable _targetTable;
    private readonly IApiResolver _apiResolver;
    /// <summary>
    /// Missing dependencies are taken from the Unity container.
    /// </summary>
    public ScriptResolver(IApiResolver apiResolver = null, IBrickTable targetTable=null)
    {
      SpecialNames[">"] = "BaseApiDefinition_Sequence";
      _targetTable = targetTable??UnityBase.Resolve<IBrickTable>();
      _apiResolver = apiResolver??UnityBase.Resolve<IApiResolver>();
    }

    public Tuple<object, MethodInfo> Resolve(string name, ScopeStack stack)
    {
      if (name == ">") name = "BaseApiDefinition_Sequence";
      if (name.StartsWith("ExecuteRule_"))
      {
        var wrapper = UnityBase.Resolve<IExecuteScriptWrapper>();
        wrapper.Init(name);
        // A new wrapper is resolved and initialised with the full name on each call.
        return new Tuple<object, MethodInfo>(wrapper, wrapper.InvokeWrapper);
      }
      if (SpecialNames.TryGetValue(name, out var specialName))
      {
        var tuple = _targetTable.ResolveFunctionNameToExecutionInfos(specialName);
        if (tuple == null) throw new ArgumentException("unable to find brick: " + specialName + " (" + name + ")");
        // For interface bricks the target object comes from the API resolver; otherwise the target
        // is null.
        return TypeUtil.IsInterface(tuple.Item1) ? new Tuple<object, MethodInfo>(_apiResolver.ResolveApiObject(tuple.Item2), tuple.Item3) : new Tuple<object, MethodInfo>(null, tuple.Item3);
      }
      string fullNameJ = name;
      // "ns.Func" becomes the long name for "ns" plus "_Func". When no scope knows "ns", the null
      // concatenates as empty, giving "_Func". Only the first two dot-separated parts are used.
      if (name.Contains("."))
      {
        var pieces = name.Split('.');
        fullNameJ = stack.ResolveFunction(pieces[0]) + "_" + pieces[1];
      }

      var tuple_ = _targetTable.ResolveFunctionNameToExecutionInfos(fullNameJ);
      if (tuple_ == null) throw new ArgumentException("unable to find brick: " + fullNameJ + " (" + name + ")");
      return TypeUtil.IsInterface(tuple_.Item1) ? new Tuple<object, MethodInfo>(_apiResolver.ResolveApiObject(tuple_.Item2), tuple_.Item3) : new Tuple<object, MethodInfo>(null, tuple_.Item3);
    }
  }
}
