/*
 * Represents one condition of the form field-compared-with-value and turns it into SQL text plus
 * parameters. The constructor checks the value against the field definition, stores only the field
 * id and table number, and hashes password values. Evaluate later looks the field up again, writes
 * a column marker, lets the Compare object write its operator, then appends the value as a
 * numbered parameter. A null value with the shared Identic operator instead compares the column
 * against the field's default value, with no parameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Compare;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints
{
  [Serializable]
  public sealed class FieldValueFilter : FilterConstraint
  {
    public Compare.Compare Compare { get; private set; }
    public int FId { get; private set; }
    public int DefDbTableNo { get; private set; }
    public object Value { get; private set; }
    public string InstallId { get; private set; }

    /// <summary>
    /// Prints id, operator and value with no separators; for example, FId 12 with &gt;= and 5 gives
    /// 12&gt;=5.
    /// </summary>
    public override string ToString()
    {
      return $"{FId}{Compare}{Value}";
    }

    public FieldValueFilter(Field field, object value)
    {
      if (field == null)
        throw new ArgumentNullException("field", "Felddefinition darf nicht leer sein");

      // The value is passed by ref, so what gets stored is whatever the check leaves in it; a
      // non-compliant value throws TypeComplianceException.
      if (!field.IsValueCompliant(ref value))
        throw new TypeComplianceException(field, value);

      InstallId = field.Table.World.InstallId;

      FId = field.FId;
      DefDbTableNo = field.Table.TableNo;

      // A password filter compares against the Base64 text of the SHA-256 hash of the value's
      // UTF-8 string, not the plain value; a null password stays null.
      if (field.FieldType == FieldType.Password && value != null)
      {
        var efs = value.ToString();
        var Key = Encoding.UTF8.GetBytes(efs);
        var algorithm = new SHA256Managed();
        var tmpKey = algorithm.ComputeHash(Key);
        string hashString = Convert.ToBase64String(tmpKey).Trim();
        value = hashString;
      }
      Value = value;
      // Identic is the default; the three-argument constructor runs this one first and then
      // replaces it.
      Compare = FilterConstraints.Compare.Compare.Identic;
    }

    public FieldValueFilter(Field field, object value, Compare.Compare compare)
      : this(field, value)
    {
      Compare = compare;
    }

    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities",
      Justification = "Nur Platzhalterzeichen für Parameter.")]
    public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
    {
      if (sqlBuilder == null)
        throw new ArgumentNullException("sqlBuilder");
      if (sqlParameterCollection == null)
        throw new ArgumentNullException("sqlParameterCollection");

      // The field definition is resolved again from the stored table number and id, because the
      // filter keeps only those numbers, not the Field object.
      Field field = DefUtils.Field(DefDbTableNo, FId);

      // This is a reference check against the shared Identic instance, so only that object with a
      // null value enters this branch. The column is compared with a ColumnValue marker built from
      // the default value, and no parameter is added.
      if (Compare == FilterConstraints.Compare.Compare.Identic && Value == null)
      {
        // UniqueId columns get the two-argument marker; every other field also passes its default
        // value.
        if (FId == (int)FKenns.UniqueId)
          sqlBuilder.AppendFormat("#ColumnName({0}, {1})#", DefDbTableNo, FId);
        else
          sqlBuilder.AppendFormat("#ColumnName({0}, {1}, {2})#", DefDbTableNo, FId, field.DefaultValue());
        sqlBuilder.Append(" = ");
        if (FId == (int)FKenns.UniqueId)
          sqlBuilder.AppendFormat("#ColumnValue({0}, {1}, {2})#", tableNo, field.FId, field.DefaultValue());
        else
          sqlBuilder.AppendFormat("#ColumnValue({0}, {1}, {2}, {3})#", tableNo, field.FId, field.DefaultValue(), field.DefaultValue());
      }
      else
      {
        if (FId == (int)FKenns.UniqueId)
          sqlBuilder.AppendFormat("#ColumnName({0}, {1})#", DefDbTableNo, FId);
        else
          sqlBuilder.AppendFormat("#ColumnName({0}, {1}, {2})#", DefDbTableNo, FId, field.DefaultValue());

        // The Compare object writes its operator text between the column marker and the value
        // marker, for example the column marker, then >=, then the value marker.
        Compare.Evaluate(tableNo, sqlBuilder, sqlParameterCollection);
        if (FId == (int)FKenns.UniqueId)
        {
          sqlParameterCollection.Add(new FieldValue(field, Value));
          // The placeholder index is the slot just filled: with two parameters already in the
          // list, the new one lands at index 2 and the text reads @field2.
          sqlBuilder.AppendFormat("#ColumnValue({0}, {1}, @field{2})#", tableNo, field.FId, sqlParameterCollection.Count - 1);

        }
        else
        {
          // For a non-UniqueId field, a null value is replaced by the default value with single
          // quotes removed and converted through FormatDbToLh.
          sqlParameterCollection.Add(new FieldValue(field, Value ?? field.FormatDbToLh(field.DefaultValue().Replace("'", ""))));
          sqlBuilder.AppendFormat("#ColumnValue({0}, {1}, @field{2}, {3})#", tableNo, field.FId, sqlParameterCollection.Count - 1, field.DefaultValue());
        }
      }
    }
  }
}
