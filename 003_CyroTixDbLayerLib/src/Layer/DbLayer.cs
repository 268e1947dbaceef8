/*
 * Turns SQL text into a parse tree, runs it through an ordered chain of transformers and writes
 * the result back as SQL, and caches the layer objects that own those chains by install id.
 * UnityDbLayerFactory and DbLayer.CreateDbLayer keep separate caches, and the factory's entries
 * are dropped when the cache aggregator signals a reset. A DbLayer's chain holds a
 * meta-information transformer followed by a database-specific one. DbLayer methods either hand
 * SQL to the chain or edit the returned tree and regenerate text. DbTransformChain parses text
 * with the MsSql grammar, passes the tree through each transformer in list order and keeps
 * process-wide timing counters.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer;
using CyroTix.DbLayer.Lib.Transformer.DBTransformer.Oracle;
using CyroTix.DbLayer.Lib.Transformer.DBTransformer.SQL;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins;
using CyroTix.Framework;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Framework.Logging;
using CyroTix.Toolkit.Cache;

namespace CyroTix.DbLayer.Lib.Layer
{
    /// <summary>
    /// Exposes a process-wide instance whose inherited Factory builds the layers, caching one layer
    /// per install id.
    /// </summary>
    public class UnityDbLayerFactory : UnityBasedFactory<IDbLayerFactory>
    {
        private static readonly UnityDbLayerFactory Instance = new UnityDbLayerFactory();
        /// <summary>
        /// Keyed by install id, filled by Create and emptied by the callback registered in the
        /// static constructor.
        /// </summary>
        private static readonly ConcurrentDictionary<string, DbLayer> Cache = new ConcurrentDictionary<string, DbLayer>();

        static UnityDbLayerFactory()
        {
            // Registered once per process when the type is first used. A null or empty install id
            // clears every cached layer, and any other id removes only that entry, so its next
            // Create builds a fresh layer.
            CacheAggregator.Register(CacheType.Other,
                delegate (SecurityToken token, string installId)
                    {
                        if (string.IsNullOrEmpty(installId))
                        {
                            Cache.Clear();
                        }
                        else
                        {
                            DbLayer dbLayer;
                            Cache.TryRemove(installId, out dbLayer);
                        }
                    });
        }

        public UnityDbLayerFactory() : base(null)
        {
        }

        /// <summary>
        /// Any transformers list, even an empty one, bypasses the cache and builds a new layer on
        /// each call. With null, GetOrAdd returns the cached layer; under contention the factory
        /// may run more than once, but only one result is kept.
        /// </summary>
        public static DbLayer Create(string installId, IList<ITransformer> transformers = null)
        {
            if (transformers != null)
                return Instance.Factory.Create(installId);
            return Cache.GetOrAdd(installId, newKey => Instance.Factory.Create(newKey));
        }
        public static DbLayer Create()
        {
            // Uses the install id attached to the calling thread.
            return Create(SecurityToken.InstallIdFromThread());
        }
    }

    public class DbLayer
    {
        /// <summary>
        /// Cache used by CreateDbLayer, separate from UnityDbLayerFactory's cache, so the two can
        /// hold different layers for the same install id.
        /// </summary>
        private static readonly ThreadSafeDictionary<string, DbLayer> Dictionary =
            new ThreadSafeDictionary<string, DbLayer>();

        private DbTransformChain _dbTransformChain;

        /// <summary>
        /// DbType and Key must be assigned before InitDbTransformChain, because the chain picks its
        /// database transformer from DbType and passes it Key as text.
        /// </summary>
        public DbLayer(string installId, DbTypes dbType, string dbName)
        {
            DbType = dbType;
            DbName = dbName;
            Key = installId;
            InitDbTransformChain();
        }

        /// <summary>
        /// The chained constructor has already built the default chain. It is replaced here by an
        /// empty chain, which is then refilled with the defaults when transformers is null, or else
        /// with the given transformers in their order, skipping any second transformer of a type
        /// already present.
        /// </summary>
        public DbLayer(string installId, DbTypes dbType, string dbName, IList<ITransformer> transformers) :
            this(installId, dbType, dbName)
        {
            _dbTransformChain = new DbTransformChain();
            if (transformers==null)
            {
                InitDbTransformChain();
            }
            else
            {
                _dbTransformChain.AddRange(transformers);
            }
        }

        public IComparable Key { get; }

        public DbTypes DbType { get; }

        public string DbName { get; }

        /// <summary>
        /// Order matters: MetaInformationTransformer runs first and the database transformer gets
        /// its output. A DbType other than MsSql or Oracle gets only the meta transformer.
        /// </summary>
        private void InitDbTransformChain()
        {
            _dbTransformChain = new DbTransformChain();
            _dbTransformChain.Add(new MetaInformationTransformer());
            switch (DbType)
            {
                case DbTypes.MsSql:
                    _dbTransformChain.Add(new SqlTransformer(Key.ToString()));
                    break;
                case DbTypes.Oracle:
                    _dbTransformChain.Add(new OracleTransformer(Key.ToString()));
                    break;
            }
        }

        /// <summary>
        /// Ignored when the chain already holds a transformer of the same runtime type; otherwise
        /// the new one runs last.
        /// </summary>
        public void AddTransformer(ITransformer transformer)
        {
            _dbTransformChain.Add(transformer);
        }

        /// <summary>
        /// Also ignored for a duplicate type; index must lie between 0 and the chain's count.
        /// </summary>
        public void InsertTransformer(int index, ITransformer transformer)
        {
            _dbTransformChain.Insert(index, transformer);
        }

        /// <summary>
        /// Removes by equality with an instance in the chain, not by type.
        /// </summary>
        public void RemoveTransformer(ITransformer transformer)
        {
            _dbTransformChain.Remove(transformer);
        }

        /// <summary>
        /// Does not use this layer's transformers; the chain builds a new JoinFunction for every
        /// call.
        /// </summary>
        public List<IJoinInfo> GetMetaJoinInfo(List<System.Tuple<int, int>> args)
        {
            return _dbTransformChain.GetMetaJoinInfo(args);

        }

        /// <summary>
        /// Appends filter as raw SQL text to the WHERE clause of the statement's SELECT and returns
        /// the chain's transform of the edited text. A null filter throws, and an empty filter
        /// returns sql untouched and untransformed.
        /// </summary>
        public string AddToWhereExpr(string sql, string filter)
        {
            if (filter==null)
                throw new System.ArgumentNullException(nameof(filter));
            string result = sql;
            if (filter.Equals(""))
                return result;
            // The first pass gives a tree whose SELECT can be edited; the edited tree is turned
            // back into text and transformed a second time.
            INode root = _dbTransformChain.Transform(sql);
            INode whereexpr = root.GetDescendant(NodeIdent.SelectStmt).GetChild(NodeIdent.WhereExpr);
            // ReSharper disable once PossibleNullReferenceException
            if (whereexpr == null)
            {
                // Without a WHERE clause, one is built and added as the last child of the FROM
                // clause. For example, SELECT a FROM t with filter b = 1 yields text ending
                // roughly in FROM t WHERE b = 1 before the second pass.
                whereexpr = new Node(NodeIdent.WhereExpr);
                whereexpr.AddChild(NodeIdent.WhereToken, " WHERE ");
                whereexpr.AddChild(NodeIdent.IdentToken, filter);
                root.GetDescendant(NodeIdent.SelectStmt).GetChild(NodeIdent.FromExpr).AddChild(whereexpr);

                whereexpr.AddChild(NodeIdent.IdentToken,
                        " ");
            }
            else
            {
                // An existing condition gets the filter joined with AND and no added parentheses,
                // so WHERE x = 2 becomes WHERE x = 2 AND b = 1.
                whereexpr.AddChild(NodeIdent.IdentToken,
                        " AND " + filter);
            }

            result = _dbTransformChain.Transform(root.GenerateValue()).GenerateValue();
            return result;
        }

        public string Transform(string sqlStmt)
        {
            // Outer whitespace of the generated text is trimmed; the args overload passes args to
            // every transformer.
            return _dbTransformChain.Transform(sqlStmt).GenerateValue().Trim();
        }

        public string Transform(string sqlStmt, object args)
        {
            return GetNodeStructure(sqlStmt, args).GenerateValue().Trim();
        }

        /// <summary>
        /// Returns the chain's final tree instead of text.
        /// </summary>
        public INode GetNodeStructure(string sqlStmt, object args)
        {
            return _dbTransformChain.Transform(sqlStmt, args);
        }

        /// <summary>
        /// Builds a placeholder UPDATE so the transformers can add restrictions from args. It then
        /// rewrites them into DataTable expression syntax and returns only the condition after
        /// WHERE, or an empty string when none was added.
        /// </summary>
        public string GetRestrictionClause(string tablename, object args)
        {
            var sql = $"UPDATE {tablename} SET x = y";
            var transformResult = _dbTransformChain.Transform(sql, args);
            foreach (var node in transformResult.ChildNodes)
            {
                // The table definition is looked up again for each top-level child node.
                FormatForDataTable(node, DefLib.Access.Db.DefDbWorld.CreateDefDbWorld().TablesByName(tablename));
            }
            var clause = transformResult.GenerateValue();
            // Relies on the generated text starting with the placeholder unchanged. For example,
            // UPDATE T SET x = y WHERE A = 1 leaves WHERE A = 1, which becomes A = 1.
            clause = clause.Substring(sql.Length).Trim();
            return
                clause.ToUpper().StartsWith("WHERE")
                    ? clause.Substring("WHERE".Length).Trim()
                    : "";
        }

        public string GetSelectWithRestrictions(string tablename, object args)
        {
            // Unlike Transform, the result is not trimmed.
            var sql = $"SELECT * FROM {tablename}";
            var transformResult = _dbTransformChain.Transform(sql, args);
            return transformResult.GenerateValue();
        }

        /// <summary>
        /// Walks the tree depth first, editing a node before its children. Literals lose a leading
        /// N, so N'abc' becomes 'abc'. When a field is compared with a literal starting with CAST(,
        /// both sides are rewritten to CONVERT with a .NET type, as DataColumn expressions expect.
        /// </summary>
        private static void FormatForDataTable(INode node, DefLib.Access.Db.DefDb defDb)
        {
            if (node.Ident == NodeIdent.FilterLiteralOperand)
            {
                if (!string.IsNullOrEmpty(node.Value))
                {
                    if (node.Value.Trim().StartsWith("N'"))
                    {
                        node.ReplaceNodeValue(node.Value.Trim().Substring(1));
                    }
                }
            }
            if (node.Ident == NodeIdent.FilterCompareOperation)
            {
                var filterFieldOperand =
                    node.ChildNodes.FirstOrDefault(c => c.Ident == NodeIdent.FilterFieldOperand) as Node;
                if (filterFieldOperand != null)
                {
                    var literalFilterOperand =
                        node.ChildNodes.FirstOrDefault(c => c.Ident == NodeIdent.FilterLiteralOperand);
                    if (literalFilterOperand != null)
                    {
                        if ((!string.IsNullOrEmpty(literalFilterOperand.Value)) &&
                            (literalFilterOperand.Value.StartsWith("CAST(")))
                        {
                            // Throws when no field of the table matches the column name, ignoring
                            // case.
                            var field = defDb.Fields.First(
                                f => string.Equals(f.ColumnName, filterFieldOperand.Value,
                                        System.StringComparison.CurrentCultureIgnoreCase));
                            var statement =
                                ColumnFunction.AddCastStatement(filterFieldOperand, field.FieldType);
                            var columnStatement = statement.GenerateValue();
                            columnStatement = FormatForDataTable(columnStatement);
                            filterFieldOperand.ReplaceNodeValue(columnStatement);

                            var literalValue = literalFilterOperand.Value;
                            // For example, CAST(N'5' AS BIGINT) becomes CONVERT('5' AS BIGINT)
                            // here, then CONVERT('5', System.Int64) on the next line.
                            literalValue = literalValue.Replace("CAST(N", "CONVERT(");
                            literalValue = FormatForDataTable(literalValue);
                            literalFilterOperand.ReplaceNodeValue(literalValue);
                        }
                    }
                }
            }
            foreach (var childNode in node.ChildNodes)
            {
                FormatForDataTable(childNode, defDb);
            }
        }

        /// <summary>
        /// Maps SQL CAST syntax onto CONVERT(value, type). INT and BIGINT both map to System.Int64,
        /// and types not listed keep their AS clause.
        /// </summary>
        private static string FormatForDataTable(string value)
        {
            value = value.Replace("CAST(", "CONVERT(");
            value = value.Replace(" AS BIGINT)", ", System.Int64)");
            value = value.Replace(" AS FLOAT)", ", System.Double)");
            value = value.Replace(" AS DATETIME)", ", System.DateTime)");
            value = value.Replace(" AS UNIQUEIDENTIFIER)", ", System.Guid)");
            value = value.Replace(" AS INT)", ", System.Int64)");
            return value;
        }

        public List<INode> TransformSqlStmtsFromBuffer(string buffer)
        {
            return _dbTransformChain.TransformSqlStmtsFromBuffer(buffer);
        }

        /// <summary>
        /// A null installId falls back to the thread's install id. The first layer created for an
        /// id is returned on later calls, whatever dbType and dbName they pass.
        /// </summary>
        public static DbLayer CreateDbLayer(string installId, DbTypes dbType, string dbName)
        {
            installId = installId ?? SecurityToken.FromThread().InstallId;
            return Dictionary.TryGetValueOrCreate(installId,
                delegate { return new DbLayer(installId, dbType, dbName); });
        }

        public static DbLayer CreateDbLayer(string installId, DbTypes dbType, string dbName,
            List<ITransformer> transformers)
        {
            // The key is the install id followed by each transformer's type name in list order;
            // inst1 with types Ns.A and Ns.B gives inst1Ns.ANs.B. The same types in another order
            // therefore make a separate entry, and a null list throws in Aggregate.
            string key = transformers.Aggregate(installId, (current, transformer) => current + transformer.GetType());
            return Dictionary.TryGetValueOrCreate(key,
                delegate { return new DbLayer(installId, dbType, dbName, transformers); });
        }
    }

    /// <summary>
    /// Holds the ordered transformer list, with at most one transformer per runtime type.
    /// </summary>
    [ComVisible(true)]
    public sealed class DbTransformChain
    {
        /// <summary>
        /// Process-wide totals over every chain: the Stopwatch ticks spent in Transform and the
        /// number of calls, both updated with Interlocked.
        /// </summary>
        public static long TransformTime = 0;
        public static long TransformCount = 0;
        private readonly List<ITransformer> _listOfITransformer;

        public DbTransformChain()
        {
            _listOfITransformer = new List<ITransformer>();
        }

        internal void Add(ITransformer iTransformer)
        {
            if (_listOfITransformer.FirstOrDefault(item => item.GetType() == iTransformer.GetType()) == null)
                _listOfITransformer.Add(iTransformer);
        }

        internal void AddRange(IList<ITransformer> transformers)
        {
            foreach (var item in transformers)
            {
                Add(item);
            }
        }

        internal void Remove(ITransformer iTransformer)
        {
            _listOfITransformer.Remove(iTransformer);
        }

        internal void Insert(int pos, ITransformer iTransformer)
        {
            if (_listOfITransformer.FirstOrDefault(item => item.GetType() == iTransformer.GetType()) == null)
                _listOfITransformer.Insert(pos, iTransformer);
        }

        /// <summary>
        /// Parses with the MsSql grammar whatever database the layer targets. With
        /// trimInnerWhitespaces, tabs, carriage returns and line feeds become spaces; the text is
        /// always trimmed and read as UTF-8. Parse errors are logged with the statement and
        /// rethrown.
        /// </summary>
        public static Node GenerateTransInfo(string sqlStmt, bool trimInnerWhitespaces)
        {
            try
            {
                var statement = trimInnerWhitespaces ? sqlStmt.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ') : sqlStmt;
                var parser = new Parser.MsSql.Generated.Parser(new Parser.MsSql.Generated.Scanner(new System.IO.MemoryStream(Encoding.UTF8.GetBytes(statement.Trim()))));

                parser.Parse();
                return parser.Structure;
            }
            catch (System.Exception ex)
            {
                LogWrapper.LogException(ex, "unable to transform sql: "+ sqlStmt, LogCategories.None, true);
                throw;
            }
        }

        private static IEnumerable<INode> GetSqlStmtsFromFile(string fileName)
        {
            var reader = new System.IO.StreamReader(fileName);
            // Whitespace is kept here; each statement is flattened later by Transform.
            var result = GenerateTransInfo(reader.ReadToEnd(),false).GetNodes(NodeIdent.SQLStmt);
            reader.Close();
            return result;
        }

        private static IEnumerable<INode> GetSqlStmtsFromBuffer(string buffer)
        {
            return GenerateTransInfo(buffer, false).GetNodes(NodeIdent.SQLStmt);
        }

        private static IEnumerable<INode> GetSqlStmts(string sql)
        {
            return GenerateTransInfo(sql, true).GetNodes(NodeIdent.SQLStmt);
        }

        internal INode Transform(string sqlStmt)
        {
            return Transform(sqlStmt, null);
        }

        /// <summary>
        /// Returns null, without parsing, when the chain is empty. Otherwise each transformer gets
        /// the previous one's output tree, in list order, with the same args.
        /// </summary>
        internal INode Transform(string sqlStmt, object args)
        {
            if (_listOfITransformer.Count <= 0) return null;
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                INode node = GenerateTransInfo(sqlStmt, true);

                return _listOfITransformer.Aggregate(node,(current, curTransformer) => curTransformer.Transform(current, args));
            }
            finally
            {
                // Time and count are recorded even when parsing or a transformer throws.
                stopWatch.Stop();
                System.Threading.Interlocked.Add(ref TransformTime, stopWatch.ElapsedTicks);
                System.Threading.Interlocked.Increment(ref TransformCount);
            }
        }

        /// <summary>
        /// Each statement is turned back into text and transformed alone, and the SQLStmt nodes of
        /// every result are appended to one list in input order.
        /// </summary>
        internal List<INode> TransformSqlStmts(string sqlStmts)
        {
            var list = new List<INode>();
            foreach (var sqlStmt in GetSqlStmts(sqlStmts))
            {
                Transform(sqlStmt.GenerateValue().Trim()).GetNodes(NodeIdent.SQLStmt, list);
            }
            return list;
        }

        internal List<IJoinInfo> GetMetaJoinInfo(List<System.Tuple<int, int>> tblnrs)
        {
            return new JoinFunction("JoinFunction").GetMetaJoinInfo(tblnrs);
        }

        /// <summary>
        /// Changes CommandText on the given command and returns that same instance; an empty chain
        /// leaves it as it is.
        /// </summary>
        internal DbCommand TransformDbCommandToDbCommand(DbCommand dbCommand)
        {
            DbCommand result = dbCommand;
            if (_listOfITransformer.Count > 0)
            {
                result.CommandText = Transform(result.CommandText).GenerateValue();
            }

            return result;
        }

        /// <summary>
        /// Like TransformSqlStmts, but the split keeps whitespace, and each statement is flattened
        /// when it is transformed.
        /// </summary>
        internal List<INode> TransformSqlStmtsFromFile(string fileName)
        {
            return
                GetSqlStmtsFromFile(fileName)
                    .SelectMany(curNode => Transform(curNode.GenerateValue()).GetNodes(NodeIdent.SQLStmt))
                    .ToList();
        }

        internal List<INode> TransformSqlStmtsFromBuffer(string buffer)
        {
            return
                GetSqlStmtsFromBuffer(buffer)
                    .SelectMany(
                        curNode => Transform(curNode.GenerateValue()).GetNodes(NodeIdent.SQLStmt))
                    .ToList();
        }
    }
}
