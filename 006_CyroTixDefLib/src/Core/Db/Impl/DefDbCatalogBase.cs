/*
 * Describes a catalog table definition on top of DefDbObjCatBase, adding term and type flags, a
 * related object table number and its own internal fields. For the mandator table, InternalFields
 * lazily builds and caches the common internal fields plus client name, client ID, inactive flag,
 * currency and time zone fields that the table does not already define; every other table gets
 * DefDb.CommonInternalFields. The time zone choices are built once per process in the static
 * constructor, while the currency choices come from configuration for the current install. Copy
 * clones the definition with copied fields, drawn fields and transes.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Session;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Currency;
using CyroTix.MultiLang;

#endregion

namespace CyroTix.DefLib.Core.Db.Impl
{
    [LanronoSerializable]
    public class DefDbCatalogBase : DefDbObjCatBase
    {
        /// <summary>
        /// Shared time zone catalog members, filled once by the static constructor and handed to
        /// each mandator time zone field.
        /// </summary>
        private static readonly DefCatMember[] TimezoneMembers;

        /// <summary>
        /// Cache for the mandator's internal fields; it is not serialized and not carried over by
        /// Copy, so each instance builds it on first access.
        /// </summary>
        [NonSerialized]
        [LanronoNonSerialized]
        private Field[] _internalMandantorFields;

        #region Contructor/Destructor

        static DefDbCatalogBase()
        {
            // PrimaryMapping maps Windows zone IDs to TZDB IDs; each entry becomes a member with a
            // 1-based key in enumeration order, the TZDB ID as value and the Windows ID as
            // description, e.g. the third entry gets Key 3.
            var pm = NodaTime.TimeZones.TzdbDateTimeZoneSource.Default.WindowsMapping.PrimaryMapping;
            TimezoneMembers = new DefCatMember[pm.Count];
            var ix = 0;
            foreach (var primaryMapping in pm)
            {
                TimezoneMembers[ix] = new DefCatMember
                {
                    Key = ix + 1,
                    Value = new MultiLangString(primaryMapping.Value, true),
                    Description = new MultiLangString(primaryMapping.Key, true)
                };
                ++ix;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DefDbCatalogBase" /> class.
        /// </summary>
        public DefDbCatalogBase()
        {
        }

        #endregion

        #region Properties

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsTermCat { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is type cat. This means the members are related to the type of
        ///     a class and the class should be html colored by this indicator
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is type cat; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        [XmlAttribute]
        public bool IsTypeCat { get; set; }

        [XmlIgnore]
        public override Field[] InternalFields
        {
            get
            {
                if (TableNo == NamedTables.CatMandator)
                {
                    // Double-checked locking: this unlocked test skips the lock once the array
                    // exists, and the second test inside the lock stops two threads that both saw
                    // null from building it twice.
                    if (_internalMandantorFields != null)
                        return _internalMandantorFields;

                    lock (this)
                    {
                        if (_internalMandantorFields != null)
                            return _internalMandantorFields;

                        // Starts from a new list holding the common fields, so adding mandator
                        // fields leaves the shared array unchanged.
                        var fs = DefDb.CommonInternalFields.ToList();

                        // Each extra field is added only when the table's own Fields lack that
                        // FId, so a field the table defines wins over the built-in one.
                        if (Fields.All(f => f.FId != (int)FKenns.ObjCatId))
                            fs.Add(
                                new Field(FKenns.ObjCatId,
                                    new MultiLangString { De = "Mandant", En = "Client", Es = "Cliente", Fr = "Client", Ru = "клиент" },
                                    "CLIENTNAME", FieldType.String, 200, true, false, true, false, true, false, null));

                        if (Fields.All(f => f.FId != (int)FKenns.MandatorMandatorId))
                            fs.Add(
                                new Field(FKenns.MandatorMandatorId,
                                    new MultiLangString { De = "Mandant ID", En = "Client ID", Es = "Cliente ID", Fr = "Client ID", Ru = "клиент ID" },
                                    "CLIENTID", FieldType.SmallNumber, 0, true, false, true, false, true, false, null));

                        // Marked internal but neither unique nor primary, so the Field constructor
                        // leaves it nullable.
                        if (Fields.All(f => f.FId != (int)FKenns.FlagNonActive))
                            fs.Add(
                                new Field(FKenns.FlagNonActive, new MultiLangStringLangId(6740, "Inaktiv"),
                                    "NONACTIVE", FieldType.Bool, 0, false, true, false, false, true, true, null));

                        if (Fields.All(f => f.FId != (int)FKenns.ClientCurrency))
                        {
                            // The install ID comes from the thread's security token first, then
                            // from the bound install ID; with neither, the build fails instead of
                            // producing a currency field without members.
                            if (SecurityToken.FromThread() == null && string.IsNullOrEmpty(InstallIdBinding.CurrentInstallId))
                                throw new ArgumentException("a securitytoken (bound to the current thread) is needed to built the internal fields");

                            var installid = SecurityToken.FromThread()?.InstallId ?? InstallIdBinding.CurrentInstallId;
                            // Currencies for that install become members keyed by the currency
                            // enum value, with the code as value and the name as description;
                            // because the result is cached on this instance, later callers from
                            // another install see this first list.
                            var currencies = Framework.Unity.UnityBase.Resolve<IDefCoreConfiguration>().GetCurrencieses(installid);
                            var members = new List<DefCatMember>();
                            foreach (var currency in currencies)
                            {
                                members.Add(new DefCatMember
                                {
                                    Key = (int)currency,
                                    Value = new MultiLangString(CurrencyHelper.GetAttribute(currency).Code, true),
                                    Description = new MultiLangString(CurrencyHelper.GetAttribute(currency).Name, true)
                                });
                            }
                            fs.Add(
                                new Field(FKenns.ClientCurrency, new MultiLangStringLangId(5172, "Währung"), "CURRENCY",
                                    FieldType.String, 200, false, true, false, false, true, false, new DefCat { DefCatMembers = members.ToArray() }));
                        }


                        if (Fields.All(f => f.FId != (int)FKenns.ClientTimeZone))
                        {
                            if (Fields.All(f => f.FId != (int)FKenns.ClientTimeZone))
                            {
                                // ToArray gives this field its own array, holding the shared time
                                // zone members.
                                fs.Add(
                                    new Field(FKenns.ClientTimeZone, new MultiLangStringLangId(9474, "Zeitzone"), "TIMEZONE", FieldType.String, 250, false, true,
                                        false, false, true, false, new DefCat { DefCatMembers = TimezoneMembers.ToArray() }));
                            }
                        }

                        _internalMandantorFields = fs.ToArray();
                        return _internalMandantorFields;
                    }
                }

                // Non-mandator catalogs return the common internal fields directly, with no
                // caching.
                return DefDb.CommonInternalFields;
            }
        }

        [XmlAttribute]
        [DefaultValue(0)]
        public int ObjTable { get; set; }

        #endregion

        #region Public Methods

        public override DefDb Copy()
        {
            // CompoundIndexes and the hashes are assigned as they are, while the names, tags and
            // table name string get fresh copies.
            var returnCatalogBase = new DefDbCatalogBase
            {
                CompoundIndexes = CompoundIndexes,
                DBTable = DBTable != null ? string.Copy(DBTable) : null,
                FraudHash = FraudHash,
                Hash = Hash,
                IsGlobal = IsGlobal,
                IsSystemTable = IsSystemTable,
                IsTermCat = IsTermCat,
                IsTypeCat = IsTypeCat,
                Name = Name != null ? Name.Copy() : null,
                ObjTable = ObjTable,
                PackageId = PackageId,
                Plural = Plural != null ? Plural.Copy() : null,
                Singular = Singular != null ? Singular.Copy() : null,
                TableNo = TableNo,
                Tags = Tags != null ? Tags.Copy() : null,
                IsMultiLang = IsMultiLang
            };

            // Fields are copied one by one with Field.Copy, so edits to the clone's fields leave
            // this definition untouched.
            var tmpFields = new List<Field>();
            foreach (var field in Fields)
                tmpFields.Add(field.Copy());
            returnCatalogBase.Fields = tmpFields.ToArray();

            if (DrawnFields != null)
            {
                int k = 0;
                returnCatalogBase.DrawnFields = new DbDrawnField[DrawnFields.Length];
                foreach (DbDrawnField drawnfield in DrawnFields)
                    returnCatalogBase.DrawnFields[k++] = drawnfield.Copy();
            }

            // Without transes the clone keeps Transes null rather than an empty array.
            if (Transes == null)
                return returnCatalogBase;

            returnCatalogBase.Transes = new TransChild[Transes?.Length ?? 0];
            int i = 0;
            foreach (TransChild trans in Transes)
                returnCatalogBase.Transes[i++] = trans.Copy();

            return returnCatalogBase;
        }

        #endregion
    }
}
