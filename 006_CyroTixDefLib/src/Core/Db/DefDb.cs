/*
 * Defines an abstract table definition that holds a table number, multilingual names, a database
 * table name, field arrays, drawn fields, compound indexes and flags, with XmlSerializer
 * attributes controlling how it is written. Field lookups by id and by column name use
 * dictionaries that are built on first use from Fields plus the subclass's InternalFields, and are
 * kept until PurgeCaches clears them. Validation helpers check field ids and drawn-field ranges
 * and report findings into an optional DefProblemList. The documentation methods render the same
 * definition as a full HTML page, as HTML field rows, as a matching stylesheet, or as
 * semicolon-separated CSV. The HTML and CSV field renderers share the same 8000-8999 filter, the
 * skipping of internal fields, the FId ordering and the column-list selection.
 */
#region

using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework;
using CyroTix.Framework.Attributes;
using CyroTix.MultiLang;
using CyroTix.Framework.Serialization;
using CyroTix.DefLib.Core.Db.Impl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

#endregion

namespace CyroTix.DefLib.Core.Db
{
    /// <summary>
    /// XmlSerializer can only write or read an instance of an abstract base type if every concrete
    /// derived type it may meet is named here. A new subclass that is not listed makes
    /// serialization through a DefDb reference fail.
    /// </summary>
    [XmlInclude(typeof(DefDbOtherBase))]
    [XmlInclude(typeof(DefDbCatalogBase))]
    [XmlInclude(typeof(DefDbTransBase))]
    [XmlInclude(typeof(DefDbUTransBase))]
    [XmlInclude(typeof(DefDbObjectBase))]
    [LanronoSerializable]
    public abstract class DefDb : ITagable
    {
        #region delegates

        /// <summary>
        /// Erlaubt dem DefMaker Katalognummer in Namen aufzulösen 
        /// beim Erstelle von HTMLer-Documentation
        /// </summary>
        public delegate string GetCatalogNameDelegate(int tableNo);

        #endregion

        #region internal fields

        protected int _tableNo;

        protected MultiLangString _name;

        protected MultiLangString _singular;

        protected MultiLangString _plural;

        protected string _dbTable;

        /// <summary>
        /// Backing array for Fields. The id and name lookups index this array together with
        /// InternalFields, so replacing or editing it leaves any existing lookup cache stale until
        /// PurgeCaches is called.
        /// </summary>
        protected Field[] _fields;

        /// <summary>
        ///     Nullwert soll heissen: Nicht Vorgegeben
        /// </summary>
        protected int _packageId;

        protected FieldTags _tags;

        protected bool _isSystemTable;

        /// <summary>
        /// Lookup caches that are built on first use and not serialized. Each one is read into a
        /// local, built if null and then published with a single write. Because the fields are
        /// volatile, a dictionary published by one thread is seen whole by another. Two threads
        /// that race may each build one, and the later write wins; both hold the same entries.
        /// </summary>
        [LanronoNonSerialized]
        private volatile Dictionary<int, Field> _fieldsFIdCache;

        [LanronoNonSerialized]
        private volatile Dictionary<int, DbDrawnField> _drawnFieldsFIdCache;

        /// <summary>
        /// Unlike the other two caches, this one is protected, so derived classes can also reset
        /// it.
        /// </summary>
        [LanronoNonSerialized]
        protected volatile Dictionary<string, Field> _fieldsName;

        /// <summary>
        /// May be null after construction or deserialization; the DrawnFields getter replaces null
        /// with the shared empty array.
        /// </summary>
        protected DbDrawnField[] _drawnFields;

        /// <summary>
        /// Shared zero-length arrays returned in place of null, so callers can enumerate without a
        /// null check and no allocation is made per instance.
        /// </summary>
        private static readonly Index[] EmptyCompoundIndexes = new Index[0];

        private static readonly DbDrawnField[] EmptyDbDrawnFields = new DbDrawnField[0];

        protected Index[] _compoundIndexes;

        protected string _hash;

        protected string _fraudHash;

        protected bool _isMultiLang;

        protected bool _showOnMobile;

        /// <summary>
        /// Indicator whether the dbTable was changed during the current save operation
        /// </summary>
        [XmlIgnore]
        public bool Changed;

        [XmlIgnore]
        public bool CalcHash;

        #endregion

        #region internal properties

        /// <summary>
        /// Each subclass supplies its own internal field list. The lookups add these after Fields,
        /// so when an id or column name appears in both, the internal entry is the one found. It
        /// must not return null at the moment a lookup cache is built, because foreach over null
        /// throws.
        /// </summary>
        [XmlIgnore]
        public abstract Field[] InternalFields { get; }

        public abstract DefDb Copy();

        #endregion

        #region public properties

        /// <summary>
        /// Written as an XML attribute rather than as a child element.
        /// </summary>
        [XmlAttribute]
        public int TableNo
        {
            get { return _tableNo; }
            set { _tableNo = value; }
        }

        public MultiLangString Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public MultiLangString Singular
        {
            get { return _singular; }
            set { _singular = value; }
        }

        public MultiLangString Plural
        {
            get { return _plural; }
            set { _plural = value; }
        }

        public string DBTable
        {
            get { return _dbTable; }
            set { _dbTable = value; }
        }

        /// <summary>
        /// The setter does not clear the lookup caches; call PurgeCaches after assigning a new
        /// array.
        /// </summary>
        public Field[] Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }

        /// <summary>
        /// XmlSerializer leaves the attribute out when the value equals the DefaultValue, so 0 is
        /// never written and a missing attribute reads back as 0.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute("PackageId")]
        public int PackageId
        {
            get { return _packageId; }
            set { _packageId = value; }
        }

