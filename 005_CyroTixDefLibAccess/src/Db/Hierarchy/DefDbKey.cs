using System;


namespace CyroTix.DefLib.Access.Db.Hierarchy
{
    /// <summary>
    /// DefDbKey
    /// </summary>
    public class DefDbKey
    {
        /// <summary>
        /// The Hira
        /// </summary>
        public string HieraName;
        /// <summary>
        /// TableNo
        /// </summary>
        public int TableNo;

        /// <summary>
        /// Lower-cased copy used for comparison and hashing, so keys differ only by table number
        /// and case-insensitive name; a null name throws in the constructor.
        /// </summary>
        private readonly string _hieraName;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="hieraName">Hira </param>
        /// <param name="tableNo">Tablenumber</param>
        public DefDbKey(string hieraName, int tableNo)
        {
            _hieraName = hieraName.ToLower();
            HieraName = hieraName;
            TableNo = tableNo;
        }

        /// <summary>
        /// Compares this <see cref="DefDbKey"/> to another one
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(DefDbKey other)
        {
            // Orders by table number first, then by name, compared with the current culture.
            if (TableNo == other.TableNo)
                return _hieraName.CompareTo(other._hieraName);
            return TableNo.CompareTo(other.TableNo);
        }

        /// <summary>
        /// Compares this <see cref="DefDbKey"/> to another one
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equal keys share the lower-case name and table number, so they hash the same,
            // matching Equals.
            return _hieraName.GetHashCode() ^ TableNo;
        }

        /// <summary>
        /// Compares this <see cref="DefDbKey"/> to another one
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return (obj is DefDbKey) && CompareTo((DefDbKey) obj) == 0;
        }

        /// <summary>
        /// <see cref="object.ToString"/>
        /// </summary>
        /// <returns><see cref="object.ToString"/></returns>
        public override string ToString()
        {
            return String.Format("{0} : {1}", HieraName, TableNo);
        }
    }
}
