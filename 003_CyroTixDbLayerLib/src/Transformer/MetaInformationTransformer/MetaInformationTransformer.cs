namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer
{
    using System;
    using System.Collections.Generic;

    using CyroTix.DbLayer.Lib.Parser;
    using CyroTix.DbLayer.Lib.Parser.Structure;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinMaster;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoins;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.AliasJoinWithOn;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoin;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitAliasJoinMaster;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoin;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.ExplicitJoinMaster;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinMaster;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.Joins;
    using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions.JoinWithOn;

    /// <summary>
    /// First transformer of every chain: evaluates the meta functions #Name(args)# (LHSQLExpr nodes)
    /// with the resolver registered under the function name and puts the resolved node in place of
    /// the call. Inner calls are resolved before the calls whose arguments hold them.
    /// </summary>
    public class MetaInformationTransformer : ITransformer
    {
        readonly Dictionary<string, ISqlFunctionResolver> _resolvers =
            new Dictionary<string, ISqlFunctionResolver>(StringComparer.OrdinalIgnoreCase);

        public MetaInformationTransformer()
        {
            foreach (var resolver in new ISqlFunctionResolver[]
            {
                new TableFunction("Table"), new TableNameFunction("TableName"), new ColumnFunction("Column"),
                new ColumnNameFunction("ColumnName"), new ColumnValueFunction("ColumnValue"),
                new ColumnLangFunction("ColumnLang"), new CatValFunction("CatVal"), new LastIdFunction("LastId"),
                new WeekOfYearFunction("WeekOfYear"), new ConcatFunction("Concat"),
                new ConvertToDateFunction("ConvertToDate"), new XQueryFunction("XQuery"), new XValueFunction("XValue"),
                new XExistFunction("XExist"), new XModifyFunction("XModify"),
                new JoinFunction("Join"), new InnerJoinFunction("InnerJoin"), new LeftJoinFunction("LeftJoin"),
                new RightJoinFunction("RightJoin"),
                new JoinMasterFunction("JoinMaster"), new InnerJoinMasterFunction("InnerJoinMaster"),
                new LeftJoinMasterFunction("LeftJoinMaster"), new RightJoinMasterFunction("RightJoinMaster"),
                new JoinWithOnFunction("JoinWithOn"), new InnerJoinWithOnFunction("InnerJoinWithOn"),
                new LeftJoinWithOnFunction("LeftJoinWithOn"), new RightJoinWithOnFunction("RightJoinWithOn"),
                new AliasJoinFunction("AliasJoin"), new InnerAliasJoinFunction("InnerAliasJoin"),
                new LeftAliasJoinFunction("LeftAliasJoin"), new RightAliasJoinFunction("RightAliasJoin"),
                new AliasJoinMasterFunction("AliasJoinMaster"), new InnerAliasJoinMasterFunction("InnerAliasJoinMaster"),
                new LeftAliasJoinMasterFunction("LeftAliasJoinMaster"), new RightAliasJoinMasterFunction("RightAliasJoinMaster"),
                new AliasJoinWithOnFunction("AliasJoinWithOn"), new InnerAliasJoinWithOnFunction("InnerAliasJoinWithOn"),
                new LeftAliasJoinWithOnFunction("LeftAliasJoinWithOn"), new RightAliasJoinWithOnFunction("RightAliasJoinWithOn"),
                new ExplicitJoinFunction("ExplicitJoin"), new InnerExplicitJoinFunction("InnerExplicitJoin"),
                new LeftExplicitJoinFunction("LeftExplicitJoin"), new RightExplicitJoinFunction("RightExplicitJoin"),
                new ExplicitJoinMasterFunction("ExplicitJoinMaster"), new InnerExplicitJoinMasterFunction("InnerExplicitJoinMaster"),
                new LeftExplicitJoinMasterFunction("LeftExplicitJoinMaster"), new RightExplicitJoinMasterFunction("RightExplicitJoinMaster"),
                new ExplicitAliasJoinFunction("ExplicitAliasJoin"), new InnerExplicitAliasJoinFunction("InnerExplicitAliasJoin"),
                new LeftExplicitAliasJoinFunction("LeftExplicitAliasJoin"), new RightExplicitAliasJoinFunction("RightExplicitAliasJoin"),
                new ExplicitAliasJoinMasterFunction("ExplicitAliasJoinMaster"),
                new InnerExplicitAliasJoinMasterFunction("InnerExplicitAliasJoinMaster"),
                new LeftExplicitAliasJoinMasterFunction("LeftExplicitAliasJoinMaster"),
                new RightExplicitAliasJoinMasterFunction("RightExplicitAliasJoinMaster"),
            })
            {
                AddResolver(resolver);
            }
        }

        /// <summary>
        /// Registers (or replaces) the resolver for its function name.
        /// </summary>
        public void AddResolver(ISqlFunctionResolver resolver)
        {
            _resolvers[resolver.Name] = resolver;
        }

        /// <summary>
        /// Resolves every meta function of the tree in place and returns the same tree; args is not
        /// read. An unknown function name throws MetaInformationException.
        /// </summary>
        public INode Transform(INode aStructure, object args)
        {
            var calls = aStructure.GetNodes(NodeIdent.LHSQLExpr);
            // GetNodes lists a call before the calls nested in its arguments, so walking backwards
            // resolves the inner ones first and the outer call reads their resolved text.
            for (var i = calls.Count - 1; i >= 0; i--)
            {
                Resolve(calls[i]);
            }
            return aStructure;
        }

        private void Resolve(INode call)
        {
            var function = new SqlFunction(call);
            ISqlFunctionResolver resolver;
            if (!_resolvers.TryGetValue(function.Name, out resolver))
                throw new MetaInformationException("Die Funktion '" + function.Name + "' ist unbekannt !!!");

            INode result = resolver.Eval(function);
            var parent = call.Parent;
            var index = parent.ChildNodes.IndexOf(call);
            parent.ChildNodes.RemoveAt(index);
            if (result == null)
                return;
            // A resolved FieldExpr inside a FieldExpr (or TblExpr inside a TblExpr) gives its children
            // to the parent, so the parent keeps the shape the parser gives a plain column or table.
            var replacement = result.Ident == parent.Ident ? new List<INode>(result.ChildNodes) : new List<INode> { result };
            foreach (var node in replacement)
            {
                node.Parent = parent;
                parent.ChildNodes.Insert(index++, node);
            }
        }
    }
}
