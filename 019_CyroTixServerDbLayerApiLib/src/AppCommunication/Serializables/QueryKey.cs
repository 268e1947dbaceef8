using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FilterConstraints;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Vfm.Common.StateTables;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables {
  /// <summary>
  /// API parameter representing the query details for the database execution.
  /// </summary>
  [Serializable]
  public sealed class QueryKey {
    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="source">
    /// A <see cref="QueryKey"/> object whose properties will be copied to
    /// this instance.
    /// </param>
    public QueryKey(QueryKey source) {
      // Plain reference assignment, so the copy shares the same parameter list and OrderBy array
      // as the source.
      DefDbTableNo = source.DefDbTableNo;
      SqlWhereClause = source.SqlWhereClause;
      SqlWhereParameters = source.SqlWhereParameters;
      OrderBy = source.OrderBy;
      OrderClause = source.OrderClause;
      TopClause = source.TopClause;
    }

    /// <summary>
    /// Created a query key with a raw user form filter, a order by clause
    /// and a list of parameters.
    /// </summary>
    /// <param name="defDbTableNo">
    /// The description of the data to load.
    /// </param>
    /// <param name="topCount">
    /// The number of records to read from the database. Zero means all.
    /// </param>
    /// <param name="sqlWhere">
    /// A where clause in SQL-Dialect configured by the user.
    /// </param>
    /// <param name="orderBy">
    /// An order by clause in SQL-Dialect configured by the user.
    /// </param>
    /// <param name="sqlWherParameters">
    /// A list of parameters to use while executing the query
    /// </param>
    public QueryKey(
      int defDbTableNo, int topCount,
      string sqlWhere, string orderBy,
      List<FieldValue> sqlWherParameters = null
    ) {
      DefDbTableNo = defDbTableNo;
      SqlWhereClause = sqlWhere;
      SqlWhereParameters = sqlWherParameters;
      OrderClause = orderBy;
      TopClause = topCount;
    }

    /// <inheritdoc />
    public QueryKey(
      int defDbTableNo,
      IEnumerable<FilterConstraint> sqlWhereClause,
      IEnumerable<KeyValuePair<DbOrder, Field>> orderBy
    ) {
      // Null is rejected here even though GetWhereStatement accepts it; an empty sequence is
      // allowed and gives an empty where clause.
      if (sqlWhereClause == null) {
        throw new ArgumentNullException(nameof(sqlWhereClause));
      }

      // With no order given, the table's sort fields are used, all ascending.
      orderBy = orderBy 
        ?? DefUtils
          .DefDb(defDbTableNo)
          .SortFields
          .Select(so => new KeyValuePair<DbOrder, Field>(DbOrder.Asc, so));

      DefDbTableNo = defDbTableNo;
      SqlWhereClause = GetWhereStatement(
        defDbTableNo, sqlWhereClause, out var sqlParams
      );
      SqlWhereParameters = sqlParams;
      var orderList = orderBy.ToList();
      // The UniqueId field is appended ascending unless already present, so every ordering built
      // here ends on that field.
      if (orderList.All(fv => fv.Value.FId != (int)FKenns.UniqueId)) {
        orderList.Add(new KeyValuePair<DbOrder, Field>(DbOrder.Asc, DefUtils.Field(defDbTableNo, (int)FKenns.UniqueId)));
      }
      OrderBy = orderList
        .Select(kv => new KeyValuePair<DbOrder, int>(kv.Key, kv.Value.FId))
        .ToArray();
    }

    /// <inheritdoc />
    public QueryKey(int defTableNo, Guid uniqueId) : this(
      defTableNo, new FilterConstraint[] {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
        new FieldValueFilter(DefDbWorld.CreateDefDbWorld().Tables[defTableNo].FieldsFId(FKenns.UniqueId), uniqueId),
#pragma warning restore CS0618 // Typ oder Element ist veraltet
      }, null
    ) { }

    /// <summary>
    /// Gets the DefDb-Number of the tabel to select from.
    /// </summary>
    public int DefDbTableNo { get; private set; }

    /// <summary>
    /// Gets the number of records to select. If zero, all records are 
    /// returned.
    /// </summary>
    public int TopClause { get; private set; }
    
    /// <summary>
    /// Gets th SQL-Dialect where clause, or <c>null</c> for no where
    /// clause applied in the query.
    /// </summary>
    public string SqlWhereClause { get; private set; }

    /// <summary>
    /// Gets a list of parameters to be used while executing the
    /// <see cref="SqlWhereClause"/>.
    /// </summary>
    public List<FieldValue> SqlWhereParameters { get; private set; }

    /// <summary>
    /// Gets the order by clause to be applied in the executeding query.
    /// </summary>
    public string OrderClause { get; private set; }

    /// <summary>
    /// Gets an ordered list of pairs of orderdirections and fields.
    /// </summary>
    public KeyValuePair<DbOrder, int>[] OrderBy { get; private set; }

    /// <inheritdoc />
    public override string ToString() => string.Format(
      "[QueryKey(DefDb={0}/{1}, Filter={2}, OrderBy={3})]",
      DefDbTableNo, DefUtils.DefDb(DefDbTableNo).Name, 
      SqlWhereClause, OrderClause
    );

    /// <summary>
    /// Gets the SQL statement for the "where" clause.
    /// </summary>
    /// <param name="tableNo">
    /// The DefDb number for this Table.
    /// </param>
    /// <param name="sqlWhereClause">
    /// The <see cref="FilterConstraint"/>s to construct the sql statement
    /// from.
    /// </param>
    /// <param name="sqlWhereParameters">
    /// An output parameter containing the list of 
    /// <see cref="FieldValue"/> objects, that are to be used as parameters.
    /// </param>
    /// <returns>
    /// The where statement as a string.
    /// </returns>
    public static string GetWhereStatement(
      int tableNo,
      IEnumerable<FilterConstraint> sqlWhereClause,
      out List<FieldValue> sqlWhereParameters
    ) {
      // The parameter list is always created, even when no filter produces output.
      sqlWhereParameters = new List<FieldValue>();
      if (sqlWhereClause == null || !sqlWhereClause.Any()) {
        return "";
      }
      var result = new StringBuilder();
      foreach (var filter in sqlWhereClause) {
        // Each filter appends its own SQL text and parameters in sequence order; nothing is
        // inserted between filters here.
        filter.Evaluate(tableNo, result, sqlWhereParameters);
      }

      return result.ToString();
    }

    /// <summary>
    /// Gets the SQL statement for the "order by" clause.
    /// </summary>
    /// <returns>
    /// The order by statement, if any, as a string.
    /// </returns>
    public string GetOrderStatement() {
      // OrderBy takes precedence; OrderClause is used only when OrderBy is null or empty.
      var orderBy = 
        OrderBy == null ?
          new List<KeyValuePair<DbOrder, int>>() :
          OrderBy.ToList();
      if (orderBy.Count > 0) {
        // Repeats the UniqueId tie-break for keys built by constructors that do not add it.
        if (orderBy.All(oo => oo.Value != (int)FKenns.UniqueId)) {
          orderBy.Add(new KeyValuePair<DbOrder, int>(DbOrder.Asc, (int)FKenns.UniqueId));
        }

        var dd = DefUtils.DefDb(DefDbTableNo);
        // Only UniqueId omits the field's default value argument in its column placeholder; the
        // direction is written with the enum's name.
        string orderStr = orderBy.Aggregate(
          "",
          (current, o) => 
            (o.Value == (int) FKenns.UniqueId)
              ? $"{current} #COLUMNNAME({DefDbTableNo}, {o.Value})# {o.Key}, "
              : $"{current} #COLUMNNAME({DefDbTableNo}, {o.Value}, {dd.FieldsFId(o.Value).DefaultValue()})# {o.Key}, "
        );
        // Drops the trailing ", ". With table 5 and fields 3 and UniqueId, " #COLUMNNAME(5, 3, d)#
        // Asc,  #COLUMNNAME(5, U)# Asc, " loses its last two characters.
        orderStr = orderStr.Substring(0, orderStr.Length - 2);
        return $" ORDER BY {orderStr}";
      }

      if (!string.IsNullOrEmpty(OrderClause)) {
        return $" ORDER BY {OrderClause}";
      }

      return "";
    }

    /// <summary>
    /// Gets the sql statement needed for the query.
    /// </summary>
    /// <returns>
    /// The sql staement as a string.
    /// </returns>
    public string BuildQuery() {
      var sql = new StringBuilder();
      // Zero or a negative count means no TOP limit.
      var top = TopClause > 0 ? $"TOP {TopClause}" : "";
      
      sql.Append("SELECT " + top + " * FROM ");
      sql.Append($"#Table({DefDbTableNo})#");
      string where = string.IsNullOrEmpty(SqlWhereClause) 
        ? "" 
        : " WHERE " + SqlWhereClause;
      sql.Append(where);
      string order = GetOrderStatement();
      // The leading space is appended even when there is no order, so the SQL then ends in a
      // space.
      sql.Append(" " + order);
      return sql.ToString();
    }
  }
}
