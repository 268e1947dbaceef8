/*
 * Runs parsed scripts and records and replays UI commands. Execute and ExecuteUi parse the text,
 * install a fresh resolver and scope stack in thread-static fields for the duration of the run,
 * and restore the previous ones afterwards. UI commands go into History, indented by two spaces
 * per open block. ExecuteRecording loads a recording into ReplayList, and Continue replays it,
 * using the indentation to track block depth. Replay state and history are static and shared by
 * every caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;


using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Extension;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Framework.Core;
using CyroTix.Process.Lib.Interpreter.Blocks;
using CyroTix.Process.Lib.Interpreter.Parser;
using ZalroNor.Configuration;
using ZalroNor.Context;
using ZalroNor.Context.Impl;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Logging;

namespace CyroTix.Process.Lib.Interpreter
{
  public class ScriptInterpreter
  {
    /// <summary>
    /// Cleared at the start of each ExecuteRecording; ExecuteRecording returns this same list when
    /// it is non-empty.
    /// </summary>
    public static List<SysError> SysErrors=new List<SysError>();
    private static readonly ObservableCollection<Tuple<string, long>> UiHistory = new ObservableCollection<Tuple<string, long>>();
    /// <summary>
    /// Splits a recorded line such as "1500: cmd" into the timestamp 1500 and the command "cmd".
    /// </summary>
    public static readonly Regex UiLogCommandRegex = new Regex("([0-9]*): (.*)", RegexOptions.Compiled);
    /// <summary>
    /// The first group captures the leading whitespace that encodes block depth.
    /// </summary>
    private static readonly Regex UiBlockDepthRegex = new Regex("(\\s*)(.*)", RegexOptions.Compiled);
    public static readonly Queue<Tuple<string, long>> ReplayList = new Queue<Tuple<string, long>>();
    private static readonly Scope DefaultNamespaceScope = new Scope(FunctionBlock.ReverseDefaultNamespaces, new Dictionary<string, object>());
    private static long _lastTime;
    private static int _blockDepth;
    public static bool IsScriptExecuting;
    public static bool StopRunningScript;
    public static bool PauseRunningScript;

    public static ObservableCollection<Tuple<string, long>> History => UiHistory;

    /// <summary>
    /// Block depth must never go negative, so a pop without a matching push throws.
    /// </summary>
    public static void PopBlock()
    {
      if (_blockDepth < 1)
      {
        throw new ArgumentException("unable to decrease block depth");
      }
      _blockDepth--;
    }

    public static void PushBlock()
    {
      _blockDepth++;
    }

    /// <summary>
    /// Thread-static, so each thread sees only the resolver installed by its own running script.
    /// </summary>
    [ThreadStatic]
    internal static ScriptResolver Resolver;

    [ThreadStatic]
    internal static ScopeStack ScopeStack;

    public static object Execute(IAppContext env, string s, ScriptResolver resolver = null, string ruleId = null)
    {
      // The default namespace scope sits at the bottom, so any scope pushed later is searched
      // before it.
      var scopes = new ScopeStack {DefaultNamespaceScope};
      resolver = resolver ?? new ScriptResolver();
      var block = ScriptParser.ParseScript(s, false);
      // The outer resolver and scopes are set aside and put back in finally, so a nested Execute
      // on the same thread leaves the caller's state as it was, even when it throws.
      var shelveResolver = Resolver;
      var shelveScopes = ScopeStack;
      Resolver = resolver;
      ScopeStack = scopes;
      try
      {
        return BlockAdapterVisitor.ExecuteRule(SecurityToken.InstallIdFromThread(), ruleId, block, env);
      }
      finally
      {
        Resolver = shelveResolver;
        ScopeStack = shelveScopes;
      }

    }

    public static object Execute(string s)
    {
      return Execute(new DictionaryAppContext(), s, null, null);
    }

    /// <summary>
    /// Replays queued commands until the queue is empty, a stop or pause flag is set, or block
    /// depth differs from the replayed line's depth. On any exception it resets the replay state
    /// and rethrows.
    /// </summary>
    public static bool Continue(object sender = null)
    {
      try
      {
        while (ReplayList.Count > 0)
        {
          if (StopRunningScript)
          {
            ReplayList.Clear();
            return true;
          }

          if (PauseRunningScript)
          {
            return true;
          }
          var command = ReplayList.Dequeue();
          var m = UiBlockDepthRegex.Match(command.Item1);
          if (!m.Success)
          {
            throw new ArgumentException("unable to determine the block depth");
          }

          // Two spaces per level, matching BlockDepth: "    cmd" gives 4 / 2 = depth 2.
          var minDepth = m.Groups[1].Value.Length / 2;
          var timestamp = command.Item2;
          _lastTime = timestamp;
          // Only checked when a sender is given: an unindented command is then rejected with an
          // exception.
          if(sender!=null)CheckWhitespace(command.Item1);
          ExecuteUi(command.Item1);
          // Stops once the command changes block depth; for example, executing it may push a
          // block, and the rest of the queue waits for a later Continue.
          if (_blockDepth != minDepth) break;
        }
        return true;
      }
      catch
      {
        IsScriptExecuting = false;
        StopRunningScript = true;
        ReplayList.Clear();
        throw;
      }
    }

    /// <summary>
    /// Returns the collected SysErrors when there are any, a single error built from the exception
    /// (preferring its inner message) when replay throws, and null otherwise.
    /// </summary>
    public static IList<SysError> ExecuteRecording(int packageId, string recordingname)
    {
      ReinitializeScriptInterpreter();
      var strings = CallableFactory.Call<IUiRecordingApi>()
        .LoadUiRecording(packageId, recordingname);
      foreach (var line in strings)
      {
        var m = UiLogCommandRegex.Match(line);
        // Lines without the "number: command" shape are skipped.
        if (!m.Success) continue;
        ReplayList.Enqueue(new Tuple<string, long>(m.Groups[2].Value, long.Parse(m.Groups[1].Value)));
      }
      IsScriptExecuting = true;
      try
      {
        if (!Continue() || SysErrors.Count > 0)
        {
          return SysErrors;
        }
      }
      catch (System.Exception ex)
      {
        IsScriptExecuting = false;
        StopRunningScript = false;
        var error = new List<SysError> {new SysError(null, 1, ex.InnerException?.Message ?? ex.Message)};
        
        return error;
      }
      IsScriptExecuting = false;
      StopRunningScript = false;
      return null;
    }


    private static void ReinitializeScriptInterpreter()
    {
      ReplayList.Clear();
      IsScriptExecuting = false;
      StopRunningScript = false;
      SysErrors.Clear();
    }


    


    public static object ExecuteUi(string s)
    {
      var env = new DictionaryAppContext();
      var scopes = new ScopeStack { DefaultNamespaceScope };
      var resolver = new ScriptResolver();
      var block = ScriptParser.ParseScript(s, false);
      // The history entry stores the command indented by the current block depth and the
      // milliseconds since the application loaded.
      var logData = new Tuple<string,  long>(BlockDepth() + s
        , (long) (DateTime.Now - AppStatistics.ApplicationLoadedDateTime).TotalMilliseconds);
      UiHistory.Add(logData);
      var shelveResolver = Resolver;
      var shelveScopes = ScopeStack;
      Resolver = resolver;
      ScopeStack = scopes;
      try
      {
        return BlockAdapterVisitor.ExecuteRule(SecurityToken.InstallIdFromThread(), "", block, env);
      }
      catch (TargetInvocationException ex)
      {
        // Reflection wraps errors from invoked methods, so the inner exception is logged and
        // rethrown instead of the wrapper.
        var exception = ex.InnerException ?? ex;
        LogWrapper.LogException(exception, "Error by executing block " + block.Source);
        throw exception;
      }
      catch (System.Exception ex)
      {
        LogWrapper.LogException(ex, "Error by executing block " + block.Source);
        throw;
      }
      finally
      {

        Resolver = shelveResolver;
        ScopeStack = shelveScopes;
      }
    }



    /// <summary>
    /// Does nothing while a recording is replaying, so replay does not add LogUi entries to
    /// History.
    /// </summary>
    public static void LogUi(string s)
    {
      if (IsScriptExecuting) return;
      var logData = new Tuple<string, long>(BlockDepth() + s
        , (long)(DateTime.Now - AppStatistics.ApplicationLoadedDateTime).TotalMilliseconds);
      UiHistory.Add(logData);
    }

    private static string BlockDepth()
    {
      return new string(' ', _blockDepth * 2);
    }

    private static void CheckWhitespace(string command)
    {
      if(command.StartsWith(" ")||command.StartsWith("\t"))return;
      throw new System.Exception("Dialog is opened and the command can not be executed for it:\r {0}" + command);
    }
  }
}
