/*
 * Defines a table definition for object tables. For the staff table only, it adds personal fields
 * to the common internal fields: user id, login, password, domain user, password change date, user
 * type, access type and locale. The personal fields are static templates shared by every instance.
 * InternalFields adds each one only when the table's own Fields has no field with the same FId,
 * then caches the result per instance. Copy builds a new instance member by member and copies
 * fields, drawn fields and transes through their own Copy methods, while the copy's field cache
 * starts empty and is rebuilt on first read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Enum;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Core.Db.Impl
{

    [LanronoSerializable]
    public class DefDbObjectBase : DefDbObjCatBase
    {
        #region Private Felder

        /// <summary>
        /// Per-instance cache of the staff table's internal field list. It is filled on the first
        /// read of InternalFields and nothing in this class clears it, so it stays fixed once set.
        /// </summary>
        [LanronoNonSerialized]
        private Field[] _internalPeronsalFields;

        #endregion

        #region Statische Felder

        /// <summary>
        /// Template for the USERID string column of length 200. Like every static template here, it
        /// is one Field object shared by all instances, so the same object lands in each staff
        /// table's cached array and a change to it shows in all of them.
        /// </summary>
        private static readonly Field InternalFieldObjCatId =
            new Field(
                FKenns.ObjCatId,
                new MultiLangStringLangId(5601, "Personal-ID"),
                "USERID",
                FieldType.String,
                200,
                true,
                false,
                true,
                false,
                true,
                false
            );

        /// <summary>
        /// Template for the DEFWORLD string column, added under FKenns.PersonalDefWorld.
        /// </summary>
        private static readonly Field InternalFieldPersonalDefWorld =
            new Field(
                FKenns.PersonalDefWorld,
                new MultiLangStringLangId(3783, "Def-Welt"),
                "DEFWORLD",
                FieldType.String,
                200,
                false,
                true,
                false,
                false,
                true,
                false
            );

        /// <summary>
        /// Template for the PASSWD column, typed FieldType.Password rather than String, unlike the
        /// other text templates here.
        /// </summary>
        private static readonly Field InternalFieldPassword =
            new Field(
                FKenns.PersonalPassword,
                new MultiLangStringLangId(3782, "Passwort"),
                "PASSWD",
                FieldType.Password,
                200,
                false,
                true,
                false,
                false,
                true,
                false
            );

        /// <summary>
        /// Template for the ACCDOM string column, added under FKenns.PersonalDomainUserName.
        /// </summary>
        private static readonly Field InternalFieldPersonalDomainUserName =
            new Field(
                FKenns.PersonalDomainUserName,
                new MultiLangStringLangId(3781, "Domänenbenutzer"),
                "ACCDOM",
                FieldType.String,
                200,
                false,
                true,
                false,
                false,
                true,
                false
            );

        /// <summary>
        /// Template for the LOGIN string column, added under FKenns.PersonalLogin.
        /// </summary>
        private static readonly Field InternalFieldPersonalLogin =
            new Field(
                FKenns.PersonalLogin,
                new MultiLangStringLangId(10, "Loginname"),
                "LOGIN",
                FieldType.String,
                200,
                true,
                false,
                true,
                false,
                true,
                false
            );

        /// <summary>
        /// Date-typed template for the PWCHANGEDATE column, added under
        /// FKenns.PersonalPwChangeDate.
        /// </summary>
        private static readonly Field InteranlFieldPersonalPwChangeData =
            new Field(
                FKenns.PersonalPwChangeDate,
                new MultiLangStringLangId(7612, "Passwort Änderungsdatum"),
                "PWCHANGEDATE",
                FieldType.Date,
                200,
                false,
                true,
                false,
                false,
                true,
                false
            );

        /// <summary>
        /// Numeric template for ACCTYPE whose catalog has three members keyed 1, 2 and 3, each with
        /// a localized label and description.
        /// </summary>
        private static readonly Field InternalFieldPersonalUserType = new Field(
            FKenns.PersonalUserType,
            new MultiLangStringLangId(3779, "Anwendertyp"),
            "ACCTYPE",
            FieldType.Number,
            200,
            false,
            true,
            false,
            false,
            true,
            false,
            new DefCat
            {
                DefCatMembers = new DefCatMember[]
                {
                    new DefCatMember
                    {
                        Key = 1,
                        Value = new MultiLangStringLangId(3775, "Personal"),
                        Description = new MultiLangStringLangId(9723,
                            "@APPNAME@-Zugriff durch eine real existierende Person")
                    },
                    new DefCatMember
                    {
                        Key = 2,
                        Value = new MultiLangStringLangId(3777, "Personalfunktionsgruppe"),
                        Description = new MultiLangStringLangId(9724,
                            "Spezieller Anwendertyp: @APPNAME@-Zugriff durch keine reale Person, sondern über eine (anonyme) Personengruppe")
                    },
                    new DefCatMember
                    {
                        Key = 3,
                        Value = new MultiLangStringLangId(9581, "Schnittstelle"),
                        Description = new MultiLangStringLangId(9725,
                            "Spezieller Anwendertyp: @APPNAME@-Zugriff durch eine Person, die für die Konfiguration von automatischen Schnittstellen genutzt werden kann")
                    }
                }
            }
        );

        /// <summary>
        /// Numeric template for USERACC, again with a three-member catalog keyed 1, 2 and 3.
        /// </summary>
        private static readonly Field InternalFieldPersonalAccessType = new Field(
            FKenns.PersonalAccessType,
            new MultiLangStringLangId(3780, "Anwenderzugriff"),
            "USERACC",
            FieldType.Number,
            200,
            false,
            true,
            false,
            false,
            true,
            false,
            new DefCat
            {
                DefCatMembers = new DefCatMember[]
                {
                    new DefCatMember
                    {
                        Key = 1,
                        Value = new MultiLangStringLangId(3771, "Direkt"),
                        Description = new MultiLangStringLangId(9726, "Direkter Zugriff durch eine real existierende Person")
                    },
                    new DefCatMember
                    {
                        Key = 2,
                        Value = new MultiLangStringLangId(3773, "Personalfunktionsgruppe"),
                        Description = new MultiLangStringLangId(9727, "Zugriff ist der Person nur über eine Personalfunktionsgruppe erlaubt")
                    },
                    new DefCatMember
                    {
                        Key = 3,
                        Value = new MultiLangStringLangId(6740, "Inaktiv"),
                        Description = new MultiLangStringLangId(9728, "Zugriff nicht (mehr) erlaubt")
                    }
                }
            }
        );

        /// <summary>
        /// Locale template of length 10 whose catalog members are built by BuildRegionMembers once,
        /// during static initialization, so the list reflects LangHelper.AllSupportedLocales as it
        /// was at that moment.
        /// </summary>
        private static readonly Field InternalFieldUserLocale =
            new Field(
                FKenns.UserLocale,
                new MultiLangStringLangId(4177, "Regionale Einstellungen"),
                "USERLOCALE",
                FieldType.String,
                10,
                false,
                true,
                false,
                false,
                true,
                false,
                new DefCat
                {
                    DefCatMembers = BuildRegionMembers()
                }
            );

        /// <summary>
        /// Builds one catalog member per supported locale, in LangHelper order, with 1-based keys.
        /// For example, two locales at index 0 and 1 get keys 1 and 2. Each Value is the locale
        /// string itself, and an empty locale list yields an empty array.
        /// </summary>
        private static DefCatMember[] BuildRegionMembers()
        {
            DefCatMember[] rtnValue = new DefCatMember[LangHelper.AllSupportedLocales.Length];
            for (int i = 0; i < LangHelper.AllSupportedLocales.Length; i++)
            {
                string supportedLocale = LangHelper.AllSupportedLocales[i];

                // Wraps the locale's description entry from LangHelper as a multilanguage string
                // for the member's Description.
                MultiLangString mlDescription = MultiLangStringLangId.CreateLangEntryStringFromLangEntry(LangHelper.GetLocaleDescription(supportedLocale));

                rtnValue[i] = new DefCatMember
                {
                    Key = 1 + i,
                    Value = new MultiLangString(supportedLocale, true),
                    Description = mlDescription
                };
            }

            return rtnValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Marked Obsolete, so any use draws a compiler warning, but it is still serialized as the
        /// PersRestriction element. XmlSerializer leaves the element out when the value equals
        /// PersRestrInstr.None.
        /// </summary>
        [Obsolete("Wurde ersetzt durch Transes[].TransFromTypeCatalog")]
        [DefaultValue(PersRestrInstr.None)]
        [XmlElement("PersRestriction")]
        public PersRestrInstr PersRestr { get; set; }

        /// <summary>
        /// Same handling as PersRestr, but written as the PersInstruction element.
        /// </summary>
        [Obsolete("Wurde ersetzt durch Transes[].TransFromTypeCatalog")]
        [DefaultValue(PersRestrInstr.None)]
        [XmlElement("PersInstruction")]
        public PersRestrInstr PersInstr { get; set; }

        /// <summary>
        /// Written as the TermCat XML attribute and omitted when it is 0.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute("TermCat")]
        public int TermCat { get; set; }

        /// <summary>
        /// Written as the TypeCat XML attribute and omitted when it is 0.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute("TypeCat")]
        public int TypeCat { get; set; }

        /// <summary>
        /// Non-staff tables get DefDb.CommonInternalFields directly, uncached here. For the staff
        /// table, the list is the common fields plus each personal template whose FId the table's
        /// own Fields does not already use, so a table-defined field replaces its template and no
        /// FId appears twice. Example: if Fields defines PersonalLogin, the result is the common
        /// fields plus eight templates. Because the TableNo check runs before the cache, a later
        /// TableNo change still takes effect, but later edits to Fields do not.
        /// </summary>
        [XmlIgnore]
        public override Field[] InternalFields
        {
            get
            {
                if (TableNo != NamedTables.ObjStaff) return DefDb.CommonInternalFields;
                // Personalstammdaten
                if (_internalPeronsalFields != null) return _internalPeronsalFields;
                // Double-checked locking: the unlocked read above serves the common case, and the
                // second check inside the lock keeps two threads from building the array twice.
                lock (this)
                {
                    if (_internalPeronsalFields != null) return _internalPeronsalFields;
                    // ToList copies the common array, so adding templates leaves
                    // DefDb.CommonInternalFields itself unchanged.
                    var fields = DefDb.CommonInternalFields.ToList();

                    // All returns true on an empty sequence, so a staff table with no fields of
                    // its own receives every template.
                    if (Fields.All(f => f.FId != (int) FKenns.ObjCatId))
                        fields.Add(InternalFieldObjCatId);
                    
                    if (Fields.All(f => f.FId != (int)FKenns.PersonalDefWorld))
                        fields.Add(InternalFieldPersonalDefWorld);

                    if (Fields.All(f => f.FId != (int)FKenns.PersonalPassword))
                        fields.Add(InternalFieldPassword);

                    if (Fields.All(f => f.FId != (int)FKenns.PersonalDomainUserName))
                        fields.Add(InternalFieldPersonalDomainUserName);

                    if (Fields.All(f => f.FId != (int)FKenns.PersonalLogin))
                        fields.Add(InternalFieldPersonalLogin);

                    if (Fields.All(f => f.FId != (int)FKenns.PersonalPwChangeDate))
                        fields.Add(InteranlFieldPersonalPwChangeData);

                    if (Fields.All(f => f.FId != (int)FKenns.PersonalUserType))
                        fields.Add(InternalFieldPersonalUserType);

                    if (Fields.All(f => f.FId != (int)FKenns.PersonalAccessType))
                        fields.Add(InternalFieldPersonalAccessType);

                    if (Fields.All(f => f.FId != (int)FKenns.UserLocale))
                        fields.Add(InternalFieldUserLocale);

                    // The cache is assigned only after the whole list has been turned into an
                    // array, so any reader that finds it set gets the complete result.
                    _internalPeronsalFields = fields.ToArray();
                    return _internalPeronsalFields;
                }
            }
        }

        /// <summary>
        /// Creates a new instance and copies the definition member by member. Strings and
        /// multilanguage texts get their own copies, CompoundIndexes is assigned by reference so
        /// both instances share it, and the personal-field cache is not carried over, so the copy
        /// builds its own.
        /// </summary>
        public override DefDb Copy()
        {
            var dbobj = new DefDbObjectBase();

            dbobj.CompoundIndexes = CompoundIndexes;
            // string.Copy gives the clone its own string instance; null stays null.
            dbobj.DBTable = DBTable != null ? string.Copy(DBTable) : null;
            dbobj.FraudHash = FraudHash;
            dbobj.Hash = Hash;
            dbobj.IsGlobal = IsGlobal;
            dbobj.IsSystemTable = IsSystemTable;
            dbobj.Name = Name == null ? null : Name.Copy();
            dbobj.PackageId = PackageId;
            dbobj.Plural = Plural == null ? null : Plural.Copy();
            dbobj.Singular = Singular == null ? null : Singular.Copy();
            dbobj.TableNo = TableNo;
            dbobj.Tags = Tags?.Copy();
            dbobj.TermCat = TermCat;
            dbobj.TypeCat = TypeCat;

            var listfds = new System.Collections.Generic.List<Field>();
            // Fields is iterated without a null check, so Copy requires Fields to be set.
            foreach (var f in Fields)
            {
                listfds.Add(f.Copy());
            }
            dbobj.Fields = listfds.ToArray();

            // Drawn Fields
            if (DrawnFields != null)
            {
                // i is the write position, so each drawn field copy lands at the same index as its
                // source.
                int i = 0;
                dbobj.DrawnFields = new DbDrawnField[this.DrawnFields.Length];
                foreach (DbDrawnField dr in DrawnFields)
                {
                    dbobj.DrawnFields[i++] = dr.Copy();
                }
            }

            // Without transes the copy is returned with Transes left at its default.
            if (Transes == null) return dbobj;
            // Transes is non-null at this point, so the array gets exactly Transes.Length slots,
            // filled in source order.
            dbobj.Transes = new TransChild[Transes?.Length ?? 0];
            int j = 0;
            foreach (TransChild d in Transes)
            {
                dbobj.Transes[j++] = d.Copy();
            }

            return dbobj;
        }

        #endregion
    }
}
