/*
 * Writes AND with a space on each side, so it can sit directly between the text of two conditions
 * without joining words. It adds no parameters, only needs a non-null builder, and ToString
 * returns the same text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Linked
{
  // ReSharper disable once InconsistentNaming
  [Serializable]
  public sealed class And : FilterConstraint
  {
    public override string ToString()
    {
      return " AND ";
    }

    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities",
      Justification = "Nur Platzhalterzeichen für Parameter.")]
    public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
    {
      if (sqlBuilder == null)
        throw new ArgumentNullException("sqlBuilder");

      sqlBuilder.Append(" AND ");
    }
  }
}
