using CyroTix.DbLayer.Lib.Parser;

namespace CyroTix.DbLayer.Lib.Transformer.MetaInformationTransformer.Resolver
{
    /// <summary>
    ///  Zusammenfassende Beschreibung für IJoinConstraintResolver.
    /// </summary>
    public interface IJoinConstraintResolver
    {
        /// <summary>
        /// Löst eine komplexe Joinbedingung auf
        /// </summary>
        /// <param name="joinInfo">die aufzulösende komplexe Joinbedingung</param>
        /// <returns></returns>
        bool Resolve(ref IJoinInfo joinInfo);
        
    }
}