        /// <summary>
        /// A null tag set is not written to XML, because it matches the DefaultValue.
        /// </summary>
        [DefaultValue(null)]
        public FieldTags Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        /// <summary>
        /// Written as an attribute only when true, because false is the DefaultValue.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool ShowOnMobile
        {
            get { return _showOnMobile; }
            set { _showOnMobile = value; }
        }

        #endregion

        #region extension fields

        /// <summary>
        /// In this class it returns null, and none of the lookups or documentation methods here
        /// read it; they use InternalFields only.
        /// </summary>
        [XmlIgnore]
        public virtual Field[] XInternalFields
        {
            get { return null; }
        }

        /// <summary>
        /// GetNiceHtmlDocumentation uses this flag to choose between a system-table row and a
        /// package-id row.
        /// </summary>
        [DefaultValue(false)]
        [XmlAttribute("IsSystemTable")]
        public bool IsSystemTable { get { return _isSystemTable; } set { _isSystemTable = value; } }

        #endregion

        #region public functions

        /// <summary>
        /// Casts the enum member to its integer value and performs the same id lookup as the int
        /// overload.
        /// </summary>
        public Field Find(FKenns fkenn)
        {
            return FieldsFId((int)fkenn);
        }

        public Field Find(int fKenn)
        {
            return FieldsFId(fKenn);
        }

        /// <summary>
        /// Returns the field with the given id from Fields or InternalFields, or null when no such
        /// field exists. The first call after construction or PurgeCaches builds the dictionary;
        /// later calls only do a hash lookup.
        /// </summary>
        public Field FieldsFId(int fId)
        {
            // Reads the volatile field once into a local, so the null test and the lookup below
            // both use the same dictionary even if another thread purges or replaces it meanwhile.
            var cache = _fieldsFIdCache;
            if (cache == null)
            {
                cache = new Dictionary<int, Field>();
                // The indexer assignment overwrites duplicates instead of throwing. If two entries
                // in Fields share an FId, the one later in the array wins.
                foreach (var f in Fields)
                {
                    cache[f.FId] = f;
                }

                // Added after Fields, so an internal field replaces a user field with the same
                // FId.
                foreach (var f in InternalFields)
                {
                    cache[f.FId] = f;
                }

                // The cache is published only after it is complete, so other threads never see a
                // half-filled dictionary.
                _fieldsFIdCache = cache;
            }
            Field result;
            // A miss returns null rather than throwing, so callers such as AssertField can test
            // the result directly.
            return !cache.TryGetValue(fId, out result) ? null : result;
        }

        /// <summary>
        /// Same lazy cache pattern as FieldsFId, but it indexes only DrawnFields. A miss returns
        /// null, and a later entry in the array with a duplicate FId replaces an earlier one.
        /// </summary>
        public DbDrawnField DrawnFieldsFId(int fId)
        {
            var cache = _drawnFieldsFIdCache;
            if (cache == null)
            {
                cache = new Dictionary<int, DbDrawnField>();
                // The getter never yields null, so this loop runs safely even when no drawn fields
                // were ever assigned.
                foreach (var f in DrawnFields)
                {
                    cache[f.FId] = f;
                }

                _drawnFieldsFIdCache = cache;
            }
            DbDrawnField result;
            return !cache.TryGetValue(fId, out result) ? null : result;
        }

        /// <summary>
        /// Looks up a field by ColumnName across Fields and InternalFields, using the default
        /// string comparer, so the match is case-sensitive. Internal fields override user fields
        /// that have the same column name. The name passed in and every ColumnName must be
        /// non-null, because Dictionary rejects null keys.
        /// </summary>
        public Field FieldsName(string name)
        {
            var cache = _fieldsName;
            if (cache == null)
            {
                cache = new Dictionary<string, Field>();
                foreach (var f in Fields)
                {
                    cache[f.ColumnName] = f;
                }

                foreach (var f in InternalFields)
                {
                    cache[f.ColumnName] = f;
                }

                _fieldsName = cache;
            }
            Field result;
            return !cache.TryGetValue(name, out result) ? null : result;
        }

        /// <summary>
        /// Each array element is written as a DrawnField XML element.
        /// </summary>
        [XmlArrayItem(ElementName = "DrawnField")]
        public DbDrawnField[] DrawnFields
        {
            get
            {
                // Stores the empty array back into the field, so later reads skip the null test
                // and DrawnFieldsFId can enumerate without checking.
                _drawnFields = _drawnFields ?? EmptyDbDrawnFields;
                return _drawnFields;
            }
            set { _drawnFields = value; }
        }

        /// <summary>
        /// Same null-to-empty substitution as DrawnFields, so callers always receive an array.
        /// </summary>
        public Index[] CompoundIndexes
        {
            get
            {
                _compoundIndexes = _compoundIndexes ?? EmptyCompoundIndexes;
                return _compoundIndexes;
            }
            set { _compoundIndexes = value; }
        }

        /// <summary>
        /// Written to XML only when not null.
        /// </summary>
        [DefaultValue(null)]
        public string Hash
        {
            get { return _hash; }
            set { _hash = value; }
        }

        [DefaultValue(null)]
        public string FraudHash
        {
            get { return _fraudHash; }
            set { _fraudHash = value; }
        }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsMultiLang
        {
            get { return _isMultiLang; }
            set { _isMultiLang = value; }
        }

        #endregion
        #region public methods
        /// <summary>
        /// Drops all three lookup caches so the next FieldsFId, FieldsName or DrawnFieldsFId call
        /// rebuilds them from the current arrays. Call this after changing Fields, DrawnFields or
        /// whatever InternalFields returns.
        /// </summary>
        public void PurgeCaches()
        {
            _fieldsFIdCache = null;
            _fieldsName = null;
            _drawnFieldsFIdCache = null;
        }

