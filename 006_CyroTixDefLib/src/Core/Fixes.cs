/*
 * Checks and repairs a loaded set of table definitions (DefDb) and their views (DefView), and
 * records each finding as a DefProblem. FixCommonProblems is the entry point: it checks table 126,
 * runs FixDbs on every DefDb, then links each view to a DefDb and runs FixViews for each view
 * world. Both pipelines change the definitions in place, for example by nulling redundant names,
 * turning empty lists into null and resetting field properties. Each pipeline ends by storing
 * Main.CalcHash in FraudHash. Many checks throw instead of reporting when the problem list is
 * null. The *FieldHelper methods walk one kind of view field each, find the matching Field and
 * call a callback, and most view repairs are written as such callbacks.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.DefLib.Core.View;
using CyroTix.DefLib.Core.View.Erb;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.DefLib.Core.View.Search;
using CyroTix.Framework;
using CyroTix.Framework.Colors;
using CyroTix.Framework.Logging;
using CyroTix.MultiLang;

#endregion

namespace CyroTix.DefLib.Core
{
    /// <summary>
    /// The class holds no state except the constants and the read-only exception list below. Every
    /// method gets the definitions it works on as arguments, so passes over different worlds share
    /// no data through this class.
    /// </summary>
    public static class Fixes
    {
        /// <summary>
        /// Upper limits used by the WarnSuperfluous methods. A list longer than its limit is only
        /// reported as a warning and is never cut. For example, 11 catalog fields exceed 10 and
        /// warn, while exactly 10 do not.
        /// </summary>
        private const int MaxCatalogFields = 10;
        private const int MaxNavigatorFields = 20;
        private const int MaxSearchFields = 10;
    #region Data Members

        /// <summary>
        /// Pairs of (table number, field id) that IsExcepted accepts silently when a view field has
        /// no matching DefDb field. An Item1 of 0 matches any view's table, so the last entry
        /// exempts its field id in every view. The other two entries exempt their field only on
        /// their own table.
        /// </summary>
        private static readonly List<Tuple<int, int>> FieldExceptions = new List<Tuple<int, int>>
            {
                new Tuple<int, int>(226, 2),
                new Tuple<int, int>(349, 9202),
                new Tuple<int, int>(0, 7861)
            };

    #endregion

        #region Methods

        /// <summary>
        /// defViewWorlds maps a view world id to its views, and passing null runs only the DefDb
        /// part. fixCardFieldTabOrder is passed on to FixViews and decides whether TabOrderer runs.
        /// problems must not be null here, because the table 126 checks call Add on it directly.
        /// </summary>
        public static void FixCommonProblems(DefDbWorld defDbWorld, Dictionary<string, DefViewWorld> defViewWorlds, DefProblemList problems, bool fixCardFieldTabOrder)
        {
            DefDb defDb126;
            // Table 126 is checked on its own first. It must exist, be a DefDbObjectBase and
            // declare T_OBJ26 (compared after ToLower). The checks are chained with else-if, so at
            // most one of the three errors is reported, and none of them stops the rest of the
            // pass.
            if (!defDbWorld.DefDbs.TryGetValue(126, out defDb126))
            {
                problems.Add(new DefProblem
                {
                    Message = "126.defdb not found",
                    TableNo = 126,
                    ProblemType = DefProblem.DefProblemType.Error,
                    FileLabel = "126.defdb"
                });
            }
            else if (!(defDb126 is DefDbObjectBase))
            {
                problems.Add(new DefProblem
                {
                    Message = "126.defdb not of type Object",
                    TableNo = 126,
                    ProblemType = DefProblem.DefProblemType.Error,
                    FileLabel = "126.defdb"
                });
            }
            else if (defDb126.DBTable.ToLower() != "t_obj26")
            {
                problems.Add(new DefProblem
                {
                    Message = "126.defdb must declare table T_OBJ26",
                    TableNo = 126,
                    ProblemType = DefProblem.DefProblemType.Error,
                    FileLabel = "126.defdb"
                });
            }

            // Every DefDb is fixed before any view is touched. The view steps read DefDb fields,
            // names and child lists, so they see the values already repaired by FixDbs.
            foreach (var kvpDefDb in defDbWorld.DefDbs)
            {
                FixDbs(problems, kvpDefDb.Value, defDbWorld.DefDbs);
            }

            // Without views, the pass ends after the DefDb fixes.
            if (defViewWorlds == null) return;

            foreach (var viewWorldId in defViewWorlds.Keys)
            {
                // Views whose value is null are skipped entirely and get neither a DefDb link nor
                // any fix.
                foreach (var defViewKvp in defViewWorlds[viewWorldId].DefViews.Where(view => view.Value != null))
                {
                    DefDb defDB;
                    // Views are keyed by table number. When no DefDb has that number, the first
                    // movement definition whose MirrorTrans equals the key is used instead. For
                    // example, a view keyed 500 with no DefDb 500 links to the DefDbTransBase
                    // whose MirrorTrans is 500. If none matches, defDB stays null.
                    if (!defDbWorld.DefDbs.TryGetValue(defViewKvp.Key, out defDB))
                    {
                        defDB = defDbWorld.DefDbs.Values.FirstOrDefault(x => x is DefDbTransBase && ((DefDbTransBase) x).MirrorTrans == defViewKvp.Key);
                    }

                    // The link is always assigned, even when it is null. The field helpers return
                    // early or skip their ranges for a view without a DefDb.
                    defViewKvp.Value.DefDb = defDB;

                    // viewWorldId is passed down so that problems can name the world the view came
                    // from.
                    FixViews(problems, defViewKvp.Value, defDbWorld.DefDbs, viewWorldId, fixCardFieldTabOrder);
                }
            }
        }

        /// <summary>
        /// Runs every DefDb check and repair on one definition in a fixed order, and allDefDbs
        /// serves all lookups across tables. The order matters in places. Empty collections become
        /// null before the child-name and tag steps. FixDuplicateDbFields runs before FixDbFields,
        /// so its errors suppress FixColumnNames reports for the same field. UTrans fields are
        /// blanked by FixStupidFieldDefinitions before FixUtransFieldTypes resets their flags.
        /// </summary>
        public static void FixDbs(DefProblemList problems, DefDb defDb, Dictionary<int, DefDb> allDefDbs)
        {
            // Runs first, so every later step sees the adjusted IsMandatory flags.
            FixMandatoryFieldProperty(defDb);
            AssertKnownKatalogs(defDb, problems, allDefDbs);
            AssertGlobalLocalCatalogs(defDb, problems, allDefDbs);
            FixEmptyCollections(defDb, problems);
            FixDefDbTransChildNames(defDb, allDefDbs);
            FixDefDbUTransChildNames(defDb, allDefDbs);
            // For UTrans definitions FixDuplicateDbCols returns at once, and
            // FixStupidFieldDefinitions then sets their ColumnName to null.
            FixDuplicateDbCols(defDb, problems);
            FixDuplicateDbFields(defDb, problems);
            FixStupidFieldDefinitions(defDb, problems);
            AssertTables(defDb, problems, allDefDbs);
            AssertUTransFields(defDb, problems, allDefDbs);
            FixUtransesInTranses(defDb, problems, allDefDbs);
            FixUtransesWithUTranses(defDb, problems, allDefDbs);
            FixSortFields(defDb);
            FixUtransFieldTypes(defDb);
            FixTags(defDb, problems);
            FixDbFields(defDb, problems, allDefDbs);
            FixDuplicateDbTableNames(defDb, problems, allDefDbs);
            FixDuplicatedTags(defDb, problems);
            FixHiras(defDb, problems);
            FixTypeAndBezCatalogs(defDb, allDefDbs, problems);
            // Computed after every step above, so the stored FraudHash belongs to the repaired
            // definition. A step added after this line would change the definition without
            // updating the hash.
            defDb.FraudHash = Main.CalcHash(defDb);
        }

        /// <summary>
        /// Applies only to catalogs flagged IsTermCat or IsTypeCat. Such a catalog must name an
        /// ObjTable that is present in allDefDbs. A failure gives a warning rather than an error,
        /// and nothing is changed.
        /// </summary>
        private static void FixTypeAndBezCatalogs(DefDb defDb, Dictionary<int, DefDb> allDefDbs, DefProblemList problems)
        {
            var catalog = defDb as DefDbCatalogBase;
            if (catalog == null)
            {
                return;
            }
            if (!catalog.IsTermCat && !catalog.IsTypeCat)
            {
                return;
            }
            // ObjTable 0 counts as unset. A non-zero number must also be a key of allDefDbs, so
            // ObjTable 42 without a DefDb 42 warns as well.
            if (catalog.ObjTable == 0 || !allDefDbs.ContainsKey(catalog.ObjTable))
            {
                problems.Add(new DefProblem
                {
                    Message = "Ein Typen- oder Bezeichnungskatalog muss immer eine Objekt-Tabelle gesetzt haben!",
                    ObjectLabel = defDb.Name,
                    FileLabel = defDb.Name,
                    ProblemType = DefProblem.DefProblemType.Warning,
                    Section = DefProblem.ProblemSections.DefDb,
                    TableNo = defDb.TableNo
                });
            }
        }

        /// <summary>
        /// Reports a Hira value that appears on more than one field of the same DefDb. Null or
        /// empty Hira values are ignored.
        /// </summary>
        private static void FixHiras(DefDb defDb, DefProblemList problems)
        {
            // Maps each Hira to the FId of the first field that used it, so the message can name
            // the earlier field next to the repeated value.
            Dictionary<string, int> hashes = new Dictionary<string, int>();
            foreach (var field in defDb.Fields)
            {
                if (!string.IsNullOrEmpty(field.Hira))
                {
                    if (!hashes.ContainsKey(field.Hira))
                    {
                        hashes.Add(field.Hira, field.FId);
                    }
                    else
                    {
                        problems.Add(new DefProblem
                        {
                            Message = "Eine Hira darf nur einmal pro Tabelle vorkommen: " + field.Hira + " (" + hashes[field.Hira] + ")",
                            ObjectLabel = defDb.Name,
                            FileLabel = defDb.Name,
                            ProblemType = DefProblem.DefProblemType.Error,
                            Section = DefProblem.ProblemSections.DefDb,
                            TableNo = defDb.TableNo,
                            FieldKenn = field.FId
                        });

                        // Only the first repeat per table is reported. The loop stops here, so
                        // later repeats stay hidden until this one is resolved.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reports repeated tag ids in four scopes: the DefDb itself, each TransChild of an
        /// object/catalog, each UTransChild of a movement, and each field. Every scope starts a
        /// fresh id list, so the same id on two different fields is allowed. Every repeat after the
        /// first is reported, so ids a, a, a give two problems. Nothing is removed.
        /// </summary>
        private static void FixDuplicatedTags(DefDb defDb, DefProblemList problems)
        {
            if (defDb.Tags != null)
            {
                // tagIds records each id the first time it is seen. A later equal id counts as a
                // repeat, and this includes a null id after an earlier null, because == treats two
                // null strings as equal.
                var tagIds = new List<string>();
                foreach (var fieldTag in defDb.Tags.Tags)
                {
                    if (tagIds.Any(k => k == fieldTag.Id))
                    {
                        problems.Add(
                            new DefProblem
                            {
                                Message = "Doppelte DefDb Tag-Id ist nicht möglich: " + fieldTag.Id,
                                ObjectLabel = defDb.Name,
                                FileLabel = defDb.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Section = DefProblem.ProblemSections.DefDb,
                                TableNo = defDb.TableNo
                            });
                    }
                    else
                    {
                        tagIds.Add(fieldTag.Id);
                    }
                }
            }

            var defDbObjCatBase = defDb as DefDbObjCatBase;
            // Only object/catalog definitions carry TransChild entries. For other types the
            // as-cast gives null, and the null-conditional skips the block.
            if (defDbObjCatBase?.Transes != null)
            {
                foreach (var transChild in defDbObjCatBase.Transes)
                {
                    if (transChild.Tags != null)
                    {
                        var tagIds = new List<string>();
                        foreach (var fieldTag in transChild.Tags.Tags)
                        {
                            if (tagIds.Any(k => k == fieldTag.Id))
                            {
                                problems.Add(
                                    new DefProblem
                                    {
                                        Message = "Doppelte TransChild Tag-Id ist nicht möglich: " + fieldTag.Id,
                                        ObjectLabel = defDb.Name,
                                        FileLabel = defDb.Name,
                                        ProblemType = DefProblem.DefProblemType.Error,
                                        Section = DefProblem.ProblemSections.DefDb,
                                        TableNo = defDb.TableNo
                                    });
                            }
                            else
                            {
                                tagIds.Add(fieldTag.Id);
                            }
                        }
                    }
                }
            }

            var defDbTransBase = defDb as DefDbTransBase;
            // Only movement definitions carry UTransChild entries, and other types skip this block
            // in the same way.
            if (defDbTransBase?.UTranses != null)
            {
                foreach (var utransChild in defDbTransBase.UTranses)
                {
                    if (utransChild.Tags != null)
                    {
                        var tagIds = new List<string>();
                        foreach (var fieldTag in utransChild.Tags.Tags)
                        {
                            if (tagIds.Any(k => k == fieldTag.Id))
                            {
                                problems.Add(
                                    new DefProblem
                                    {
                                        Message = "Doppelte UTransChild Tag-Id ist nicht möglich: " + fieldTag.Id,
                                        ObjectLabel = defDb.Name,
                                        FileLabel = defDb.Name,
                                        ProblemType = DefProblem.DefProblemType.Error,
                                        Section = DefProblem.ProblemSections.DefDb,
                                        TableNo = defDb.TableNo
                                    });
                            }
                            else
                            {
                                tagIds.Add(fieldTag.Id);
                            }
                        }
                    }
                }
            }

            // Each field is checked separately. The problem carries FieldKenn so it can be tied to
            // the offending field.
            foreach (var field in defDb.Fields)
            {
                if (field.Tags == null) continue;

                var tagIds = new List<string>();

                foreach (var fieldTag in field.Tags.Tags)
                {
                    if (tagIds.Any(k => k == fieldTag.Id))
                    {
                        problems.Add(
                            new DefProblem
                            {
                                Message = "Doppelte Feld Tag-Id ist nicht möglich: " + fieldTag.Id,
                                FieldKenn = field.FId,
                                ObjectLabel = defDb.Name,
                                FileLabel = defDb.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Section = DefProblem.ProblemSections.DefDb,
                                TableNo = defDb.TableNo
                            });
                    }
                    else
                    {
                        tagIds.Add(fieldTag.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Two definitions must not map to the same SQL table name. The comparison is exact and
        /// case-sensitive. A mirror movement is exempt, because it shares the table of the movement
        /// it mirrors; so is that movement towards its mirror.
        /// </summary>
        private static void FixDuplicateDbTableNames(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            // Another definition with the same table, other than this movement's own mirror.
            Func<KeyValuePair<int, DefDb>, bool> sharesTheTable = d => d.Key != defDb.TableNo && d.Value != null && d.Value.DBTable == defDb.DBTable && !(d.Value is DefDbTransBase && ((DefDbTransBase) d.Value).MirrorTrans == defDb.TableNo);
            // Returns without a problem when no other entry matches. A null DBTable still matches
            // another null DBTable, because string == treats two nulls as equal.
            if (!allDefDbs.Any(sharesTheTable))
            {
                return;
            }

            // The mirror side is exempt. The movement it mirrors is only reported for a table
            // other than its mirror.
            if (defDb is DefDbTransBase && ((DefDbTransBase) defDb).IsMirrorTrans)
            {
                return;
            }

            // Only the first clashing table number goes into TableNo2, even when several
            // definitions share the table. Each side reports on its own FixDbs call, so a clash
            // between two unrelated definitions shows up twice, once from each of them.
            problems.Add(
                new DefProblem
                {
                    Message = "Doppelter Sql-Tabellenname ist nicht möglich",
                    ObjectLabel = defDb.Name,
                    FileLabel = defDb.Name,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Section = DefProblem.ProblemSections.DefDb,
                    TableNo = defDb.TableNo,
                    TableNo2 = allDefDbs.First(sharesTheTable).Key
                });
        }

        /// <summary>
        /// Does anything only for object/catalog definitions, and CheckIt itself returns at once
        /// unless IsGlobal is set.
        /// </summary>
        private static void AssertGlobalLocalCatalogs(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            var db = defDb as DefDbObjCatBase;
            if (db != null) CheckIt(allDefDbs, null, db, db.IsGlobal, problems);
        }

        /// <summary>
        /// Clears a card tab name that only repeats the name the tab would show anyway, so the
        /// stored view keeps only real overrides. A tab with TransTableNo 0 is compared with the
        /// view name, or with the DefDb name when the view has none. A tab bound to a movement is
        /// compared with the TransChild name, or with that movement's DefDb name when the child has
        /// no name.
        /// </summary>
        private static void FixDefViewTransChildNames(DefView defView, DefProblemList problems, Dictionary<int, DefDb> allDefDbs, string viewWorldId)
        {
            if (defView.CardView == null) return;
            if (defView.CardView.CardTabs == null) return;

            foreach (var cardTab in defView.CardView.CardTabs)
            {
                if (null == cardTab.Name)
                {
                    continue;
                }

                DefDb defDb;
                // Looked up inside the loop, so a view without a DefDb produces one error for
                // every named tab.
                if (!allDefDbs.TryGetValue(defView.TableNo, out defDb))
                {
                    problems.Add(new DefProblem
                    {
                        Message =
                            "Fehlende DefDb zu DefView " + defView.TableNo + " (" + defView.Name + ")",
                        ProblemType = DefProblem.DefProblemType.Error,
                        ViewWorld = viewWorldId,
                        TableNo =
                            defView.TableNo
                    });
                }
                else if (cardTab.TransTableNo == 0)
                {
                    if (defView.Name != null)
                    {
                        if (MultiLangString.MlsSame(cardTab.Name, defView.Name))
                        {
                            cardTab.Name = null;
                        }
                    }
                    else
                    {
                        if (MultiLangString.MlsSame(cardTab.Name, defDb.Name))
                        {
                            cardTab.Name = null;
                        }
                    }
                }
                else
                {
                    var objCat = defDb as DefDbObjCatBase;
                    // When the DefDb is not an object/catalog or has no Transes, tabs bound to
                    // movements are left as they are and nothing is reported.
                    if (objCat?.Transes != null)
                    {
                        var trans = objCat.Transes.FirstOrDefault(t => t.TableNo == cardTab.TransTableNo);
                        if (trans == null)
                        {
                            problems.Add(new DefProblem
                            {
                                Message =
                                    "Fehlende Bewegung " + defView.TableNo + " (" + defView.Name + ") an Objekt/Katalog " +
                                    objCat.TableNo + " (" + objCat.Name + ")",
                                ProblemType = DefProblem.DefProblemType.Error,
                                ViewWorld = viewWorldId,
                                TableNo =
                                    defView.TableNo
                            });
                        }
                        else if (!MultiLangString.MlsNull(trans.Name))
                        {
                            // A TransChild name that is set takes precedence. Only when it is
                            // MlsNull does the comparison fall back to the movement DefDb below.
                            if (MultiLangString.MlsSame(cardTab.Name, trans.Name))
                            {
                                cardTab.Name = null;
                            }
                        }
                        else
                        {
                            DefDb currentTransDefDb;
                            // If the movement is missing from allDefDbs, the tab keeps its name.
                            if (allDefDbs.TryGetValue(trans.TableNo, out currentTransDefDb))
                            {
                                if (MultiLangString.MlsSame(cardTab.Name, currentTransDefDb.Name))
                                {
                                    cardTab.Name = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears a TransChild's Name when MlsSame finds it equal to the name of the referenced
        /// movement DefDb, so the child keeps only a name that differs. Children that are unnamed
        /// or whose table is not in allDefDbs are left alone.
        /// </summary>
        private static void FixDefDbTransChildNames(DefDb defDb, Dictionary<int, DefDb> allDefDbs)
        {
            var objCat = defDb as DefDbObjCatBase;
            if (objCat == null) return;
            if (objCat.Transes == null) return;

            foreach (var trans in objCat.Transes)
            {
                DefDb defDbTrans;
                if (null == trans.Name) continue;
                if (!allDefDbs.TryGetValue(trans.TableNo, out defDbTrans)) continue;
                if (MultiLangString.MlsSame(trans.Name, defDbTrans.Name))
                {
                    trans.Name = null;
                }
            }
        }

        /// <summary>
        /// Does for card ranges what FixDefViewTransChildNames does for tabs, but reports nothing:
        /// ranges that cannot be resolved simply keep their names. Only the card view's top-level
        /// CardRanges are visited, not the ranges inside tabs.
        /// </summary>
        private static void FixDefViewUTransChildNames(DefView defView, Dictionary<int, DefDb> allDefDbs)
        {
            // With no card view or no top-level ranges there is nothing to compare.
            if (defView.CardView == null || defView.CardView.CardRanges == null) return;

            foreach (var cardRange in defView.CardView.CardRanges)
            {
                if (null == cardRange.Name) continue;

                DefDb defDb;
                if (!allDefDbs.TryGetValue(defView.TableNo, out defDb)) continue;

                // A range with UTransTableNo 0 or equal to the view's own table belongs to the
                // view itself. It is compared with CardView.Name, or with the DefDb name when the
                // card view has none.
                if (cardRange.UTransTableNo == 0 || cardRange.UTransTableNo == defView.TableNo)
                {
                    if (defView.CardView.Name != null)
                    {
                        if (MultiLangString.MlsSame(cardRange.Name, defView.CardView.Name))
                        {
                            cardRange.Name = null;
                        }
                    }
                    else
                    {
                        if (MultiLangString.MlsSame(cardRange.Name, defDb.Name))
                        {
                            cardRange.Name = null;
                        }
                    }
                }
                else
                {
                    var transBase = defDb as DefDbTransBase;
                    // A range bound to a UTrans is compared with the UTransChild name, or with
                    // that UTrans DefDb's name when the child has none. A UTrans that is not
                    // listed on the movement leaves the range unchanged.
                    if (transBase?.UTranses != null)
                    {
                        var utransChild = transBase.UTranses.FirstOrDefault(ut => ut.TableNo == cardRange.UTransTableNo);
                        if (utransChild != null)
                        {
                            if (!MultiLangString.MlsNull(utransChild.Name))
                            {
                                if (MultiLangString.MlsSame(utransChild.Name, cardRange.Name))
                                {
                                    cardRange.Name = null;
                                }
                            }
                            else
                            {
                                DefDb utransDefDb;
                                if (allDefDbs.TryGetValue(utransChild.TableNo, out utransDefDb))
                                {
                                    if (MultiLangString.MlsSame(cardRange.Name, utransDefDb.Name))
                                    {
                                        cardRange.Name = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the FixDefDbTransChildNames rule to the UTransChild entries of a movement
        /// definition.
        /// </summary>
        private static void FixDefDbUTransChildNames(DefDb defDb, Dictionary<int, DefDb> allDefDbs)
        {
            var transBase = defDb as DefDbTransBase;
            if (transBase == null) return;
            if (transBase.UTranses == null) return;

            foreach (var utrans in transBase.UTranses)
            {
                DefDb defDbUTrans;
                if (null == utrans.Name) continue;
                if (!allDefDbs.TryGetValue(utrans.TableNo, out defDbUTrans)) continue;
                if (MultiLangString.MlsSame(utrans.Name, defDbUTrans.Name))
                {
                    utrans.Name = null;
                }
            }
        }

        /// <summary>
        /// Recursively checks that the catalog fields of a global table, and of each of its
        /// movements, point only at global catalogs. parent is null on the first call and is the
        /// owning object/catalog when recursing, which only changes the message text. Each hit is
        /// an Info problem, not an error.
        /// </summary>
        private static void CheckIt(Dictionary<int, DefDb> defDbs, DefDbObjCatBase parent, DefDb table, bool isGlobal, DefProblemList problems)
        {
            // Callers that are not global return here. The recursion always passes true, so
            // movements of a global table are checked whatever their own flag is.
            if (!isGlobal)
            {
                return;
            }

            foreach (var field in table.Fields)
            {
                if (!defDbs.ContainsKey(field.Catalog) && field.Catalog != 0)
                {
                    // Written to the log and not to problems. The return also leaves this table's
                    // remaining fields and movement checks undone.
                    LogWrapper.Write($"table {field.Catalog} does not exist", LogCategories.Warning);
                    return;
                }

                // A field that points at its own table (table.TableNo equals field.Catalog) is
                // never reported.
                if (field.FieldType == FieldType.Catalog
                    && table.TableNo != field.Catalog
                    && defDbs.ContainsKey(field.Catalog)
                    && !((DefDbObjCatBase) defDbs[field.Catalog]).IsGlobal)
                {
                    problems.Add(new DefProblem
                    {
                        FieldKenn = field.FId,
                        TableNo = table.TableNo,
                        ProblemType = DefProblem.DefProblemType.Info,
                        Message =
                            $"Feld {field.FId} \"{field.Name}\" auf {table.TableNo} \"{table.Name}\" " +
                            $"{(parent == null ? "" : $"an {parent.TableNo} {(string) parent.Name} ")}" +
                            $"verweist auf den lokalen Katalog {field.Catalog} \"{(defDbs.ContainsKey(field.Catalog) ? (string) defDbs[field.Catalog].Name : "")}\""
                    });
                }

                var defDbObjCatBase = table as DefDbObjCatBase;
                if (defDbObjCatBase?.Transes != null)
                {
                    // Each TransChild whose table is present in defDbs is checked again, with the
                    // current table passed as parent.
                    foreach (var transTable in defDbObjCatBase.Transes)
                    {
                        DefDb defDb;
                        if (defDbs.TryGetValue(transTable.TableNo, out defDb))
                        {
                            CheckIt(defDbs, defDbObjCatBase, defDb, true, problems);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The per-field pass has three parts: the prefix of the column name, clearing Catalog and
        /// DefCat left from another field type, and the rules for movement-link fields.
        /// </summary>
        private static void FixDbFields(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            foreach (var dbField in defDb.Fields)
            {
                FixColumnNames(defDb, dbField, problems);
                FixFieldPropertysAfterTypeChanges(dbField);
                FixTransLinkFields(defDb, dbField, problems, allDefDbs);
            }
        }

        /// <summary>
        /// Field ids from 21000000 through 21999999 are movement-link fields. Such a field must sit
        /// on a movement or UTrans definition, and outside UTrans it must also be of type Guid and
        /// indexed. Each rule reports its own error, so one field can produce up to four problems.
        /// </summary>
        private static void FixTransLinkFields(DefDb defDb, Field f, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            // For example, FId 21000042 passes this range check, while FId 20999999 and FId
            // 22000000 return at once.
            if (f.FId < 21000000 || f.FId >= 22000000) return;

            if (!(defDb is DefDbTransBase) && !(defDb is DefDbUTransBase))
            {
                problems.Add(new DefProblem
                {
                    FieldKenn = f.FId,
                    TableNo = defDb.TableNo,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = LangHelper.T("5287#Felder im 21.000.000-Bereich sind nur auf Tätigkeiten zulässig (Bewegungsverknüpfungen)")
                });
            }

            // UTrans definitions are exempt from the type and index rules. For them
            // FixStupidFieldDefinitions sets FieldType to None, and FixUtransFieldTypes clears
            // IsIndexed.
            if (f.FieldType != FieldType.Guid && !(defDb is DefDbUTransBase))
            {
                problems.Add(new DefProblem
                {
                    FieldKenn = f.FId,
                    TableNo = defDb.TableNo,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = LangHelper.T("5288#Bewegungsverknüpfungsfeld muss Feldtyp GUID besitzen, ist aber {0}", f.FieldType)
                });
            }

            // IsIndexed is read as it stands after FixMandatoryFieldProperty and the earlier
            // steps. This step reports a missing index but does not set one.
            if (!f.IsIndexed && !(defDb is DefDbUTransBase))
            {
                problems.Add(new DefProblem
                {
                    FieldKenn = f.FId,
                    TableNo = defDb.TableNo,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = LangHelper.T("5289#Bewegungsverknüpfungsfeld muss indiziert sein")
                });
            }

            // The linked table number is the FId minus 21000000. For example, FId 21000042 gives
            // 42, which must be a key of allDefDbs.
            var linkedTableNo = f.FId - 21000000;

            if (!allDefDbs.ContainsKey(linkedTableNo))
            {
                problems.Add(new DefProblem
                {
                    FieldKenn = f.FId,
                    TableNo = defDb.TableNo,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = LangHelper.T("5539#Bewegungsverknüpfungsfeld verweist auf nicht existierende Tabelle {0}", linkedTableNo)
                });
            }
        }

        /// <summary>
        /// Passes each non-empty tag collection of the DefDb, its TransChild entries and its
        /// UTransChild entries to FixTagsHelper.
        /// </summary>
        private static void FixTags(DefDb defDb, DefProblemList problems)
        {
            if (defDb.Tags != null && defDb.Tags.Count != 0)
            {
                FixTagsHelper(defDb.Tags, problems, defDb.TableNo, defDb.Name);
            }

            var defDbObjCatBase = defDb as DefDbObjCatBase;
            if (defDbObjCatBase?.Transes != null)
            {
                foreach (var transChild in defDbObjCatBase.Transes)
                {
                    if (transChild.Tags != null && transChild.Tags.Count != 0)
                    {
                        // For child collections the owning DefDb's table number is passed as
                        // parent, so the problem is filed under the DefDb rather than under the
                        // child table.
                        FixTagsHelper(transChild.Tags, problems, transChild.TableNo, defDb.Name, defDb.TableNo, true);
                    }
                }
            }

            var defDbTransBase = defDb as DefDbTransBase;
            if (defDbTransBase?.UTranses != null)
            {
                foreach (var utransChild in defDbTransBase.UTranses)
                {
                    if (utransChild.Tags != null && utransChild.Tags.Count != 0)
                    {
                        FixTagsHelper(utransChild.Tags, problems, utransChild.TableNo, defDb.Name, defDb.TableNo, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Reports every tag id that is seen a second time within one collection. The dictionary
        /// only records first occurrences and is never written back, so the tags are not changed.
        /// isTransChild and isUTransChild only choose the message and switch TableNo to parent.
        /// </summary>
        private static void FixTagsHelper(FieldTags tags, DefProblemList problems, int tableNo, string tableName, int parent = 0, bool isTransChild = false, bool isUTransChild = false)
        {
            Dictionary<string, string> tagsDictionary = new Dictionary<string, string>();

            foreach (var tag in tags.Tags)
            {
                if (!tagsDictionary.ContainsKey(tag.Id))
                {
                    tagsDictionary.Add(tag.Id, tag.Value);
                    continue;
                }

                var message = $"Das Tag mit der Id {tag.Id} ist nicht eindeutig (doppelt vorhanden)";
                // If both flags were set, the UTransChild message would win, because it is
                // assigned last.
                if (isTransChild) message = $"Das Tag mit der Id {tag.Id} am TransChild {tableNo} der DefDb {parent} ist nicht eindeutig (doppelt vorhanden)";
                if (isUTransChild) message = $"Das Tag mit der Id {tag.Id} am UTransChild {tableNo} der DefDb {parent} ist nicht eindeutig (doppelt vorhanden)";

                // With no problem list, the first repeated id throws, and later repeats in the
                // collection are not reached.
                if (problems == null)
                {
                    throw new Exception(DefProblem.ProblemSections.DefDb + ": " + message);
                }

                problems.Add(new DefProblem
                {
                    TableNo = isTransChild || isUTransChild ? parent : tableNo,
                    FileLabel = tableName,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = message,
                    Section = DefProblem.ProblemSections.DefDb
                });
            }
        }

        /// <summary>
        /// UTrans fields are forced to be plain optional columns: not unique, primary, indexed,
        /// mandatory or mandatory-catalog, and always nullable. Each flag is written only when it
        /// differs. The callback returns true, so DbFieldHelper visits every field.
        /// </summary>
        private static void FixUtransFieldTypes(DefDb defDb)
        {
            if (!(defDb is DefDbUTransBase))
            {
                return;
            }

            DbFieldHelper(
                defDb,

                (db, field, id) =>
                {
                    if (field.IsUnique)
                    {
                        field.IsUnique = false;
                    }
                    if (field.IsPrimary)
                    {
                        field.IsPrimary = false;
                    }
                    if (field.IsIndexed)
                    {
                        field.IsIndexed = false;
                    }
                    if (!field.IsNullable)
                    {
                        field.IsNullable = true;
                    }
                    if (field.IsMandatory)
                    {
                        field.IsMandatory = false;
                    }
                    if (field.IsMandatoryCatalog)
                    {
                        field.IsMandatoryCatalog = false;
                    }
                    return true;
                });
        }

        /// <summary>
        /// Normalises a movement's sort list. Ids that name no field in tr.Fields are dropped, an
        /// empty result becomes [138], and 1000 is appended when it is missing. For example, [5,
        /// 77] where only 77 exists gives [77, 1000]. An empty or null list gives [138, 1000].
        /// [1000] without a field 1000 also gives [138, 1000].
        /// </summary>
        private static void FixSortFields(DefDb defDb)
        {
            var tr = defDb as DefDbTransBase;
            if (tr == null)
            {
                return;
            }

            if (tr.SortFields == null)
            {
                tr.SortFields = new List<int>();
            }

            // Where keeps the original order and also keeps repeated ids, because it filters
            // without removing duplicates.
            tr.SortFields = tr.SortFields.Where(sortField => tr.Fields.Any(f => f.FId == sortField)).ToList();

            if (tr.SortFields.Count == 0)
            {
                // 138 is added without checking tr.Fields, so it stays even when this movement has
                // no such field.
                tr.SortFields.Add(138);
            }
            // 1000 is added only once and always ends up in the list, even if the filter above had
            // removed it.
            if (!tr.SortFields.Contains(1000))
            {
                tr.SortFields.Add(1000);
            }
        }

        /// <summary>
        /// Checks that a UTrans definition's Parent and Child tables exist. Each field whose Origin
        /// is Parent or Child must have a field with the same FId in that table, either in Fields
        /// or in InternalFields. Fields with any other Origin are not checked. With problems null,
        /// the first failure throws.
        /// </summary>
        private static void AssertUTransFields(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            var uTrans = defDb as DefDbUTransBase;

            if (uTrans == null)
            {
                return;
            }

            DefDb parent;
            // A missing parent is reported, and parent then stays null.
            if (!allDefDbs.TryGetValue(uTrans.Parent, out parent))
            {
                var message = $"UTrans {uTrans.TableNo} Parent Tabelle {uTrans.Parent} unbekannt!";

                if (problems == null)
                {
                    throw new Exception("DefDb: " + message);
                }

                problems.Add(new DefProblem
                {
                    TableNo = defDb.TableNo,
                    FileLabel = defDb.Name,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = message,
                    Section = DefProblem.ProblemSections.DefDb
                });
            }

            DefDb child;
            if (!allDefDbs.TryGetValue(uTrans.Child, out child))
            {
                var message = $"UTrans {uTrans.TableNo} Child Tabelle {uTrans.Child} unbekannt!";

                if (problems == null)
                {
                    throw new Exception("DefDb: " + message);
                }

                problems.Add(new DefProblem
                {
                    TableNo = defDb.TableNo,
                    FileLabel = defDb.Name,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = message,
                    Section = DefProblem.ProblemSections.DefDb
                });
            }

            // A missing parent or child left its variable null, so fields from that side are
            // skipped instead of being reported again.
            foreach (var field in defDb.Fields)
            {
                DefDb targetDefDb = null;

                // Any Origin other than Parent or Child leaves targetDefDb null, and the field is
                // skipped.
                switch (field.Origin)
                {
                    case UTransFieldOrigin.Parent:
                        targetDefDb = parent;
                        break;
                    case UTransFieldOrigin.Child:
                        targetDefDb = child;
                        break;
                }

                if (targetDefDb == null) continue;

                // A match in either Fields or InternalFields of the target counts as a
                // correspondence.
                if (targetDefDb.Fields.Any(f => f.FId == field.FId)) continue;
                if (targetDefDb.InternalFields.Any(f => f.FId == field.FId)) continue;

                var message = $"UTrans Feld {field.FId} \"{MultiLangString.MlsHelper(field.Name)}\" hat keine Entsprechung in {field.Origin}.";

                if (problems == null)
                {
                    throw new Exception("DefDb: " + message);
                }

                problems.Add(new DefProblem
                {
                    TableNo = defDb.TableNo,
                    FileLabel = defDb.Name,
                    FieldKenn = field.FId,
                    ObjectLabel = field.Name,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = message,
                    Section = DefProblem.ProblemSections.DefDb
                });
            }
        }

        /// <summary>
        /// Every catalog-typed field must name a catalog table that exists in allDefDbs and is a
        /// DefDbObjCatBase. Catalog 0 gives a 'no catalog set' error. A number that points nowhere,
        /// or at another kind of definition, gives an 'unknown catalog' error.
        /// </summary>
        private static void AssertKnownKatalogs(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            foreach (var field in defDb.Fields)
            {
                if (field.FieldType != FieldType.Catalog) continue;

                // Catalog 0 is the unset value, and it cannot also be reported as unknown.
                if (field.Catalog == 0)
                {
                    var message = $"Feld {field.FId} \"{MultiLangString.MlsHelper(field.Name)}\" ist Typ Katalog, hat aber keinen solchen" + "hinterlegt (Tabellennummer ist 0)";

                    if (problems == null)
                    {
                        throw new Exception("DefDb: " + message);
                    }

                    problems.Add(new DefProblem
                    {
                        TableNo = defDb.TableNo,
                        FileLabel = defDb.Name,
                        FieldKenn = field.FId,
                        ObjectLabel = field.Name,
                        ProblemType = DefProblem.DefProblemType.Error,
                        Message = message,
                        Section = DefProblem.ProblemSections.DefDb
                    });
                }
                else if (field.Catalog != 0)
                {
                    DefDb catalog;
                    // The lookup and the type test are combined, so a table that exists but is not
                    // an object/catalog definition gets the same 'unknown catalog' message.
                    if (!allDefDbs.TryGetValue(field.Catalog, out catalog) || !(catalog is DefDbObjCatBase))
                    {
                        var message = $"Feld {field.FId} \"{MultiLangString.MlsHelper(field.Name)}\" hat unbekannten Katalog {field.Catalog} hinterlegt";

                        if (problems == null)
                        {
                            throw new Exception("DefDb: " + message);
                        }

                        problems.Add(new DefProblem
                        {
                            TableNo = defDb.TableNo,
                            FileLabel = defDb.Name,
                            FieldKenn = field.FId,
                            ObjectLabel = field.Name,
                            ProblemType = DefProblem.DefProblemType.Error,
                            Message = message,
                            Section = DefProblem.ProblemSections.DefDb
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Runs every view check and repair on one view in a fixed order. RewireFields goes first,
        /// so every later step that reads a field's DbField sees the Field just resolved from
        /// defView.DefDb; the Binary and Image filters in FixCadView, FixCatalogView and
        /// FixSearchView depend on that. Ordering the card tabs is optional and comes after
        /// deduplication.
        /// </summary>
        public static void FixViews(DefProblemList problems, DefView defView, Dictionary<int, DefDb> allDefDbs, string viewWorldId, bool fixCardFieldTabOrder)
        {
            // Sets each view field's DbField before any step reads it.
            RewireFields(problems, defView, viewWorldId);
            FixCadView(defView, problems);
            FixCatalogView(defView, problems);
            FixErbView(defView, problems);
            FixOverviewView(defView, problems);
            FixSearchView(defView, problems);
            FixUTransView(viewWorldId, defView, problems);
            FixUTransMobileView(viewWorldId, defView, problems);
            // FixDuplicateMls nulls names, units and tooltips that repeat the DefDb values. It
            // does not touch the collections that FixEmptyCollections handles afterwards.
            FixDuplicateMls(defView, problems, viewWorldId);
            FixDefViewTransChildNames(defView, problems, allDefDbs, viewWorldId);
            FixDefViewUTransChildNames(defView, allDefDbs);
            // Empty lists become null before the range, drawn-field and duplicate steps, and
            // FixRanges then treats a null CardRanges like an empty one. This step may also drop
            // the CadView, mobile view or UTrans table views completely.
            FixEmptyCollections(defView, problems, viewWorldId);
            FixTransesInObjCat(defView, problems, allDefDbs, viewWorldId);
            FixRanges(defView, problems, viewWorldId);
            FixWidths(defView, problems, viewWorldId);
            FixIsSearchable(defView, problems, viewWorldId);
            FixDrawnFields(defView, problems, allDefDbs, viewWorldId);
            FixDuplicateViewFields(defView, problems, viewWorldId);

            // Optional step. When it is false, the stored tab order is left untouched.
            if (fixCardFieldTabOrder)
            {
                FixTabOrders(defView, problems, viewWorldId);
            }

            WarnSuperfluousViewFields(defView, problems, viewWorldId);
            // Computed after all steps above, so FraudHash reflects the final state of the view.
            defView.FraudHash = Main.CalcHash(defView, viewWorldId);
        }

        /// <summary>
        /// Runs TabOrderer.Check first. If it returns any Error, all check results are reported and
        /// Execute is not run. Otherwise only the results of Execute are added, and the check's
        /// non-error results are dropped.
        /// </summary>
        private static void FixTabOrders(DefView defView, DefProblemList problems, string viewWorldId)
        {
            var orderService = new TabOrderer();

            var errorCheckResult = orderService.Check(viewWorldId, defView);
            // A single Error among the check results is enough to skip Execute.
            if (errorCheckResult.Any(dp => dp.ProblemType == DefProblem.DefProblemType.Error))
            {
                problems.AddRange(errorCheckResult);
                return;
            }

            problems.AddRange(orderService.Execute(viewWorldId, defView));
        }

        /// <summary>
        /// Sets DbField on every card, catalog, search, selection, overview, ERB and CAD field to
        /// the Field the matching helper resolved. Card, catalog, search, selection and overview
        /// fields that cannot be resolved are not passed to the callback and keep their previous
        /// DbField. ERB and CAD fields are always passed, and they get null when no Field matches.
        /// </summary>
        private static void RewireFields(DefProblemList problems, DefView defView, string viewWorldId)
        {
            CardFieldHelper(
                viewWorldId,
                defView,
                problems,
                (defView1, cardRange, rangeIndex, dbField, cardField, fieldIndex) =>
                {
                    cardField.DbField = dbField;

                    return true;
                });

            CatalogFieldHelper(
                viewWorldId,
                defView,
                problems,
                (defView1, dbField, catalogField, fieldIndex) =>
                {
                    catalogField.DbField = dbField;

                    return true;
                });

            SearchFieldHelper(
                viewWorldId,
                defView,
                problems,
                (defView1, dbField, searchField, fieldIndex) =>
                {
                    searchField.DbField = dbField;

                    return true;
                });

            SelectionFieldHelper(
                viewWorldId,
                defView,
                problems,
                (defView1, dbField, selectionField, fieldIndex) =>
                {
                    selectionField.DbField = dbField;

                    return true;
                });

            OverviewFieldHelper(
                viewWorldId,
                defView,
                problems,
                (defView1, dbField, overviewField, fieldIndex) =>
                    {
                        overviewField.DbField = dbField;

                        return true;
                    });

            ErbFieldHelper(
                viewWorldId,
                defView,
                problems,
                (defView1, erbRange, rangeIndex, dbField, erbField, fieldIndex) =>
                {
                    erbField.DbField = dbField;

                    return true;
                });

            CadFieldHelper(
                viewWorldId, 
                defView, 
                problems, 
                (defView1, cadRange, rangeIndex, dbField, cadField, fieldIndex) =>
                    {
                        cadField.DbField = dbField;
                        
                        return true;
                    });
        }

        /// <summary>
        /// Checks the drawn fields of every top-level card range and of every range inside a card
        /// tab, including tabs bound to movements. defView.CardView must be non-null here, because
        /// it is read without a check.
        /// </summary>
        private static void FixDrawnFields(DefView defView, DefProblemList problems, Dictionary<int, DefDb> allDefDbs, string viewWorldId)
        {
            if (defView.CardView.CardRanges != null)
            {
                foreach (var drawnRange in defView.CardView.CardRanges)
                {
                    FixDrawnFieldReference(drawnRange.DrawnFields, problems, defView, drawnRange, allDefDbs, viewWorldId);
                }
            }

            if (defView.CardView.CardTabs == null) return;

            foreach (var cardTab in defView.CardView.CardTabs)
            {
                if (cardTab.CardRanges == null) continue;

                foreach (var tabRange in cardTab.CardRanges)
                {
                    FixDrawnFieldReference(tabRange.DrawnFields, problems, defView, tabRange, allDefDbs, viewWorldId);
                }
            }
        }

        /// <summary>
        /// A drawn field shows field CatField of the catalog that the view's field RefField points
        /// to. If the reference field is missing or has no Catalog, the drawn field is skipped
        /// without a report. If the referenced table is known but lacks CatField, a warning is
        /// added. Nothing is removed.
        /// </summary>
        private static void FixDrawnFieldReference(IEnumerable<DrawnField> drawnFields, DefProblemList problems, DefView defView, CardRange range, Dictionary<int, DefDb> allDefDbs, string viewWorldId)
        {
            if (drawnFields == null)
            {
                return;
            }

            foreach (var drawnField in drawnFields)
            {
                // RefField 0 means the drawn field has no catalog reference, so there is nothing
                // to check.
                if (drawnField.RefField == 0) continue; //No reference here!

                // The DefDb linked in FixCommonProblems is used. A view without one cannot resolve
                // RefField.
                var defDb = defView.DefDb;
                if (defDb == null)
                {
                    continue;
                }
                

                //We got a catalog reference field ..
                var referenceField = defDb.FieldsFId(drawnField.RefField);
                if (referenceField == null || referenceField.Catalog == 0)
                {
                    continue; //Something went wrong. skip this drawn field
                }

                DefDb refDb;
                var defDbTrans = defDb as DefDbTransBase;
                // Special case for the mirror movement of this view: its XparentId reference field
                // is checked against the movement's ParentObject instead of its Catalog value.
                if (defDbTrans != null && defDbTrans.IsMirrorTrans && defDbTrans.MirrorTrans == defView.TableNo && referenceField.FId == (int)FKenns.XparentId)
                {
                    // FirstOrDefault on the dictionary returns a default pair whose Value is null
                    // when the key is absent. An unknown table therefore skips the check below
                    // instead of throwing.
                    refDb = allDefDbs.FirstOrDefault(d => d.Key == defDbTrans.ParentObject).Value;
                }
                else
                {
                    refDb = allDefDbs.FirstOrDefault(d => d.Key == referenceField.Catalog).Value;
                }

                //.. and the underlying db.
                if (refDb != null && refDb.FieldsFId(drawnField.CatField) == null)
                {
                    //virtual Field is referencing something wrong!
                    if (problems != null)
                    {
                        // Reported only when a list is given. With problems null the check stays
                        // silent, unlike most other checks, which throw.
                        problems.Add(new DefProblem {
                                FileLabel = defView.Name ?? "",
                                ObjectLabel = defView.Name ?? "",
                                ProblemType = DefProblem.DefProblemType.Warning,
                                RangeLabel = range.Name ?? range.InternalName ?? "",
                                TableNo = defView.TableNo,
                                ViewWorld = viewWorldId,
                                Section = DefProblem.ProblemSections.CardView,
                                Message = LangHelper.T("5280#Das gemalte Feld mit dem Referenz-Feld {0} kann nicht dargestellt werden da das Feld {1} des Katalogs {2} nicht existiert.", drawnField.RefField, drawnField.CatField, referenceField.Catalog)
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Removes repeated entries from the catalog, overview, search and selection lists, keeps
        /// the first occurrence and reports each removal as Info. Card, CAD and ERB fields are not
        /// deduplicated here.
        /// </summary>
        private static void FixDuplicateViewFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            FixDuplicateCatalogFields(defView, problems, viewWorldId);
            FixDuplicateOverviewFields(defView, problems, viewWorldId);
            FixDuplicateSearchFields(defView, problems, viewWorldId);
            FixDuplicateSelectionFields(defView, problems, viewWorldId);
        }

        /// <summary>
        /// Two catalog fields are duplicates only when FId, TableNo and CatalogSourceFId all match.
        /// For example, (5, 0, 0) followed by (5, 0, 7) keeps both, while a second (5, 0, 0) is
        /// dropped.
        /// </summary>
        private static void FixDuplicateCatalogFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            if (defView.CatalogView != null && defView.CatalogView.CatalogFields != null)
            {
                List<CatalogField> newFields = new List<CatalogField>();
                foreach (var catalogField in defView.CatalogView.CatalogFields)
                {
                    // All returns true for an empty newFields, so the first field is always kept.
                    if (newFields.All(f => f.FId != catalogField.FId
                                          || f.TableNo != catalogField.TableNo
                                          || f.CatalogSourceFId != catalogField.CatalogSourceFId))
                    {
                        newFields.Add(catalogField);
                    }
                    else
                    {
                        //There exists already a catalog field!
                        problems.Add(new DefProblem
                        {
                            FieldKenn = catalogField.FId,
                            FileLabel = defView.Name,
                            ProblemType = DefProblem.DefProblemType.Info,
                            Section = DefProblem.ProblemSections.CatalogView,
                            TableNo = defView.TableNo,
                            ViewWorld = viewWorldId,
                            Message = LangHelper.T("9555#Doppeltes Feld entfernt")
                        });
                    }
                }
                // The filtered list replaces the original, and the surviving fields keep their
                // order.
                defView.CatalogView.CatalogFields = newFields;
            }
        }

        private static void FixDuplicateOverviewFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            // ShowTree is normalised even when the list is empty: a blank or whitespace-only value
            // becomes null.
            if (defView.OverviewView == null) return;

            if (string.IsNullOrWhiteSpace(defView.OverviewView.ShowTree))
            {
                defView.OverviewView.ShowTree = null;
            }

            // With no overview fields only the ShowTree change above applies.
            if (defView.OverviewView.OverviewFields == null) return;

            List<OverviewField> newFields = new List<OverviewField>();
            foreach (var overviewField in defView.OverviewView.OverviewFields)
            {
                if (newFields.All(f => f.FId != overviewField.FId
                                       || f.TableNo != overviewField.TableNo
                                       || f.CatalogSourceFId != overviewField.CatalogSourceFId))
                {
                    newFields.Add(overviewField);
                }
                else
                {
                    //There exists already a catalog field!
                    problems.Add(new DefProblem
                    {
                        FieldKenn = overviewField.FId,
                        FileLabel = defView.Name,
                        ProblemType = DefProblem.DefProblemType.Info,
                        Section = DefProblem.ProblemSections.Navigator,
                        TableNo = defView.TableNo,
                        ViewWorld = viewWorldId,
                        Message = LangHelper.T("9555#Doppeltes Feld entfernt")
                    });
                }
            }
            defView.OverviewView.OverviewFields = newFields;
        }

        private static void FixDuplicateSearchFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            if (defView.SearchView == null || defView.SearchView.SearchFields == null) return;

            List<SearchField> newFields = new List<SearchField>();
            foreach (var searchField in defView.SearchView.SearchFields)
            {
                if (newFields.All(f => f.FId != searchField.FId
                                       || f.TableNo != searchField.TableNo
                                       || f.CatalogSourceFId != searchField.CatalogSourceFId))
                {
                    newFields.Add(searchField);
                }
                else
                {
                    //There exists already a catalog field!
                    problems.Add(new DefProblem
                    {
                        FieldKenn = searchField.FId,
                        FileLabel = defView.Name,
                        ProblemType = DefProblem.DefProblemType.Info,
                        Section = DefProblem.ProblemSections.SearchView,
                        TableNo = defView.TableNo,
                        ViewWorld = viewWorldId,
                        Message = LangHelper.T("9555#Doppeltes Feld entfernt")
                    });
                }
            }
            defView.SearchView.SearchFields = newFields;
        }

        private static void FixDuplicateSelectionFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            if (defView.SelectionView == null || defView.SelectionView.SelectionFields == null) return;

            List<SelectionField> newFields = new List<SelectionField>();
            foreach (var selectionField in defView.SelectionView.SelectionFields)
            {
                // Selection fields are compared by FId alone, unlike the other lists. Two
                // selection fields with the same FId from different tables still count as
                // duplicates.
                if (newFields.All(f => f.FId != selectionField.FId))
                {
                    newFields.Add(selectionField);
                }
                else
                {
                    //There exists already a catalog field!
                    problems.Add(new DefProblem
                    {
                        FieldKenn = selectionField.FId,
                        FileLabel = defView.Name,
                        ProblemType = DefProblem.DefProblemType.Info,
                        Section = DefProblem.ProblemSections.Selection,
                        TableNo = defView.TableNo,
                        ViewWorld = viewWorldId,
                        Message = LangHelper.T("9555#Doppeltes Feld entfernt")
                    });
                }
            }
            defView.SelectionView.SelectionFields = newFields;
        }

        /// <summary>
        /// Warns, without trimming, when a view list is longer than its limit. It runs after
        /// FixDuplicateViewFields, so removed duplicates are not counted.
        /// </summary>
        private static void WarnSuperfluousViewFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            WarnSuperfluousCatalogFields(defView, problems, viewWorldId);
            WarnSuperfluousOverviewFields(defView, problems, viewWorldId);
            WarnSuperfluousSearchFields(defView, problems, viewWorldId);
        }

        private static void WarnSuperfluousCatalogFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            // The test is strictly greater: exactly MaxCatalogFields (10) fields do not warn,
            // while 11 do.
            if (defView.CatalogView != null && defView.CatalogView.CatalogFields != null && defView.CatalogView.CatalogFields.Count > MaxCatalogFields)
            {
                problems.Add(new DefProblem
                {
                    FileLabel = defView.Name,
                    ProblemType = DefProblem.DefProblemType.Warning,
                    Section = DefProblem.ProblemSections.CatalogView,
                    TableNo = defView.TableNo,
                    ViewWorld = viewWorldId,
                    Message = LangHelper.T("9554#Zu viele Felder können ernsthafte Leistungseinbußen zur Laufzeit nach sich ziehen ({0} definiert, max {1} sind empfohlen)", defView.CatalogView.CatalogFields.Count, MaxCatalogFields)
                });

            }
        }

        private static void WarnSuperfluousOverviewFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            // The overview list may hold up to MaxNavigatorFields (20) before it warns.
            if (defView.OverviewView != null && defView.OverviewView.OverviewFields != null && defView.OverviewView.OverviewFields.Count > MaxNavigatorFields)
            {
                problems.Add(new DefProblem
                {
                    FileLabel = defView.Name,
                    ProblemType = DefProblem.DefProblemType.Warning,
                    Section = DefProblem.ProblemSections.Navigator,
                    TableNo = defView.TableNo,
                    ViewWorld = viewWorldId,
                    Message = LangHelper.T("9554#Zu viele Felder können ernsthafte Leistungseinbußen zur Laufzeit nach sich ziehen ({0} definiert, max {1} sind empfohlen)", defView.OverviewView.OverviewFields.Count, MaxNavigatorFields)
                });

            }
        }

        private static void WarnSuperfluousSearchFields(DefView defView, DefProblemList problems, string viewWorldId)
        {
            // The search list uses MaxSearchFields (10) with the same strict comparison.
            if (defView.SearchView != null && defView.SearchView.SearchFields != null && defView.SearchView.SearchFields.Count > MaxSearchFields)
            {
                problems.Add(new DefProblem
                {
                    FileLabel = defView.Name,
                    ProblemType = DefProblem.DefProblemType.Warning,
                    Section = DefProblem.ProblemSections.SearchView,
                    TableNo = defView.TableNo,
                    ViewWorld = viewWorldId,
                    Message = LangHelper.T("9554#Zu viele Felder können ernsthafte Leistungseinbußen zur Laufzeit nach sich ziehen ({0} definiert, max {1} sind empfohlen)", defView.SearchView.SearchFields.Count, MaxSearchFields)
                });
            }
        }

        /// <summary>
        /// Applies only to views of object/catalog definitions. It makes sure a CadView with a
        /// Standard range exists, gives each range a default grid and two default fields when they
        /// are missing, then removes Binary and Image fields and reports that as Info.
        /// </summary>
        private static void FixCadView(DefView defView, DefProblemList problems)
        {
            if (!(defView.DefDb is DefDbObjCatBase))
            {
                return;
            }

            // A CadView is created for every object/catalog view that has none.
            // FixEmptyCollections later drops it again if no range has content.
            if (defView.CadView == null)
            {
                defView.CadView = new CadView();
            }

            if (defView.CadView.Ranges == null)
            {
                defView.CadView.Ranges = new List<CadViewRange>();
            }

            //Die Standard-CadView (TableNo) braucht immer eine Title-Range.
            if (defView.CadView.Ranges.All(r => r.Name != null && r.Name.De?.ToLower() != "standard"))
            {
                // Reached when no range has a non-null Name whose De text is "standard" in any
                // letter case, which includes an empty list. A range with a null Name blocks this
                // add, because the loop below names that range Standard.
                defView.CadView.Ranges.Add(new CadViewRange {Name = new MultiLangString {De = "Standard"}});
            }

            foreach (var cadRange in defView.CadView.Ranges)
            {
                // Every unnamed range becomes Standard, so several unnamed ranges all end up with
                // the same name.
                if (null == cadRange.Name)
                {
                    cadRange.Name = new MultiLangString { De = "Standard" };
                }

                if (cadRange.ColumnDefinitions == null)
                {
                    // The default grid uses column definitions built from 50 and 100 and two row
                    // definitions built from 15. It matches the two default fields, which place
                    // labels in column 0 and values in column 1.
                    cadRange.ColumnDefinitions = new List<ColumnDefinition>
                    {
                        new ColumnDefinition(50), new ColumnDefinition(100)
                    };
                }

                if (cadRange.RowDefinitions == null)
                {
                    cadRange.RowDefinitions = new List<RowDefinition>
                    {
                        new RowDefinition(15), new RowDefinition(15)
                    };
                }

                if (cadRange.CadFields == null)
                {
                    // The default fields come from FieldsFId for ObjCatId and ObjCatDescr: row 0
                    // holds the first and row 1 the second.
                    cadRange.CadFields = new List<CadField>
                    {
                        new CadField(defView.DefDb.FieldsFId((int)FKenns.ObjCatId)){LabelColumn = 0, LabelRow = 0, ValueColumn = 1, ValueRow = 0 },
                        new CadField(defView.DefDb.FieldsFId((int)FKenns.ObjCatDescr)){LabelColumn = 0, LabelRow = 1, ValueColumn = 1, ValueRow = 1 }
                    };
                }

                var beforeCount = cadRange.CadFields.Count;
                // Fields without a resolved DbField are kept. Only fields known to be Binary or
                // Image are removed.
                cadRange.CadFields = cadRange.CadFields.Where(f => f.DbField == null || 
                    ((f.DbField.FieldType != FieldType.Binary) && (f.DbField.FieldType != FieldType.Image))).ToList();

                // The count comparison decides whether any field was removed, and one Info problem
                // is added per range that lost fields.
                if (cadRange.CadFields.Count != beforeCount)
                {
                    problems.Add(new DefProblem {
                        Message = "Felder vom Typ " + FieldType.Binary + " oder " + FieldType.Image + " wurden aus der CAD-Ansicht " + cadRange.Name + " entfernt",
                        ProblemType = DefProblem.DefProblemType.Info,
                        TableNo = defView.TableNo
                    });
                }
            }
        }

        /// <summary>
        /// Removes Binary and Image fields from the catalog list with one Info problem. It then
        /// renumbers the positive SortIndex values as 1, 2, 3 and so on, keeping their order, and
        /// leaves entries with 0 or less untouched. For example, indexes 5, 0, 2 become 2, 0, 1.
        /// </summary>
        private static void FixCatalogView(DefView defView, DefProblemList problems)
        {
           if (defView.CatalogView == null || defView.CatalogView.CatalogFields == null) return;

            var beforeCount = defView.CatalogView.CatalogFields.Count;
            defView.CatalogView.CatalogFields = defView.CatalogView.CatalogFields.Where(f => f.DbField == null || 
                ((f.DbField.FieldType != FieldType.Binary) && (f.DbField.FieldType != FieldType.Image))).ToList();

            if (defView.CatalogView.CatalogFields.Count != beforeCount)
            {
                problems.Add(new DefProblem
                {
                    Message = "Felder vom Typ " + FieldType.Binary + " oder " + FieldType.Image + " wurden aus der Katalogansicht entfernt",
                    ProblemType = DefProblem.DefProblemType.Info,
                    TableNo = defView.TableNo
                });
            }

            // OrderBy buffers and sorts all matches before yielding the first one, so rewriting
            // SortIndex inside the loop does not disturb the order. Equal indexes keep their list
            // order.
            var displayFields = defView.CatalogView.CatalogFields.Where(f => f.SortIndex > 0).OrderBy(f => f.SortIndex);

            int i = 1;
            foreach (var displayField in displayFields)
            {
                // Equal or widely spaced indexes are made consecutive. For example, 3, 3, 9 become
                // 1, 2, 3.
                displayField.SortIndex = i++;
            }
        }

        private static void FixOverviewView(DefView defView, DefProblemList problems)
        {
        }

        /// <summary>
        /// Applies the catalog view's Binary and Image filter to search fields, without
        /// renumbering.
        /// </summary>
        private static void FixSearchView(DefView defView, DefProblemList problems)
        {
            if (defView.SearchView == null || defView.SearchView.SearchFields == null) return;

            var beforeCount = defView.SearchView.SearchFields.Count;
            defView.SearchView.SearchFields = defView.SearchView.SearchFields.Where(f => f.DbField == null ||
                ((f.DbField.FieldType != FieldType.Binary) && (f.DbField.FieldType != FieldType.Image))).ToList();

            if (defView.SearchView.SearchFields.Count != beforeCount)
            {
                problems.Add(new DefProblem
                {
                    Message = "Felder vom Typ " + FieldType.Binary + " oder " + FieldType.Image + " wurden aus der Suchansicht entfernt",
                    ProblemType = DefProblem.DefProblemType.Info,
                    TableNo = defView.TableNo
                });
            }
        }

        /// <summary>
        /// Every field of the UTrans table view must also appear on one of the view's base lists
        /// (card, catalog, search, overview or selection). Each field that does not is reported as
        /// an error.
        /// </summary>
        private static void FixUTransView(string viewWorldId, DefView defView, DefProblemList problems)
        {
            if (defView.UtransTableView == null || defView.UtransTableView.UtransTableFields == null) return;

            defView.UtransTableView.UtransTableFields.ForEach(
                utransField =>
                {
                    if (!ExistsInOtherViews(viewWorldId, defView, utransField, problems))
                    {
                        problems.Add(
                            new DefProblem
                            {
                                Message =
                                    LangHelper.T("9552#Felder auf UTrans-Ansicht müssen auch auf einer der Basis-Ansichten vorhanden sein"),
                                ProblemType = DefProblem.DefProblemType.Error,
                                TableNo = defView.TableNo,
                                ViewWorld = viewWorldId,
                                FieldKenn = utransField.FId,
                                Section = DefProblem.ProblemSections.UTransView
                            });
                    }
                });
        }

        /// <summary>
        /// Existiert ein Feld in einer anderen Ansicht?
        /// </summary>
        private static bool ExistsInOtherViews(string viewWorldId, DefView defView, FieldAdapter checkedField, DefProblemList problems)
        {
            // Set from inside the callbacks, and each later list is searched only while no match
            // has been found. A match needs the same FId and either the same TableNo or -1 on one
            // side, which works as a wildcard. For example, a checked field (10, -1) matches a
            // card field (10, 300). The helpers used here may report unresolved fields again, but
            // IsExcepted skips problems that are already listed.
            bool existsInOtherViews = false;

            CardFieldHelper(
                viewWorldId,
                defView,
                problems,
                (defView1, cardRange, rangeIndex, dbField, cardField, fieldIndex) =>
                {
                    if (cardField?.FId == checkedField.FId)
                    {
                        if (cardField.TableNo == checkedField.TableNo
                            || cardField.TableNo == -1
                            || checkedField.TableNo == -1)
                        {
                            existsInOtherViews = true;
                        }
                    }

                    // Returning true keeps the helper going. The flag, not the return value,
                    // carries the result.
                    return true;
                });

            if (!existsInOtherViews)
            {
                CatalogFieldHelper(viewWorldId, defView, problems,
                    (defView1, dbField, catalogField, fieldIndex) =>
                    {
                        if (catalogField?.FId == checkedField.FId)
                        {
                            if (catalogField.TableNo == checkedField.TableNo
                                || catalogField.TableNo == -1
                                || checkedField.TableNo == -1)
                            {
                                existsInOtherViews = true;
                            }
                        }

                        return true;
                    });
            }

            if (!existsInOtherViews)
            {
                SearchFieldHelper(viewWorldId, defView, problems,
                    (defView1, dbField, searchField, fieldIndex) =>
                    {
                        if (searchField?.FId == checkedField.FId)
                        {
                            if (searchField.TableNo == checkedField.TableNo
                                || searchField.TableNo == -1
                                || checkedField.TableNo == -1)
                            {
                                existsInOtherViews = true;
                            }
                        }

                        return true;
                    });
            }
            
            if (!existsInOtherViews)
            {
                OverviewFieldHelper(viewWorldId, defView, problems,
                    (defView1, dbField, overviewField, fieldIndex) =>
                    {
                        if (overviewField?.FId == checkedField.FId)
                        {
                            if (overviewField.TableNo == checkedField.TableNo
                                || overviewField.TableNo == -1
                                || checkedField.TableNo == -1)
                            {
                                existsInOtherViews = true;
                            }
                        }

                        return true;
                    });
            }

            if (!existsInOtherViews)
            {
                SelectionFieldHelper(viewWorldId, defView, problems,
                    (defView1, dbField, selectionField, fieldIndex) =>
                    {
                        if (selectionField?.FId == checkedField.FId)
                        {
                            if (selectionField.TableNo == checkedField.TableNo
                                || selectionField.TableNo == -1
                                || checkedField.TableNo == -1)
                            {
                                existsInOtherViews = true;
                            }
                        }
                        return true;
                    });
            }

            return existsInOtherViews;
        }

        /// <summary>
        /// Applies the FixUTransView rule to the mobile UTrans fields and reports under its own
        /// section.
        /// </summary>
        private static void FixUTransMobileView(string viewWorldId, DefView defView, DefProblemList problems)
        {
            if (defView.MobileUtransTableView == null || defView.MobileUtransTableView.MobileUtransFields == null) return;

            defView.MobileUtransTableView.MobileUtransFields.ForEach(
                utransMobileField =>
                {
                    if (!ExistsInOtherViews(viewWorldId, defView, utransMobileField, problems))
                    {
                        problems.Add(
                            new DefProblem
                            {
                                Message =
                                    LangHelper.T("9553#Felder auf UTrans/Mobile-Ansicht müssen auch auf einer der Basis-Ansichten vorhanden sein"),
                                ProblemType = DefProblem.DefProblemType.Error,
                                TableNo = defView.TableNo,
                                ViewWorld = viewWorldId,
                                FieldKenn = utransMobileField.FId,
                                Section = DefProblem.ProblemSections.UTransMobileView
                            });
                    }
                });
        }

        /// <summary>
        /// Applies only to object/catalog views that already have an ErbView; none is created.
        /// Every range that ends up empty is filled with whichever of ObjCatId, ObjCatDescr,
        /// TransId and TransDescr the DefDb has. Then every pair of ranges with equal names is
        /// reported.
        /// </summary>
        private static void FixErbView(DefView defView, DefProblemList problems)
        {
            if (defView.DefDb is DefDbObjCatBase)
            {
                if (defView.ErbView == null) return;

                if (defView.ErbView.Ranges == null)
                    defView.ErbView.Ranges = new List<ErbRange>();

                // An empty range list gets one unnamed range, which the loop below fills with
                // default fields.
                if (defView.ErbView.Ranges.Count == 0)
                {
                    defView.ErbView.Ranges.Add(new ErbRange());
                }

                foreach (var erbRange in defView.ErbView.Ranges)
                {
                    if (erbRange.Fields == null)
                    {
                        erbRange.Fields = new List<ErbField>();
                    }

                    // Only an empty range gets defaults. A range with at least one field is left
                    // as it is.
                    if (erbRange.Fields.Count == 0)
                    {
                        var erbField = defView.DefDb.FieldsFId((int)FKenns.ObjCatId);
                        if (erbField != null)
                        {
                            erbRange.Fields.Add(new ErbField(erbField));
                        }

                        erbField = defView.DefDb.FieldsFId((int)FKenns.ObjCatDescr);
                        if (erbField != null)
                        {
                            erbRange.Fields.Add(new ErbField(erbField));
                        }

                        erbField = defView.DefDb.FieldsFId((int)FKenns.TransId);
                        if (erbField != null)
                        {
                            erbRange.Fields.Add(new ErbField(erbField));
                        }

                        erbField = defView.DefDb.FieldsFId((int)FKenns.TransDescr);
                        if (erbField != null)
                        {
                            erbRange.Fields.Add(new ErbField(erbField));
                        }
                    }
                }

                // Compares every pair of ranges, ignoring case with an ordinal comparison. Two
                // null names compare as equal, so several unnamed ranges are reported. For names
                // A, a, A the pairs (0,1), (0,2) and (1,2) give three errors.
                for (var i = 0; i < defView.ErbView.Ranges.Count - 1; i++)
                {
                    for (var j = i + 1; j < defView.ErbView.Ranges.Count; j++)
                    {
                        if (string.Compare(defView.ErbView.Ranges[i].Name, defView.ErbView.Ranges[j].Name, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            problems.Add(new DefProblem
                            {
                                TableNo = defView.TableNo,
                                FileLabel = defView.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message = $"Doppelter eindeutiger Name {defView.ErbView.Ranges[j].Name ?? "<unbenannt>"} im Bereich der CustomPage Ranges",
                                Section = DefProblem.ProblemSections.ErbView
                            });
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Clears IsSearchable on every card field the helper resolves. It covers tabs without a
        /// movement and ranges without a UTrans, and card fields that cannot be resolved are not
        /// touched.
        /// </summary>
        private static void FixIsSearchable(DefView defView, DefProblemList problems, string viewWorldId)
        {
            CardFieldHelper(
                viewWorldId,
                defView,
                problems,
                (view, range, rangeindex, dbfield, cardfield, fieldindex) =>
                    {
                        cardfield.IsSearchable = false;
                        return true;
                    });         
        }

        /// <summary>
        /// An overview or catalog width of 0 becomes 100, and any other width stays. Only fields of
        /// the view's own table (TableNo 0 or the DefDb's number) are visited.
        /// </summary>
        private static void FixWidths(DefView defView, DefProblemList problems, string viewWorldId)
        {
            OverviewFieldHelper(
                viewWorldId,
                defView,
                problems,
                (v, f, o, i) =>
                {
                    // The callback always returns true, so every field is visited.
                    if (o.Width == 0)
                    {
                        o.Width = 100;
                    }
                    return true;
                });

            CatalogFieldHelper(
                viewWorldId,
                defView,
                problems,
                (v, f, o, i) =>
                {
                    if (o.Width == 0)
                    {
                        o.Width = 100;
                    }
                    return true;
                });
        }

        /// <summary>
        /// For each UTransChild of a movement, the referenced UTrans definition must name this
        /// movement as its OTrans. Children whose table is missing or is not a UTrans are skipped.
        /// </summary>
        private static void FixUtransesInTranses(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            if (!(defDb is DefDbTransBase))
            {
                return;
            }

            if ((defDb as DefDbTransBase).UTranses == null)
            {
                return;
            }

            foreach (var utransChild in (defDb as DefDbTransBase).UTranses)
            {
                if (allDefDbs.ContainsKey(utransChild.TableNo))
                {
                    DefDbUTransBase utr = allDefDbs[utransChild.TableNo] as DefDbUTransBase;
                    if (utr != null)
                    {
                        // For example, movement 400 listing UTrans 401 requires 401's OTrans to be
                        // 400. OTrans 0 or any other number gives an error.
                        if (utr.OTrans == 0 || utr.OTrans != defDb.TableNo)
                        {
                            var message = LangHelper.T("9977#Die OTrans der UTrans {0} stimmt nicht mit der Bewegungs-Tabelle {1} überein",
                                utransChild.TableNo, defDb.TableNo);
                            if (problems == null)
                            {
                                throw new IndexOutOfRangeException("DefDb: " + message);
                            }

                            problems.Add(
                                new DefProblem
                                {
                                    TableNo = defDb.TableNo,
                                    FileLabel = defDb.Name,
                                    ProblemType = DefProblem.DefProblemType.Error,
                                    Message = message,
                                    Section = DefProblem.ProblemSections.DefDb
                                });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A movement that is the Child of some UTrans must not have UTranses of its own. One
        /// problem is reported, however many UTranses refer to it or it owns.
        /// </summary>
        private static void FixUtransesWithUTranses(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            if (!(defDb is DefDbTransBase))
            {
                return;
            }

            // Returns when no UTrans lists this movement as its Child.
            if (allDefDbs.Where(d => d.Value is DefDbUTransBase).All(d => ((DefDbUTransBase) d.Value).Child != defDb.TableNo))
            {
                return;
            }

            if (((DefDbTransBase)defDb).UTranses == null || ((DefDbTransBase)defDb).UTranses.Length == 0)
            {
                return;
            }

            // The key of the first UTrans that names this movement as Child. The check above
            // guarantees that such a UTrans exists.
            var otransno = allDefDbs.Where(d => d.Value is DefDbUTransBase).FirstOrDefault(d => ((DefDbUTransBase)d.Value).Child == defDb.TableNo).Key;
            // The first of the movement's own UTranses stands as the example in the message. The
            // Length check above guarantees that it exists.
            var utransno = ((DefDbTransBase)defDb).UTranses[0].TableNo;

            var message = LangHelper.T("9976#Die Bewegung wird als UTrans verwendet (u.a. von {0}) und hat selbst UTrans (u.a. {1})", otransno, utransno);
            if (problems == null)
            {
                throw new IndexOutOfRangeException("DefDb: " + message);
            }

            problems.Add(
                new DefProblem
                {
                    TableNo = defDb.TableNo,
                    FileLabel = defDb.Name,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = message,
                    Section = DefProblem.ProblemSections.DefDb
                });
        }
        
        /// <summary>
        /// Reports a card view that has neither tabs nor top-level ranges, then every card range
        /// without an Identifier. Tab ranges are numbered from 1 across all tabs together, and
        /// top-level ranges start again at 1, so a tab range and a top-level range can carry the
        /// same number in messages.
        /// </summary>
        private static void FixRanges(DefView defView, DefProblemList problems, string viewWorldId)
        {
            if (defView.CardView == null)
            {
                return;
            }

            // A card view counts as empty only when both lists are null or empty. The range checks
            // below still run afterwards.
            if (defView.CardView.CardTabs == null || defView.CardView.CardTabs.Count == 0)
            {
                if (defView.CardView.CardRanges == null || defView.CardView.CardRanges.Count == 0)
                {
                    var message = LangHelper.T("3515#Es gibt für diese Ansicht weder Tabs noch Ranges");
                    if (problems == null)
                    {
                        throw new IndexOutOfRangeException("DefView: " + message);
                    }

                    problems.Add(
                        new DefProblem
                        {
                            TableNo = defView.TableNo,
                            FileLabel = defView.Name,
                            ProblemType = DefProblem.DefProblemType.Error,
                            Message = message,
                            Section = DefProblem.ProblemSections.CardView,
                            ViewWorld = viewWorldId
                        });
                }
            }

            int rangeIdx = 1; //  Apparently, RangeIds should start with 1

            if (defView.CardView.CardTabs != null)
            {
                foreach (var cardTab in defView.CardView.CardTabs)
                {
                    if (cardTab.CardRanges == null) continue;

                    foreach (var tabRange in cardTab.CardRanges)
                    {
                        if (string.IsNullOrEmpty(tabRange.Identifier))
                        {
                            AddErrorNoRangeId(defView, problems, rangeIdx, tabRange, viewWorldId);
                        }

                        // Incremented for every range, with or without an Identifier, so the
                        // number shows the range's position.
                        rangeIdx++;
                    }
                }
            }

            if (defView.CardView.CardRanges == null) return;

            // Restarts for the top-level ranges, which follow the tab ranges in the same call.
            rangeIdx = 1;
            foreach (var range in defView.CardView.CardRanges)
            {
                if (string.IsNullOrEmpty(range.Identifier))
                {
                    AddErrorNoRangeId(defView, problems, rangeIdx, range, viewWorldId);
                }

                rangeIdx++;
            }
        }

        /// <summary>
        /// Reports one range without an Identifier, or throws when there is no list. RangeId and
        /// ObjectLabel point to the range.
        /// </summary>
        private static void AddErrorNoRangeId(DefView defView, DefProblemList problems, int rangeIdx, CardRange range, string viewWorldId)
        {
            // The invariant culture keeps the number's format the same whatever the current
            // culture is.
            var message = LangHelper.T("3177#Keine KartenbereichID für Kartenbereich {0} gesetzt.", rangeIdx.ToString(CultureInfo.InvariantCulture));
            if (problems == null)
            {
                throw new IndexOutOfRangeException("DefView: " + message);
            }

            problems.Add(new DefProblem
            {
                TableNo = defView.TableNo,
                FileLabel = defView.Name,
                ProblemType = DefProblem.DefProblemType.Error,
                Message = message,
                Section = DefProblem.ProblemSections.CardView,
                ObjectLabel = range.Name,
                RangeId = rangeIdx,
                ViewWorld = viewWorldId
            });
        }

        /// <summary>
        /// Checks the movements a view shows against its DefDb. For an object/catalog DefDb, every
        /// card-tab movement and every selection or overview movement must be a TransChild. For a
        /// movement DefDb, every UTrans of a top-level card range and every selection or overview
        /// UTrans must be a UTransChild.
        /// </summary>
        private static void FixTransesInObjCat(DefView defView, DefProblemList problems, Dictionary<int, DefDb> allDefDbs, string viewWorldId)
        {
            var defDbObjCatBase = allDefDbs.ContainsKey(defView.TableNo) ? allDefDbs[defView.TableNo] as DefDbObjCatBase : null;
          
            if (defDbObjCatBase == null)
            {
                // Looked up by the view's own table number, not through defView.DefDb. A view
                // linked through MirrorTrans in FixCommonProblems therefore has no entry here and
                // is skipped.
                var defDbTransBase = allDefDbs.ContainsKey(defView.TableNo) ? allDefDbs[defView.TableNo] as DefDbTransBase : null;
                if (defDbTransBase == null)
                {
                    return; //not in defview
                }

                //DefView of DefDbTrans has trans entry!
                if (defView.CardView?.CardRanges != null)
                {
                    foreach (var uTrans in defView.CardView.CardRanges)
                    {
                        // Ranges with UTransTableNo 0 belong to the movement itself and need no
                        // entry.
                        if (uTrans.UTransTableNo == 0) continue;

                        if (defDbTransBase.UTranses == null || defDbTransBase.UTranses.All(ut => ut.TableNo != uTrans.UTransTableNo))
                        {
                            //UTrans zeigt, aber in DefDbTrans nicht eingetragen!

                            var message = $"Die CardView der Bewegung {defView.TableNo} enthält die UTrans {uTrans.UTransTableNo} die in der DefDb-Bewegung nicht eingetragen ist";
                            if (problems == null)
                            {
                                throw new IndexOutOfRangeException("DefView: " + message);
                            }

                            problems.Add(new DefProblem
                            {
                                TableNo = defView.TableNo,
                                FileLabel = defDbTransBase.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message = message,
                                Section = DefProblem.ProblemSections.CardView,
                                ObjectLabel = uTrans.Name,
                                ViewWorld = viewWorldId
                            });
                        }
                    }
                }
                // Selection UTranses have no zero case; each entry must be listed on the movement.
                if (defView.SelectionView?.UTranses != null)
                {
                    foreach (var uTrans in defView.SelectionView.UTranses)
                    {
                        if (defDbTransBase.UTranses == null || defDbTransBase.UTranses.All(ut => ut.TableNo != uTrans.TableNo))
                        {
                            //UTrans zeigt, aber in DefDbTrans nicht eingetragen!

                            var message = $"Die SelectionView der Bewegung {defView.TableNo} enthält die UTrans {uTrans.TableNo} die in der DefDb-Bewegung nicht eingetragen ist";
                            if (problems == null)
                            {
                                throw new IndexOutOfRangeException("DefView: " + message);
                            }

                            problems.Add(new DefProblem
                            {
                                TableNo = defView.TableNo,
                                FileLabel = defDbTransBase.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message = message,
                                Section = DefProblem.ProblemSections.Selection,
                                ObjectLabel = uTrans.Name,
                                ViewWorld = viewWorldId
                            });
                        }
                    }
                }
                if (defView.OverviewView?.UTranses != null)
                {
                    foreach (var uTrans in defView.OverviewView.UTranses)
                    {
                        if (defDbTransBase.UTranses == null || defDbTransBase.UTranses.All(ut => ut.TableNo != uTrans.TableNo))
                        {
                            //UTrans zeigt, aber in DefDbTrans nicht eingetragen!

                            var message = $"Die OverviewView der Bewegung {defView.TableNo} enthält die UTrans {uTrans.TableNo} die in der DefDb-Bewegung nicht eingetragen ist";
                            if (problems == null)
                            {
                                throw new IndexOutOfRangeException("DefView: " + message);
                            }

                            problems.Add(new DefProblem
                            {
                                TableNo = defView.TableNo,
                                FileLabel = defDbTransBase.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message = message,
                                Section = DefProblem.ProblemSections.Navigator,
                                ObjectLabel = uTrans.Name,
                                ViewWorld = viewWorldId
                            });
                        }
                    }
                }
            }
            else
            {
                if (defView.CardView?.CardTabs != null)
                {
                    foreach (var trans in defView.CardView.CardTabs)
                    {
                        // Tabs with TransTableNo 0 show the object itself and need no TransChild.
                        if (trans.TransTableNo == 0) continue;

                        if (defDbObjCatBase.Transes == null || defDbObjCatBase.Transes.All(t => t.TableNo != trans.TransTableNo))
                        {
                            //Trans zeigt, aber in DefDbOC nicht eingetragen!

                            var message = $"Die CardView des ObjCat {defView.TableNo} enthält die Bewegung {trans.TransTableNo} die in der DefDb-ObjCat nicht eingetragen ist";
                            if (problems == null)
                            {
                                throw new IndexOutOfRangeException("DefView: " + message);
                            }

                            problems.Add(new DefProblem
                            {
                                TableNo = defView.TableNo,
                                FileLabel = defDbObjCatBase.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message = message,
                                Section = DefProblem.ProblemSections.CardView,
                                ObjectLabel = trans.Name,
                                ViewWorld = viewWorldId
                            });
                        }
                    }
                }
                // Selection and overview movements are checked the same way, each reported under
                // its own section.
                if (defView.SelectionView?.Transes != null)
                {
                    foreach (var trans in defView.SelectionView.Transes)
                    {
                        if (defDbObjCatBase.Transes == null || defDbObjCatBase.Transes.All(t => t.TableNo != trans.TableNo))
                        {
                            //Trans zeigt, aber in DefDbOC nicht eingetragen!

                            var message = $"Die SelectionView des ObjCat {defView.TableNo} enthält die Bewegung {trans.TableNo} die in der DefDb-ObjCat nicht eingetragen ist";
                            if (problems == null)
                            {
                                throw new IndexOutOfRangeException("DefView: " + message);
                            }

                            problems.Add(new DefProblem
                            {
                                TableNo = defView.TableNo,
                                FileLabel = defDbObjCatBase.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message = message,
                                Section = DefProblem.ProblemSections.Selection,
                                ViewWorld = viewWorldId
                            });
                        }
                    }
                }
                if (defView.OverviewView?.Transes != null)
                {
                    foreach (var trans in defView.OverviewView.Transes)
                    {
                        if (defDbObjCatBase.Transes == null || defDbObjCatBase.Transes.All(t => t.TableNo != trans.TableNo))
                        {
                            //Trans zeigt, aber in DefDbOC nicht eingetragen!

                            var message = $"Die OverviewView des ObjCat {defView.TableNo} enthält die Bewegung {trans.TableNo} die in der DefDb-ObjCat nicht eingetragen ist";
                            if (problems == null)
                            {
                                throw new IndexOutOfRangeException("DefView: " + message);
                            }

                            problems.Add(new DefProblem
                            {
                                TableNo = defView.TableNo,
                                ViewWorld = viewWorldId,
                                FileLabel = defDbObjCatBase.Name,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message = message,
                                Section = DefProblem.ProblemSections.Navigator
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to the definition's own AssertTable, which gets the problem list and the full
        /// table map.
        /// </summary>
        private static void AssertTables(DefDb defDb, DefProblemList problems, Dictionary<int, DefDb> allDefDbs)
        {
            defDb.AssertTable(problems, allDefDbs);
        }

        /// <summary>
        /// Runs two checks over Fields. The first finds a field whose FId is also used by an
        /// internal field. The second finds an FId used by more than one field.
        /// </summary>
        private static void FixDuplicateDbFields(DefDb defDb, DefProblemList problems)
        {
            foreach (var dbField in defDb.Fields)
            {
                var field = dbField;
                // All is true when no internal field shares the FId, and then the field is fine.
                if (defDb.InternalFields.All(f => f.FId != field.FId))
                {
                    continue;
                }

                if (problems == null)
                {
                    throw new Exception("DefDb: Internes Feld als externes definiert");
                }

                problems.Add(new DefProblem
                {
                    TableNo = defDb.TableNo,
                    FileLabel = defDb.Name,
                    FieldKenn = dbField.FId,
                    ObjectLabel = dbField.Name,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = "Internes Feld als externes definiert",
                    Section = DefProblem.ProblemSections.DefDb
                });
            }

            foreach (var dbField in defDb.Fields)
            {
                var field = dbField;
                // Every copy is reported, so an FId used three times gives three problems, one for
                // each field.
                if (defDb.Fields.Count(f => f.FId == field.FId) <= 1)
                {
                    continue;
                }

                if (problems == null)
                {
                    throw new Exception("DefDb: Feldkennung mehrfach vergeben");
                }

                problems.Add(new DefProblem
                {
                    TableNo = defDb.TableNo,
                    FileLabel = defDb.Name,
                    FieldKenn = dbField.FId,
                    ObjectLabel = dbField.Name,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = "Feldkennung mehrfach vergeben",
                    Section = DefProblem.ProblemSections.DefDb
                });
            }
        }

        /// <summary>
        /// Every field of a definition that is not UTrans needs a column name, and names must be
        /// unique regardless of letter case. cols maps the lower-cased name to the first field that
        /// used it. For example, FCode followed later by fcode reports the second field.
        /// </summary>
        private static void FixDuplicateDbCols(DefDb defDb, DefProblemList problems)
        {
            if (defDb is DefDbUTransBase)
            {
                return;
            }

            Dictionary<string, Field> cols = new Dictionary<string, Field>();

            foreach (var field in defDb.Fields)
            {
                // A missing column name is reported, and the field is not entered in cols.
                if (field.ColumnName == null)
                {
                    var message = $"Feld {field.FId} besitzt keinen Spaltennamen";

                    if (problems == null)
                    {
                        throw new IndexOutOfRangeException("DefDb: " + message);
                    }

                    problems.Add(new DefProblem
                    {
                        TableNo = defDb.TableNo,
                        FileLabel = defDb.Name,
                        FieldKenn = field.FId,
                        ObjectLabel = field.Name,
                        ProblemType = DefProblem.DefProblemType.Error,
                        Message = message,
                        Section = DefProblem.ProblemSections.DefDb
                    });
                    continue;
                }

                // ToLower without arguments uses the current culture. Both the lookup and the Add
                // below use the same form.
                if (cols.ContainsKey(field.ColumnName.ToLower()))
                {
                    var message = $"Spalte {field.ColumnName} (FId {field.FId}) bereits für Feld FId {cols[field.ColumnName.ToLower()]} verwendet";

                    if (problems == null)
                    {
                        throw new IndexOutOfRangeException("DefDb: " + message);
                    }

                    problems.Add(new DefProblem
                    {
                        TableNo = defDb.TableNo,
                        FileLabel = defDb.Name,
                        FieldKenn = field.FId,
                        ObjectLabel = field.Name,
                        ProblemType = DefProblem.DefProblemType.Error,
                        Message = message,
                        Section = DefProblem.ProblemSections.DefDb
                    });
                    continue;
                }

                cols.Add(field.ColumnName.ToLower(), field);
            }
        }

        /// <summary>
        /// Viele Mls-Werte sind identisch wie an dem ein oder anderen Ort aufgeschrieben. Diese Duplikate ausräumen!
        /// </summary>
        public static void FixDuplicateMls(DefView defView, DefProblemList problems, string viewWorldId)
        {
            // 1.) CardFields
            CardFieldHelper(
                viewWorldId,
                defView,
                problems,
                (dv, cr, ri, df, cf, fi) =>
                    {
                        // 1.) Name

                        //Wenn identisch ..
                        if (MultiLangString.MlsSame(df.Name, cf.Name))
                        {
                            //.. Feld Mls löschen
                            cf.Name = null;
                        }

                        // 2.) Unit
                        {   //Wenn identisch
                            // Equal units are cleared. Otherwise an empty unit in the view is
                            // cleared only when the DefDb unit is null as well.
                            if (MultiLangString.MlsSame(df.Unit, cf.Unit))
                            {
                                //.. Feld Mls löschen
                                cf.Unit = null;
                            }
                            else
                            {   //Wenn in der Ansicht der Mls eborl ist und in der DB leer ist, Ansicht auf null setzen
                                //09.02.2018 - Diese Anpassung war offensichtlich falsch. Wenn DbField.DisplayUnit leer ist und in der Ansicht "EBORL" steht,
                                // erzwingt der Schritt nun, dass die Anzeige dauerhaft unterdrückt wird (In der Ansicht ist DisplayUnit der Mls)
                                if (MultiLangString.MlsEmpty(cf.Unit) && MultiLangString.MlsNull(df.Unit))
                                {
                                    cf.Unit = null;
                                }
                            }
                        }

                        // 3.) Tooltip
                        {   //Wenn identisch
                            // Tooltips follow the same two rules as units: equal values are
                            // cleared, and an empty view tooltip is cleared when the DefDb tooltip
                            // is null.
                            if (MultiLangString.MlsSame(df.Tooltip, cf.Tooltip))
                            {
                                //.. Feld Mls löschen
                                cf.Tooltip = null;
                            }
                            else
                            {   //Wenn in der Ansicht der Mls leer ist und in der DB leer ist, Ansicht auf null setzen
                                if (MultiLangString.MlsEmpty(cf.Tooltip) && MultiLangString.MlsNull(df.Tooltip))
                                {
                                    cf.Tooltip = null;
                                }
                            }
                        }
                        return true;
                    });

            // A view-level name that repeats the DefDb name is cleared the same way. Each of these
            // checks needs a linked DefDb.
            if (defView.CardView != null 
                && defView.DefDb != null 
                && MultiLangString.MlsSame(defView.DefDb.Name, defView.CardView.Name))
            {
                defView.CardView.Name = null;
            }


            // 2.) SelectionFields
            SelectionFieldHelper(
                viewWorldId,
                defView, 
                problems,
                (dv, df, sf, fi) =>
                    {
                        // 1.) Name
                        {   //Wenn identisch ..
                            if (MultiLangString.MlsSame(df.Name, sf.Name))
                            {
                                //.. Feld Mls löschen
                                sf.Name = null;
                            }
                        }
                        return true;
                    });
            
            if (defView.SelectionView != null && defView.DefDb != null 
                && MultiLangString.MlsSame(defView.DefDb.Name, defView.SelectionView.Name))
            {
                defView.SelectionView.Name = null;
            }

            // 3.) OverviewFields
            OverviewFieldHelper(
                viewWorldId, 
                defView, 
                problems,
                (dv, df, of, fi) =>
                    {
                        // 1.) Name
                        {   //Wenn identisch ..
                            if (MultiLangString.MlsSame(df.Name, of.Name))
                            {
                                //.. Feld Mls löschen
                                of.Name = null;
                            }
                        }
                        return true;
                    });

            if (defView.OverviewView != null && defView.DefDb != null
                && MultiLangString.MlsSame(defView.DefDb.Name, defView.OverviewView.Name))
            {
                defView.OverviewView.Name = null;
            }

            // 4.) CatalogFields
            CatalogFieldHelper(
                viewWorldId, 
                defView, 
                problems,
                (dv, df, cf, fi) =>
                    {
                        // 1.) Name
                        {   //Wenn identisch ..
                            if (MultiLangString.MlsSame(df.Name, cf.Name))
                            {
                                //.. Feld Mls löschen
                                cf.Name = null;
                            }
                        }
                        return true;
                    });

            if (defView.CatalogView != null && defView.DefDb != null
                && MultiLangString.MlsSame(defView.DefDb.Name, defView.CatalogView.Name))
            {
                defView.CatalogView.Name = null;
            }

            // 4.) SearchFields
            SearchFieldHelper(
                viewWorldId,
                defView,
                problems,
                (dv, df, cf, fi) =>
                {
                    // 1.) Name
                    {   //Wenn identisch ..
                        if (MultiLangString.MlsSame(df.Name, cf.Name))
                        {
                            //.. Feld Mls löschen
                            cf.Name = null;
                        }
                    }
                    return true;
                });

            if (defView.SearchView != null && defView.DefDb != null
                && MultiLangString.MlsSame(defView.DefDb.Name, defView.SearchView.Name))
            {
                defView.SearchView.Name = null;
            }

            // 5.) CadFields
            CadFieldHelper(viewWorldId, defView, problems, (dv, cvr, idxR, dbF, cF, idxF) =>
            {
                // CAD callbacks can receive a null Field, so dbF is tested first. The other
                // helpers only pass resolved Fields.
                if (dbF != null && MultiLangString.MlsSame(dbF.Name, cF.Name))
                {
                    cF.Name = null;
                }
                return true;
            });
        }

        /// <summary>
        /// Turns empty arrays and empty tag collections on the DefDb and its TransChild and
        /// UTransChild entries into null, so later steps and the hash see one form for "nothing".
        /// problems is not used.
        /// </summary>
        public static void FixEmptyCollections(DefDb defDb, DefProblemList problems)
        {
            if (defDb.CompoundIndexes != null && defDb.CompoundIndexes.Length == 0)
            {
                defDb.CompoundIndexes = null;
            }

            if (defDb.DrawnFields != null && defDb.DrawnFields.Length == 0)
            {
                defDb.DrawnFields = null;
            }

            if (defDb.Tags != null && defDb.Tags.Count == 0)
            {
                defDb.Tags = null;
            }

            var objCat = defDb as DefDbObjCatBase;
            if (objCat != null && objCat.Transes != null && objCat.Transes.Length == 0)
            {
                objCat.Transes = null;
            }

            // Transes was just set to null if it was empty, so this only walks non-empty lists.
            if (objCat != null && ((DefDbObjCatBase) defDb).Transes != null)
            {
                foreach (var transChild in
                    ((DefDbObjCatBase) defDb).Transes.Where(transChild => transChild.Tags != null && transChild.Tags.Count == 0))
                {
                    transChild.Tags = null;
                }
            }

            var trans = defDb as DefDbTransBase;
            if (trans != null && trans.UTranses != null && trans.UTranses.Length == 0)
            {
                trans.UTranses = null;
            }

            if (trans != null && ((DefDbTransBase) defDb).UTranses != null)
            {
                foreach (var utransChild in
                    ((DefDbTransBase) defDb).UTranses.Where(utransChild => utransChild.Tags != null && utransChild.Tags.Count == 0))
                {
                    utransChild.Tags = null;
                }
            }
        }

        /// <summary>
        /// War mal Bestandteil von FixIdsInData.cs. Aber um unnötige Hin- und Herrechnen der Hashwerte zu vermeiden hier integriert
        /// </summary>
        public static void FixStupidFieldDefinitions(DefDb defDb, DefProblemList problems)
        {
            // UTrans fields lose all storage properties (length, type, column, catalog, DefCat and
            // Hira) and skip every other rule below.
            if (defDb is DefDbUTransBase)
            {
                foreach (var field in defDb.Fields)
                {
                    field.Length = 0;
                    field.FieldType = FieldType.None;
                    field.ColumnName = null;
                    field.Catalog = 0;
                    field.DefCat = null;
                    field.Hira = null;
                }

                return;
            }

            foreach (var field in defDb.Fields)
            {
                // The prefix naming the table and field is used only in thrown exceptions, not in
                // the problems added below.
                var message = $"DefDb {defDb.TableNo} \"{MultiLangString.MlsHelper(defDb.Name)}\": Feld {field.FId}";

                // FIds from SpeedUpColumnOffset up to, but not including, SpeedUpColumnMax are
                // reported. The field itself is not changed.
                if (field.FId >= (int)FKenns.SpeedUpColumnOffset && field.FId < (int)FKenns.SpeedUpColumnMax)
                {
                    var errorMessage = "Feld FId im Nummernbereich der SpeedUpColumns";
                    if (problems == null)
                    {
                        throw new Exception(message + " " + errorMessage);
                    }

                    problems.Add(
                        new DefProblem
                        {
                            TableNo = defDb.TableNo,
                            FileLabel = defDb.Name,
                            Section = DefProblem.ProblemSections.DefDb,
                            FieldKenn = field.FId,
                            ObjectLabel = MultiLangString.MlsHelper(field.Name),
                            Message = errorMessage,
                            ProblemType = DefProblem.DefProblemType.Error
                        });
                }

                // Length is kept only for String fields. A String length above 255 is reported as
                // a warning and set to 0 rather than to 255. For example, 300 becomes 0, while 255
                // stays.
                if (field.FieldType != FieldType.String)
                {
                    field.Length = 0;
                }
                else
                {
                    if (field.Length > 255)
                    {
                        var errorMessage = "Feld vom Typ String länger als 255: Feldlänge wurde gekürzt.";

                        if (problems == null)
                        {
                            throw new Exception(message + " " + errorMessage);
                        }

                        problems.Add(
                            new DefProblem
                            {
                                TableNo = defDb.TableNo,
                                FileLabel = defDb.Name,
                                Section = DefProblem.ProblemSections.DefDb,
                                FieldKenn = field.FId,
                                ObjectLabel = MultiLangString.MlsHelper(field.Name),
                                Message = errorMessage,
                                ProblemType = DefProblem.DefProblemType.Warning
                            });

                        field.Length = 0;
                    }
                }

                // IsMandatoryCatalog and Hira only have a meaning on catalog fields and are reset
                // everywhere else.
                if (field.FieldType != FieldType.Catalog)
                {
                    field.IsMandatoryCatalog = false;
                    field.Hira = null;
                }

                if (field.FieldType == FieldType.Currency || field.FieldType == FieldType.Decimal)
                {
                    // Only the explicit value "false" is kept for Currency and Decimal. Any other
                    // value, including "true", becomes null, and all other types always get null.
                    field.FillDecimalDigits = (field.FillDecimalDigits == "false" ? "false" : null);
                }
                else
                {
                    field.FillDecimalDigits = null;
                }

                if ((field.FieldType == FieldType.Currency || field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Number || field.FieldType == FieldType.SmallNumber))
                {
                    decimal i;
                    // Minimum and Maximum apply only to the four numeric types. An empty string
                    // becomes null. Any other value must parse with AllowDecimalPoint in the
                    // invariant culture, so "1.5" passes while "1,5", "-1" and "1e3" are reported.
                    // An invalid value is reported but kept.
                    if (string.IsNullOrEmpty(field.Minimum))
                    {
                        field.Minimum = null;
                    }
                    else if (!Decimal.TryParse(field.Minimum, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out i))
                    {
                        problems.Add(
                            new DefProblem
                            {
                                TableNo = defDb.TableNo,
                                FileLabel = defDb.Name,
                                Section = DefProblem.ProblemSections.DefDb,
                                FieldKenn = field.FId,
                                ObjectLabel = MultiLangString.MlsHelper(field.Name),
                                Message = "Minimum set to invalid decimal",
                                ProblemType = DefProblem.DefProblemType.Error
                            });
                    }

                    if (string.IsNullOrEmpty(field.Maximum))
                    {
                        field.Maximum = null;
                    }
                    else if (!Decimal.TryParse(field.Maximum, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out i))
                    {
                        problems.Add(
                            new DefProblem
                            {
                                TableNo = defDb.TableNo,
                                FileLabel = defDb.Name,
                                Section = DefProblem.ProblemSections.DefDb,
                                FieldKenn = field.FId,
                                ObjectLabel = MultiLangString.MlsHelper(field.Name),
                                Message = "Maximum set to invalid decimal",
                                ProblemType = DefProblem.DefProblemType.Error
                            });
                    }
                }
                else
                {
                    field.Minimum = null;
                    field.Maximum = null;
                }

                // A Hira of only whitespace becomes null. Non-catalog fields already had Hira
                // cleared above.
                if (field.Hira != null && string.IsNullOrWhiteSpace(field.Hira))
                {
                    field.Hira = null;
                }

                if (field.FieldType != FieldType.DefCat)
                {
                    field.DefCat = null;
                }
                else
                {
                    // A DefCat field needs at least one member. Each member's Color must be
                    // readable by ColorWrapper.ParseColor, an empty Pattern becomes null, and tags
                    // with blank ids are dropped.
                    if (field.DefCat == null || field.DefCat.DefCatMembers == null || field.DefCat.DefCatMembers.Length == 0)
                    {
                        string errorMessage = "Feld ist vom Typ 'DefCat', hat aber keine Defkatalog-Einträge";

                        if (problems == null)
                        {
                            throw new Exception(message + " " + errorMessage);
                        }

                        problems.Add(
                            new DefProblem
                            {
                                TableNo = defDb.TableNo,
                                FileLabel = defDb.Name,
                                Section = DefProblem.ProblemSections.DefDb,
                                FieldKenn = field.FId,
                                ObjectLabel = MultiLangString.MlsHelper(field.Name),
                                Message = errorMessage,
                                ProblemType = DefProblem.DefProblemType.Error
                            });
                    }
                    else
                    {
                        foreach (var defCatMember in field.DefCat.DefCatMembers)
                        {
                            // Members without a color are not checked. An unreadable color is
                            // reported and kept.
                            if (!string.IsNullOrEmpty(defCatMember.Color))
                            {
                                var defCatColor = ColorWrapper.ParseColor(defCatMember.Color, false);

                                if (defCatColor == null)
                                {
                                    var errorMessage = $"DefCat-Member {defCatMember.Key} hat unbekannte Farbe {defCatMember.Color}.";

                                    if (problems == null)
                                    {
                                        throw new Exception(message + " " + errorMessage);
                                    }

                                    problems.Add(
                                        new DefProblem
                                        {
                                            TableNo = defDb.TableNo,
                                            FileLabel = defDb.Name,
                                            Section = DefProblem.ProblemSections.DefDb,
                                            FieldKenn = field.FId,
                                            ObjectLabel = MultiLangString.MlsHelper(field.Name),
                                            Message = errorMessage,
                                            ProblemType = DefProblem.DefProblemType.Error
                                        });
                                }
                            }

                            if (string.IsNullOrEmpty(defCatMember.Pattern))
                            {
                                defCatMember.Pattern = null;
                            }

                            if (defCatMember.Tags != null)
                            {
                                if (defCatMember.Tags.Tags != null)
                                {
                                    List<FieldTag> tags = new List<FieldTag>();
                                    // Only tags with a non-blank Id are kept, in their original
                                    // order.
                                    foreach (var fieldTag in defCatMember.Tags.Tags.Where(fieldTag => !string.IsNullOrWhiteSpace(fieldTag.Id)))
                                    {
                                        tags.Add(fieldTag);
                                    }

                                    // A tag list that was entirely blank becomes null, and the
                                    // check below then removes the whole Tags object.
                                    defCatMember.Tags.Tags = tags.Any() ? tags.ToArray() : null;
                                }
                                if (defCatMember.Tags.Tags == null || defCatMember.Tags.Tags.Length == 0)
                                {
                                    defCatMember.Tags = null;
                                }
                            }
                        }
                    }
                }

                // An empty comment becomes null, like the other empty values.
                if (field.Comment != null && field.Comment.Length == 0)
                {
                    field.Comment = null;
                }
            }
        }

        /// <summary>
        /// Nulls empty lists across the card, catalog, overview and selection views. It removes
        /// whole parts left without content: CAD ranges without fields, drawn fields or lines, then
        /// the CadView itself, and mobile or UTrans table views without entries. problems and
        /// viewWorldId are not used.
        /// </summary>
        public static void FixEmptyCollections(DefView defView, DefProblemList problems, string viewWorldId)
        {
            if (defView.CardView != null)
            {
                if (defView.CardView.CardTabs != null && defView.CardView.CardTabs.Count == 0)
                {
                    defView.CardView.CardTabs = null;
                }
                if (defView.CardView.CardRanges != null && defView.CardView.CardRanges.Count == 0)
                {
                    defView.CardView.CardRanges = null;
                }

                // all: true makes the helper visit tabs bound to movements as well.
                CardTabHelper(
                    defView,
                    (dv, ct, ti) =>
                    {
                        if (ct.CardRanges != null && ct.CardRanges.Count == 0)
                        {
                            ct.CardRanges = null;
                        }
                        return true;
                    },
                    true);
                // This runs after the tab pass, so a tab whose empty range list was just nulled
                // adds no ranges here. all: true includes ranges bound to a UTrans.
                CardRangeHelper(
                    defView,
                    (dv, cr, idx) =>
                    {
                        if (cr.RowDefinitions != null && cr.RowDefinitions.Count == 0)
                        {
                            cr.RowDefinitions = null;
                        }
                        if (cr.ColumnDefinitions != null && cr.ColumnDefinitions.Count == 0)
                        {
                            cr.ColumnDefinitions = null;
                        }
                        if (cr.CardFields != null && cr.CardFields.Count == 0)
                        {
                            cr.CardFields = null;
                        }
                        if (cr.CardLines != null && cr.CardLines.Count == 0)
                        {
                            cr.CardLines = null;
                        }
                        if (cr.DrawnFields != null && cr.DrawnFields.Count == 0)
                        {
                            cr.DrawnFields = null;
                        }
                        return true;
                    },
                    true);
            }
            if (defView.CatalogView != null && defView.CatalogView.CatalogFields != null && defView.CatalogView.CatalogFields.Count == 0)
            {
                defView.CatalogView.CatalogFields = null;
            }
            if (defView.OverviewView != null)
            {
                if (defView.OverviewView.OverviewFields != null && defView.OverviewView.OverviewFields.Count == 0)
                {
                    defView.OverviewView.OverviewFields = null;
                }
                if (defView.OverviewView.Transes != null && defView.OverviewView.Transes.Count == 0)
                {
                    defView.OverviewView.Transes = null;
                }
                if (defView.OverviewView.UTranses != null && defView.OverviewView.UTranses.Count == 0)
                {
                    defView.OverviewView.UTranses = null;
                }
            }
            if (defView.SelectionView != null)
            {
                if (defView.SelectionView.SelectionFields != null && defView.SelectionView.SelectionFields.Count == 0)
                {
                    defView.SelectionView.SelectionFields = null;
                }
                if (defView.SelectionView.Transes != null && defView.SelectionView.Transes.Count == 0)
                {
                    defView.SelectionView.Transes = null;
                }
                if (defView.SelectionView.UTranses != null && defView.SelectionView.UTranses.Count == 0)
                {
                    defView.SelectionView.UTranses = null;
                }
            }
            if (defView.CadView != null)
            {
                if (defView.CadView.Ranges != null)
                {
                    // Ranges are collected first and removed afterwards, because removing from a
                    // List during foreach over it would throw.
                    var deleteList = new List<CadViewRange>();
                    foreach (var range in defView.CadView.Ranges)
                    {
                        if (range.CadFields != null && range.CadFields.Count == 0)
                        {
                            range.CadFields = null;
                        }

                        if (range.DrawnFields != null && range.DrawnFields.Count == 0)
                        {
                            range.DrawnFields = null;
                        }

                        if (range.CadLines != null && range.CadLines.Count == 0)
                        {
                            range.CadLines = null;
                        }

                        // A range is removed only when all three lists are null, either because
                        // they were never set or because they were emptied just above.
                        if (range.CadFields == null && range.DrawnFields == null && range.CadLines == null)
                        {
                            deleteList.Add(range);
                        }
                    }

                    foreach (var deleteRange in deleteList)
                    {
                        defView.CadView.Ranges.Remove(deleteRange);
                    }
                }
                // A CadView whose ranges were all removed is dropped, so FixCadView recreates it
                // on the next pass.
                if (defView.CadView.Ranges == null || defView.CadView.Ranges.Count == 0)
                {
                    defView.CadView = null;
                }
            }
            if (defView.MobileView != null)
            {
                if (defView.MobileView.MobileElements == null || defView.MobileView.MobileElements.Count == 0)
                {
                    defView.MobileView = null;
                }
            }
            if (defView.MobileUtransTableView != null)
            {
                if (defView.MobileUtransTableView.MobileUtransFields == null || defView.MobileUtransTableView.MobileUtransFields.Count == 0)
                {
                    defView.MobileUtransTableView = null;
                }
            }
            if (defView.UtransTableView != null)
            {
                if (defView.UtransTableView.UtransTableFields == null || defView.UtransTableView.UtransTableFields.Count == 0)
                {
                    defView.UtransTableView = null;
                }
            }
        }

        /// <summary>
        /// Extension method. For every field that is not nullable, IsMandatory is set to false;
        /// nullable fields keep their flag. A null DefDb is ignored.
        /// </summary>
        public static void FixMandatoryFieldProperty(this DefDb defDb)
        {
            if (defDb == null) return;

            foreach (var field in defDb.Fields)
            {
                if (!field.IsNullable)
                {
                    field.IsMandatory = false;
                }
            }
        }

        /// <summary>
        /// Calls func for each card range, first the ranges inside card tabs and then the top-level
        /// ranges. The 1-based index starts again for each tab and for the top-level list. Without
        /// all, tabs bound to movements and ranges bound to a UTrans are skipped. The result is
        /// true only if every call returned true.
        /// </summary>
        public static bool CardRangeHelper(DefView defView, Func<DefView, CardRange, int, bool> func, bool all = false)
        {
            bool all1 = true;

            if (defView.CardView.CardTabs != null && defView.CardView.CardTabs.Count > 0)
            {
                foreach (var cardTab in defView.CardView.CardTabs.Where(ct => all || ct.TransTableNo == 0))
                {
                    if (cardTab.CardRanges != null && cardTab.CardRanges.Count > 0)
                    {
                        int rangeIdx = 1; //1-Based
                        foreach (var range in cardTab.CardRanges.Where(cr => all || cr.UTransTableNo == 0))
                        {
                            // func is invoked before the && with all1, so every range is visited
                            // even after an earlier false result.
                            all1 = func.Invoke(defView, range, rangeIdx) && all1;
                            rangeIdx++;
                        }
                    }
                }
            }

            if (defView.CardView.CardRanges != null && defView.CardView.CardRanges.Count > 0)
            {
                int rangeId = 1;
                foreach (var range in defView.CardView.CardRanges.Where(cr => all || cr.UTransTableNo == 0))
                {
                    all1 = func.Invoke(defView, range, rangeId) && all1;
                    rangeId++;
                }
            }

            return all1;
        }

        /// <summary>
        /// Calls func for each card tab with a 1-based index. Without all, tabs bound to movements
        /// are skipped and not counted.
        /// </summary>
        public static bool CardTabHelper(DefView defView, Func<DefView, CardTab, int, bool> func, bool all = false)
        {
            bool all1 = true;
            if (defView.CardView.CardTabs != null && defView.CardView.CardTabs.Count > 0)
            {
                int tabIdx = 1;
                foreach (var cardTab in defView.CardView.CardTabs.Where(ct => all || ct.TransTableNo == 0))
                {
                    all1 = func.Invoke(defView, cardTab, tabIdx) && all1;
                    tabIdx++;
                }
            }
            return  all1;
        }
        
        /// <summary>
        /// Führt den übergebenen Lambda-Ausdruck für alle CardFields DIESER Ansicht aus (Durchläuft alle CardTabs)
        /// </summary>
        public static bool CardFieldHelper(string viewWorldId, DefView defView, DefProblemList problems, Func<DefView, CardRange, int, Field, CardField, int, bool> func)
        {
            // Tabs bound to a movement are skipped, and CardRangeFieldHelper also skips ranges
            // bound to a UTrans.
            bool returnValue = true;

            if (defView.CardView.CardTabs != null && defView.CardView.CardTabs.Count > 0)
            {
                // Aggregate calls CardRangeFieldHelper before combining the result with current,
                // so every tab is walked even after a false result.
                returnValue = defView.CardView.CardTabs.Where(ct => ct.TransTableNo == 0)
                    .Aggregate(true, (current, cardTab) => CardRangeFieldHelper(viewWorldId, defView, cardTab.CardRanges, problems, func) && current);
            }

            // Top-level ranges are walked last, and each list starts its range index again at 1.
            return CardRangeFieldHelper(viewWorldId, defView, defView.CardView.CardRanges, problems, func) && returnValue;
        }

        /// <summary>
        /// Calls func for every field of every ERB range with 1-based indexes. dbField is null when
        /// the FId is in neither Fields nor InternalFields, and no problem is reported for that.
        /// </summary>
        public static bool ErbFieldHelper(string viewWorldId, DefView defView, DefProblemList problems, Func<DefView, ErbRange, int, Field, ErbField, int, bool> func)
        {
            bool returnValue = true;
            
            if (defView.ErbView != null && defView.ErbView.Ranges != null && defView.ErbView.Ranges.Count > 0)
            {
                int rangeIdx = 1;

                foreach (var range in defView.ErbView.Ranges)
                {
                    if (defView.DefDb != null)
                    {
                        if (range.Fields != null)
                        {
                            int fieldIdx = 1;
                            
                            foreach (var erbField in range.Fields)
                            {
                                var @field = erbField;
                                // Fields are searched first, then InternalFields. A view without a
                                // DefDb calls nothing and does not advance the range index.
                                var dbField = defView.DefDb.Fields.FirstOrDefault(f => f.FId == @field.FId) ?? defView.DefDb.InternalFields.FirstOrDefault(f => f.FId == @field.FId);
                                returnValue = func.Invoke(defView, range, rangeIdx, dbField, erbField, fieldIdx) && returnValue;
                                fieldIdx++;
                            }
                        }
                        
                        rangeIdx++;
                    }
                }
            }

            return returnValue;
        }
       
        /// <summary>
        /// Calls func for each CAD field with 0-based range and field indexes. It passes null when
        /// the FId is in neither Fields nor InternalFields. Without a CadView or ranges it returns
        /// true.
        /// </summary>
        public static bool CadFieldHelper(string viewWorldId, DefView defView, DefProblemList problems, Func<DefView, CadViewRange, int, Field, CadField, int, bool> func)
        {
            // ReSharper disable once UseNullPropagation
            if (defView.CadView == null) return true;

            if (defView.CadView.Ranges == null) return true;

            int rngIdx = 0;
            bool returnValue = true;
                
            DefDb defDb = defView.DefDb;
            foreach (var cadViewRange in defView.CadView.Ranges)
            {
                if (defDb != null)
                {
                    if (cadViewRange.CadFields != null)
                    {
                        int fieldIdx = 0;

                        foreach (var cadField in cadViewRange.CadFields)
                        {
                            var dbField = defView.DefDb.Fields.FirstOrDefault(f => f.FId == cadField.FId) ?? defView.DefDb.InternalFields.FirstOrDefault(f => f.FId == cadField.FId);
                            // returnValue is tested before func, so after the first false result
                            // the remaining fields are no longer passed to func.
                            returnValue = returnValue && func.Invoke(defView, cadViewRange, rngIdx, dbField, cadField, fieldIdx++);
                        }
                    }
                    rngIdx++;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Calls func on each field with a 1-based index, and null or empty Fields returns true.
        /// Aggregate calls func before combining the results, so every field is visited even after
        /// a false result.
        /// </summary>
        public static bool DbFieldHelper(DefDb defDb, Func<DefDb, Field, int, bool> func)
        {
            if (defDb.Fields == null || defDb.Fields.Length == 0) return true;

            int idx = 1;
            return defDb.Fields.Aggregate(true, (current, field) => func.Invoke(defDb, field, idx++) && current);
        }

        #endregion

        /// <summary>
        /// Führt den LambdaAusdruck für alle Felder der Ansicht am Referenz-DefDb/DefView aus.
        /// 
        /// </summary>
        /// <param name="viewWorldId"></param>
        /// <param name="defView">Referenz-DefView für Pruefung und Aufruf des Lambda-Ausdrucks</param>
        /// <param name="ranges">Liste aller CardRange der aktuellen Stufe</param>
        /// <param name="problems">Problem-Liste (Für Ausgabe)</param>
        /// <param name="func">Der von null verschiedene Lambda-Ausdruck für jedes Feld</param>
        /// <returns>TRUE, wenn der Rückgabewert des Lambda-Ausdrucks IMMER true war</returns>
        private static bool CardRangeFieldHelper(string viewWorldId, DefView defView, List<CardRange> ranges, DefProblemList problems, Func<DefView, CardRange, int, Field, CardField, int, bool> func)
        {
            if (ranges == null || ranges.Count == 0) return true;

            int rangeIdx = 1; //1-Based
            bool returnValue = true;
            // Ranges bound to a UTrans are skipped and not counted. For each card field, a Field
            // from DefDb.Fields is used, otherwise an internal field. Otherwise, for an FId below
            // 1000000, IsExcepted reports it unless it is exempt. For example, fields 7, 2000000
            // and 9 with only 7 and 9 defined give calls at indexes 1 and 3.
            foreach (var range in ranges.Where(cr => cr.UTransTableNo == 0))
            {
                if (defView.DefDb != null)
                {
                    if (range.CardFields != null)
                    {
                        int fieldIdx = 1; //1-Based
                        foreach (var cardField in range.CardFields)
                        {
                            var dbField = defView.DefDb.Fields.FirstOrDefault(f => f.FId == cardField.FId);
                            if (dbField == null)
                            {
                                //Might be a internal field
                                Field dbInternalField = defView.DefDb.InternalFields.FirstOrDefault(f => f.FId == cardField.FId);
                                // An FId of 1000000 or more with no match is skipped without a
                                // report, but the field index still advances for it.
                                if (dbInternalField == null && cardField.FId < 1000000)
                                {
                                    IsExcepted(defView, range, rangeIdx, cardField, fieldIdx, problems, viewWorldId);
                                }
                                else if (dbInternalField != null)
                                {
                                    returnValue = func.Invoke(defView, range, rangeIdx, dbInternalField, cardField, fieldIdx) && returnValue;
                                }
                            }
                            else
                            {
                                returnValue = func.Invoke(defView, range, rangeIdx, dbField, cardField, fieldIdx) && returnValue;
                            }
                            fieldIdx++;
                        }
                    }

                    rangeIdx++;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Clears Catalog on fields that are not catalog fields and DefCat on fields that are not
        /// DefCat fields, so a field whose type changed keeps no stale link.
        /// </summary>
        private static void FixFieldPropertysAfterTypeChanges(Field dbField)
        {
            if (dbField.FieldType != FieldType.Catalog)
            {
                dbField.Catalog = 0;
            }
            if (dbField.FieldType != FieldType.DefCat)
            {
                dbField.DefCat = null;
            }
        }

        /// <summary>
        /// A non-null column name must start with "F" as checked by StartsWith, which uses the
        /// current culture. Null names are left to FixDuplicateDbCols. With problems null, a wrong
        /// name throws at once.
        /// </summary>
        private static void FixColumnNames(DefDb defDb, Field dbField, DefProblemList problems)
        {
            if (dbField.ColumnName != null && !dbField.ColumnName.StartsWith("F"))
            {
                var location = "DefView " + defDb.TableNo + "," + DefProblem.ProblemSections.DefDb + ": Feld Fid " + dbField.FId;
                if (problems == null)
                {
                    throw new IndexOutOfRangeException(
                        location + " - Der Spaltenname des Feldes in der Datenbank MUSS mit einem 'F' anfangen");
                }
                var fileLabel = defDb.Name ?? "";
                var objectLabel = dbField.Name;

                // Any earlier DefDb problem for the same table and FId suppresses this one, even a
                // problem of another kind, for example a duplicate-FId error from
                // FixDuplicateDbFields.
                if (problems.Any(
                    x =>
                        x.TableNo == defDb.TableNo && x.FieldKenn == dbField.FId &&
                        x.Section == DefProblem.ProblemSections.DefDb))
                {
                    return;
                }

                problems.Add(
                    new DefProblem
                    {
                        TableNo = defDb.TableNo,
                        Section = DefProblem.ProblemSections.DefDb,
                        FileLabel = fileLabel,
                        FieldKenn = dbField.FId,
                        ObjectLabel = objectLabel,
                        ProblemType = DefProblem.DefProblemType.Error,
                        Message = "Der Spaltenname des Feldes in der Datenbank MUSS mit einem 'F' anfangen"
                    });
            }
        }

        /// <summary>
        /// Walks every selection field with no TableNo filter, unlike the catalog, overview and
        /// search helpers. It resolves the Field and calls func. A view without a DefDb returns
        /// true without calling func.
        /// </summary>
        public static bool SelectionFieldHelper(string viewWorldId, DefView defView, DefProblemList problems, Func<DefView, Field, SelectionField, int, bool> func)
        {
            bool returnValue = true;

            if (defView.SelectionView != null && defView.SelectionView.SelectionFields != null &&
                defView.SelectionView.SelectionFields.Count > 0)
            {
                if (defView.DefDb == null)
                {
                    return true;
                }

                int fieldIdx = 1;
                foreach (var selectionField in defView.SelectionView.SelectionFields)
                {
                    var @field = selectionField;
                    var dbField = defView.DefDb.Fields.FirstOrDefault(f => f.FId == @field.FId);
                    if (dbField == null)
                    {
                        Field dbInternalField = defView.DefDb.InternalFields.FirstOrDefault(f => f.FId == @field.FId);
                        // An unresolved field with FId below 1000000 goes to IsExcepted. A higher
                        // FId is skipped without a report, but its index is still counted.
                        if (dbInternalField == null && @field.FId < 1000000)
                        {
                            IsExcepted(DefProblem.ProblemSections.Selection, defView, @field, fieldIdx, problems, viewWorldId);
                        }
                        else if (dbInternalField != null)
                        {
                            returnValue = func.Invoke(defView, dbInternalField, selectionField, fieldIdx) && returnValue;
                        }
                    }
                    else
                    {
                        returnValue = func.Invoke(defView, dbField, selectionField, fieldIdx) && returnValue;
                    }
                    fieldIdx++;
                }
            }

            return returnValue;
        }

        public static bool OverviewFieldHelper(string viewWorldId, DefView defView, DefProblemList problems, Func<DefView, Field, OverviewField, int, bool> func)
        {
            bool returnValue = true;

            if (defView.OverviewView != null && defView.OverviewView.OverviewFields != null &&
                defView.OverviewView.OverviewFields.Count > 0)
            {
                if (defView.DefDb == null)
                {
                    return true;
                }

                int fieldIdx = 1;
                foreach (var overviewField in defView.OverviewView.OverviewFields)
                {
                    OverviewField @field;
                    // Only fields of the view's own table are visited (TableNo equal to the
                    // DefDb's number, or 0). fieldIdx counts only these fields, so it is not the
                    // list position when fields of other tables sit in between. For example, a
                    // list (own, other, own) gives indexes 1 and 2.
                    if (overviewField.TableNo == defView.DefDb.TableNo || overviewField.TableNo == 0)
                    {
                        @field = overviewField;
                        var dbField = defView.DefDb.Fields.FirstOrDefault(f => f.FId == @field.FId);
                        if (dbField == null)
                        {
                            Field dbInternalField = defView.DefDb.InternalFields.FirstOrDefault(f => f.FId == @field.FId);
                            if (dbInternalField == null && @field.FId < 1000000)
                            {
                                IsExcepted(DefProblem.ProblemSections.Navigator, defView, @field, fieldIdx, problems, viewWorldId);
                            }
                            else if (dbInternalField != null)
                            {
                                returnValue = func.Invoke(defView, dbInternalField, overviewField, fieldIdx) && returnValue;
                            }
                        }
                        else
                        {
                            returnValue = func.Invoke(defView, dbField, overviewField, fieldIdx) && returnValue;
                        }
                        fieldIdx++;
                    }
                }
            }
            return returnValue;
        }
        
        /// <summary>
        /// Uses the same table filter and resolution rules as OverviewFieldHelper, and reports
        /// under the catalog view section.
        /// </summary>
        public static bool CatalogFieldHelper(string viewWorldId, DefView defView, DefProblemList problems, Func<DefView, Field, CatalogField, int, bool> func)
        {
            bool returnValue = true;

            if (defView.CatalogView != null && defView.CatalogView.CatalogFields != null &&
                defView.CatalogView.CatalogFields.Count > 0)
            {
                if (defView.DefDb == null)
                {
                    return true;
                }
                int fieldIdx = 1;
                foreach (var catalogField in defView.CatalogView.CatalogFields)
                {
                    CatalogField @field;
                    // Catalog fields of another table are neither resolved nor counted.
                    if (catalogField.TableNo == defView.DefDb.TableNo || catalogField.TableNo == 0)
                    {
                        @field = catalogField;
                        var dbField = defView.DefDb.Fields.FirstOrDefault(f => f.FId == @field.FId);
                        if (dbField == null)
                        {
                            Field dbInternalField = defView.DefDb.InternalFields.FirstOrDefault(f => f.FId == @field.FId);
                            if (dbInternalField == null && @field.FId < 1000000)
                            {
                                IsExcepted(DefProblem.ProblemSections.CatalogView, defView, @field, fieldIdx, problems, viewWorldId);
                            }
                            else if (dbInternalField != null)
                            {
                                returnValue = func.Invoke(defView, dbInternalField, catalogField, fieldIdx) && returnValue;
                            }
                        }
                        else
                        {
                            returnValue = func.Invoke(defView, dbField, catalogField, fieldIdx) && returnValue;
                        }
                        fieldIdx++;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Search fields use the same table filter, resolution and counting as the catalog and
        /// overview helpers.
        /// </summary>
        public static bool SearchFieldHelper(string viewWorldId, DefView defView, DefProblemList problems, Func<DefView, Field, SearchField, int, bool> func)
        {
            bool returnValue = true;

            if (defView.SearchView != null && defView.SearchView.SearchFields != null &&
                defView.SearchView.SearchFields.Count > 0)
            {
                if (defView.DefDb == null)
                {
                    return true;
                }
                int fieldIdx = 1;
                foreach (var searchField in defView.SearchView.SearchFields)
                {
                    SearchField @field;
                    // Search fields of another table are neither resolved nor counted.
                    if (searchField.TableNo == defView.DefDb.TableNo || searchField.TableNo == 0)
                    {
                        @field = searchField;
                        var dbField = defView.DefDb.Fields.FirstOrDefault(f => f.FId == @field.FId);
                        if (dbField == null)
                        {
                            Field dbInternalField = defView.DefDb.InternalFields.FirstOrDefault(f => f.FId == @field.FId);
                            if (dbInternalField == null && @field.FId < 1000000)
                            {
                                IsExcepted(DefProblem.ProblemSections.SearchView, defView, @field, fieldIdx, problems, viewWorldId);
                            }
                            else if (dbInternalField != null)
                            {
                                returnValue = func.Invoke(defView, dbInternalField, searchField, fieldIdx) && returnValue;
                            }
                        }
                        else
                        {
                            returnValue = func.Invoke(defView, dbField, searchField, fieldIdx) && returnValue;
                        }
                        fieldIdx++;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Decides whether a card field that could not be resolved is accepted. A FieldExceptions
        /// entry with this FId and either this view's table or 0 accepts it. Otherwise the method
        /// throws when problems is null, or adds one error unless a card-view problem for the same
        /// table, field and world is already listed.
        /// </summary>
        private static void IsExcepted(DefView defView, CardRange cardRange, int rangeIdx, CardField cardField, int fieldIdx, DefProblemList problems, string viewWorldId)
        {
            var @field = cardField;
            if (FieldExceptions.Any(fe => fe.Item2 == @field.FId && (fe.Item1 == defView.TableNo || fe.Item1 == 0)))
            {
                return;
            }

            // location is used only in the exception text, not in the added problem.
            var location = "CardView, Bereich " + cardRange.InternalName + ": Feld Fid " + cardField.FId + " auf Pos " + fieldIdx;
            if (problems == null)
            {
                throw new IndexOutOfRangeException(location + " - Feld ist in der Datenbank-Definition nicht vorhanden");
            }
            var fileLabel = defView.DefDb != null ? (string) defView.DefDb.Name : "";
            var objectLabel = cardField.Name;

            // Repeated calls, for example from ExistsInOtherViews walking the card fields again,
            // do not add the same entry twice.
            if (problems.Any(
                x =>
                    x.TableNo == defView.TableNo && x.FieldKenn == cardField.FId && 
                    x.Section == DefProblem.ProblemSections.CardView && x.ViewWorld.Equals(viewWorldId)))
            {
                //Don't add entries twice
                return;
            }

            problems.Add(
                new DefProblem
                {
                    TableNo = defView.TableNo,
                    FileLabel = fileLabel,
                    FieldKenn = cardField.FId,
                    FieldPosition = fieldIdx,
                    ObjectLabel = objectLabel,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = "Feld ist in der Datenbank-Definition nicht vorhanden",
                    Section = DefProblem.ProblemSections.CardView, RangeId = rangeIdx,
                    RangeLabel = cardRange.InternalName,
                    ViewWorld = viewWorldId
                });
        }

        /// <summary>
        /// Applies the same rule to selection, overview, catalog and search fields, and viewType is
        /// used as the section.
        /// </summary>
        private static void IsExcepted(DefProblem.ProblemSections viewType, DefView defView, FieldAdapter field, int fieldIdx, DefProblemList problems, string viewWorldId)
        {
            if (FieldExceptions.Any(fe => fe.Item2 == field.FId && (fe.Item1 == defView.TableNo || fe.Item1 == 0)))
            {
                return;
            }

            var location = "DefView " + defView.TableNo + "," + viewType + ": Feld Fid " + field.FId + " auf Pos " + fieldIdx;
            // Builds the problem message; location is added in front of it only when the method
            // throws.
            var message = $"{viewType}: Feld {field.DbField} ist in der Datenbank-Definition nicht vorhanden";

            if (problems == null)
            {
                throw new IndexOutOfRangeException(location + " - " + message);
            }

            var fileLabel = defView.DefDb != null ? (string) defView.DefDb.Name : "";
            var objectLabel = field.Name;

            // The duplicate test includes the section, so one missing field can be reported once
            // for each view type that lists it.
            if (problems.Any(
                x =>
                    x.TableNo == defView.TableNo && x.FieldKenn == field.FId && 
                    x.Section == viewType && x.ViewWorld.Equals(viewWorldId)))
            {
                //Don't add entries twice
                return;
            }

            problems.Add(
                new DefProblem
                {
                    TableNo = defView.TableNo,
                    Section = viewType,
                    FileLabel = fileLabel,
                    FieldKenn = field.FId,
                    FieldPosition = fieldIdx,
                    ObjectLabel = objectLabel,
                    ProblemType = DefProblem.DefProblemType.Error,
                    Message = message,
                    ViewWorld = viewWorldId
                });
        }
    }
}
