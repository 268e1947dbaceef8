/*
 * Builds and caches the per-install definition worlds by pairing a shared core database and core
 * view worlds with access-level wrappers keyed by lowercase world name. DbDefsLoaded must run
 * first: it creates the access database world and the view-world dictionary, then builds the "def"
 * world. Each later world is built on first use through the indexer. Building a world fetches its
 * views once per base world, adds them to both layers, and drops trans tables the database lacks.
 * It then strips trans tabs and lists that the license does not cover, and finally rewires the
 * definitions. PostScanHira later trims inactive objects' views down to a reduced field set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.DefLib.Access.View;
using CyroTix.DefLib.Access.View.Impl;
using CyroTix.DefLib.Common.Enum;
using CyroTix.Framework.Unity;
using CyroTix.Toolkit.License;

namespace CyroTix.DefLib.Access
{
	public class DataWorld
	{
		/// <summary>
		/// Called with the lowercase world name, and only when that name's core view world is first
		/// created.
		/// </summary>
		readonly Core.View.RequestDefViews _viewsRequester;

		/// <summary>
		/// Handed to every new core view world that AddDefWorld creates.
		/// </summary>
		private readonly Core.View.RequestRibbon _ribbonRequester;

		/// <summary>
		/// Access database world over DefDbWorldBase; DbDefsLoaded replaces it, and the DefDbWorld
		/// property creates it lazily.
		/// </summary>
		private DefDbWorld _defDbWorld;

		/// <summary>
		/// Access view worlds keyed by lowercase name; assigned only in DbDefsLoaded, so the
		/// indexer and AddDefWorld need that call first.
		/// </summary>
		private Dictionary<string, DefViewWorld> _defViewWorlds;

		/// <summary>
		/// Shared by every instance; volatile makes the cached value visible to other threads once
		/// set.
		/// </summary>
		private static volatile IDefAccessConfiguration _configuration;

		public DataWorld(string installId, Core.View.RequestDefViews viewsRequester, Core.View.RequestRibbon ribbonRequester) : base()
		{
			this.InstallId = installId;
			this._viewsRequester = viewsRequester;
			this._ribbonRequester = ribbonRequester;
			// The core worlds are created here and are never replaced, so they outlive every
			// DbDefsLoaded call.
			this.DefDbWorldBase = new Core.Db.DefDbWorld();
			this.DefViewWorldsBase = new Dictionary<string, Core.View.DefViewWorld>();
		}

		public String InstallId
		{
			get;
		}

		public Core.Db.DefDbWorld DefDbWorldBase
		{
			get;
		}

		/// <summary>
		/// Lookup ignores case because names are lowercased before use; "Def" and "def" return the
		/// same world, which is built on the first request.
		/// </summary>
		public DefViewWorld this[string name]
		{
			get
			{
				if (_defViewWorlds.ContainsKey(name.ToLower()))
					return _defViewWorlds[name.ToLower()];
				AddDefWorld(InstallId, name.ToLower());
				return _defViewWorlds[name.ToLower()];
			}
		}

		public DefDbWorld DefDbWorld
		{
			// Lazily builds an access wrapper over the shared core database if DbDefsLoaded has
			// not yet set one.
			get { return _defDbWorld ?? (_defDbWorld = new DefDbWorld(InstallId, DefDbWorldBase)); }
		}

		/// <summary>
		/// Core view worlds keyed by lowercase name. DbDefsLoaded does not reset them, so a later
		/// rebuild reuses their views instead of requesting new ones.
		/// </summary>
		public Dictionary<string, Core.View.DefViewWorld> DefViewWorldsBase
		{
			get;
		}

		/// <summary>
		/// Goes into the core database only; access wrappers built later see it through
		/// DefDbWorldBase.
		/// </summary>
		public void Add(Core.Db.DefDb defDb)
		{
			DefDbWorldBase.Add(defDb);
		}

		public DefViewWorld AddDefWorld(string installId, string defWorldName)
		{
			defWorldName = defWorldName.ToLower();

			Core.View.DefViewWorld baseViewWorld;
			DefViewWorld viewWorld;
			// Records whether the core world must be created, which also decides whether views are
			// requested or reused.
			var isNewBase = !DefViewWorldsBase.TryGetValue(defWorldName, out baseViewWorld);
			if (!_defViewWorlds.TryGetValue(defWorldName, out viewWorld))
			{
				if (isNewBase)
				{
					// Add the Core defworld
					baseViewWorld = new Core.View.DefViewWorld(defWorldName, _ribbonRequester);
					DefViewWorldsBase.Add(defWorldName, baseViewWorld);
				}

				// Add the def world to Access
				viewWorld = new DefViewWorld(defWorldName, _defDbWorld, baseViewWorld);
				_defViewWorlds.Add(defWorldName, viewWorld);

				// The view world is registered in both dictionaries before the views are
				// requested. A request for the same name during loading then finds it and does not
				// build it twice; a base world that is already there keeps its views.
				var views = isNewBase ? _viewsRequester.Invoke(defWorldName).ToList() : baseViewWorld.DefViews.Values.ToList();

				//Add all the views to the Core defworld
				DefViewWorldsBase[defWorldName].AddRange(views, DefDbWorldBase);

				//Add all the views to the access defworld
				viewWorld.AddRange(views);

				// Prepare the DefWorld
				RemoveInvalidTables(_defDbWorld, viewWorld);

				//Avoid execution of package transes that have not been bought
				ApplyLicense(viewWorld);

				//Create all links between the definitions.
				viewWorld.Rewire(_defDbWorld, baseViewWorld);
			}
			return viewWorld;
		}

		private void RemoveInvalidTables(DefDbWorld defDbWorld, DefViewWorld defViewWorld)
		{
			// Resets every catalog trans in type-catalog mode to Self, with no lookup.
			foreach (var kv in defDbWorld.Catalogs)
			{
				foreach (var trans in kv.Value.Transes)
				{
					if (!(TransFromTypeCatalogMode.TypeCatalog == trans.TransFromTypeCatalog))
						continue;
					trans.BaseTransChild.TransFromTypeCatalog = TransFromTypeCatalogMode.Self;
				}
			}

			foreach (var kv in defDbWorld.Objects)
			{
				foreach (var objTrans in kv.Value.Transes)
				{
					if (!(TransFromTypeCatalogMode.TypeCatalog == objTrans.TransFromTypeCatalog))
						continue;
					// typeObjCat stays null when the object's type catalog is not in the database.
					defDbWorld.Catalogs.TryGetValue(kv.Value.BaseDbObject.TypeCat, out var typeObjCat);
					// Example: an object trans on table 310 is set to Self unless the type catalog
					// has a trans on table 310 too.
					if (null == typeObjCat || typeObjCat.Transes.All(tc => tc.Trans.TableNo != objTrans.Trans.TableNo))
						objTrans.BaseTransChild.TransFromTypeCatalog = TransFromTypeCatalogMode.Self;
				}
			}

			// Copied with ToList so the loop does not run over the live Tables enumeration.
			var catalogs = defDbWorld.Tables.Where(kv => kv.Value is DefDbObjCat).ToList();
			foreach (var kv in catalogs)
			{
				var defDbObjCat = kv.Value as DefDbObjCat;
				if (null == defDbObjCat)
					continue;
				var defViewObjCat = defViewWorld.Tables(defDbObjCat.TableNo) as DefViewObjCat;
				if (null == defViewObjCat)
					continue;
				var cardViewObjCat = defViewObjCat.CardView as CardViewObjCat;
				// With no transes in the database, the view keeps only tabs whose TransTableNo is
				// 0 and loses every overview and selection trans.
				if (null == defDbObjCat.Transes)
				{
					cardViewObjCat?.CardTabs.RemoveAll(t => t.CardTabBase.TransTableNo != 0);
					defViewObjCat.OverviewView?.Transes?.RemoveAll(t => true);
					defViewObjCat.SelectionView?.Transes?.RemoveAll(t => true);
				}
				else
				{
					// Example: database transes on tables 101 and 102, with tabs 0, 101 and 103,
					// leave tabs 0 and 101. List entries whose Trans is null are removed, since
					// Any never matches them.
					cardViewObjCat?.CardTabs.RemoveAll(
						t => 0 != t.CardTabBase.TransTableNo &&
							 defDbObjCat.Transes.All(dt => dt.Trans.TableNo != t.CardTabBase.TransTableNo));
					defViewObjCat.OverviewView?.Transes?.RemoveAll(t =>
						!defDbObjCat.Transes.Any(dt => t.Trans != null && dt.Trans.TableNo == t.Trans.TableNo));
					defViewObjCat.SelectionView?.Transes?.RemoveAll(t =>
						!defDbObjCat.Transes.Any(dt => t.Trans != null && dt.Trans.TableNo == t.Trans.TableNo));
				}
			}
		}

		public void DbDefsLoaded(bool preloadViews)
		{
			// Replaces the access database world and discards all access view worlds, so every
			// world except "def" is rebuilt on its next indexer call.
			_defDbWorld = new DefDbWorld(InstallId, DefDbWorldBase);
			_defViewWorlds = new Dictionary<string, DefViewWorld>();

			AddDefWorld(InstallId, "def");
		}

		public void PostScanHira(DefViewWorld viewWorld, List<int> listInactivHiras)
		{
			// Every object is first set active, so a table missing from listInactivHiras becomes
			// active again on a repeat call.
			foreach (var dbWKvp in viewWorld.DbWorld.Objects)
			{
				dbWKvp.Value.IsActiv = true;

				if (!listInactivHiras.Contains(dbWKvp.Value.TableNo))
					continue;

				dbWKvp.Value.IsActiv = false;

				// Adjust the field lists and remove all fields which are not longer part of the object
				var countDummyFields = 0;
				// Local list of the fields an inactive object keeps; it is only used to filter the
				// view items below.
				var fields = new List<Field>();
				foreach (var field in dbWKvp.Value.Fields)
				{
					if (23 == field.FId) // Zugriffssperren
						continue;
					if (12 == field.FId) // angelegt
					{
						fields.Add(field);
						continue;
					}
					if (5 == field.FId) // wer
					{
						fields.Add(field);
						continue;
					}
					if (800 == field.FId) // Sachziel
					{
						fields.Add(field);
						continue;
					}
					if (801 == field.FId) // Ressourcengruppe
					{
						fields.Add(field);
						continue;
					}
					if ((59 == field.FId || 209 == field.FId)) // texte
					{
						fields.Add(field);
						continue;
					}
					if ((13 == field.FId)) // geaendert
					{
						fields.Add(field);
						continue;
					}
					if (!string.IsNullOrEmpty(field.Hira))
					{
						fields.Add(field);
						continue;
					}

					// Other fields: the first six non-virtual ones are kept and every virtual one
					// is kept. For example, eight plain fields keep the first six and drop the
					// last two.
					if (countDummyFields < 6 && !field.IsVirtual)
					{
						fields.Add(field);
						countDummyFields++;
					}
					else if (field.IsVirtual)
					{
						fields.Add(field);
					}
				}
				var defViewObject = viewWorld.Objects(dbWKvp.Value.TableNo);
				if (null != defViewObject)
				{
					// The object's term and type catalogs are dropped from LoadedCatalogs.
					viewWorld.LoadedCatalogs.Remove(dbWKvp.Value.BaseDbObject.TermCat);
					viewWorld.LoadedCatalogs.Remove(dbWKvp.Value.BaseDbObject.TypeCat);

					var cardView = defViewObject.CardView as CardViewObjCat;
					if (null != cardView)
					{
						//Remove the CardTabs of trans tables
						var removeCardTabs = cardView.CardTabs.Where(t => t.CardTabBase.TransTableNo > 0).ToList();
						foreach (var cardTab in removeCardTabs)
						{
							cardView.CardTabs.Remove(cardTab);
						}

						// CardRanges is copied with ToList before Clear, so the first range is
						// kept and re-added as the only range. An object with no card tab left
						// keeps no tab; a first tab with no range makes First throw.
						if (cardView.CardTabs.Count > 0)
						{
							var cardRange = cardView.CardTabs.First().CardRanges.ToList().First();
							cardView.CardTabs.First().CardRanges.Clear();
							cardView.CardTabs.First().CardRanges.Add(cardRange);
						}
					}

					//remove all field items of the field view, which are out of date.
					var removeCatalogFields = defViewObject.CatalogView.CatalogFields
						.Select(c => new
						{
							catalogField = c,
							field = fields.Find(f => f.FId == c.FId)
						}).Where(a => a.field == null)
						.Select(a => a.catalogField).ToList();
					foreach (var removeCatalogField in removeCatalogFields)
					{
						defViewObject.CatalogView.CatalogFields.Remove(removeCatalogField);
					}

					// An entry whose DbField is null never matches in Find, so it is always
					// removed.
					var removeSelectionView = defViewObject.SelectionView.SelectionFields
						.Select(sf => new
						{
							selectionField = sf,
							field = fields.Find(c => sf.DbField != null && c.FId == sf.FId)
						}).Where(a => a.field == null)
						.Select(a => a.selectionField).ToList();
					foreach (var remove in removeSelectionView)
					{
						// SelectionFields hands out a copy, so the entry is removed from the view itself.
						defViewObject.SelectionView.Remove(remove);
					}

					//clear selection view transes, to be in sync with overview
					defViewObject.SelectionView.Transes.Clear();

					//remove all overview view items, which are out of date.
					if (defViewObject.OverviewView != null)
					{
						var removeItems = defViewObject.OverviewView.OverviewFields
							.Select(c => new
							{
								catalogField = c,
								field = fields.Find(f => f.FId == c.FId)
							}).Where(a => a.field == null)
							.Select(a => a.catalogField).ToList();
						foreach (var removeItem in removeItems)
						{
							defViewObject.OverviewView.OverviewFields.Remove(removeItem);
						}
					}

					if (null != cardView)
					{
						foreach (var cardTab in cardView.CardTabs)
						{
							// Only tabs with TransTableNo 0 are cleaned; trans tabs were already
							// removed above.
							if (0 != cardTab.CardTabBase.TransTableNo)
								continue;
							foreach (var cardRange in cardTab.CardRanges)
							{
								var removeFields = cardRange.CardFields
									.Select(rf => new
									{
										cardField = rf,
										field = fields.Find(c => c.FId == rf.FId)
									}).Where(a => a.field == null)
									.Select(a => a.cardField).ToList();
								foreach (var cardField in removeFields)
									cardRange.CardFields.Remove(cardField);

								//clean the fields in the cardrange which are out of date.
								foreach (var cardItem in cardRange.CardItems.OfType<CardItemValue>().ToList())
								{
									if (fields.Find(c => c.FId == cardItem.FId) == null)
										cardRange.CardItems.Remove(cardItem);
								}
								foreach (var cardItem in cardRange.CardItems.OfType<CardItemLabel>().ToList())
								{
									// Labels and units carry their field id on the base field,
									// reached through the FieldAdapter cast.
									if (fields.Find(c => c.FId == ((Core.View.FieldAdapter)cardItem.BaseField).FId) == null)
										cardRange.CardItems.Remove(cardItem);
								}
								foreach (var cardItem in cardRange.CardItems.OfType<CardItemUnit>().ToList())
								{
									if (fields.Find(c => c.FId == ((Core.View.FieldAdapter)cardItem.BaseField).FId) == null)
										cardRange.CardItems.Remove(cardItem);
								}
							}
						}
					}
					//Replace the new created viewObject with the changed viewObject
					viewWorld.LoadedCatalogs.Add(defViewObject.TableNo, defViewObject);
					viewWorld.RemoveObject(defViewObject.TableNo);
				}
			}
		}

		/// <summary>
		/// Resolved through UnityBase on first use, then served from the static field.
		/// </summary>
		internal static IDefAccessConfiguration Configuration => _configuration = _configuration ??
			UnityBase.Resolve<IDefAccessConfiguration>();

		private bool ApplyLicense(DefViewWorld defviewworld)
		{
			// Loop thru all views to Remove all unsupported tables from the def ui view 
			foreach (var kvp in defviewworld.DbWorld.Tables)
			{
				var defTable = defviewworld.Tables(kvp.Key);
				if (null == defTable)
					continue;
				if (defTable is DefViewObjCat defViewObjCat)
				{
					//This is a catalog
					if ((defViewObjCat is DefViewObject && LicenseGuard.IsObjectLicensed(defViewObjCat.TableNo, InstallId))
						|| LicenseGuard.IsCatalogLicensed(defViewObjCat.TableNo, InstallId))
					{
						//the catalog is licensed, remove not licensed trans-tables.
						foreach (var tab in ((CardViewObjCat)defViewObjCat.CardView).CardTabs.Where(
							t => t.CardTabBase.TransTableNo != 0).ToArray()) 
						{
							if (!LicenseGuard.IsTransLicensed(defViewObjCat.TableNo, tab.CardTabBase.TransTableNo, InstallId))
							{
								((CardViewObjCat) defViewObjCat.CardView).CardTabs.Remove(tab);
							}
						}
						foreach (var tr in defViewObjCat.SelectionView.Transes.ToArray())
						{
							if (!LicenseGuard.IsTransLicensed(defViewObjCat.TableNo, tr.Trans.TableNo, InstallId))
							{
								defViewObjCat.SelectionView.Transes.Remove(tr);
							}
						}
						foreach (var tr in defViewObjCat.OverviewView.Transes.ToArray())
						{
							if (!LicenseGuard.IsTransLicensed(defViewObjCat.TableNo, tr.Trans.TableNo, InstallId))
							{
								defViewObjCat.OverviewView.Transes.Remove(tr);
							}
						}
					}
					else
					{
						// Demo and test tables keep all tabs and transes even without a license.
						if (LicenseHelper.IsDemoTestTable(defViewObjCat.TableNo))
						{
							//Important: Templates will be used without a license. Nothing to do.
						}
						else
						{
							//the catalog is not licensed, remove all tabs und the trans.
							foreach (var tab in ((CardViewObjCat) defViewObjCat.CardView).CardTabs.Where(
								t => t.CardTabBase.TransTableNo != 0).ToArray())
							{
								((CardViewObjCat)defViewObjCat.CardView).CardTabs.Remove(tab);
							}
							// Example: tabs 0 and 101 shrink to tab 0 alone, so both trans lists
							// are cleared. With several non-trans tabs left, only transes matching
							// no remaining tab's TransTableNo are removed.
							if (((CardViewObjCat)defViewObjCat.CardView).CardTabs.Count() == 1)
							{
								defViewObjCat.SelectionView.Transes.Clear();
								defViewObjCat.OverviewView.Transes.Clear();
							}
							else
							{
								//Else remove only not allowed trans in section and overview
								defViewObjCat.SelectionView.Transes.RemoveAll(tr =>
									((CardViewObjCat) defViewObjCat.CardView).CardTabs.All(t =>
										t.CardTabBase.TransTableNo != tr.Trans.TableNo));
								defViewObjCat.OverviewView.Transes.RemoveAll(tr =>
									((CardViewObjCat) defViewObjCat.CardView).CardTabs.All(t =>
										t.CardTabBase.TransTableNo != tr.Trans.TableNo));
							}
						}
					}
				}
				else if (defTable is DefViewTrans defViewTrans)
				{
					//This is a trans.
					foreach (var subTab in ((CardViewNormal)defViewTrans.CardView).CardRanges.Where(cr => cr.RangeType == CardRangeType.UTrans).ToArray())
					{
						if (!UTransAllowed(subTab.UTrans.Parent, subTab.UTrans.Child, InstallId))
							((CardViewNormal)defViewTrans.CardView).CardRanges.Remove(subTab);
					}
					
					if( defViewTrans.SelectionView != null && defViewTrans.SelectionView.UTranses != null)
					{
						foreach (var uTrans in defViewTrans.SelectionView.UTranses.ToArray())
						{
							// An entry with no UTrans cannot be checked and is removed.
							if (uTrans.UTrans == null)
							{
								defViewTrans.SelectionView.UTranses.Remove(uTrans);
							}
							else
							{
								if (!UTransAllowed(uTrans.UTrans.Parent, uTrans.UTrans.Child, InstallId))
									defViewTrans.SelectionView.UTranses.Remove(uTrans);
							}
						}
					}

					if (defViewTrans.OverviewView != null && ((OverviewViewTrans)defViewTrans.OverviewView).UTranses != null)
					{
						foreach (var uTrans in ((OverviewViewTrans)defViewTrans.OverviewView).UTranses.ToArray())
						{
							if (uTrans.UTrans == null)
							{
								((OverviewViewTrans)defViewTrans.OverviewView).UTranses.Remove(uTrans);
							}
							else
							{
								if (!UTransAllowed(uTrans.UTrans.Parent, uTrans.UTrans.Child, InstallId))
									((OverviewViewTrans)defViewTrans.OverviewView).UTranses.Remove(uTrans);
							}
						}
					}
				}
			}

			// The result is always true, and AddDefWorld does not use it.
			return true;
		}

		/// <summary>
		/// A missing parent or child view means not allowed; otherwise the license decides for the
		/// pair of table numbers.
		/// </summary>
		static bool UTransAllowed(DefView parentTbl, DefView childTbl, string installId)
		{
			if (null == parentTbl)
				return false;
			if (null == childTbl)
				return false;

			return LicenseGuard.IsTransLicensed(parentTbl.TableNo, childTbl.TableNo, installId);
		}
	}
}
