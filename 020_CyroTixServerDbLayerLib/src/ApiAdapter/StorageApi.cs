/*
 * Stores per-package key/value data as compact JSON in T_STORAGE, with StorageMemoryCache in front
 * of it. The package id is either passed in or derived from the running rule's name in the
 * context. Writes go to the database first and then, for cached entries, to the cache. Reads try
 * the cache before the database, and removals and clears update both.
 */
using System;
using System.Collections.Generic;
using ZalroNor;
using ZalroNor.Context;
using CyroTix.DBLayer.Traditional.API;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.ApiAdapter;
using CyroTix.Toolkit.Consts;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;
using CyroTix.Framework.Logging;
using CyroTix.Db.Connectionlib.Pool;
using CyroTix.Db.Connectionlib.RecordSet.DataSet;
using CyroTix.Db.Connectionlib.SQL;
using Newtonsoft.Json.Linq;
using CyroTix.Server.DbLayer.Lib.Db;
using Statement = CyroTix.Db.Connectionlib.SQL.Statement;

namespace CyroTix.Server.DbLayer.Lib.ApiAdapter
{
	public class StorageApi : IStorageApiScripting
	{
		public static readonly IStorageApiScripting Instance = new StorageApi();

		public bool StoreValue(IAppContext context, string key, int? pkgId, Object value, bool cached)
		{
			// A value that does not serialize to a JSON object is rejected with false, and nothing
			// is written.
			JObject jObj = JsonApi.Instance.SerializeToJson(null, value);
			if (jObj == null)
			{
				return false;
			}

			// A null pkgId means the package comes from the running rule's name in the context.
			int pkg = pkgId ?? AppRuntime.PackageIdFromRuleId(context.Find<String>(RuleArgNames.RuleName));
			// This is an upsert in one snapshot transaction: the row for pkg and key is updated in
			// place, and a new row is inserted only if no row matched. On update, only value
			// changes, so the row's stored id and cached flag stay as first inserted.
			Statement cmd = new Statement(@"SET TRANSACTION ISOLATION LEVEL SNAPSHOT;
BEGIN TRANSACTION;
UPDATE T_STORAGE SET value = @value WHERE pkg = @pkg AND storagekey = @storagekey;
IF @@ROWCOUNT = 0
BEGIN
  INSERT T_STORAGE(id, pkg, storagekey, value, cached) VALUES(@id, @pkg, @storagekey, @value, @cached);
END
COMMIT TRANSACTION;", new Dictionary<string, object>
			{
				{"id", Guid.NewGuid()},
				{"pkg", pkg},
				{"storagekey", key},
				{"value", jObj.ToString(Newtonsoft.Json.Formatting.None)},
				{ "cached", cached ? 1 : 0 }
			});
			DbConnectionPool.Pool().ExecuteNonQuery(cmd);
			if (cached)
			{
				// The cache receives the value rebuilt from JSON, not the caller's object, so
				// cached and database reads return the same shape.
				var val = JsonApi.Instance.DeserializeFromJson(null, jObj);
				StorageMemoryCache.WriteToCache(pkg, key, val);
			}
			return true;
		}

		/// <summary>
		/// Writes only to the cache and never to T_STORAGE, so RetrieveValue finds this value only
		/// while the cache holds it.
		/// </summary>
		public bool StoreMemoryCacheValue(IAppContext context, string key, int? pkgId, Object value)
		{
			JObject jObj = JsonApi.Instance.SerializeToJson(null, value);
			if (jObj == null)
			{
				return false;
			}

			int pkg = pkgId ?? AppRuntime.PackageIdFromRuleId(context.Find<String>(RuleArgNames.RuleName));
			var val = JsonApi.Instance.DeserializeFromJson(null, jObj);
			StorageMemoryCache.WriteToCache(pkg, key, val);
			return true;
		}

		public Object RetrieveValue(IAppContext context, string key, int? pkgId)
		{
			// AppWatch records the retrieval time and count for the whole call, cache hits
			// included.
			using (new AppWatch(AppCounter.StorageApiRetrieveTime, AppCounter.StorageApiRetrieveCount))
			{
				int pkg = pkgId ?? AppRuntime.PackageIdFromRuleId(context.Find<String>(RuleArgNames.RuleName));
				// On a cache hit the database is not queried.
				if (StorageMemoryCache.ReadFromCache(pkg, key, out Object oVal))
				{
					return oVal;
				}
				Statement cmd = new Statement("SELECT value FROM T_STORAGE WHERE pkg = @pkg AND storagekey = @storagekey", new Dictionary<string, object>
				{
					{"pkg", pkg},
					{"storagekey", key}
				});
				// Values read from the database are not written back to the cache here.
				var dsrs = DbConnectionPool.Pool().ExecuteQuery<DataSetRecordSet>(cmd, false);
				if (dsrs.Tables[0].Rows.Count == 0)
				{
					// A missing row returns null, and so does unparsable stored data in
					// DeserializeValue, so callers cannot tell the two apart.
					return null;
				}
				return DeserializeValue((String)dsrs.Tables[0].Rows[0]["value"]);
			}
		}
		public bool RemoveValue(IAppContext context, string key, int? pkgId)
		{
			int pkg = pkgId ?? AppRuntime.PackageIdFromRuleId(context.Find<String>(RuleArgNames.RuleName));
			Statement cmd = new Statement("DELETE FROM T_STORAGE WHERE pkg = @pkg AND storagekey = @storagekey", new Dictionary<string, object>
			{
				{"pkg", pkg},
				{"storagekey", key}
			});
			DbConnectionPool.Pool().ExecuteNonQuery(cmd);
			// The cache entry is dropped after the row is deleted, so a later read cannot be
			// served a stale cached value.
			StorageMemoryCache.RemoveFromCache(pkg, key);
			return true;
		}

		public bool ClearValues(IAppContext context, int? pkgId)
		{
			int pkg = pkgId ?? AppRuntime.PackageIdFromRuleId(context.Find<String>(RuleArgNames.RuleName));
			Statement cmd = new Statement("DELETE FROM T_STORAGE WHERE pkg = @pkg", new Dictionary<string, object>
			{
				{"pkg", pkg}
			});
			DbConnectionPool.Pool().ExecuteNonQuery(cmd);
			// Drops every cached entry of the package, matching the delete of all its rows.
			StorageMemoryCache.ClearPackagesValues(pkg);

			return true;
		}

		/// <summary>
		/// Parse or conversion errors are logged and turned into null instead of being thrown.
		/// </summary>
		public static Object DeserializeValue(String data)
		{
			try
			{
				JObject jObj = JObject.Parse(data);

				return JsonApi.Instance.DeserializeFromJson(null, jObj);
			}
			catch (Exception exc)
			{
				LogWrapper.LogException(exc, "unable to parse value");
			}
			return null;
		}
	}
}
