using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using CyroTix.DBLayer.Traditional.Utils;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.BrickSDK1.Attr;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Api Brick functions for scripting sql statements.
    /// Die API-Brick-Funktionen für Skripting-SQL-Anweisungen
    /// </summary>
    [ZalroNor.Attr.APIModuleAttribute("SqlBricks", "Sql API")]
    public interface ISqlBricksScripting
    {
        /// <summary>
        /// Builds a sql statement by using logical AND.
        /// Erstellt einen SQL-Ausdruck mit logischem UND
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="and">SQL statements</param>
        /// <returns>A SqlString instance containing the compiled SQL Statment</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlAnd", Description = "Sql Brick for (X AND Y AND Z)", DescriptionDe = "Verknüpft mehrere SQL-Ausdrücke mit logisch UND.", ReturnDescription = "SqlString", ReturnDescriptionDe = "Verknüpfter SQL-Ausdruck.")]
        SqlString SqlAndNew(IAppContext env,
            [ArgInfo("and", "and", "SQL-Ausdrücke, die verknüpft werden sollen.")] params SqlString[] and);

        /// <summary>
        /// Builds a sql statement by using logical OR.
        /// Erstellt einen SQL-Ausdruck mit logischem ODER
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="or">SQL statements</param>
        /// <returns>A SqlString instance containing the compiled SQL Statment</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlOr", Description = "Sql Brick for (X OR Y OR Z)", DescriptionDe = "Verknüpft mehrere SQL-Ausdrücke mit logisch ODER.", ReturnDescription = "SqlString", ReturnDescriptionDe = "Verknüpfter SQL-Ausdruck.")]
        SqlString SqlOrNew(IAppContext env,
            [ArgInfo("or", "or", "")] params SqlString[] or);

        /// <summary>
        /// Allows powerful sql statements.
        /// Erlaubt mächtige SQL-Ausdrücke.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="sql">SQL statements</param>
        /// <returns>A SqlString instance containing the compiled SQL Statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "Sql", Description = "Sql Brick for custom sql", DescriptionDe = "Erstellt einen benutzerdefinierten SQL-Ausdruck.", ReturnDescription = "SqlString", ReturnDescriptionDe = "Benutzerdefinierter SQL-Ausdruck")]
        SqlString SqlNew(IAppContext env,
            [ArgInfo("sql", "sql", "SQL-Ausdruck")] SqlString sql);

        /// <summary>
        /// Builds an sql statement for checking a column for a set of values.
        /// Der gebaute SQL-Ausdruck dient der Überprüfung einer Spalte auf eine Gruppe von Werten.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="column">Column to check</param>
        /// <param name="sqlIn">Set of checked values</param>
        /// <returns>A SqlString instance containing the compiled SQL-IN Statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlIn", Description = "Sql Brick for x IN (y, z)", DescriptionDe = "Erstellt einen SQL-Ausdruck zum Prüfen einer Spalte gegen eine Aufzählung von diskreten Werten, nach dem Muster Spaltenname IN [Wert1, Wert2, Wert3 ...].", ReturnDescription = "SqlString", ReturnDescriptionDe = "SQL-IN Ausdruck")]
        SqlString SqlInNew(IAppContext env,
            [ArgInfo("column", "column", "Spalte, die gegen die Aufzählung verglichen werden soll.")] string column,
            [ArgInfo("in", "in", "Werte der Aufzählung zum Vergleichen.")] params SqlString[] sqlIn);

        /// <summary>
        /// Replaces a column name by IDs for using it within a SqlString instance to any sql engine.
        /// Wandelt Spaltennamen in IDs für die Verwendung innerhalb eines SqlString-Objekts im aktuellen DBMS um.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defNo">DefFileNo from desired database table</param>
        /// <param name="fId">Unique Id of the field</param>
        /// <param name="defaultValue">default value if table, field not set etc.</param>
        /// <returns>A SqlString instance containing the def file no and unique field id.</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlColumn", Description = "Sql Brick for #Column(defNo, fId)#", DescriptionDe = "Erstellt aus einer DefFileNo und einer FId die interne Spaltennotation in der Form: #Column(DefFileNo, FId)#.", ReturnDescription = "Internal column specification", ReturnDescriptionDe = "#Column(DefFileNo, FId)#")]
        SqlString SqlColumnNew(IAppContext env,
            [ArgInfo("defno", "DefFileNo", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo")] int defNo,
            [ArgInfo("fId", "unique Id of the field", "FId des Feldes", "VFMAPI_SelectFId")] int fId,
            [ArgInfo("defaultValue", "defaultValue", "Vorgabewert", IsOptional = true)] string defaultValue);

        /// <summary>
        /// Builds a SqlString instance with propper representation of a field entry
        /// Erstellt ein SqlString-Objekt mit der passenden Repräsentation des Felds.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value">Field entry</param>
        /// <returns>A SqlString instance containing the compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlValue", Description = "Sql Brick converting a value to its Db Format", DescriptionDe = "Wandelt einen Wert in das Datenbankformat um.", ReturnDescription = "Value in db format", ReturnDescriptionDe = "Wert im Datenbankformat")]
        SqlString SqlValueNew(IAppContext env,
            [ArgInfo("value", "value", "Wert zum Umwandeln in das entsprechende Datenbankformat", "LhStateTableApi_FieldValueItem2")] FieldValue value);

        /// <summary>
        /// Builds a SqlString instance containing a sql statement to check if two expressions are equal.
        /// Erstellt einen SQL-Ausdruck, um zu prüfen ob die beiden angegebenen Ausdrücke gleich sind.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value1">first expression</param>
        /// <param name="value2">second expression</param>
        /// <returns>A SqlString instance containing the compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlEquals", Description = "Sql Brick for comparing two values", DescriptionDe = "Erstellt einen SQL-Ausdruck  zum Prüfen der beiden angegebenen Ausdrücke auf Gleichheit.", ReturnDescription = "SQL statement", ReturnDescriptionDe = "Ausdruck 1 = Ausdruck 2")]
        SqlString SqlEqualsNew(IAppContext env,
            [ArgInfo("value1", "value1", "Ausdruck 1")] SqlString value1,
            [ArgInfo("value2", "value2", "Ausdruck 2")] SqlString value2);

        /// <summary>
        /// Builds a SqlString instance containing a sql statement to check if two expressions are unequal
        /// Erstellt einen SQL-Ausdruck, um zu prüfen ob die beiden angegebenen Ausdrücke ungleich sind.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value1">first expression</param>
        /// <param name="value2">second expression</param>
        /// <returns>A SqlString instance containing the compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlUnequals", Description = "Sql Brick for comparing two values", DescriptionDe = "Erstellt einen SQL-Ausdruck zum Prüfen der beiden angegebenen Ausdrücke auf Ungleichheit.", ReturnDescription = "SQL statement", ReturnDescriptionDe = "NOT (Ausdruck 1 = Ausdruck 2)")]
        SqlString SqlUnequalsNew(IAppContext env,
            [ArgInfo("value1", "value1", "Ausdruck 1")] SqlString value1,
            [ArgInfo("value2", "value2", "Ausdruck 2")] SqlString value2);

        /// <summary>
        /// Builds a SqlString instance containing a sql statement to not do something
        /// Erstellt einen SQL-Ausdruck der den Ausdruck negiert
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value">expression to not</param>
        /// <returns>A SqlString instance containing the compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlNot", Description = "Sql Brick for notting values", DescriptionDe = "Erstellt einen SQL-Ausdruck zum Negieren des angegebenen Ausdrucks.", ReturnDescription = "NOT value", ReturnDescriptionDe = "NOT (Ausdruck)")]
        SqlString SqlNotNew(IAppContext env,
            [ArgInfo("value", "value", "Ausdruck zum Negieren")] SqlString value);

        /// <summary>
        /// Builds a SqlString instance containing a sql statement to compare two values
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert größer als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="smaller">Expression 1</param>
        /// <param name="greater">Expression 2</param>
        /// <returns>A SqlString instance containing the compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlGreaterThan", Description = "Sql Brick for comparing two values as greater than", DescriptionDe = "Erstellt einen SQL-Ausdruck zum Prüfen, ob ein zweiter Ausdruck größer als ein erster Ausdruck ist.", ReturnDescription = "Expr. 2 > Expr. 1", ReturnDescriptionDe = "Ausdruck 2 > Ausdruck 1")]
        SqlString SqlGreaterThanNew(IAppContext env,
            [ArgInfo("Expression 1", "smaller", "Ausdruck 1")] SqlString smaller,
            [ArgInfo("Expression 2", "greater", "Ausdruck 2")] SqlString greater);

        /// <summary>
        /// Builds a SqlString instance containing a sql statement to compare two values
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert größer oder gleich als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="smaller">Expression 1</param>
        /// <param name="greater">Expression 2</param>
        /// <returns>A SqlString instance containing the compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlGreaterEqualThan", Description = "Sql Brick for comparing two values as greater than", DescriptionDe = "Erstellt einen SQL-Ausdruck zum Prüfen, ob ein zweiter Ausdruck größer oder gleich einem ersten Ausdruck ist.", ReturnDescription = "Expr. 2 >= Expr. 1", ReturnDescriptionDe = "Ausdruck 2 >= Ausdruck 1")]
        SqlString SqlGreaterEqualThanNew(IAppContext env,
            [ArgInfo("Expression 1", "smaller", "Ausdruck 1")] SqlString smaller,
            [ArgInfo("Expression 2", "greater", "Ausdruck 2")] SqlString greater);

        /// <summary>
        /// Builds a SqlString instance containing a sql statement to check if an expression is smaller than another
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert kleiner als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="greater">Expression 1</param>
        /// <param name="smaller">Expression 2</param>
        /// <returns>A SqlString instance compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlSmallerThan", Description = "Sql Brick for comparing two values as smaller than", DescriptionDe = "Erstellt einen SQL-Ausdruck zum Prüfen, ob ein zweiter Ausdruck kleiner als ein erster Ausdruck ist.", ReturnDescription = "Expr. 2 < Expr. 1", ReturnDescriptionDe = "Ausdruck 2 < Ausdruck 1")]
        SqlString SqlSmallerThanNew(IAppContext env,
            [ArgInfo("Expression 1", "greater", "Ausdruck 1")] SqlString greater,
            [ArgInfo("Expression 2", "smaller", "Ausdruck 2")] SqlString smaller);

        /// <summary>
        /// Builds a SqlString instance containing a sql statement to compare two values
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert kleiner oder gleich als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="greater">Expression 1</param>
        /// <param name="smaller">Expression 2</param>
        /// <returns>A SqlString instance containing the compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" })]
        [ApiFunction(DisplayName = "SqlSmallerEqualThan", Description = "Sql Brick for comparing two values as greater than", DescriptionDe = "Erstellt einen SQL-Ausdruck zum Prüfen, ob ein zweiter Ausdruck größer oder gleich einem ersten Ausdruck ist.", ReturnDescription = "Expr. 2 <= Expr. 1", ReturnDescriptionDe = "Ausdruck 2 <= Ausdruck 1")]
        SqlString SqlSmallerEqualThanNew(IAppContext env,
            [ArgInfo("Expression 1", "greater", "Ausdruck 1")] SqlString greater,
            [ArgInfo("Expression 2", "smaller", "Ausdruck 2")] SqlString smaller);

        /// <summary>
        /// Builds a sql statement by using logical AND.
        /// Erstellt einen SQL-Ausdruck mit logischem UND
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="and">SQL statements</param>
        /// <returns>The compiled SQL Statment</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlAndOld", Description = "Sql Brick for (X AND Y AND Z)")]
        string SqlAnd(IAppContext env,
            [ArgInfo("and", "and", "")] params string[] and);

        /// <summary>
        /// Builds a sql statement by using logical OR.
        /// Erstellt einen SQL-Ausdruck mit logischem ODER
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="or">SQL statements</param>
        /// <returns>The compiled SQL Statment</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlOrOld", Description = "Sql Brick for (X OR Y OR Z)")]
        string SqlOr(IAppContext env,
            [ArgInfo("or", "or", "")] params string[] or);

        /// <summary>
        /// Allows powerful sql statements.
        /// Erlaubt mächtige SQL-Ausdrücke.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="sql">SQL statements</param>
        /// <returns>The compiled SQL Statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlOld", Description = "Sql Brick for custom sql")]
        string Sql(IAppContext env,
            [ArgInfo("sql", "sql", "")] string sql);

        /// <summary>
        /// Builds an sql statement for checking a column for a set of values.
        /// Der gebaute SQL-Ausdruck dient der Überprüfung einer Spalte auf eine Gruppe von Werten.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="column">Column to check</param>
        /// <param name="sqlIn">Set of checked values</param>
        /// <returns>The compiled SQL-IN Statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlInOld", Description = "Sql Brick for x IN (y, z)")]
        string SqlIn(IAppContext env,
            [ArgInfo("column", "column", "")] string column,
            [ArgInfo("in", "in", "")] params string[] sqlIn);

        /// <summary>
        /// Replaces a column name by IDs for using it within a SqlString instance to any sql engine.
        /// Wandelt Spaltennamen in IDs für die Verwendung innerhalb eines SqlString-Objekts im aktuellen DBMS um.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defNo">DefFileNo from desired database table</param>
        /// <param name="fId">Unique Id of the field</param>
        /// <param name="defaultValue">default value if table, field not set etc.</param>
        /// <returns>A string instance containing the def file no and unique field id.</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlColumnOld", Description = "Sql Brick for #Column(defNo, fId)#")]
        string SqlColumn(IAppContext env,
            [ArgInfo("defno", "DefFileNo", "", "VFMAPI_SelectTblNo")] int defNo,
            [ArgInfo("fId", "unique Id of the field", "", "VFMAPI_SelectFId")] int fId,
            [ArgInfo("defaultValue", "defaultValue", "", IsOptional = true)] string defaultValue);

        /// <summary>
        /// Builds a string instance with propper representation of a field entry
        /// Erstellt ein Stringobjekt mit der passenden Repräsentation des Felds.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value">Field entry</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlValueOld", Description = "Sql Brick converting a value to its Db Format")]
        string SqlValue(IAppContext env,
            [ArgInfo("value", "value", "", "LhStateTableApi_FieldValueItem2")] FieldValue value);

        /// <summary>
        /// Builds a string instance containing a sql statement to check if two expressions are equal.
        /// Erstellt einen SQL-Ausdruck, um zu prüfen ob die beiden angegebenen Ausdrücke gleich sind.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value1">first expression</param>
        /// <param name="value2">second expression</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlEqualsOld", Description = "Sql Brick for comparing two values")]
        string SqlEquals(IAppContext env,
            [ArgInfo("value1", "value1", "")] string value1,
            [ArgInfo("value2", "value2", "")] string value2);

        /// <summary>
        /// Builds a string instance containing a sql statement to check if two expressions are unequal
        /// Erstellt einen SQL-Ausdruck, um zu prüfen ob die beiden angegebenen Ausdrücke ungleich sind.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value1">first expression</param>
        /// <param name="value2">second expression</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlUnequalsOld", Description = "Sql Brick for comparing two values")]
        string SqlUnequals(IAppContext env,
            [ArgInfo("value1", "value1", "")] string value1,
            [ArgInfo("value2", "value2", "")] string value2);

        /// <summary>
        /// Builds a string instance containing a sql statement to not do something
        /// Erstellt einen SQL-Ausdruck der den Ausdruck negiert
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="value">expression to not</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlNotOld", Description = "Sql Brick for notting values")]
        string SqlNot(IAppContext env,
            [ArgInfo("value", "value", "")] string value);

        /// <summary>
        /// Builds a string instance containing a sql statement to compare two values
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert größer als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="smaller">value 1</param>
        /// <param name="greater">value 2</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlGreaterThanOld", Description = "Sql Brick for comparing two values as greater than")]
        string SqlGreaterThan(IAppContext env,
            [ArgInfo("smaller", "smaller", "")] string smaller,
            [ArgInfo("greater", "greater", "")] string greater);

        /// <summary>
        /// Builds a string instance containing a sql statement to compare two values
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert größer oder gleich als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="smaller">value 1</param>
        /// <param name="greater">value 2</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlGreaterEqualThanOld", Description = "Sql Brick for comparing two values as greater than")]
        string SqlGreaterEqualThan(IAppContext env,
            [ArgInfo("smaller", "smaller", "")] string smaller,
            [ArgInfo("greater", "greater", "")] string greater);

        /// <summary>
        /// Builds a string instance containing a sql statement to check if an expression is smaller than another
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert kleiner als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="greater">value 1</param>
        /// <param name="smaller">value 2</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlGreaterThanOld", Description = "Sql Brick for comparing two values as smaller than")]
        string SqlSmallerThan(IAppContext env,
            [ArgInfo("greater", "greater", "")] string greater,
            [ArgInfo("smaller", "smaller", "")] string smaller);

        /// <summary>
        /// Builds a string instance containing a sql statement to compare two values
        /// Erstellt einen SQL-Ausdruck zum Überprüfen ob ein Wert kleiner oder gleich als ein anderer Wert ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="greater">value 1</param>
        /// <param name="smaller">value 2</param>
        /// <returns>The compiled sql statement</returns>
        [BrickDefinition(Scope = BrickScope.All, Side = WebExecutionSide.Server, Categories = new[] { "Basics.DataBase.Sql" }, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "SqlSmallerEqualThanOld", Description = "Sql Brick for comparing two values as greater than")]
        string SqlSmallerEqualThan(IAppContext env,
            [ArgInfo("greater", "greater", "")] string greater,
            [ArgInfo("smaller", "smaller", "")] string smaller);
    }
}
