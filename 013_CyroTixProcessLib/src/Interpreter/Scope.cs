/*
 * Holds the lookup layers used while a script runs. A Scope maps short namespace names to long
 * names and holds variables, and a ScopeStack searches its scopes from the most recently pushed to
 * the oldest. Function names fall back to null when nothing matches, while a variable read or
 * write throws when no scope has the name.
 */
using System;
using System.Collections.Generic;
using CyroTix.Toolkit.Extension;

namespace CyroTix.Process.Lib.Interpreter
{
  public sealed class Scope : IEquatable<Scope>
  {
    private readonly Dictionary<string, string> _namespaces;
    private readonly Dictionary<string, object> _variables;

    /// <summary>
    /// Either dictionary may be null; lookups then report "not found" and never throw.
    /// </summary>
    public Scope(Dictionary<string, string> namespaces, Dictionary<string, object> variables)
    {
      _namespaces = namespaces;
      _variables = variables;
    }

    public string ResolveFunction(string shortHand)
    {
      if (_namespaces == null)
      {
        return null;
      }
      if(!_namespaces.TryGetValue(shortHand, out var longName))
      return null;
      return longName;
    }

    public bool ResolveVariable(string variableName, out object result)
    {
      if (_variables != null) return _variables.TryGetValue(variableName, out result);
      result = null;
      return false;
    }

    /// <summary>
    /// Only updates a variable that already exists in this scope and never adds one, so
    /// ScopeStack.Set can move on to outer scopes.
    /// </summary>
    public bool TrySetVariable(string variableName, object newValue)
    {
      if (_variables != null && _variables.ContainsKey(variableName))
      {
        _variables[variableName] = newValue;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Walks the keys of this scope and looks each one up in the other scope by the same key;
    /// variables are compared with the object inequality operator, so by reference.
    /// </summary>
    public bool Equals(Scope other)
    {
      foreach (var entry in _namespaces.Keys)
      {
        if (_namespaces[entry] != other._namespaces[entry])
          return false;
      }
      foreach (var entry in _variables.Keys)
      {
        if (_variables[entry] != other._variables[entry])
          return false;
      }
      return true;
    }
  }

  public class ScopeStack : Stack<Scope>
  {
    /// <summary>
    /// Pushes the scope, so a collection initializer lists scopes from outermost to innermost.
    /// </summary>
    public void Add(Scope scope)
    {
      Push(scope);
    }

    /// <summary>
    /// Stack enumeration starts at the top, so the innermost scope that knows the short name wins.
    /// </summary>
    public string ResolveFunction(string shortHand)
    {
      foreach (var scope in this)
      {
        var functionName=scope.ResolveFunction(shortHand);
        if (functionName != null)
        {
          return functionName;
        }
      }
      return null;
    }

    /// <summary>
    /// A variable that exists with a null value still counts as found and returns null; only a name
    /// absent from every scope throws.
    /// </summary>
    public object Resolve(string variableName)
    {
      foreach (var scope in this)
      {
        if (scope.ResolveVariable(variableName, out var res))
          return res;
      }
      throw new ArgumentException("no variable with the name: " + variableName + "found");
    }

    /// <summary>
    /// Writes into the innermost scope that already declares the name and returns the value that
    /// was written.
    /// </summary>
    public object Set(string variableName, object value)
    {
      foreach (var scope in this)
      {
        if (scope.TrySetVariable(variableName, value))
          return value;
      }
      throw new ArgumentException("no variable with the name: " + variableName + "found");
    }
  }
}
