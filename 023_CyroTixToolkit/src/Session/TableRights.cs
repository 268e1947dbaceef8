using System;

using CyroTix.MultiLang;

namespace CyroTix.Toolkit.Session
{
    /// <summary>
    /// Represents rights in tables.
    /// </summary>
    [Flags]
    public enum TableRights
    {
        /// <summary>
        /// No rights.
        /// </summary>
        [Lang("1302#keins")]
        None = 0x0000000,
        /// <summary>
        /// Right to view records in the table.
        /// </summary>
        [Lang("1401#ansehen")]
        View = 0x0000001,
        /// <summary>
        /// Right to add records to the table.
        /// </summary>
        [Lang("1402#eingeben")]
        Insert = 0x0000002,
        /// <summary>
        /// Rights to edit records in the table.
        /// </summary>
        [Lang("1403#aendern")]
        Update = 0x0000004,
        /// <summary>
        /// Rights to delete records from the table.
        /// </summary>
        [Lang("1404#loeschen")]
        Delete = 0x0000008,
        /// <summary>
        /// Right to select records from the table (e.g. for selections).
        /// </summary>
        [Lang("1405#selektieren")]
        Select = 0x0000010,
        /// <summary>
        /// Right to print records to printer.
        /// </summary>
        [Lang("1406#drucken")]
        Print = 0x0000020,
        /// <summary>
        /// Right to use the form editor to create custom forms to print records.
        /// </summary>
        [Lang("1407#Formulargenerator")]
        Formular = 0x0000040,
        /// <summary>
        /// Right to view catalogs of the table.
        /// </summary>
        [Lang("1408#Katalogfenster")]
        Catalog = 0x0000080,
        /// <summary>
        /// Right to download files from the document management system assigned to the records of the current table.
        /// </summary>
        [Lang("1409#Dokument ansehen")]
        DmsView = 0x00000100,
        /// <summary>
        /// Right to add documents by checking-in these to the document management system and assigning them to the respective records of the current table.
        /// </summary>
        [Lang("1410#Dokument hinzufügen")]
        DmsAdd = 0x00000200,
        /// <summary>
        /// Right to revise documents checked-in to the document management system and assigned to the records of the current table.
        /// </summary>
        [Lang("1411#Dokument ändern")]
        DmsUpdate = 0x00000400,
        /// <summary>
        /// Right to delete assigned documents from the document management system.
        /// </summary>
        [Lang("1412#Dokument löschen")]
        DmsDelete = 0x00000800,
        /// <summary>
        /// Right on the effective views: the parents of a movement are taken from the selection
        /// views of the loaded view world instead of the table world.
        /// </summary>
        RIGHT_EFFVIEWS = 0x00001000,
    }
}
