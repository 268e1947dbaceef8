/*
 * Wraps an object or catalog table definition and adds the transaction child tables it may own.
 * The child list is built lazily from the base definition and keeps only children whose table
 * exists in the world and is licensed for this table and install. The list of their table numbers
 * and three tag lookups are derived from that list and cached, and ClearCaches drops all of them
 * so the next access rebuilds them. BuildInternalFields copies the base's internal fields, builds
 * indexes and then adds one count column per licensed child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License;

namespace CyroTix.DefLib.Access.Db.Impl
{
    public class DefDbObjCat : DefDb
    {
        /// <summary>
        /// Cached result of Transes; null means it has not been built yet, and ClearCaches sets it
        /// back to null.
        /// </summary>
        [LanronoNonSerialized] private volatile List<TransChild> _transes;

        /// <summary>
        /// Cached table numbers of Transes in the same order, built on the first read of
        /// TransesDefNo.
        /// </summary>
        [LanronoNonSerialized] private volatile List<int> _transesDefNos;

        /// <summary>
        /// These three lookups are filled by the GetTransesFor methods and hold one table-number
        /// list per tag id, per tag value and per id and value pair.
        /// </summary>
        [LanronoNonSerialized]
        private readonly ThreadSafeDictionary<string, List<int>> _transesForTagIdDictionary =
            new ThreadSafeDictionary<string, List<int>>();

        [LanronoNonSerialized]
        private readonly ThreadSafeDictionary<string, List<int>> _transesForTagValueDictionary =
            new ThreadSafeDictionary<string, List<int>>();

        [LanronoNonSerialized]
        private readonly ThreadSafeDictionary<Tuple<string, string>, List<int>> _transesForTagIdAndValueDictionary =
            new ThreadSafeDictionary<Tuple<string, string>, List<int>>();

        /// <summary>
        /// Rejects any base that is not a DefDbObjCatBase, which is what lets BaseDb cast without
        /// checking.
        /// </summary>
        public DefDbObjCat(DefDbWorld world, Core.Db.DefDb baseDefDb) : base(world, baseDefDb)
        {
            if (!(baseDefDb is DefDbObjCatBase))
            {
                throw new System.ArgumentException("baseDefDb is not of type DefDbObjCatBase");
            }
        }

        public DefDbObjCatBase BaseDb => (DefDbObjCatBase) BaseDefDb;

        /// <summary>
        /// Derived from Transes on first read and kept until ClearCaches resets it.
        /// </summary>
        public List<int> TransesDefNo => _transesDefNos ?? (_transesDefNos = Transes.Select(ut => ut.Trans.TableNo).ToList());

        public List<TransChild> Transes
        {
            get
            {
                // Reads the volatile field once into a local so the null check and the return see
                // the same list.
                var transes = _transes;
                if (transes != null)
                {
                    return transes;
                }
                transes = new List<TransChild>();
                // With no children in the base, an empty list is cached so later reads skip the
                // rebuild.
                if (BaseDb.Transes == null)
                {
                    _transes = transes;
                    return transes;
                }
                // A base child is kept only if the world has a transaction table with that number
                // and the license allows it for this table and install; each kept child pairs the
                // base entry with the world's table.
                foreach (var baseTrans in BaseDb.Transes
                    .Where(tc => World.Transes.ContainsKey(tc.TableNo)))
                {
                    if (LicenseGuard.IsTransLicensed(TableNo, baseTrans.TableNo, World.InstallId))
                    {
                        transes.Add(new TransChild(baseTrans, World.Transes[baseTrans.TableNo]));
                    }
                }
                _transes = transes;
                return transes;
            }
        }

        public bool IsGlobal => BaseDb.IsGlobal;

        public override Field PkField => FieldsFId(FKenns.ObjCatId);

        public override string TableType => LangHelper.T("1879#Katalog");

        public DefDbCatalogBase BaseDbCatalog => (DefDbCatalogBase) BaseDefDb;

        /// <summary>
        /// The type test comes first because BaseDbCatalog casts unconditionally and would throw
        /// InvalidCastException for a base that is not a catalog.
        /// </summary>
        public bool IsTermCat => BaseDefDb is DefDbCatalogBase && BaseDbCatalog.IsTermCat;

        public bool IsTypeCat => BaseDefDb is DefDbCatalogBase && BaseDbCatalog.IsTypeCat;

        public DefDbObjCat ObjTable
        {
            get
            {
                // Returns null for a non-catalog base; otherwise it resolves the catalog's
                // ObjTable number, looking in World.Objects before World.Catalogs, and returns
                // null if neither holds it.
                if (!(BaseDefDb is DefDbCatalogBase))
                {
                    return null;
                }
                if (World.Objects.ContainsKey(BaseDbCatalog.ObjTable))
                {
                    return World.Objects[BaseDbCatalog.ObjTable];
                }
                if (World.Catalogs.ContainsKey(BaseDbCatalog.ObjTable))
                {
                    return World.Catalogs[BaseDbCatalog.ObjTable];
                }
                return null;
            }
        }

        public override Field CatalogPkField => FieldsFId(FKenns.ObjCatId);

        public override bool HasPhysicalTable => true;

        public override List<Field> SortFields => new List<Field> {FieldsFId(FKenns.ObjCatId)};

        /// <summary>
        /// Besides the base caches, drops the child list, its table numbers and all three tag
        /// lookups, so they are rebuilt from BaseDb and World on next use.
        /// </summary>
        public override void ClearCaches()
        {
            base.ClearCaches();
            _transes = null;
            _transesDefNos = null;
            _transesForTagIdDictionary.Clear();
            _transesForTagValueDictionary.Clear();
            _transesForTagIdAndValueDictionary.Clear();
        }

        internal override bool Check()
        {
            return true;
        }

        internal override void Remove(int tableNo)
        {
            // Removes at most the first child with that table number from the cached list,
            // building the list first if needed; nothing happens when none matches.
            var child = Transes.FirstOrDefault(transChild => transChild.Trans.TableNo == tableNo);
            if (child != null)
            {
                Transes.Remove(child);
            }
        }

        public override string ToString()
        {
            return (BaseDefDb is DefDbCatalogBase ? "Catalog: " : "") + base.ToString();
        }

        public override void BuildInternalFields()
        {
            // Base fields go in first and indexes are built before the per-child count columns are
            // added; ResetCaches runs once after every insert.
            foreach (var field in BaseDefDb.InternalFields)
            {
                Insert(new Field(this, field));
            }
            BuildIndexes();
            foreach (
                var baseTrans in
                Transes)
            {
                if (LicenseGuard.IsTransLicensed(TableNo, baseTrans.Trans.TableNo, World.InstallId))
                {
                    // The field id is 100000 plus the child table number, so table 42 gives id
                    // 100042 with column "SC42"; it counts the record's transactions of that table.
                    Insert(new Field(this, (FKenns)((int)FKenns.SpeedUpColumnOffset + baseTrans.Trans.TableNo), baseTrans.Name.LangDbEntry,
                        "SC" + baseTrans.Trans.TableNo, FieldType.SmallNumber, 0, false, true, false, false));
                }
            }
            ResetCaches();
        }

        public List<int> GetTransesForTagId(string tagId)
        {
            // A null tag id is looked up as the empty string.
            tagId = tagId ?? "";
            // Ids over 2048 characters, or any id once the cache holds more than 100 keys, are
            // computed on each call without caching, which caps the cache at 101 entries.
            if (tagId.Length > 2048 || _transesForTagIdDictionary.Count > 100)
            {
                // Each child appears at most once, since Any stops at the first tag with a
                // matching id.
                return Transes.Where(t => t.BaseTransChild.Tags != null && t.BaseTransChild.Tags.Count != 0).
                    Where(transChild => transChild.BaseTransChild.Tags.Tags.Any(t => t.Id == tagId)).Select(transChild => transChild.Trans.TableNo).ToList();
            }
            // The cached list instance itself is returned to every later caller with the same id.
            return _transesForTagIdDictionary.TryGetValueOrCreate(tagId,
                () => Transes.Where(t => t.BaseTransChild.Tags != null && t.BaseTransChild.Tags.Count != 0).
                    Where(transChild => transChild.BaseTransChild.Tags.Tags.Any(t => t.Id == tagId)).
                    Select(transChild => transChild.Trans.TableNo).ToList());
        }

        public List<int> GetTransesForTagValue(string tagValue)
        {
            // Same null handling and caching limits as GetTransesForTagId, but a child's table
            // number is added once per tag whose value matches, so two tags valued "x" on table 42
            // yield [42, 42].
            tagValue = tagValue ?? "";
            if (tagValue.Length > 2048 || _transesForTagValueDictionary.Count > 100)
            {
                var retVal = new List<int>();
                foreach (
                    var transChild in
                    Transes.Where(transChild => transChild.BaseTransChild.Tags != null && transChild.BaseTransChild.Tags.Count != 0)
                    )
                {
                    retVal.AddRange(from fieldTag in transChild.BaseTransChild.Tags.Tags where fieldTag.Value == tagValue select transChild.Trans.TableNo);
                }
                return retVal;
            }
            else
            {
                return _transesForTagValueDictionary.TryGetValueOrCreate(
                tagValue,
                () =>
                {
                    var retVal = new List<int>();
                    foreach (
                        var transChild in
                        Transes.Where(transChild => transChild.BaseTransChild.Tags != null && transChild.BaseTransChild.Tags.Count != 0)
                        )
                    {
                        retVal.AddRange(from fieldTag in transChild.BaseTransChild.Tags.Tags where fieldTag.Value == tagValue select transChild.Trans.TableNo);
                    }
                    return retVal;
                });
            }
        }

        public List<int> GetTransesForTagIdAndValue(string tagId, string tagValue)
        {
            // Both null inputs become empty strings, and the id and value pair is cached under the
            // same length and 100-entry limits; a table number is added once per tag that matches
            // both id and value.
            tagValue = tagValue ?? "";
            tagId = tagId ?? "";
            if (tagValue.Length > 2048 || tagId.Length > 2048 || _transesForTagIdAndValueDictionary.Count > 100)
            {
                var retVal = new List<int>();
                foreach (
                    var transChild in
                    Transes)
                {
                    if (transChild.BaseTransChild.Tags != null && transChild.BaseTransChild.Tags.Count != 0)
                    {
                        retVal.AddRange(from fieldTag in transChild.BaseTransChild.Tags.Tags.Where(t => t.Id == tagId).Where(
                                    fieldTag => fieldTag.Value == tagValue)
                                        select transChild.Trans.TableNo);
                    }
                }
                return retVal;
            }
            else
            {
                var key = new Tuple<string, string>(tagId, tagValue);
                return _transesForTagIdAndValueDictionary.TryGetValueOrCreate(
                key,
                () =>
                {
                    var retVal = new List<int>();
                    foreach (
                        var transChild in
                        Transes)
                    {
                        if (transChild.BaseTransChild.Tags != null && transChild.BaseTransChild.Tags.Count != 0)
                        {
                            retVal.AddRange(from fieldTag in transChild.BaseTransChild.Tags.Tags.Where(t => t.Id == tagId).Where(
                                        fieldTag => fieldTag.Value == tagValue)
                                            select transChild.Trans.TableNo);
                        }
                    }
                    return retVal;
                });
            }
        }

        public bool IsTransPhysicalChild(int tableNo)
        {
            // A table that is not a listed child gives false; for catalogs every listed child
            // counts as physical, and for objects only those whose mode is not TypeCatalog do.
            var trans = Transes.FirstOrDefault(t => t.Trans.TableNo == tableNo);
            if (trans == null)
            {
                return false;
            }
            if (!(this is DefDbObject))
            {
                return true;
            }
            return trans.TransFromTypeCatalog != TransFromTypeCatalogMode.TypeCatalog;
        }
    }
}
