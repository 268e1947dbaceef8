/*
 * Declares the contract for database maintenance on an installation. Most methods take an
 * installId naming the installation to act on; LogDbChanges is the one that does not. The members
 * fall into groups: schema checks and changes, raw SQL, value lookups, reading and writing the
 * definition tables, and single-purpose update routines. A DefDbWorld returned by ReadDefDbs is
 * the type that WriteDefDbs, WriteDefViews and the other definition writers take back. All members
 * except the last carry DataManagamentAdministratorPermission.
 */
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;
using CyroTix.Server.Network.Lib.Attributes.Permissions;
using CyroTix.Server.Network.Lib.AppEnvironment;
using CyroTix.Server.Network.Lib.Sessions;
using CyroTix.Server.VfmApi.Lib.Model;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using System;
using System.Collections.Generic;

namespace CyroTix.Server.VfmApi.Lib
{
    /// <summary>
    /// Each existence check here returns a bool, so a caller can test a column, index, table, view
    /// or key before creating or dropping it.
    /// </summary>
    public interface IUpdateApi
    {

        // Tables / Columns 

        [DataManagamentAdministratorPermission()]
        List<string> GetAllSystemTables();


        /// <summary>
        /// The result is a list of table names. GetAllTransTablesWithoutColumn takes the same two
        /// arguments.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        List<string> GetAllTransTablesWithColumn(string installId, string columnName);


        [DataManagamentAdministratorPermission()]
        List<string> GetAllTransTablesWithoutColumn(string installId, string columnName);


        [DataManagamentAdministratorPermission()]
        bool ColumnExists(string installId, string tablename, string columnname);


        [DataManagamentAdministratorPermission()]
        bool IndexExists(string installId, string tablename, string indexname);

        /// <summary>
        /// Only one column name is taken, so an index over several columns cannot be requested
        /// through this call.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        void CreateIndex(string installId, string tablename, string indexname, string colname);


        /// <summary>
        /// The key is found by name alone, with no table name given.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        bool ForeignKeyExists(string installId, string fkName);

        /// <summary>
        /// The type comes back as a string, and the maximum length comes back separately from
        /// GetColumnMaxLength.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        string GetColumnType(string installId, string tablename, string columnname);


        [DataManagamentAdministratorPermission()]
        int GetColumnMaxLength(string installId, string tablename, string columnname);


        [DataManagamentAdministratorPermission()]
        bool TableExists(string installId, string tablename);


        [DataManagamentAdministratorPermission()]
        bool ViewExists(string installId, string viewname);


        [DataManagamentAdministratorPermission()]
        void AppendColumn(string installId, string tableName, string columnName, string columnType);


        [DataManagamentAdministratorPermission()]
        void DropColumn(string installId, string tableName, string columnName);


        // SQL

        [DataManagamentAdministratorPermission()]
        void ExecuteSqlNoResult(string installId, string statement, bool transform = true, Dictionary<string, object> parameter = null);


        /// <summary>
        /// Takes only the installation, so it acts on the pool for that installation as a whole.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        void ClearConnectionPool(string installId);

        // List references


        [DataManagamentAdministratorPermission()]
        List<TableValue> GetValuesFromTable(string installId, string tablename, string colId, string colValue);


        /// <summary>
        /// tablePk names the key column, so each ColumnValue can be matched to its row.
        /// GetValuesFromColumns does the same for an array of columns.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        List<ColumnValue> GetValuesFromColumn(string installId, string tablename, string tablePk, string columnname);


        [DataManagamentAdministratorPermission()]
        bool IsTableEmpty(string installId, string tablename);


        [DataManagamentAdministratorPermission()]
        List<ColumnValues> GetValuesFromColumns(string installId, string tablename, string tablePk, string[] columnname);


        // UPDATES ABOUT DEFINITONS (---_Def Tables)

        [DataManagamentAdministratorPermission()]
        DefDbWorld ReadDefDbs(string installId);


