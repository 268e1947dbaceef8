using CyroTix.DbLayer.Lib.Parser.Structure;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    /// <summary>
    ///  Zusammenfassende Beschreibung für ISqlFunctionResolver.
    /// </summary>
    public interface ISqlFunctionResolver
    {
        /// <summary>
        /// Funktionsname (Kennung) der zu evaluierenden Funktion
        /// </summary>
        string Name { get; }

        /// <summary>
        /// wertet die Funktion aus (nachdem die Argumente entsprechend ausgewertet worden sind.
        /// </summary>
        /// <param name="lhSqlFunction"></param>
        /// <returns></returns>
        Node Eval(SqlFunction lhSqlFunction);

    }
}
