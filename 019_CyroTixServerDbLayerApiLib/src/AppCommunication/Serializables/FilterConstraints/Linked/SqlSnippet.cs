/*
 * Inserts caller-written SQL with optional values. Evaluate appends each argument to the shared
 * parameter list and formats the snippet with the resulting @field names in place of {0}, {1} and
 * so on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Linked
{
  [Serializable]
  public sealed class SqlSnippet : FilterConstraint
  {
    private readonly string _sqlSnippet;
    private readonly IEnumerable<FieldValue> _args;

    public SqlSnippet(string sqlSnippet, params FieldValue[] args)
    {
      if (sqlSnippet == null)
        throw new ArgumentNullException("sqlSnippet");

      _sqlSnippet = sqlSnippet;
      _args = args;
    }

    public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
    {
      if (sqlBuilder == null)
        throw new ArgumentNullException("sqlBuilder");

      if (sqlParameterCollection == null)
        throw new ArgumentNullException("sqlParameterCollection");

      var list = new List<string>();
      foreach (var arg in _args)
      {
        // Each name comes from the count before the add, so with three parameters already present,
        // two arguments become @field3 and @field4.
        list.Add("@field" + sqlParameterCollection.Count);
        sqlParameterCollection.Add(arg);
      }

      // Without arguments, the snippet is appended as is with a line break, and any braces in it
      // are not treated as format slots.
      if (_sqlSnippet != null && list.Count > 0)
        sqlBuilder.Append(string.Format(_sqlSnippet, list.ToArray()));
      else if (_sqlSnippet != null)
        sqlBuilder.AppendLine(_sqlSnippet);
    }

    public override string ToString()
    {
      string argsList = string.Empty;
      if (_args != null)
      {
        _args.ToList<FieldValue>().ForEach(a => { argsList += a; });
      }

      return _sqlSnippet + argsList;
    }

  }
}