        /// <summary>
        /// Problems come back as a DefProblemList rather than as an exception. saveChangedOnly and
        /// calcHash each apply to the whole world.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        DefProblemList WriteDefDbs(string installId, DefDbWorld defDbWorld, bool saveChangedOnly, bool calcHash);


        /// <summary>
        /// Unlike WriteDefDbs, this call takes two integer lists, saveDefViews and calcHashes, in
        /// place of single flags. It also needs the DefDbWorld next to the DefViewWorld.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        DefProblemList WriteDefViews(string installId, DefDbWorld defDbWorld, DefViewWorld viewWorld, List<int> saveDefViews, List<int> calcHashes); 


        /// <summary>
        /// Fields are named by table number and a list of field ids. fromDefViewsAlso extends the
        /// removal to the view definitions.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        DefProblemList DropDefDbFields(string installId, int tblNo, List<int> fIdList, bool fromDefViewsAlso, bool calcHash);


        // Versch


        [DataManagamentAdministratorPermission()]
        void SetDbSnapShotIsolationOn(string installId);


        /// <summary>
        /// Takes the same arguments and defaults as ExecuteSqlNoResult, with transform true and
        /// parameter null, but returns the rows as a DataSetRecordSet.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        DataSetRecordSet ExecuteSql(string installId, string statement, bool transform = true, Dictionary<string, object> parameter = null);


        [DataManagamentAdministratorPermission()]
        bool PrimaryKeyExists(string installId, string tablename);


        /// <summary>
        /// No key name is passed, because the table is enough to name its primary key.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        void DropPrimaryKey(string installId, string tablename);


        [DataManagamentAdministratorPermission()]
        void LogDbChanges(string sqlCommand, string source);


        [DataManagamentAdministratorPermission()]
        void UpdatePrintFormularsForMultiLang(string installId);


        /// <summary>
        /// Updates a single formular by its Guid; UpdatePrintFormularsForMultiLang takes only the
        /// installation.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        void UpdatePrintFormularForMultiLang(string installId, Guid id, MultiLangString name, string templateType, string subdirectory, string content, string printerFileContent);


        [DataManagamentAdministratorPermission()]
        void UpdatePrintTemplatesInPrintFormular(string installId, string name, Guid guid);


        [DataManagamentAdministratorPermission()]
        string UpdateImportRuleFolderStructureAndScopes(string installId);

        [DataManagamentAdministratorPermission()]
        void UpdateResources(string installId);

        [DataManagamentAdministratorPermission()]
        void AddTimeStempFieldToUTransLink(string intallId);

        [DataManagamentAdministratorPermission()]
        void AddFavoriteFieldToCombiSelection(string intallId);

        [DataManagamentAdministratorPermission()]
        void UpdateSelectionFieldTableAddFieldMonitorlistInvisible(string installId);

        [DataManagamentAdministratorPermission()]
        void UpdateOutputTypePrintListSettings(string installId);

        /// <summary>
        /// whereClause selects the rows, and parameters supplies named values for it.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        void UpdateImportErrorTypeNoImport(string intallId, string whereClause, Dictionary<string, object> parameters);

        [DataManagamentAdministratorPermission()]
        void SystemUserRightsUpdate(string installId);

        /// <summary>
        /// The guid is passed as a string here, whereas UpdatePrintFormularForMultiLang takes a
        /// Guid.
        /// </summary>
        [DataManagamentAdministratorPermission()]
        void SetGlobalRightForEMailWithPdf(string installId, string guid);

        [DataManagamentAdministratorPermission()]
        void SetGlobalRightForCustomPages(string installId, string guid);

        // In Version 107.1 wurde die Art und Weise, wie im Anschluss an eine Produktion neue U-TA-Verknüpfungen angelegt
        // werden, umgestellt. Es wurde in der T-AL ein Verweis auf die anzulegenden Verknüpfungen angelegt. Um bei einem
        // Kundenupdate die korrekte Anlage der U-TA-Verknüpfungen zu gewährleisten, ist dieses Programm zu starten und in der Version
        // 108.0 der Verweis in den am Verkaufskassenstapel hängenden T-ALs einzutragen.
        void UpdateUTransLinkStep127(string installId);
    }
}
