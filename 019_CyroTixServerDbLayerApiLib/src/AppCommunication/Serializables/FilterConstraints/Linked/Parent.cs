/*
 * Restricts a query to records that belong to a given parent record. The constructor works out
 * which parent to match: normally the parent's own unique id and table. For object parents whose
 * link to the requested table is not in Self mode, it switches to the parent's type catalog. Only
 * that guid and table number are stored. Evaluate looks the table definition up again and chooses
 * between a catalog condition with two parameters and a plain parent-id condition with one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints.Linked
{
  [Serializable]
  public sealed class Parent : FilterConstraint
  {
    /// <summary>
    /// Becomes Guid.Empty when the chosen record's unique id value is null.
    /// </summary>
    private readonly Guid _parentUniqueId;
    private readonly int _parentDefDbTableNo;

    public Parent(ChangeRangeAdapter changeRange, DefDb requested, StateTableReader parent, IApiSession session)
    {
      if (parent == null)
        throw new ArgumentNullException("parent");

      DefDb parentDefDb = parent.Key.DefDb();
      var idField = DefUtils.Field(parent.Key.DefDbTableNo, FKenns.UniqueId);

      Guid? uid = parent.ValueType<Guid>(changeRange, idField, session);

      if (parentDefDb is DefDbObject axObject)
      {
        // Finds the link from the object's table to the requested table; without one, or in Self
        // mode, the parent itself is used.
        var transChild = axObject.Transes.FirstOrDefault(tc => tc.Trans.TableNo == requested.TableNo);
        if (transChild != null && transChild.TransFromTypeCatalog != TransFromTypeCatalogMode.Self)
        {
          // This cast throws InvalidCastException when the object parent is not a
          // StateTableObjCatReader.
          var typeCatalog = ((StateTableObjCatReader)parent).TypeCatalog(changeRange, session);
          // Without a type catalog, the parent's own id and table are kept, and the return skips
          // the type check at the end of the constructor.
          if (typeCatalog == null)
          {
            _parentUniqueId = uid.HasValue ? uid.Value : Guid.Empty;
            _parentDefDbTableNo = parentDefDb.TableNo;
            return;
          }

          idField = DefUtils.Field(typeCatalog.Key.DefDbTableNo, FKenns.UniqueId);

          // TypeCatalog is the only mode handled; any other non-Self mode throws
          // ArgumentOutOfRangeException.
          switch (transChild.TransFromTypeCatalog)
          {
            case TransFromTypeCatalogMode.TypeCatalog:

              uid = typeCatalog.ValueType<Guid>(changeRange, idField, session);
              parentDefDb = typeCatalog.Key.DefDb();
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
        }
      }

      _parentUniqueId = uid.HasValue ? uid.Value : Guid.Empty;
      _parentDefDbTableNo = parentDefDb.TableNo;

      // Only DefDbTrans and DefDbObjCat definitions pass; any other throws ArgumentException.
      if (!(parentDefDb is DefDbTrans) && !(parentDefDb is DefDbObjCat))
        throw new ArgumentException("wrong parent", "parent");
    }

    [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities",
      Justification = "Nur Platzhalterzeichen für Parameter.")]
    public override void Evaluate(int tableNo, StringBuilder sqlBuilder, List<FieldValue> sqlParameterCollection)
    {
      if (sqlBuilder == null)
        throw new ArgumentNullException("sqlBuilder");
      if (sqlParameterCollection == null)
        throw new ArgumentNullException("sqlParameterCollection");

      // The definition is looked up from the stored table number, because only the number and the
      // guid are kept on this object.
      DefDb parentDefDb = DefUtils.DefDb(_parentDefDbTableNo);
      // If the definition is neither DefDbObjCat nor DefDbTrans, neither branch runs, so nothing
      // is appended and no parameter is added.
      if (parentDefDb is DefDbObjCat)
      {
        // Objects with TypCatalog == guid:

        Field field = DefUtils.Field(tableNo, FKenns.ParentUniqueId);
        sqlParameterCollection.Add(new FieldValue(field, _parentUniqueId));
        // Each value is added before its marker is written, so Count - 1 is its index; starting
        // from an empty list, the parent id becomes @field0 and the table number @field1.
        sqlBuilder.AppendFormat("((#ColumnName({0}, {1})# = @field{2} AND ", tableNo, field.FId, sqlParameterCollection.Count - 1);
        Field parentTableField = DefUtils.Field(tableNo, FKenns.ParentTableNo);
        sqlParameterCollection.Add(new FieldValue(parentTableField, parentDefDb.TableNo));
        sqlBuilder.AppendFormat("#ColumnName({0}, {1})# = @field{2} AND ", tableNo, parentTableField.FId, sqlParameterCollection.Count - 1);
        Field templateFlagField = DefUtils.Field(tableNo, FKenns.FlagTemplate);
        // The template flag must be null or 0. One parenthesis is still open after this line and
        // is closed by the next append, giving ((id = @field0 AND table = @field1 AND (flag IS
        // NULL OR flag = 0))).
        sqlBuilder.AppendFormat("(#ColumnName({0}, {1})# IS NULL OR #ColumnName({0}, {1})# = 0))", tableNo, templateFlagField.FId);

        sqlBuilder.AppendFormat(")");
      }
      else if (parentDefDb is DefDbTrans)
      {
        // Objects with parent guid:
        Field field = DefUtils.Field(tableNo, FKenns.ParentUniqueId);
        sqlParameterCollection.Add(new FieldValue(field, _parentUniqueId));
        // Only the parent id is compared here, with a single parameter.
        sqlBuilder.AppendFormat("#ColumnName({0}, {1})# = @field{2}", tableNo, 20000, sqlParameterCollection.Count - 1);
      }
    }

    /// <summary>
    /// The text form is the table number, then #, then the guid.
    /// </summary>
    public override string ToString()
    {
      return _parentDefDbTableNo + "#" + _parentUniqueId;
    }
  }
}
