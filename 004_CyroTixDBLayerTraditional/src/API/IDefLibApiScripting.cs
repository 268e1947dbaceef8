using System;
using System.Collections.Generic;
using ZalroNor;
using ZalroNor.APIDefinition.Attribute;
using ZalroNor.Context;
using ZalroNor.PrimitiveArgInfo;
using CyroTix.BrickSDK1.Attr;
using CyroTix.DefLib.Access.Db;
using CyroTix.Toolkit.Consts;

namespace CyroTix.DBLayer.Traditional.API
{
    /// <summary>
    /// Interface for DefLib Api functions
    /// </summary>
    [ZalroNor.Attr.APIModule("DefLibApi", "DefLib API")]
    public interface IDefLibApiScripting
    {
        /// <summary>
        /// Check if the DefFileNo addresses a global object or catalog
        /// </summary>
        /// <param name="env"> The current context.</param>
        /// <param name="defno"> DefFileNo to check</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsObjCatGlobal", Description = "Returns true if the DefFileNo addresses a global object or catalog", DescriptionDe = "Prüft, ob die angegebene DefFileNo ein globales Objekt oder ein globaler Katalog ist.", ReturnDescription = "True if defno is global catalog or object", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo ein globales Objekt oder ein globaler Katalog ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsObjCatGlobal(
            IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo zum Prüfen", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Check whether the DefFileNo is multilingual
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsMultiLangTable", Description = "Returns true if the DefFileNo is multilingual", DescriptionDe = "Prüft, ob die angegebene DefFileNo mehrsprachig ist.", ReturnDescription = "True if defno is multilingual", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo mehrsprachig ist.")]
        bool IsMultiLang
        (IAppContext env,[ArgInfo("defno", "DefFileNo to check", "Tabellennummer die geprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Check whether the field is multilingual
        /// </summary>
        [ApiFunction(DisplayName = "IsMultiLangField", Description = "Returns true if the given field is multilingual", DescriptionDe = "Prüft, ob das angegebene Feld mehrsprachig ist.", ReturnDescription = "True if field is multilingual", ReturnDescriptionDe = "True, wenn das angegebene Feld mehrsprachig ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsMultiLangField(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo", "Tabellennummer", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno,
            [ArgInfo("fid", "fId to check", "FId die geprüft werden soll.", "VFMAPI_SelectFId")] int fId);

        /// <summary>
        /// Returns the language field id for the given fid
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "FIdLang", Description = "Returns lang fId for the given fId", DescriptionDe = "Gibt die Sprach-fId der angegebenen fId zurück.", ReturnDescription = "Lang fId", ReturnDescriptionDe = "Sprach-fId")]
        int FIdLang(
            IAppContext env, 
            [ArgInfo("defno", "DefFileNo", "Tabellennummer", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, 
            [ArgInfo("fid", "fId", "FId", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        /// <summary>
        /// Returns the currency-specific fId for the given fId, the currency counterpart of
        /// FIdLang, which takes a locale string where this method takes a currency index. The defno
        /// parameter is optional; when it is left out, it is taken from the rule context entry
        /// RuleArgNames.DefDbNo, with -1 as the fallback when the context has none. The currency
        /// parameter is a nullable currency index rather than a currency code. Its editor
        /// suggestion is the current user's currency, and the index is of the same kind that
        /// GetIndexFromCurrencyCode returns and that GetCurrencies lists. Keep the parameter order
        /// of defno, fid and currency, and keep the ArgInfo names as they are, because scripts and
        /// visual bricks bind to these names.
        /// </summary>
        [ApiFunction(DisplayName = "FIdCurrency", Description = "Returns currency fId for the given fId", DescriptionDe = "Gibt die Währungs-fId der angegebenen fId zurück.", ReturnDescription = "Currency fId", ReturnDescriptionDe = "Währungs-fId")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int FIdCurrency(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo", "Tabellennummer", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno,
            [ArgInfo("fid", "fId", "FId", "VFMAPI_SelectFId")] int fId,
            [ArgInfo("currency", "currency index", "Währungsindex", "LhStateTableApi_CurrentUserCurrency", IsOptional = true)]int? currency);

        /// <summary>
        /// Returns the currency reference field fid for the DefFileNo
        /// </summary>
        [ApiFunction(DisplayName = "FIdCurrencyReference", Description = "Returns fid of the reference currency field for the given defNo", DescriptionDe = "Gibt die fId des Währungsreferenzfelds für die angegebene Tabelle zurück.", ReturnDescription = "Currency reference fId", ReturnDescriptionDe = "Währungsreferenz-fId")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int FIdCurrencyReference(IAppContext env, [ArgInfo("defno", "DefFileNo", "Tabellennummer", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// Returns all DefNo's which build a specific hierarchy by string: 'Obj' &lt; 'Cat' &lt; 'VFBO.Excel...'
        /// </summary>
        /// <param name="env"></param>
        /// <param name="hiera">e.g. 'Obj' &lt; 'Cat' &lt; 'VFBO.Excel...'</param>
        /// <param name="sortparentstochildren">Parent to Child objects</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetDefNosForHierachyOld", Description = "Lists all DefNos, that form the object hierachy with the name name", DescriptionDe = "Listet alle DefNos auf, die eine Objekt-Hierarchie mit Namen name bilden", ReturnDescription = "The list of DefNos, sorted in order of hierarchy, ascending or descending", ReturnDescriptionDe = "Die Liste der DefNos, in der Reihenfolge wie in der Hierarchie definiert, ab- oder aufsteigend")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting, IsVisibleInCategoryTree = false)]
        IList<int> GetDefNosForHierachy(IAppContext env, [ArgInfo("hierarchy", "name of hierachy", "Name der Hierarchie")] string hiera, [ArgInfo("sortparenttochild", "Sort from parents to children?", "Sortierung von Eltern- zu Kindobjekten?", IsOptional = true)] [DefaultContextSource(typeof(bool), false)] bool sortparentstochildren);

        /// <summary>
        /// Returns all DefNo's which build a specific hierarchy by string: 'Obj' &lt; 'Cat' &lt; 'VFBO.Excel...'
        /// </summary>
        /// <param name="env"></param>
        /// <param name="hiera">e.g. 'Obj' &lt; 'Cat' &lt; 'VFBO.Excel...'</param>
        /// <param name="sortparentstochildren">Parent to Child objects</param>
        /// <param name="defno">DefFileNo</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetDefNosForHierachy", Description = "Lists all DefNos, that form the object hierachy with the name name", DescriptionDe = "Listet alle DefNos auf, die eine Objekt-Hierarchie mit Namen name bilden", ReturnDescription = "The list of DefNos, sorted in order of hierarchy, ascending or descending", ReturnDescriptionDe = "Die Liste der DefNos, in der Reihenfolge wie in der Hierarchie definiert, ab- oder aufsteigend")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        IList<int> GetDefNosForHierachy2(
            IAppContext env, 
            [ArgInfo("hierarchy", "name of hierachy", "Name der Hierarchie")] string hiera, 
            [ArgInfo("sortparenttochild", "Sort from parents to children?", "Sortierung von Eltern- zu Kindobjekten?", IsOptional = true)] [DefaultContextSource(typeof(bool), false)] bool sortparentstochildren,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo zum Prüfen", "VFMAPI_SelectTblNo", IsOptional = true)] int? defno);

        /// <summary>
        /// Returns all FId's which build a specific hierarchy by string: 'Obj' &lt; 'Cat' &lt; 'VFBO.Excel...' for a defno
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno"></param>
        /// <param name="hiera">e.g. 'Obj' &lt; 'Cat' &lt; 'VFBO.Excel...'</param>
        /// <param name="sortparentstochildren">Parent to Child objects</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetFidsForHierachy", Description = "Lists all Fids, that form the object hierachy with the name name for a defno", DescriptionDe = "Listet alle Fids auf, die eine Objekt-Hierarchie mit Namen name für eine Tabelle bilden", ReturnDescription = "The list of Fids, sorted in order of hierarchy, ascending or descending", ReturnDescriptionDe = "Die Liste der Fids, in der Reihenfolge wie in der Hierarchie definiert, ab- oder aufsteigend")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        IList<int> GetFidsForHierachy(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo zum Prüfen", "VFMAPI_SelectTblNo")] int defno, [ArgInfo("hierarchy", "name of hierachy", "Name der Hierarchie")]string hiera, [ArgInfo("sortparenttochild", "Sort from parents to children?", "Sortierung von Eltern- zu Kindobjekten?", IsOptional=true)]  [DefaultContextSource(typeof(bool), false)]bool sortparentstochildren);

        /// <summary>
        /// Check for 'Cat'
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsCat", Description = "Returns true if the DefFileNo is of type Catalog", DescriptionDe = "Prüft, ob die angegebene DefFileNo ein Katalog ist.", ReturnDescription = "True if defno is catalog", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo ein Katalog ist.")]
        bool IsCatalog(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo zum Prüfen", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Check for 'Trans' and VFDBTransDouble
        /// </summary>
        /// <returns><b>true</b> if this is a doublesided Transaction</returns>
        [ApiFunction(DisplayName = "IsDoubleSidedTrans", Description = "Returns <b>true</b> if the DefFileNo is of type 'Trans' and its defined as doubled sided", DescriptionDe = "Prüft, ob die angegebene DefFileNo eine Spiegelbewegung ist.", ReturnDescription = "True if defno is double sided trans", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo eine Spiegelbewegung ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsDoubleSidedTrans(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo zum Prüfen", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)]int defno);

        /// <summary>
        /// Returns the DefNo for the other side of a double sided transaction
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DefNo of main Transaction</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "OtherSideObjCatDefNo", Description = "Returns the object or catalog defno of the other side of an double sided trans", DescriptionDe = "Ergibt die DefFileNo des Objekts oder des Katalogs, der jeweils anderen Bewegung einer angegebenen Spiegelbewegeung.", ReturnDescription = "DefFileNo of assicioated object or catalog", ReturnDescriptionDe = "DefFileNo des Objekts oder des Katalogs, der jeweils anderen Bewegung einer angegebenen Spiegelbewgeung.")]
        int OtherSideObjCatDefNo(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo einer Bewegung, die Teil einer Spiegelbewegung ist, zu der die ObjCat-DefFileNo der anderen Bewegung gesucht werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), 0)]int defno);

        /// <summary>
        /// Returns the Datenbank Tabelle (Obj, Cat or Trans) for the other side for double sided transaction
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DefNo of the DB Transaction</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "OtherSideTransDefNo", Description = "Returns the defno of the other side of an double sided trans", DescriptionDe = "Ergibt die DefFileNo der gespiegelten Bewegung zur angegebenen Bewegung, sofern diese Teil einer Spiegelbewegung ist.", ReturnDescription = "DefFileNo of mirrored trans.", ReturnDescriptionDe = "DefFileNo der gespiegelten Bewegung")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int OtherSideTransDefNo(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Bewegung", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), 0)]int defno);
        
        /// <summary>
        /// Returns the Datenbank Tabelle (Obj or Cat) for the double sided trans main side
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DefNo of Transaction</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "MainSideDefNo", Description = "Returns the defno of the main side of an double sided trans", DescriptionDe = "Ergibt die DefFileNo der Hauptbewegung einer Spiegelbewegung.", ReturnDescription = "DefFileNo of main trans to mirrored trans", ReturnDescriptionDe = "DefFileNo der Hauptbewegung einer Spiegelbewegung.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int MainSideCatDefNo(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo einer gespiegelten ", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// Check for 'Obj'
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsObj", Description = "Returns true if the DefFileNo is of type 'Object'", DescriptionDe = "Prüft, ob die angegebene DefFileNo ein Objekt ist.", ReturnDescription = "True if DefFileNo is an object", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo ein Objekt ist.")]
        bool IsObject(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo die überprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Check for 'is ressource object'
        /// </summary>
        [ApiFunction(DisplayName = "IsRessourceObjOld", Description = "Returns true if the DefFileNo is of type 'Object'", DescriptionDe = "Prüft, ob die angegebene DefFileNo ein Resourcen-Objekt ist.", ReturnDescription = "True, if object is of type resource", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo ein Resourcen-Objekt ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        bool IsRessourceObject(
            IAppContext env, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo die überprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// Check for 'Trans'
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsTrans", Description = "Returns true if the DefFileNo is of type 'Trans'", DescriptionDe = "Prüft, ob die angegebene DefFileNo eine Bewegung ist.", ReturnDescription = "True, if object is of type trans", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo eine Bewegung ist.")]
        bool IsTrans(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo die überprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Check for 'UTrans'
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsUTrans", Description = "Returns true if DefFileNo is of type 'UTrans'", DescriptionDe = "Prüft, ob die angegebene DefFileNo eine Unterbewegung ist.", ReturnDescription = "True, if object is of type Utrans", ReturnDescriptionDe = "True, wenn die angegebene DefFileNo eine Unterbewegung ist.")]
        bool IsUTrans(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo die überprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Gives a list of defnos for all available utrans for one 'Trans'.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "AllUTransDefFileNo", Description = "Returns all UTrans DefFileNo", DescriptionDe = "Erstellt eine Liste der Unterbewegungen der angegeben Bewegung.", ReturnDescription = "List of DefFileNos", ReturnDescriptionDe = "Liste der Unterbewegungen zur angegebenen Bewegung")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<int> UTranses(
            IAppContext env, 
            [ArgInfo("defno", "DefFileNo of trans to retrieve UTrans DefFileNos for", "DefFileNo der Bewegung zu der die Unterbewegungen gelistet werden sollen", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Returns a list of table numbers of all possible OTrans of a Trans
        /// </summary>
        /// <returns>List of table numbors (OTrans, Child, Parent(Object or Catalog))</returns>
        [ApiFunction(DisplayName = "GetOTransTableNumbers", Description = "Returns Tablenumbers of all possible OTrans of a trans", DescriptionDe = "Erstellt eine Liste der Oberbewegungen, zu einer Kindbewegung und einem zugehörigen Elternobjekt oder Elternkatalog.", ReturnDescription = "List of DefNos", ReturnDescriptionDe = "Liste der Oberbewegungen, zu einer Kindbewegung und einem zugehörigen Elternobjekt oder Elternkatalog.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<int> GetOTransTableNumbers(
            IAppContext env, 
            [ArgInfo("defno", "DefFileNo of trans", "DefFileNo der Kindbewegung", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int transDbTableNo, 
            [ArgInfo("DefDBChildParent", "DefFileNo of trans-child-parent", "DefFileNo des Elternobjekts", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(typeof(int), -1)] int transDbTableChildParentTableNo);

        /// <summary>
        /// Returns a list of all available Trans-Tables (including UTrans) 
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DefFileNo of Trans</param>
        /// <returns>List of table numbers</returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "AvailableTransDefFileForObjCat", Description = "Returns all Trans DefFileNo", DescriptionDe = "Erstellt eine Liste der Bewegungen, zu einem Objekt oder Katalog.", ReturnDescription = "List of trans", ReturnDescriptionDe = "Liste der Bewegungen, zu einem Objekt oder Katalog.")]
        IList<int> AllTransDefFileNo(IAppContext env, [ArgInfo("defno", "DefFileNo of object or catalog to retrieve Trans DefFileNos for", "DefFileNo des Objekts oder Katalogs", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// return the table name by the dtabase table number
        /// for given Deffileno
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "DefFileNoName", Description = "Returns the name of the 'Obj', 'Cat', 'Trans', etc. by DefFileNo", DescriptionDe = "Ergibt den Namen der Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "Name of DefFileNo", ReturnDescriptionDe = "Name der Tabelle mit der angegebenen DefFileNo.")]
        string TblName(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// return the plural table name by the dtabase table number
        /// for given Deffileno
        /// </summary>
        [ApiFunction(DisplayName = "DefFileNoNamePlural", Description = "Returns the plural name of the 'Obj', 'Cat', 'Trans', etc. by DefFileNo", DescriptionDe = "Ergibt den Plural-Namen der Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "Plural name of DefFileNo", ReturnDescriptionDe = "Plural-Name der Tabelle mit der angegebenen DefFileNo.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string TblPlural(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// return the singular table name by the database table number
        /// for given Deffileno
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "DefFileNoNameSingular", Description = "Returns the singular name of the 'Obj', 'Cat', 'Trans', etc. by DefFileNo", DescriptionDe = "Ergibt den Singular-Namen der Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "Singular name of DefFileNo", ReturnDescriptionDe = "Singular-Name der Tabelle mit der angegebenen DefFileNo.")]
        string TblSingular(
            IAppContext env,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// returns for a given defNo a list with its fields
        /// </summary>
        [ApiFunction(DisplayName = "GetAllDefFields", Description = "Returns all DefField by DefFileNo", DescriptionDe = "Ergibt eine Liste aller DefFields der Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "List of DefFields of DefFileNo", ReturnDescriptionDe = "Liste aller DefFields der Tabelle mit der angegebenen DefFileNo.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<DefField> Fields(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns for a given defNo a list with its FIds
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "GetAllFIds", Description = "Returns all FIds by DefFileNo", DescriptionDe = "Ergibt eine Liste aller FIds der Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "List of FIds of DefFileNo", ReturnDescriptionDe = "Liste aller FIds der Tabelle mit der angegebenen DefFileNo.")]
        IList<int> GetAllFIds(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns for a given defNo a list with its fields by filtering name name
        /// </summary>
        [ApiFunction(DisplayName = "GetAllDefFieldsFromNamedTag", Description = "Returns all DefField by DefFileNo that have a tag with a certain name", DescriptionDe = "Ergibt eine Liste aller DefFields der Tabelle mit der angegebenen DefFileNo, die das angegebene Tag besitzen.", ReturnDescription = "List of all DefFields with named tag", ReturnDescriptionDe = "Liste aller DefFields mit dem angegebenen Tag.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<DefField> FieldsWithNamedTag(IAppContext env, [ArgInfo("tagname", "Tag name to filter", "Tag Name")] string tagname, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// returns for a given defNo a list with its fields' fids filtered by tag name name
        /// </summary>
        [ApiFunction(DisplayName = "GetAllFIdsFromNamedTag", Description = "Returns all FIds by DefFileNo that have a tag with a certain name", DescriptionDe = "Ergibt eine Liste aller FIds der Tabelle mit der angegebenen DefFileNo, die das angegebene Tag besitzen.", ReturnDescription = "List of all FIds with named tag", ReturnDescriptionDe = "Liste aller FIds mit dem angegebenen Tag.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<int> FIdsWithNamedTag(IAppContext env, [ArgInfo("tagname", "Tag name to filter", "Tag Name")] string tagname, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the first fid, that on a object has the tag with the name name and the value value
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "GetFIdFromTagNameAndValue", Description = "Returns FId of first field which has a tag with a certain tag name and value", DescriptionDe = "Ergibt die erste FId der Tabelle mit der angegebenen DefFileNo, die das angegebene Tag mit dem angegebenen Wert besitzt.", ReturnDescription = "First FIds with named tag and value", ReturnDescriptionDe = "Erste FId mit dem angegebenen Tag und dem angegebenen Wert.")]
        int FIdWithTagNameAndValue(IAppContext env, [ArgInfo("tagname", "Tag name to find", "Tag Name")] string tagname, [ArgInfo("value", "Value to find", "Tag Wert")] string tagvalue, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns for a given defNo the first field that has the named tag
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "GetFirstDefFieldFromNamedTag", Description = "Returns first DefField by DefFileNo that have a tag with a certain name", DescriptionDe = "Ergibt das erste DefField der Tabelle mit der angegebenen DefFileNo, das das angegebene Tag besitzt.", ReturnDescription = "First DefField with named tag", ReturnDescriptionDe = "Erstes DefField mit dem angegebenen Tag.")]
        DefField FirstFieldsWithNamedTag(IAppContext env, [ArgInfo("tagname", "Tag name to filter", "Tag name")] string tagname, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns for a given defNo the field that has the tag name name
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "GetDefFieldFromTagNameAndValue", Description = "Returns DefField which has a tag with a certain tag name and value", DescriptionDe = "Ergibt das erste DefField der Tabelle mit der angegebenen DefFileNo, das das angegebene Tag mit dem angegebenen Wert besitzt.", ReturnDescription = "First DefField with named tag and value", ReturnDescriptionDe = "Erstes DefField mit den angegebenen Tag und Wert.")]
        DefField DefFieldWithTagNameAndValue(IAppContext env, [ArgInfo("tagname", "Tag name to find", "")] string tagname, [ArgInfo("value", "Value to find", "")] string tagvalue, [ArgInfo("defno", "DefFileNo to check", "", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the fid for a given defNo of thefirst field that has the tag wiht the tag name name
        /// </summary>
        [ApiFunction(DisplayName = "GetFirstFIdFromNamedTag", Description = "Returns first Fid of field by DefFileNo that has a tag with a certain name", DescriptionDe = "Ergibt die erste FId der Tabelle mit der angegebenen DefFileNo, die das angegebene Tag besitzt.", ReturnDescription = "First FId with named tag", ReturnDescriptionDe = "Erste FId mit dem angegebenen Tag.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int FirstFIdsWithNamedTag(IAppContext env, [ArgInfo("tagname", "Tag name to filter", "Tag Name")] string tagname, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Check existance of DefNo
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsTableExisting", Description = "Returns true if tableNo exists", DescriptionDe = "Prüft ob die Tabelle tableNo vorhanden ist.", ReturnDescription = "True if tableNo exists", ReturnDescriptionDe = "True, wenn es die tableNo gibt.")]
        bool ContainsTableNo(IAppContext env, [ArgInfo("tableNo", "the tableNo", "")] int tableNo);

        /// <summary>
        /// check existance of Fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsFIdExisting", Description = "Returns true by DefFileNo if FId exists", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId auf der Tabelle mit der angegebenen DefFileNo vorhanden ist.", ReturnDescription = "True if FId is in DefFileNo", ReturnDescriptionDe = "True, wenn das Feld mit der FId auf der Tabelle vorhanden ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool ContainsField(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId,
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)]  int defno);

        /// <summary>
        /// check existance of Fid in Card
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsFIdExistingOnCard", Description = "Returns true by DefFileNo if FId exists in CardView", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId auf der Kartenansicht der Tabelle mit der angegebenen DefFileNo vorhanden ist.", ReturnDescription = "True if FId is in DefFileNo", ReturnDescriptionDe = "True, wenn das Feld mit der FId auf der Kartenansicht der Tabelle vorhanden ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool CardContainsField(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// returns the field for a certain fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "DefField", Description = "Returns a DefField by DefFileNo and FId", DescriptionDe = "Ergibt das DefField des Feldes mit der angegebenen FId auf der  Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "", ReturnDescriptionDe = "Ergibt das DefField mit der FId auf der DefFileNo.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        DefField Field(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// Find all available trans
        /// for this user
        /// </summary>
        /// <returns>List, that contains DefFileNos of available trans</returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "AllAvailableTransDefFileNo", Description = "Returns all available Trans DefFileNo", DescriptionDe = "Erstellt eine Liste der DefFileNos aller Bewegungen, die verfügbar sind.", ReturnDescription = "List of DefFileNos of all trans", ReturnDescriptionDe = "Liste der DefFileNos aller verfügbaren Bewegungen.")]
        IList<int> AllAvailableTransDefFileNo(IAppContext env);

        /// <summary>
        /// Find all available Objects
        /// for this user
        /// </summary>
        /// <returns>List, that contains DefFileNos of available objects</returns>
        [ApiFunction(DisplayName = "AllAvailableObjectDefFileNoOld", Description = "Returns all available Object DefFileNo according to Opp", DescriptionDe = "Erstellt eine Liste der DefFileNos aller Objekte, die verfügbar sind.", ReturnDescription = "List of DefFileNos of all objects", ReturnDescriptionDe = "Liste der DefFileNos aller verfügbaren Objekte.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        IList<int> AllAvailableObjectDefFileNo(IAppContext env, [ArgInfo("username", "Deprecated", "Veraltet", IsOptional = true)] string userId);

        /// <summary>
        /// Find all available Objects
        /// for this user
        /// </summary>
        /// <returns>List, that contains DefFileNos of available objects</returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "AllAvailableObjectDefFileNo", Description = "Returns all available Object DefFileNo according to Opp", DescriptionDe = "Erstellt eine Liste der DefFileNos aller Objekte, die verfügbar sind.", ReturnDescription = "List of DefFileNos of all objects", ReturnDescriptionDe = "Liste der DefFileNos aller verfügbaren Objekte.")]
        IList<int> AllAvailableObjectDefFileNo2(IAppContext env);

        /// <summary>
        /// Find all available Catalogs
        /// for this user
        /// </summary>
        /// <returns>List, that contains DefFileNos of available catalogs</returns>
        [ApiFunction(DisplayName = "AllAvailableCatalogDefFileNoOld", Description = "Returns all available Catalog DefFileNo according to Opp", DescriptionDe = "Erstellt eine Liste der DefFileNos aller Kataloge, die verfügbar sind.", ReturnDescription = "List of DefFileNos of all catalogs", ReturnDescriptionDe = "Liste der DefFileNos aller verfügbaren Kataloge.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        IList<int> AllAvailableCatalogDefFileNo(IAppContext env, [ArgInfo("username", "Deprecated", "Veraltet", IsOptional = true)] string userId);

        /// <summary>
        /// Find all available Catalogs
        /// for this user
        /// </summary>
        /// <returns>List, that contains DefFileNos of available catalogs</returns>
        [ApiFunction(DisplayName = "AllAvailableCatalogDefFileNo", Description = "Returns all available Catalog DefFileNo according to Opp", DescriptionDe = "Erstellt eine Liste der DefFileNos aller Kataloge, die verfügbar sind.", ReturnDescription = "List of DefFileNos of all catalogs", ReturnDescriptionDe = "Liste der DefFileNos aller verfügbaren Kataloge.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<int> AllAvailableCatalogDefFileNo2(IAppContext env);
        
        /// <summary>Returns the def world name for the current user</summary>
        /// <returns>The def world name.</returns>
        [ApiFunction(DisplayName = "GetDefWorldName", Description = "Returns the def world name for the current user", ReturnDescription = "def world name", DescriptionDe = "Gibt den Namen der Def-Welt für den aktuelle angemeldeten Benutzer zurück", ReturnDescriptionDe = "Name der Def-Welt")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string GetDefWorldName(IAppContext env);
        
        /// <summary>
        /// Returns the table name of the current deffileno
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DeFileno to request</param>
        /// <returns>string with table name, "" if error</returns>
        [ApiFunction(DisplayName = "DbTblName", Description = "The database table's name", DescriptionDe = "Der Datenbank-Tabellenname", ReturnDescription = "The database table's name or \"\"", ReturnDescriptionDe = "Der Datenbank-Tabellenname oder \"\"")]
        [BrickDefinition(Categories = new[] { "Coding.UnitTest.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        string DbTblName(
            IAppContext env,
            [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)][ArgInfo("defno", "Table's DefFile number", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)] int defno);

    
        /// <summary>
        /// Returns, whether a key exists in a defCat
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat">DefCat to search in</param>
        /// <param name="key">Key to search for</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsKeyExisting", Description = "Returns true if the given key exists in 'DefCat'", DescriptionDe = "Prüft, ob der angegebene Key im angegebenen DefCat vorhanden ist.", ReturnDescription = "True if key is in DefCat", ReturnDescriptionDe = "True, wenn der Key im DefCat vorhanden ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool ContainsKey(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("key", "Key of DefCat entry", "Key, der im DefCat vorhanden sein soll")] int key);

        /// <summary>
        /// Returns, whether a value exists in a defCat
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat">DefCat to search in</param>
        /// <param name="value">Value (term) to search for</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsValueExisting", Description = "Returns true if the given value exists in 'DefCat'", DescriptionDe = "Prüft, ob der angegebene Wert im angegebenen DefCat vorhanden ist.", ReturnDescription = "True if value is in DefCat", ReturnDescriptionDe = "True, wenn der Wert im DefCat vorhanden ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool ContainsValue(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("value", "String of DefCat entry", "Wert, der im DefCat vorhanden sein soll")] string value);

        /// <summary>
        /// Returns a defCat's member by key
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat">DefCat to get member of</param>
        /// <param name="key">Key of the member</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, ContextUse = ContextUseFlag.CurrentUserContext)]
        [ApiFunction(DisplayName = "Member", Description = "Returns a DefCatMember of 'DefCat' by a given key", DescriptionDe = "Ergibt den DefCat-Eintrag zum angegebenen Key.", ReturnDescription = "DefCat member to key", ReturnDescriptionDe = "DefCat-Eintrag zum angegebenen Key.")]
        DefCatMember Member(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("key", "Key of DefCat entry", "Key, zu dem der Eintrag gefunden werden soll")] int key);

        /// <summary>
        /// Returns a defCat's member by value
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat">DefCat to get member of</param>
        /// <param name="value">Value (term) of the member</param>
        /// <param name="locale"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, ContextUse = ContextUseFlag.CurrentUserContext)]
        [ApiFunction(DisplayName = "MemberByValue", Description = "Returns a DefCatMember of 'DefCat' by a given value", DescriptionDe = "Ergibt den DefCat-Eintrag zum angegebenen Wert.", ReturnDescription = "DefCat member to value", ReturnDescriptionDe = "DefCat-Eintrag zum angegebenen Wert.")]
        DefCatMember MemberByValue(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("value", "Value of DefCat entry", "Wert, zu dem der Eintrag gefunden werden soll")] string value, [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        /// <summary>
        /// Returns the defCat's members
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat">DefCat to get members of</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "MemberList", Description = "Returns all DefCatMembers by a given 'DefCat'", DescriptionDe = "Erstellt eine Liste mit allen Einträgen eines DefCat.", ReturnDescription = "List of members of DefCat", ReturnDescriptionDe = "Liste aller Einträge des DefCat.")]
        IList<DefCatMember> MemberList(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat, dessen Einträge aufgelistet werden sollen")] DefCat defCat);

        /// <summary>
        /// helpfunction for migration from DBPrimitive:DefCatMember type
        /// to .NET:ObjectPrimitive.DefCatMember
        /// </summary>
        /// <param name="env"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        [BrickDefinition(IsVisibleInCategoryTree = false, Categories = new[] { "Coding.Misc" }, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(InternName = "CastObjectToDefCatMember", DisplayName = "", Description = "")]
        DefCatMember CastObjectToDefCatMember(IAppContext env, object o);

        /// <summary>
        /// returns the key of a DefCatMember
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Key", Description = "Returns the key by a given DefCatMember", DescriptionDe = "Ergibt den Key eines DefCat-Eintrags.", ReturnDescription = "Key of DefCat member", ReturnDescriptionDe = "Key des DefCat-Eintrags.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int Key(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of a 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember);

        /// <summary>
        /// returns the value of a DefCatMember
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <param name="locale"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Value", Description = "Returns the value by a given DefCatMember", DescriptionDe = "Ergibt den Wert eines DefCat-Eintrags.", ReturnDescription = "Value of DefCat member", ReturnDescriptionDe = "Wert des DefCat-Eintrags.")]
        string Value(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember, [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        /// <summary>
        /// returns the description of a DefCatMember
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Description", Description = "Returns the description by a given DefCatMember", DescriptionDe = "Ergibt die Beschreibung eines DefCat-Eintrags.", ReturnDescription = "Description of DefCat", ReturnDescriptionDe = "Beschreibung des DefCat-Eintrags.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string Description(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of a 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember);

        /// <summary>
        /// returns the pattern of a DefCatMember
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Pattern", Description = "Returns the pattern of a DefCatMember", DescriptionDe = "Ergibt das Muster eines DefCat-Eintrags.", ReturnDescription = "Pattern of DefCat", ReturnDescriptionDe = "Muster des DefCat-Eintrags.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string Pattern(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of a 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember);

        /// <summary>
        /// returns the icon of a DefCatMember
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Icon", Description = "Returns the icon by a given DefCatMember", DescriptionDe = "Ergibt das Symbol eines DefCat-Eintrags.", ReturnDescription = "Symbol of DefCat", ReturnDescriptionDe = "Symbol des DefCat-Eintrags.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string Icon(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of a 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember);

        /// <summary>
        /// Returns deffileno of catalog for a fid on a object
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "CatDefFileNo", Description = "Returns the catalog DefFileNo of a field given by DefFileNo and FId", DescriptionDe = "Ergibt die DefFileNo des Katalogs, der an einem Feld mit dem Feldtyp 'Katalog' hinterlegt ist.", ReturnDescription = "DefFileNo of catalog associated with FId", ReturnDescriptionDe = "DefFileNo des Katalogs, der an einem Feld mit dem Feldtyp 'Katalog' hinterlegt ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int CatalogTblNoWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the DefCat of the field with the given fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "DefCat", Description = "Returns the DefCat of a field given by DefFileNo and FId", DescriptionDe = "Ergibt den DefCat, der an dem Feld mit der angegebenen FId definiert ist.", ReturnDescription = "DefCat of field", ReturnDescriptionDe = "DefCat, der an dem Feld definiert ist.")]
        DefCat DefCatWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the hiera name of the field with the given fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "HiraName", Description = "Returns the Hira name of a field given by DefFileNo and FId", DescriptionDe = "Ergibt den Hiera Eintrag eines Feldes mit der angegebenen FId.", ReturnDescription = "Hiera entry of FId", ReturnDescriptionDe = "Hiera Eintrag des Feldes.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string HiraNameWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns, whether the field with the given fid is editable
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsEditable", Description = "Returns true if a field given by DefFileNo and FId is editable", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId editierbar ist.", ReturnDescription = "True, if FId is editable in Db", ReturnDescriptionDe = "True, wenn das Feld in der Datenbank editierbar gekennzeichnet ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsEditableWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns, whether the field with the given fid is read-only
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsReadOnly", Description = "Returns true if a field given by DefFileNo and FId is read-only", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId schreibgeschützt ist.", ReturnDescription = "True, if FId is readonly in Db", ReturnDescriptionDe = "True, wenn das Feld in der Datenbank nicht editierbar gekennzeichnet ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsReadOnlyWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns, whether the field with the given fid is mandatory
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsMandatory", Description = "Returns true if a field given by DefFileNo and FId is a mandatory field", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId ein Pflichtfeld ist.", ReturnDescription = "True if  FId is mandatory", ReturnDescriptionDe = "True, wenn das Feld ein Pflichtfeld ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsMandatoryWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns, whether the field with the given fid is a mandatory catalog field
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsMandatoryCat", Description = "Returns true if the catalog of a field given by DefFileNo and FId is a mandatory catalog", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId ein Pflichtkatalogfeld ist.", ReturnDescription = "True if  FId is a mandatory catalog field", ReturnDescriptionDe = "True, wenn das Feld ein Pflichtkatalogfeld ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsMandatoryCatalogWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns, whether the field with the given fid is of type date
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsTypeDate", Description = "Returns true if a field given by DefFileNo and FId is type of date", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId ein Datumsfeld ist.", ReturnDescription = "True if FId ist of type date", ReturnDescriptionDe = "True, wenn das Feld ein Datumsfeld ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsDateWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the label for a fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Label", Description = "Returns the name of a field given by DefFileNo and FId", DescriptionDe = "Ergibt den Namen des Feldes mit der angegebenen FId.", ReturnDescription = "Name of field", ReturnDescriptionDe = "Name des Feldes.")]
        string LabelWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the card label for a fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "CardLabel", Description = "Returns the name of a field on card given by DefFileNo and FId", DescriptionDe = "Ergibt den Namen des Feldes auf der Karte mit der angegebenen FId.", ReturnDescription = "Name of field", ReturnDescriptionDe = "Name des Feldes.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string CardLabelWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the tooltip for a fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Tooltip", Description = "Returns the tooltip of a field given by DefFileNo and FId", DescriptionDe = "Ergibt den Tooltip des Feldes mit der angegebenen FId.", ReturnDescription = "Tooltip of field", ReturnDescriptionDe = "Tooltip des Feldes.")]
        string TooltipWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the field comment for a fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName="Comment", Description="Returns the comment of a field given by DefFileNo and FId", DescriptionDe= "Ergibt den Kommentar des Feldes mit der angegebenen FId.", ReturnDescription="Comment of field", ReturnDescriptionDe = "Kommentar des Feldes.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string CommentWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the field length for a fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName="Length", Description="Returns the length of a field given by DefFileNo and FId", DescriptionDe= "Ergibt die Feldlänge des Feldes mit der angegebenen FId.", ReturnDescription="Length of field", ReturnDescriptionDe = "Feldlänge des Feldes.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int LengthWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns the type for a fid on a object
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Type", Description = "Returns the type of a field given by DefFileNo and FId", DescriptionDe = "Ergibt den Feldtyp des Feldes mit der angegebenen FId.", ReturnDescription = "Type of field", ReturnDescriptionDe = "Feldtyp des Feldes.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int TypeWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// returns the unit for a fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "Unit", Description = "Returns the unit of a field given by DefFileNo and FId", DescriptionDe = "Ergibt die Einheit des Feldes mit der angegebenen FId.", ReturnDescription = "Unit of field", ReturnDescriptionDe = "Einheit des Feldes.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string UnitWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// returns the value of a named tag of the field with the given fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "TagValue", Description = "Returns the value of a named Tag defined for a field", DescriptionDe = "Ergibt den Wert des genannten Tags des Feldes mit der angegebenen FId.", ReturnDescription = "Value of named Tag", ReturnDescriptionDe = "Wert des genannten Tags")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        object TagValueWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, 
            [ArgInfo("name","The name of the tag to return", "Tag Name", IsOptional = true)] string tagId);
        
        /// <summary>
        /// checks whether a tag name is defined for the field with the given fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "TagExists", Description = "Returns the value of a named Tag defined for a field", DescriptionDe = "Prüft, ob das angegebene Feld das angegebene Tag besitzt.", ReturnDescription = "True, if tag exists on field", ReturnDescriptionDe = "True, wenn das Feld das angegebene Tag besitzt.")]
        bool TagExistsWithFid(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes das geprüft werden soll", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo to check", "DefFileNo in der die FId geprüft werden soll", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, 
            [ArgInfo("name","The name of the tag to return", "Tag-Name", IsOptional = true)]string tagId);

        /// <summary>
        /// returns, whether the field is an internal field
        /// </summary>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsInternal", Description = "Returns true if a field is an internal field", DescriptionDe = "Prüft, ob das Feld mit der angegebenen FId ein internes Feld ist.", ReturnDescription = "True if internal field", ReturnDescriptionDe = "True, wenn das Feld ein internes Feld ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsInternalWidthFid(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)]  int defno);

        /// <summary>
        /// returns, the orgin of a UTrans field
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "UTransFieldOriginIsChild", Description = "Returns true if a field is a UTrans field and it's Origin is Child (the trans of a UTrans)", DescriptionDe = "Gibt true zurück, falls das Feld ein UTrans Feld ist und sein Ursprung Child ist (die Bewegung der UTrans)", ReturnDescription = "True if a field is a UTrans field and it's Origin is Child (the trans of a UTrans)", ReturnDescriptionDe = "True zurück, falls das Feld ein UTrans Feld ist und sein Ursprung Child ist (die Bewegung der UTrans)")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool UTransFieldOriginIsChild(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo of UTrans", "DefFileNo der UTrans", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns, the orgin of a UTrans field
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "UTransFieldOriginIsParent", Description = "Returns true if a field is a UTrans field and it's Origin is Parent (the trans of a UTrans)", DescriptionDe = "Gibt true zurück, falls das Feld ein UTrans Feld ist und sein Ursprung Parent ist (die Bewegung der UTrans)", ReturnDescription = "True if a field is a UTrans field and it's Origin is Parent (the trans of a UTrans)", ReturnDescriptionDe = "True zurück, falls das Feld ein UTrans Feld ist und sein Ursprung Parent ist (die Bewegung der UTrans)")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByFid" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool UTransFieldOriginIsParent(
            IAppContext env,
            [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, 
            [ArgInfo("defno", "DefFileNo of UTrans", "DefFileNo der UTrans", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// returns a list of the tag names for a fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId">the fid for the field</param>
        /// <param name="defno"></param>
        /// <returns>List of tag names, empty list if no tags applied for that field</returns>
        [ApiFunction(DisplayName = "GetTagNamesWithFId", Description = "Returns all tag names of a field", DescriptionDe = "Liefert alle Tagnamen, die für ein Feld angegeben wurden", ReturnDescription = "List of all tag names of the field", ReturnDescriptionDe = "Liste aller Tagnamen des Felds")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<string> GetTagNamesWithFId(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        
        /// <summary>
        /// Returns the database column name of the field with the given fid
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "DbColumnName", Description = "The database table column's name", DescriptionDe = "Der Datenbank-Tabellen-Spaltenname", ReturnDescription = "The database table columns's name or \"\"", ReturnDescriptionDe = "Der Datenbank-Tabellen-Spaltenname oder \"\"")]
        [BrickDefinition(Categories = new[] { "Coding.UnitTest.Def.Field" }, Scope = BrickScope.ClusterLocal, Side =WebExecutionSide.GlobalScripting)]
        string DbColumnName(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "Table's DefFile number", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

     
        /// <summary>
        /// checks if a range is defined in the definition
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">The defno of the target table</param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "CpRangeExists", Description = "Check if range is defined for a custom page", DescriptionDe = "Prüft, ob eine CustomPage Bereichsdefinition existiert", ReturnDescription = "True if range is defined for a custom page", ReturnDescriptionDe = "True, wenn eine CustomPage Bereichsdefinition existiert")]
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        bool CpRangeExists(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangename", "Range Name", "Bereichsname", IsOptional = true), DefaultContextSource(typeof(string), "")] string rangeName);

        /// <summary>
        /// gives a list of fids with all fields that are define d for a range with a certain name in the 
        /// cusomt page definitons
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">The defno of the target table</param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "CpRangeFields", Description = "Return the FIds defined in a custom page range", DescriptionDe = "Ermittelt die FIds, die in einem CustomPage Bereich definiert sind", ReturnDescription = "The FIds defined in a custom page range", ReturnDescriptionDe = "Die FIds, die in einem CustomPage Bereich definiert sind")]
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        IList<int> CpRangeFields(IAppContext env, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangename", "Range Name", "Bereichsname", IsOptional = true), DefaultContextSource(typeof(string), "")] string rangeName);

        /// <summary>
        /// Checks whether a field is defined for a certain range, that has the name rangeName
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "CpFieldExists", Description = "Check if a field is defined for a custom page range", DescriptionDe = "Prüft, ob ein Feld in einer CustomPage Bereichdefinition enthalten ist", ReturnDescription = "True if a field is defined for a custom page range", ReturnDescriptionDe = "True, wenn ein Feld in einer CustomPage Bereichdefinition enthalten ist")]
        bool CpFieldExists(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangename", "Range Name", "Bereichsname", IsOptional = true), DefaultContextSource(typeof(string), "")] string rangeName);

        /// <summary>
        /// returns the label for a field, that is defined in a range of the name rangeName
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "CpFieldLabel", Description = "Label of a custom page field definition", DescriptionDe = "Bezeichner aus einer Custom Page Feld Definition", ReturnDescription = "Label of a custom page field definition, '' if non existant", ReturnDescriptionDe = "Bezeichner aus einer Custom Page Feld Definition")]
        string CpFieldLabel(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangename", "Range Name", "Bereichsname", IsOptional = true), DefaultContextSource(typeof(string), "")] string rangeName);

        /// <summary>
        /// returns the tooltip for a field, that is defined in a range of the name rangeName
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "CpFieldTooltip", Description = "Tooltip of a custom page field definition", DescriptionDe = "Tooltip aus einer Custom Page Feld Definition", ReturnDescription = "Tooltip of a custom page field definition, '' if non existant", ReturnDescriptionDe = "Tooltip aus einer Custom Page Feld Definition")]
        string CpFieldTooltip(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangename","Range Name", "Bereichsname", IsOptional=true), DefaultContextSource(typeof(string), "")]string rangeName);

        /// <summary>
        /// returns the unit for a field, that is defined in a range of the name rangeName
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "CpFieldUnit", Description = "Unit of a custom page field definition", DescriptionDe = "Einheit aus einer Custom Page Feld Definition", ReturnDescription = "Unit of a custom page field definition, '' if non existant", ReturnDescriptionDe = "Einheit aus einer Custom Page Feld Definition")]
        string CpFieldUnit(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)][ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)] int defno, [ArgInfo("rangename","Range Name", "Bereichsname", IsOptional=true), DefaultContextSource(typeof(string), "")]string rangeName);

        /// <summary>
        /// returns the view of a field, that is defined in a range of the name rangeName
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "CpFieldView", Description = "View of a custom page field definition", DescriptionDe = "Feldansicht aus einer Custom Page Feld Definition", ReturnDescription = "View of a custom page field definition, '' if non existant", ReturnDescriptionDe = "Feldansicht aus einer Custom Page Feld Definition")]
        string CpFieldView(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangename","Range Name", "Bereichsname", IsOptional=true), DefaultContextSource(typeof(string), "")]string rangeName);

        /// <summary>
        /// Checks if a field, that is defined in a range of the name rangeName is defined to be a mandatory field
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "CpFieldIsMandatory", Description = "Mandatory field definition of a custom page field definition", DescriptionDe = "Pflichtfeldeigenschaft aus einer Custom Page Feld Definition", ReturnDescription = "Mandatory field definition of a custom page field definition, false if non existant", ReturnDescriptionDe = "Pflichtfeldeigenschaft aus einer Custom Page Feld Definition")]
        bool CpFieldIsMandatory(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangename","Range Name", "Bereichsname", IsOptional=true), DefaultContextSource(typeof(string), "")]string rangeName);

        /// <summary>
        /// Checks, if a field, that is defined in a range of the name rangeName is defined to be a readonly field
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName">Name of the range for which the definition should be searched</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.CustomPages.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "CpFieldIsReadonly", Description = "Readonly field definition of a custom page field definition", DescriptionDe = "Schreibschutzeigenschaft aus einer Custom Page Feld Definition", ReturnDescription = "Readonly field definition of a custom page field definition, false if non existant", ReturnDescriptionDe = "Schreibschutzeigenschaft aus einer Custom Page Feld Definition")]
        bool CpFieldIsReadonly(IAppContext env, [ArgInfo("fid", "FId of Field", "FId des Feldes", "VFMAPI_SelectFId")] int fId, [ArgInfo("defno", "DefFileNo to check", "DefFileNo der Tabelle", "VFMAPI_SelectTblNo", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)]  int defno, [ArgInfo("rangename", "Range Name", "Bereichsname", IsOptional = true), DefaultContextSource(typeof(string), "")] string rangeName);


        #region read field information per DefField Object

        /// <summary>
        /// returns the fid for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "FId", Description = "Returns the field's FId", DescriptionDe = "Ergibt die FId des Feldes mit dem angegebenen DefField.", ReturnDescription = "FId of DefField", ReturnDescriptionDe = "FId des Feldes.")]
        int FId(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the table no for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "TableNo", Description = "Returns the field's TableNo", DescriptionDe = "Gibt die Tabellennummer des DefField zurueck.", ReturnDescription = "TableNo of DefField", ReturnDescriptionDe = "FId des Feldes.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int TableNo(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);
        
        /// <summary>
        /// returns the catalog defFileNo for a DefField, if the fields' type is not 'Catalog' the result is undefined.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "CatDefFileNo", Description = "Returns the catalog DefFileNo of a field given by a DefField", DescriptionDe = "Ergibt die DefFileNo des Katalogs, der an dem Feld mit dem angegebenen DefField hinterlegt ist.", ReturnDescription = "DefFileNo of catalog of field", ReturnDescriptionDe = "DefFileNo des Katalogs des Feldes.")]
        int CatalogTblNo(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the DefCat(ionary) for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "DefCat", Description = "Returns the DefCat of a field given by a DefField", DescriptionDe = "Ergibt den DefCat, der an dem Feld mit dem angegebenen DefField definiert ist.", ReturnDescription = "DefCat of field", ReturnDescriptionDe = "DefCat, der an dem Feld definiert ist.")]
        DefCat DefCat(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the hiera name for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "HiraName", Description = "Returns the Hira name of a field given by a DefField", DescriptionDe = "Ergibt den Hiera Eintrag eines Feldes mit dem angegebenen DefField.", ReturnDescription = "Hiera entry of FId", ReturnDescriptionDe = "Hiera Eintrag des Feldes.")]
        string HiraName(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns, whether the DefField is editable
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsEditable", Description = "Returns true if a field given by a DefField is editable", DescriptionDe = "Prüft, ob das Feld mit dem angegebenen DefField editierbar ist.", ReturnDescription = "True, if field is editable in Db", ReturnDescriptionDe = "True, wenn das Feld in der Datenbank editierbar gekennzeichnet ist.")]
        bool IsEditable(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns, whether the DefField is read-only
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsReadOnly", Description = "Returns true if a field given by a DefField is read-only", DescriptionDe = "Prüft, ob das Feld mit dem angegebenen DefField schreibgeschützt ist.", ReturnDescription = "True, if FId is readonly in Db", ReturnDescriptionDe = "True, wenn das Feld in der Datenbank nicht editierbar gekennzeichnet ist.")]
        bool IsReadOnly(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);
        /// <summary>
        /// returns, whether the DefField is mandatory
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsMandatory", Description = "Returns true if a field given by a DefField is a mandatory field", DescriptionDe = "Prüft, ob das Feld mit dem angegebenen DefField ein Pflichtfeld ist.", ReturnDescription = "True if  FId is mandatory", ReturnDescriptionDe = "True, wenn das Feld ein Pflichtfeld ist.")]
        bool IsMandatory(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns, whether the DefField is a mandatory catalog field
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "IsMandatoryCat", Description = "Returns true if the catalog of a field given by a DefField is a mandatory catalog", DescriptionDe = "Prüft, ob das Feld mit dem angegebenen DefField ein Pflichtkatalogfeld ist.", ReturnDescription = "True if field is a mandatory catalog field", ReturnDescriptionDe = "True, wenn das Feld ein Pflichtkatalogfeld ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsMandatoryCatalog(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the label for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Label", Description = "Returns the name of a field given by a DefField", DescriptionDe = "Ergibt den Namen des Feldes mit dem angegebenen DefField.", ReturnDescription = "Name of field", ReturnDescriptionDe = "Name des Feldes.")]
        string Label(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the tooltip for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Tooltip", Description = "Returns the tooltip of a field given by a DefField", DescriptionDe = "Ergibt den Tooltip des Feldes mit dem angegebenen DefField.", ReturnDescription = "Tooltip of field", ReturnDescriptionDe = "Tooltip des Feldes.")]
        string Tooltip(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the comment for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Comment", Description = "Returns the comment of a field given by a DefField", DescriptionDe = "Ergibt den Kommentar des Feldes mit dem angegebenen DefField.", ReturnDescription = "Comment of field", ReturnDescriptionDe = "Kommentar des Feldes.")]
        string Comment(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the length for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Length", Description = "Returns the length of a field given by a DefField", DescriptionDe = "Ergibt die Feldlänge des Feldes mit dem angegebenen DefField.", ReturnDescription = "Length of field", ReturnDescriptionDe = "Feldlänge des Feldes.")]
        int Length(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// Type of a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Type", Description = "Returns the type of a field given by a DefField", DescriptionDe = "Ergibt den Feldtyp des Feldes mit dem angegebenen DefField.", ReturnDescription = "Type of field", ReturnDescriptionDe = "Feldtyp des Feldes.")]
        int Type(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// Unit of a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "Unit", Description = "Returns the unit of a field given by a DefField", DescriptionDe = "Ergibt die Einheit des Feldes mit dem angegebenen DefField.", ReturnDescription = "Unit of field", ReturnDescriptionDe = "Einheit des Feldes.")]
        string Unit(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field);

        /// <summary>
        /// returns the tag of a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "TagValueOld", Description = "Returns the value of a named Tag defined for a field")]
        object Tag(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field, [ArgInfo("name","The name of the tag to return", "", IsOptional=true)]string tagId);
        
        /// <summary>
        /// returns the tag of a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "TagValue", Description = "Returns the value of a named Tag defined for a field", DescriptionDe = "Ergibt den Wert eines benannten Tags des Feldes mit dem angegebenen DefField.", ReturnDescription = "Value of named tag", ReturnDescriptionDe = "Wert des Tags oder NULL, falls das Tag nicht existiert.")]
        string TagEx(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field, [ArgInfo("name","The name of the tag to return", "Tag Name", IsOptional=true)]string tagId);

        /// <summary>
        /// returns the tag of a deffile
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "DefTagValue", Description = "Returns the value of a named Tag defined for a deffile", DescriptionDe = "Ergibt den Wert eines benannten Tags der Tabelle mit der angegebenen DefFileNo.", ReturnDescription = "Value of named tag", ReturnDescriptionDe = "Wert des Tags oder NULL, falls das Tag nicht existiert.")]
        string DefTagValueEx(IAppContext env, [ArgInfo("defno","Def file no", "DefFileNo der Tabelle")]int tableNo, [ArgInfo("name","The name of the tag to return", "Tag Name", IsOptional=true)]string tagId);

        /// <summary>
        /// returns the tag of a deffile
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "DefTagValueOld", Description = "Returns the value of a named Tag defined for a deffile")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        object DefTagValue(IAppContext env, [ArgInfo("defno","Def file no", "")]int tableNo, [ArgInfo("name","The name of the tag to return", "", IsOptional=true)]string tagId);

        /// <summary>
        /// returns the tag of a trans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "TransTagValueOld", Description = "Returns the value of a named Tag defined for a trans", DescriptionDe = "Ergibt den Wert eines Zuordnungs-Tags der Bewegung am benanten ObjCat", ReturnDescription = "Value of tag", ReturnDescriptionDe = "Wert des Tags oder NULL, falls das Tag nicht existiert.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        string TransTagValueEx(IAppContext env, [ArgInfo("defno", "Def file no", "DefFileNo des ObjCat, für das das Zuordnungs-Tag ausgelesen werden soll", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int tableNo, [ArgInfo("deffilenotrans", "Trans Def file no", "DefFileNo der Bewegung")]int transTableNo, [ArgInfo("name","The name of the tag to return", "Zuordnungs-Tag Name", IsOptional=true)]string tagId);
        
        /// <summary>
        /// returns the tag of a trans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTableNo"></param>
        /// <param name="tableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "TransTagValueOld", Description = "Returns the value of a named Tag defined for a trans")]
        object TransTagValue(IAppContext env, [ArgInfo("defno", "Def file no", "", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int tableNo, [ArgInfo("deffilenotrans","Trans Def file no", "")]int transTableNo, [ArgInfo("name","The name of the tag to return", "", IsOptional=true)]string tagId);

        /// <summary>
        /// returns the tag of a utrans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTableNo"></param>
        /// <param name="utransTableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "UTransTagValueOld", Description = "Returns the value of a named Tag defined for a utrans", DescriptionDe = "Ergibt den Wert eines Zuordnungs-Tags der Unterbewegung zu der benannten Bewegung", ReturnDescription = "Value of tag", ReturnDescriptionDe = "Wert des Tags oder NULL, falls das Tag nicht existiert.")]
        string UTransTagValueEx(IAppContext env, [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] [ArgInfo("deffilenotrans", "Trans Def file no", "DefFileNo der Bewegung", IsOptional = true)] int transTableNo, [ArgInfo("utrans deffileno","UTrans Def file no", "DefFileNo der Unterbewegung, deren Zuordnungs-Tag ausgelesen werden soll", IsOptional = true)]int utransTableNo, [ArgInfo("name","The name of the tag to return", "Zuordnungs-Tag Name", IsOptional=true)]string tagId);

        /// <summary>
        /// returns the tag of a utrans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTableNo"></param>
        /// <param name="utransTableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "UTransTagValueOld", Description = "Returns the value of a named Tag defined for a utrans")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        object UTransTagValue(IAppContext env, [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] [ArgInfo("deffilenotrans", "Trans Def file no", "", IsOptional=true)]int transTableNo, [ArgInfo("utrans deffileno", "UTrans Def file no", "", IsOptional = true)]int utransTableNo, [ArgInfo("name","The name of the tag to return", "", IsOptional=true)]string tagId);

        /// <summary>
        /// checks whether a tag name is defined for a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "TagExists", Description = "Returns the value of a named Tag defined for a field", DescriptionDe = "Prüft, ob das Feld das angegebene Tag besitzt.", ReturnDescription = "True if tag exists", ReturnDescriptionDe = "True, wenn das Feld das Tag besitzt.")]
        bool TagExists(IAppContext env, [ArgInfo("field", "DefField", "DefField des Feldes")] DefField field, [ArgInfo("name","The name of the tag to return", "Tag Name", IsOptional=true)]string tagId);

        /// <summary>
        /// checks whether a tag name is defined for a defno
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "DefTagExists", Description = "Returns the value of a named Tag defined for a deffile", DescriptionDe = "Prüft, ob die Tabelle das angegebene Tag besitzt.", ReturnDescription = "True if tag exists", ReturnDescriptionDe = "True, wenn die Tabelle das Tag besitzt.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool DefTagExists(IAppContext env, [ArgInfo("defno","Def file no", "DefFileNo der Tabelle")]int tableNo, [ArgInfo("name","The name of the tag to return", "Tag Name", IsOptional=true)]string tagId);

        /// <summary>
        /// returns for a given defno all tag names of the defno
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo">table no of the defno</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetDefTagNames", Description = "Returns all tag names of a table", DescriptionDe = "Liefert alle Tagnamen, die für eine Tabelle angegeben wurden", ReturnDescription = "List of all tag names of the table", ReturnDescriptionDe = "Liste aller Tagnamen der Tabelle")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<string> GetDefTagNames(IAppContext env, [ArgInfo("defno","Def file no", "DeFileNo des ObjCat", IsOptional=true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int tableNo);
        
        #region Transes

        /// <summary>
        /// checks whether a trans (defined by transTableNo) table defines a tag tagid for a defno
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTableNo"></param>
        /// <param name="tableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "TransTagExistsOld", Description = "Returns the value of a named Tag defined for a trans", DescriptionDe = "Prüft, ob die Bewegung am angegebenen ObjCat das angegebene Zuordnungs-Tag besitzt.", ReturnDescription = "True if tag exists", ReturnDescriptionDe = "True, wenn die Bewegung das Zuordnungs-Tag besitzt.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        bool TransTagExists(IAppContext env, [ArgInfo("defno", "Def file no", "DeFileNo des ObjCat", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int tableNo, [ArgInfo("deffilenotrans", "Trans Def file no", "DefFileNo der Bewegung")]int transTableNo, [ArgInfo("name","The name of the tag to return", "Zuordnungs-Tag Name", IsOptional=true)]string tagId);

        /// <summary>
        /// returns for a defno and table no, all tagnames of trans table transtableno
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo">defno of the date to fetch</param>
        /// <param name="transTableNo">defile no of the trans to fetch</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "GetTransTagNamesOld", Description = "Returns all tag names of a trans table", DescriptionDe = "Liefert alle Tagnamen, die für eine Trans angegeben wurden", ReturnDescription = "List of all tag names of the trans table", ReturnDescriptionDe = "Liste aller Tagnamen der Trans")]
        IList<string> GetTransTagNames(IAppContext env, [ArgInfo("defno", "Def file no", "DeFileNo des ObjCat", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int tableNo, [ArgInfo("deffilenotrans", "Trans Def file no", "DefFileNo der Bewegung")]int transTableNo);

        #endregion

        #region UTransies

        /// <summary>
        /// checks whether a utrans (defined by utransTableNo) defines a tag tagid for a trans (defined by transTableNo)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTableNo"></param>
        /// <param name="utransTableNo"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "UTransTagExistsOld", Description = "Returns the value of a named Tag defined for a utrans", DescriptionDe = "Prüft, ob die Unterbewegung an der angegebenen Bewegung das angegebene Zuordnungs-Tag besitzt.", ReturnDescription = "True if tag exists", ReturnDescriptionDe = "True, wenn die Unterbewegung das Zuordnungs-Tag besitzt.")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        bool UTransTagExists(IAppContext env, [ArgInfo("deffilenotrans", "Trans Def file no", "DefFileNo der Bewegung", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int transTableNo, [ArgInfo("utrans deffileno","UTrans Def file no", "DefFileNo der Unterbewegung")]int utransTableNo, [ArgInfo("name","The name of the tag to return", "Zuordnungs-Tag Name")]string tagId);
        
        /// <summary>
        /// returns for a transtable name and a utrans table no, all tagnames
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTableNo">defile no of the trans to fetch</param>
        /// <param name="utransTableNo">defile no of the utrans to fetch</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = false)]
        [ApiFunction(DisplayName = "GetUTransTagNamesOld", Description = "Returns all tag names of a utrans table", DescriptionDe = "Liefert alle Tagnamen, die für eine Utrans angegeben wurden", ReturnDescription = "List of all tag names of the utrans table", ReturnDescriptionDe = "Liste aller Tagnamen der Utrans")]
        IList<string> GetUTransTagNames(IAppContext env, [ArgInfo("deffilenotrans", "Trans Def file no", "DefFileNo der Bewegung", IsOptional = true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int transTableNo, [ArgInfo("utrans deffileno","UTrans Def file no", "DefFileNo der Unterbewegung")]int utransTableNo);
        #endregion

        /// <summary>
        /// scans all database tables defined on this system and gives a list of the
        /// def-table-no's of all tables that have a tag named tagId with a certain value tagValue,
        /// if no tagValue defined, only the tagname is checked
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <param name="noObjCat"></param>
        /// <param name="noTrans"></param>
        /// <param name="noUTrans"></param>
        [ApiFunction(DisplayName = "AllDefNoWithDefTag", Description = "Returns a list with def file numbers with a specific tag", DescriptionDe = "Sucht alle Tabellen, die das angegebene Tag besitzen und ergibt eine Liste der DefFileNos der gefundenen Tabellen.", ReturnDescription = "List of DefFileNos", ReturnDescriptionDe = "Liste der DefFileNos der gefundenen Tabellen,")]
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<int> AllDefNoWithDefTag(IAppContext env, [ArgInfo("name","The name of the tag to return", "Tag Name")]string tagId, [ArgInfo("value", "The value of the tag to return", "Tag Wert", IsOptional = true)]string tagValue, [ArgInfo("ObjCat","Search in Objects and Catalogs (default: true)", "Objekte und Kataloge berücksichtigen (Standard: True)", IsOptional = true)]bool? noObjCat, [ArgInfo("Trans", "Search in Transes (default: true)", "Bewegungen berücksichtigen (Standard: True)", IsOptional = true)]bool? noTrans, [ArgInfo("UTrans", "Search in UTranses (default: true)", "Unterbewegungen berücksichtigen (Standard: True)", IsOptional = true)]bool? noUTrans);

        /// <summary>
        /// scans all def trans of an object for all def tables with a given tag name, and probably
        /// also a defined tag value
        /// </summary>
        /// <param name="env"></param>
        /// <param name="tableNo">DefFileNo of a definition (it can be used for Objects and Trans !)</param>
        /// <param name="tagId"></param>
        /// <param name="tagValue">tag value</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "AllTransesForObjCatWithDefTag", Description = "Returns a list with trans numbers with a specific tag", DescriptionDe = "Sucht alle Bewegungen zu einem Objekt oder Katalog, die das angegebene Zuordnungs-Tag besitzen.", ReturnDescription = "List of DefFileNos", ReturnDescriptionDe = "Liste der DefFileNos der gefundenen Bewegungen.")]
        IList<int> AllTransesForObjCatWithDefTag(IAppContext env, [ArgInfo("defno","Def file no", "DefFileNo des Objekts oder Katalogs")]int tableNo, [ArgInfo("name","The name of the tag to return", "Zuordnungs-Tag Name", IsOptional=true)]string tagId, [ArgInfo("value","The value of the tag to return", "Zuordnungs-Tag Wert", IsOptional=true)]string tagValue);
        
        /// <summary>
        /// scans all def utrans of a trans for all def tables with a given tag name, and probably
        /// also a defined tag name
        /// </summary>
        [BrickDefinition(Categories = new[] { "Basics.Def" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "AllUTransesForTransWithDefTag", Description = "Returns a list with utrans numbers with a specific tag", DescriptionDe = "Sucht alle Unterbewegungen zu einer Bewegung, die das angegebene Zuordnungs-Tag besitzen.", ReturnDescription = "List of DefFileNos", ReturnDescriptionDe = "Liste der DefFileNos der gefundenen Unterbewegungen.")]
        IList<int> AllUTransesForTransWithDefTag(IAppContext env, [ArgInfo("deffilenotrans", "Def file no", "DefFileNo der Bewegung")] int tableNo, [ArgInfo("name","The name of the tag to return", "Zuordnungs-Tag Name", IsOptional=true)]string tagId, [ArgInfo("value","The value of the tag to return", "Zuordnungs-Tag Wert", IsOptional=true)]string tagValue);
        #endregion

        #region DefCatMember

        /// <summary>
        /// Returns all tags of a DefCatMember.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember">the defCatMember for which the tags should be queried</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "AllTags", Description="Returns all tags of a DefCatMember", DescriptionDe = "Gibt alle Tags eines DefCatMember zurück", ReturnDescription = "The tags as a list of KeyValue pairs", ReturnDescriptionDe = "Die Tags als Liste von Schlüssel/Wert Paaren")]
        IList<KeyValuePair<string, string>> AllDefCatMemberTags(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of a 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember);

        /// <summary>
        /// Checks whether a tag with name name exists in a defCatMember entry
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "TagExists", Description = "Check if a tag with name name exists", DescriptionDe = "Prüft, ob ein Tag mit dem Namen name existiert", ReturnDescription = "true, if the tag exists", ReturnDescriptionDe = "true, falls das Tag existiert")]
        bool DefCatMemberTagExists(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of a 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember, [ArgInfo("name", "The name of the tag", "Tag-Name")] string tagId);

        /// <summary>
        /// Retrieves the value of a tag with the name name from a defCatMember entry
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat.Members" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "TagValue", Description = "Returns the value of the tag with name name", DescriptionDe = "Gibt den Wert des Tags mit Namen name zurück", ReturnDescription = "The value as string; an empty string, if no tag of that name exists", ReturnDescriptionDe = "Den Wert des Tags oder einen Leerstring, wenn kein Tag mit dem Namen name existiert")]
        string DefCatMemberTagValue(IAppContext env, [ArgInfo("defcatmember", "DefCatMember of a 'DefCat'", "DefCat-Eintrag")] DefCatMember defCatMember, [ArgInfo("name", "The name of the tag", "Tag-Name")] string tagId);

        /// <summary>
        /// Retrieves all defCatMember Entries for the defCat, whose tags are defined with a certain tagId name
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "MembersWithTag", Description = "Retrieve all DefCatMembers that have a tag with the name name", DescriptionDe = "Alle DefCatMember ermitteln, die ein Tag mit dem Namen name haben", ReturnDescription = "A list of DefCatMembers that have a tag with the name name", ReturnDescriptionDe = "Eine Liste der DefCatMember, die ein Tag mit dem Namen name haben")]
        IList<DefCatMember> DefCatMemberMembersWithTag(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("name", "The name of the tag", "Tag-Name")] string tagId);

        /// <summary>
        /// Retrieves all defCatMember entries of a defCat, whose tag tagId is defined with a certain tagValue
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "MembersWithTagAndValue", Description = "Retrieve all DefCatMembers that have a tag with the name name and the value value", DescriptionDe = "Alle DefCatMember ermitteln, die ein Tag mit dem Namen name und dem Wert value haben", ReturnDescription = "A list of DefCatMembers that have a tag with the name name and the value value", ReturnDescriptionDe = "Eine Liste der DefCatMember, die ein Tag mit dem Namen name und dem Wert value haben")]
        IList<DefCatMember> DefCatMemberMembersWithTagAndValue(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("name", "The name of the tag to return", "Tag-Name")] string tagId, [ArgInfo("value", "The value of the tag to return", "Tag Wert")] string tagValue);

        /// <summary>
        /// Retrieves all int keys of all defCatMembers of a defCat, whose tag tag's name is defined
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "KeysWithTag", Description = "Retrieve the keys of all DefCatMembers that have a tag with the name name", DescriptionDe = "Alle Schlüssel der DefCatMember ermitteln, die ein Tag mit dem Namen name haben", ReturnDescription = "A list of integer keys of DefCatMembers", ReturnDescriptionDe = "Eine Liste von Ganzzahl-Schlüsseln von DefCatMembern")]
        IList<int> DefCatMemberKeysWithTag(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("name", "The name of the tag to return", "Tag-Name")] string tagId);

        /// <summary>
        /// Retrieves all int keys of all defCatMembers of a defCat, whose tag tag's name with a certain tagValue is defined
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "KeysWithTagAndValue", Description = "Retrieve the keys of all DefCatMembers that have a tag with the name name and the value value", DescriptionDe = "Alle Schlüssel der DefCatMember ermitteln, die ein Tag mit dem Namen name und dem Wert value haben", ReturnDescription = "A list of integer keys of DefCatMembers", ReturnDescriptionDe = "Eine Liste von Ganzzahl-Schlüsseln von DefCatMembern")]
        IList<int> DefCatMemberKeysWithTagAndValue(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("name", "The name of the tag to return", "Tag-Name")] string tagId, [ArgInfo("value", "The value of the tag to return", "Tag Wert")] string tagValue);

        /// <summary>
        /// Retrieves all defCatMember entries of a defCat, whose tag tag's name is defined
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "ValuesWithTag", Description = "Retrieve the values of all DefCatMembers that have a tag with the name name", DescriptionDe = "Alle Werte (Begriffe) der DefCatMember ermitteln, die ein Tag mit dem Namen name haben", ReturnDescription = "A list of string values of DefCatMembers", ReturnDescriptionDe = "Eine Liste von Werten (Begriffen) von DefCatMembern")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<string> DefCatMemberValuesWithTag(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("name", "The name of the tag to return", "Tag-Name")] string tagId, [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);
        
        /// <summary>
        /// Retrieves all defCatMember entries of a defCat, whose tag tag's name with a certain tagValue is defined
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "ValuesWithTagAndValue", Description = "Retrieve the values of all DefCatMembers that have a tag with the name name and the value value", DescriptionDe = "Alle Werte (Begriffe) der DefCatMember ermitteln, die ein Tag mit dem Namen name und dem Wert value haben", ReturnDescription = "A list of string values of DefCatMembers", ReturnDescriptionDe = "Eine Liste von Werten (Begriffen) von DefCatMembern")]
        [BrickDefinition(Categories = new[] { "Basics.Def.DefCat" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<string> DefCatMemberValuesWithTagAndValue(IAppContext env, [ArgInfo("defcat", "DefCat of a field", "DefCat in dem gesucht wird")] DefCat defCat, [ArgInfo("name", "The name of the tag to return", "Tag-Name")] string tagId, [ArgInfo("value", "The value of the tag to return", "Tag Wert")] string tagValue, [ArgInfo("locale", "locale setting", "Spracheinstellung", "LhStateTableApi_CurrentUserLocale", IsOptional = true)] string locale);

        #endregion

        #region DefField, UTrans and Catalog

        /// <summary>
        /// returns, whether the DefField is an internal field
        /// </summary>
        /// <param name="env"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Field.AccessByDefField" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "IsInternal", Description = "Returns true if a field is an internal field", DescriptionDe = "Prüft, ob das Feld mit dem angegebenen DefField ein internes Feld ist.", ReturnDescription = "True if internal field", ReturnDescriptionDe = "True, wenn das Feld ein internes Feld ist.")]
        bool IsInternal(IAppContext env, [ArgInfo("field", "DefField", "")] DefField field);

        /// <summary>
        /// helpfunction that casts an object to a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="o"></param>
        /// <returns></returns>
        [ApiFunction(InternName = "CastObjectToDefField", DisplayName = "", Description = "")]
        [BrickDefinition(Categories = new[] { "Coding.Misc" }, IsVisibleInCategoryTree = false, Side = WebExecutionSide.BackEnd)]
        DefField CastObjectToDefField(IAppContext env, object o);

        /// <summary>
        /// returns the database column name of a DefField
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defField"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "DbColumnName", Description = "The database table column's name", DescriptionDe = "Der Datenbank-Tabellen-Spaltenname", ReturnDescription = "The database table columns's name or \"\"", ReturnDescriptionDe = "Der Datenbank-Tabellen-Spaltenname oder \"\"")]
        [BrickDefinition(Categories = new[] { "Coding.UnitTest.Def.Field" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        string DbColumnNameByDefField(IAppContext env, [ArgInfo("field", "DefField", "")] DefField defField);

        /// <summary>
        /// returns the DefFileNo of the parent object or catalog of a UTrans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DefFileNo of the UTrans</param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "ParentDefFileNo", Description = "Returns the ObjCat DefFileNo by a given UTrans DefFileNo", DescriptionDe = "Ergibt die DefFileNo des Elternobjekts oder des Elternkatalogs der angegebenen Unterbewegung.", ReturnDescription = "DefFileNo of parent object/catalog", ReturnDescriptionDe = "DefFileNo des Elternobjekts/-katalogs")]
        [BrickDefinition(Categories = new[] { "Basics.Def.UTrans" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        int ParentTblNo(IAppContext env, [ArgInfo("defno", "DefFileNo of UTrans", "DefFileNo der Unterbewegung", "VFMAPI_SelectFId")] int defno);

        /// <summary>
        /// returns the DefFileNo of the child trans of a UTrans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DefFileNo of the UTrans</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.UTrans" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "TransDefFileNo", Description = "Returns the Trans DefFileNo by a given UTrans DefFileNo.", DescriptionDe = "Ergibt die DefFileNo der Kindbewegung der angegebenen Unterbewegung.", ReturnDescription = "DefFileNo of child trans", ReturnDescriptionDe = "DefFileNo der Kindbewegung")]
        int TransTblNo(IAppContext env, [ArgInfo("defno", "DefFileNo of UTrans", "DefFileNo der Unterbewegung", "VFMAPI_SelectFId")] int defno);

        /// <summary>
        /// returns the DefFileNo of the OTrans of a UTrans
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">DefFileNo of the UTrans</param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.UTrans" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "OTransDefFileNo", Description = "Returns the OTrans DefFileNo by a given UTrans DefFileNo.", DescriptionDe = "Ergibt die DefFileNo der Oberbewegung der angegebenen Unterbewegung.", ReturnDescription = "DefFileNo of otrans", ReturnDescriptionDe = "DefFileNo der Oberbewegung")]
        int OTransTblNo(IAppContext env, [ArgInfo("defno", "DefFileNo of UTrans", "DefFileNo der Unterbewegung", "VFMAPI_SelectFId")] int defno);

        /// <summary>
        /// Check whether the catalog is a type catalog
        /// </summary>
        [ApiFunction(DisplayName = "IsObjTypeCat", Description = "Is the DefFileNo a Type catalog?", DescriptionDe = "Prüft, ob der angegebene Katalog ein Typkatalog ist.", ReturnDescription = "True if defno is typecatalog ", ReturnDescriptionDe = "True, wenn der angegebene Katalog ein Typkatalog ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Catalog" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsTypeCat(IAppContext env, [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] [ArgInfo("defno", "DefFileNo of a catalog", "DefFileNo des Katalogs, der überprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] int defno);

        /// <summary>
        /// Check whether the catalog is a term catalog
        /// </summary>
        [ApiFunction(DisplayName = "IsObjTermCat", Description = "Is the DefFileNo a Term Catalog?", DescriptionDe = "Prüft, ob der angegebene Katalog ein Bezeichnungskatalog ist.", ReturnDescription = "True if defno is typecatalog ", ReturnDescriptionDe = "True, wenn der angegebene Katalog ein Typkatalog ist.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Catalog" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        bool IsTermCat(IAppContext env, [ArgInfo("defno", "DefFileNo of a catalog", "DefFileNo des Katalogs, der überprüft werden soll.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Returns the object DefFileNo for a type or term catalog
        /// </summary>
        [ApiFunction(DisplayName = "GetObjForCat", Description = "Returns the Object's DefFileNo for a Type catalog or Term catalog", DescriptionDe = "Ergibt das zu einem Typ- oder Bezeichnungskatalog gehörende Objekt.", ReturnDescription = "DefFileNo of asociated object", ReturnDescriptionDe = "DefFileNo des Objekts zum angegebenen Katalog.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Catalog" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        int GetObjForCat(IAppContext env, [ArgInfo("defno", "DefFileNo of a catalog", "DefFileNo des Typ- oder Bezeichnungskatalogs", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        /// <summary>
        /// Returns the type catalog DefFileNo for an object
        /// </summary>
        [ApiFunction(DisplayName = "GetObjTypeCat", Description = "Returns the Type catalog's DefFileNo for an object", DescriptionDe = "Ergibt den zu einem Objekt gehörenden Typkatalog.", ReturnDescription = "DefFileNo of type catalog", ReturnDescriptionDe = "DefFileNo des Typkatalogs zum angegebenen Objekt.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Catalog" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        int GetTypeCat(IAppContext env, [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] [ArgInfo("defno", "DefFileNo of an object or Type's Fixed Date catalog", "DefFileNo des Objekts, zu dem der Typkatalog gesucht ist.", "VFMAPI_SelectTblNo", IsOptional = true)] int defno);

        /// <summary>
        /// Returns the term catalog DefFileNo for an object
        /// </summary>
        [ApiFunction(DisplayName = "GetObjTermCat", Description = "Returns the Term catalog's DefFileNo for an object", DescriptionDe = "Ergibt den zu einem Objekt gehörenden Bezeichnungskatalog.", ReturnDescription = "DefFileNo of type catalog", ReturnDescriptionDe = "DefFileNo des Bezeichnungskatalogs zum angegebenen Objekt.")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Catalog" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        int GetTermCat(IAppContext env, [ArgInfo("defno", "DefFileNo of an object", "DefFileNo des Objekts, zu dem der Bezeichnungskatalog gesucht ist.", "VFMAPI_SelectTblNo", IsOptional = true)] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);

        #endregion

        #region Range

        /// <summary>
        /// Returns a list of all FIds of Fields in the given range.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "GetRangeFields", Description = "Dieser Bautein liefert eine Liste der FIds von Feldern im angegebenen Range.", DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = "")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Range" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        IList<int> GetRangeFields(IAppContext env, [ArgInfo("defno", "DefFileNo", "DefFileNo of card", "VFMAPI_SelectFId")] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("rangeidentifier", "Range identifier", "", IsOptional=true)][DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] string rangeIdentifier);

        /// <summary>
        /// Returns a list of the range identifiers defined for a card.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        [BrickDefinition(Categories = new[] { "Basics.Def.Range" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        [ApiFunction(DisplayName = "GetRangesId", Description = "Dieser Bautein liefert eine Liste von Range Identifier für eine definierte Karte.", DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = "")]
        IList<string> GetRangesId(IAppContext env, [ArgInfo("defno", "DefFileNo", "DefFileNo of card", "VFMAPI_SelectFId")] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno);
        /// <summary>
        /// For a range identifier, returns the defined range name.
        /// </summary>
        /// <param name="env">Context of the current user</param>
        /// <param name="rangeId">Range Identifier</param>
        /// <returns>Returns the Range name</returns>
        [ApiFunction(DisplayName = "GetRangeName", Description = "Dieser Bautein liefert der Bereichbezeichnung aus der Bereich eindeutiger Name.", DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = "")]
        [BrickDefinition(Categories = new[] { "Basics.Def.Range" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd)]
        string GetRangeName(IAppContext env, [ArgInfo("defno", "DefFileNo", "DefFileNo of card", "VFMAPI_SelectFId")] [DefaultContextSource(RuleArgNames.DefDbNo, typeof(int), -1)] int defno, [ArgInfo("RangeId", "RangeId", "Range identifier")] string rangeId);

        /// <summary>
        /// Returns a list of the table nos of the trans shown on card view.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="objTblNo"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "CardViewTranses", Description = "Liefert die Tabellennummern der auf der Karte angezeigten Bewegungen", DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = "", IsMetaFunction = false)]
        [BrickDefinition(Categories = new[] { "Basics.Def.Tabs" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = true)]
        IList<int> CardViewTranses(IAppContext env, int objTblNo);
        /// <summary>
        /// Returns the utrans shown on card view, mapped from range id to table no.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTblNo"></param>
        /// <returns></returns>
        [ApiFunction(DisplayName = "CardViewUTranses", Description = "Liefert der auf der Karte angezeigten Unterbewegungen (RangeId --> Tabellennummer)", DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = "", IsMetaFunction = false)]
        [BrickDefinition(Categories = new[] { "Basics.Def.Range" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.BackEnd, IsVisibleInCategoryTree = true)]
        IDictionary<string, int> CardViewUTranses(IAppContext env, int transTblNo);

        /// <summary>
        /// Gibt den Karteikartenreiter für ein Objekt bzw. eines verknüpften Transs zurueck
        /// </summary>
        /// <param name="env">Der Anwendungskontext</param>
        /// <param name="objTblNo">Tabellennummer des Objektes</param>
        /// <param name="transTblNo">Tabellennummer des Transs oder 0 wenn nur für das Objekt der Kartenreiter ermittelt werden soll</param>
        /// <returns>Den Kartensreiternamen oder einen leeren String wenn der Kartenreiter nicht zu finden ist</returns>
        [ApiFunction(DisplayName = "GetTabName", Description = "Liefert den angezeigten Namen eines Kartenreiters (Objekt oder Bewegung)", DescriptionDe = "", ReturnDescription = "", ReturnDescriptionDe = "", IsMetaFunction = false)]
        [BrickDefinition(Categories = new[] { "Basics.Def.Tabs" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting, IsVisibleInCategoryTree = true)]
        string GetTabName(IAppContext env, int objTblNo, int transTblNo);
        #endregion

        #region Internationalization

        /// <summary>
        /// returns the possible languages for this installid
        /// </summary>
        /// <param name="env"></param>
        [ApiFunction(DisplayName = "GetLanguages", Description = "Returns all languages for this installId", DescriptionDe = "Gibt alle eingestellten Sprachen für diese Installid zurück", ReturnDescription = "list of languages", ReturnDescriptionDe = "Liste mit den Sprachen")]
        [BrickDefinition(Categories = new[] { "Basics.Environment" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        IList<string> GetLanguages(IAppContext env);

        /// <summary>
        /// returns the possible currencies for this installid
        /// </summary>
        /// <param name="env"></param>
        [BrickDefinition(Categories = new[] { "Basics.Environment" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "GetCurrencies", Description = "Returns all currencies for this installId", DescriptionDe = "Gibt alle eingestellten Währungen für diese Installid zurück", ReturnDescription = "list of currencies", ReturnDescriptionDe = "Liste mit den Währungen")]
        IList<int> GetCurrencies(IAppContext env);

        /// <summary>
        /// returns the index of a currency
        /// </summary>
        /// <param name="env"></param>
        /// <param name="currencyCode">3-letter ISO code</param>
        [BrickDefinition(Categories = new[] { "Basics.Environment" }, Scope = BrickScope.ClusterLocal, Side = WebExecutionSide.GlobalScripting)]
        [ApiFunction(DisplayName = "GetIndexFromCurrencyCode", Description = "Returns the index for the given 3-letter currency code", DescriptionDe = "Gibt den Index für den angegebenen Währungscode zurück", ReturnDescription = "currency index", ReturnDescriptionDe = "Währungsindex")]
        int GetIndexFromCurrencyCode(IAppContext env, string currencyCode);

        #endregion
    }
}
