using System.Collections.Generic;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Enum;
using CyroTix.DefLib.Core.View.Ribbon;

namespace CyroTix.Server.CoreApi.Lib
{
    /// <summary>
    /// Exclusive Api for Admins.
    /// </summary>
    public interface IDefReaderApi
    {
        /// <summary>
        /// Returns all database defined in the system
        /// </summary>      
        List<DefDb> ReadDefDbs(string installId);

        /// <summary>
        /// Returns all CyroTix views
        /// </summary>
        /// <param name="defViewViewWorldDefViewWorldName">The requested view world.</param>
        /// <param name="viewsToGet">The types of CyroTix views.</param>
        List<DefView> ReadDefViews(string installId, string defViewViewWorldDefViewWorldName, ViewType viewsToGet = ViewType.View_And_MobileView);

        /// <summary>
        /// Returns the ribbon for a defined view
        /// </summary>
        /// <param name="defViewViewWorldName">The specified view world.</param>
        /// <returns>The corresponding ribbon</returns>        
        Ribbon ReadViewRibbon(string installId, string defViewViewWorldName);

        /// <summary>
        /// Returns the filtered ribbon for a defined view
        /// </summary>
        /// <param name="defViewViewWorldName">The specified view world.</param>
        /// <returns>The corresponding ribbon</returns>        
        Ribbon ReadViewRibbonFiltered(string installId, string defViewViewWorldName);

        /// <summary>
        /// Returns the guid stored in the defxhash or the defdbhash file, if it exists, otherwise it returns an empty string
        /// </summary>        
        string ReadDefGuid(string installId, bool isDefDb);

        /// <summary>
        /// Deletes the guid for the specified installId from the file defxhash or defdbhash according to the isDefDb flag
        /// </summary>        
        void DeleteDefGuid(string installId, bool isDefDb);

        /// <summary>
        /// Deletes the defdb guid and the defx guid for the specified installId
        /// </summary>       
        void DeleteDefGuids(string installId);

        /// <summary>
        /// Writes the new guid in the defx or defdb file and return the old one if it exists, emtpy string otherwise
        /// </summary>        
        string WriteDefGuid(string installId, System.Guid guid, bool isDefDb);
    }
}
