/*
 * Defines a table definition whose rows refer to a parent object, with optional mirror settings
 * given by MirrorTrans and MirrorParentObject. InternalFields builds and caches parent-link
 * columns on top of the common fields. It adds extra link columns for the DMS link table and an
 * X-prefixed set when MirrorTrans is set. XInternalFields derives a second cached list by copying
 * each internal field and remapping its FId. AssertTable warns about missing position fields
 * before running the base checks, and Copy clones the definition including its UTranses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.DefLib.Common;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Db.Impl
{

    [LanronoSerializable]
    public class DefDbTransBase : DefDb
    {
        #region Privatfelder

        /// <summary>
        /// Cache for InternalFields, built on first read. Nothing in this class clears it, so
        /// changes to MirrorTrans, ParentObject, MirrorParentObject or TableNo after that read do
        /// not show.
        /// </summary>
        [NonSerialized]
        [LanronoNonSerialized]
        private Field[] _internalFields;

        /// <summary>
        /// Cache for XInternalFields, derived from InternalFields and likewise never reset here.
        /// </summary>
        [NonSerialized]
        [LanronoNonSerialized]
        private Field[] _xInternalFields;

        #endregion

        #region ctor

        /// <summary>
        /// Sets FirstShown to Last, the value its DefaultValue declares. A new instance and one
        /// deserialized from XML that omits the attribute therefore both hold Last.
        /// </summary>
        public DefDbTransBase()
        {
            FirstShown = FirstShown.Last;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Used as the catalog of PARID, but only when MirrorTrans is also non-zero; 0 leaves PARID
        /// a plain string.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public int ParentObject { get; set; }

        /// <summary>
        /// Used as the catalog of XPARID when non-zero; it has no effect unless MirrorTrans is set.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute]
        public int MirrorParentObject { get; set; }

        /// <summary>
        /// Non-zero marks the table as a mirror, which is what IsMirrorTrans reports and what adds
        /// the X-prefixed internal fields.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute]
        public int MirrorTrans { get; set; }

        [XmlIgnore]
        public bool IsMirrorTrans => MirrorTrans != 0;

        public UTransChild[] UTranses { get; set; }

        /// <summary>
        /// Each entry is written as a SortField element. Copy hands this same list to the clone
        /// rather than copying it.
        /// </summary>
        [XmlArrayItem(ElementName = "SortField")]
        // ReSharper disable once InconsistentNaming
        public List<int> SortFields { get; set; }

        [XmlAttribute]
        [DefaultValue(FirstShown.Last)]
        public FirstShown FirstShown { get; set; }

        /// <summary>
        /// Starts from a copy of CommonInternalFields and appends PARG, PARID, PARTBL, OTRM and UC.
        /// The DMS link table also gets LINKM, LINKT and LINKG, and mirrors get four X-fields.
        /// Example: a non-mirror ordinary table returns the common fields plus 5, and a mirrored
        /// DMS link table returns the common fields plus 12.
        /// </summary>
        [XmlIgnore]
        public override Field[] InternalFields
        {
            get
            {
                if (_internalFields != null) return _internalFields;
                // Double-checked locking, so only one thread builds the array and later reads skip
                // the lock.
                lock (this)
                {
                    if (_internalFields != null) return _internalFields;
                    var internalFields = CommonInternalFields.ToList();

                    // PARID is a string of length 65, since Math.Max(50, 65) is 65.
                    var parentIdField = new Field(FKenns.ParentId, new MultiLangStringLangId(1849, "Objekt-ID"), "PARID", FieldType.String, Math.Max(50, 65), true, false, false, false, false, true);
                    // ParentObject alone does not make PARID a catalog; a non-mirror table keeps
                    // it as a plain string.
                    if (MirrorTrans != 0 && ParentObject != 0)
                    {
                        parentIdField.FieldType = FieldType.Catalog;
                        parentIdField.Catalog = ParentObject;
                    }

                    internalFields.AddRange(new List<Field>
                    {
                        new Field(FKenns.ParentUniqueId, new MultiLangStringLangId(3258, "Objekt-GUID"),
                            "PARG", FieldType.Guid, 0, true, false, false, false, false, true),
                        parentIdField,
                        new Field(FKenns.ParentTableNo, new MultiLangStringLangId(3269, "Tabellennummer-Parent"),
                            "PARTBL", FieldType.SmallNumber, 0, true, false, false, false, false, true),
                        new Field(FKenns.OtransMandatorId, new MultiLangStringLangId(3255, "Mandant OTrans"),
                            "OTRM", FieldType.SmallNumber, 0, true, true, false, false, false, true),
                        new Field(FKenns.AsUTransCount, new MultiLangStringLangId(3788, "Anzahl Vorkommen als UTrans"),
                            "UC", FieldType.SmallNumber, 0, false, false, false, false, false, true)
                    });

                    if (TableNo == NamedTables.TransDmsLink)
                    {
                        internalFields.Add(new Field(FKenns.DmsLinkZugeordneterMandant, new MultiLangStringLangId(3789, "Zugeordneter Mandant"), "LINKM", FieldType.SmallNumber, 0, true, false, false, false, false, true));
                        internalFields.Add(new Field(FKenns.DmsLinkZugeordneteTabelle, new MultiLangStringLangId(3790, "Zugeordnete Tabelle"), "LINKT", FieldType.SmallNumber, 0, true, false, false, false, false, true));
                        internalFields.Add(new Field(FKenns.DmsLinkZugeordGuid, new MultiLangStringLangId(3791, "Zugeordnete GUID"), "LINKG", FieldType.Guid, 0, true, false, false, false, false, true));
                    }

                    // Non-mirror tables stop here and cache the list; the X-fields below exist
                    // only when MirrorTrans is non-zero.
                    if (MirrorTrans == 0)
                    {
                        _internalFields = internalFields.ToArray();
                        return _internalFields;
                    }

                    internalFields.Add(new Field(FKenns.XmandatorId, new MultiLangStringLangId(3261, "Mandantenspalte"),
                        "XM", FieldType.SmallNumber, 0, true, false, false, false, false, true));

                    internalFields.Add(new Field(FKenns.XparentUniqueId,
                        new MultiLangStringLangId(3258, "Objekt-GUID"), "XPARG", FieldType.Guid, 0, true, false, false, false,
                        false, true));

                    internalFields.Add(new Field(FKenns.XparentTableNo,
                        new MultiLangStringLangId(3269, "Tabellennummer-Parent"), "XPARTBL", FieldType.SmallNumber, 0, true, false, false,
                        false, false, true));

                    // XPARID has the same shape as PARID, a string of length 65. It becomes a
                    // catalog of MirrorParentObject when that is set, regardless of ParentObject.
                    var xparendIdField = new Field(FKenns.XparentId,
                        new MultiLangStringLangId(3259, "Parent-Id"), "XPARID", FieldType.String, Math.Max(50, 65), true, false, false,
                        false, false, true);
                    if (MirrorParentObject != 0)
                    {
                        xparendIdField.FieldType = FieldType.Catalog;
                        xparendIdField.Catalog = MirrorParentObject;
                    }
                    internalFields.Add(xparendIdField);    

                    _internalFields = internalFields.ToArray();
                    return _internalFields;
                }
            }
        }

        /// <summary>
        /// Builds one copy per internal field, in the same order, with its FId replaced by what
        /// Utils.MainFieldsFId returns for the original. Copying first keeps the cached
        /// InternalFields entries unchanged.
        /// </summary>
        [XmlIgnore]
        public override Field[] XInternalFields
        {
            get
            {
                if (_xInternalFields != null) return _xInternalFields;
                lock (this)
                {
                    if (_xInternalFields != null) return _xInternalFields;
                    var xFields = new List<Field>();
                    // Reading InternalFields can take the lock on this again; Monitor locks are
                    // reentrant, so the same thread does not deadlock.
                    var internalFields = InternalFields;
                    // A null list is returned as null and nothing is cached, so the next read
                    // tries again.
                    if (internalFields == null) return null;
                    foreach (var @field in internalFields)
                    {
                        var f = @field.Copy();
                        f.FId = (int)Utils.MainFieldsFId((FKenns)@field.FId); 
                        xFields.Add(f);
                    }
                    var returnValue = xFields.ToArray();
                    _xInternalFields = returnValue;
                    return returnValue;
                }
            }
        }

        #endregion

        #region Assert

        /// <summary>
        /// Checks PosId, PosListName and PosBeginOn, each as a warning, then runs the base checks.
        /// Every check runs regardless of earlier results, so all problems land in problemList in
        /// one pass, and the result is false if any check returned false.
        /// </summary>
        public override bool AssertTable(DefProblemList problemList, Dictionary<int, DefDb> allDefDbs)
        {
            var rtnVal = AssertField((int) FKenns.PosId, "Bewegungs-ID", "Feld muss auf Bewegungen vorhanden sein",
                DefProblem.DefProblemType.Warning, problemList);

            if (!AssertField((int) FKenns.PosListName, "Bewegungs-Bezeichnung",
                "Feld muss auf Bewegungen vorhanden sein", DefProblem.DefProblemType.Warning, problemList)) rtnVal = false;

            if (!AssertField((int) FKenns.PosBeginOn, "Bewegungs-Beginn am",
                "Feld muss auf Bewegungen vorhanden sein", DefProblem.DefProblemType.Warning, problemList)) rtnVal = false;

            if (!base.AssertTable(problemList, allDefDbs)) rtnVal = false;

            return rtnVal;
        }

        #endregion

        /// <summary>
        /// Clones like the object variant and also copies FirstShown, the mirror settings and
        /// ParentObject. SortFields and CompoundIndexes are shared by reference, and neither field
        /// cache is copied, so the clone rebuilds both on first read.
        /// </summary>
        public override DefDb Copy()
        {
            var dbtrans = new DefDbTransBase();

            dbtrans.CompoundIndexes = CompoundIndexes;
            dbtrans.DBTable = DBTable != null ? string.Copy(DBTable) : null;
            dbtrans.FraudHash = FraudHash;
            dbtrans.Hash = Hash;
            dbtrans.IsSystemTable = IsSystemTable;
            dbtrans.Name = Name == null ? null : Name.Copy();
            dbtrans.PackageId = PackageId;
            dbtrans.Plural = Plural == null ? null : Plural.Copy();
            dbtrans.Singular = Singular == null ? null : Singular.Copy();
            dbtrans.TableNo = TableNo;
            dbtrans.Tags = Tags?.Copy();
            dbtrans.FirstShown = FirstShown;
            dbtrans.MirrorParentObject = MirrorParentObject;
            dbtrans.MirrorTrans = MirrorTrans;
            dbtrans.ParentObject = ParentObject;
            dbtrans.SortFields = SortFields;

            var listfds = new System.Collections.Generic.List<Field>();
            // Fields must be non-null here; each field is duplicated through its own Copy.
            foreach (var f in Fields)
            {
                listfds.Add(f.Copy());
            }
            dbtrans.Fields = listfds.ToArray();

            // Drawn Fields
            if (DrawnFields != null)
            {
                dbtrans.DrawnFields = new DbDrawnField[DrawnFields.Length];
                int i = 0;
                foreach (DbDrawnField dr in DrawnFields)
                {
                    dbtrans.DrawnFields[i++] = dr.Copy();
                }
            }

            // With no UTranses the clone keeps its default; otherwise each entry is copied in
            // order.
            if (UTranses == null) return dbtrans;
            {
                var listut = new System.Collections.Generic.List<UTransChild>();
                foreach (var u in UTranses)
                {
                    listut.Add(u.Copy());
                }

                dbtrans.UTranses = listut.ToArray();
            }

            return dbtrans;
        }

    }
}
