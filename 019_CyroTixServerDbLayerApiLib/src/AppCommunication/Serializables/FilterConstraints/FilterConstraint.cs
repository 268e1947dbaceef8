/*
 * Base for every piece of a filter. Evaluate appends this piece's SQL text to the builder and adds
 * any values it needs to the shared parameter list, whose positions give the @field numbers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints
{
  [Serializable]
  public abstract class FilterConstraint
  {
    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities",
      Justification = "Nur Platzhalterzeichen für Parameter.")]
    public abstract void Evaluate(int defTableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection);
  }
}
