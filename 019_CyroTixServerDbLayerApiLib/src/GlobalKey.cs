/*
 * Identifies a record across tables by pairing a table number with a Guid, built from a record's
 * Key, from a StateTableKey or from the two values directly. Equals, == and GetHashCode all
 * compare both parts, so keys can serve in sets and dictionaries.
 */
namespace CyroTix.Server.DbLayer.Api.Lib {

    using System;
    using AppCommunication.Serializables;
    using AppCommunication.Serializables.FromServerOnly;

    [Serializable]
    public class GlobalKey {
        private readonly int _tblNo;
        private readonly Guid _guid;


        /// <summary>
        /// Chains to whichever constructor matches the type of record.Key; a null record throws
        /// before any field is set.
        /// </summary>
        public GlobalKey (IRecord record)
            : this (record.Key) { }
        
        public GlobalKey(int tblNo, Guid guid) {
            _tblNo = tblNo;
            _guid = guid;
        }

        public GlobalKey (StateTableKey key) {
            _tblNo = key.DefDbTableNo;
            _guid = key.UniqueId;
        }

        public Guid UniqueId {
            get { return _guid; }
        }

        public int DefDbTableNo {
            get { return _tblNo; }
        }

        public override bool Equals(object obj) {
            var item = obj as GlobalKey;
            if (ReferenceEquals(item, null))
                return false;
            return _tblNo == item._tblNo && _guid == item._guid;
        }

        /// <summary>
        /// Two nulls compare equal, and a null left side with a non-null right side gives false;
        /// otherwise Equals returns false for a null right side.
        /// </summary>
        public static bool operator == (GlobalKey globalKey1, GlobalKey globalKey2) {
            if (ReferenceEquals(globalKey1, null))
                return ReferenceEquals(globalKey2, null);
            return globalKey1.Equals(globalKey2);
        }
        public static bool operator != (GlobalKey globalKey1, GlobalKey globalKey2) {
            return !(globalKey1 == globalKey2);
        }
        /// <summary>
        /// XOR of table number and Guid hash: equal keys always hash alike, but different keys may
        /// collide.
        /// </summary>
        public override int GetHashCode() {
            return _tblNo ^ _guid.GetHashCode();
        }

        public override string ToString() {
            return $"[GlobalKey(TableNo={_tblNo}, UniqueId={UniqueId})]";
        }
    }
}
