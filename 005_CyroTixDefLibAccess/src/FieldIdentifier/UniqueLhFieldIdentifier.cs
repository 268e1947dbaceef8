/*
 * UniqueLhFieldIdentifier names a field by five table path numbers plus its FID, with zero meaning
 * unset: main table, catalog field FID, trans table, utrans/otrans table and that table's object
 * table. It can be parsed from underscore-separated text, built from integers or from a table
 * array via Create, and written back in the same order by ToString. GetDefTable picks the
 * definition table from those numbers and caches it lazily; Field, SelectionView, the names and
 * the language and currency variants all build on it. Equality and hashing use only the six
 * numbers. UniqueLhFieldIdentifierCollection holds an observable, string-deduplicated list of
 * cloned identifiers and forwards its change events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Selection;
using CyroTix.DefLib.Common.Enum;
using CyroTix.MultiLang;
using CyroTix.Framework;
using CyroTix.Framework.Currency;
using CyroTix.Framework.Serialization;
using CyroTix.Framework.Session;
using CyroTix.Framework.SystemConfiguration;

namespace CyroTix.DefLib.Access.FieldIdentifier
{
	[LanronoSerializable]
	public class UniqueLhFieldIdentifier : ICloneable
	{
		private const string ErrMsg = "Der UniqueLhFieldIdentifier kann nicht erstellt werden.";

		/// <summary>
		/// Lists the six underscore-separated parts that the array constructor expects.
		/// </summary>
		private const string ErrMsg2 =
			"Zur Initialisierung sind 6 Angaben nötig: [MainTbl]_[FidOfCatalogField]_[TransTbl]_[UTransOTransTbl]_[UTransOTransObjectTableNr]_[Feldkennung]";


		/// <summary>
		/// Cache for GetDefTable(true). It is not serialized, and the property setters do not reset
		/// it, so it reflects the numbers in place at first access.
		/// </summary>
		[LanronoNonSerialized] private DefDb _defDbBase;

		/// <summary>
		/// Cache for GetDefTable(false), with the same lifetime as _defDbBase.
		/// </summary>
		[LanronoNonSerialized] private DefDb _defDb;


		/// <summary>
		/// Cache of the selection view for DefDb()'s table. It is filled only when that table
		/// exists.
		/// </summary>
		[LanronoNonSerialized] private SelectionView _selectionView;


		/// <summary>
		/// Stays null until IsLinkField first evaluates it. After that the cached answer is reused.
		/// </summary>
		private bool? _isLinkField;

		/// <summary>
		/// The five path numbers, kept in the order used by ToString, GetTblNrs and the
		/// constructors.
		/// </summary>
		private int _mainTableNr;
		private int _fidOfCatalogField;
		private int _transTableNr;
		private int _uTransOTransTableNr;
		private int _uTransOTransObjectTableNr;
		private int _fid;

		public UniqueLhFieldIdentifier()
		{
		}

		/// <summary>
		/// Parses either a six-part alias or one with at least nine parts (see ParseColumnAlias).
		/// The source and brick parts are discarded. For example, "100_0_0_20_0_42" gives main
		/// table 100, utrans table 20 and FID 42.
		/// </summary>
		public UniqueLhFieldIdentifier(String colMetaInfoAlias)
			: this()
		{
			String mainTblNr, objectTblNr, transTblNr, utransOtransTblNr, utransOtransObjectTblNr, fkenn, brickTypeIdent, sourceId;
			ParseColumnAlias(colMetaInfoAlias, out mainTblNr, out objectTblNr, out transTblNr, out utransOtransTblNr, out utransOtransObjectTblNr,
				out fkenn, out sourceId, out brickTypeIdent);

			// TryParse writes 0 when a part is not a plain integer, so such a part becomes "unset"
			// instead of throwing.
			Int32.TryParse(mainTblNr, out _mainTableNr);
			Int32.TryParse(objectTblNr, out _fidOfCatalogField);
			Int32.TryParse(transTblNr, out _transTableNr);
			Int32.TryParse(utransOtransTblNr, out _uTransOTransTableNr);
			Int32.TryParse(utransOtransObjectTblNr, out _uTransOTransObjectTableNr);
			Int32.TryParse(fkenn, out _fid);
		}

		/// <summary>
		/// Needs at least six items. Items after the sixth are ignored, and only the sixth (the
		/// FID) must parse as an integer.
		/// </summary>
		public UniqueLhFieldIdentifier(String[] items) : this()
		{
			if (items == null || items.Length == 0)
			{
				throw new ArgumentException("Der UniqueLhFieldIdentifier kann nicht erstellt werden. Es wurden keine Werte übergeben. " + ErrMsg2);
			}
			if (items.Length < 6)
			{
				throw new ArgumentException(ErrMsg + " " + ErrMsg2);
			}

			// Only the first five table entries go to FillMe. The FID is passed separately after
			// validation.
			var tmpItems = new String[5];
			Array.Copy(items, tmpItems, 5);
			Int32 fkenn;
			if (Int32.TryParse(items[5], out fkenn))
			{
				FillMe(tmpItems, fkenn);
				return;
			}
			throw new ArgumentException(ErrMsg + ". Die Feldkennung ist keine Ganzzahl: " + items[5]);
		}

		/// <summary>
		/// The shorter overloads pass zero for each omitted path number and no locale.
		/// </summary>
		public UniqueLhFieldIdentifier(Int32 mainTblNr, Int32 fkenn)
			: this(mainTblNr, 0, 0, 0, 0, fkenn, null)
		{
		}

		public UniqueLhFieldIdentifier(Int32 mainTblNr, Int32 fidOfCatalogField, Int32 fkenn)
			: this(mainTblNr, fidOfCatalogField, 0, 0, 0, fkenn, null)
		{
		}

		public UniqueLhFieldIdentifier(Int32 mainTblNr, Int32 fidOfCatalogField, Int32 transTblNr, Int32 fkenn)
			: this(mainTblNr, fidOfCatalogField, transTblNr, 0, 0, fkenn, null)
		{
		}

		public UniqueLhFieldIdentifier(Int32 mainTblNr, Int32 fidOfCatalogField, Int32 transTblNr, Int32 uTransOtransTblNr, Int32 fkenn)
			: this(mainTblNr, fidOfCatalogField, transTblNr, uTransOtransTblNr, 0, fkenn, null)
		{
		}

		/// <summary>
		/// Creates a UniqueLhFieldIdentifier by the given table Nrs, FIDs
		/// </summary>
		/// <param name="mainTblNr">the main table nr</param>
		/// <param name="fidOfCatalogField">Fid of the catalog field</param>
		/// <param name="transTblNr">the id of a trans table (0 if not given)</param>
		/// <param name="uTransOtransTblNr">the id of a (o)utransaction table (0 if not given)</param>
		/// <param name="uTransOtransObjektTblNr">the id of the corresponding object table if the base field 
		/// can be used for a (o)utransaction table (0 if not needed)</param>
		/// <param name="fkenn">the FID of the base field</param>
		public UniqueLhFieldIdentifier(Int32 mainTblNr, Int32 fidOfCatalogField, Int32 transTblNr, Int32 uTransOtransTblNr, Int32 uTransOtransObjektTblNr, Int32 fkenn, string locale = null)
			: this()
		{
			_mainTableNr = mainTblNr;
			_fidOfCatalogField = fidOfCatalogField;
			_transTableNr = transTblNr;
			_uTransOTransTableNr = uTransOtransTblNr;
			_uTransOTransObjectTableNr = uTransOtransObjektTblNr;
			_fid = fkenn;
			// The path numbers must be assigned first. GetFieldIdLang calls Field(), which
			// resolves and caches _defDbBase from them.
			_fid = GetFieldIdLang(locale);
		}

		public Int32 MainTableNr
		{
			get => _mainTableNr;
			set => _mainTableNr = value;
		}

		public Int32 FidOfCatalogField
		{
			get => _fidOfCatalogField;
			set => _fidOfCatalogField = value;
		}

		public Int32 TransTableNr
		{
			get => _transTableNr;
			set => _transTableNr = value;
		}

		public Int32 UTransOTransTableNr
		{
			get => _uTransOTransTableNr;
			set => _uTransOTransTableNr = value;
		}

		public Int32 UTransOTransObjectTableNr
		{
			get => _uTransOTransObjectTableNr;
			set => _uTransOTransObjectTableNr = value;
		}

		public Int32 Fid
		{
			get => _fid;
			set => _fid = value;
		}

		public Boolean IsLinkField
		{
			get
			{
				// Only the first call queries DefDbWorld. Later calls return the cached result.
				if (_isLinkField.HasValue)
				{
					return _isLinkField.Value;
				}

				// With no utrans table, or when that table is an otrans, the field cannot be a
				// link field.
				if (UTransOTransTableNr == 0 || IsOTransField)
				{
					_isLinkField = false;
					return _isLinkField.Value;
				}

				DefDb transTable;
				if (!DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(UTransOTransTableNr, out transTable))
				{
					_isLinkField = false;
					return false;
				}

				var @field = transTable?.FieldsFId(_fid);
				// The answer is true only when the utrans table defines this FID with Link origin.
				_isLinkField = @field != null && @field.Origin == UTransFieldOrigin.Link;

				return _isLinkField.Value;
			}
		}

		/// <summary>
		/// Fetches the Field
		/// </summary>
		/// <returns>null if DefDb has not been set or does not contain field</returns>
		public Field Field(Boolean basetable = true)
		{
			// basetable true (the default) searches DefDbBase; false searches DefDb. The two
			// tables can differ for utrans and object-table paths.
			if (basetable)
			{
				return DefDbBase() != null ? DefDbBase().FieldsFId(_fid) : null;
			}
			return DefDb() != null ? DefDb().FieldsFId(_fid) : null;
		}

		/// <summary>
		/// Returns the DefDb which is the (u)trans table for a link field and the base table for all other fields.
		/// </summary>
		public DefDb DefDbBase()
		{
			// A null result is not cached, so a failed lookup runs again on every call.
			return _defDbBase ?? (_defDbBase = GetDefTable(true));
		}

		public DefDb DefDb()
		{
			return _defDb ?? (_defDb = GetDefTable(false));
		}

		public SelectionField SelectionField()
		{
			// The lookup uses the core FID, so language or currency variants resolve to the
			// selection field of their core field.
			return SelectionView() != null ? SelectionView().FieldsFId(UniqueLhFieldIdentifierCore.Fid) : null;
		}

		public SelectionView SelectionView()
		{
			if (_selectionView != null)
			{
				return _selectionView;
			}
			var table = DefDb();
			if (table == null)
			{
				return null;
			}
			// The view world comes from the current thread's security token and is indexed by the
			// resolved table number.
			var defView = DefViewWorld.CreateDefViewWorld(SecurityToken.FromThread().DefWorld).Tables(table.TableNo);
			_selectionView = defView.GetSelectionView();
			return _selectionView;
		}

		private Int32 GetFieldIdLang(string locale)
		{
			var fid = _fid;
			// The FID stays unchanged without a locale, or when the locale is not configured for
			// the thread's install.
			if (String.IsNullOrEmpty(locale))
				return fid;
			if (!DataWorld.Configuration.GetInstallIdLangs(SecurityToken.InstallIdFromThread()).Contains(locale))
				return fid;
			var lang = LHLang.GetLangNo(locale);
			// Maps the locale to a language number and asks the base field for that language's
			// FID.
			return Field().GetLangFId(lang);
		}

		/// <summary>
		/// Is to a utransaction table or to an otrans table
		/// </summary>
		public Boolean IsOTransField
		{
			get
			{
				DefDb defDbWithMetaInfo;
				// The result is not cached, so every call looks up the table world. It is true
				// only for a nonzero table number that resolves to a DefDbTrans.
				return UTransOTransTableNr != 0 && DefDbWorld.CreateDefDbWorld().Tables.TryGetValue(UTransOTransTableNr, out defDbWithMetaInfo)
																					  && defDbWithMetaInfo is DefDbTrans;
			}
		}

		public String TableAlias
		{
			get
			{
				// The object table number is appended only for otrans paths. For example, main 10
				// with utrans 20 gives "t10_0_0_20".
				if (UTransOTransObjectTableNr != 0 && IsOTransField)
				{
					return $"t{MainTableNr}_{FidOfCatalogField}_{TransTableNr}_{UTransOTransTableNr}_{UTransOTransObjectTableNr}";
				}
				return $"t{MainTableNr}_{FidOfCatalogField}_{TransTableNr}_{UTransOTransTableNr}";
			}
		}

		public UniqueLhFieldIdentifier UniqueLhFieldIdentifierCore
		{
			get
			{
				// The field's core FID is used when the field resolves. Otherwise the FID itself
				// is used, which makes this identifier already core.
				var coreFid = Field()?.CoreFId ?? Fid;
				if (coreFid == Fid)
				{
					return this;
				}

				return new UniqueLhFieldIdentifier(MainTableNr, FidOfCatalogField, TransTableNr, UTransOTransTableNr, UTransOTransObjectTableNr, coreFid);
			}
		}

		public UniqueLhFieldIdentifier GetMultiCurrenyUniqueLhFieldIdentifierCurr(Int32 currency)
		{
			// A currency of 0 falls back to the language-or-active-currency variant, as does a
			// currency that is not configured for the install.
			if (currency == 0)
			{
				return UniqueLhFieldIdentifierLangOrCurr;
			}

			foreach (LHCurrencies tmpCurr in DataWorld.Configuration.GetInstallIdCurrencies(SecurityToken.InstallIdFromThread()))
			{
				if ((Int32)tmpCurr == currency)
				{
					return
						new UniqueLhFieldIdentifier(
							MainTableNr, FidOfCatalogField, TransTableNr, UTransOTransTableNr, UTransOTransObjectTableNr,
							GetCurrFid(tmpCurr));
				}
			}

			return UniqueLhFieldIdentifierLangOrCurr;
		}

		public UniqueLhFieldIdentifier UniqueLhFieldIdentifierLangOrCurr
		{
			get
			{
				// Without a resolvable field there is no variant, so the identifier itself is
				// returned.
				var @field = Field();
				if (@field == null)
				{
					return this;
				}

				// A language variant takes precedence. The currency FID is checked only when the
				// language FID equals Fid.
				var langFId = @field.GetLangFId();
				if (langFId != Fid)
				{
					return new UniqueLhFieldIdentifier(MainTableNr, FidOfCatalogField, TransTableNr, UTransOTransTableNr, UTransOTransObjectTableNr, langFId);
				}

				// Uses the thread's active currency. A non-currency field yields Fid, which then
				// returns this.
				var currFid = GetCurrFid(SecurityToken.FromThread().ActiveCurrency);
				if (currFid != Fid)
				{
					return new UniqueLhFieldIdentifier(MainTableNr, FidOfCatalogField, TransTableNr, UTransOTransTableNr, UTransOTransObjectTableNr, currFid);
				}

				return this;
			}
		}

		private Int32 GetCurrFid(LHCurrencies currency)
		{
			var field = Field();
			if (field == null)
			{
				return Fid;
			}

			// Only currency-type fields have per-currency FIDs. Every other type keeps Fid.
			if (field.FieldType != FieldType.Currency)
			{
				return Fid;
			}
			return field.GetCurrencyFId(currency);
		}
		
		/// <summary>
		/// Gets an string which holds the language encoded in the FID of the
		/// UniqueLhFieldIdentifier. If there is no language encoded then Null is returned
		/// </summary>
		public string LanguageForUi(Boolean withBrackets)
		{
			var result = Field();
			if ( result == null || !result.IsMultiLang)
			{
				return null;
			}
			// The language is derived from this FID relative to the field's core FID.
			var language=LangHelper.GetLangFromFId(Fid, result.CoreFId);
			return withBrackets ? ("(" + language + ")") : language;
		}
		
		public string CurrencyForUi(Boolean withBrackets)
		{
			var result = Field();
			if ( result == null || result.FieldType != FieldType.Currency)
			{
				return null;
			}
			// The currency is shown only when the install has two or more currencies. With a
			// single currency the label would add nothing.
			if (DataWorld.Configuration.GetInstallIdCurrencies(SecurityToken.InstallIdFromThread()).Length < 2)
			{
				return null;
			}
			// The currency is read from the field's FID and rendered as its attribute code.
			var currency = CurrencyHelper.GetAttribute(result.GetCurrencyFromFId()).Code;
			return withBrackets ? ("(" + currency + ")") : currency;
		}
		/// <summary>
		/// Creates an UniqueLhFieldIdentifier according to the given array, DefDb and field
		/// </summary>
		public static UniqueLhFieldIdentifier Create(Int32[] involvedTbls, DefDb tbl, Field field)
		{
			if (tbl is DefDbObjCat)
			{
				// involvedTbls must be non-empty, because element 0 is read here before any length
				// check.
				Boolean voucherFieldWithoutTable = false;
				if (involvedTbls[0] == 999999)
				{
					// When the first entry is 999999, a missing or zero third entry makes the
					// field's own table the main table.
					voucherFieldWithoutTable = involvedTbls.Length < 3 || involvedTbls[2] == 0;
				}
				if (voucherFieldWithoutTable)
				{
					return new UniqueLhFieldIdentifier(field.Table.TableNo, field.FId);
				}

				// The array length selects the overload, one table number per position. Arrays
				// longer than five use the field's own table.
				switch (involvedTbls.Length)
				{
					case 1:
						return new UniqueLhFieldIdentifier(involvedTbls[0], field.FId);
					case 2:
						return new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], field.FId);
					case 3:
						return new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], involvedTbls[2], field.FId);
					case 4:
						return new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], involvedTbls[2], involvedTbls[3], field.FId);
					case 5:
						return new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], involvedTbls[2], involvedTbls[3], involvedTbls[4], field.FId);
					default:
						return new UniqueLhFieldIdentifier(field.Table.TableNo, field.FId);
				}
			}

			if (tbl is DefDbTrans)
			{
				// Trans tables need at least three entries. With four or more, only the first four
				// are used.
				return involvedTbls.Length > 3
					? new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], involvedTbls[2], involvedTbls[3], field.FId)
					: new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], involvedTbls[2], field.FId);
			}

			if (tbl is DefDbUTrans)
			{
				// Child fields take four path numbers. Parent and link fields also take the object
				// table, so they need five entries. Any other origin throws.
				switch (field.Origin)
				{
					case UTransFieldOrigin.Child:
						return new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], involvedTbls[2], involvedTbls[3], field.FId);
					case UTransFieldOrigin.Parent:
					case UTransFieldOrigin.Link:
						return new UniqueLhFieldIdentifier(involvedTbls[0], involvedTbls[1], involvedTbls[2], involvedTbls[3], involvedTbls[4], field.FId);
					default:
						throw new ArgumentException("Unsupported Utrans field description ");
				}
			}

			throw new ArgumentException($"Table ({tbl.TableNo}, {tbl.Name}) is of unexpected type '{tbl.GetType().Name}'");
		}

		private void FillMe(String[] tblnrs, Int32 fkenn)
		{
			// The FID is set even when no table numbers are given.
			_fid = fkenn;

			if (tblnrs == null || tblnrs.Length == 0)
			{
				return;
			}

			// Callers inside this class pass exactly five entries, so this check applies only to
			// longer arrays.
			if (tblnrs.Length > 5)
			{
				String names = tblnrs.Aggregate("", (current, nr) => current + nr + ",");
				throw new Exception("Es sind maximal 5 Tabellennummern zulässig: " + names.Substring(0, names.Length - 1));
			}

			// Each position is filled only when present. An entry that does not parse sets that
			// number to 0.
			if (tblnrs.Length > 4)
			{
				Int32.TryParse(tblnrs[4], out _uTransOTransObjectTableNr);
			}
			if (tblnrs.Length > 3)
			{
				Int32.TryParse(tblnrs[3], out _uTransOTransTableNr);
			}
			if (tblnrs.Length > 2)
			{
				Int32.TryParse(tblnrs[2], out _transTableNr);
			}
			if (tblnrs.Length > 1)
			{
				Int32.TryParse(tblnrs[1], out _fidOfCatalogField);
			}
			if (tblnrs.Length > 0)
			{
				Int32.TryParse(tblnrs[0], out _mainTableNr);
			}
		}

		public Object Clone()
		{
			// The six-argument constructor without a locale skips the language lookup. The
			// property copy then re-assigns the settable path numbers and FID. Caches and
			// _isLinkField are not copied, so the clone resolves them afresh.
			var clonedObject = new UniqueLhFieldIdentifier(MainTableNr, FidOfCatalogField, TransTableNr, UTransOTransTableNr, UTransOTransObjectTableNr, Fid);
			foreach (var propertyInfo in GetType().GetProperties().Where(propertyInfo => propertyInfo.GetSetMethod() != null))
			{
				propertyInfo.SetValue(clonedObject, propertyInfo.GetValue(this, null), BindingFlags.SetProperty, null, null, CultureInfo.CurrentCulture);
			}

			return clonedObject;
		}

		private DefDb GetDefTable(Boolean basetable)
		{
			var allDefDb = DefDbWorld.CreateDefDbWorld();
			var tableNoToIdentify = 0;
			// The branches are checked in priority order: catalog FID, object table, utrans table,
			// trans table, main table. A branch that cannot resolve leaves 0, which normally ends
			// in null.
			if (FidOfCatalogField != 0)
			{
				//FID of Catalog set -> this field means a THE REFERENCE on the catalog
				var locUlfi = new UniqueLhFieldIdentifier(MainTableNr, 0, TransTableNr, UTransOTransTableNr, UTransOTransObjectTableNr, FidOfCatalogField);
				if (locUlfi.DefDb()?.FieldsFId(FidOfCatalogField)?.Catalog != null)
				{
					tableNoToIdentify = locUlfi.DefDb().FieldsFId(FidOfCatalogField).Catalog.TableNo;
				}
				else
				{
					// Otherwise the table number is derived by subtraction. For example, catalog
					// FID 21000123 gives table 123.
					tableNoToIdentify = FidOfCatalogField - 21000000;
				}
			}
			else if (UTransOTransObjectTableNr != 0)
			{
				//FID of Catalog not set, UTransObjectTable not default -> this identifies that a otrans field is
				//represented through an utrans field
				if (IsOTransField)
				{
					tableNoToIdentify = UTransOTransObjectTableNr;
				}
				else if (basetable)
				{
					//not an oTrans field
					if (IsLinkField)
					{
						// For the base table, link fields always resolve to table number 2.
						tableNoToIdentify = 2;
					}
					else if (allDefDb.Tables.ContainsKey(UTransOTransObjectTableNr) && allDefDb.Tables[UTransOTransObjectTableNr].FieldsFId(_fid) != null)
					{
						tableNoToIdentify = UTransOTransObjectTableNr;
					}
				}
				else
				{
					// The non-base lookup of a non-otrans field resolves to the utrans table
					// itself.
					tableNoToIdentify = UTransOTransTableNr;
				}
			}
			else if (UTransOTransTableNr != 0)
			{
				if (IsOTransField)
				{
					tableNoToIdentify = UTransOTransTableNr;
				}
				else
				{
					if (basetable)
					{
						// The base table of a utrans field is the utrans table's child, chosen
						// only when the utrans table defines this FID.
						var utable = allDefDb.Tables.ContainsKey(UTransOTransTableNr) ? allDefDb.Tables[UTransOTransTableNr] as DefDbUTrans : null;
						if (utable?.FieldsFId(_fid) != null)
						{
							tableNoToIdentify = utable.Child.TableNo;
						}
					}
					else
					{
						tableNoToIdentify = UTransOTransTableNr;
					}
				}
			}
			else if (TransTableNr != 0)
			{
				// The trans and main tables are chosen only when they actually define the FID.
				if (allDefDb.Tables.ContainsKey(TransTableNr) && allDefDb.Tables[TransTableNr].FieldsFId(_fid) != null)
				{
					tableNoToIdentify = TransTableNr;
				}
			}
			else if (MainTableNr != 0)
			{
				if (allDefDb.Tables.ContainsKey(MainTableNr))
				{
					if (allDefDb.Tables[MainTableNr].FieldsFId(_fid) != null)
					{
						tableNoToIdentify = MainTableNr;
					}
				}
			}

			return allDefDb.Tables.ContainsKey(tableNoToIdentify) ? allDefDb.Tables[tableNoToIdentify] : null;
		}

		public Int32[] GetTblNrsWithoutZeros()
		{
			// Positions are lost here. For example, [100, 0, 0, 20, 0] becomes [100, 20].
			return GetTblNrs().Where(x => x != 0).ToArray();
		}

		public Int32[] GetTblNrs()
		{
			return new[] { _mainTableNr, _fidOfCatalogField, _transTableNr, _uTransOTransTableNr, _uTransOTransObjectTableNr };
		}

		private void ParseColumnAlias(String identifier, out String mainTblNr, out String objectTblNr, out String transTblNr, out String utransOtransTblNr, out String utransOtransObjectTblNr, out String fkenn, out String sourceId, out String brickTypeIdent)
		{
			// With nine or more parts, part 0 is skipped, parts 1–2 are source and brick, and
			// parts 3–8 are the six numbers. Fewer than six parts throws IndexOutOfRangeException
			// at the index reads below.
			var parts = identifier.Split(new[] { "_" }, StringSplitOptions.None);
			if (parts.Length >= 9)
			{
				sourceId = parts[1];
				brickTypeIdent = parts[2];
				mainTblNr = parts[3];
				objectTblNr = parts[4];
				transTblNr = parts[5];
				utransOtransTblNr = parts[6];
				utransOtransObjectTblNr = parts[7];
				fkenn = parts[8];
				return;
			}
			// With six to eight parts, the first six are used in path order and any extra parts
			// are ignored.
			sourceId = "";
			brickTypeIdent = "";
			mainTblNr = parts[0];
			objectTblNr = parts[1];
			transTblNr = parts[2];
			utransOtransTblNr = parts[3];
			utransOtransObjectTblNr = parts[4];
			fkenn = parts[5];
		}

		public override String ToString()
		{
			// Produces the six-part form that the string and array constructors read back.
			// Collection deduplication also relies on it.
			return $"{MainTableNr}_{FidOfCatalogField}_{TransTableNr}_{UTransOTransTableNr}_{UTransOTransObjectTableNr}_{Fid}";
		}

		public String IdentifierAsString => ToString();

		/// <summary>
		/// Checks if fields are for the same main table
		/// </summary>
		public Boolean FieldIdentifierInBranch(String text)
		{
			// The text goes through the alias constructor. Only the main and trans table numbers
			// are compared.
			var field = new UniqueLhFieldIdentifier(text);
			return field.MainTableNr == MainTableNr && field.TransTableNr == TransTableNr;
		}

		public UniqueLhFieldIdentifier GetGuidUlfi()
		{
			var locUTransOTransObjectTableNr = UTransOTransObjectTableNr;

			// For a non-catalog utrans path that is not otrans, the utrans table's parent replaces
			// the object table. The cast assumes DefDb() resolved to a DefDbUTrans.
			if (FidOfCatalogField == 0 && UTransOTransTableNr != 0 && !IsOTransField)
			{
				locUTransOTransObjectTableNr = ((DefDbUTrans) DefDb()).Parent.TableNo;
			}

			// The path is kept and the FID is replaced with 999.
			return new UniqueLhFieldIdentifier(MainTableNr, FidOfCatalogField, TransTableNr, UTransOTransTableNr, locUTransOTransObjectTableNr, 999);
		}

		private String GetBaseFieldName()
		{
			// Without a resolvable table or field, the raw six-part string serves as the name.
			if (DefDbBase() == null)
			{
				return ToString();
			}

			var field = Field();
			return field == null ? ToString() : $"{FieldTableName}: {field.Name}";
		}

		public String GetName()
		{
			// The selection field name is preferred. The base field name is the fallback at each
			// step.
			if (SelectionView() == null)
			{
				return GetBaseFieldName();
			}
			var selField = SelectionField();
			return selField != null ? $"{FieldTableName}: {selField.Name}" : GetBaseFieldName();
		}

		public Int32 GetDbFieldLength()
		{
			var field = Field();
			// Catalog fields report the length of the catalog's primary key field. A missing
			// length counts as 0.
			return field.Catalog != null ? (field.Catalog.CatalogPkField.Length ?? 0) : (field.Length ?? 0);
		}

		public String FieldTableName
		{
			get
			{
				// Non-otrans utrans paths are named after the utrans table (DefDb). All other
				// paths use the field's own table.
				if (UTransOTransTableNr != 0 && !IsOTransField)
				{
					return DefDb().Name;
				}

				var text = Field().Table.Name.ToString();
				if (IsOTransField)
				{
					// Appends the translated otrans label in parentheses.
					text += $" ({LangHelper.T("2978#Oberbewegung")})";
				}
				return text;
			}
		}

		public String FieldName => GetName();

		#region Equals functions

		public static Boolean operator ==(UniqueLhFieldIdentifier a, UniqueLhFieldIdentifier b)
		{
			// The null check keeps == from calling Equals on a null left operand. Two nulls are
			// equal.
			if (ReferenceEquals(a, null))
			{
				return ReferenceEquals(b, null);
			}

			return a.Equals(b);
		}

		public static Boolean operator !=(UniqueLhFieldIdentifier a, UniqueLhFieldIdentifier b)
		{
			return !(a == b);
		}

		public override Boolean Equals(Object obj)
		{
			// Compares only the six numbers. Caches and _isLinkField play no part.
			var locIdentifier = obj as UniqueLhFieldIdentifier;
			if (ReferenceEquals(locIdentifier, null))
			{
				return false;
			}

			if (_mainTableNr != locIdentifier._mainTableNr)
			{
				return false;
			}
			if (_fidOfCatalogField != locIdentifier._fidOfCatalogField)
			{
				return false;
			}

			if (_transTableNr != locIdentifier._transTableNr)
			{
				return false;
			}

			if (_uTransOTransTableNr != locIdentifier._uTransOTransTableNr)
			{
				return false;
			}

			if (_uTransOTransObjectTableNr != locIdentifier._uTransOTransObjectTableNr)
			{
				return false;
			}

			if (_fid != locIdentifier._fid)
			{
				return false;
			}

			return true;
		}

		public override Int32 GetHashCode()
		{
			// XOR of the six numbers, consistent with Equals. Values swapped between positions
			// collide: (100, …, 42) and (42, …, 100) hash alike.
			return MainTableNr ^ FidOfCatalogField
				   ^ TransTableNr ^ UTransOTransTableNr
				   ^ UTransOTransObjectTableNr ^ Fid;
		}

		#endregion
	}

	public class UniqueLhFieldIdentifierCollection : INotifyPropertyChanged
	{
		#region Members

		private ObservableCollection<UniqueLhFieldIdentifier> _identifiers;
		private UniqueLhFieldIdentifier _selectedIdentifier;

		#endregion

		public UniqueLhFieldIdentifierCollection()
		{
			_identifiers = new ObservableCollection<UniqueLhFieldIdentifier>();
			// Subscribes so that every change to the inner list is re-raised as this object's
			// CollectionChanged. Dispose unsubscribes.
			_identifiers.CollectionChanged += IdentifiersCollectionChanged;
		}

		private void IdentifiersCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
		{
			CollectionChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Tells the QueryAdministration that a new field is to be added from the outer world e.g. from 
		/// the BrickLib
		/// </summary>
		/// <param name="identifier"></param>
		public void AddField(UniqueLhFieldIdentifier identifier)
		{
			// Only raises OnAddField. The identifier is not added to the list, so subscribers
			// decide what happens.
			OnAddField?.Invoke(this, new ObjectEventArgs(identifier));
		}

		public void RemoveAllIdents()
		{
			_identifiers.Clear();
		}

		public void AddIdent(UniqueLhFieldIdentifier identifier)
		{
			// Duplicates are detected by string form. A clone is stored, so later changes to the
			// caller's object do not reach the list.
			if (_identifiers.Select(item => item).Count(item => item.ToString() == identifier.ToString()) == 0)
			{
				_identifiers.Add((UniqueLhFieldIdentifier) identifier.Clone());
			}
		}

		public void RemoveIdent(UniqueLhFieldIdentifier identifier)
		{
			// Repeats until no match remains, removing every entry whose core form has the same
			// string as the argument. Each removal raises CollectionChanged.
			while (true)
			{
				var firstOrDefault =
					_identifiers.Select(ident => ident).FirstOrDefault(ident => ident.UniqueLhFieldIdentifierCore.ToString() == identifier.ToString());
				if (firstOrDefault == null)
				{
					return;
				}
				_identifiers.Remove(firstOrDefault);
			}
		}

		public void Dispose()
		{
			// Clearing first raises a reset event to subscribers before the forwarding handler is
			// detached.
			RemoveAllIdents();
			_identifiers.CollectionChanged -= IdentifiersCollectionChanged;
		}

		/// <summary>
		/// Returns a new list, so changes to it do not affect the collection.
		/// </summary>
		public List<UniqueLhFieldIdentifier> CurrentIdentifiers => _identifiers.ToList();

		public UniqueLhFieldIdentifier SelectedIdentifier
		{
			get => _selectedIdentifier;
			set
			{
				// Stores the core form of the value, so a null value throws. PropertyChanged is
				// raised even when the value is unchanged.
				_selectedIdentifier = value.UniqueLhFieldIdentifierCore;
				OnPropertyChanged("SelectedIdentifier");
			}
		}

		#region INotifyPropertyChanged Members

		/// <summary>
		/// The attribute targets the compiler-generated backing field, so subscribers are excluded
		/// from serialization.
		/// </summary>
		[field: LanronoNonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(String name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		#endregion

		#region Eventhandler

		/// <summary>
		/// add field event
		/// </summary>
		public event EventHandler<ObjectEventArgs> OnAddField;

		/// <summary>
		/// Triggers whenever a data event occurred
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		#endregion
	}
}
