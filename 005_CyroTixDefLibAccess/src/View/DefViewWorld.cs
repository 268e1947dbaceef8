/*
 * Builds and caches per-table views for one named definition world by pairing the database
 * definitions in DbWorld with the core views in ViewWorld. Views are created on demand through
 * Tables, or in bulk through AddRange. CreateView files each view under its table number in
 * _loadedDefViews and in a per-type cache that the typed accessors read. Object tables that exist
 * only as catalogs become trimmed DefViewObjCat views, cut down by RemoveFieldsAndTranses, which
 * can also drop an unreferenced catalog from DbWorld. The constructor prunes the ribbon by license
 * and known tables, Rewire fills missing field links, and static members cache worlds per install
 * id and world name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Access.View.Ribbon;
using CyroTix.DefLib.Access.View.Ribbon.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.View;
using CyroTix.Framework;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Session;
using CyroTix.Framework.Unity;
using CyroTix.Toolkit.License;

namespace CyroTix.DefLib.Access.View
{
    public class DefViewWorld
    {
        #region PUBLIC

        public string Name { get; }

        public DefDbWorld DbWorld { get; }
        public Core.View.DefViewWorld ViewWorld { get; }


        /// <summary>
        /// Main cache of every view built so far, keyed by table number; it can hold null for a
        /// table whose view could not be built.
        /// </summary>
        private readonly ConcurrentDictionary<Int32, DefView> _loadedDefViews = new ConcurrentDictionary<int, DefView>();
        /// <summary>
        /// Filled only by CreateView for non-trimmed Object views, and emptied per table by
        /// RemoveObject.
        /// </summary>
        private readonly ConcurrentDictionary<Int32, DefViewObject> _loadedObjects = new ConcurrentDictionary<int, DefViewObject>();
        private readonly ConcurrentDictionary<Int32, DefViewTrans> _loadedTranses = new ConcurrentDictionary<int, DefViewTrans>();

        public int[] LoadedObjects => _loadedObjects.Keys.ToArray();
        /// <summary>
        /// Plain Dictionary filled by CreateView; the same table number added twice throws because
        /// Add is used.
        /// </summary>
        public Dictionary<int, DefViewObjCat> LoadedCatalogs { get; }

        public Dictionary<int, DefViewObjCat> LoadedObjectsAndCatalogs
        {
            get
            {
                // Merges loaded objects and catalogs into a new dictionary on every read. Objects
                // are looked up again through Objects, so nulls are skipped. Catalogs are added
                // with Add, so a table number present in both sets throws.
                var retval = new Dictionary<int, DefViewObjCat>();
                foreach (int tableNo in LoadedObjects)
                {
                    var defViewObject = Objects(tableNo);
                    if (defViewObject != null)
                        retval[tableNo] = defViewObject;
                }
                foreach (var keyValue in LoadedCatalogs)
                    retval.Add(keyValue.Key, keyValue.Value);
                return retval;
            }
        }

        public int[] LoadedTranses => _loadedTranses.Keys.ToArray();
        public Dictionary<int, DefViewUTrans> LoadedUTranses { get; }
        public Dictionary<int, DefViewOther> LoadedOthers { get; }

        /// <summary>
        /// Returns the cached view for a table, or builds it from ViewWorld on first use.
        /// </summary>
        public DefView Tables(int tableNo)
        {
            // The lock keeps factory calls from overlapping, so CreateView's writes into the plain
            // Dictionary caches do not run concurrently through this path.
            lock (_loadedDefViews)
                return _loadedDefViews.GetOrAdd(tableNo, key =>
                {
                    var baseDefView = ViewWorld[tableNo];
                    // A null result is stored as well, so later calls for that table return null
                    // without trying again.
                    return baseDefView == null ? null : CreateView(baseDefView, tableNo);
                });
        }

        public int[] LoadedViews => _loadedDefViews.Keys.ToArray();

        /// <summary>
        /// Chooses the concrete view class from the core view's DefType and records it in the
        /// matching per-type cache. Returns null when DbWorld has no table with that number. Types
        /// outside the five cases throw.
        /// </summary>
        private DefView CreateView(Core.View.DefView baseDefView, int tableNo, bool removeFieldAndTranses = false)
        {
            if (!DbWorld.Tables.ContainsKey(tableNo))
                return null;

            DefView view;
            switch (baseDefView.DefType)
            {
                case DefTypes.Object:
                    // Set only by AddRange, for Object tables that DbWorld knows as catalogs but
                    // not as objects; such a view is built as a catalog and trimmed before it is
                    // cached.
                    if (removeFieldAndTranses)
                    {
                        view = new DefViewObjCat(this, baseDefView);
                        RemoveFieldsAndTranses(view as DefViewObjCat, DbWorld.Tables[tableNo]);
                        LoadedCatalogs.Add(tableNo, (DefViewObjCat)view);
                    }
                    else
                    {
                        view = new DefViewObject(this, baseDefView);
                        _loadedObjects[tableNo] = (DefViewObject)view;
                    }
                    break;
                case DefTypes.Catalog:
                    view = new DefViewObjCat(this, baseDefView);
                    LoadedCatalogs.Add(tableNo, (DefViewObjCat)view);
                    break;
                case DefTypes.Trans:
                    view = new DefViewTrans(this, baseDefView);
                    _loadedTranses[tableNo] = (DefViewTrans)view;
                    break;
                case DefTypes.UTrans:
                    view = new DefViewUTrans(this, baseDefView);
                    LoadedUTranses.Add(tableNo, (DefViewUTrans)view);
                    break;
                case DefTypes.Other:
                    view = new DefViewOther(this, baseDefView);
                    LoadedOthers.Add(tableNo, (DefViewOther)view);
                    break;
                default:
                    throw new ArgumentException("Unknown BaseView Type");
            }

            return view;
        }

        /// <summary>
        /// Unlike Tables, this overwrites any existing entry in _loadedDefViews, including with a
        /// null from CreateView.
        /// </summary>
        private DefView InsertTable(Core.View.DefView baseDefView, int tableNo, bool removeFieldAndTranses = false)
        {
            var defView = CreateView(baseDefView, tableNo, removeFieldAndTranses);
            _loadedDefViews[tableNo] = defView;
            return defView;
        }

        public DefViewObject Objects(int tableNo) => Tables(tableNo) as DefViewObject;

        public DefViewObjCat Catalogs(int tableNo) => Tables(tableNo) as DefViewObjCat;

        public DefViewTrans Transes(int tableNo) => Tables(tableNo) as DefViewTrans;

        /// <summary>
        /// Looks in the UTrans cache first and falls back to Tables, which builds the view if
        /// needed.
        /// </summary>
        public DefViewUTrans UTranses(int tableNo)
                                        => LoadedUTranses.ContainsKey(tableNo)
                                               ? LoadedUTranses[tableNo]
                                               : Tables(tableNo) as DefViewUTrans;

        public DefViewOther Others(int tableNo)
                                        => LoadedOthers.ContainsKey(tableNo)
                                               ? LoadedOthers[tableNo]
                                               : Tables(tableNo) as DefViewOther;

        public Ribbon.Ribbon Ribbon { get; }

        /// <summary>
        /// Sorts new core views into three queues and then inserts them: unit-trans views first,
        /// then trans views, and objects and catalogs last. Because of this order, the catalog
        /// removals that trimming can make happen only after all trans views exist. Views already
        /// in _loadedDefViews are skipped.
        /// </summary>
        internal void AddRange(List<Core.View.DefView> baseDefViews)
        {
            var objCats = new List<Tuple<Core.View.DefView, int, bool>>();
            var transes = new List<Tuple<Core.View.DefView, int, bool>>();
            var utransses = new List<Tuple<Core.View.DefView, int, bool>>();
            foreach (var baseDefView in baseDefViews)
            {
                if (_loadedDefViews != null && _loadedDefViews.ContainsKey(baseDefView.TableNo))
                    continue;
                switch (baseDefView.DefType)
                {
                    case DefTypes.Object:
                        // An Object core view is queued only when DbWorld has the table. It is
                        // queued normally if DbWorld lists it as an object. It is queued for
                        // trimming (true) if DbWorld lists it only as a catalog. Otherwise it is
                        // dropped.
                        if (DbWorld.Tables.ContainsKey(baseDefView.TableNo))
                        {
                            if (!DbWorld.Objects.ContainsKey(baseDefView.TableNo))
                            {
                                if (!DbWorld.Catalogs.ContainsKey(baseDefView.TableNo))
                                    continue;
                                objCats.Add(new Tuple<Core.View.DefView, int, bool>(baseDefView, baseDefView.TableNo, true));
                            }
                            else
                            {
                                objCats.Add(new Tuple<Core.View.DefView, int, bool>(baseDefView, baseDefView.TableNo, false));
                            }
                        }
                        continue;

                    case DefTypes.Trans:
                        transes.Add(new Tuple<Core.View.DefView, int, bool>(baseDefView, baseDefView.TableNo, false));
                        continue;

                    case DefTypes.UTrans:
                        utransses.Add(new Tuple<Core.View.DefView, int, bool>(baseDefView, baseDefView.TableNo, false));
                        continue;

                    // None shares the object and catalog queue. CreateView has no case for it, so
                    // it throws there unless DbWorld lacks the table.
                    case DefTypes.None:
                    case DefTypes.Catalog:
                    case DefTypes.Other:
                        objCats.Add(new Tuple<Core.View.DefView, int, bool>(baseDefView, baseDefView.TableNo, false));
                        continue;
                }
            }

            foreach (var tuple in utransses)
                InsertTable(tuple.Item1, tuple.Item2, tuple.Item3);
            foreach (var tuple in transes)
                InsertTable(tuple.Item1, tuple.Item2, tuple.Item3);
            foreach (var tuple in objCats)
                InsertTable(tuple.Item1, tuple.Item2, tuple.Item3);
        }

        /// <summary>
        /// Drops only the per-type object entry; _loadedDefViews keeps its view.
        /// </summary>
        internal void RemoveObject(Int32 tableNo)
        {
            DefViewObject view;
            _loadedObjects.TryRemove(tableNo, out view);
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Trims a catalog view down to a kept field list. Fields with FId 11, 5, 800, 801, 59, 209
        /// and 13 are kept. Any other field is kept if its Hira is set or it is virtual, and up to
        /// six further plain fields are kept. Catalog, selection, overview and card entries whose
        /// FId is not kept are then removed. A selection field without a DbField never matches and
        /// is always removed.
        /// </summary>
        private void RemoveFieldsAndTranses(DefViewObjCat defview, DefDb defDbObjCat)
        {
            if (defview == null || defDbObjCat == null)
                return;

            // Counts kept default fields that are neither virtual nor have a Hira. Example: with
            // eight such fields, the first six are kept and the last two are dropped.
            var countParadox = 0;
            var fields = new List<Db.Field>();
            foreach (Db.Field field in defDbObjCat.Fields)
            {
                // Ha Field.TypeCat-os tábláról nem derül ki hogy melyik catalogus, akkor a catalógusból sem kell.
                switch (field.FId)
                {
                    case 23:
                        // The catalog named by this field is dropped only when SearchForCatalog
                        // finds no other table in DbWorld that refers to it.
                        if (field.Catalog != null && !SearchForCatalog(defview.TableNo, field.Catalog.TableNo))
                        {
                            // The catalog is removed from every DbWorld index and every view
                            // cache, so later Tables calls for it return null.
                            DbWorld.Tables.Remove(field.Catalog.TableNo);
                            DbWorld.Catalogs.Remove(field.Catalog.TableNo);
                            DbWorld.Objects.Remove(field.Catalog.TableNo);
                            DefView defViewCat;
                            _loadedDefViews.TryRemove(field.Catalog.TableNo, out defViewCat);
                            LoadedCatalogs.Remove(field.Catalog.TableNo);
                            RemoveObject(field.Catalog.TableNo);
                        }
                        break;
                    case 11: //Nev
                        fields.Add(field);
                        break;
                    case 5: //Leiras
                        fields.Add(field);
                        break;
                    case 800: //SearchString
                        fields.Add(field);
                        break;
                    case 801: //SELECTSTRING
                        fields.Add(field);
                        break;
                    case 59: //Code
                    case 209: //Code2
                        fields.Add(field);
                        break;
                    case 13: //Megj
                        fields.Add(field);
                        break;
                    default:
                        // Fields are checked in Fields order: Hira first, then the limit of six
                        // plain fields, then virtual fields, which are kept with no limit.
                        if (!string.IsNullOrEmpty(field.Hira))
                            fields.Add(field);
                        else if (countParadox < 6 && !field.IsVirtual)
                        {
                            fields.Add(field);
                            ++countParadox;
                        }
                        else if (field.IsVirtual)
                            fields.Add(field);
                        break;
                }
            }
            // Card pruning runs only when the card view is a CardViewObjCat; other card views are
            // left unchanged.
            var cardViewObjCat = defview.CardView as CardViewObjCat;
            if (cardViewObjCat != null)
            {
                // Tabs bound to a trans table are removed; ToList takes a snapshot so removing
                // does not disturb the enumeration.
                foreach (var tab in cardViewObjCat.CardTabs.Where(tab => tab.CardTabBase.TransTableNo > 0).ToList())
                    cardViewObjCat.CardTabs.Remove(tab);
                // When a tab is left after the tabs with a TransTableNo are removed, only the first
                // range of the first tab survives; that tab needs at least one range.
                if (cardViewObjCat.CardTabs.Count > 0)
                {
                    var cardrange = cardViewObjCat.CardTabs[0].CardRanges.ToList()[0];
                    cardViewObjCat.CardTabs[0].CardRanges.Clear();
                    cardViewObjCat.CardTabs[0].CardRanges.Add(cardrange);
                }
            }
            // Catalogus View-ban szereplő mezők eltávolítása
            foreach (var catalogField in defview.CatalogView.CatalogFields
                                                .Select(cf => new { cf, f = fields.Find(c => c.FId == cf.FId) })
                                                .Where(a => a.f == null)
                                                .Select(a => a.cf)
                                                .ToList())
                defview.CatalogView.CatalogFields.Remove(catalogField);

            // Catalogus Selection-ben szereplő mezők eltávolítása
            foreach (var selectionField in defview.SelectionView.SelectionFields
                                                  .Select(sf => new { sf, f = fields.Find(c => sf.DbField != null && c.FId == sf.FId) })
                                                  .Where(a => a.f == null)
                                                  .Select(a => a.sf)
                                                  .ToList())
                defview.SelectionView.Remove(selectionField);

            // Any trans entries in the selection view are dropped as a whole, with no field check.
            defview.SelectionView.Transes.Clear();

            // Catalogus Overview-ban szereplő mezők eltávolítása
            if (defview.OverviewView != null)
            {
                // Overview trimming is skipped when the view has no overview.
                foreach (var overviewField in defview.OverviewView.OverviewFields
                                                     .Select(of => new { of, f = fields.Find(c => c.FId == of.FId) })
                                                     .Where(a => a.f == null)
                                                     .Select(a => a.of)
                                                     .ToList())
                    defview.OverviewView.OverviewFields.Remove(overviewField);
            }

            // Ha az a.a. CardView-ban van (meg)catalogus, akkor jól valogasd ki belőle is amit el kell távolítani
            if (cardViewObjCat != null)
            {
                foreach (var tab in cardViewObjCat.CardTabs)
                {
                    // Only tabs with TransTableNo equal to zero are pruned; after the earlier
                    // removal these are the remaining tabs whose value is not negative.
                    if (tab.CardTabBase.TransTableNo != 0) continue;
                    // Each range loses its card fields, value items, label items and unit items
                    // whose FId is not kept; a label or unit is matched by the FId of its
                    // BaseField.
                    foreach (var cardRange in tab.CardRanges)
                    {
                        // Cardban szereplő Field-ek eltávolítása
                        foreach (var cardField in (from rf in cardRange.CardFields
                                                   let f = fields.Find(c => c.FId == rf.FId)
                                                   where f == null
                                                   select rf).ToList())
                            cardRange.CardFields.Remove(cardField);

                        // cardban szereplő CardItemValue-k eltávolítása
                        foreach (var item in cardRange.CardItems.OfType<CardItemValue>().ToList())
                        {
                            // The copy gives each Find lambda its own captured item.
                            var item1 = item;
                            if (fields.Find(c => c.FId == item1.FId) == null)
                                cardRange.CardItems.Remove(item);
                        }

                        // cardban szereplő CardItemLabel-ök eltávolítása
                        foreach (var item in cardRange.CardItems.OfType<CardItemLabel>().ToList())
                        {
                            var item1 = item;
                            if (fields.Find(c => c.FId == item1.BaseField.FId) == null)
                                cardRange.CardItems.Remove(item);
                        }

                        // cardban szereplő CardItemUnit-ök eltávolítása
                        foreach (var item in cardRange.CardItems.OfType<CardItemUnit>().ToList())
                        {
                            var item1 = item;
                            if (fields.Find(c => c.FId == item1.BaseField.FId) == null)
                                cardRange.CardItems.Remove(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any table other than tableNo has a field whose Catalog points at table
        /// typeCat. Example: if table 7 is the only table whose field points at catalog 40,
        /// SearchForCatalog(7, 40) returns false.
        /// </summary>
        private bool SearchForCatalog(int tableNo, int typeCat)
        {
            foreach (KeyValuePair<int, DefDb> defDb in DbWorld.Tables)
            {
                if (defDb.Key == tableNo) 
                    continue;
                if (defDb.Value.Fields.Any(field => field.Catalog != null && field.Catalog.TableNo == typeCat)) 
                    return true;
            }

            return false;
        }

        #endregion

        #region STATIC

        /// <summary>
        /// Cache of worlds keyed first by install id and then by world name.
        /// </summary>
        static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, DefViewWorld>> DefViewWorlds =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, DefViewWorld>>();

        /// <summary>
        /// One definition manager per install id, created through the Unity container on first use.
        /// </summary>
        static readonly ThreadSafeDictionary<string, IDefManager> DefManagerCache = new ThreadSafeDictionary<string, IDefManager>();

        public static IDefManager CreateDefManager(SecurityToken securityToken)
            => CreateDefManager(securityToken.InstallId);

        public static IDefManager CreateDefManager(string installId)
        {
            // On a cache miss, two callers can each create a manager; the last one stored in the
            // cache wins.
            if (DefManagerCache.TryGetValue(installId, out var defManager))
                return defManager;

            defManager = UnityBase.Resolve<IDefManagerFactory>().Create(installId);
            DefManagerCache[installId] = defManager;
            return defManager;
        }

        /// <summary>
        /// Uses the world name carried by the current thread's security token.
        /// </summary>
        public static DefViewWorld CreateDefViewWorld()
        {
            var securityToken = SecurityToken.FromThread();
            return CreateDefViewWorld(securityToken.DefWorld);
        }

        /// <summary>
        /// Returns the cached world for the thread's install id and the given name, asking the
        /// install's manager for a user view world only on the first request.
        /// </summary>
        public static DefViewWorld CreateDefViewWorld(string defViewWorldName)
        {
            var securityToken = SecurityToken.FromThread();

            return DefViewWorlds.GetOrAdd(
                securityToken.InstallId,
                key => new ConcurrentDictionary<string, DefViewWorld>())
                .GetOrAdd(defViewWorldName, key => CreateDefManager(securityToken).UserViewWorld(securityToken, defViewWorldName));
        }

        /// <summary>
        /// A null or empty install id clears every install; otherwise only that install's worlds
        /// and manager are dropped, and the next request rebuilds them.
        /// </summary>
        public static void ClearCache(string installId = null)
        {
            if (string.IsNullOrEmpty(installId))
            {
                DefViewWorlds.Clear();
                DefManagerCache.Clear();
            }
            else
            {
                DefViewWorlds.TryRemove(installId, out var defManagers);
                DefManagerCache.RemoveSafe(installId);
            }
        }

        #endregion

        /// <summary>
        /// Stores the two source worlds, creates empty per-type caches, and copies the core ribbon,
        /// then removes groups and tabs from that copy.
        /// </summary>
        public DefViewWorld(string name, DefDbWorld dbWorld, Core.View.DefViewWorld viewWorld)
        {
            Name = name;
            DbWorld = dbWorld;
            ViewWorld = viewWorld;

            LoadedCatalogs = new Dictionary<int, DefViewObjCat>();
            LoadedUTranses = new Dictionary<int, DefViewUTrans>();
            LoadedOthers = new Dictionary<int, DefViewOther>();

            // Groups and tabs are first collected in lists and removed afterwards, so no
            // collection changes while it is being enumerated.
            Ribbon = new Ribbon.Ribbon(viewWorld.Ribbon);
            var ribbonTabsToRemove = new List<RibbonTab>();
            foreach (var ribbonTab in Ribbon.RibbonTabs)
            {
                var ribbonGroupsToRemove = new List<RibbonGroupObject>();
                foreach (var ribbonGroup in ribbonTab.RibbonGroups)
                {
                    // Only object groups are checked; groups of other kinds are always kept.
                    if (!(ribbonGroup is RibbonGroupObject ribbonGroupObject))
                        continue;

                    // A group on an object table is removed when LicenseGuard reports the object
                    // as unlicensed for this install.
                    if (DbWorld.Objects.TryGetValue(ribbonGroupObject.TableNo, out var dbObject))
                    {
                        if (!LicenseGuard.IsObjectLicensed(dbObject.TableNo, DbWorld.InstallId))
                            ribbonGroupsToRemove.Add(ribbonGroupObject);
                    }
                    else
                    {
                        if (DbWorld.Catalogs.TryGetValue(ribbonGroupObject.TableNo, out var dbCatalog))
                        {
                            // A catalog with no transes is kept without a license check; one with
                            // transes needs a catalog license.
                            if (dbCatalog.Transes.Count > 0 &&
                                !LicenseGuard.IsCatalogLicensed(dbCatalog.TableNo, DbWorld.InstallId))
                                ribbonGroupsToRemove.Add(ribbonGroupObject);
                        }
                        else
                        {
                            // A group whose table DbWorld knows neither as an object nor as a
                            // catalog is always removed.
                            ribbonGroupsToRemove.Add(ribbonGroupObject);
                        }
                    }
                }

                foreach (var ribbonGroup in ribbonGroupsToRemove.Where(ribbonGroup => ribbonGroup != null))
                    ribbonTab.RibbonGroups.Remove(ribbonGroup);

                // A tab with no groups left, including one that had none to start with, is
                // removed.
                if (ribbonTab.RibbonGroups.Count == 0)
                    ribbonTabsToRemove.Add(ribbonTab);
            }
            foreach (var ribbonTab in ribbonTabsToRemove)
                Ribbon.RibbonTabs.Remove(ribbonTab);
        }

        /// <summary>
        /// Fills missing DbField links in coreViewWorld's views from the InternalFields of each
        /// DbWorld table's BaseDefDb, matching by FId. Links that are already set are never
        /// replaced, and a field with no match stays null. Only tables present in this world's
        /// DbWorld are visited.
        /// </summary>
        internal void Rewire(DefDbWorld dbWorld, Core.View.DefViewWorld coreViewWorld)
        {
            foreach (var kv in DbWorld.Tables)
            {
                if (!coreViewWorld.DefViews.TryGetValue(kv.Key, out var defView)) continue;
                // A view without a card view is skipped entirely, so its CAD, catalog, overview,
                // search and selection fields are not linked either.
                if (defView.CardView == null) continue;

                // Card fields are linked in two places: ranges directly on the card view, and
                // ranges inside its tabs.
                if (defView.CardView.CardRanges != null)
                {
                    foreach (var cardRange in defView.CardView.CardRanges)
                    {
                        if (cardRange.CardFields == null) continue;
                        foreach (var cardField in cardRange.CardFields)
                        {
                            if (cardField.DbField != null) continue;
                            var field = kv.Value.BaseDefDb.InternalFields.FirstOrDefault(f => f.FId == cardField.FId);
                            if (field != null)
                                cardField.DbField = field;
                        }
                    }
                }

                if (defView.CardView.CardTabs != null)
                {
                    foreach (var cardTab in defView.CardView.CardTabs)
                    {
                        if (cardTab.CardRanges == null) continue;
                        foreach (var cardRange in cardTab.CardRanges)
                        {
                            if (cardRange.CardFields == null) continue;
                            foreach (var cardField in cardRange.CardFields)
                            {
                                if (cardField.DbField != null) continue;
                                var field = kv.Value.BaseDefDb.InternalFields.FirstOrDefault(f => f.FId == cardField.FId);
                                if (field != null)
                                    cardField.DbField = field;
                            }
                        }
                    }
                }

                // CAD, catalog, overview, search and selection fields follow the same rule: only
                // null links are filled, and a view part or field list that is null is skipped.
                if (defView.CadView != null && defView.CadView.Ranges != null)
                    foreach (var range in defView.CadView.Ranges)
                    {
                        if (range.CadFields == null) continue;
                        foreach (var cadField in range.CadFields)
                        {
                            if (cadField.DbField != null) continue;
                            var field = kv.Value.BaseDefDb.InternalFields.FirstOrDefault(f => f.FId == cadField.FId);
                            if (field != null)
                                cadField.DbField = field;
                        }
                    }

                if (defView.CatalogView != null && defView.CatalogView.CatalogFields != null)
                    foreach (var catalogField in defView.CatalogView.CatalogFields)
                    {
                        if (catalogField.DbField != null) continue;
                        var field = kv.Value.BaseDefDb.InternalFields.FirstOrDefault(f => f.FId == catalogField.FId);
                        if (field != null)
                            catalogField.DbField = field;
                    }

                if (defView.OverviewView != null && defView.OverviewView.OverviewFields != null)
                    foreach (var overviewField in defView.OverviewView.OverviewFields)
                    {
                        if (overviewField.DbField != null) continue;
                        var field = kv.Value.BaseDefDb.InternalFields.FirstOrDefault(f => f.FId == overviewField.FId);
                        if (field != null)
                            overviewField.DbField = field;
                    }

                if (defView.SearchView != null && defView.SearchView.SearchFields != null)
                    foreach (var searchField in defView.SearchView.SearchFields)
                    {
                        if (searchField.DbField != null) continue;
                        var field = kv.Value.BaseDefDb.InternalFields.FirstOrDefault(f => f.FId == searchField.FId);
                        if (field != null)
                            searchField.DbField = field;
                    }

                if (defView.SelectionView != null && defView.SelectionView.SelectionFields != null)
                    foreach (var selectionField in defView.SelectionView.SelectionFields)
                    {
                        if (selectionField.DbField != null) continue;
                        var field = kv.Value.BaseDefDb.InternalFields.FirstOrDefault(f => f.FId == selectionField.FId);
                        if (field != null)
                            selectionField.DbField = field;
                    }
            }
        }
    }
}
