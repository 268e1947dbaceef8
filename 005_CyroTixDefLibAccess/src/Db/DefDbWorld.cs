/*
 * Builds, for one install id, an access-layer model of the definition tables held by a core
 * definition world. It first selects the licensed objects, catalogs, transactions and utrans, plus
 * every "other" definition, and wraps each one in a typed table. It then drops tables that fail
 * their check and builds internal fields. Next it marks multi-language tables and adds
 * per-language and side-currency field copies, and finally appends two synthetic link tables.
 * CreateDefDbWorld stores instances in a static dictionary keyed by install id, and ClearCache
 * empties it. Name lookups and tag-based field lists are built on their first call under locks and
 * kept afterwards.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db.Hierarchy;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Config;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Logging;
using CyroTix.Framework.Session;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License;
// ReSharper disable InvertIf

#endregion // Using

namespace CyroTix.DefLib.Access.Db {
    /// <summary>
    /// Holds the typed tables for one install id; all of them are keyed by core TableNo, and Tables
    /// is the union of the typed dictionaries.
    /// </summary>
    public class DefDbWorld {
        #region private vars

        /// <summary>
        /// Filled by GetAllOppCheckedDefdbs and read once by the constructor; each maps TableNo to
        /// the core definition that passed the license selection.
        /// </summary>
        private Dictionary<int, Core.Db.DefDb> _checkedObjects;
        private Dictionary<int, Core.Db.DefDb> _checkedCatalogs;
        private Dictionary<int, Core.Db.DefDb> _checkedTrans;
        private Dictionary<int, Core.Db.DefDb> _checkedUTrans;
        private Dictionary<int, Core.Db.DefDb> _checkedOthers;
        /// <summary>
        /// Built on the first TablesByName call, keyed by the upper-cased DbTable, and never
        /// rebuilt, so tables added later are not found through it.
        /// </summary>
        private SortedDictionary<string, DefDb> _tablesByName;
        /// <summary>
        /// Built on the first UtransViewsByName call, keyed by the upper-cased view name of every
        /// utrans.
        /// </summary>
        private SortedDictionary<string, DefDbUTrans> _utransViewsByName;

        #endregion

        #region OneTimeCaches

        /// <summary>
        /// Per-instance caches keyed by table number and tag name (plus tag value in the third).
        /// Each is guarded by a static lock shared across all instances.
        /// </summary>
        private Dictionary<Tuple<int, string>, List<int>> _taggedFieldIds;
        private Dictionary<Tuple<int, string>, List<int>> TaggedFieldIds {
            get { return _taggedFieldIds ?? (_taggedFieldIds = new Dictionary<Tuple<int, string>, List<int>>()); }
        }
        private Dictionary<Tuple<int, string>, List<DefField>> _taggedDefFields;
        private Dictionary<Tuple<int, string>, List<DefField>> TaggedDefFields {
            get { return _taggedDefFields ?? (_taggedDefFields = new Dictionary<Tuple<int, string>, List<DefField>>()); }
        }
        private Dictionary<Tuple<int, string, string>, List<DefField>> _taggedDefFieldsWithValue;
        private Dictionary<Tuple<int, string, string>, List<DefField>> TaggedDefFieldsWithValue {
            get { return _taggedDefFieldsWithValue ?? (_taggedDefFieldsWithValue = new Dictionary<Tuple<int, string, string>, List<DefField>>()); }
        }
        #endregion // OneTimeCaches

        #region private objs

        /// <summary>
        /// Serialises the lazy build and the reads of _tablesByName.
        /// </summary>
        private readonly object _tableNamesLock = new object();
        private readonly object _utransViewNamesLock = new object();

        #endregion // private objs

        #region public vars

        public Dictionary<Tuple<int, string>, Dictionary<int, DefDbTrans>> AvailableTranses = new Dictionary<Tuple<int, string>, Dictionary<int, DefDbTrans>>();
        public Dictionary<Tuple<int, string>, Dictionary<int, DefDbUTrans>> AvailableUTranses = new Dictionary<Tuple<int, string>, Dictionary<int, DefDbUTrans>>();
        public Dictionary<string, Dictionary<int, DefDbObject>> AvailableObjects = new Dictionary<string, Dictionary<int, DefDbObject>>();
        public Dictionary<string, Dictionary<int, DefDbObjCat>> AvailableCatalogs = new Dictionary<string, Dictionary<int, DefDbObjCat>>();

        #endregion

        #region public props

        /// <summary>
        /// Every wrapped definition keyed by TableNo, including mirror transaction copies and the
        /// two link tables added at the end of construction.
        /// </summary>
        public HiraStructure HiraStructure { get; set; }
        public string InstallId { get; }
        public Core.Db.DefDbWorld BaseDefWorld { get; }
        public Dictionary<int, DefDb> Tables { get; private set; }

        /// <summary>
        /// Typed subsets of Tables; Remove keeps them in step with Tables.
        /// </summary>
        public Dictionary<int, DefDbObject> Objects { get; }
        public Dictionary<int, DefDbObjCat> Catalogs { get; }
        public Dictionary<int, DefDbTrans> Transes { get; }

        public Dictionary<int, DefDbUTrans> UTranses { get; }
        public Dictionary<int, DefDbOther> Others { get; }
        public HiraOrder HiraOrder { get; set; }

        #endregion // public props

        #region public cache

        /// <summary>
        /// Instances keyed by install id, filled through CreateDefDbWorld and emptied through
        /// ClearCache.
        /// </summary>
        public static readonly ThreadSafeDictionary<string, DefDbWorld> DefDbWorlds = new ThreadSafeDictionary<string, DefDbWorld>();
        /// <summary>
        /// These locks are static, so tag-cache calls on different install ids also wait on each
        /// other.
        /// </summary>
        private static readonly object DefDbWorldsLock = new object();
        private static readonly object TaggedFieldIdsLock = new object();
        private static readonly object TaggedDefFieldsLock = new object();
        private static readonly object TaggedDefFieldsWithValueLock = new object();

        #endregion // public cache

        #region Ctors

        /// <summary>
        /// Steps run in a fixed order: select the definitions, wrap them, drop the unchecked ones,
        /// build internal fields, apply multi-language marking, add language copies and then
        /// currency copies, and add the link tables last.
        /// </summary>
        public DefDbWorld(string installId, Core.Db.DefDbWorld baseDefWorld) {
            // The binding is held for the whole construction and is disposed when the block exits,
            // including when it exits by an exception.
            using (new InstallIdBinding(installId)) {
                InstallId = installId;
                BaseDefWorld = baseDefWorld;
                // Precondition: the core world must already hold definitions; a null or empty
                // DefDbs throws before any dictionary is created.
                if (baseDefWorld.DefDbs == null || baseDefWorld.DefDbs.Count == 0) {
                    throw new ArgumentException("Must init Core.Db.DefDbWorld Objekt before calling this Constructor");
                }
                Tables = new Dictionary<int, DefDb>();
                Objects = new Dictionary<int, DefDbObject>();
                Catalogs = new Dictionary<int, DefDbObjCat>();
                Transes = new Dictionary<int, DefDbTrans>();
                UTranses = new Dictionary<int, DefDbUTrans>();
                Others = new Dictionary<int, DefDbOther>();

                // Fills the five _checked dictionaries that the loops below consume.
                GetAllOppCheckedDefdbs(baseDefWorld.DefDbs);

                // Objects go first, then catalogs, transactions, utrans and others. Passing
                // DefTypes.Catalog lets a catalog-selected entry such as CatMandator be wrapped as
                // a catalog even when its core type is an object definition. Tables.Add throws if
                // a TableNo is already present.
                foreach (var cObject in _checkedObjects) {
                    Add(cObject.Value, DefTypes.Object);
                }
                foreach (var cCatalog in _checkedCatalogs) {
                    Add(cCatalog.Value, DefTypes.Catalog);
                }
                foreach (var cTrans in _checkedTrans) {
                    Add(cTrans.Value);
                }
                foreach (var cUTrans in _checkedUTrans) {
                    Add(cUTrans.Value);
                }
                foreach (var other in _checkedOthers) {
                    Add(other.Value);
                }

                // The keys are collected into a list first because Remove changes Tables, which
                // cannot be modified while it is being enumerated.
                var uncheckeds = Tables.Where(defDb => !defDb.Value.Check()).Select(defDb => defDb.Key).ToList();
                if (uncheckeds.Count > 0) {
                    foreach (var unchecked_ in uncheckeds) {
                        Remove(unchecked_);
                    }
                }

                // Non-utrans tables build their internal fields in a first pass. Utrans tables
                // follow in a second pass, each calling FixVirtualFields before building.
                foreach (var pair in Tables.Where(t => !(t.Value is DefDbUTrans))) {
                    pair.Value.BuildInternalFields();
                }
                foreach (var pair in Tables.Where(t => t.Value is DefDbUTrans)) {
                    ((DefDbUTrans)pair.Value).FixVirtualFields();
                    pair.Value.BuildInternalFields();
                }

                // The main language is taken out of the list, so only the additional languages
                // receive field copies.
                var mainLang = DataWorld.Configuration.GetMainLang(InstallId);
                var langs = DataWorld.Configuration.GetInstallIdLangs(InstallId).Select(LangHelper.FromString).ToList();
                if (langs.Contains(mainLang)) {
                    langs.Remove(mainLang);
                }

                // isMlTables gathers tables whose ObjCatId field is multi-language. isMlFields
                // gathers tables that have a field pointing at one of those catalogs.
                var isMlFields = new Dictionary<int, DefDb>();
                var isMlTables = new Dictionary<int, DefDb>();
                var mlFieldsCount = -1;
                var mlTablesCount = -1;
                // Repeats until a pass adds nothing to either set; the -1 start values force the
                // first pass. Example: if pass one adds 2 tables and 3 referencing tables, pass
                // two runs; if pass two adds none, the counts match and the loop ends.
                while (isMlFields.Count != mlFieldsCount || isMlTables.Count != mlTablesCount) {
                    mlFieldsCount = isMlFields.Count;
                    mlTablesCount = isMlTables.Count;
                    foreach (var tablePair in Tables) {
                        // A table that is multi-language in its core definition stays marked,
                        // whatever its fields say.
                        if (tablePair.Value.BaseDefDb.IsMultiLang) {
                            tablePair.Value.IsMultiLang = true;
                        }
                        var fIdField = tablePair.Value.FieldsFId(FKenns.ObjCatId);
                        if (fIdField == null || !fIdField.BaseField.IsMultiLang) continue;
                        tablePair.Value.IsMultiLang = true;
                        if (!isMlTables.ContainsKey(tablePair.Key)) {
                            isMlTables.Add(tablePair.Key, tablePair.Value);
                        }
                    }
                    foreach (var defDb in Tables) {
                        foreach (var field in defDb.Value.Fields) {
                            // Any table holding a field whose catalog is a multi-language table is
                            // itself marked multi-language.
                            if (field.Catalog == null || !isMlTables.ContainsKey(field.Catalog.TableNo)) continue;
                            defDb.Value.IsMultiLang = true;
                            if (!isMlFields.ContainsKey(defDb.Key)) {
                                isMlFields.Add(defDb.Key, defDb.Value);
                            }
                        }
                    }
                }
                // Each multi-language field gets one copy per additional language that has a
                // non-empty language number. Example: main language DE with languages DE, EN and
                // FR leaves EN and FR, so a table with 2 such fields gains 4 fields. New fields
                // are gathered in a separate list because Fields is being enumerated.
                if (langs.Count > 0) {
                    foreach (var defDb in Tables) {
                        var newFields = new List<Field>();
                        foreach (var field in defDb.Value.Fields) {
                            if (!field.IsMultiLang) continue;
                            foreach (var lang in langs) {
                                if (lang == mainLang) continue;
                                var langNo = LHLang.GetLangNo(lang);
                                if (string.IsNullOrEmpty(langNo)) continue;
                                // Utrans tables get UTransField copies wired up through
                                // WireUpField; all other tables get plain Field copies.
                                if (defDb.Value is DefDbUTrans) {
                                    var systemField = new UTransField(defDb.Value, langNo, field);
                                    DefDbUTrans.WireUpField(ref systemField);
                                    newFields.Add(systemField);
                                    continue;
                                }
                                newFields.Add(new Field(defDb.Value, langNo, field));
                            }
                        }
                        // ResetCaches runs after each addition so that no cached view of Fields
                        // misses the new entries.
                        foreach (var newField in newFields) {
                            defDb.Value.Fields.Add(newField);
                            defDb.Value.ResetCaches();
                        }
                    }
                }
                // set currency fields
                var sideCurrencies = DataWorld.Configuration.GetSideCurrencies(InstallId);
                // Each Decimal field gets one copy per side currency. Example: 3 decimal fields
                // and 2 side currencies add 6 fields. This step runs after the language copies, so
                // it filters the already extended field list.
                if (sideCurrencies != null && sideCurrencies.Length > 0) {
                    foreach (var defDb in Tables) {
                        var cur_fields = new List<Field>();
                        foreach (var curField in defDb.Value.Fields.Where(f => f.FieldType == FieldType.Decimal)) {
                            foreach (var cur in sideCurrencies) {
                                if (defDb.Value is DefDbUTrans) {
                                    var systemField = new UTransField(defDb.Value, cur, curField);
                                    DefDbUTrans.WireUpField(ref systemField);
                                    cur_fields.Add(systemField);
                                    continue;
                                }
                                cur_fields.Add(new Field(defDb.Value, cur, curField));
                            }
                        }
                        foreach (var newField in cur_fields) {
                            defDb.Value.Fields.Add(newField);
                            defDb.Value.ResetCaches();
                        }
                    }
                }

                // The link tables are added after every other step, so they skip Check,
                // BuildInternalFields, multi-language marking and currency copies.
                BuildLinkDefDbs();
            }
        }

        #endregion // Ctors

        #region public methods

        /// <summary>
        /// Case-insensitive lookup, since both the keys and the argument are upper-cased. Tables
        /// without a DbTable and utrans tables are left out. When two tables share a name, the
        /// first one in Tables enumeration order wins. A null tableName throws
        /// NullReferenceException, and an unknown name returns null.
        /// </summary>
        public DefDb TablesByName(string tableName) {
            lock (_tableNamesLock) {
                if (_tablesByName == null) {
                    _tablesByName = new SortedDictionary<string, DefDb>();
                    foreach (var dbt in Tables.Where(dbt => dbt.Value.DbTable != null)) {
                        if (dbt.Value is DefDbUTrans) continue;
                        if (!_tablesByName.ContainsKey(dbt.Value.DbTable.ToUpper())) {
                            _tablesByName.Add(dbt.Value.DbTable.ToUpper(), dbt.Value);
                        }
                    }
                }
                return _tablesByName.TryGetValue(tableName.ToUpper(), out var defDb) ? defDb : null;
            }
        }

        /// <summary>
        /// Built once under its own lock from all utrans. SortedDictionary.Add throws if two views
        /// share a name after upper-casing, and a utrans whose DbTable is null throws on ToUpper.
        /// An unknown name returns null.
        /// </summary>
        public DefDbUTrans UtransViewsByName(string viewname) {
            lock (_utransViewNamesLock) {
                if (_utransViewsByName == null) {
                    _utransViewsByName = new SortedDictionary<string, DefDbUTrans>();
                    foreach (var utrans in UTranses) {
                        _utransViewsByName.Add(utrans.Value.DbTable.ToUpper(), utrans.Value);
                    }
                }
                return _utransViewsByName.TryGetValue(viewname.ToUpper(), out var defDb) ? defDb : null;
            }
        }

        /// <summary>
        /// Table names are tried before utrans view names, so a table and a view with the same name
        /// resolve to the table.
        /// </summary>
        public DefDb TryFindDefDb(string tableorviewname) {
            return TablesByName(tableorviewname) ?? UtransViewsByName(tableorviewname);
        }

        /// <summary>
        /// Dispatches on the core definition type in this order: object, catalog, transaction,
        /// utrans, other. It returns false, with nothing added, when none of them match. For object
        /// definitions, defType only matters when it is DefTypes.Catalog. The Add calls throw on a
        /// duplicate TableNo.
        /// </summary>
        public bool Add(Core.Db.DefDb baseDefDb, DefTypes defType = default(DefTypes)) {
            if (Tables == null) Tables = new Dictionary<int, DefDb>();
            if (baseDefDb is DefDbObjectBase) {
                if (defType == DefTypes.Catalog) {
                    var catN = new DefDbObjCat(this, baseDefDb);
                    Catalogs.Add(baseDefDb.TableNo, catN);
                    Tables.Add(baseDefDb.TableNo, catN);
                }
                else {
                    var objN = new DefDbObject(this, baseDefDb);
                    Objects.Add(baseDefDb.TableNo, objN);
                    Tables.Add(baseDefDb.TableNo, objN);
                }
                return true;
            }
            if (baseDefDb is DefDbCatalogBase) {
                var catN = new DefDbObjCat(this, baseDefDb);
                Catalogs.Add(baseDefDb.TableNo, catN);
                Tables.Add(baseDefDb.TableNo, catN);
                return true;
            }
            if (baseDefDb is DefDbTransBase) {
                // A mirror transaction is added twice. The first wrapper is stored under the core
                // TableNo, and a second one is built from it with mirroring off. The second
                // wrapper goes into both dictionaries only under a TableNo not already present,
                // and both are then linked through MirroredTrans and MirroredParent.
                var transN = new DefDbTrans(this, baseDefDb, ((DefDbTransBase)baseDefDb).IsMirrorTrans);
                Transes.Add(baseDefDb.TableNo, transN);
                Tables.Add(baseDefDb.TableNo, transN);
                if (((DefDbTransBase)baseDefDb).IsMirrorTrans) {
                    var transM = new DefDbTrans(this, baseDefDb, false, transN);
                    if (!Transes.ContainsKey(transM.TableNo)) Transes.Add(transM.TableNo, transM);
                    if (!Tables.ContainsKey(transM.TableNo)) Tables.Add(transM.TableNo, transM);
                    transN.MirroredTrans = transM;
                    transN.MirroredParent = transM.MirroredParent;
                }
                return true;
            }
            if (baseDefDb is DefDbUTransBase) {
                var uTransN = new DefDbUTrans(this, baseDefDb);
                UTranses.Add(baseDefDb.TableNo, uTransN);
                Tables.Add(baseDefDb.TableNo, uTransN);
                return true;
            }
            if (baseDefDb is DefDbOtherBase) {
                var otherN = new DefDbOther(this, baseDefDb);
                Others.Add(baseDefDb.TableNo, otherN);
                Tables.Add(baseDefDb.TableNo, otherN);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each remaining table is first told to drop its references to tableNo. The table is then
        /// removed from whichever typed dictionary holds it and from Tables.
        /// </summary>
        private void Remove(int tableNo) {
            foreach (var t in Tables) {
                t.Value.Remove(tableNo);
            }
            if (Objects.ContainsKey(tableNo)) {
                Objects.Remove(tableNo);
            }
            if (Catalogs.ContainsKey(tableNo)) {
                Catalogs.Remove(tableNo);
            }
            if (Transes.ContainsKey(tableNo)) {
                Transes.Remove(tableNo);
            }
            if (UTranses.ContainsKey(tableNo)) {
                UTranses.Remove(tableNo);
            }
            if (Others.ContainsKey(tableNo)) {
                Others.Remove(tableNo);
            }
            Tables.Remove(tableNo);
        }

        /// <summary>
        /// Registers two fixed "other" tables for transaction links and utrans links, with G as the
        /// indexed, non-null primary key. They go through the same Add path as the core "other"
        /// definitions.
        /// </summary>
        private void BuildLinkDefDbs() {
            var baseDefT = new DefDbOtherBase {
                DBTable = "T_TRANS_LINK",
                Name = new MultiLangString("T_TRANS_LINK", setAll: true),
                TableNo = NamedTables.TransLink,
                Fields = new Core.Db.Field[] {
                    new Core.Db.Field { ColumnName = "OUTDOR", FId = (int)FKenns.OutdoorSign, FieldType = FieldType.Memo, Length = 255, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "G", FId = (int)FKenns.UniqueId, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, IsPrimary = true, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "LTRG", FId = (int)FKenns.LtransGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "LTRTBL", FId = (int)FKenns.LtransTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "LTRPARG", FId = (int)FKenns.LtransParentGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "LTRPARTBL", FId = (int)FKenns.LtransParentTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "LTRM", FId = (int)FKenns.LtransMandatorId, FieldType = FieldType.Number, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "RTRG", FId = (int)FKenns.RtransGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "RTRTBL", FId = (int)FKenns.RtransTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "RTRPARG", FId = (int)FKenns.RtransParentGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "RTRPARTBL", FId = (int)FKenns.RtransParentTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "RTRM", FId = (int)FKenns.RtransMandatorId, FieldType = FieldType.Number, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "TIMESTEMP", FId = (int)FKenns.TimeStamp, FieldType = FieldType.Date, Name = MultiLangString.Empty, IsNullable = true },
                    new Core.Db.Field { ColumnName = "CRTIMESTAMP", FId = (int)FKenns.CrTimeStamp, FieldType = FieldType.Date, Name = MultiLangString.Empty, IsNullable = true },
                }
            };
            Add(baseDefT);
            var baseDefUT = new DefDbOtherBase {
                DBTable = "T_UTRANS_LINK",
                Name = new MultiLangString("T_UTRANS_LINK", setAll: true),
                TableNo = NamedTables.UTransLink,
                Fields = new Core.Db.Field[] {
                    new Core.Db.Field { ColumnName = "OUTDOR", FId = (int)FKenns.OutdoorSign, FieldType = FieldType.Memo, Length = 255, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "G", FId = (int)FKenns.UniqueId, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, IsPrimary = true, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "OTRANSGUID", FId = (int)FKenns.OtransGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "OTRANSTBLNO", FId = (int)FKenns.OtransTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "OTRANSPARENTGUID", FId = (int)FKenns.OtransParentGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "OTRANSPARENTTBLNO", FId = (int)FKenns.OtransParentTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "OTRM", FId = (int)FKenns.OtransMandatorId, FieldType = FieldType.Number, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "CHILDTRANSGUID", FId = (int)FKenns.ChildTransGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "CHILDTRANSTBLNO", FId = (int)FKenns.ChildTransTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "CHILDTRANSPARENTGUID", FId = (int)FKenns.ChildTransParentGuid, FieldType = FieldType.String, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "CHILDTRANSPARENTTBLNO", FId = (int)FKenns.ChildTransParentTableNo, FieldType = FieldType.Number, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "CHILDTRANSM", FId = (int)FKenns.ChildTransMandatorId, FieldType = FieldType.Number, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "UTRSORT", FId = (int)FKenns.UtransSortOrder, FieldType = FieldType.Number, IsIndexed = true, IsNullable = false, Name = MultiLangString.Empty },
                    new Core.Db.Field { ColumnName = "TIMESTEMP", FId = (int)FKenns.TimeStamp, FieldType = FieldType.Date, Name = MultiLangString.Empty, IsNullable = true },
                    new Core.Db.Field { ColumnName = "CRTIMESTAMP", FId = (int)FKenns.CrTimeStamp, FieldType = FieldType.Date, Name = MultiLangString.Empty, IsNullable = true },

                }
            };
            Add(baseDefUT);
        }

        /// <summary>
        /// Two passes over the core definitions. The first keeps CatMandator as a catalog, keeps
        /// every "other" definition, and records the licensed objects and catalogs. The second
        /// collects transactions, and through AddTrans their utrans, reached from licensed objects
        /// and catalogs. The results are then copied into the _checked dictionaries.
        /// </summary>
        private void GetAllOppCheckedDefdbs(Dictionary<int, Core.Db.DefDb> defDbs) {
            _checkedObjects = new Dictionary<int, Core.Db.DefDb>();
            _checkedCatalogs = new Dictionary<int, Core.Db.DefDb>();
            _checkedTrans = new Dictionary<int, Core.Db.DefDb>();
            _checkedUTrans = new Dictionary<int, Core.Db.DefDb>();
            _checkedOthers = new Dictionary<int, Core.Db.DefDb>();
            var objects = new Dictionary<int, string>();
            var catalogs = new Dictionary<int, string>();
            var usedTranses = new Dictionary<int, string>();
            var usedUTranses = new Dictionary<int, string>();

            foreach (var baseDefDefDb in defDbs.Values) {
                // CatMandator is kept whether or not it is licensed; the first occurrence wins.
                if (baseDefDefDb.TableNo == NamedTables.CatMandator && !_checkedCatalogs.ContainsKey(NamedTables.CatMandator)) {
                    _checkedCatalogs[baseDefDefDb.TableNo] = baseDefDefDb;
                }
                if (baseDefDefDb is DefDbOtherBase && !_checkedOthers.ContainsKey(baseDefDefDb.TableNo)) {
                    _checkedOthers[baseDefDefDb.TableNo] = baseDefDefDb;
                }
                // The indexer is used here, so a repeated TableNo overwrites the earlier name
                // instead of throwing.
                if (baseDefDefDb is DefDbObjectBase defDbObj && LicenseGuard.IsObjectLicensed(defDbObj.TableNo, InstallId)) {
                    objects[defDbObj.TableNo] = (string)defDbObj.Name;
                }
                if (baseDefDefDb is DefDbCatalogBase defDbCatalog && LicenseGuard.IsCatalogLicensed(defDbCatalog.TableNo, InstallId)) {
                    catalogs[defDbCatalog.TableNo] = (string)defDbCatalog.Name;
                }
            }
            foreach (var baseDefDefDb in defDbs.Values) {
                if (baseDefDefDb is DefDbObjectBase defDbObj) {
                    // Objects never fall through to the catalog logic, because of the continue
                    // after the loop.
                    if (!LicenseGuard.IsObjectLicensed(defDbObj.TableNo, InstallId) || defDbObj.Transes == null) continue;
                    foreach (var trans in defDbObj.Transes) {
                        if (!LicenseGuard.IsTransLicensed(defDbObj.TableNo, trans.TableNo, InstallId)) continue;
                        AddTrans(trans, defDbs, usedTranses, usedUTranses);
                    }
                    continue;
                }
                if (!(baseDefDefDb is DefDbCatalogBase defDbCat)) continue;
                // Term and type catalogs show their transactions only when ObjTable is non-zero
                // and licensed, as checked through IsCatalogLicensed. Otherwise an info line is
                // logged if they have transactions, and the catalog is skipped.
                if (defDbCat.IsTermCat || defDbCat.IsTypeCat) {
                    if (defDbCat.ObjTable == 0) {
                        if (defDbCat.Transes != null && defDbCat.Transes.Length > 0) {
                            LogWrapper.Write("defcat tranes not shown because ObjTable is 0", LogCategories.Info);
                        }
                        continue;
                    }
                    if (!LicenseGuard.IsCatalogLicensed(defDbCat.ObjTable, InstallId)) {
                        if (defDbCat.Transes != null && defDbCat.Transes.Length > 0) {
                            LogWrapper.Write($"defcat tranes not shown because ObjTable {defDbCat.ObjTable} is not licenced", LogCategories.Info);
                        }
                        continue;
                    }
                }
                // The catalog's own license is checked as well, after the ObjTable check.
                if (!LicenseGuard.IsCatalogLicensed(baseDefDefDb.TableNo, InstallId)) continue;
                if (defDbCat.Transes == null) continue;
                foreach (var trans in defDbCat.Transes) {
                    if (!LicenseGuard.IsTransLicensed(defDbCat.TableNo, trans.TableNo, InstallId)) continue;
                    AddTrans(trans, defDbs, usedTranses, usedUTranses);
                }
            }
            // The core definition is looked up by scanning for a matching TableNo rather than by
            // dictionary key; the result is null when no definition has that TableNo.
            foreach (var o in objects) {
                var defDb = defDbs.Values.FirstOrDefault(db => db.TableNo == o.Key);
                if (!_checkedObjects.ContainsKey(o.Key)) {
                    _checkedObjects.Add(o.Key, defDb);
                }
            }
            foreach (var c in catalogs) {
                var defDb = defDbs.Values.FirstOrDefault(db => db.TableNo == c.Key);
                if (!_checkedCatalogs.ContainsKey(c.Key)) {
                    _checkedCatalogs.Add(c.Key, defDb);
                }
            }
            foreach (var t in usedTranses) {
                var defDb = defDbs.Values.FirstOrDefault(db => db.TableNo == t.Key);
                if (!_checkedTrans.ContainsKey(t.Key)) {
                    _checkedTrans.Add(t.Key, defDb);
                }
            }
            foreach (var t in usedUTranses) {
                var defDb = defDbs.Values.FirstOrDefault(db => db.TableNo == t.Key);
                if (!_checkedUTrans.ContainsKey(t.Key)) {
                    _checkedUTrans.Add(t.Key, defDb);
                }
            }
        }

        /// <summary>
        /// Skips transactions that are missing from defDbs or are not transaction definitions. A
        /// transaction reached from several parents is recorded once, on first sight, and only then
        /// are its utrans collected.
        /// </summary>
        private void AddTrans(Core.TransChild trans, Dictionary<int, Core.Db.DefDb> defDbs, Dictionary<int, string> usedTranses, Dictionary<int, string> usedUTranses) {
            if (!defDbs.TryGetValue(trans.TableNo, out var transDef)) return;
            if (!(transDef is DefDbTransBase defDbTrans)) return;
            // For a mirror transaction, both its own parent and the mirror parent must license it.
            // When a parent object has a type catalog and its entry for this transaction is in
            // TypeCatalog mode, the license is checked against the type catalog instead. A zero
            // parent skips that side's check.
            if (defDbTrans.IsMirrorTrans) {
                DefDbObjCatBase wParent = null;
                if (defDbTrans.ParentObject != 0) {
                    wParent = defDbs.FirstOrDefault(d => d.Key == defDbTrans.ParentObject).Value as DefDbObjCatBase;
                    if (wParent is DefDbObjectBase wParentObj && wParentObj.TypeCat != 0) {
                        var wTr = wParentObj.Transes.FirstOrDefault(t => t.TableNo == defDbTrans.TableNo);
                        if (wTr != null && wTr.TransFromTypeCatalog == TransFromTypeCatalogMode.TypeCatalog) {
                            wParent = defDbs.FirstOrDefault(d => d.Key == wParentObj.TypeCat).Value as DefDbObjCatBase;
                        }
                    }
                }
                DefDbObjCatBase mirrorParent = null;
                if (defDbTrans.MirrorParentObject != 0) {
                    mirrorParent = defDbs.FirstOrDefault(d => d.Key == defDbTrans.MirrorParentObject).Value as DefDbObjCatBase;
                    if (mirrorParent is DefDbObjectBase wParentMirrorObj && wParentMirrorObj.TypeCat != 0) {
                        var wTr = wParentMirrorObj.Transes.FirstOrDefault(t => t.TableNo == defDbTrans.MirrorTrans);
                        if (wTr != null && wTr.TransFromTypeCatalog == TransFromTypeCatalogMode.TypeCatalog) {
                            mirrorParent = defDbs.FirstOrDefault(d => d.Key == wParentMirrorObj.TypeCat).Value as DefDbObjCatBase;
                        }
                    }
                }
                if (wParent != null && !LicenseGuard.IsTransLicensed(wParent.TableNo, defDbTrans.TableNo, InstallId)) return;
                if (mirrorParent != null && !LicenseGuard.IsTransLicensed(mirrorParent.TableNo, defDbTrans.MirrorTrans, InstallId)) return;
            }
            if (usedTranses.ContainsKey(trans.TableNo)) return;
            usedTranses.Add(defDbTrans.TableNo, (string)defDbTrans.Name);
            if (defDbTrans.UTranses == null) return;
            foreach (var utrans in defDbTrans.UTranses) {
                if (!defDbs.TryGetValue(utrans.TableNo, out var parentDefDb)) continue;
                if (!(parentDefDb is DefDbUTransBase defDbUTrans)) continue;
                // A utrans with a parent is kept only when the parent exists in defDbs and the
                // pair (Parent, Child) is licensed. usedUTranses.Add throws if the same utrans is
                // reached from two different transactions.
                if (defDbUTrans.Parent != 0) {
                    if (!defDbs.TryGetValue(defDbUTrans.Parent, out var parentTrans)) continue;
                    if (!LicenseGuard.IsTransLicensed(defDbUTrans.Parent, defDbUTrans.Child, InstallId)) continue;
                    usedUTranses.Add(defDbUTrans.TableNo, (string)defDbUTrans.Name);
                    continue;
                }
                usedUTranses.Add(defDbUTrans.TableNo, (string)defDbUTrans.Name);
            }
        }

        #endregion // public methods

        #region static methods

        /// <summary>
        /// Delegates using the install id carried by the token.
        /// </summary>
        public static DefDbWorld CreateDefDbWorld(SecurityToken securityToken) {
            return CreateDefDbWorld(securityToken.InstallId);
        }

        /// <summary>
        /// A null installId falls back to the current thread's security token, and an empty result
        /// throws. The factory returns the passed world, or, when none is given, the DbWorld of a
        /// newly created DefViewWorld manager.
        /// </summary>
        public static DefDbWorld CreateDefDbWorld(string installId, DefDbWorld world = null) {
            installId = installId ?? SecurityToken.FromThread().InstallId;
            if (string.IsNullOrEmpty(installId)) {
                throw new ArgumentException("installid may never be null");
            }
            return DefDbWorlds.TryGetValueOrCreate(installId, () => {
                return world == null ? DefViewWorld.CreateDefManager(installId).DbWorld : world;
            });
        }

        public static DefDbWorld CreateDefDbWorld() {
            return CreateDefDbWorld(SecurityToken.FromThread());
        }

        /// <summary>
        /// A null or empty id clears every cached world and passes that same id on to
        /// DefViewWorld.ClearCache. Any other id removes only that entry and clears the view cache
        /// for it. CreateDefDbWorld does not take DefDbWorldsLock.
        /// </summary>
        public static void ClearCache(string installId = null) {
            lock (DefDbWorldsLock) {
                if (string.IsNullOrEmpty(installId)) {
                    DefDbWorlds.Clear();
                    DefViewWorld.ClearCache(installId);
                }
                else {
                    if (DefDbWorlds.ContainsKey(installId)) {
                        DefDbWorlds.Remove(installId);
                    }
                    DefViewWorld.ClearCache(installId);
                }
            }
        }

        #endregion // static methods

        #region OneTimeCaches

        /// <summary>
        /// Returns the cached list for (defno, tagname), built from fields that carry the tag and
        /// whose FId equals CoreFId. The same list instance is handed to every caller. An unknown
        /// defno returns a fresh empty list that is not cached.
        /// </summary>
        public IList<DefField> AllTaggedDefFields(int defno, string tagname) {
            lock (TaggedDefFieldsLock) {
                var tuple = new Tuple<int, string>(defno, tagname);
                if (TaggedDefFields.TryGetValue(tuple, out var fields)) return fields;
                if (!Tables.TryGetValue(defno, out var table)) return new List<DefField>();
                var defFields = table.Fields.Where(f => f.Tag(tagname) != null && f.FId == f.CoreFId).Select(f => new DefField(f)).ToList();
                TaggedDefFields.Add(tuple, defFields);
                return defFields;
            }
        }

        /// <summary>
        /// The tag value is compared ignoring case. For an unknown defno, the out variable from the
        /// failed TryGetValue is null, so null is cached and returned, both now and on later calls.
        /// </summary>
        public IEnumerable<DefField> AvailableTaggedDefFieldsWithValue(int defno, string tagname, string tagvalue) {
            lock (TaggedDefFieldsWithValueLock) {
                var tuple = new Tuple<int, string, string>(defno, tagname, tagvalue);
                if (TaggedDefFieldsWithValue.TryGetValue(tuple, out var fields)) return fields;
                if (Tables.TryGetValue(defno, out var table)) {
                    fields = table.Fields.Where(f => f.Tag(tagname) != null && f.FId == f.CoreFId && string.Compare(f.Tag(tagname), tagvalue, StringComparison.OrdinalIgnoreCase) == 0).Select(f => new DefField(f)).ToList();
                }
                TaggedDefFieldsWithValue.Add(tuple, fields);
                return fields;
            }
        }

        /// <summary>
        /// Derives the ids from AllTaggedDefFields while holding TaggedFieldIdsLock, so this lock
        /// is always taken before TaggedDefFieldsLock. An unknown defno caches null but returns an
        /// empty list each time.
        /// </summary>
        public IList<int> AllTaggedFieldIds(int defno, string tagname) {
            lock (TaggedFieldIdsLock) {
                var tuple = new Tuple<int, string>(defno, tagname);
                if (TaggedFieldIds.TryGetValue(tuple, out var ids)) return ids ?? new List<int>();
                if (Tables.TryGetValue(defno, out var table)) {
                    ids = AllTaggedDefFields(defno, tagname).Where(f => f.Tag(tagname) != null).Select(f => f.FId).ToList();
                }
                TaggedFieldIds.Add(tuple, ids);
                return ids ?? new List<int>();
            }
        }

        #endregion // OneTimeCaches
    }
}
