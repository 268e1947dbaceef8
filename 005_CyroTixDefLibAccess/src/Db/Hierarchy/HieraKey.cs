using System;


namespace CyroTix.DefLib.Access.Db.Hierarchy
{
	/// <summary>
	/// HiraKey
	/// </summary>
	public class HieraKey
	{
		/// <summary>
		/// The Hira
		/// </summary>
		public string HieraName { get; }

		/// <summary>
		/// The <see cref="DefDb"/>
		/// </summary>
		public readonly DefDb DefDb;
		/// <summary>
		/// Lower-cased name for comparison and hashing; two tables with the same number and the
		/// same name in any case are equal keys.
		/// </summary>
		private readonly string _hieraName;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="hieraName">Hira </param>
		/// <param name="defDb">The <see cref="DefDb"/></param>
		public HieraKey(string hieraName, DefDb defDb)
		{
			_hieraName = hieraName.ToLower();
			HieraName  = hieraName;
			DefDb      = defDb;
		}

		/// <summary>
		/// Compares this <see cref="HieraKey"/> to another one
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(HieraKey other)
		{
			// Throws when either key has a null DefDb, even though GetHashCode accepts null.
			if (DefDb.TableNo == other.DefDb.TableNo)
				return _hieraName.CompareTo(other._hieraName);
			return DefDb.TableNo.CompareTo(other.DefDb.TableNo);
		}

		/// <summary>
		/// Compares this <see cref="HieraKey"/> to another one
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
            return _hieraName.GetHashCode() ^ (DefDb == null ? 0 : DefDb.TableNo);
		}

		/// <summary>
		/// Compares this <see cref="HieraKey"/> to another one
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			return (obj is HieraKey) && CompareTo((HieraKey) obj) == 0;
		}

		/// <summary>
		/// <see cref="object.ToString"/>
		/// </summary>
		/// <returns><see cref="object.ToString"/></returns>
		public override string ToString()
		{
			return String.Format("{0} : {1} ({2})", HieraName, DefDb.TableNo, DefDb.Name);
		}
	}
}
