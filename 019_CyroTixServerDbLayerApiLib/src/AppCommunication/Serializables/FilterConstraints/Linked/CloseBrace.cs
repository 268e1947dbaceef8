/*
 * Appends a closing parenthesis and a trailing space, so the next piece of SQL stays separated. It
 * pairs with OpenBrace, which writes a space before its parenthesis, and neither touches the
 * parameter list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Linked
{
  [Serializable]
  public sealed class CloseBrace : FilterConstraint
  {
    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities",
      Justification = "Nur Platzhalterzeichen für Parameter.")]
    public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
    {
      if (sqlBuilder == null)
        throw new ArgumentNullException("sqlBuilder");

      sqlBuilder.Append(") ");
    }

    public override string ToString()
    {
      return ") ";
    }
  }
}
