/*
 * Resolves a LastID meta function with exactly one argument into the scope-identity statement node
 * that Structure builds from that argument. Any other argument count throws
 * MetaInformationException.
 */
using CyroTix.DbLayer.Lib.Parser;
using CyroTix.DbLayer.Lib.Parser.Structure;
using CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.ResolveFunctions
{
    public class LastIdFunction : SqlFunctionResolver, IFieldExprResolver
    {
        public LastIdFunction(string name)
          : base(name)
        {
        }

        public override Node Eval(SqlFunction metaInformationFunction)
        {
            if (metaInformationFunction.ArgumentsCount != 1)
                throw new MetaInformationException("Die LastID-Funktion muss genau 1 Argumment haben");
            return Structure.CreateScopeIdentityStmtNode(metaInformationFunction[0]);
        }
    }
}
