/*
 * Numbers tables and marks each with its kind (OppObject, OppTrans, OppUTrans or OppCatalog) and
 * an OppAttributes pair of display names.
 */
using CyroTix.Framework.Attributes; // OppObject..

namespace CyroTix.DefLib.Core.Enum
{
    public enum NewTables
    {
        [OppObject]
        [OppAttributes("Projektgruppen", "PG")]
        CadProjectGroup = 603,

        /// <summary>
        /// No explicit value, so CadDrawing follows CadProjectGroup and is 604; the next member is
        /// set to 605 explicitly.
        /// </summary>
        [OppObject]
        [OppAttributes("Zeichnung", "Drawing")]
        CadDrawing,

        [OppTrans]
        [OppAttributes("Zeichnungsprojektgruppen", "PGDrawings")]
        CadProjectGroupDSTransDrawing = 605,

        [OppTrans]
        [OppAttributes("Projektgruppenlayer", "project group layers")]
        CadProjectGroupTransLayer = 606,

        [OppTrans]
        [OppAttributes("Zeichnungslayer", "Drawing Layers")]
        CadDrawingTransLayer = 607,

        /// <summary>
        /// The only table marked OppUTrans.
        /// </summary>
        [OppUTrans]
        [OppAttributes("Zeichnungslayer an PGLayer", "Drawing Layers to Projectgroup layer")]
        CadPGLayerUTransDrawingLayer = 608,

        [OppTrans]
        [OppAttributes("Zeichnungsprojektgruppen", "PGDrawings")]
        CadProjectGroupOSTransDrawing = 609,

        /// <summary>
        /// From here the numbers drop back to low values, each set explicitly, so declaration order
        /// says nothing about the numbers.
        /// </summary>
        [OppCatalog]       
        [OppAttributes("Adressenkatalog", "Address catalog")]
        CatAddress = 27, // Adressenkatalog

        [OppCatalog]
        [OppAttributes("Lagerkatalog", "Storage catalog")]
        CatStorage = 53,

        [OppTrans]
        [OppAttributes("Kontakte", "Contact")]
        TransContacts = 15, // Kontaktbewegung

        [OppTrans]
        [OppAttributes("Anschriften", "PostalAdress Trans")]
        TransPostalAdress = 467,

        [OppTrans]
        [OppAttributes("Beauftragungen", "Delegations")]
        TransDelegations = 445,

        [OppTrans]
        [OppAttributes("Arbeitschritt Tätigkeit", "Work step activity")]
        TransTodoActivity = 10005, // Arbeitschritt tätigkeit

        /// <summary>
        /// TransIncident has OppAttributes but none of the four kind attributes.
        /// </summary>
        [OppAttributes("Ereignis", "Event")]
        TransIncident = 5,

        /// <summary>
        /// 126 matches NamedTables.ObjStaff.
        /// </summary>
        [OppCatalog]
        [OppAttributes("Personalobjekt", "Staff object")]
        ObjStaff = 126 // Personalobjekt
    }
}
