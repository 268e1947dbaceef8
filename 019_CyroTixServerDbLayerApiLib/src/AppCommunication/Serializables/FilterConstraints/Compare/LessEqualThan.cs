/*
 * Emits <= into the SQL text and nothing else. No parameter is added, so the placeholder number
 * that FieldValueFilter uses for the value that follows is unaffected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Compare
{
  [Serializable]
  public class LessEqualThan : Compare
  {
    public override string ToString()
    {
      return "<=";
    }

    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities",
      Justification = "Nur Platzhalterzeichen für Parameter.")]
    public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
    {
      if (sqlBuilder == null)
        throw new ArgumentNullException("sqlBuilder");

      sqlBuilder.Append("<=");
    }
  }
}
