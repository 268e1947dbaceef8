/*
 * Defines a sub-transaction table that refers, by table number, to a parent object or catalog, an
 * upper transaction (OTrans) and a child transaction. A static constructor builds one internal
 * field array for the type: the common internal fields tagged with a UTransFieldOrigin, plus link
 * fields for both transactions and the parent. AssertTable adds existence and kind checks for the
 * three references on top of the base checks. Copy builds a new instance from this one's settings,
 * references and fields.
 */
namespace CyroTix.DefLib.Core.Db.Impl
{
	using Common;
	using Common.Enum;
	using MultiLang;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;
	using Framework.Serialization;

	[LanronoSerializable]
	public class DefDbUTransBase : DefDb
	{
		/// <summary>
		/// Parent, Child and OTrans are table numbers; AssertTable expects Parent to name an object
		/// or catalog table, and Child and OTrans to name transaction tables.
		/// </summary>
		public int Parent { get; set; }

		public int Child { get; set; }

		public int OTrans { get; set; }

		/// <summary>
		/// Built once in the static constructor and returned by InternalFields for every instance,
		/// so all sub-transaction tables share the same Field objects; a change to one of them
		/// shows in all.
		/// </summary>
		private static readonly Field[] InternalUTransFields;

		static DefDbUTransBase()
		{
			var noOwnFields = new List<Field>();
			// Guid, TableNo, XparentId and XparentTableNo become Global; every other common
			// internal field becomes Child.
			foreach (var fId in CommonInternalFields)
				noOwnFields.Add(new Field(fId.FId, fId.Name, fId.ColumnName, fId.FieldType, fId.Length, (fId.FId == (int)FKenns.Guid || fId.FId == (int)FKenns.TableNo || fId.FId == (int)FKenns.XparentId ||
				                                                                                         fId.FId == (int)FKenns.XparentTableNo) ? UTransFieldOrigin.Global : UTransFieldOrigin.Child));
			// The Link fields describe the upper and child transaction rows. The last three
			// describe the parent as Child fields. ParentId has length Math.Max(50, 65) = 65, so
			// it fits an object id or a catalog description.
			noOwnFields.AddRange(new List<Field>{
						new Field(FKenns.OtransGuid,            new MultiLangStringLangId(3257, "GUID-Otrans"), InternalFieldNames.OtransGuid,          FieldType.Guid, 0, UTransFieldOrigin.Link),
						new Field(FKenns.OtransTableNo,         new MultiLangStringLangId(3276, "Tabellennummer-OTrans"), InternalFieldNames.OtransTableNo,       FieldType.SmallNumber, 0, UTransFieldOrigin.Link),
						new Field(FKenns.OtransParentGuid,      new MultiLangStringLangId(3271, "GUID-OTrans Parent"), InternalFieldNames.OtransParentGuid,    FieldType.Guid, 0, UTransFieldOrigin.Link),
						new Field(FKenns.OtransParentTableNo,   new MultiLangStringLangId(3278, "Tabellennummer OTrans Parent"), InternalFieldNames.OtransParentTableNo, FieldType.SmallNumber, 0, UTransFieldOrigin.Link),
						new Field(FKenns.OtransMandatorId,      new MultiLangStringLangId(3255, "Mandant OTrans"), InternalFieldNames.OtransMandatorId,    FieldType.SmallNumber, 0, UTransFieldOrigin.Link),
						new Field(FKenns.UtransSortOrder,       new MultiLangStringLangId(3270, "Reihenfolge, in der die UTrans vorliegen"), InternalFieldNames.UtransSortOrder,     FieldType.SmallNumber, 0, UTransFieldOrigin.Link),

						new Field(FKenns.ChildTransTableNo,         new MultiLangStringLangId(3784, "Tabellennummer-UTrans"), InternalFieldNames.ChildTransTableNo,       FieldType.SmallNumber, 0, UTransFieldOrigin.Link),
						new Field(FKenns.ChildTransParentGuid,      new MultiLangStringLangId(3785, "GUID-UTrans Parent"), InternalFieldNames.ChildTransParentGuid,    FieldType.Guid, 0, UTransFieldOrigin.Link),
						new Field(FKenns.ChildTransParentTableNo,   new MultiLangStringLangId(3786, "Tabellennummer UTrans Parent"), InternalFieldNames.ChildTransParentTableNo, FieldType.SmallNumber, 0, UTransFieldOrigin.Link),
						new Field(FKenns.ChildTransMandatorId,      new MultiLangStringLangId(3787, "Mandant UTrans"), InternalFieldNames.ChildTransMandatorId,    FieldType.SmallNumber, 0, UTransFieldOrigin.Link),
						new Field(FKenns.ChildTransGuid,            new MultiLangStringLangId(5738, "Kind Bewegungs Guid"), InternalFieldNames.ChildTransGuid,          FieldType.Guid, 0, UTransFieldOrigin.Link),

						new Field(FKenns.ParentUniqueId,        new MultiLangStringLangId(3258, "Objekt-GUID"), InternalFieldNames.ParentGuid,        FieldType.Guid,   0,                    UTransFieldOrigin.Child),
						new Field(FKenns.ParentId,              new MultiLangStringLangId(3259, "Parent-Id"), InternalFieldNames.ParentId,          FieldType.String, Math.Max(Constants.ObjIdLength, Constants.CatDescriptionLength), UTransFieldOrigin.Child),
						new Field(FKenns.ParentTableNo,         new MultiLangStringLangId(3269, "Tabellennummer-Parent"), InternalFieldNames.ParentTableNo,     FieldType.SmallNumber, 0,                    UTransFieldOrigin.Child),
					});
			InternalUTransFields = noOwnFields.ToArray();
		}

