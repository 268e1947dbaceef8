/*
 * Wraps a core table definition from a table-definition world and exposes its fields, drawn
 * fields, names, tags and indexes to the access layer. The constructor copies the core field lists
 * into local Field and DrawnField wrappers, and most other members derive values from those lists
 * or from the core object. Derived values are built on first use and kept in lazily filled caches.
 * ClearCaches and ResetCaches drop some of these caches so that they are rebuilt. Two definitions
 * are equal when their TableNo matches, and they sort by the world's InstallId and then by
 * TableNo.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.Db;
using CyroTix.DefLib.Core.Db.Impl;
using CyroTix.Framework;
using CyroTix.Framework.Collection;
using CyroTix.Framework.Keys;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Xml;
using CyroTix.Toolkit;
using CyroTix.MultiLang;
using BaseDefDb = CyroTix.DefLib.Core.Db.DefDb;

namespace CyroTix.DefLib.Access.Db {
	/// <summary>
	/// Subclasses supply the table type, key fields, sort fields, the check and removal logic, and
	/// may add fields through the protected Insert methods.
	/// </summary>
	public abstract class DefDb : IComparable<DefDb> {
		/// <param name="tableNo">Table ID (&gt; 2000000000)</param>
		/// <param name="world">World that the DefDb will live in.</param>
		protected DefDb(int tableNo, DefDbWorld world)
			: this(world, world.BaseDefWorld[tableNo]) {
		}

		/// <summary>
		/// World and TableNo are assigned only after the Field and DrawnField wrappers are
		/// constructed, so those wrappers receive this object before either value is set.
		/// </summary>
		protected DefDb(DefDbWorld world, BaseDefDb baseDefDb) {
			BaseDefDb = baseDefDb;

			// For a DefDbUTransBase core definition no Field wrappers are created here, so Fields
			// stays null unless a subclass assigns it.
			if(!(baseDefDb is DefDbUTransBase)) {
				this.Fields = new List<Field>();
				foreach (var field in this.BaseDefDb.Fields) {
					this.Fields.Add(new Field(this, field));
				}
			}

			// A core definition without drawn fields yields an empty array rather than null, so
			// callers can iterate DrawnFields without a null check.
			if (BaseDefDb.DrawnFields != null) {
				this.DrawnFields = new DrawnField[baseDefDb.DrawnFields.Length];
				int i = 0;
				foreach (var field in this.BaseDefDb.DrawnFields) {
					this.DrawnFields[i++] = new DrawnField(this, field);
				}
			} else {
				this.DrawnFields = new DrawnField[0];
			}

			this.World = world;
			this.TableNo = this.BaseDefDb.TableNo;
		}

		public BaseDefDb BaseDefDb { get; }
		public DefDbWorld World { get; }

		public abstract string TableType { get; }
		public int TableNo { get; set; }
		public bool ShowOnMobile => BaseDefDb?.ShowOnMobile ?? false;

		/// <summary>
		/// Built once and cached; a missing core name gives MultiLangString.Empty.
		/// </summary>
		public MultiLangString Name => this._name ??
		                               (this._name = this.BaseDefDb.Name != null
			                               ? new MultiLangString(this.BaseDefDb.Name)
			                               : MultiLangString.Empty);

		/// <summary>
		/// Falls back to Name (not Empty) when the core definition has no singular form.
		/// </summary>
		public MultiLangString Singular => this._singular ??
		                                   (this._singular =
			                                   this.BaseDefDb.Singular != null
				                                   ? new MultiLangString(this.BaseDefDb.Singular)
				                                   : this.Name);

		public MultiLangString Plural => this._plural ??
		                                 (this._plural = this.BaseDefDb.Plural != null
			                                 ? new MultiLangString(this.BaseDefDb.Plural)
			                                 : MultiLangString.Empty);

		public string DbTable => this.BaseDefDb.DBTable;

		public List<Field> Fields { get; protected set; }

		/// <summary>
		/// Note: Ordered by Kenn
		/// </summary>
		public List<int> FieldIds => this._fieldIds ??
		                             (this._fieldIds =
			                             Fields.Select(f => f.FId).OrderBy(f => f).ToList());

		/// <summary>
		/// Keeps only the fields whose FId equals their CoreFId, sorted ascending, and caches the
		/// list; ClearCaches does not reset this cache.
		/// </summary>
		public List<int> CoreFieldIds => this._coreFieldIds ?? (this._coreFieldIds = this.Fields.Where(f => f.FId == f.CoreFId)
			                                 .Select(f => f.FId)
			                                 .OrderBy(f => f)
			                                 .ToList());

		public DrawnField[] DrawnFields {
			get;
		}

		public int PackageId => this.BaseDefDb.PackageId;

		public bool IsSystemTable => this.BaseDefDb.IsSystemTable;

		/// <summary>
		/// Lookup from FId to Field built by FieldsFId, and cleared by ResetCaches. It is volatile
		/// so that other threads see either null or a fully built dictionary.
		/// </summary>
		[LanronoNonSerialized]
		protected volatile Dictionary<int, Field> FieldsFIds;

		/// <summary>
		/// Cache of fields by hierarchy name, then by catalog table number, filled by
		/// FieldsWithCatalog.
		/// </summary>
		[LanronoNonSerialized]
		private volatile ThreadSafeDictionary<string, Dictionary<int, List<Field>>> _hirafieldsWithCatalog;

		/// <summary>
		/// Comprises all or part of the table name for the data table.
		/// </summary>
		public abstract Field PkField { get; }

		/// <summary>
		/// Comprises all or part ot the table name for the data table whenever
		/// this Table is used as a catalog table.
		/// </summary>
		public abstract Field CatalogPkField { get; }

		/// <summary>
		/// Returns true if the table has an associated data table.
		/// </summary>
		public abstract bool HasPhysicalTable { get; }

		public abstract List<Field> SortFields { get; }

		/// <summary>
		/// Set behind-the-scenes caches to null.
		/// </summary>
		public virtual void ClearCaches() {
			// Clears the tag, field-id, IField, drawn-field and catalog caches. It leaves
			// FieldsFIds, _coreFieldIds and the cached names untouched.
			this._tags = null;
			this._fieldIds = null;

			this._iFields = null;
			this._drawnFieldsFId = null;
			this._hirafieldsWithCatalog = null;
		}

		[LanronoNonSerialized]
		private volatile Dictionary<string, string> _tags;

		public Dictionary<string, string> TagsDictionary {
			get {
				Dictionary<string, string> dict = this._tags;
				if (dict != null) {
					return dict;
				}

				dict = new Dictionary<string, string>();

				// When the core definition has no tags, an empty dictionary is cached so that
				// later calls skip this check.
				if (this.BaseDefDb == null || this.BaseDefDb.Tags == null ||
				    this.BaseDefDb.Tags.Tags == null ||
				    this.BaseDefDb.Tags.Tags.Length == 0) {
					this._tags = dict;
					return this._tags;
				}

				// Keys are stored lowercased and null values become "", so duplicate ids differing
				// only in case collapse and the last one wins.
				foreach (FieldTag fieldTag in this.BaseDefDb.Tags.Tags) {
					dict[fieldTag.Id.ToLowerInvariant()] = fieldTag.Value ?? "";
				}

				this._tags = dict;
				return dict;
			}
		}

		public string Tag(string id) {
			// A null or empty id returns null, the same result as an unknown id.
			if(string.IsNullOrEmpty(id)) {
				return null;
			}

			//if the id is not in the dict, returns null
			string Tag;
			// The id is lowercased to match the keys built by TagsDictionary, which makes the
			// lookup case-insensitive.
			if(!this.TagsDictionary.TryGetValue(id.ToLowerInvariant(), out Tag)) {
				return null;
			}

			//if the id does exist in the dict, returns "", "\r\ntext" or "\r\ntext1\r\ntext2"
			return Tag;
		}

		public virtual FirstShown FirstShown => (FirstShown) 0;

		/// <summary>
		/// Gets a { Field } from a { Kenn } / { FId } or returns null if none.
		/// </summary>
		public Field FieldsFId(int fId) {
			Field field;

			// The map is built locally and published only when complete. Two threads racing here
			// each build their own copy and the last assignment wins; for duplicate FIds the later
			// field in the list wins.
			if(this.FieldsFIds == null) {
				Dictionary<int, Field> tmpFieldsFIds = new Dictionary<int, Field>();
				foreach(Field tmpField in this.Fields) {
					tmpFieldsFIds[tmpField.FId] = tmpField;
				}

				this.FieldsFIds = tmpFieldsFIds;

				return !tmpFieldsFIds.TryGetValue(fId, out field) ? null : field;
			}

			return !this.FieldsFIds.TryGetValue(fId, out field) ? null : field;
		}

		public virtual string FieldColumnNamesAsString(IEnumerable<string> columnNames = null) {
			// Once a non-empty string has been built it is returned as is, and any columnNames
			// passed on later calls are ignored.
			if(!string.IsNullOrEmpty(FieldColumnNames)) {
				return FieldColumnNames;
			}

			// Union puts the extra names first, then the field column names, drops duplicates and
			// skips empty names. For example, extra ["Id"] with columns ["Id", "Name", ""] gives
			// "Id, Name".
			columnNames = (columnNames ?? new List<string>()).Union(this.Fields.Select(field => field.ColumnName))
				.Where(name => !string.IsNullOrEmpty(name));

			bool first = true;

			foreach(string name in columnNames) {
				if(first) {
					first = false;
				} else {
					FieldColumnNames += ", ";
				}

				FieldColumnNames += name;
			}

			return FieldColumnNames;
		}

		protected string FieldColumnNames;

		public List<Field> FieldsWithCatalog(int catalogNo, string hieraName = "") {
			// A null or empty hierarchy name matches fields of any hierarchy.
			if(hieraName == null) {
				hieraName = "";
			}

			ThreadSafeDictionary<string, Dictionary<int, List<Field>>> hirafieldsWithCatalog = this._hirafieldsWithCatalog;
			if (hirafieldsWithCatalog == null) {
				hirafieldsWithCatalog = new ThreadSafeDictionary<string, Dictionary<int, List<Field>>>();
				this._hirafieldsWithCatalog = hirafieldsWithCatalog;
			}

			// Past 100 cached hierarchy names, or for names longer than 2048 characters, the
			// result is computed fresh and not cached, which bounds the cache's size.
			if(hirafieldsWithCatalog.Count > 100 || hieraName.Length > 2048) {
				return Fields.Where(f => f.Catalog != null && f.Catalog.TableNo == catalogNo && (hieraName == "" || f.Hira == hieraName))
					.ToList();
			}

			// Each hierarchy name gets its own inner dictionary, and the lock on it serializes
			// both the lookup and the fill for that hierarchy.
			Dictionary<int, List<Field>> fldsByCatKenn = hirafieldsWithCatalog.TryGetValueOrCreate(hieraName, () => new Dictionary<int, List<Field>>());

			lock(fldsByCatKenn) {
				List<Field> fldsWithCat;
				if(fldsByCatKenn.TryGetValue(catalogNo, out fldsWithCat)) {
					return fldsWithCat;
				}

				fldsWithCat = Fields.Where(f => f.Catalog != null && f.Catalog.TableNo == catalogNo && (hieraName == "" || f.Hira == hieraName))
					.ToList();
				// The cached list is returned itself, so every caller asking for the same catalog
				// and hierarchy receives the same list instance.
				fldsByCatKenn.Add(catalogNo, fldsWithCat);
				return fldsWithCat;
			}
		}

		[LanronoNonSerialized]
		private volatile Dictionary<int, IField> _iFields;

		public IField IFieldsFId(int fId) {
			IField iField;

			var tmp = this._iFields;
			if(tmp == null) {
				tmp = new Dictionary<int, IField>();

				foreach(Field tmpField in this.Fields) {
					tmp[tmpField.FId] = tmpField;
				}

				// Drawn fields are added after regular fields, so a drawn field with the same FId
				// replaces the regular field in this map.
				if(this.DrawnFields != null && this.DrawnFields.Length > 0) {
					foreach(DrawnField tmpField in this.DrawnFields) {
						tmp[tmpField.FId] = tmpField;
					}
				}

				this._iFields = tmp;

				return tmp.TryGetValue(fId, out iField) ? iField : null;
			}

			return tmp.TryGetValue(fId, out iField) ? iField : null;
		}

		public Field FieldsFId(FKenns fId) {
			return this.FieldsFId((int) fId);
		}

		public bool IsMultiLang { get; internal set; }

		[LanronoNonSerialized]
		private volatile List<int> _fieldIds;

		[LanronoNonSerialized]
		private volatile List<int> _coreFieldIds;

		[LanronoNonSerialized]
		private volatile Dictionary<int, DrawnField> _drawnFieldsFId;

		public DrawnField DrawnFieldsFId(int fId) {
			var tmp = this._drawnFieldsFId;
			if(tmp == null) {
				tmp = new Dictionary<int, DrawnField>();

				if(this.DrawnFields != null) {
					foreach(DrawnField df in this.DrawnFields) {
						// Add throws an ArgumentException if two drawn fields share an FId.
						tmp.Add(df.FId, df);
					}
				}

				this._drawnFieldsFId = tmp;
			}

			return tmp.ContainsKey(fId) ? tmp[fId] : null;
		}

		private MultiLangString _singular;
		private MultiLangString _name;
		private MultiLangString _plural;

		public List<Index> CompoundIndexes { get; protected set; }

		/// <summary>
		/// Indexes are built before the caches are reset.
		/// </summary>
		public virtual void BuildInternalFields() {
			this.BuildIndexes();

			this.ResetCaches();
		}

		public void BuildIndexes() {
			if(this.CompoundIndexes == null) {
				this.CompoundIndexes = new List<Index>();
			}

			// Existing entries are kept, so each call appends another set of indexes.
			foreach(Field field in this.Fields) {
				if (field is UTransField) {
					continue;
				}
				if (!field.IsIndexed && !field.IsUnique) {
					continue;
				}
				// The MandatorId field gets no index of its own because it is appended as the
				// second column of the other single-field indexes.
				if (field.FId == (int)FKenns.MandatorId) {
					continue;
				}

				// PrimaryKey and UniqueId always get a unique single-column index, whatever their
				// IsUnique flag says.
				if (field.FId == (int)FKenns.PrimaryKey || field.FId == (int)FKenns.UniqueId) {
					this.CompoundIndexes.Add(new Index(this, true, false, field.FId));
				} else {
					this.CompoundIndexes.Add(new Index(this, field.IsUnique, false, field.FId, (int)FKenns.MandatorId));
				}
			}

			if(this.BaseDefDb.CompoundIndexes == null) {
				return;
			}

			// Compound indexes from the core definition are added after the per-field ones,
			// keeping their uniqueness, direction and field order.
			foreach(CyroTix.DefLib.Core.Db.Index ind in this.BaseDefDb.CompoundIndexes) {
				this.CompoundIndexes.Add(new Index(this, ind.IsUnique, ind.IsDescending, ind.FIds
					.ToArray()));
			}
		}

		public override bool Equals(object obj) {
			DefDb dd = obj as DefDb;
			if (dd == null) {
				return false;
			}

			// Only TableNo is compared, so definitions from different worlds with the same number
			// are equal, while CompareTo still orders them by InstallId.
			return dd.TableNo == this.TableNo;
		}

		public static bool operator == (DefDb dd1, DefDb dd2) {
			// The casts to object keep the null checks from calling this operator again.
			if((object) dd1 != null) {
				return dd1.Equals(dd2);
			}

			return (object) dd2 == null;
		}

		public static bool operator != (DefDb dd1, DefDb dd2) {
			return !(dd1 == dd2);
		}

		/// <summary>
		/// Uses TableNo, matching Equals, so equal definitions hash alike.
		/// </summary>
		public override int GetHashCode() {
			return this.TableNo;
		}

		public int CompareTo(DefDb other) {
			if (other == null)
				throw new ArgumentNullException(nameof(other));

			// An ordinal comparison of install ids groups definitions by world, and TableNo orders
			// them within a world.
			var ret = string.Compare(this.World.InstallId, other.World.InstallId, StringComparison.Ordinal);

			if (ret != 0) {
				return ret;
			}

			ret = this.TableNo.CompareTo(other.TableNo);

			return ret;
		}

		/// <summary>
		/// For example, table 2000000005 named Orders with data table T_Orders prints as
		/// "2000000005 Orders T_Orders".
		/// </summary>
		public override string ToString() {
			return $"{this.TableNo} {this.Name} {this.DbTable}";
		}

		/// <summary>
		/// Returns true if the table is based on some data type and has a canonical
		/// name for the data table.
		/// </summary>
		internal abstract bool Check();

		/// <summary>
		/// Subclasses can override this to drop further caches, and the Insert methods call it
		/// after changing Fields.
		/// </summary>
		internal virtual void ResetCaches() {
			this.FieldsFIds = null;
		}

		/// <summary>
		/// Inserts the field at the start of the list.
		/// </summary>
		/// <param name="field"></param>
		protected void Append(Field field) {
			this.Fields.Insert(0, field);
			this.ResetCaches();
		}

		protected void Insert(Field field) {
			this.Fields.Insert(0, field);
			this.ResetCaches();
		}

		/// <summary>
		/// The fields are placed at the front of the list in the order they are given.
		/// </summary>
		protected void Insert(params Field[] fields) {
			this.Fields.InsertRange(0, fields);
			this.ResetCaches();
		}

		internal abstract void Remove(int tableNo);
	}
}
