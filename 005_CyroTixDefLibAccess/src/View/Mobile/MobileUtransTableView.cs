/*
 * Builds the column list of a mobile Utrans table from the core view stored on the DefView. Each
 * column's database field is resolved before it is wrapped in a MobileUtransTableField.
 */
using System.Collections.Generic;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Mobile
{
	public class MobileUtransTableView
	{
		public MobileUtransTableView(DefView defView)
		{
			DefView = defView;
			ViewBase = defView.DefViewBase.MobileUtransTableView;
			MobileUTransFields = new List<MobileUtransTableField>();

			// A null column list leaves MobileUTransFields empty rather than null.
			if (ViewBase.MobileUtransFields != null)
			{
				foreach (Core.View.Mobile.MobileUtransTableField mobileField in ViewBase.MobileUtransFields)
				{
					// Columns of the view's own table, or with a table number DbWorld does not
					// know, resolve against DefDb. Any other table number resolves against that
					// table in DbWorld.
					Field field = mobileField.TableNo == defView.TableNo ||
					              !defView.ViewWorld.DbWorld.Tables.ContainsKey(mobileField.TableNo)
						? defView.DefDb.FieldsFId(mobileField.FId)
						: defView.ViewWorld.DbWorld.Tables[mobileField.TableNo].FieldsFId(mobileField.FId);
					// Columns whose field id cannot be resolved are dropped, so the list can be
					// shorter than the core list.
					if (field == null)
					{
						continue;
					}
					MobileUTransFields.Add(new MobileUtransTableField(this, field, mobileField));
				}
			}
		}

		public DefView DefView { get; }

		public Core.View.Mobile.MobileUtransTableView ViewBase { get; }

		public List<MobileUtransTableField> MobileUTransFields { get; }

		private MobileUtransTableField CreateAccessElement(Core.View.Mobile.MobileUtransTableField coreElement, Field dbField)
		{
			var field = coreElement as Core.View.Mobile.MobileUtransTableField;
			if (field != null)
			{
				return new MobileUtransTableField(this, dbField, field);
			}

			return null;
		}
	}
}