		[XmlIgnore]
		public override Field[] InternalFields
		{
			// Returns the shared static array itself, not a copy.
			get { return InternalUTransFields; }
		}

		public override bool AssertTable(DefProblemList problemList, Dictionary<int, DefDb> allDefDbs)
		{
			// When the base checks fail, the reference checks are skipped.
			if (!base.AssertTable(problemList, allDefDbs))
				return false;

			// Without a table map, the three references cannot be looked up, so only the base
			// checks count.
			if (allDefDbs == null) return true;

			// Each reference gives either a "not found" error or, if present, a wrong-kind error.
			// Errors go only into problemList; the result stays true.
			if (!allDefDbs.ContainsKey(OTrans))
				problemList.Add(new DefProblem { TableNo = this.TableNo, TableNo2 = OTrans, FileLabel = this.Name, ProblemType = DefProblem.DefProblemType.Error, Message = "Oberbewegung wurde nicht gefunden.", Section = DefProblem.ProblemSections.DefDb });
			else if (!(allDefDbs[OTrans] is DefDbTransBase))
				problemList.Add(new DefProblem { TableNo = this.TableNo, TableNo2 = OTrans, FileLabel = this.Name, ProblemType = DefProblem.DefProblemType.Error, Message = "Oberbewegung ist keine Bewegung.", Section = DefProblem.ProblemSections.DefDb });
			if (!allDefDbs.ContainsKey(Parent))
				problemList.Add(new DefProblem { TableNo = this.TableNo, TableNo2 = Parent, FileLabel = this.Name, ProblemType = DefProblem.DefProblemType.Error, Message = "Elternobjekt/-Katalog wurde nicht gefunden.", Section = DefProblem.ProblemSections.DefDb });
			else if (!(allDefDbs[Parent] is DefDbObjCatBase))
				problemList.Add(new DefProblem { TableNo = this.TableNo, TableNo2 = Parent, FileLabel = this.Name, ProblemType = DefProblem.DefProblemType.Error, Message = "Elternobjekt/-Katalog ist kein Objekt oder Katalog.", Section = DefProblem.ProblemSections.DefDb });
			if (!allDefDbs.ContainsKey(Child))
				problemList.Add(new DefProblem { TableNo = this.TableNo, TableNo2 = Child, FileLabel = this.Name, ProblemType = DefProblem.DefProblemType.Error, Message = "Kindbewegung wurde nicht gefunden.", Section = DefProblem.ProblemSections.DefDb });
			else if (!(allDefDbs[Child] is DefDbTransBase))
				problemList.Add(new DefProblem { TableNo = this.TableNo, TableNo2 = Child, FileLabel = this.Name, ProblemType = DefProblem.DefProblemType.Error, Message = "Kindbewegung ist keine Bewegung.", Section = DefProblem.ProblemSections.DefDb });
			// Callers must read problemList to learn whether any of the reference checks above
			// failed.
			return true;
		}

	    public override DefDb Copy()
	    {
	        var copy = new DefDbUTransBase();

	        copy.CompoundIndexes = CompoundIndexes;
	        // string.Copy gives the copy its own string instance; null stays null.
	        copy.DBTable = DBTable != null ? string.Copy(DBTable) : null;
	        copy.FraudHash = FraudHash;
	        copy.Hash = Hash;
	        copy.IsSystemTable = IsSystemTable;
	        // Name, Plural, Singular and Tags are copied through their own Copy methods when set;
	        // CompoundIndexes, hashes and flags are assigned directly.
	        copy.Name = Name == null ? null : Name.Copy();
	        copy.PackageId = PackageId;
	        copy.Plural = Plural == null ? null : Plural.Copy();
	        copy.Singular = Singular == null ? null : Singular.Copy();
	        copy.TableNo = TableNo;
	        copy.Tags = Tags == null ? null : Tags.Copy();
	        copy.Child = Child;
	        copy.OTrans = OTrans;
	        copy.Parent = Parent;

	        var fields = new List<Field>();

	        // Fields must be non-null here; each field is copied with Copy(true), in the same
	        // order.
	        foreach(var field in this.Fields)
	            fields.Add(field.Copy(true));
	        copy.Fields = fields.ToArray();
	        // A null DrawnFields stays null in the copy; otherwise a new array of the same length
	        // is filled with element copies in order.
	        if (this.DrawnFields != null)
	        {
	            var i = 0;
	            copy.DrawnFields = new DbDrawnField[this.DrawnFields.Length];
	            foreach (var dbDrawnField in this.DrawnFields)
	                copy.DrawnFields[i++] = dbDrawnField.Copy();
	        }

	        return copy;
	    }
	}
}
