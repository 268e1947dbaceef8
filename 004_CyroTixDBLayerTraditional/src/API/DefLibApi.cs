using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalroNor.Context;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Hierarchy;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Erb;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Process.Lib.Util;
using CyroTix.Server.CoreApi.Lib;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.License;
using CyroTix.Server.Configuration.Lib.Util;
using TransChild = CyroTix.DefLib.Access.Db.TransChild;
using UTransChild = CyroTix.DefLib.Access.Db.UTransChild;

namespace CyroTix.DBLayer.Traditional.API
{
    public class DefLibApi : IDefLibApiScripting
    {
        public static readonly IDefLibApiScripting Instance = new DefLibApi();

        /// <summary> Is Object Cat Global (e.g. Besonderheiten oder Overhead)?
        /// </summary>
        /// <remarks> Global Cats are independent Cats
        /// </remarks>
        /// <param name="env">Rule environment</param>
        /// <param name="defno">Table no.</param>
        /// <returns>TRUE = Cat is Global; FALSE = Cat is Type Term or invalid Table</returns>
        public bool IsObjCatGlobal(IAppContext env, int defno)
        {
            // Only a DefDbObjCat can be global. An unknown table or any other table kind gives
            // false.
            return (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out var defDb) &&
                    defDb is DefDbObjCat dbobjcat &&
                    dbobjcat.IsGlobal);
        }

