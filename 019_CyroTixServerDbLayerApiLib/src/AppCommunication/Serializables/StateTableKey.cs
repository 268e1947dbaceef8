using System;
using System.Diagnostics;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.Db.Impl;
using CyroTix.Framework.Serialization;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Api;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.DbLayer.Api.Lib.Util;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Session;
using CyroTix.Toolkit.Util.Performance;

namespace CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables
{
	/// <summary>
	/// The <see cref="T:CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.StateTableKey" /> (also known as Row Key in this library)
	/// consists of a reference to a table (meta-data) and a unique id for an
	/// actual record/row (data) within the table.
	/// </summary>
	[Serializable]
	public sealed class StateTableKey : IComparable<StateTableKey>
	{
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.StateTableKey" />
		/// class.
		/// </summary>
		/// <param name="defDb">
		/// The object or type from definitional database that the row belongs to.
		/// </param>
		/// <param name="defDbObjCat">
		/// The object category of a transaction, or null.
		/// </param>
		/// <param name="uniqueId">
		/// The unique id for that particular state row.
		/// </param>
		public StateTableKey(DefDb defDb, DefDbObjCat defDbObjCat, Guid uniqueId)
		{
			if (defDb == null)
			{
				throw new ArgumentNullException("defDb");
			}
			_defDb = defDb;
			// 0 marks that there is no transaction object category.
			IfTransDefDbObjCat =
				defDbObjCat == null ? 0 : defDbObjCat.TableNo;
			DefDbTableNo = defDb.TableNo;
			UniqueId = uniqueId;
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="T:CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.StateTableKey" />
		/// class.
		/// </summary>
		/// <param name="recordGuid">
		/// The unique id for that particular state row.
		/// </param>
		/// <param name="defTblNo">
		/// The table number of the definitional object that the row belongs to.
		/// </param>
		/// <param name="transObjCatTblNo">
		/// The table number of the transaction's object category, or 0.
		/// </param>
		public StateTableKey(Guid recordGuid, int defTblNo, int transObjCatTblNo)
		{
			DefDbTableNo = defTblNo;
			IfTransDefDbObjCat = transObjCatTblNo;
			UniqueId = recordGuid;
		}

		/// <summary>
		/// The table number of the definitional object of the row.
		/// </summary>
		public int DefDbTableNo { get; }

		public int IfTransDefDbObjCat;

		/// <summary>
		/// The <see cref="T:System.Guid" /> unique id for the state row.
		/// </summary>
		public Guid UniqueId { get; }

		/// <summary>
		/// The resolved DefDb is not serialized, so DefDb() resolves it again from DefDbTableNo
		/// when it is needed.
		/// </summary>
		[NonSerialized]
		[LanronoNonSerialized]
		private DefDb _defDb;

		/// <summary>
		/// Resolves once and keeps the result; the constructor taking table numbers leaves _defDb
		/// null until this is called.
		/// </summary>
		public DefDb DefDb()
		{
			return _defDb ?? (_defDb = DefUtils.DefDb(DefDbTableNo));
		}

		/// <summary>
		/// Compares to is the row key is less, greater, or the same relative to this instance.
		/// </summary>
		/// <param name="other">
		/// A state row key to compare to.
		/// </param>
		/// <returns>
		/// -1 if this instance is less than the other
		/// 1 if this instance is greater than the other
		/// 0 if the instances are the same
		/// </returns>
		public int CompareTo(StateTableKey other)
		{
			// A non-null key orders before null.
			if (other == null)
			{
				return -1;
			}
			// Ordering uses the table number and then the unique id, matching Equals and
			// GetHashCode; IfTransDefDbObjCat takes no part.
			int otherDbTableNo = other.DefDbTableNo;
			int compareTo = DefDbTableNo.CompareTo(otherDbTableNo);
			if (compareTo == 0)
			{
				compareTo = UniqueId.CompareTo(other.UniqueId);
			}
			return compareTo;
		}

		/// <summary>
		/// A string suiting state row key.
		/// </summary>
		/// <returns>
		/// A string suiting state row key.
		/// </returns>
		public override string ToString()
		{
			return @"[RowKey(TableNo=" + DefDbTableNo + @", UniqueId=" + UniqueId + @")]";
		}

		/// <summary>
		/// Check equality between two state row keys; that is if they represent the same row
		/// in the same table.
		/// </summary>
		/// <param name="obj">
		/// A state row key to compare to.
		/// </param>
		/// <returns>
		/// True if both instances represent the same row in the same table;
		/// otherwise false.
		/// </returns>
		public override bool Equals(object obj)
		{
			var other = obj as StateTableKey;
			if (other == null)
			{
				// Comparison with a record is passed to the record's own key.
				if (obj is FromServerOnly.IRecord record)
					return record.Key.Equals(this);
				return false;
			}

			return DefDbTableNo == other.DefDbTableNo &&
			       UniqueId == other.UniqueId;
		}

		public static bool operator ==(StateTableKey stk1, StateTableKey stk2)
		{
			// Two null keys are equal, and a null left side never calls Equals.
			if (ReferenceEquals(stk1, null))
				return ReferenceEquals(stk2, null);
			return stk1.Equals(stk2);
		}

		public static bool operator !=(StateTableKey stk1, StateTableKey stk2)
		{
			return !(stk1 == stk2);
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>A hash code, based on GUID and meta data table number.</returns>
		public override int GetHashCode()
		{
			// Example: table number 5 and a Guid hash of 3 give 5 ^ 3 = 6.
			return DefDbTableNo ^ UniqueId.GetHashCode();
		}

		/// <summary>
		/// Retrieve a state table
		/// reader (an immutable 'row') from the
		/// database server
		/// </summary>
		/// <param name="session">
		/// the user session
		/// representing the current user
		/// </param>
		/// <param name="restrictions">
		/// the set of restrictions
		/// (such as filters) to take into consideration
		/// when retrieving the row
		/// </param>
		/// <returns>
		/// the retrieved server state row or
		/// null if such a row does not exist
		/// </returns>
		public StateTableReader Retrieve(
			CyroTix.Server.DbLayer.Api.Lib.Util.IApiSession session = null, RestrictionSet restrictions = null,
			ChangeRangeAdapter changeRange = null)
		{
			var key = new GlobalKey(this);
			StateTableReader str;
			if (changeRange != null)
			{
				if (DefDb() is DefDbTrans trans)
				{
					// For a mirroring side of a double-sided transaction, pending changes are
					// looked up under the unmirrored transaction's table number, and a hit is then
					// converted to this side with GetOtherSide.
					var gKey = new GlobalKey(trans.IsDoubleSidedTrans && trans.IsMirroringTrans
							? trans.UnmirroredTrans.TableNo
							: trans.TableNo,
						UniqueId);
					if (changeRange.TryGetModifiedRecord(gKey, out str))
					{
						if (trans.IsMirroringTrans)
						{
							str = ((StateTableTransReader) str).GetOtherSide(session);
						}
					}
					else
					{
						// When nothing is stored under the transaction key, the lookup falls back
						// to this key's own table number.
						changeRange.TryGetModifiedRecord(key, out str);
					}
				}
				else
				{
					changeRange.TryGetModifiedRecord(key, out str);
				}
				if (str != null)
				{
					return str;
				}
				// A row deleted in the change range is returned from its deletion container rather
				// than fetched again; the cast yields null if that record is not a
				// StateTableReader.
				if (changeRange.DeletionContainers.TryGetValue(
						new GlobalKey(this),
						out var deletionContainer))
				{
					return deletionContainer.Record as StateTableReader;
				}
			}
			// The stopwatch covers only the cache and server steps, and its time is recorded only
			// when the server returns a row.
			var sw = new Stopwatch();
			sw.Start();
			// The cache is consulted only on the client side, and a cache hit returns without
			// recording statistics.
			if (CallableFactory.IsClient)
			{
				var reader = StateTableManager.Instance().GetReaderFromCache(key);
				if (reader != null)
				{
					return reader;
				}
			}
			str = CallableFactory.Call<IRecordApi>().GetRecordByUniqueId(
				DefDbTableNo,
				UniqueId,
				restrictions,
				session,
				CallSource.Client,
				false);

			// A missing row is neither added to the StateTableManager nor counted.
			if (str == null)
			{
				return null;
			}

			StateTableManager.Instance().Add(str.Inner);
			AppStatistics.AddStateTableRetrieveCount(sw.ElapsedTicks, 1);
			sw.Stop();
			return str;
		}
	}
}
