/*
 * Holds a mutable, ordered list of FIdOrder entries behind IList<FIdOrder> and derives a compact
 * string key from it. The key is cached in _orderHash, and the members that change the list clear
 * that cache so the next GetStringHash call rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Enum;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication
{
    [Serializable]
    public sealed class FIdOrderSet : IList<FIdOrder>
    {
        public FIdOrderSet()
        {
            _order = new List<FIdOrder>();
        }

        /// <summary>
        /// Wraps the single entry in a one-element array and delegates to the sequence constructor.
        /// </summary>
        public FIdOrderSet(FIdOrder orderArg) : this(new FIdOrder[] { orderArg })
        {
        }

        public FIdOrderSet(IEnumerable<FIdOrder> args)
        {
            // Copies the sequence into a new list, so later changes to args do not affect this
            // set; a null args makes the List constructor throw ArgumentNullException.
            _order = new List<FIdOrder>(args);
        }

        /// <summary>
        /// Null means not yet built. Because the class is serializable and this field is not
        /// excluded, a cached key is serialized with the list.
        /// </summary>
        private string _orderHash;

        public string GetStringHash()
        {
            if (_orderHash != null)
            {
                return _orderHash;
            }

            // Example: entries (FId 12, Asc) and (FId 3, Desc) give "12A3D"; an empty set gives an
            // empty string, which is then cached.
            var builder = new StringBuilder();
            foreach (var pair in this)
            {
                builder.Append(pair.FId.ToString());
                // Every order other than Asc maps to D, so any further DbOrder values share the
                // D token.
                builder.Append(pair.Order == DbOrder.Asc ? "A" : "D");
            }

            _orderHash = builder.ToString();
            return _orderHash;
        }

        private readonly List<FIdOrder> _order;

        #region Implementation of IEnumerable

        public IEnumerator<FIdOrder> GetEnumerator()
        {
            return _order.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _order.GetEnumerator();
        }

        #endregion

        #region Implementation of IList<FIdOrder>

        public int IndexOf(FIdOrder item)
        {
            return _order.IndexOf(item);
        }

        public void Insert(int index, FIdOrder item)
        {
            _orderHash = null;
            _order.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _orderHash = null;
            _order.RemoveAt(index);
        }

        public FIdOrder this[int index]
        {
            get => _order[index];
            set
            {
                _orderHash = null;
                _order[index] = value;
            }
        }

        public void Add(FIdOrder item)
        {
            _orderHash = null;
            _order.Add(item);
        }

        public void Clear()
        {
            _orderHash = null;
            _order.Clear();
        }

        public bool Contains(FIdOrder item)
        {
            _orderHash = null;
            return _order.Contains(item);
        }

        public void CopyTo(FIdOrder[] array, int arrayIndex)
        {
            _order.CopyTo(array, arrayIndex);
        }

        public int Count => _order.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// The cache is cleared only when an item was actually removed.
        /// </summary>
        public bool Remove(FIdOrder item)
        {
            if (_order.Remove(item))
            {
                _orderHash = null;
                return true;
            }
            return false;
        }

        #endregion
    }
}
