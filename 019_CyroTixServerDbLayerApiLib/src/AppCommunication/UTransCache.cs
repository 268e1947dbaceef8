/*
 * Keeps, per owning O-Trans record, lists of UTrans records added to or removed from it, grouped
 * by UTrans table number. Add, Remove and Move look up the O-Trans owner through the given change
 * range and update the matching UTransCacheItem, raising UTransListChanged with the table number
 * after each update; TryGet reads the result. SyncUTransCache rebuilds this cache from another
 * instance, and the static switch turns every mutating method into a no-op.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    internal class UTransCache
    {
        /// <summary>
        /// Enable this class only.
        /// </summary>
        internal static bool UTransCacheEnabled = true;

        /// <summary>
        /// Keyed by the O-Trans owner; each list holds at most one item per UTrans table number, as
        /// the lookups in the add and remove helpers ensure.
        /// </summary>
        [System.NonSerialized] private Dictionary<GlobalKey, List<UTransCacheItem>> _items = new Dictionary<GlobalKey, List<UTransCacheItem>>();

        public event UtransListChanged UTransListChanged;
        
        #region methods

        public bool TryGet(GlobalKey key, out List<UTransCacheItem> items)
        {
            return _items.TryGetValue(key, out items);
        }

        /// <summary>
        /// Only UTrans records that the change range reports as created and that have an O-Trans
        /// owner are recorded; all other records are ignored.
        /// </summary>
        internal void Add(ChangeRangeAdapter changeRange, IRecord irecord)
        {
            if (!UTransCacheEnabled)
                return;

            if (irecord.Type != StateTableType.UTrans)
                return;
            
            if (! changeRange.IsRecordCreated(irecord))
                return;

            StateTableUTransReader uTrans = (StateTableUTransReader) irecord;
            StateTableTransReader oTrans = uTrans.GetOTrans(changeRange, null);
            if (oTrans == null)
                return;
            
            AddUTransCacheItem(oTrans, uTrans);
        }
        
        /// <summary>
        /// Unlike Add, this does not check whether the record was created and does not stop when
        /// the owner is null.
        /// </summary>
        internal void Remove(ChangeRangeAdapter changeRange, IRecord irecord)
        {
            if (!UTransCacheEnabled)
                return;
                
            if (irecord.Type != StateTableType.UTrans)
                return;

            StateTableUTransReader uTrans = (StateTableUTransReader) irecord;
            StateTableTransReader oTrans = uTrans.GetOTrans(changeRange, null);
            
            RemoveUTransCacheItem(oTrans, uTrans);
        }
        
        /// <summary>
        /// Updates the cache for an item whose O-Trans owner may change by the move operation
        /// </summary>
        internal void Move(ChangeRangeAdapter changeRange, IRecord irecord)
        {
            if (!UTransCacheEnabled)
                return;

            if (irecord.Type != StateTableType.UTrans)
                return;

            StateTableUTransReader uTrans = (StateTableUTransReader) irecord;
            
            StateTableTransReader 
                oTransOld = uTrans.GetOTrans(null, null),
                oTransNew = uTrans.GetOTrans(changeRange, null);

            // The owner seen without a change range is compared with the owner seen through it:
            // none to none does nothing, none to some adds, some to none removes, and a change of
            // owner key adds to the new owner and removes from the old.
            if (oTransOld == null)
            {
                if (oTransNew == null) //did not has and will not have one
                    return;
                //did not have an O-Trans
                AddUTransCacheItem(oTransNew, uTrans);
            }
            else
            {
                if (oTransNew == null)
                    //will lose its O-Trans
                    RemoveUTransCacheItem(oTransOld, uTrans);
                else if (oTransOld.Key != oTransNew.Key)
                {
                    //has a new O-Trans owner
                    AddUTransCacheItem(oTransNew, uTrans);
                    // Removing from the old owner only touches the old owner's item, so the record
                    // stays in the new owner's Added list.
                    RemoveUTransCacheItem(oTransOld, uTrans);
                }
                else
                {
                    //has the same O-Trans owner stays...
                    AddUTransCacheItem(oTransNew, uTrans);
                }
            }

        }

        internal void Clear()
        {
            if (!UTransCacheEnabled)
                return;

            _items.Clear();
       }

        /// <summary>
        /// In the other cache there can not have a reference to the same changeRange instance.
        /// It will be 2 produced instances of the serialized form of the same changeRange instance
        /// </summary>
        internal void SyncUTransCache(UTransCache other)
        {
            if (!UTransCacheEnabled)
                return;

            // Replaces the dictionary instead of clearing it and builds new lists for each item,
            // so later changes in either cache do not alter the other's lists.
            _items = new Dictionary<GlobalKey, List<UTransCacheItem>>();
            foreach (var utPair in other._items)
            {
                List<UTransCacheItem> newList = new List<UTransCacheItem>();
                _items.Add(utPair.Key, newList);
                foreach(UTransCacheItem item in utPair.Value)
                {
                    UTransCacheItem newItem = new UTransCacheItem(item.TableNo)
                    {
                        Added = item.Added.ToList(),
                        Removed = item.Removed.ToList(),
                    };
                    newList.Add(newItem);
                }
            }
        }
        #endregion

        #region Implementation
        private void AddUTransCacheItem(IRecord otrans, StateTableUTransReader utrans)
        {
            GlobalKey oKey = new GlobalKey(otrans);
            List<UTransCacheItem> items;
            if (!_items.TryGetValue(oKey, out items))
            {
                items = new List<UTransCacheItem>();
                _items.Add(oKey, items);
            }

            UTransCacheItem item =
                items.FirstOrDefault(item1 => item1.TableNo == utrans.Key.DefDbTableNo);
            if (item == null)
            {
                item = new UTransCacheItem(utrans.Key.DefDbTableNo);
                items.Add(item);
            }

            // Duplicates are skipped, yet the event still fires; the Removed list is left
            // unchanged, so a record removed earlier and added again appears in both lists.
            if (!item.Added.Contains(utrans))
                item.Added.Add(utrans);
            
            UTransListChanged?.Invoke(utrans.Key.DefDbTableNo);
        }

        private void RemoveUTransCacheItem(IRecord otrans, StateTableUTransReader utrans)
        {
            List<UTransCacheItem> items;
            // With a null owner, the item goes into a new list that is not stored in the
            // dictionary, so the cache is unchanged and only the event is raised.
            if (otrans != null)
            {
                GlobalKey oKey = new GlobalKey(otrans);
                if (!_items.TryGetValue(oKey, out items))
                {
                    items = new List<UTransCacheItem>();
                    _items.Add(oKey, items);
                }
            }
            else
                items = new List<UTransCacheItem>();

            UTransCacheItem item =
                items.FirstOrDefault(item1 => item1.TableNo == utrans.Key.DefDbTableNo);
            if (item == null)
            {
                item = new UTransCacheItem(utrans.Key.DefDbTableNo);
                items.Add(item);
            }
            // The record is moved out of Added and, once only, into Removed.
            item.Added.Remove(utrans);
            if (!item.Removed.Contains(utrans))
                item.Removed.Add(utrans);
            
            UTransListChanged?.Invoke(utrans.Key.DefDbTableNo);
        }
        #endregion
    }

    /// <summary>
    /// Change lists for one UTrans table under one owner; both lists start empty.
    /// </summary>
    internal class UTransCacheItem
    {
        internal UTransCacheItem(int tableNo)
        {
            TableNo = tableNo;
            Added = new List<StateTableUTransReader>();
            Removed = new List<StateTableUTransReader>();
        }
        
        internal int TableNo { get; set; }
        
        internal List<StateTableUTransReader> Added { get; set; }

        internal List<StateTableUTransReader> Removed { get; set; }
    }
}
