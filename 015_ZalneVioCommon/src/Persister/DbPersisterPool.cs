/*
 * Holds one shared cache of DbPersister objects keyed by install id, each built over that id's
 * connection pool.
 */
using System;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Toolkit.LifetimeCache;

namespace ZalneVio.Common.Persister
{
	public class DbPersisterPool : LifetimeCache<string, DbPersister>
	{
		#region Instance
		private static readonly DbPersisterPool _dbPersisterPool = new DbPersisterPool();
		public static DbPersisterPool Instance { get { return _dbPersisterPool; } }
		#endregion Instance

		/// <summary>
		/// The base cache gets a twenty-minute span and CreateDBPersisterPool as its value factory.
		/// </summary>
		public DbPersisterPool()
			: base(new TimeSpan(0, 20, 0), CreateDBPersisterPool) {}

		#region Implementation
		private static DbPersister CreateDBPersisterPool(string installId)
		{
			return new DbPersister(DbConnectionPool.Pool(installId));
		}
		#endregion Implementation
	}
}