        /// <summary>
        /// For TableNo 5, DBTable "ART" and Name "Artikel" this yields: defdb: 5 (ART, "Artikel").
        /// A null Name is shown as an empty pair of quotes.
        /// </summary>
        public override string ToString()
        {
            return string.Format("defdb: {0} ({1}, \"{2}\")", TableNo, DBTable, Name != null ? (string)Name : "");
        }

        #endregion
        #region common internal fields

        /// <summary>
        /// A single static array of column definitions shared by every instance of every subclass.
        /// Because the array and its Field objects are references, changing one entry changes it
        /// for all tables that use it.
        /// </summary>
        protected static Field[] CommonInternalFields = new[]
        {
            new Field(FKenns.OutdoorSign, new MultiLangStringLangId(3275, "Outdoor"),
                "OUTDOR", FieldType.String, 255, false, true, false, false, false, true, null),
            new Field(FKenns.ImportSession, new MultiLangStringLangId(3265, "Importsession"),
                "IMPSES", FieldType.String, 50, true, true, false, false, false, true, null),
            new Field(FKenns.PrimaryKey, new MultiLangStringLangId(3260, "Automatischer Zähler"), "Z",
                FieldType.AutoIncrement, 0, true, false, true, false, false, true, null),
            new Field(FKenns.MandatorId, new MultiLangStringLangId(3261, "Mandantenspalte"), "M",
                FieldType.SmallNumber, 0, true, true, false, false, false, true, null),
            new Field(FKenns.VariantId, new MultiLangStringLangId(3262, "Varianten"), "V",
                FieldType.Guid, 0, false, true, false, false, false, true, null),
            new Field(FKenns.UniqueId, new MultiLangStringLangId(1889, "UniqueId (Guid)"), "G",
                FieldType.Guid, 0, true, false, true, true, false, true, null),
            new Field(FKenns.FlagTemplate, new MultiLangStringLangId(3792, "Vorlage-Spalte"), "TEMPLT",
                FieldType.Bool, 0, false, true, false, false, false, true, null),
            new Field(FKenns.FlagHidden, new MultiLangStringLangId(3280, "Unsichtbar"), "HIDDEN",
                FieldType.Bool, 0, false, true, false, false, false, true, null),
            new Field(FKenns.FlagLocked, new MultiLangStringLangId(3254, "Gesperrt"), "LOCKED",
                FieldType.Bool, 0, false, true, false, false, false, true, null),
            new Field(FKenns.FlagDeleted, new MultiLangStringLangId(3281, "Gelöscht"), "DELETD",
                FieldType.Bool, 0, false, true, false, false, false, true, null),
            new Field(FKenns.Filter, new MultiLangStringLangId(3272, "Filterspalte"), "FLT",
                FieldType.Number, 0, true, true, false, false, false, true, null),
            new Field(FKenns.UserName, new MultiLangStringLangId(3273, "Benutzername"),
                "USERNAME", FieldType.String, 50, false, true, false, false, false, true, null),
            new Field(FKenns.PcName, new MultiLangStringLangId(3267, "Name des PCs"), "PCNAME",
                FieldType.String, 50, false, true, false, false, false, true, null),
            new Field(FKenns.PcUserName, new MultiLangStringLangId(3268, "Name des Windows Anwenders"), "PCUSERNAME",
                FieldType.String, 50, false, true, false, false, false, true, null),
            new Field(FKenns.TimeStamp, new MultiLangStringLangId(2371, "Zeitspalte"), "TIMESTEMP",
                FieldType.Date, 0, false, true, false, false, false, true, null),
            new Field(FKenns.CrTimeStamp, new MultiLangStringLangId(2371, "Zeitspalte"), "CRTIMESTAMP",
                FieldType.Date, 0, false, true, false, false, false, true, null),
            new Field(FKenns.Archiving, new MultiLangStringLangId(10062, "Archivierung"), "A",
                FieldType.SmallNumber, 0, false, true, false, false, true, true, null)
        };
        #endregion
        #region internal functions

