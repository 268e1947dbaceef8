/*
 * Builds hierarchy chains from the tables of a DefDbWorld. The constructor scans the fields of
 * DefDbObjCat, DefDbTrans and DefDbUTrans tables. It records each table that uses a named
 * hierarchy in Consumers, and one helper per hierarchy name and referenced catalog in
 * Hierarchicals. It then links helpers into chains and turns each chain head into a Hierachy chain
 * keyed by lowercase name. Next it writes hierarchy names back onto the referencing fields. Last,
 * it maps each table number to the chains it belongs to or consumes. Each step reads what the one
 * before it filled, so they must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework.Logging;


namespace CyroTix.DefLib.Access.Db.Hierarchy
{
	/// <summary>
	/// Class which analyzes hierachies out of an <see cref="DefDbWorld"/>
	/// </summary>
	public class HiraOrder
	{
		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="defdbWorld"></param>
		public HiraOrder(DefDbWorld defdbWorld)
		{
			DefdbWorld			 = defdbWorld;
			Consumers			 = new Dictionary<DefDbKey, DefDb>();
			Hierarchicals		 = new Dictionary<HieraKey, HierachyHelper>();

			// Scan Hierarchy Connections
			foreach (KeyValuePair<int, DefDb> pair in defdbWorld.Tables)
			{
				DefDb defDb = pair.Value;
				// Other table kinds add neither consumers nor helpers.
				if (defDb is DefDbObjCat || defDb is DefDbTrans || defDb is DefDbUTrans)
					ScanHira(defDb);
			}

			// Build-Up Hierachies & Update Consumers
			Hierarchies			= UpdateHierachies(Hierarchicals);
			// For each consumer table, a field whose FId equals any helper's ReferencingFId takes
			// that helper's name. The first match wins, and only the FId is compared.
			UpdateConsumers(Consumers, Hierarchicals);

			// Must come last, since it reads Consumers, Hierarchies and Hierarchicals.
			DefHiraOrders		= GetAllHiraOrders();
		}
        /// <summary>
        /// Gets the Consumers
        /// </summary>
        public Dictionary<DefDbKey, DefDb> Consumers { get; }
		/// <summary>
		/// Gets the <see cref="DefDbWorld"/>
		/// </summary>
		public DefDbWorld DefdbWorld { get; }
        /// <summary>
        /// Gets the DefHiraOrders <see cref="int">tableNo</see>, <see cref="IHierachy">hierarchy</see>
        /// </summary>
        public Dictionary<int, List<IHierachy>> DefHiraOrders { get; }

        /// <summary>
        /// Gets the Hierarchicals
        /// </summary>
        public Dictionary<HieraKey, HierachyHelper> Hierarchicals { get; }
        /// <summary>
        /// Gets the Hierachy
        /// </summary>
        public Dictionary<string, IHierachy> Hierarchies { get; }

        /// <summary>
        /// Find the first table within the hierachy (downwards)
        /// </summary>
        /// <param name="hira"><see cref="IHierachy"/> to find match</param>
        /// <param name="tblNo">Tablenumber to search for</param>
        /// <param name="searchInConsumers">Should it search througout the consumes?</param>
        /// <returns>The <see cref="IHierachy"/> where defNo matched or consumed, else null</returns>
        public IHierachy FindHierarchie(IHierachy hira, int tblNo, bool searchInConsumers = true)
		{
			// A node matches on its own table, or on a consumer listed on it when
			// searchInConsumers is set. The recursive call uses the default true, so a false value
			// affects only the starting node.
			if (hira.DefDb.TableNo == tblNo || searchInConsumers && hira.Consumers.Contains(tblNo))
				return hira;

			IHierachy ret = null;
			if (hira.Child != null)
				ret = FindHierarchie(hira.Child, tblNo);

			return ret;
		}

		/// <summary>
		/// Gets the <see cref="IHierachy"/> of a table
		/// </summary>
		/// <param name="tblNo"></param>
		/// <returns></returns>
		public IHierachy GetHierarchie(int tblNo)
		{
            // Returns a helper, not a built Hierachy, for the first key whose catalog has tblNo,
            // in dictionary enumeration order.
            if (Hierarchicals != null)
                return
                    Hierarchicals?.Where(hierarchy => hierarchy.Key.DefDb.TableNo == tblNo).Select(
                        hierarchy => hierarchy.Value).FirstOrDefault();

		    return null;
		}

		/// <summary>
		/// Gets the <see cref="IHierachy"/>
		/// </summary>
		/// <param name="tblNo"></param>
		/// <returns></returns>
		public List<IHierachy> GetHierarchies(int tblNo)
		{
			// Each chain is searched from its root, and chains with no match are dropped.
			return Hierarchies.Select(hira => FindHierarchie(hira.Value.Root, tblNo)).Where(ret => ret != null).
				ToList();
		}

		// Builds up a IHierachy Stack
		// Top Stack    = defDb Root
		// Bottom Stack = last child of the helper chain
		private static IHierachy BuildUp(HierachyHelper helper, IHierachy parent)
		{
			// Copies the helper into a new node and links it to its parent both ways, then
			// recurses down helper.Child. For example, helpers A→B→C yield root A, whose Child is
			// B, whose Child is C.
			IHierachy hira = new Hierachy(helper.DefDb, helper.ReferencingFId) {HiraName = helper.HiraName};

			if (parent != null)
			{
				hira.Parent = parent;
				hira.Parent.Child = hira;
			}

			if (helper.Child != null)
				hira.Child = BuildUp(helper.Child as HierachyHelper, hira);
			
			return hira;
		}

		private static Dictionary<string, IHierachy> UpdateHierachies(Dictionary<HieraKey, HierachyHelper> hirarchicals)
		{
			var ret = new Dictionary<string, IHierachy>();
			foreach (var hira in hirarchicals)
			{
				// Looks for a helper under the same name whose catalog is this helper's
				// referencing table. For example, the helper for catalog 10 referenced from table
				// 20 becomes the parent of the helper for catalog 20.
				var child = new HieraKey(hira.Key.HieraName, hira.Value.ReferencingDefDb);
			    if (hirarchicals.TryGetValue(child, out HierachyHelper found))
			    {
			        found.Parent = hira.Value;
			        hira.Value.Child = found;
			    }
			}

			//initialize ret (building up the IHierachies from the HierachyHelpers)
			foreach (var hira in hirarchicals)
			{
				// Only helpers left without a parent start a chain. A later root with the same
				// lowercase name replaces an earlier one.
				if (hira.Value.Parent == null)
					ret[hira.Value.HiraName.ToLower()] = BuildUp(hira.Value, null);
			}

			return ret;
		}

		private Dictionary<int, List<IHierachy>> GetAllHiraOrders()
		{
			try
			{
				var hiraOrders = new Dictionary<int, List<IHierachy>>();

				#region Get Hierarchie Order for each Consumer
				foreach (var consumer in Consumers)
				{
					// A consumer is skipped when no chain has its name, or when its table is
					// already found in that chain.
					if (!Hierarchies.TryGetValue(consumer.Key.HieraName.ToLower(), out IHierachy hira) || FindHierarchie(hira, consumer.Key.TableNo, false) != null)
						continue;

					// The consumer is registered once on the chain's last node, where
					// consumer-aware searches find it.
					if (!hira.Leaf.Consumers.Contains(consumer.Key.TableNo))
						hira.Leaf.Consumers.Add(consumer.Key.TableNo);

				    // Each table's list holds at most one chain per hierarchy name.
				    if (hiraOrders.ContainsKey(consumer.Key.TableNo))
				    {
				        if(hiraOrders[consumer.Key.TableNo].FirstOrDefault(h => h.HiraName == hira.HiraName) == null)
                            hiraOrders[consumer.Key.TableNo].Add(hira);
				    }
				    else
                        hiraOrders.Add(consumer.Key.TableNo, new List<IHierachy> { hira });
                }
				#endregion
				#region Get Hierarchie Order
				foreach (var hiera in Hierarchicals)
				{
					foreach (var hiraName in Hierarchies)
					{
						// The matched node is stored here, not the root, so the entry is the chain
						// from that table downward.
						IHierachy hira = FindHierarchie(hiraName.Value, hiera.Key.DefDb.TableNo, false);
						if (hira == null)
						    continue;

                        if (hiraOrders.ContainsKey(hiera.Key.DefDb.TableNo))
                        {
                            if (hiraOrders[hiera.Key.DefDb.TableNo].FirstOrDefault(h => h.HiraName == hira.HiraName) == null)
                                hiraOrders[hiera.Key.DefDb.TableNo].Add(hira);
                        }
                        else
                            hiraOrders.Add(hiera.Key.DefDb.TableNo, new List<IHierachy> { hira });
                    }
				}
				#endregion

				return hiraOrders;
			}
			catch (Exception exc)
			{
				// Any failure is rethrown with the original kept as the inner exception.
				throw new Exception("Could not load all hierarchies. (GetAllHiraOrders)", exc);
			}
		}

		private void ScanHira(DefDb defDb)
		{
			foreach (Field f in defDb.Fields)
			{
				// Multilingual fields whose CoreFId differs from their FId are skipped, so only
				// the core field is scanned.
				if (f.IsMultiLang && f.CoreFId != f.FId)
					continue;

				if (string.IsNullOrEmpty(f.Hira))
					continue;

				if (null == f.Catalog)
				{
                    LogWrapper.Write("Field " + f.FId + " is hirachical (\"" + f.Hira + "\") but Catalog " + f.BaseField.Catalog + " does not exist", LogCategories.Warning);
                    // Cleared so that later code sees no hierarchy on this field.
                    f.Hira = "";
					continue;
				}

				// A table is recorded once per hierarchy name, compared case-insensitively.
				var dbKey = new DefDbKey(f.Hira, defDb.TableNo);
			    if (!Consumers.ContainsKey(dbKey))
			        Consumers.Add(dbKey, defDb);
                
				var hiraKey = new HieraKey(f.Hira, f.Catalog);
				// A second field pointing to the same catalog under the same name must use the
				// same FId, or construction throws.
				if (Hierarchicals.TryGetValue(hiraKey, out HierachyHelper h))
				{
					if (h.ReferencingFId != f.FId)
						throw new Exception($"Error: Hierachy {h.DefDb.Name} ({h.DefDb.Name}) is already referenced with field {h.ReferencingFId}. New reference with FId {f.FId} from {defDb.Name} not possible");
				}
				else
					Hierarchicals.Add(hiraKey, new HierachyHelper(f.Catalog, defDb, f.FId, f.Hira));
			}
		}

		private void UpdateConsumers(Dictionary<DefDbKey, DefDb> consumers, Dictionary<HieraKey, HierachyHelper> hirarchicals)
		{
			foreach (var consumer in consumers)
			{
				foreach (var field in consumer.Value.Fields)
				{
					foreach (var hira in hirarchicals)
					{
						if (field.FId != hira.Value.ReferencingFId)
							continue;
						field.Hira = hira.Value.HiraName;
						break;
					}
				}
			}
		}
	}
}