        /// <summary>
        /// Return whether the given defno contains multi-language fields
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// True if the table at the given defno contains multi language fields
        /// Otherwise false</returns>
        /// <remarks>
        /// At the moment it's only supported by object cats 
        /// </remarks>
        public bool IsMultiLang(IAppContext env, int defno)
        {
            // Multi-language is reported only when the install has at least two languages. A null
            // or single-language list short-circuits to false before the table is looked up.
            var langs = CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.InstallIdFromThread());
            if (null == langs || langs.Length <= 1)
                return false;
            // Only object catalogs (DefDbObjCat) can report multi-language. Other table kinds
            // always give false.
            return (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out var defDb) &&
                    defDb is DefDbObjCat &&
                    defDb.IsMultiLang);
        }

        /// <summary>
        /// Return whether the given defno / field id contains multi-language fields
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <param name="fId">Field ID</param>
        /// <returns>
        /// True if the object one of the system languages
        /// Otherwise false
        /// </returns>
        /// <remarks>
        /// At the moment it's only supported by object cats
        /// </remarks>
        public bool IsMultiLangField(IAppContext env, int defno, int fId)
        {
            // The same install-language gate as in IsMultiLang: fewer than two languages means
            // false.
            var langs = CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.InstallIdFromThread());
            if (null == langs || langs.Length <= 1)
                return false;
            // Unlike IsMultiLang, this does not restrict the table kind. Any table's field flag is
            // returned.
            if (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out var defDb))
            {
                var field = defDb.FieldsFId(fId);
                if (field != null)
                    return field.IsMultiLang;
            }

            return false;
        }

        /// <summary>
        /// Return FId of a localized field
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <param name="fId">Field ID</param>
        /// <param name="locale">Wanted locale</param>
        /// <returns>
        /// FId of base field if defno doesn't exists
        /// FId of base field if the locale is wrong
        /// FId of base field if the wanted locale is same as core
        /// FId of localized field otherwise
        /// </returns>
        /// <remarks>
        /// At the moment it's only supported by object cats
        /// </remarks>
        public int FIdLang(IAppContext env, int defno, int fId, string locale)
        {
            DefDb defDb;
            // Both an unknown table and an unknown field return the given fId unchanged rather
            // than an error code.
            if(!(DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb)))
                return fId;
            if (defDb.FieldsFId(fId) == null)
                return fId;
            // An empty locale falls back to the two-letter language of the current thread's
            // security token.
            if(string.IsNullOrEmpty(locale))
                locale = SecurityToken.FromThread().TwoLetterIsoName;
            var langNo = LHLang.GetLangNo(locale);
            // The table and base field are known to exist at this point. GetLangFId decides which
            // FId to return for the language number.
            return defDb.FieldsFId(fId).GetLangFId(langNo);
        }

        /// <summary>
        /// Return FId of a currency repetition
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <param name="fId">Field ID</param>
        /// <param name="currency">Wanted currency</param>
        /// <returns>
        /// FId of base field if defno doesn't exists
        /// FId of base field if the currency is wrong
        /// FId of base field if the wanted currency is same as core
        /// FId of localized field otherwise
        /// </returns>
        public int FIdCurrency(IAppContext env, int defno, int fId, int? currency)
        {
            DefDb defDb;
            // As in FIdLang, an unknown table or field gives back the input fId.
            if (!(DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb)))
                return fId;
            if (defDb.FieldsFId(fId) == null)
                return fId;
            // A null currency falls back to the active currency of the current thread's security
            // token.
            if (!currency.HasValue)
                currency = (int)SecurityToken.FromThread().ActiveCurrency;
            // The nullable int is cast to LHCurrencies without a range check, so any integer is
            // passed on as is.
            return defDb.FieldsFId(fId).GetCurrencyFId((LHCurrencies)currency.Value);
        }

        /// <summary>
        /// Return FId of a field which is the currency reference
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// FId of a field which is the currency reference or 0 if there is no such field or defno doesn't exists
        /// </returns>
        public int FIdCurrencyReference(IAppContext env, int defno)
        {
            DefDb defDb;
            if (!(DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb)))
                return 0;
            // Only the first field flagged as currency reference counts. If none is flagged, the
            // result is 0.
            var field = defDb.Fields.FirstOrDefault(f => f.IsCurrencyReference);
            return null == field ? 0 : field.FId;
        }

        /// <summary>
        /// Return all Def no with the given Hierarchie.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="hiera">Hierarchie Name</param>
        /// <param name="sortparentstochildren">if true the list is sorted from parent to child otherwise vice versa</param>
        /// <returns>
        /// List of Def no with this Hierarchie
        /// </returns>
        /// <remarks>
        /// Don't edit the list returned by this method.
        /// </remarks>
        public IList<int> GetDefNosForHierachy(IAppContext env, string hiera, bool sortparentstochildren)
        {
            var result = new List<int>();

            DefDbWorld world = DefDbWorld.CreateDefDbWorld();
            // Hierarchy trees are keyed by the hierarchy name plus "Tree". For example, "Region"
            // is looked up as "RegionTree".
            string hiraName = hiera + "Tree";

            // The first hierarchy whose trees contain that key decides the table. Later
            // hierarchies with the same tree name are ignored.
            HierarchyTree hierarchyTree = world.HiraStructure.Hierarchies.FirstOrDefault(hierarchy => hierarchy.FmTrees.ContainsKey(hiraName));
            if (hierarchyTree == null)
                return result;
            // The false argument asks for table numbers rather than field ids. The result is
            // copied into a new list.
            return world.HiraStructure.GetHierarchyOfOneTreeView(hierarchyTree.DefDb.TableNo, hiera, false, sortparentstochildren).ToList();
        }

        /// <summary>
        /// Return all Def no with the given Hierarchie and specific Def no.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="hiera">Hierarchie Name</param>
        /// <param name="sortparentstochildren">if true the list is sorted from parent to child otherwise vice versa</param>
        /// <param name="defno">Def n of table in which to search for the hierarchies</param>
        /// <returns>
        /// List of Def no with this Hierarchie
        /// </returns>
        /// <remarks>
        /// Don't edit the list returned by this method.
        /// </remarks>
        public IList<int> GetDefNosForHierachy2(IAppContext env, string hiera, bool sortparentstochildren, int? defno)
        {
            var result = new List<int>();
            DefDbWorld world = DefDbWorld.CreateDefDbWorld();
            string hiraName = hiera + "Tree";

            HierarchyTree hierarchyTree = world.HiraStructure.Hierarchies.FirstOrDefault(hierarchy => hierarchy.FmTrees.ContainsKey(hiraName));
            if(null == hierarchyTree)
                return result;

            // An explicit defno overrides the table that owns the matching tree. The tree still
            // has to exist somewhere, or the empty list is returned.
            var defnoToUse = defno ??  hierarchyTree.DefDb.TableNo;
            return world.HiraStructure.GetHierarchyOfOneTreeView(defnoToUse, hiera, false, sortparentstochildren).ToList();
        }

        /// <summary>
        /// Returns the field ids along the named hierarchy of one table. An unknown table, a table
        /// without a hierarchy tree, or a tree name that is not present gives an empty list.
        /// </summary>
        public IList<int> GetFidsForHierachy(IAppContext env, int defno, string hiera, bool sortparentstochildren)
        {
            var result = new List<int>();
            DefDbWorld world = DefDbWorld.CreateDefDbWorld();
            if (!world.Tables.TryGetValue(defno, out _))
                return result;

            var hierarchyTree = world.HiraStructure.GetHierarchyTree(defno);
            if (hierarchyTree == null)
                return result;

            string hiraName = hiera + "Tree";

            if (hierarchyTree.FmTrees.ContainsKey(hiraName))
                return world.HiraStructure.GetHierarchyOfOneTreeView(defno, hiera, true, sortparentstochildren).ToList();
            return result;
        }

        /// <summary>
        /// Retrieve whether the given defno is a valid Catalog (e.g. Unternehmen, Geschäftsjahr, etc.)
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// True if the table is an Catalog, Otherwise False
        /// </returns>
        public bool IsCatalog(IAppContext env, int defno)
        {
            DefDbObjCat obj;
            return DefDbWorld.CreateDefDbWorld().Catalogs.TryGetValue(defno, out obj);
        }

        /// <summary>
        /// Returns whether the given defno is a double-sided relation
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// True if the table is a double-sided trans, otherwise false
        /// </returns>
        public bool IsDoubleSidedTrans(IAppContext env, int defno)
        {
            DefDb defDb;
            if (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb))
            {
                var transTable = defDb as DefDbTrans;
                return transTable != null && transTable.IsDoubleSidedTrans;
            }

            return false;
        }
        /// <summary>
        /// Returns the defno of the other side in a double-sided relation
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// DefNo of the closest parent a of double-sided relation
        /// </returns>
        public int OtherSideObjCatDefNo(IAppContext env, int defno)
        {
            // Table numbers below 1 are rejected with a log entry and 0.
            if (defno < 1)
            {
                DebugLog.Log(env, LogCategories.Error, "OtherSideObjCatDefNo", "defno {0} not valid", defno);
                return 0;
            }
            // The indexer is used here, not TryGetValue, so the table is expected to exist once
            // defno >= 1.
            var transTable = DefDbWorld.CreateDefDbWorld().Tables[defno] as DefDbTrans;
            if (transTable != null && transTable.IsDoubleSidedTrans)
            {
                // A mirroring trans answers with the parent of its unmirrored counterpart. The
                // other side answers with the parent of its mirrored counterpart. A missing parent
                // is logged and gives 0.
                if (transTable.IsMirroringTrans)
                {
                    if (transTable.UnmirroredParent != null)
                        return transTable.UnmirroredParent.TableNo;
                    DebugLog.Log(env, LogCategories.Error, "OtherSideObjCatDefNo", "ObjCat parent for defno {0} ({1}) is not defined", transTable.UnmirroredTrans.TableNo, defno);
                    return 0;
                }
                if (transTable.MirroredParent != null)
                    return transTable.MirroredParent.TableNo;
                DebugLog.Log(env, LogCategories.Error, "OtherSideObjCatDefNo", "ObjCat parent for defno {0} ({1}) is not defined", transTable.MirroredTrans.TableNo, defno);
                return 0;
            }

            DebugLog.Log(env, LogCategories.Error, "OtherSideObjCatDefNo", "defno {0} is not a double sided trans", defno);
            return 0;
        }

        /// <summary>
        /// Returns the defno of the other side in a double-sided relation
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// DefNo of the closest parent a of double-sided relation
        /// </returns>
        public int OtherSideTransDefNo(IAppContext env, int defno)
        {
            if (defno < 1)
            {
                DebugLog.Log(env, LogCategories.Error, "OtherSideTransDefNo", "defno {0} not valid", defno);
                return 0;
            }
            // The indexer is used here too, so an unknown positive defno does not fall back to 0.
            var transTable = DefDbWorld.CreateDefDbWorld().Tables[defno] as DefDbTrans;
            if (transTable != null && transTable.IsDoubleSidedTrans)
            {
                // Unlike OtherSideObjCatDefNo, this returns the counterpart trans table itself,
                // not its parent.
                if (transTable.IsMirroringTrans)
                    return transTable.UnmirroredTrans.TableNo;
                return transTable.MirroredTrans.TableNo;
            }

            DebugLog.Log(env, LogCategories.Error, "OtherSideTransDefNo", "defno {0} is not a double sided trans", defno);
            return 0;
        }

        /// <summary> Retrieve the defno of the cat part.
        /// If its a single sided trans it is itself.
        /// If its a double sided trans the first part is returned.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>Part Int or -1 if the table is not a trans</returns>
        public int MainSideCatDefNo(IAppContext env, int defno)
        {
            // There is no defno < 1 guard here, and the table is read through the indexer.
            var transTable = DefDbWorld.CreateDefDbWorld().Tables[defno] as DefDbTrans;
            if (transTable != null && transTable.IsDoubleSidedTrans)
            {
                // For a double-sided trans, the unmirrored side is the main side, whichever side
                // was passed in.
                return transTable.UnmirroredTrans.TableNo;
            }
            // A single-sided trans is its own main side. Any non-trans table gives -1, not 0.
            return transTable != null ? transTable.TableNo : -1;
        }

        /// <summary>
        /// Retrieve weather the given defno is a valid Object (e.g. Rechnung, KaufvertragSos, ..)
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>True if the table is an object, Otherwise False</returns>
        public bool IsObject(IAppContext env, int defno)
        {
            DefDbObject obj;
            return DefDbWorld.CreateDefDbWorld().Objects.TryGetValue(defno, out obj);
        }

        /// <summary>
        /// Check if a table is an object that uses new ressource manager (of Catalog)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno"></param>
        /// <returns></returns>
        public bool IsRessourceObject(IAppContext env, int defno)
        {
            DefDbObject obj;
            return DefDbWorld.CreateDefDbWorld().Objects.TryGetValue(defno, out obj) && obj.IsGlobal;
        }

        /// <summary>
        /// Retrieve whether the given defno is a valid Trans (e.g. Kauf, ..)
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>True if the table is an Trans, Otherwise False</returns>
        public bool IsTrans(IAppContext env, int defno)
        {
            DefDbTrans trans;
            return DefDbWorld.CreateDefDbWorld().Transes.TryGetValue(defno, out trans);
        }

        /// <summary>
        /// Retrieve whether the given defno is a valid UTrans (e.g. Käufer, ..)
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>True if the table is an UTrans, Otherwise False</returns>
        public bool IsUTrans(IAppContext env, int defno)
        {
            DefDbUTrans utrans;
            return DefDbWorld.CreateDefDbWorld().UTranses.TryGetValue(defno, out utrans);
        }

        /// <summary> Gets all UTransation allowed for a Object, Trans or Catalog
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>List of Def no with UTransactions</returns>
        /// <remarks>Don't edit the list returned by this method.</remarks>
        public IList<int> UTranses(IAppContext env, int defno)
        {
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            var result = new List<int>();

            DefDb table;
            // Only trans tables have allowed utranses. Anything else gives an empty list.
            if (defDbWorld.Tables.TryGetValue(defno, out table) && table is DefDbTrans)
            {
                result = ((DefDbTrans)table).AllowedUTranses(UTransAllowed).ToList();
            }
            return result;
        }

        /// <summary>
        /// A utrans is allowed only when both parent and child are present and the license check
        /// passes for that parent/child pair in the given install.
        /// </summary>
        private static bool UTransAllowed(string installId, DefDbObjCat parentTbl, DefDbTrans childTbl)
        {
            if (null == parentTbl)
                return false;
            if (null == childTbl)
                return false;
            return LicenseGuard.IsTransLicensed(parentTbl.TableNo, childTbl.TableNo, installId);
        }

        ///<summary>
        /// Ruft alle Hauptverträge die aktuell dem UTrans nach SQL zugeordnet sind ab
        ///</summary>
        /// <param name="env">Context</param>
        /// <param name="transDbTableNo">UTrans Das die TableNo des Utrans (kann auch direkt als Select gelesen werden)</param>
        ///<param name="transDbTableChildParentTableNo">Articles are in multiple define tables. Its not possible to decide from the given transDbTableNo to which define table the transDbTableNo is assigned. So we have to add the calling define table number.</param>
        ///<returns></returns>
        public IList<int> GetOTransTableNumbers(IAppContext env, int transDbTableNo, int transDbTableChildParentTableNo)
        {
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            // -1 means "any parent", and the match is only on the utrans child. Any other value
            // also requires the utrans parent to equal it, because one child table can hang under
            // several parents.
            return transDbTableChildParentTableNo == -1 
                ? defDbWorld.Tables.Where(tbl => (tbl.Value is DefDbUTrans t) && (t.Child.TableNo == transDbTableNo)).Select(ut => ((DefDbUTrans)ut.Value).OTrans.TableNo).ToList()
                : defDbWorld.Tables.Where(tbl => (tbl.Value is DefDbUTrans t) && (t.Child.TableNo == transDbTableNo) && (t.Parent.TableNo == transDbTableChildParentTableNo)).Select(ut => ((DefDbUTrans)ut.Value).OTrans.TableNo).ToList();
        }

        /// <summary>
        /// Return all DefNo's of Trabsactions which should be in the DefFile.
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// List with DefNo's of allowed Transactions
        /// </returns>
        public IList<int> AllTransDefFileNo(IAppContext env, int defno)
        {
            DefDb table;
            if (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out table))
            {
                var defDbObjCat = table as DefDbObjCat;
                if (null != defDbObjCat)
                {
                    // Only transes that are physical children of this catalog are listed, in
                    // TransesDefNo order.
                    return defDbObjCat.TransesDefNo.Where(defDbObjCat.IsTransPhysicalChild).ToList();
                }
            }
            return new List<int>();
        }

        /// <summary> Get Name of an Table, Fields or Relation.
        ///           Return any valid defnummer name (case sensitive).
        ///           Die Funktionalität sollte nach Möglichkeit nicht mehr benutzt werden (genauso DbTblName, FlDescription ...),
        ///           da über die Funktion der Umweg vom DarstellungsName zum DB-Namen gegangen wird.
        ///           Sollte man Bedarf haben, sollte eine neue Funktion erstellt werden, die direkt von einem Namen auf das andere zugreifen zu können.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>String</returns>
        public string TblName(IAppContext env, int defno)
        {
            DefDb defDb;
            return !DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb) ? "" : (string)defDb.Name;
        }

        /// <summary>
        /// Ruft das Plural des Objektes ab. Wenn kein Plural definiert ist wird der Name zurückgegeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>Plural des Definionsobjektes</returns>
        public string TblPlural(IAppContext env, int defno)
        {
            DefDb defDb;
            if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb))
                return "";
            // The plural is preferred, then the name, then "". A plural or name that turns into an
            // empty string counts as missing.
            if (!string.IsNullOrEmpty(defDb.Plural?.ToString()))
                return (string)defDb.Plural;
            return string.IsNullOrEmpty(defDb.Name?.ToString()) ? "" : (string)defDb.Name;
        }

        /// <summary>
        /// Ruft das Singular des Objektes ab. Wenn kein Singular definiert ist wird der Name des Objektes zurückgegeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>Singular des Definionsobjektes</returns>
        public string TblSingular(IAppContext env, int defno)
        {
            DefDb defDb;
            if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb))
                return "";
            // The fallback order is the same as in TblPlural: singular, then name, then "".
            if (!string.IsNullOrEmpty(defDb.Singular?.ToString()))
                return (string)defDb.Singular;
            return string.IsNullOrEmpty(defDb.Name?.ToString()) ? "" : (string)defDb.Name;
        }

        /// <summary> Return List of Deffields of defno.</summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// List with DefNos for any valid defnummer
        /// </returns>
        public IList<DefField> Fields(IAppContext env, int defno)
        {
            // A table number of 0 is logged and answered with null, not with an empty list.
            // Callers must null-check the result.
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllDefFields", "Invalid Tablenumber 0");
                return null;
            }
	
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            // An unknown table also gives null after logging, so the later TryGetValue only
            // repeats a check that has already passed.
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllDefFields", "Invalid Tablenumber " + defno);
                return null;
            }

            DefDb defDb;
            if (defDbWorld.Tables.TryGetValue(defno, out defDb))
                return (from field in (from field in defDb.Fields where field.FId == field.CoreFId select new DefField(defDb, field.FId)).ToList() orderby field.FId select field).ToList();
            return null;
        }

        /// <summary> Gibt einen Vektor mit allen FIds einer Tabelle zurück.</summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>
        /// List with DefNos for any valid defnummer
        /// </returns>
        public IList<int> GetAllFIds(IAppContext env, int defno)
        {
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllFIds", "Invalid Tablenumber 0");
                return null;
            }
	
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllFIds", "Invalid Tablenumber " + defno);
                return null;
            }

            DefDb defDb;
            if (defDbWorld.Tables.TryGetValue(defno, out defDb))
                return defDb.CoreFieldIds.Select(fid => fid).ToList();
            return null;
        }

        /// <summary> Ruft eine Vector mit allen DefField-Objekten einer genannten Tabelle
        ///           zurück, die den angegebenen Tag besitzen.
        /// </summary>
        /// <remarks>
        ///           Die Felder werden nach ihrer FId aufsteigend sortiert.
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="tagname">Tag Id</param>
        /// <param name="defno">Table No.</param>
        /// <returns>List of DefFields</returns>
        public IList<DefField> FieldsWithNamedTag(IAppContext env, string tagname, int defno)
        {
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllDefFieldsFromNamedTag", "Invalid Tablenumber 0");
                return null;
            }
	
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllDefFieldsFromNamedTag", "Invalid Tablenumber " + defno);
                return null;
            }
            // Tagged fields come back in the order AllTaggedDefFields gives them. This method does
            // not sort them.
            return defDbWorld.AllTaggedDefFields(defno, tagname).ToList();
        }

        /// <summary> Ruft eine Vector mit allen FIds einer genannten Tabelle
        ///      zurück, die den angegebenen Tag besitzen.
        /// </summary>
        /// <remarks>
        ///          Die FIds werden aufsteigend sortiert.
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="tagname">Tag Id</param>
        /// <param name="defno">Table No.</param>
        /// <returns>List of field Ids</returns>
        public IList<int> FIdsWithNamedTag(IAppContext env, string tagname, int defno)
        {
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllFIdsFromNamedTag", "Invalid Tablenumber 0");
                return null;
            }
	
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetAllFIdsFromNamedTag", "Invalid Tablenumber " + defno);
                return null;
            }
            return defDbWorld.AllTaggedFieldIds(defno, tagname).ToList();
        }

        /// <summary> Ruft die FId des ersten DefField-Objekt einer angegebenen Tabelle
        ///           
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tagname">Tag Id</param>
        /// <param name="tagvalue">Tag Value</param>
        /// <param name="defno">Table No.</param>
        /// <returns>Field Id</returns>
        public int FIdWithTagNameAndValue(IAppContext env, string tagname, string tagvalue, int defno)
        {
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetFIdFromTagNameAndValue", "Invalid Tablenumber 0");
                return 0;
            }
	
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetFIdFromTagNameAndValue", "Invalid Tablenumber " + defno);
                return 0;
            }
            // With no matching field, the result is 0, so an FId of 0 cannot be told apart from
            // "not found".
            return defDbWorld.AvailableTaggedDefFieldsWithValue(defno, tagname, tagvalue).FirstOrDefault()?.FId ?? 0;
        }

        /// <summary> Ruft das erste DefField-Objekt einer angegebenen Tabelle
        ///          zurück, die den angegebenen Tag besitzen.
        ///          
        /// </summary>
        /// <remarks>
        ///           Da das DefField-Objekt in einen VOidPointer gerufen wird
        ///           muss es anschließend in den korrekten Datentyp gecastet werden!
        ///           Passiert das nicht --> wahrscheinlich Programmabbruch.
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="tagname">Tag Id</param>
        /// <param name="defno">Table No.</param>
        /// <returns>DefField or null</returns>
        public DefField FirstFieldsWithNamedTag(IAppContext env, string tagname, int defno)
        {
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetFirstDefFieldFromNamedTag", "Invalid Tablenumber 0");
                return null;
            }
	
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetFirstDefFieldFromNamedTag", "Invalid Tablenumber " + defno);
                return null;
            }
            return defDbWorld.AllTaggedDefFields(defno, tagname).FirstOrDefault();
        }

        /// <summary> Ruft das DefField-Objekt einer angegebenen Tabelle
        ///          zurück, die den angegebenen Tag besitzen.
        ///          
        /// </summary>
        /// <remarks>
        ///           Da das DefField-Objekt in einen VOidPointer gerufen wird
        ///           muss es anschließend in den korrekten Datentyp gecastet werden!
        ///           Passiert das nicht --> wahrscheinlich Programmabbruch.
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="tagname">Tag Id</param>
        /// <param name="tagvalue">Tag Value</param>
        /// <param name="defno">Table No.</param>
        /// <returns>DefField or null</returns>
        public DefField DefFieldWithTagNameAndValue(IAppContext env, string tagname, string tagvalue, int defno)
        {
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetDefFieldFromTagNameAndValue", "Invalid Tablenumber 0");
                return null;
            }
	
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetDefFieldFromTagNameAndValue", "Invalid Tablenumber " + defno);
                return null;
            }
            return defDbWorld.AvailableTaggedDefFieldsWithValue(defno, tagname, tagvalue).FirstOrDefault();
        }

        /// <summary> Ruft die erste FId des  DefField-Objekt einer angegebenen Tabelle
        ///          zurück, die den angegebenen Tag besitzen.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tagname">Tag Id</param>
        /// <param name="defno">Table No.</param>
        /// <returns>Field Id</returns>
        public int FirstFIdsWithNamedTag(IAppContext env, string tagname, int defno)
        {
            if (defno == 0)
            {
                DebugLog.Log(env, LogCategories.Error, "GetFirstFIdFromNamedTag", "Invalid Tablenumber 0");
                return 0;
            }
            var defDbWorld = DefDbWorld.CreateDefDbWorld();
            if (!defDbWorld.Tables.ContainsKey(defno))
            {
                DebugLog.Log(env, LogCategories.Error, "GetFirstFIdFromNamedTag", "Invalid Tablenumber " + defno);
                return 0;
            }
            // The result is 0 when no field carries the tag, because FirstOrDefault on ints gives
            // 0.
            return defDbWorld.AllTaggedFieldIds(defno, tagname).FirstOrDefault();
        }

        /// <summary> Determine if the def file version supports this defno
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <returns>true if the table exists, otherwise false</returns>
        public bool ContainsTableNo(IAppContext env, int tableNo)
        {
            DefDb dummy;
            return DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out dummy);
        }

        /// <summary> Determine if the def table has this field id
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns></returns>
        public bool ContainsField(IAppContext env, int fId, int defno)
        {
            DefDbWorld defDbWorld = DefDbWorld.CreateDefDbWorld();
            bool containsField = false;

            DefDb defDb;
            if (defDbWorld.Tables.TryGetValue(defno, out defDb))
            {
                containsField = defDb.FieldsFId(fId) != null;
            }
            return containsField;
        }

        /// <summary> Determine if the def card view has this field id
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns></returns>
        public bool CardContainsField(IAppContext env, int fId, int defno)
        {
            // Card lookups use the view world of the current thread's token. Table lookups
            // elsewhere use the default DefDbWorld.
            var defView = DefUtils.DefView(SecurityToken.FromThread().DefWorld, defno);
            bool containsField = false;
            if (defView != null)
            {
                containsField = defView.CardView.AllCardFields.FirstOrDefault(x => x.FId == fId)!=null;
            }
            return containsField;
        }

        /// <summary> Ruft die Field vorgebene DefNo.
        /// Im Fehlerfall wird NULL zurück gegeben.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>Field</returns>
        public DefField Field(IAppContext env, int fId, int defno)
        {
            DefDb defDb;
            if (DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb))
                return new DefField(defDb, fId);
            return null;
        }

        /// <summary>
        /// Ruft alle, in der Trans-Defstruktur verfügbaren Trans ab, die der Benutzer anlegen darf
        /// </summary>
        /// <param name="env">Context</param>
        /// <returns>
        /// Liste mit DefNo's
        /// </returns>
        public IList<int> AllAvailableTransDefFileNo(IAppContext env)
        {
            // 0 and null are passed through unchanged to AvailableTranses.
            return DefDbRightsExtensions.AvailableTranses(DefDbWorld.CreateDefDbWorld(), 0, null).Keys.ToList();
        }

        /// <summary>
        /// Ruft alle, in der Object-Defstruktur verfügbaren Object ab, die der Benutzer anlegen darf
        /// </summary>
        /// <param name="env"></param>
        /// <param name="userId">Die User Id des Users für den man die Liste abruft.</param>
        /// <returns>
        /// Liste mit DefNo's
        /// </returns>
        public IList<int> AllAvailableObjectDefFileNo(IAppContext env, string userId)
        {
            // userId is not used. The list is always built for the current context.
            return AllAvailableObjectDefFileNo2(env);
        }

        public IList<int> AllAvailableObjectDefFileNo2(IAppContext env)
        {
            return DefDbRightsExtensions.AvailableObjects(DefDbWorld.CreateDefDbWorld(), null).Keys.ToList();
        }

        /// <summary>
        /// Ruft alle, in der Catalog-Defstruktur verfügbaren Catalog's ab, die der Benutzer anlegen darf
        /// </summary>
        /// <param name="env"></param>
        /// <param name="userId">Die User Id des Users für den man die Liste abruft. Null wenn man die Liste für den aktuellen Nutzer will</param>
        /// <returns>
        /// Liste mit DefNo's
        /// </returns>
        public IList<int> AllAvailableCatalogDefFileNo(IAppContext env, string userId)
        {
            // An empty userId is turned into null, which the doc comment describes as the current
            // user.
            return DefDbRightsExtensions.AvailableCatalogs(DefDbWorld.CreateDefDbWorld(), String.IsNullOrEmpty(userId) ? null : userId).Keys.ToList();
        }

        public IList<int> AllAvailableCatalogDefFileNo2(IAppContext env)
        {
            return DefDbRightsExtensions.AvailableCatalogs(DefDbWorld.CreateDefDbWorld(), null).Keys.ToList();
        }

        public string GetDefWorldName(IAppContext env)
        {
            return SecurityToken.FromThread().DefWorld;
        }

        /// <summary> Ruft den Datenbanktabellennamen einer DefNo ab.
        ///           Bei Open2Exit-Defobjekten ist der ABlock anzugeben.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defno">Table No.</param>
        /// <returns>string with table name or "" on error</returns>
        public string DbTblName(IAppContext env, int defno)
        {
            DefDb defDb;
            return !DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb) ? "" : defDb.DbTable;
        }

        /// <summary>
        /// Prüft ob der Schlüssel im Katalog vorhanden ist
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defCat">Katalog</param>
        /// <param name="key">Schlüssel des gesuchten Eintrags</param>
        /// <returns>TRUE wenn der Eintrag vorhanden ist. FALSE wenn der Katalog-Eintrag nicht gefunden wird </returns>
        public bool ContainsKey(IAppContext env, DefCat defCat, int key)
        {
            // This checks for a null catalog first, then for an empty one. An empty catalog gives
            // false without scanning.
            return defCat != null && defCat.Count > 0 &&
                defCat.DefCatMembers.Any(dcm => dcm.Key == key);
        }

        /// <summary>
        /// Prüft ob der Eintrag/Wert im  Katalog vorhanden ist
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defCat">Katalog</param>
        /// <param name="value">Eintrag/Wart des zu suchedne Katalogeintrags</param>
        /// <returns>TRUE wenn der Eintrag vorhanden ist. FALSE wenn der Katalog-Eintrag nicht gefunden wird </returns>
        public bool ContainsValue(IAppContext env, DefCat defCat, string value)
        {
            return defCat != null && defCat.Count > 0 &&
                defCat.DefCatMembers.Any(dcm => dcm.Value.ToString().ToLower() == value.ToLower());
        }

        /// <summary>
        /// Gibt das DefCatMember an genannter Position in einem DefCat zurück.
        /// Wenn der Katalog nicht vorhanden ist oder wo der Eintrag an der gesuchten Position nicht existiert, dann wird null zurück gegeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defCat">Der zu untersuchende Katalog</param>
        /// <param name="key">Der gesuchte Schlüssel des Katalogeintrags</param>
        /// <returns>DefCatMember oder null (wenn der DefCat nicht existiert oder die Position unbekannt ist)</returns>
        public DefCatMember Member(IAppContext env, DefCat defCat, int key)
        {
            return defCat?.DefCatMembers.Find(k => k.Key == key);
        }

        /// <summary>
        /// Gibt das DefCatMember der gesuchten Position in einem DefCat zurück.
        /// Wenn der Katalog nicht vorhanden ist oder wo der Eintrag an der gesuchten Position nicht existiert, dann wird null zurück gegeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defCat">Der zu untersuchende Katalog</param>
        /// <param name="value">Die gesuchte Katalogeintragphrase</param>
        /// <param name="locale">Aktuelles Locale - wird ggf für ein MultiLanguageSting benötigt</param>
        /// <returns>DefCatMember oder null (wenn der DefCat nicht existiert oder die Position unbekannt ist)</returns>
        public DefCatMember MemberByValue(IAppContext env, DefCat defCat, string value, string locale)
        {
            if (defCat == null)
                return null;

            //Wenn nix zugewiesen wird, gehen wir von englisch aus
            LHLangs lang = LHLangs.English;
            if (!string.IsNullOrEmpty(locale))
                lang = LangHelper.FromString(locale);

            // The match is exact and case-sensitive on the text for the chosen language, and the
            // first member found wins.
            return defCat.DefCatMembers.FirstOrDefault(member => member.Value.ToString(lang, false) == value);
        }

        /// <summary>
        /// Liefert eine Collection aller DefCatMembers zurück
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defCat">Der zu untersuchende Katalog</param>
        /// <returns>Lsite aller DefCatMembers</returns>
        public IList<DefCatMember> MemberList(IAppContext env, DefCat defCat)
        {
            return defCat?.DefCatMembers.ToList();
        }

        /// <summary> host command to get cat member with client </summary>
        /// <param name="env">Context</param>
        /// <param name="o">object</param>
        /// <returns>DefCatMember</returns>
        public DefCatMember CastObjectToDefCatMember(IAppContext env, object o)
        {
            return o as DefCatMember;
        }

        /// <summary> Schlüssel des DefCatMembers abfragen </summary>
        /// <param name="env">Context</param>
        /// <param name="defCatMember">DefCatMember Objekt mit den gesuchten Informationen</param>
        /// <returns>der tatsächliche Schlüssel des DefCatMember</returns>
        public int Key(IAppContext env, DefCatMember defCatMember)
        {
            // A null member gives key 0, which may also be a real key.
            return defCatMember?.Key ?? 0;
        }

        /// <summary> Wert des DefCatMembers abfragen
        ///           Anstelle dieser Funktion kann auch ToString() verwendet werden
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="defCatMember">DefCatMember Objekt mit den gesuchten Informationen</param>
        /// <param name="locale">Aktuelles Locale - wird ggf für ein MultiLanguageSting benötigt</param>
        /// <returns>wert des DefCatMember</returns>
        public string Value(IAppContext env, DefCatMember defCatMember, string locale)
        {
            if (defCatMember == null)
                return "";

            //Wenn nix zugewiesen wird, gehen wir von englisch aus
            LHLangs lang = LHLangs.English;
            if (!string.IsNullOrEmpty(locale))
                lang = LangHelper.FromString(locale);

            return defCatMember.Value.ToString(lang, false);
        }

        /// <summary> Beschreibung des DefCatMembers abfragen </summary>
        /// <param name="env">Context</param>
        /// <param name="defCatMember">DefCatMember Objekt mit den gesuchten Informationen</param>
        /// <returns>die tatsächliche Beschreibung des DefCatMember</returns>
        public string Description(IAppContext env, DefCatMember defCatMember)
        {
            return defCatMember != null ? (string)defCatMember.Description : "";
        }

        /// <summary> RegExp des DefCatMembers abfragen </summary>
        /// <param name="env">Context</param>
        /// <param name="defCatMember">DefCatMember Objekt mit den gesuchten Informationen</param>
        /// <returns>das tatsächliche RegExp des DefCatMember</returns>
        public string Pattern(IAppContext env, DefCatMember defCatMember)
        {
            return defCatMember != null ? defCatMember.Pattern : "";
        }

        /// <summary> Symbol des DefCatMembers abfragen </summary>
        /// <param name="env">Context</param>
        /// <param name="defCatMember">DefCatMember Objekt mit den gesuchten Informationen</param>
        /// <returns>das tatsächliche Symbol des DefCatMember</returns>
        public string Icon(IAppContext env, DefCatMember defCatMember)
        {
            return defCatMember != null ? defCatMember.Icon : "";
        }

        /// <summary> Retrieve the cat no if exists
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns></returns>
        public int CatalogTblNoWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            // 0 stands for an unknown field and for a field without a catalog.
            return (null != field && null != field.Catalog) ? field.Catalog.TableNo : 0;
        }
        public DefCat DefCatWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return (null != field) ? field.DefCat : null;
        }
        /// <summary> Ruft den  Hierarchiename des Feldes ab.
        ///           Der Hierarchiename ist optional. Soll an Feldern keine Hierarchie benutzt werden, ist er daher leer.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>hierarchie as string</returns>
        public string HiraNameWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return (null != field) ? field.Hira : "";
        }

        /// <summary> Überprüft ob Feld änderbar ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns> True = editierbar, False = nicht editierbar </returns>
        public bool IsEditableWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return null != field && field.IsEditable;
        }

        /// <summary> Checks if field is read only by definition
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>True if field is read only, otherwise false</returns>
        public bool IsReadOnlyWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            // An unknown field counts as read-only, so IsReadOnlyWithFid is not simply the
            // negation of IsEditableWithFid for missing fields.
            return null == field || !field.IsEditable;
        }

        /// <summary> Überprüft ob das Feld als Mußfeld gekennzeichnet ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>True = Mußfeld, False = Kannfeld. oder der Feldname falsch ist.</returns>
        public bool IsMandatoryWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return null != field && field.IsMandatory;
        }

        /// <summary> Überprüft ob das Feld mit einem Katalog verbunden ist und zwingen Katalog im Redactor verwendet.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>True = Mußfeld, False = Kannfeld. oder der Feldname falsch ist.</returns>
        public bool IsMandatoryCatalogWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return null != field && field.IsMandatoryCatalog;
        }

        /// <summary> Überprüft ob das Feld ein Datumsfeld ist.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>True = Datum, False = Kein Datum.</returns>
        public bool IsDateWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return null != field && field.FieldType == FieldType.Date;
        }

        /// <summary> Ruft die Anzeigeunbenennung sonderlich von Field ab.
        /// Die Anzeigeunbenennung ist eine von der Farblichen Kennzeichnung abweichende Feldbeschreibung
        /// Ist keinerlei Anzeigeunbenennung vorhanden, so wird ein leerer String zurück gegeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>label as string</returns>
        public string LabelWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return (null != field) ? (string)field.Name : "";
        }
        ///<summary>Ruft den Card Label Namen eines Feldes ab</summary>
        ///<param name="env">Context</param>
        ///<param name="fId">Field ID</param>
        ///<param name="defno">Table No.</param>
        ///<returns>Der Label Text der beim Feld definiert wurde</returns>
        public string CardLabelWithFid(IAppContext env, int fId, int defno)
        {
            // Each step in the chain may be null. Any missing view, card view, field or name gives
            // an empty string.
            return GetDefView(env, defno)?.CardView?.AllCardFields?.FirstOrDefault(field => field.FId == fId)?.Name ?? string.Empty;
        }

        /// <summary> Ruft Namen für Feld (für Tooltips oder Ähnliches) ab.
        ///           Der Feldname ist optional.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>tooltip as string</returns>
        public string TooltipWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return (null != field) ? (string)field.Tooltip : "";
        }
        
        /// <summary> Ruft den Kommentar für Feld (für Mouseover oder Ähnliches) ab.
        ///           Der Feldname ist optional.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">FieldID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>comment as string</returns>
        public string CommentWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return (null != field) ? (string)field.Comment : "";
        }

        /// <summary> Ruft die Länge des Feldes ab.
        /// Die Länge stellt ausschließlich die zu erwartende Page-/Zeichenlänge dar.
        /// Wird die Länge nicht angegeben, so ist die maximale Länge anzunehmen.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>length</returns>
        public int LengthWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            // A field without a length gives 0, the same as an unknown field.
            return null != field ? (field.Length ?? 0) : 0;
        }

        /// <summary> Ruft den Typ des Feldesab.
        /// True, wenn der Typ des Feldes zugesichert werden konnte. False, wenn die Zusicherung gescheitert ist.
        /// Im Fehlerfall ist Typ (länge) und progTyp (länge) zu ignorieren.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>typ as FieldType</returns>
        public int TypeWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            // An unknown table or field reports String rather than an error value, so callers cannot
            // tell "not found" from a real text field.
            if (null == field)
                return (int)FieldType.String;
            // The checks run in a fixed order. A linked catalog table (TableNo > 0) wins over a
            // non-empty DefCat, which wins over the field's own type. A field that has both a
            // catalog and a DefCat reports Catalog.
            if(field.Catalog != null && field.Catalog.TableNo > 0)
                return (int)FieldType.Catalog;
            if (null != field.DefCat && field.DefCat.Count > 0)
                return (int)FieldType.DefCat;
            return (int)field.FieldType;
        }

        /// <summary>
        /// Gibt die auszugebende Einheit des Feldes zurück
        ///  - Ist kein Wert bei diesem Feld für Einheit angegeben (Field::hasUnit ist false) so wird einfach ein "" zurück gegeben_
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Field ID</param>
        /// <param name="defno">Table No.</param>
        /// <returns>Unit as string</returns>
        public string UnitWithFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return null != field ? (string)field.Unit : "";
        }

        /// <summary> 
        /// <para> Get tag value of Field</para>
        /// <para> Get tag value form a def or trans or utrans depending on which version of this function
        /// is used. </para>
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Feld-ID</param>
        /// <param name="defno">Tabellen-ID</param>
        /// <param name="tagId">Id des Tags welcher vom der Feld abgerufen werden soll</param>
        /// <returns>Tag Value, null, if Tag not set</returns>
        public object TagValueWithFid(IAppContext env, int fId, int defno, string tagId)
        {
            Field field = GetField(defno, fId);
            // An empty tagId is normalized to null before the lookup.
            return null == field ? null : field.Tag(String.IsNullOrEmpty(tagId) ? null : tagId);
        }

        /// <summary> Prüft ob der gesuchte Tag am Feld definiert ist </summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Feld-ID</param>
        /// <param name="defno">Tabellen-ID</param>
        /// <param name="tagId">Id des Tags welcher vom der Feld abgerufen werden soll</param>
        /// <returns>TRUE wenn Tag existiert FALSE wenn Tag nicht existiert</returns>
        public bool TagExistsWithFid(IAppContext env, int fId, int defno, string tagId)
        {
            Field field = GetField(defno, fId);
            // A tag counts as present only if its value is non-null.
            return null != field && null != field.Tag(String.IsNullOrEmpty(tagId) ? null : tagId);
        }

        /// <summary>Determine if the field is internal based</summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Feld-ID</param>
        /// <param name="defno">Tabellen-ID</param>
        /// <remarks>
        /// <para> Fields of type internal are not used.</para>
        /// </remarks>
        /// <returns>TRUE if it's an internal field, otherwise FALSE</returns>
        public bool IsInternalWidthFid(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            // A field counts as internal if it is flagged internal or if its FId is strictly
            // between 100000 and 200000. For example, 150000 is internal, while 100000 and 200000
            // are not.
            return null != field && (field.IsInternal || (field.FId > 100000 && field.FId < 200000));
        }

        /// <summary> Origin haben nur Felder von der UTrans Tabelle ( 11000 - 12000 )Für diese soll herausgefunden werden ob sie vom Parent oder von dem Trans die Quelle für dieses Feld sind.</summary>
        /// <see cref="CyroTix.DefLib.Common.Enum.UTransFieldOrigin"></see>
        /// <param name="env">Context</param>
        /// <param name="fId">Feld-ID</param>
        /// <param name="defno">Tabellen-ID</param>
        /// <returns>
        /// True or False
        /// </returns>
        public bool UTransFieldOriginIsChild(IAppContext env, int fId, int defno)
        {
            DefDbUTrans trans = GetDefDbUTrans(defno);
            // Only utrans tables carry field origins. Other table kinds are logged and give false.
            if (null == trans)
            {
                DebugLog.Log(env, LogCategories.Error, "UTransFieldOriginIsChild", "defno " + defno + " is not a UTrans table (or no table at all)");
                return false;
            }
            Field field = trans.FieldsFId(fId);
            if (null == field)
            {
                DebugLog.Log(env, LogCategories.Error, "UTransFieldOriginIsChild", "fid " + fId + " is not valid for UTrans table " + defno);
                return false;
            }
            try
            {
                // If reading the origin throws, the exception is logged and the method returns
                // false.
                return field.Origin == UTransFieldOrigin.Child;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "UTransFieldOriginIsChild", "Not so well perceived programm situation");
            }
            return false;
        }

        /// <summary> Origin haben nur Felder von der UTrans Tabelle ( 11000 - 12000 )Für diese soll herausgefunden werden ob sie vom Parent oder von dem Trans die Quelle für dieses Feld sind.</summary>
        /// <see cref="CyroTix.DefLib.Common.Enum.UTransFieldOrigin"></see>
        /// <param name="env">Context</param>
        /// <param name="fId">Feld-ID</param>
        /// <param name="defno">Tabellen-ID</param>
        /// <returns>
        /// True or False
        /// </returns>
        public bool UTransFieldOriginIsParent(IAppContext env, int fId, int defno)
        {
            DefDbUTrans trans = GetDefDbUTrans(defno);
            if (null == trans)
            {
                DebugLog.Log(env, LogCategories.Error, "UTransFieldOriginIsParent", "defno " + defno + " is not a UTrans table (or no table at all)");
                return false;
            }
            Field field = trans.FieldsFId(fId);
            if (null == field)
            {
                DebugLog.Log(env, LogCategories.Error, "UTransFieldOriginIsParent", "fid " + fId + " is not valid for UTrans table " + defno);
                return false;
            }
            try
            {
                // Parent origin is checked the same way as child origin. A field can report false
                // for both.
                return field.Origin == UTransFieldOrigin.Parent;
            }
            catch (Exception e)
            {
                DebugLog.Log(env, e, "UTransFieldOriginIsParent", "Not so well perceived programm situation");
            }
            return false;
        }

        /// <summary>ruft alle tags eines Feldasob</summary>
        /// <param name="env">Context</param>
        /// <param name="fId">Feld-ID</param>
        /// <param name="defno">Tabellen-ID</param>
        /// <returns>List of tags</returns>
        public IList<string> GetTagNamesWithFId(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            // Tag names are returned only when the base field has at least one tag. They are read
            // from TagsDictionary, which may be null and then gives an empty list.
            return field != null && field.BaseField != null && field.BaseField.Tags != null && field.BaseField.Tags.Count > 0
                ? field.TagsDictionary?.Select(tag => tag.Key).ToList() ?? new List<string>()
                : new List<string>();
        }
        /// <summary> Returns column name for provided field</summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <returns> string</returns>
        public string DbColumnName(IAppContext env, int fId, int defno)
        {
            Field field = GetField(defno, fId);
            return null != field ? field.ColumnName : "";
        }

        /// <summary>
        /// Shared lookup for the fid-based getters. An unknown table or field gives null.
        /// </summary>
        private static Field GetField(int defno, int fId)
        {
            DefDb defDb;
            return DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb) ? defDb.FieldsFId(fId) : null;
        }

        /// <summary>
        /// A DefField is resolved again through its table number and FId in the current DefDbWorld.
        /// </summary>
        private static Field GetField(DefField defField)
        {
            if (null == defField) return null;
            DefDb defDb;
            return (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defField.Table.TableNo, out defDb))
                       ? null
                       : defDb.FieldsFId(defField.FId);
        }


        /// <summary>
        /// Check whether a Range (cp) exists
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public bool CpRangeExists(IAppContext env, int defno, string rangeName)
        {
            // Range lookups use the view world of the current thread's token.
            var world = DefViewWorld.CreateDefViewWorld(SecurityToken.FromThread().DefWorld);
            if (null == world)
                return false;
            var defView = world.Tables(defno);
            if (null == defView || null == defView.ErbView || null == defView.ErbView.Ranges)
                return false;
            // An empty rangeName matches only an unnamed range. Any other name is matched exactly
            // (ordinal).
            return defView.ErbView.Ranges.Any(r => string.IsNullOrEmpty(rangeName) ? string.IsNullOrEmpty(r.Name) : string.Compare(r.Name, rangeName, StringComparison.Ordinal) == 0);
        }

        /// <summary>
        /// Gets the field ids of a Range (cp)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public IList<int> CpRangeFields(IAppContext env, int defno, string rangeName)
        {
            var world = DefViewWorld.CreateDefViewWorld(SecurityToken.FromThread().DefWorld);
            if (null == world)
                return new List<int>();
            var defView = world.Tables(defno);

            if (null == defView || null == defView.ErbView || null == defView.ErbView.Ranges)
                return new List<int>();

            // For an empty name, the unnamed range is used if there is one, otherwise the first
            // range. First() throws if the range list is empty.
            if (string.IsNullOrEmpty(rangeName))
               return (defView.ErbView.Ranges.FirstOrDefault(r => string.IsNullOrEmpty(r.Name)) ?? defView.ErbView.Ranges.First()).Fields.Select(f => f.FId).ToList();

            // Named ranges are matched ordinally. An unknown name gives an empty list.
            var range = defView.ErbView.Ranges.FirstOrDefault(r => string.Compare(r.Name, rangeName, StringComparison.Ordinal) == 0);
            if (null != range)
                return range.Fields.Select(f => f.FId).ToList();

            return new List<int>();
        }

        /// <summary>
        /// Check whether a field exists in a Range (cp)
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public bool CpFieldExists(IAppContext env, int fId, int defno, string rangeName)
        {
            return null != GetErbField(defno, rangeName, fId);
        }

        /// <summary>
        /// Check whether a field label given in the CP
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public string CpFieldLabel(IAppContext env, int fId, int defno, string rangeName)
        {
            var field = GetErbField(defno, rangeName, fId);
            if (field != null)
                return field.Name == null ? "" : field.Name.ToString();
            return "";
        }

        /// <summary>
        /// Check whether a field tooltip given in the CP
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public string CpFieldTooltip(IAppContext env, int fId, int defno, string rangeName)
        {
            var field = GetErbField(defno, rangeName, fId);
            if (field != null)
                return field.Tooltip == null ? "" : field.Tooltip.ToString();
            return "";
        }

        /// <summary>
        /// Check whether a field unit given in the CP 
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public string CpFieldUnit(IAppContext env, int fId, int defno, string rangeName)
        {
            var field = GetErbField(defno, rangeName, fId);
            if (field != null)
                return field.Unit == null ? "" : field.Unit.ToString();
            return "";
        }

        /// <summary>
        /// Check whether a field view given in the CP 
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public string CpFieldView(IAppContext env, int fId, int defno, string rangeName)
        {
            var field = GetErbField(defno, rangeName, fId);
            if (field != null)
                return field.View == null ? "" : field.View.ToString();
            return "";
        }

        /// <summary>
        /// Check whether a field is mandator in the CP
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public bool CpFieldIsMandatory(IAppContext env, int fId, int defno, string rangeName)
        {
            var field = GetErbField(defno, rangeName, fId);
            return null != field ? field.IsMandatory : false;
        }

        /// <summary>
        /// Check whether a field is readonly in the CP
        /// </summary>
        /// <param name="env"></param>
        /// <param name="fId"></param>
        /// <param name="defno"></param>
        /// <param name="rangeName"></param>
        /// <returns></returns>
        public bool CpFieldIsReadonly(IAppContext env, int fId, int defno, string rangeName)
        {
            var field = GetErbField(defno, rangeName, fId);
            return null != field ? field.IsReadonly : false;
        }

        /// <summary>
        /// Shared lookup for the Cp* field getters. Range selection by name is left to
        /// ErbView.FieldByFid.
        /// </summary>
        private static ErbField GetErbField(int defno, string rangeName, int fId)
        {
            var world = DefViewWorld.CreateDefViewWorld(SecurityToken.FromThread().DefWorld);
            if (null == world)
                return null;
            var defView = world.Tables(defno);
            if (null == defView)
                return null;

            // Unlike CpRangeFields, this does not check ErbView for null.
            return defView.ErbView.FieldByFid(rangeName, fId);
        }

        /// <summary>
        /// Ruft die FId des DefField-Objektes ab
        /// </summary>
        /// <remarks>
        /// Die Funktion ist haup.tsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        /// den Objektpointer beim DefField-Objekt abgefragt haben.
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-Objekt</param>
        /// <returns>
        /// -1 im Fehlerfall
        /// Field-ID im Erfolgsfall
        /// </returns>
        public int FId(IAppContext env, DefField field)
        {
            // -1 marks a null field.
            return null != field ? field.FId : -1;
        }

        /// <summary> Ruft die Tabellen Def-Nummer des DefField-Objekt
        ///           FId des DefField-Objekt. 
        /// </summary>
        /// <remarks>
        /// Die Funktion ist haupsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        /// den Objektpointer beim DefField-Objekt abgefragt haben.
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-Objekt</param>
        /// <returns>
        /// -1 im Fehlerfall
        /// Table-ID im Erfolgsfall
        /// </returns>
        public int TableNo(IAppContext env, DefField field)
        {
            // -1 marks a null field, as in FId.
            return null != field ? field.Table.TableNo : -1;
        }

        /// <summary>
        /// Gibt den Katalog-Tabellennummer eines Feldes zurück
        /// - ist der Katalog unbekannt so wird 0 zurück gegeben
        /// </summary>
        /// <remarks>
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        /// den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>
        /// 0 wenn kein Katalog vorhanden ist
        /// Table-ID des Katalogs im Erfolgsfall
        /// </returns>
        public int CatalogTblNo(IAppContext env, DefField field)
        {
            return field.Catalog != null ? field.Catalog.TableNo : 0;
        }

        /// <summary>
        /// Gibt den Katalog eines Feldes zurück
        /// </summary>
        /// <remarks>
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        /// den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>Katalog</returns>
        public DefCat DefCat(IAppContext env, DefField field)
        {
            return (null != field) ? field.DefCat : null;
        }

        /// <summary> Ruft den  Hierarchiename des Feldes ab.
        ///            Der Hierarchiename ist optional. Soll an Feldern keine Hierarchie benutzt werden, ist er daher leer.
        ///            Ist die Hierarchie nicht vorhanden oder nicht bestimmbar, ist dieser leer
        /// </summary>
        /// <remarks>
        ///            Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///            den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>hiraname</returns>
        public string HiraName(IAppContext env, DefField field)
        {
            return null != field ? field.Hira : "";
        }

        /// <summary> Überprüft enie Editierbarkeit des DefFields ab.
        ///           Zurück gegeben wird:
        ///           true wenn der Eintrag editiert werden kann.
        ///           false, wenn der Eintrag nicht editiert werden kann oder ein Fehler bei der Abfrage auftritt
        /// </summary>
        /// <remarks>
        ///           Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///           den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>
        /// true = Editierbar,
        /// false = Nicht Editierbar oder Fehler
        /// </returns>
        public bool IsEditable(IAppContext env, DefField field)
        {
            return null != field && field.IsEditable;
        }

        /// <summary> Check if field is write protected 
        /// </summary>
        /// <remarks>
        ///           Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///           den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-Objekt</param>
        /// <returns>true if the field is write protected, otherwise false</returns>
        public bool IsReadOnly(IAppContext env, DefField field)
        {
            // A null field counts as read-only.
            return null == field || !field.IsEditable;
        }

        /// <summary> Überprüft ob das Feld als Mußfeld gekennzeichnet ist.
        ///           Zurück gegeben wird:
        ///           true wenn es ein Mußfeld ist.
        ///           false, wenn es ein Kannfeld ist oder ein Fehler bei der Abfrage auftritt
        /// </summary>
        /// <remarks>
        ///           Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///           den Objekt-Pointer beim DefField-Objekt abgefragt haben
        ///           
        ///           Mußfelder sind vor einer Transaktion mit einem Wert zu füllen. 
        ///           In den seltensten Fällen wird ein Mußfelder bei der Aktivierung auf Gültigkeit überprüft. 
        ///           (Notwendigkeit ABlock wird überprüft. Notwendigkeit TransCat in BasisTrans wird überprüt)
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>
        /// true = Muß,
        /// false = Kann oder Fehler
        /// </returns>
        public bool IsMandatory(IAppContext env, DefField field)
        {
            return null != field && field.IsMandatory;
        }

        /// <summary> Überprüft ob das Feld als Mußfeld gekennzeichnet ist.
        ///           Zurück gegeben wird:
        ///           true wenn es ein Mußfeld ist.
        ///           false, wenn es ein Kannfeld ist oder ein Fehler bei der Abfrage auftritt
        /// </summary>
        /// <remarks>
        ///           Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///           den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>
        /// true = Muß,
        /// false = Kann oder Fehler
        /// </returns>
        public bool IsMandatoryCatalog(IAppContext env, DefField field)
        {
            return null != field && field.IsMandatoryCatalog;
        }

        /// <summary> Ruft die Anzeigeunbenennung sonderlich von Field.
        ///           Die Anzeigeunbenennung ist eine von der Farblichen Kennzeichnung abweichende Feldbeschreibung.
        ///           Wird bei Trans die Anzeigeunbeschreibung eines geschlossenen Transfelds abgerufen erfolgt dieser
        ///           ssowohl mit dem optionalen Tabellenfeld ausgefüllt, wie auch im Feldinhalt beschriftet.
        ///           Ist ein Null-Pointer Return  vorhanden, so wird dann ein leerer String (kein null)
        ///           zurück gegeben
        /// </summary>
        /// <remarks>
        ///           Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///           den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>label as string</returns>
        public string Label(IAppContext env, DefField field)
        {
            return null != field ? field.Label : "";
        }

        /// <summary> Ruft den Feldkommentar zu Feld ab.</summary>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>tooltip as string</returns>
        public string Tooltip(IAppContext env, DefField field)
        {
            return null != field ? (string)field.Tooltip : "";
        }

        /// <summary> Ruft den Feldkommentar für Feld (für Mouseover oder Ähnliches) ab.
        ///           Der Feldname ist optional.
        /// </summary>
        /// <remarks>
        ///          Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///          den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>comment as string</returns>
        public string Comment(IAppContext env, DefField field)
        {
            return null != field ? (string)field.Comment : "";
        }

        /// <summary> Ruft die Länge des Feldes ab.
        ///           Die Länge stellt ausschließlich die zu erwartende Page-/Zeichenlänge dar.
        ///           Wird die Länge nicht angegeben, so ist die maximale Länge anzunehmen.
        /// </summary>
        /// <remarks>
        ///           Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///           den Objekt-Pointer beim DefField-Objekt abgefragt haben.
        ///           Die Funktion ist für Katalogfelder unbrauchbar und liefert 0 zurück.
        ///           Im Fehlerfall ist Typ (länge) und progTyp (länge) zu ignorieren.
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>length</returns>
        public int Length(IAppContext env, DefField field)
        {
            return null != field ? field.Length : 0;
        }

        /// <summary> Ruft den Typ des Feldesab.
        ///           True, wenn der Typ des Feldes zugesichert werden konnte. False, wenn die Zusicherung gescheitert ist.
        ///           Im Fehlerfall ist Typ (länge) und progTyp (länge) zu ignorieren.
        /// </summary>
        /// <remarks>
        ///           Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client
        ///           den Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>typ as FieldType</returns>
        public int Type(IAppContext env, DefField field)
        {
            // A null DefField reports Text, the same as an unknown field in TypeWithFid.
            if (null == field)
                return (int)FieldType.String;

            // The precedence is the same as in TypeWithFid: a catalog table first, then a
            // non-empty DefCat, then the stored FieldType.
            if (field.Catalog != null && field.Catalog.TableNo > 0)
                return (int)FieldType.Catalog;

            if (null != field.DefCat && field.DefCat.Count > 0)
                return (int)FieldType.DefCat;

            return (int)field.FieldType;
        }

        /// <summary>
        /// Gibt die auszugebende Einheit des Feldes zurück
        ///  - Ist kein Wert bei diesem Feld für Einheit angegeben (Field::hasUnit ist false) so wird einfach ein "" zurück gegeben
        ///  Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        ///  Objekt-Pointer beim DefField-Objekt abgefragt haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns>unit as string</returns>
        public string Unit(IAppContext env, DefField field)
        {
            return null != field ? field.Unit : "";
        }

        /// <summary> Tag eines Feldes ausgeben.
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        /// Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>TagValue as Object</returns>
        public object Tag(IAppContext env, DefField field, string tagId)
        {
            // The deprecated entry point logs an error on every call and then forwards to TagEx.
            DebugLog.Log(env, LogCategories.Error, "TagValueOld", "Brick is deprecated");
            return TagEx(env, field, tagId);
        }

        /// <summary>
        /// Tag eines Feldes ausgeben.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <param name="tagId">Tag Id</param>
        /// <returns>TagValue as string</returns>
        public string TagEx(IAppContext env, DefField field, string tagId)
        {
            // An empty tagId is normalized to null, and a null field gives null.
            return null == field ? null : field.Tag(String.IsNullOrEmpty(tagId) ? null : tagId);
        }

        /// <summary>
        /// Tag einer Tabelle ausgeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="tagId">Tag Id</param>
        /// <returns>TagValue as string</returns>
        public string DefTagValueEx(IAppContext env, int tableNo, string tagId)
        {
            // Table number 0 gives null without a lookup.
            if (tableNo == 0)
                return null;

            DefDb defDb;
            return !DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out defDb) ? null : defDb.Tag(String.IsNullOrEmpty(tagId) ? null : tagId);
        }

        /// <summary> Tag einer Def-Tabelle ausgeben.
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        /// Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>TagValue as Object</returns>
        public object DefTagValue(IAppContext env, int tableNo, string tagId)
        {
            // The deprecated entry point logs an error on every call and then forwards to
            // DefTagValueEx.
            DebugLog.Log(env, LogCategories.Error, "DefTagValueOld", "Brick is deprecated");
            return DefTagValueEx(env, tableNo, tagId);
        }

        /// <summary>
        /// Tag einer Trans-Tabelle ausgeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <param name="tagId">Tag Id</param>
        /// <returns>TagValue as string</returns>
        public string TransTagValueEx(IAppContext env, int tableNo, int transTableNo, string tagId)
        {
            // -1 for the table or 0 for the trans gives null. A table that is not an objcat, or a
            // trans that is not found, gives "" instead.
            if (tableNo == -1 || transTableNo == 0)
                return null;

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out defDb);
            var defDbCat = defDb as DefDbObjCat;
            if (defDbCat != null)
            {
                // All transes of the catalog are searched here, while TransTagExists and
                // GetTransTagNames consider only physical children.
                TransChild trans = defDbCat.Transes.FirstOrDefault(t => t.Trans.TableNo == transTableNo);
                return trans == null ? "" : trans.Tag(string.IsNullOrEmpty(tagId) ? null : tagId);
            }

            return "";
        }

        /// <summary> Tag einer Trans-Tabelle ausgeben.
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        /// Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>TagValue as Object</returns>
        public object TransTagValue(IAppContext env, int tableNo, int transTableNo, string tagId)
        {
            // The deprecated entry point logs an error on every call and then forwards to
            // TransTagValueEx.
            DebugLog.Log(env, LogCategories.Error, "TransTagValueOld", "Brick is deprecated");
            return TransTagValueEx(env, tableNo, transTableNo, tagId);
        }

        /// <summary>
        /// Tag einer UTrans-Tabelle ausgeben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <param name="utransTableNo">UTrans Table No.</param>
        /// <param name="tagId">Tag Id</param>
        /// <returns>TagValue as string</returns>
        public string UTransTagValueEx(IAppContext env, int transTableNo, int utransTableNo, string tagId)
        {
            // The rule is the same as for transes: the guard values give null, and a missing
            // utrans or a non-trans table gives "".
            if (transTableNo == -1 || utransTableNo == 0)
                return null;

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(transTableNo, out defDb);
            var defDbTrans = defDb as DefDbTrans;
            if (defDbTrans != null)
            {
                UTransChild utrans = defDbTrans.UTranses.FirstOrDefault(t => t.UTrans.TableNo == utransTableNo);
                return utrans == null ? "" : utrans.Tag(string.IsNullOrEmpty(tagId) ? null : tagId);
            }

            return "";
        }

        /// <summary> Tag einer UTrans-Tabelle ausgeben.
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        /// Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <param name="utransTableNo">UTrans Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>TagValue as Object</returns>
        public object UTransTagValue(IAppContext env, int transTableNo, int utransTableNo, string tagId)
        {
            // The deprecated entry point logs an error on every call and then forwards to
            // UTransTagValueEx.
            DebugLog.Log(env, LogCategories.Error, "UTransTagValueOld", "Brick is deprecated");
            return UTransTagValueEx(env, transTableNo, utransTableNo, tagId);
        }

        /// <summary> Tag eines Feldes existiert.
        ///  Ergebnis ist true, falls der Tag am Feld existiert.
        ///  Ergebnis ist false für nicht-existierende Tags
        ///  Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        ///  Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>true wenn der Tag am Feld existiert, false wenn der Tag am Feld nicht existiert</returns>
        public bool TagExists(IAppContext env, DefField field, string tagId)
        {
            // Unlike TagEx, tagId is passed on as given, without mapping empty to null.
            return null != field && null != field.Tag(tagId);
        }

        /// <summary> Tag einer Tabelle existiert.
        ///  War die Abfrage erfolgreich, so ist true, falls der Tag existiert. false für nicht-existierende Tags.
        /// </summary>
        ///  <remarks>
        /// ACHTUNG!! Sind keinerlei Tags vorhanden, so ist dennoch die Funktion weiterhin erfolgreich
        /// und geht von false zurück für die Frage, ob der abgefragte Tag verfügbar ist oder nicht.
        /// 
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        /// Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </remarks>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>true wenn der Tag existiert, false wenn der Tag nicht existiert</returns>
        public bool DefTagExists(IAppContext env, int tableNo, string tagId)
        {
            // Table number 0 or an empty tag name gives false without a lookup.
            if (tableNo == 0 || string.IsNullOrEmpty(tagId))
                return false;

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out defDb);
            return null != defDb?.Tag(tagId);
        }

        /// <summary>
        /// Holt alle verfügbaren Tag-Namen der Definitionottabelle
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <returns>Liste mit allen verfügbaren Tagnamen</returns>
        public IList<string> GetDefTagNames(IAppContext env, int tableNo)
        {
            if (tableNo == 0)
                return new List<string>();

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out defDb);
            // The key collection is copied, so callers can change the list.
            return null != defDb && defDb.TagsDictionary.Keys.Count > 0
                       ? new List<string>(defDb.TagsDictionary.Keys)
                       : new List<string>(); ;
        }

        /// <summary> Tag einer Tabelle existiert.
        ///  Ergebnis ist true, falls der Tag existiert, false für nicht-existierende Tags
        ///  Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        ///  Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>true wenn der Tag existiert, false wenn der Tag nicht existiert</returns>
        public bool TransTagExists(IAppContext env, int tableNo, int transTableNo, string tagId)
        {
            // Only transes that are physical children of the catalog are considered.
            if (tableNo == -1 || transTableNo == 0 || string.IsNullOrEmpty(tagId))
                return false;

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out defDb);
            var cat = defDb as DefDbObjCat;
            if (null != cat)
            {
                TransChild transd = cat.Transes.Where(t => cat.IsTransPhysicalChild(t.Trans.TableNo)).FirstOrDefault(t => t.Trans.TableNo == transTableNo);
                return null != transd && null != transd.Tag(tagId);
            }
            return false;
        }

        /// <summary>
        /// Holt alle verfügbaren Tag-Namen der Trans-Definitionstabelle
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <returns>Liste mit allen verfügbaren Tagnamen</returns>
        public IList<string> GetTransTagNames(IAppContext env, int tableNo, int transTableNo)
        {
            if (tableNo == -1 || transTableNo == 0)
                return new List<string>();

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out defDb);
            var cat = defDb as DefDbObjCat;
            if (null != cat)
            {
                TransChild trans = cat.Transes.Where(t => cat.IsTransPhysicalChild(t.Trans.TableNo)).FirstOrDefault(t => t.Trans.TableNo == transTableNo);
                return null == trans
                           ? new List<string>()
                           : new List<string>(trans.TagsDictionary.Keys);
            }
            return new List<string>(); ;
        }

        /// <summary> Tag einer UTrans-Tabelle existiert.
        /// Ergebnis ist true, falls der Tag existiert, false für nicht-existierende Tags
        /// Die Funktion ist hauptsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den
        /// Objekt-Pointer beim DefField-Objekt gerufen haben
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <param name="utransTableNo">UTrans Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <returns>true wenn der Tag existiert, false wenn der Tag nicht existiert</returns>
        public bool UTransTagExists(IAppContext env, int transTableNo, int utransTableNo, string tagId)
        {
            if (transTableNo == -1 || utransTableNo == 0 || string.IsNullOrEmpty(tagId))
                return false;

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(transTableNo, out defDb);
            var defDbTrans = defDb as DefDbTrans;
            if (defDbTrans != null)
            {
                UTransChild utrans = defDbTrans.UTranses.FirstOrDefault(t => t.UTrans.TableNo == utransTableNo);
                return null != utrans && null != utrans.Tag(tagId);
            }
            return false;
        }

        /// <summary>
        /// Holt alle verfügbaren Tag-Namen der UTrans-Definitionstabelle
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="transTableNo">>Trans Table No.</param>
        /// <param name="utransTableNo">UTrans Table No.</param>
        /// <returns>Liste mit allen verfügbaren Tagnamen</returns>
        public IList<string> GetUTransTagNames(IAppContext env, int transTableNo, int utransTableNo)
        {
            // This checks transTableNo against both -1 and 0. utransTableNo is not checked in
            // advance.
            if (transTableNo == -1 || transTableNo == 0)
                return new List<string>();

            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(transTableNo, out defDb);
            var defDbTrans = defDb as DefDbTrans;
            if (defDbTrans != null)
            {
                UTransChild utrans = defDbTrans.UTranses.FirstOrDefault(t => t.UTrans.TableNo == utransTableNo);
                return null == utrans ? new List<string>() : new List<string>(utrans.TagsDictionary.Keys);
            }
            return new List<string>(); ;
        }

        /// <summary> Ruft alles Defno's ab, die mit dem in der Ruleapi beschriebenen Tag gekennzeichenten sind.
        /// Optional ist der Tag mit einem Tagwert von der abzuprüfenen Tabelle verknüpft.
        /// Ist der Tagwert leer, so ist nur die Anwesenheit des Tags aber nicht die Anwesenheit eines bestimmten Tagwert zu prüfen
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tagId">Tag-ID</param>
        /// <param name="tagValue">Tag-Wert</param>
        /// <param name="noObjCat">Falls true dann wird diese Tabellenart ignoriert</param>
        /// /// <param name="noTrans">Falls true dann wird diese Tabellenart ignoriert</param>
        /// /// <param name="noUTrans">Falls true dann wird diese Tabellenart ignoriert</param>
        /// <returns>List of DefNos</returns>
        public IList<int> AllDefNoWithDefTag(IAppContext env, string tagId, string tagValue, bool? noObjCat, bool? noTrans,bool? noUTrans)
        {
            // A missing flag counts as true, so a call with all three flags null collects objects,
            // catalogs, transes and utranses alike.
            bool checkObjCat = (!noObjCat.HasValue || noObjCat.Value);
            bool checkTrans = (!noTrans.HasValue || noTrans.Value);
            bool checkUTrans = (!noUTrans.HasValue || noUTrans.Value);

            DefDbWorld defDbWorld = DefDbWorld.CreateDefDbWorld();
            List<int> defNosWithTag = new List<int>();

            List<DefDb> tables = new List<DefDb>();
            if (checkObjCat)
            {
                // Objects and catalogs are added under one flag, so either both kinds are searched
                // or neither is.
                tables.AddRange(defDbWorld.Objects.Values);
                tables.AddRange(defDbWorld.Catalogs.Values);
            }
            if (checkTrans)
            {
                tables.AddRange(defDbWorld.Transes.Values);
            }
            if (checkUTrans)
            {
                tables.AddRange(defDbWorld.UTranses.Values);
            }
            // The count is read once after the table list is filled, and the loop only reads that
            // list.
            int cConstTableNumber = tables.Count;
            for (int i = 0; i < cConstTableNumber; i++)
            {
                // An empty tagId is passed on as null, so an empty tag name and a null tag name
                // give the same lookup.
                string tagValueOfDef = tables[i].Tag(String.IsNullOrEmpty(tagId) ? null : tagId);
                if (null != tagValueOfDef)
                {
                    // With an empty tagValue, any table that has the tag at all is listed. With a
                    // non-empty tagValue, the stored value must match exactly (ordinal,
                    // case-sensitive).
                    if (!String.IsNullOrEmpty(tagValue))
                    {
                        if (string.Compare(tagValueOfDef, tagValue, StringComparison.Ordinal) == 0)
                        {
                            defNosWithTag.Add(tables[i].TableNo);
                        }
                    }
                    else
                    {
                        defNosWithTag.Add(tables[i].TableNo);
                    }
                }
            }
            return defNosWithTag;
        }

        /// <summary> Ruft alle Trans-Def-Nummern dieses ObjCats ab, die den gegebenen Tag (und Tag-Value definiert) abrufen
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <param name="tagValue">Tag-Value</param>
        /// <returns>List of DefNos</returns>
        public IList<int> AllTransesForObjCatWithDefTag(IAppContext env, int tableNo, string tagId, string tagValue)
        {
            DefDb defDb;
            DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(tableNo, out defDb);
            if (defDb == null)
                return new List<int>();

            var cat = defDb as DefDbObjCat;
            if (cat != null)
            {
                // The filter depends on what is given: tag plus value, then tag only, then value
                // only. With both empty, the list is empty. Only physical children are kept.
                if (!String.IsNullOrEmpty(tagId) && !String.IsNullOrEmpty(tagValue))
                {
                    return cat.GetTransesForTagIdAndValue(tagId, tagValue).Where(cat.IsTransPhysicalChild).ToList();
                }
                if (!String.IsNullOrEmpty(tagId))
                {
                    return cat.GetTransesForTagId(tagId).Where(cat.IsTransPhysicalChild).ToList();
                }
                if (!String.IsNullOrEmpty(tagValue))
                {
                    return cat.GetTransesForTagValue(tagValue).Where(cat.IsTransPhysicalChild).ToList();
                }
            }
            return new List<int>();
        }

        /// <summary> Ruft alle UTrans-Def-Nummern dieser Trans-Tabelle ab, die den gegebenen Tag (und Tag-Value definiert) abrufen
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="tableNo">Table No.</param>
        /// <param name="tagId">Tag-ID</param>
        /// <param name="tagValue">Tag-Wert</param>
        /// <returns>List of DefNos</returns>
        public IList<int> AllUTransesForTransWithDefTag(IAppContext env, int tableNo, string tagId, string tagValue)
        {
            DefDbWorld defDbWorld = DefDbWorld.CreateDefDbWorld();
            List<int> defNosWithTag = new List<int>();

            DefDb defDb;
            defDbWorld.Tables.TryGetValue(tableNo, out defDb);
            if (defDb == null)
                return defNosWithTag;

            var defDbTrans = defDb as DefDbTrans;
            if (defDbTrans != null)
            {
                // The precedence is the same as for transes: tag plus value, then tag, then value.
                // With both empty, the list is empty.
                if (!String.IsNullOrEmpty(tagId) && !String.IsNullOrEmpty(tagValue))
                {
                    return defDbTrans.GetUTransesForTagIdAndValue(tagId, tagValue).ToList();
                }
                if (!String.IsNullOrEmpty(tagId))
                {
                    return defDbTrans.GetUTransesForTagId(tagId).ToList();
                }
                if (!String.IsNullOrEmpty(tagValue))
                {
                    return defDbTrans.GetUTransesForTagValue(tagValue).ToList();
                }
            }
            return defNosWithTag;
        }
        /// <summary>
        /// Get all tags from a Cat member
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <returns></returns>
        public IList<KeyValuePair<string, string>> AllDefCatMemberTags(IAppContext env,DefCatMember defCatMember)
        {
            return defCatMember?.Tags.ToList() ?? new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Check if the DefCatMember has the tag
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public bool DefCatMemberTagExists(IAppContext env, DefCatMember defCatMember, string tagId)
        {
            // Member tag keys are looked up in lowercase. A null tagId throws.
            return defCatMember != null && defCatMember.Tags.ContainsKey(tagId.ToLower());
        }

        /// <summary>
        /// Get the value of the tag of the given def cat member
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCatMember"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public string DefCatMemberTagValue(IAppContext env, DefCatMember defCatMember, string tagId)
        {
            if (defCatMember == null)
                return null;
            string tagval;
            // A missing tag gives null. A tag that is present with a null value gives "", so the
            // two cases stay distinct.
            if (!defCatMember.Tags.TryGetValue(tagId.ToLower(), out tagval))
                return null;
            return tagval ?? "";
        }

        /// <summary>
        /// Get a list of members in a cat with the given tag
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public IList<DefCatMember> DefCatMemberMembersWithTag(IAppContext env, DefCat defCat, string tagId)
        {
            if (defCat == null || defCat.DefCatMembers == null)
                return new List<DefCatMember>();
            // The tag name is lowercased here, so callers may pass any case.
            return defCat.DefCatMembers.Where(dcm => dcm.Tags.ContainsKey(tagId.ToLower())).ToList();
        }

        /// <summary>
        /// Get a list of members in a cat with the given tag and a specific value of the tag
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        public IList<DefCatMember> DefCatMemberMembersWithTagAndValue(IAppContext env, DefCat defCat, string tagId, string tagValue)
        {
            if (defCat == null || defCat.DefCatMembers == null)
                return new List<DefCatMember>();
            return defCat.DefCatMembers.Where(dcm =>
                                    {
                                        string tagval;
                                        // The tag id is used as given, with no lowercasing here.
                                        // The keyed wrappers lowercase it before calling, but
                                        // direct callers must pass lowercase.
                                        if (!dcm.Tags.TryGetValue(tagId, out tagval))
                                            return false;
                                        // A null stored value is treated as "" and compared
                                        // exactly with tagValue.
                                        return (tagval ?? "") == tagValue;
                                    }).ToList();
        }

        /// <summary>
        /// Get a list of member keys in a cat with the given tag
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <returns></returns>
        public IList<int> DefCatMemberKeysWithTag(IAppContext env, DefCat defCat, string tagId)
        {
            return DefCatMemberMembersWithTag(env, defCat, tagId.ToLower()).Select(dcm => dcm.Key).ToList();
        }

        /// <summary>
        /// Get a list of member keys in a cat with the given tag and a specific value of the tag
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <returns></returns>
        public IList<int> DefCatMemberKeysWithTagAndValue(IAppContext env, DefCat defCat, string tagId, string tagValue)
        {
            return DefCatMemberMembersWithTagAndValue(env, defCat, tagId.ToLower(), tagValue).Select(dcm => dcm.Key).ToList();
        }

        /// <summary>
        /// Get a list of member strings in a cat with the given tag
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <param name="locale"></param>
        /// <returns></returns>
        public IList<string> DefCatMemberValuesWithTag(IAppContext env, DefCat defCat, string tagId, string locale)
        {
            // The locale is parsed directly, with no English fallback for an empty locale as in
            // Value.
            return DefCatMemberMembersWithTag(env, defCat, tagId.ToLower()).Select(dcm => dcm.Value.ToString(LangHelper.FromString(locale), false)).ToList();
        }

        /// <summary>
        /// Get a list of member strings in a cat with the given tag  and a specific value of the tag
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defCat"></param>
        /// <param name="tagId"></param>
        /// <param name="tagValue"></param>
        /// <param name="locale"></param>
        /// <returns></returns>
        public IList<string> DefCatMemberValuesWithTagAndValue(IAppContext env, DefCat defCat, string tagId, string tagValue, string locale)
        {
            return DefCatMemberMembersWithTagAndValue(env, defCat, tagId.ToLower(), tagValue).Select(dcm => dcm.Value.ToString(LangHelper.FromString(locale), false)).ToList();
        }

        /// <summary>
        /// DefField is internal based
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="field">DefField-objekt</param>
        /// <returns></returns>
        public bool IsInternal(IAppContext env, DefField field)
        {
            // This uses the same rule as IsInternalWidthFid: the internal flag, or an FId strictly
            // inside 100000..200000.
            return null != field && (field.IsInternal || (field.FId > 100000 && field.FId < 200000));
        }

        /// <summary> Die Funktion ist haupsächlich für Datenbankabfragen gedacht, die von der Hostmaschine über den Client den Objektpointer beim DefField-Objekt abgefragt haben.
        /// </summary>
        /// <param name="env">Context</param>
        /// <param name="o">Objektpointer beim DefField-Objekt</param>
        /// <returns>DefField Object</returns>
        public DefField CastObjectToDefField(IAppContext env, object o)
        {
            return o as DefField;
        }

        /// <summary> Returns column name for provided field</summary>
        /// <param name="env"></param>
        /// <param name="defField"></param>
        /// <returns> string</returns>
        public string DbColumnNameByDefField(IAppContext env, DefField defField)
        {
            Field field = GetField(defField);
            return null != field ? field.ColumnName : "";
        }

        /// <summary>
        /// Determine parent table no by trans no
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Trans defno</param>
        /// <returns></returns>
        public int ParentTblNo(IAppContext env, int defno)
        {
            DefDbUTrans trans = GetDefDbUTrans(defno);
            // 0 stands for a table that is not a utrans or that has no parent.
            return null != trans && null != trans.Parent ? trans.Parent.TableNo : 0;
        }

        /// <summary>
        /// Determine child table no by trans no
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Trans defno</param>
        /// <returns></returns>
        public int TransTblNo(IAppContext env, int defno)
        {
            DefDbUTrans trans = GetDefDbUTrans(defno);
            return null != trans && null != trans.Child ? trans.Child.TableNo : 0;
        }

        /// <summary>
        /// Determine other trans table no by trans no
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Trans defno</param>
        /// <returns></returns>
        public int OTransTblNo(IAppContext env, int defno)
        {
            DefDbUTrans trans = GetDefDbUTrans(defno);
            return null != trans && null != trans.OTrans ? trans.OTrans.TableNo : 0;
        }

        /// <summary>
        /// Only utrans tables are returned. Any other table kind gives null.
        /// </summary>
        private static DefDbUTrans GetDefDbUTrans(int defno)
        {
            DefDb defDb;
            return DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out defDb) ? defDb as DefDbUTrans : null;
        }

        /// <summary>
        /// Determine Type - Cat by tableNo
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Table no</param>
        /// <returns></returns>
        public bool IsTypeCat(IAppContext env, int defno)
        {
            // Objects are DefDbObjCat too, so they are excluded explicitly before the type-cat
            // flag is read.
            DefDbObjCat obj = GetDefDb(env, defno) as DefDbObjCat;
            // can only be a type cat if it's not an object
            if (obj is DefDbObject)
                return false;
            return null != obj && obj.IsTypeCat;
        }

        /// <summary>
        /// Determine Term - Cat by tableNo
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Table no</param>
        /// <returns></returns>
        public bool IsTermCat(IAppContext env, int defno)
        {
            DefDbObjCat obj = GetDefDb(env, defno) as DefDbObjCat;

            // can only be a term cat if it's not an object
            if (obj is DefDbObject)
                return false;

            return null != obj && obj.IsTermCat;
        }

        /// <summary>
        /// Get Object belonging to a Term or Type cat
        /// This can be used to get the object table of a term / type cat
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Table no</param>
        /// <returns>Object Table no</returns>
        public int GetObjForCat(IAppContext env, int defno)
        {
            DefDbObjCat obj = GetDefDb(env, defno) as DefDbObjCat;

            // can only be a type cat if it's not an object
            if (obj is DefDbObject)
                return 0;

            // The object table is returned only for term or type catalogs, and 0 otherwise.
            return (null != obj && null != obj.ObjTable && (obj.IsTermCat || obj.IsTypeCat)) ? obj.ObjTable.TableNo : 0;
        }

        /// <summary>
        /// Get TypeCat belonging to an object
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Table no</param>
        /// <returns>TypeCat Table no</returns>
        public int GetTypeCat(IAppContext env, int defno)
        {
            DefDb db = GetDefDb(env, defno);
            DefDbObject obj = db as DefDbObject;
            // For an object, its own type catalog is used. For a catalog, the type catalog of its
            // object table is used.
            if (null != obj)
                return null != obj.TypeCat ? obj.TypeCat.TableNo : 0;

            DefDbObjCat cat = db as DefDbObjCat;
            if (null != cat)
                return null != cat.ObjTable && null != ((DefDbObject)cat.ObjTable).TypeCat ? ((DefDbObject)cat.ObjTable).TypeCat.TableNo : 0;

            return 0;
        }

        /// <summary>
        /// Get TermCat belonging to an object
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Table no</param>
        /// <returns>TermCat Table no</returns>
        public int GetTermCat(IAppContext env, int defno)
        {
            DefDb db = GetDefDb(env, defno);

            DefDbObject obj = db as DefDbObject;
            if (null != obj)
                return null != obj.TermCat ? obj.TermCat.TableNo : 0;

            DefDbObjCat cat = db as DefDbObjCat;
            if (null != cat)
                return null != cat.ObjTable && null != ((DefDbObject)cat.ObjTable).TermCat ? ((DefDbObject)cat.ObjTable).TermCat.TableNo : 0;

            return 0;
        }

        private static DefDb GetDefDb(IAppContext env, int defno)
        {
            // -1 means the rule's current table. It is read from the environment's DefNo argument.
            if (defno == -1)
                defno = (int)env.Find(RuleArgNames.DefDbNo);

            DefDb db;
            return DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(defno, out db) ? db : null;
        }

        /// <summary>
        /// Gets the Tab name of a trans table
        /// </summary>
        /// <param name="env"></param>
        /// <param name="objTblNo">Object Table no.</param> 
        /// <param name="transTblNo">Trans Table no.</param>
        /// <returns>The name of current Tab with trans</returns>|
        public string GetTabName(IAppContext env, int objTblNo, int transTblNo)
        {
            DefView defView = DefUtils.DefView(SecurityToken.FromThread().DefWorld, objTblNo);
            if (defView == null)
                return null;
            // Trans 0 asks for the object's own view name rather than a tab.
            if (transTblNo == 0)
                return defView.Name;
            // The first card tab bound to the trans gives the name. Without one, the result is
            // null.
            return (defView?.CardView as CardViewObjCat)?.CardTabs?.FirstOrDefault(ct => ct.TransTableNo == transTblNo)?.Name;
        }

        /// <summary>
        /// Gets all valid trans tables of an object
        /// </summary>
        /// <param name="env"></param>
        /// <param name="objTblNo">Object Table no.</param>
        /// <returns>The transes associated with an object</returns>|
        public IList<int> CardViewTranses(IAppContext env, int objTblNo)
        {
            List<int> transes = new List<int>();
            DefView defView = DefUtils.DefView(SecurityToken.FromThread().DefWorld, objTblNo);
            
            var cardView = defView?.CardView as CardViewObjCat;
            if (cardView?.CardTabs == null)
                return transes;
            foreach (var ct in cardView.CardTabs)
            {
                // Tabs with trans number 0 are skipped. Duplicates across tabs are kept.
                if (ct.TransTableNo != 0)
                    transes.Add(ct.TransTableNo);
            }
            return transes;
        }

        /// <summary>
        /// Gets the cardrange fields of a specific range
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Object Table no.</param>
        /// <param name="rangeIdentifier">The Unique identifier</param>
        /// <returns>retrieved fields. Null if the range couldn't be retrieved or an error happenneds</returns>
        public IList<int> GetRangeFields(IAppContext env, int defno, string rangeIdentifier)
        {   
            var defView = DefViewWorld.CreateDefViewWorld().Tables(defno);
            if (defView == null)
                return null;
            var cardViewNormal = defView.CardView as CardViewNormal;
            CardRange range;
            if (cardViewNormal != null)
            {
                range = cardViewNormal.CardRanges.FirstOrDefault(r => r.Identifier == rangeIdentifier);
            }
            else
            {
                var cardViewObjCat = defView.CardView as CardViewObjCat;
                if (cardViewObjCat == null)
                    return null;
                // For objcat card views, only the first tab's ranges are searched.
                range = cardViewObjCat.CardTabs[0].CardRanges.FirstOrDefault(r => r.Identifier == rangeIdentifier);
            }
            if (range == null)
                return null;
            // Fields come back in the table's field order, not in the range's card order, and only
            // ids known to the table are kept.
            IEnumerable<Field> fields = defView.DefDb.Fields.Where(field => range.CardFields.FirstOrDefault(cf => cf.FId == field.FId) != null);
            IList<Field> listFields = fields as IList<Field> ?? fields.ToList();
            // An empty range gives null rather than an empty list.
            if (!listFields.Any())
                return null;
            return listFields.Select(f => f.FId).ToList();
        }

        /// <summary>
        /// Gets all available ranges for specific defno
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Object Table no.</param>
        /// <returns>List of range identifiers</returns>
        public IList<string> GetRangesId(IAppContext env, int defno)
        {
            DefView defView = DefViewWorld.CreateDefViewWorld().Tables(defno);
            if (defView == null)
                return null;
            var cardViewNormal = defView.CardView as CardViewNormal;
            if (cardViewNormal != null)
            {
               return new List<string>(cardViewNormal.CardRanges.Select(cr => cr.Identifier));
            }
            var cardViewObjCat = defView.CardView as CardViewObjCat;
            if (cardViewObjCat == null)
                return null;
            // Only the first tab's range identifiers are listed.
            return new List<string>(cardViewObjCat.CardTabs[0].CardRanges.Select(cr => cr.Identifier));
        }

        /// <summary>
        /// Gets the name of a specific card range
        /// </summary>
        /// <param name="env"></param>
        /// <param name="defno">Object Table no.</param>
        /// <param name="rangeId">The unique identifier of a card range</param>
        /// <returns>range name. Null if the range couldn't be retrieved</returns>
        public string GetRangeName(IAppContext env, int defno, string rangeId)
        {
            DefView defView = DefViewWorld.CreateDefViewWorld().Tables(defno);
            if (defView == null)
                return null;
            var cardViewNormal = defView.CardView as CardViewNormal;
            CardRange range;
            if (cardViewNormal != null)
            {
                range = cardViewNormal.CardRanges.FirstOrDefault(cr => cr.Identifier == rangeId);
            }
            else
            {
                var cardViewObjCat = defView.CardView as CardViewObjCat;
                if (cardViewObjCat == null)
                    return null;
                range = cardViewObjCat.CardTabs[0].CardRanges.FirstOrDefault(cr => cr.Identifier == rangeId);
            }
            return range?.Name?.ToString();
        }

        /// <summary>
        /// Gets DefTables for working with UTranses in Configurator for a trans table
        /// </summary>
        /// <param name="env"></param>
        /// <param name="transTblNo">Trans Table no.</param>
        /// <returns>Dictionary of UTransNames and their tablenumbers</returns>
        public IDictionary<string, int> CardViewUTranses(IAppContext env, int transTblNo)
        {
            var utranses = new Dictionary<string, int>();
            var cardViewNormal = DefUtils.DefView(SecurityToken.FromThread().DefWorld, transTblNo)?.CardView as CardViewNormal;
            if (cardViewNormal?.CardRanges == null)
                return utranses;
            foreach (var cr in cardViewNormal.CardRanges)
            {
                if (cr.UTrans != null)
                    utranses.Add(cr.Identifier, ((DefView)cr.UTrans).TableNo);
            }
            return utranses;
        }

        /// <summary>
        /// Gets the languages of a install
        /// </summary>
        /// <param name="env"></param>
        /// <returns>List of languages</returns>
        public IList<string> GetLanguages(IAppContext env)
        {
            return CallableFactory.Call<IAdminApi>().GetInstallIdLangs(SecurityToken.InstallIdFromThread());
        }

        /// <summary>
        /// Gets the currencies of a install
        /// </summary>
        /// <param name="env"></param>
        /// <returns>List of currencies</returns>
        public IList<int> GetCurrencies(IAppContext env)
        {
            // Currencies are returned as their integer enum values.
            return CallableFactory.Call<IAdminApi>().GetInstallIdCurrencies(SecurityToken.InstallIdFromThread()).Cast<int>().ToList();
        }

        /// <summary>
        /// Gets an index from a currency code
        /// </summary>
        /// <returns>the currency index</returns>
        public int GetIndexFromCurrencyCode(IAppContext env, string currencyCode)
        {
            // An unknown code gives the enum's default value cast to int.
            return (int)CurrencyHelper.AllCurrencies()
                .FirstOrDefault(c => CurrencyHelper.GetAttribute(c).Code == currencyCode);
        }

        private DefView GetDefView(IAppContext env, int defno)
        {
            // -1 means the rule's current table, read from the environment.
            if (defno == -1)
                defno = (int)env.Find(RuleArgNames.DefDbNo);
            return DefViewWorld.CreateDefViewWorld().Tables(defno);
        }
    }
}