        /// <summary>
        /// Returns true when a field with fId is present in Fields or InternalFields. Otherwise it
        /// adds a DefProblem with the given type, message and friendly name to problemList, when a
        /// list is given, and returns false.
        /// </summary>
        protected bool AssertField(int fId, string fieldFriendlyName, string msg,
            DefProblem.DefProblemType problemType, DefProblemList problemList)
        {
            // Clears only the id cache before the lookup, so a field added since the last lookup
            // is found. The name and drawn-field caches are left as they are.
            _fieldsFIdCache = null;
            if (FieldsFId(fId) != null)
            {
                return true;
            }

            // A null list turns this into a pure existence check with no reporting.
            if (problemList != null)
            {
                problemList.Add(new DefProblem
                {
                    TableNo = TableNo,
                    FileLabel = Name,
                    FieldKenn = fId,
                    ObjectLabel = fieldFriendlyName,
                    ProblemType = problemType,
                    Message = msg,
                    Section = DefProblem.ProblemSections.DefDb
                });
            }
            return false;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Base validation: every drawn field must have an id from 13000 to 13999 inclusive. For
        /// example, 12999 and 14000 are reported, while 13000 and 13999 pass. Derived classes can
        /// override it to add checks and may call this version for the drawn-field rule.
        /// </summary>
        public virtual bool AssertTable(DefProblemList problemList,
            Dictionary<int, DefDb> allDefDbs)
        {
            if (DrawnFields != null)
            {
                foreach (var drawnField in DrawnFields)
                {
                    // Each field outside the range gets its own Error entry, so three bad drawn
                    // fields produce three problems.
                    if (drawnField.FId < 13000 || drawnField.FId >= 14000)
                    {
                        if (problemList != null)
                        {
                            problemList.Add(new DefProblem
                            {
                                TableNo = TableNo,
                                FileLabel = Name,
                                FieldKenn = drawnField.FId,
                                ObjectLabel = drawnField.Formula,
                                ProblemType = DefProblem.DefProblemType.Error,
                                Message =
                                    "Gezeichnete Felder müssen IDs im Bereich 13000-13999 besitzen",
                                Section = DefProblem.ProblemSections.DefDb
                            });
                        }
                    }
                }
            }

            // The result here does not depend on the range check; offending drawn fields are
            // reported only through problemList.
            return true;
        }
        #endregion

        #region documentation

        /// <summary>
        /// Builds a standalone HTML page for this table: a properties table, a fields table, drawn
        /// fields, child movement lists and tags. The optional delegate is passed through to
        /// GetHtmlFieldDocumentation to add names to catalog numbers; it may be null.
        /// </summary>
        public string GetNiceHtmlDocumentation(GetCatalogNameDelegate getCatalogName)
        {
            StringBuilder sb = new StringBuilder();

            DefDb defdb = this;

            sb.AppendLine(@"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01 Transitional//EN""");
            sb.AppendLine(@"""http://www.w3.org/TR/html4/loose.dtd"">");
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendFormat("<title>{0} ({1})</title>", defdb.Name, defdb.TableNo);
            // The page refers to an external format.css, whose class rules (tdBezeichnung, tdFid,
            // tdNotVisible and so on) GetDocumentationCss produces. That file must be written next
            // to the page for the layout and hidden columns to apply.
            sb.AppendLine(@"<link rel=""stylesheet"" type=""text/css"" href=""format.css"">");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");

            sb.AppendLine(string.Format("<h1>{0} ({1})</h1>", defdb.Name, defdb.TableNo));
            sb.AppendLine("<h2>" + LangHelper.T("189#Eigenschaften")  + "</h2>");
            sb.AppendLine("<table>");
            sb.AppendLine(@"<tr><td class=""tdBezeichnung"">" + LangHelper.T("6562#Datenbanktabelle") + "</td>");
            sb.Append(@"<td>" + (defdb.DBTable) + "</td></tr>");

            // A system table shows only a marker row. Every other table shows its package id,
            // including 0.
            if (defdb.IsSystemTable)
            {
                sb.AppendLine("<tr><td>" + LangHelper.T("6563#Systemtabelle") + "</td></tr>");
            }
            else
            {
                // Paket-Id
                sb.AppendLine(string.Format(@"<tr><td class=""tdBezeichnung"">"
                                            + LangHelper.T("704#Paket-Id")+"</td>"));
                sb.Append(@"<td>" + defdb.PackageId + "</td></tr>");
            }

            // Checked on its own, outside the chain below, so the Global row can appear together
            // with the type-specific rows that follow.
            if (defdb is DefDbObjCatBase && ((DefDbObjCatBase)defdb).IsGlobal)
            {
                sb.AppendLine("<tr><td>" + LangHelper.T("6564#Global") + "</td></tr>");
            }

            // Only the first matching branch of this type chain runs. Numeric references equal to
            // 0 are treated as unset and produce no row.
            if (defdb is DefDbObjectBase)
            {
                if (((DefDbObjectBase)defdb).TermCat != 0)
                {
                    sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                                  + LangHelper.T("2743#Bezeichnungskatalog") + "</td>");
                    sb.Append(@"<td>" + ((DefDbObjectBase)defdb).TermCat
                              + "</td></tr>");
                }

                if (((DefDbObjectBase)defdb).TypeCat != 0)
                {
                    sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                                  + LangHelper.T("2746#Typenkatalog") + "</td>");
                    sb.Append(@"<td>" + ((DefDbObjectBase)defdb).TypeCat
                              + "</td></tr>");
                }
            }
            else if (defdb is DefDbCatalogBase)
            {
                if (((DefDbCatalogBase)defdb).ObjTable != 0)
                {
                    sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                                  + LangHelper.T("2961#Objekttabelle") + "</td>");
                    sb.Append(@"<td>" + ((DefDbCatalogBase)defdb).ObjTable + "</td></tr>");
                }

                if (((DefDbCatalogBase)defdb).IsTermCat)
                {
                    sb.AppendLine("<tr><td>" + LangHelper.T("2743#Bezeichnungskatalog") + "</td></tr>");
                }

                if (((DefDbCatalogBase)defdb).IsTypeCat)
                {
                    sb.AppendLine("<tr><td>" + LangHelper.T("2746#Typenkatalog") + "</td></tr>");
                }
            }
            else if (defdb is DefDbTransBase)
            {
                // The parent and mirror rows are shown only for mirror movements; a non-mirror
                // movement adds no rows here.
                if (((DefDbTransBase)defdb).IsMirrorTrans)
                {
                    sb.AppendLine("<tr><td>" + LangHelper.T("2974#Spiegelbewegung") + "</td></tr>");

                    if (((DefDbTransBase)defdb).ParentObject != 0)
                    {
                        sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                                      + LangHelper.T("5434#Elternobjekt der echten Bewegung") + "</td>");
                        sb.Append(@"<td>" + ((DefDbTransBase)defdb).ParentObject + "</td></tr>");
                    }

                    if (((DefDbTransBase)defdb).MirrorParentObject != 0)
                    {
                        sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                                      + LangHelper.T("5435#Elternobjekt der Spiegelbewegung") + "</td>");
                        sb.Append(@"<td>" + ((DefDbTransBase)defdb).MirrorParentObject + "</td></tr>");
                    }

                    if (((DefDbTransBase)defdb).MirrorTrans != 0)
                    {
                        sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                                      + LangHelper.T("6565#Gespiegelte Bewegung") + "</td>");
                        sb.Append(@"<td>" + ((DefDbTransBase)defdb).MirrorTrans + "</td></tr>");
                    }
                }
            }
            else if (defdb is DefDbUTransBase)
            {
                // Unlike the other branches, these three rows are always written, even when a
                // value is 0.
                sb.AppendLine(@"<tr><td class=""tdBezeichnung"">" + LangHelper.T("1880#Bewegung") + "</td>");
                sb.Append(@"<td>" + ((DefDbUTransBase)defdb).Child + "</td></tr>");
                sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                              + LangHelper.T("2978#Oberbewegung") + "</td>");
                sb.Append(@"<td>" + ((DefDbUTransBase)defdb).OTrans + "</td></tr>");

                sb.AppendLine(@"<tr><td class=""tdBezeichnung"">"
                              + LangHelper.T("6566#Eltern-Objekt oder -Katalog") + "</td>");
                sb.Append(@"<td>" + ((DefDbUTransBase)defdb).Parent + "</td></tr>");
            }

            sb.AppendLine("</table>");

            sb.AppendLine("<h2>" + LangHelper.T("2573#Felder") + "</h2>");
            sb.AppendLine("<table>");

            // The field rows come from GetHtmlFieldDocumentation with its default column list and
            // allFields true, so every non-internal field is listed.
            sb.Append(GetHtmlFieldDocumentation(getCatalogName));

            sb.AppendLine("</table>");

            //Gemaltes Feldfenster:
            if (defdb.DrawnFields != null && defdb.DrawnFields.Length > 0)
            {
                // Drawn fields are listed by FId with their Description converted to a string;
                // there are no hidden columns here.
                sb.AppendLine("<h2>" + LangHelper.T("4637#Gemalte Felder") + "</h2>");
                sb.AppendLine("<table>");
                foreach (var field in defdb.DrawnFields)
                {
                    sb.AppendLine(@"<tr><td class=""tdFid"">" + field.FId + "</td>");
                    sb.Append(@"<td>" + (string)field.Description + "</td></tr>");
                }

                sb.AppendLine("</table>");
            }

            // Object and catalog tables list their movements, and movement tables list their
            // sub-movements. Each row shows table number, name and, when present, the tag values
            // as a bullet list.
            if (defdb is DefDbObjCatBase)
            {
                //Bewegungsliste:
                if (((DefDbObjCatBase)defdb).Transes != null
                    && ((DefDbObjCatBase)defdb).Transes.Length > 0)
                {
                    sb.AppendLine("<h2>" + LangHelper.T("910#Bewegungen") + "</h2>");
                    sb.AppendLine("<table>");
                    foreach (var trans in ((DefDbObjCatBase)defdb).Transes)
                    {
                        sb.AppendLine(@"<tr><td class=""tdtransId"">"
                                      + trans.TableNo + "</td>");
                        sb.Append(@"<td>" + (string)trans.Name + "</td>");
                        if (trans.Tags != null && trans.Tags.Count > 0)
                        {
                            sb.AppendLine("Tags: ");
                            sb.AppendLine("<ul>");
                            foreach (var transTag in trans.Tags.Tags)
                            {
                                sb.AppendLine("<li>" + transTag.Value + "</li>");
                            }
                            sb.Append("</ul>");
                        }
                        sb.Append("</tr>");
                    }

                    sb.Append(@"</table>");
                }
            }
            else if (defdb is DefDbTransBase)
            {
                if (((DefDbTransBase)defdb).UTranses != null && ((DefDbTransBase)defdb).UTranses.Length > 0)
                {
                    //UnterbewegungsListe:
                    sb.AppendLine("<h2>" + LangHelper.T("911#Unterbewegungen") + "</h2>");
                    sb.AppendLine("<table>");
                    foreach (var trans in ((DefDbTransBase)defdb).UTranses)
                    {
                        sb.AppendLine(@"<tr><td class=""tdutransId"">"
                                      + trans.TableNo + "</td>");
                        sb.Append(@"<td>" + (string)trans.Name + "</td>");
                        if (trans.Tags != null && trans.Tags.Count > 0)
                        {
                            sb.AppendLine(LangHelper.T("2895#Tags") + ": ");
                            sb.AppendLine("<ul>");
                            foreach (var transTag in trans.Tags.Tags)
                            {
                                sb.AppendLine("<li>" + transTag.Value + "</li>");
                            }
                            sb.AppendLine("</ul>");
                        }
                        sb.Append("</tr>");
                    }

                    sb.AppendLine("</table>");
                }
            }

            // The table's own tags are listed by Id, whereas the movement lists above show each
            // tag's Value.
            if (defdb.Tags != null && defdb.Tags.Count > 0)
            {
                sb.AppendLine("<h2>" + LangHelper.T("2895#Tags") + ": </h2>");
                sb.AppendLine("<ul>");
                foreach (var tag in defdb.Tags.Tags)
                {
                    sb.AppendLine("<li>" + tag.Id + "</li>");
                }

                sb.AppendLine("</ul>");
            }
            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            return sb.ToString();
        }

        /// <summary>
        /// Returns only the table rows, meaning a header row and one row per field, without the
        /// surrounding table element, so callers wrap it themselves. csvColumns selects which cells
        /// are written. When allFields is false, only fields with ids 8000 to 8999 are included,
        /// and an empty string is returned if there are none.
        /// </summary>
        public string GetHtmlFieldDocumentation(GetCatalogNameDelegate getCatalogName,
            List<string> csvColumns = null, bool allFields = true)
        {
            DefDb defdb = this;
            StringBuilder sb = new StringBuilder();

            // Returns early before any header is written, so a caller can leave out the whole
            // section for tables that have no field in this range.
            if (!allFields)
            {
                if (!Fields.Any(f => f.FId >= 8000 && f.FId <= 8999))
                {
                    return "";
                }
            }

            // Default column selection used when the caller passes null; a caller-supplied list is
            // used as given and is not merged with these defaults.
            if (csvColumns == null)
            {
                csvColumns = new List<string>
                {
                    "FId",
                    "Typ",
                    "Name",
                    "Einheit",
                    "Kommentar",
                    "Tooltip",
                    "Catalog",
                    "ColumnName",
                    "DecimalDigits",
                    "DefCat",
                    "FillDecimalFigits",
                    "ShowThousandsSeparator",
                    "Hira",
                    "IsEditable",
                    "IsIndexed",
                    "IsMandatory",
                    "IsMandatoryCatalog",
                    "IsMultiLang",
                    "IsNullable",
                    "IsPrimary",
                    "IsUnique",
                    "Length",
                    "Maximum",
                    "Minimum",
                    "Origin",
                    "PackageId",
                    "Tags",
                    "IsCurrencyReference"
                };
            }

            #region header

            // Header cells all use the tdNotVisible class, which the stylesheet hides, so the
            // header row is present in the markup but not shown.
            sb.AppendLine(@"<tr>");
            foreach (var colName in csvColumns)
            {
                sb.AppendLine(@"<th class=""tdNotVisible"">" + colName + "</th>");
            }

            sb.AppendLine("</tr>");

            #endregion

            #region fields

            // Fields are sorted by ascending FId. Internal fields are always skipped, and with
            // allFields false only ids 8000 to 8999 pass.
            foreach (Field field in defdb.Fields.OrderBy(f => f.FId))
            {
                if (field.IsInternal)
                {
                    continue;
                }
                else if (!allFields)
                {
                    if (!(field.FId >= 8000 && field.FId <= 8999))
                    {
                        continue;
                    }
                }

                // The FId cell is written for every row, whether or not "FId" is in the column
                // list.
                sb.AppendLine(@"<tr><td class=""tdFid"">" + field.FId + "</td>");

                if (csvColumns.Contains("Typ"))
                {
                    if (field.FieldType == FieldType.Catalog)
                    {
                        // A catalog field shows its catalog number, and the delegate's name when
                        // it returns one. For example, catalog 42 named "Farben" renders as
                        // Catalog (42 - Farben). A null delegate or an empty name leaves just
                        // Catalog (42).
                        var catName = field.Catalog.ToString(CultureInfo.InvariantCulture);
                        if (getCatalogName != null)
                        {
                            var name = getCatalogName(field.Catalog);
                            if (!string.IsNullOrEmpty(name))
                            {
                                catName = catName + " - " + name;
                            }
                        }

                        sb.AppendLine(@"<td class=""tdFieldType"">" + field.FieldType + " (" + catName + @")</td>");
                    }
                    else
                    {
                        sb.AppendLine(@"<td class=""tdFieldType"">" + field.FieldType + "</td>");
                    }
                }
                if (csvColumns.Contains("Name"))
                {
                    sb.AppendLine(@"<td class=""tdFieldName"">" + (string)field.Name + "</td>");
                }

                if (csvColumns.Contains("Einheit"))
                {
                    // The unit cell is written only when a non-empty unit exists.
                    if (field.Unit != null && string.IsNullOrEmpty(field.Unit.ToString())==false)
                    {
                        sb.Append(@"<td class=""tdNotVisible"">" + (string)field.Unit + "</td>");
                    }
                }
                if (csvColumns.Contains("Kommentar"))
                {
                    if (field.Comment != null && string.IsNullOrEmpty(field.Comment.ToString())==false)
                    {
                        // Line breaks become "|" and double quotes are doubled. "\r\n" is replaced
                        // first, so a Windows line break yields one "|" rather than two. For
                        // example, a\r\nb becomes a|b.
                        sb.Append(@"<td class=""tdFieldComment"">" + field.Comment.ToString().Replace("\r\n", "|").Replace("\"", "\"\"").Replace("\n", "|") + "</td>");
                    }
                }
                if (csvColumns.Contains("Tooltip"))
                {
                    if (field.Tooltip != null && string.IsNullOrEmpty(field.Tooltip.ToString())==false)
                    {
                        sb.Append(@"<td class=""tdNotVisible"">" + field.Tooltip.ToString().Replace("\r\n", "|").Replace("\"", "\"\"").Replace("\n", "|") + "</td>");
                    }
                }
                if (csvColumns.Contains("Catalog"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + (field.FieldType == FieldType.Catalog ? field.Catalog.ToString(CultureInfo.InvariantCulture) : "") + "</td>");
                }
                if (csvColumns.Contains("ColumnName"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.ColumnName + "</td>");
                }
                if (csvColumns.Contains("DecimalDigits"))
                {
                    // Decimal-format settings are filled only for Decimal and Currency fields;
                    // other types get an empty cell.
                    sb.Append(@"<td class=""tdNotVisible"">" + (field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Currency ? field.DecimalDigits ?? "" : "") + "</td>");                    
                }
                if (csvColumns.Contains("DefCat"))
                {
                    // Shows the DefCat text, with the same line-break and quote treatment, only
                    // for DefCat fields that have a value.
                    sb.Append(@"<td class=""tdNotVisible"">" + (field.FieldType == FieldType.DefCat && field.DefCat != null ? field.DefCat.ToString().Replace("\r\n", "|").Replace("\"", "\"\"").Replace("\n", "|") : "") + "</td>");
                }
                if (csvColumns.Contains("FillDecimalFigits"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + (field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Currency ? field.FillDecimalDigits ?? "" : "") + "</td>");
                }
                if (csvColumns.Contains("ShowThousandsSeparator"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + (field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Currency ? field.ShowThousandsSeparator ?? "" : "") + "</td>");                    
                }
                if (csvColumns.Contains("Hira"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.Hira + "</td>");
                }
                if (csvColumns.Contains("IsEditable"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsEditable + "</td>");
                }
                if (csvColumns.Contains("IsIndexed"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsIndexed + "</td>");
                }
                if (csvColumns.Contains("IsMandatory"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsMandatory + "</td>");
                }
                if (csvColumns.Contains("IsMandatoryCatalog"))
                {
                    // Filled only for catalog fields. The + "" turns the value into its string
                    // form, True or False.
                    sb.Append(@"<td class=""tdNotVisible"">" + (field.FieldType == FieldType.Catalog ? (field.IsMandatoryCatalog + "") : "") + "</td>");
                }
                if (csvColumns.Contains("IsMultiLang"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsMultiLang+ "</td>");
                }
                if (csvColumns.Contains("IsCurrencyReference"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsCurrencyReference + "</td>");
                }
                if (csvColumns.Contains("IsNullable"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsNullable + "</td>");
                }
                if (csvColumns.Contains("IsPrimary"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsPrimary + "</td>");
                }
                if (csvColumns.Contains("IsUnique"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.IsUnique + "</td>");
                }
                if (csvColumns.Contains("Length"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.Length + "</td>");
                }
                if (csvColumns.Contains("Maximum"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.Maximum + "</td>");
                }
                if (csvColumns.Contains("Minimum"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.Minimum + "</td>");
                }
                if (csvColumns.Contains("Origin"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.Origin + "</td>");
                }
                if (csvColumns.Contains("PackageId"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + field.PackageId + "</td>");
                }
                if (csvColumns.Contains("Tags"))
                {
                    sb.Append(@"<td class=""tdNotVisible"">" + (field.Tags != null && field.Tags.Tags != null ? field.Tags.ToString().Replace("\r\n", "|").Replace("\"", "\"\"").Replace("\n", "|") : "") + "</td>");
                }

                // Closes the row; the next row starts after it with no line break in between.
                sb.Append("</tr>");
            }

            #endregion

            return sb.ToString();
        }

        /// <summary>
        /// Produces the stylesheet referenced as format.css by GetNiceHtmlDocumentation. It defines
        /// each class name the HTML methods use.
        /// </summary>
        public static string GetDocumentationCss()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("body {");
            sb.AppendLine("font-size: 100.01%;");
            sb.AppendLine("font-family: Helvetica,Arial,sans-serif");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine("table {");
            sb.AppendLine("border:0px;");
            sb.AppendLine("padding:1px, 5px, 2px, 1px;");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine("td {");
            sb.AppendLine("padding:1px 10px 2px 10px;");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine(".tdBezeichnung {");
            sb.AppendLine("font-weight: bold;");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine(".tdFid {");
            sb.AppendLine("font-weight: bold;");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine(".tdFieldType {");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine(".tdFieldName {");
            sb.AppendLine("}");
            sb.AppendLine();

            // Hides every cell with this class, so the HTML page shows only FId, type, name and
            // comment while the other values stay in the markup.
            sb.AppendLine(".tdNotVisible {");
            sb.AppendLine("display:none;");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine(".tdFieldComment {");
            sb.AppendLine("font-style:italic;");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine(".tdtransId {");
            sb.AppendLine("font-weight:bold;");
            sb.AppendLine("}");
            sb.AppendLine();

            sb.AppendLine(".tdutransId {");
            sb.AppendLine("font-weight:bold;");
            sb.AppendLine("}");
            sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Returns the fields as semicolon-separated text: a header line made of the column names,
        /// then one line per field. It applies the same filtering, ordering and 8000-8999 rule as
        /// GetHtmlFieldDocumentation, and also returns an empty string when that range is requested
        /// but has no field.
        /// </summary>
        public string GetCsvDocumentation(List<string> csvColumns = null, bool allFields = true)
        {
            DefDb defdb = this;
            StringBuilder sb = new StringBuilder();

            if (!allFields)
            {
                if (!Fields.Any(f => f.FId >= 8000 && f.FId <= 8999))
                {
                    return "";
                }
            }

            if (csvColumns == null)
            {
                csvColumns = new List<string>
                {
                    "FId",
                    "Typ",
                    "Name",
                    "Einheit",
                    "Kommentar",
                    "Tooltip",
                    "Catalog",
                    "ColumnName",
                    "DecimalDigits",
                    "DefCat",
                    "FillDecimalDigits",
                    "ShowThousandsSeparator",
                    "Hira",
                    "IsEditable",
                    "IsIndexed",
                    "IsMandatory",
                    "IsMandatoryCatalog",
                    "IsMultiLang",
                    "IsNullable",
                    "IsPrimary",
                    "IsUnique",
                    "Length",
                    "Maximum",
                    "Minimum",
                    "Origin",
                    "PackageId",
                    "Tags"
                    };
            }

            #region fields

            // All rows are collected first and written out after the loop. The header is therefore
            // built from csvColumns alone and does not depend on which fields passed the filter.
            List<List<string>> contents = new List<List<string>>();

            foreach (Field field in defdb.Fields.OrderBy(f => f.FId))
            {
                if (field.IsInternal)
                {
                    continue;
                }
                else if (!allFields)
                {
                    if (!(field.FId >= 8000 && field.FId <= 8999))
                    {
                        continue;
                    }
                }

                List<string> values = new List<string>();
                // The FId is always the first value of a row, written with the invariant culture,
                // whether or not "FId" is in the column list.
                values.Add(field.FId.ToString(CultureInfo.InvariantCulture));

                if (csvColumns.Contains("Typ"))
                {
                    if (field.FieldType == FieldType.Catalog)
                    {
                        // Unlike the HTML version, no catalog name is looked up here. Catalog 42
                        // appears as Catalog (42).
                        values.Add(field.FieldType + " (" + field.Catalog + ")");
                    }
                    else
                    {
                        values.Add(field.FieldType + "");
                    }
                }
                if (csvColumns.Contains("Name"))
                {
                    // Missing or empty texts become empty strings, so every selected column keeps
                    // its position in the row.
                    if (field.Name != null && string.IsNullOrEmpty(field.Name.ToString())==false)
                    {
                        values.Add(field.Name.ToString());
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("Einheit"))
                {
                    if (field.Unit != null && string.IsNullOrEmpty(field.Unit.ToString())==false)
                    {
                        values.Add(field.Unit.ToString());
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("Kommentar"))
                {
                    if (field.Comment != null && string.IsNullOrEmpty(field.Comment.ToString())==false)
                    {
                        values.Add(field.Comment.ToString());
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("Tooltip"))
                {
                    if (field.Tooltip != null && string.IsNullOrEmpty(field.Tooltip.ToString())==false)
                    {
                        values.Add(field.Tooltip.ToString());
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("Catalog"))
                {
                    values.Add((field.FieldType == FieldType.Catalog ? field.Catalog.ToString(CultureInfo.InvariantCulture) : ""));
                }
                if (csvColumns.Contains("ColumnName"))
                {
                    // A null column name is written as an empty value rather than the literal
                    // text.
                    values.Add(field.ColumnName ?? "");
                }
                if (csvColumns.Contains("DecimalDigits"))
                {
                    if (field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Currency)
                    {
                        values.Add(field.DecimalDigits ?? "");
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("DefCat"))
                {
                    if (field.FieldType == FieldType.DefCat && field.DefCat != null)
                    {
                        values.Add(field.DefCat.ToString());
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("FillDecimalDigits"))
                {
                    if (field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Currency)
                    {
                        values.Add(field.FillDecimalDigits ?? "");
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("ShowThousandsSeparator"))
                {
                    if (field.FieldType == FieldType.Decimal || field.FieldType == FieldType.Currency)
                    {
                        values.Add(field.ShowThousandsSeparator ?? "");
                    }
                    else
                    {
                        values.Add("");
                    }
                }
                if (csvColumns.Contains("Hira"))
                {
                    values.Add(field.Hira ?? "");
                }

                if (csvColumns.Contains("IsEditable"))
                {
                    values.Add(field.IsEditable + "");
                }
                if (csvColumns.Contains("IsIndexed"))
                {
                    values.Add(field.IsIndexed + "");
                }
                if (csvColumns.Contains("IsMandatory"))
                {
                    values.Add(field.IsMandatory + "");
                }
                if (csvColumns.Contains("IsMandatoryCatalog"))
                {
                    values.Add(field.FieldType == FieldType.Catalog ? (field.IsMandatoryCatalog + "") : "");
                }
                if (csvColumns.Contains("IsMultiLang"))
                {
                    values.Add(field.IsMultiLang + "");
                }
                if (csvColumns.Contains("IsNullable"))
                {
                    values.Add(field.IsNullable + "");
                }
                if (csvColumns.Contains("IsPrimary"))
                {
                    values.Add(field.IsPrimary + "");
                }
                if (csvColumns.Contains("IsUnique"))
                {
                    values.Add(field.IsUnique + "");
                }
                if (csvColumns.Contains("Length"))
                {
                    // Numbers are formatted with the invariant culture, so the output does not
                    // change with the machine's regional settings.
                    values.Add(field.Length.ToString(CultureInfo.InvariantCulture));
                }
                if (csvColumns.Contains("Maximum"))
                {
                    values.Add(field.Maximum ?? "");
                }
                if (csvColumns.Contains("Minimum"))
                {
                    values.Add(field.Minimum ?? "");
                }
                if (csvColumns.Contains("Origin"))
                {
                    values.Add(field.Origin + "");
                }
                if (csvColumns.Contains("PackageId"))
                {
                    values.Add(field.PackageId.ToString(CultureInfo.InvariantCulture));
                }
                if (csvColumns.Contains("Tags"))
                {
                    if (field.Tags != null && field.Tags.Tags != null)
                    {
                        values.Add(field.Tags.ToString().Replace("\r\n", "|").Replace("\"", "\"\"").Replace("\n", "|"));
                    }
                    else
                    {
                        values.Add("");
                    }
                }

                contents.Add(values);
            }

            #endregion

            #region content

            // The header line lists the column names in the given order. For example, FId, Typ and
            // Name give FId;Typ;Name after the trailing separator is removed.
            foreach (var colName in csvColumns)
            {
                sb.Append(colName + ";");
            }
            // Removes the semicolon left after the last column name.
            sb.Remove(sb.Length - 1, 1);

            foreach (var row in contents)
            {
                // The line break is written before each row rather than after it, so the text does
                // not end with an empty line.
                sb.AppendLine();
                foreach (var column in row)
                {
                    // Every value gets the same line-break and quote treatment before its
                    // semicolon. A comment with two lines therefore stays on one CSV line, joined
                    // by "|".
                    sb.Append(column.Replace("\r\n", "|").Replace("\"", "\"\"").Replace("\n", "|") + ";");
                }
                // Drops the trailing semicolon of the row, so a row with values 8001, Text and
                // Name reads 8001;Text;Name.
                sb.Remove(sb.Length - 1, 1);
            }

            #endregion

            return sb.ToString();
        }

        #endregion
    }
}
