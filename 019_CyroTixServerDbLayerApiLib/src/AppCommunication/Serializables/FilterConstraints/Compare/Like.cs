/*
 * Writes LIKE with a space on each side so it separates the column marker from the value
 * placeholder. It derives from Identic, but FieldValueFilter's null-value check compares against
 * the Identic instance by reference, so a Like filter with a null value still takes the parameter
 * path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Compare
{
  [Serializable]
  public sealed class Like : Identic
  {
    public override string ToString()
    {
      return " LIKE ";
    }

    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities",
      Justification = "Nur Platzhalterzeichen für Parameter.")]
    public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
    {
      if (sqlBuilder == null)
        throw new ArgumentNullException("sqlBuilder");

      sqlBuilder.Append(" LIKE ");
    }
  }
}
