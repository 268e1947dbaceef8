/*
 * Helpers for field ids. One maps each of four main field ids to its X counterpart and back. The
 * other fills in a catalog field's source field id from the field that refers to its table.
 */
namespace CyroTix.DefLib.Common
{
	using Core.Db;
	using Core.View;
	using Enum;
	using System.Linq;

	public static class Utils
	{
		/// <summary>
		/// Each check tests the original fkenn, not newFKenn, so a pair is swapped exactly once.
		/// MandatorId gives XmandatorId, XmandatorId gives MandatorId, and any other id comes back
		/// unchanged.
		/// </summary>
		public static FKenns MainFieldsFId(FKenns fkenn)
		{
			var newFKenn = fkenn;
			if (fkenn == FKenns.XmandatorId)
				newFKenn = FKenns.MandatorId;
			if (fkenn == FKenns.XparentId)
				newFKenn = FKenns.ParentId;
			if (fkenn == FKenns.XparentTableNo)
				newFKenn = FKenns.ParentTableNo;
			if (fkenn == FKenns.XparentUniqueId)
				newFKenn = FKenns.ParentUniqueId;

			if (fkenn == FKenns.MandatorId)
				newFKenn = FKenns.XmandatorId;
			if (fkenn == FKenns.ParentId)
				newFKenn = FKenns.XparentId;
			if (fkenn == FKenns.ParentTableNo)
				newFKenn = FKenns.XparentTableNo;
			if (fkenn == FKenns.ParentUniqueId)
				newFKenn = FKenns.XparentUniqueId;
			return newFKenn;
		}

		public static int MainFieldsFId(int fId)
		{
			return (int)MainFieldsFId((FKenns)fId);
		}

		internal static void CheckCatalogSourceFid(DefDb defDb, FieldAdapter field )
		{
			// Only foreign fields without a source id are filled. The first field of defDb whose
			// non-zero Catalog equals the field's table number supplies it.
			if (field.TableNo == defDb.TableNo || field.CatalogSourceFId != 0)
				return;
            var targetField = defDb.Fields?.FirstOrDefault(f => f.Catalog != 0 && f.Catalog == field.TableNo);
			if (targetField != null)
				field.CatalogSourceFId = targetField.FId;
		}
	}
}
