/*
 * Describes a movement table in the definition world. It wraps a DefDbTransBase and exposes its
 * sub-movements, sort fields and key fields, and it builds its own field list. A mirror movement
 * is held as two instances. The constructor first builds the unmirrored side. A second
 * construction, passing that instance, switches to the mirror table number and links both sides
 * and their parent catalogs. BuildInternalFields then inserts the base internal fields and swaps
 * the mandator and parent ids with their X partners on the mirroring side. It also adds one
 * counter field for each licensed sub-movement. Most derived lists are built on first access and
 * kept afterwards, and tag lookups over sub-movements go through three caches with a size limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.DefLib.Core.Interfaces;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;
using CyroTix.Toolkit.License;
using Field = CyroTix.DefLib.Access.Db.Field;

namespace CyroTix.DefLib.Access.Db.Impl
{
    public sealed class DefDbTrans : DefDb
    {
        /// <summary>
        /// Filled on the first AllowedUTranses call and returned unchanged after that.
        /// </summary>
        [LanronoNonSerialized] private List<int> _allowedUTranses;
        [LanronoNonSerialized] private List<DefDbUTrans> _assignedUtrans;
        private readonly DefDbTransBase _baseTrans;

        [LanronoNonSerialized] private List<Field> _sortFields;
        private List<UTransChild> _utranses;

        /// <summary>
        /// The three tag caches are created on their first lookup. The count properties read them
        /// directly, so a lookup of the matching kind must run before a count is read.
        /// </summary>
        [LanronoNonSerialized] private volatile ThreadSafeDictionary<Tuple<string, string>, List<int>> _utransesForTagIdAndValueDictionary;
        [LanronoNonSerialized] private volatile ThreadSafeDictionary<string, List<int>> _utransesForTagIdDictionary;
        [LanronoNonSerialized] private volatile ThreadSafeDictionary<string, List<int>> _utransesForTagValueDictionary;

        /// <summary>
        /// Number of keys at which each tag cache stops flagging new results for insertion.
        /// </summary>
        public const int MaxCacheSize = 100;

        /// <summary>
        /// baseDefDb must be a DefDbTransBase, or this throws ArgumentException. With
        /// isFirstPartOfMirrorTrans set, the instance is its own unmirrored side and takes its
        /// parent from ParentObject.
        /// </summary>
        public DefDbTrans(DefDbWorld world, CyroTix.DefLib.Core.Db.DefDb baseDefDb, bool isFirstPartOfMirrorTrans = false, DefDbTrans unmirroredTrans = null)
            : base(world, baseDefDb)
        {
            if (!(baseDefDb is DefDbTransBase))
                throw new ArgumentException("baseDefDb is not of type DefDbTransBase");
            _baseTrans = baseDefDb as DefDbTransBase;
            if (isFirstPartOfMirrorTrans)
            {
                UnmirroredTrans = this;

                if (World.Tables.ContainsKey(_baseTrans.ParentObject))
                    UnmirroredParent = World.Tables[_baseTrans.ParentObject] as DefDbObjCat;
            }
            // Without an unmirrored partner, or for a base that is not a mirror movement, the
            // mirror setup is skipped and TableNo stays at the number the base constructor set.
            if (unmirroredTrans == null)
                return;
            if (!_baseTrans.IsMirrorTrans)
                return;
            // Switching TableNo to the mirror number is how OtherSideParent later tells the two
            // sides apart.
            TableNo = _baseTrans.MirrorTrans;
            IsMirroringTrans = true;
            UnmirroredTrans = unmirroredTrans;

            if (World.Tables.ContainsKey(_baseTrans.ParentObject))
                UnmirroredParent = World.Tables[_baseTrans.ParentObject] as DefDbObjCat;

            // This instance is both the mirroring side and its own MirroredTrans. Each parent
            // stays null if its table is absent or is not a DefDbObjCat, because the as cast
            // yields null.
            MirroredTrans = this;

            if (World.Tables.ContainsKey(_baseTrans.MirrorParentObject))
                MirroredParent = World.Tables[_baseTrans.MirrorParentObject] as DefDbObjCat;
        }

        public override string TableType
        {
            get { return LangHelper.T("1880#Bewegung"); }
        }

        public List<DefDbTrans> Successors
        {
            get
            {
                // A successor is any movement that holds field id 21000 plus this table number.
                // For TableNo 12, that is any movement with field 21012. The list is recomputed on
                // every read.
                return World.Transes.Values.Where(item => item.FieldsFId(21000 + TableNo) != null).ToList();
            }
        }

        public List<DefDbTrans> Predecessors
        {
            get
            {
                // Evaluates Successors for every movement in the world, so each read walks the
                // successor lists of all movements.
                return World.Transes.Values.Where(item => item.Successors.Contains(this)).ToList();
            }
        }

        public Field UtransJoinField
        {
            get
            {
                // Returns field 20000 plus the table number, for example 20012 for table 12, or
                // null if this movement has no such field.
                if (FieldsFId(20000 + TableNo) != null)
                    return FieldsFId(20000 + TableNo);
                return null;
            }
        }

        public DefDbTransBase BaseDb
        {
            get { return (DefDbTransBase) BaseDefDb; }
        }

        public List<UTransChild> UTranses
        {
            get
            {
                // Built once. Only base children whose table number is present in the world's
                // UTranses are wrapped, and after that only Remove changes the list.
                if (_utranses != null) return _utranses;
                _utranses = new List<UTransChild>();
                if (BaseDb.UTranses == null) return _utranses;
                foreach (var c in BaseDb.UTranses)
                    if (World.UTranses.ContainsKey(c.TableNo))
                        _utranses.Add(new UTransChild(c, World.UTranses[c.TableNo]));
                return _utranses;
            }
        }

        public override Field CatalogPkField
        {
            get { return FieldsFId(FKenns.TransId); }
        }

        public override Field PkField
        {
            get { return FieldsFId(FKenns.TransId); }
        }

        /// <summary>
        /// Order of preference: the base sort ids that resolve to fields, then description and trans
        /// id, and as a last resort field 1000, which is added even if it resolves to null.
        /// </summary>
        public override List<Field> SortFields
        {
            get
            {
                if (_sortFields != null) return _sortFields;
                _sortFields = new List<Field>();
                if (BaseDb.SortFields != null)
                    foreach (var n in BaseDb.SortFields)
                    {
                        var @field = FieldsFId(n);
                        if (@field != null)
                            _sortFields.Add(@field);
                    }
                // These fallbacks apply only when no base sort id resolved to a field.
                if (_sortFields.Count == 0)
                {
                    var @field = FieldsFId(FKenns.TransDescr);
                    if (@field != null)
                        _sortFields.Add(@field);
                    @field = FieldsFId(FKenns.TransId);
                    if (@field != null)
                        _sortFields.Add(@field);
                }
                if (_sortFields.Count == 0)
                    _sortFields.Add(FieldsFId(FKenns.PrimaryKey));
                return _sortFields;
            }
        }

        public override bool HasPhysicalTable
        {
            get { return true; }
        }

        public override FirstShown FirstShown
        {
            get { return _baseTrans.FirstShown; }
        }

        public List<int> AllowedUTranses(Func<string, DefDbObjCat, DefDbTrans, bool> uTransAllowed)
        {
            // The predicate is consulted only on the first call. Every later call returns that
            // first result, whatever delegate is passed.
            if (_allowedUTranses != null) return _allowedUTranses;
            _allowedUTranses = new List<int>();
            foreach (var utc in UTranses)
                if (uTransAllowed(World.InstallId, utc.UTrans.Parent, utc.UTrans.Child))
                    _allowedUTranses.Add(utc.UTrans.TableNo);
            return _allowedUTranses;
        }

        public List<int> GetUTransesForTagId(string tagId)
        {
            // For a tag not yet cached, the factory scans the sub-movements that carry any tags
            // and collects the table numbers of those whose tags contain tagId. An unknown tag
            // yields an empty list.
            _utransesForTagIdDictionary = _utransesForTagIdDictionary ?? new ThreadSafeDictionary<string, List<int>>();
            return _utransesForTagIdDictionary.TryGetValueOrCreate(tagId,
                (out bool insert) =>
                    {
                        // insert turns false once the cache already holds MaxCacheSize keys. With
                        // 100 keys stored, a new tag is still answered but is not flagged for
                        // insertion.
                        if (_utransesForTagIdDictionary.Count >= MaxCacheSize)
                            insert = false;
                        else
                            insert = true;

                        var id = new List<int>();
                        foreach (UTransChild t in UTranses.Where(t =>
                            t.BaseUTransChild.Tags != null && t.BaseUTransChild.Tags.Count > 0))
                            if (t.BaseUTransChild.Tags.Contains(tagId))
                                id.Add(t.UTrans.TableNo);

                        return id;
                    });

        }

        public List<int> GetUTransesForTagValue(string tagValue)
        {
            // Uses the same scheme as the tag id cache, but matches sub-movements by tag value
            // through ContaintsValue.
            _utransesForTagValueDictionary = _utransesForTagValueDictionary ?? new ThreadSafeDictionary<string, List<int>>();

            return _utransesForTagValueDictionary.TryGetValueOrCreate(tagValue,
                (out bool insert) =>
                    {
                        if (_utransesForTagValueDictionary.Count >= MaxCacheSize)
                            insert = false;
                        else
                            insert = true;

                        if (_utransesForTagValueDictionary.ContainsKey(tagValue))
                            return _utransesForTagValueDictionary[tagValue];

                        var id = new List<int>();
                        foreach (var t in UTranses.Where(t =>
                             t.BaseUTransChild.Tags != null && t.BaseUTransChild.Tags.Count > 0))
                            if (t.BaseUTransChild.Tags.ContaintsValue(tagValue))
                                id.Add(t.UTrans.TableNo);

                        return id;
                    }
                );
        }

        public List<int> GetUTransesForTagIdAndValue(string tagId, string tagValue)
        {
            // Keyed by the (tagId, tagValue) pair, so one id with two different values takes two
            // cache entries. Matching uses ContaintsIdAndValue.
            _utransesForTagIdAndValueDictionary = _utransesForTagIdAndValueDictionary ?? new ThreadSafeDictionary<Tuple<string, string>, List<int>>();
            return _utransesForTagIdAndValueDictionary.TryGetValueOrCreate(new Tuple<string, string>(tagId, tagValue),
                (out bool insert) =>
                    {
                        if (_utransesForTagIdAndValueDictionary.Count >= MaxCacheSize)
                            insert = false;
                        else
                            insert = true;

                        var id = new List<int>();
                        foreach (UTransChild t in UTranses.Where(t =>
                            t.BaseUTransChild.Tags != null && t.BaseUTransChild.Tags.Count > 0))
                            if (t.BaseUTransChild.Tags.ContaintsIdAndValue(tagId, tagValue))
                                id.Add(t.UTrans.TableNo);

                        return id;
                    });

        }

        public override void BuildInternalFields()
        {
            // Every base internal field is wrapped for this table before the mirror fix-up,
            // because the fix-up looks these fields up.
            foreach (var field in BaseDefDb.InternalFields)
                Insert(new Field(this, field));
            //fixup mirrored side
            if (IsMirroringTrans && Fields != null)
            {
                // On the mirroring side all eight id fields must exist, because First throws
                // InvalidOperationException otherwise. Each plain id then trades field ids with
                // its X partner. For example, the field that held MandatorId answers to
                // XmandatorId, and the same happens for parent id, parent table number and parent
                // unique id.
                var mandatorIdField = Fields.First(f => f.FId == (int)FKenns.MandatorId);
                var xmandatorIdField = Fields.First(f => f.FId == (int)FKenns.XmandatorId);
                var parentIdField = Fields.First(f => f.FId == (int)FKenns.ParentId);
                var xparentIdField = Fields.First(f => f.FId == (int)FKenns.XparentId);
                var parentTableNoField = Fields.First(f => f.FId == (int)FKenns.ParentTableNo);
                var xparentTableNoField = Fields.First(f => f.FId == (int)FKenns.XparentTableNo);
                var parentUniqueIdField = Fields.First(f => f.FId == (int)FKenns.ParentUniqueId);
                var xparentUniqueIdField = Fields.First(f => f.FId == (int)FKenns.XparentUniqueId);
                // All eight fields are fetched before any id is rewritten. A search run after a
                // rewrite would find an already swapped field.
                mandatorIdField.FId = (int)FKenns.XmandatorId;
                xmandatorIdField.FId = (int)FKenns.MandatorId;
                parentIdField.FId = (int)FKenns.XparentId;
                xparentIdField.FId = (int)FKenns.ParentId;
                parentTableNoField.FId = (int)FKenns.XparentTableNo;
                xparentTableNoField.FId = (int)FKenns.ParentTableNo;
                parentUniqueIdField.FId = (int)FKenns.XparentUniqueId;
                xparentUniqueIdField.FId = (int)FKenns.ParentUniqueId;
            }

            // Each licensed sub-movement gets a virtual table field with id 100000 plus its table
            // number and column "SC" plus that number. For sub-movement 7 that is 100007 and
            // "SC7"; it counts the record's sub-movements of that table.
            if (UTranses != null)
                foreach (var uTrans in UTranses.Where(uTrans =>
                                    LicenseGuard.IsTransLicensed(uTrans.UTrans.Parent.TableNo,
                                        uTrans.UTrans.Child.TableNo, World.InstallId)))
                {
                    Insert(new Field(this, (FKenns)((int)FKenns.SpeedUpColumnOffset + uTrans.UTrans.TableNo), uTrans.Name.LangDbEntry,
                                     "SC" + uTrans.UTrans.TableNo, FieldType.SmallNumber, 0, false, true, false, false));
                }
            // Runs after every insert and id swap, so index building and the cache reset both work
            // on the final field list.
            BuildIndexes();
            ResetCaches();
        }

        public override string ToString()
        {
            return "Trans: " + base.ToString();
        }

        internal override bool Check()
        {
            return true;
        }

        internal override void Remove(int tableNo)
        {
            // Drops only the first cached sub-movement with that table number. If UTranses has not
            // been built yet, reading it builds the list first.
            UTransChild target =
                UTranses.FirstOrDefault(transChild => transChild.UTrans.TableNo == tableNo);
            if (target != null)
                UTranses.Remove(target);
        }

        public bool IsDoubleSidedTrans
        {
            get
            {
                // True only when both sides are set. The mirroring instance sets both in its
                // constructor, while the first part gets MirroredTrans only through the internal
                // setter.
                return (MirroredTrans != null) && (UnmirroredTrans != null);
            }
        }

        /// <summary>
        /// Maps a mandator, parent id, parent table or parent guid id to its X counterpart and back, then
        /// reads it from the other side. Other ids pass through unchanged. The side being read must
        /// be set, or this throws.
        /// </summary>
        public IField MainFieldsFId(FKenns fkenn)
        {
            var t = fkenn;
            if (fkenn == FKenns.XmandatorId)
                t = FKenns.MandatorId;
            if (fkenn == FKenns.XparentId)
                t = FKenns.ParentId;
            if (fkenn == FKenns.XparentTableNo)
                t = FKenns.ParentTableNo;
            if (fkenn == FKenns.XparentUniqueId)
                t = FKenns.ParentUniqueId;

            if (fkenn == FKenns.MandatorId)
                t = FKenns.XmandatorId;
            if (fkenn == FKenns.ParentId)
                t = FKenns.XparentId;
            if (fkenn == FKenns.ParentTableNo)
                t = FKenns.XparentTableNo;
            if (fkenn == FKenns.ParentUniqueId)
                t = FKenns.XparentUniqueId;

            // Reads from the unmirrored instance when this is the mirroring side, and from
            // MirroredTrans otherwise. For example, asking the mirroring side for MandatorId reads
            // field XmandatorId on the unmirrored movement.
            return IsMirroringTrans ? UnmirroredTrans.IFieldsFId((int)t) : MirroredTrans.IFieldsFId((int)t);
        }

        public bool IsMirroringTrans { get; set; }
        public DefDbTrans UnmirroredTrans { get; }
        public DefDbTrans MirroredTrans { get; internal set; }

        public DefDbObjCat UnmirroredParent { get; }
        public DefDbObjCat MirroredParent { get; internal set; }

        public DefDbObjCat OtherSideParent
        {
            get
            {
                // If TableNo still equals the base number, this is not the mirror-numbered
                // instance, so it answers with MirroredParent. The mirror-numbered instance
                // answers with UnmirroredParent.
                return TableNo == BaseDb.TableNo ? AliasTransParent : DbTransParent;
            }
        }

        private DefDbObjCat DbTransParent
        {
            get
            {
                return UnmirroredParent;
            }
        }

        private DefDbObjCat AliasTransParent
        {
            get
            {
                return MirroredParent;
            }
        }

        public int UTransesTagIdCacheCount
        {
            get
            {
                return _utransesForTagIdDictionary.Count;
            }
        }

        public int UTransesTagValueCacheCount
        {
            get
            {
                return _utransesForTagValueDictionary.Count;
            }
        }

        public int UTransesTagIdValueCacheCount
        {
            get
            {
                return _utransesForTagIdAndValueDictionary.Count;
            }
        }

        public List<DefDbUTrans> AssignedUTrans
        {
            get
            {
                if (_assignedUtrans != null)
                return _assignedUtrans;

                _assignedUtrans = new List<DefDbUTrans>();

                // Collects, once, every sub-movement whose child table is this movement. They are
                // taken from the world that CreateDefDbWorld returns.
                foreach (var keyValuePair in DefDbWorld.CreateDefDbWorld().UTranses)
                {
                    if (keyValuePair.Value.Child.TableNo == TableNo)
                        _assignedUtrans.Add(keyValuePair.Value);
                }

                return _assignedUtrans;
            }
        }
    }
}
