/*
 * Builds the table columns of a DefView from its core table view, or from the card view when there
 * is no column list. Each column gets a resolved database field and the editability of the card
 * field with the same FId. The filter, sort and default flags come from the core view, with fixed
 * fallbacks.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core.View;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View
{
	public class UtransTableView
	{
		public UtransTableView(DefView defView)
		{
			DefView = defView;
			UtransTableViewBase = defView.DefViewBase.UtransTableView;
			// Without a core view, filtering and sorting default to allowed and IsDefault defaults
			// to false.
			CanFilter = UtransTableViewBase?.CanFilter
				?? true;
			CanSort = UtransTableViewBase?.CanSort
				?? true;
			IsDefault = UtransTableViewBase?.IsDefault
				?? false;

			UtransTableFields = new List<UtransTableField>();
			// When there is no core view or no column list, every card field becomes a column and
			// keeps the card field's editability.
			if (UtransTableViewBase?.UtransTableFields == null)
			{
				foreach (CardField field in defView.CardView.AllCardFields)
				{
					var item = new UtransTableField(
						new Core.View.UtransTableField(field.CardFieldBase.DbField),
						field.DbField,
						field.IsEditable
					);
					UtransTableFields.Add(item);
				}
				return;
			}

			foreach (Core.View.UtransTableField baseField in UtransTableViewBase.UtransTableFields)
			{
				// Columns of the view's own table, or with a table number DbWorld does not know,
				// resolve against DefDb; others resolve against that table. Unresolved columns are
				// skipped.
				Field field = baseField.TableNo == defView.TableNo ||
				              !defView.ViewWorld.DbWorld.Tables.ContainsKey(baseField.TableNo)
					? defView.DefDb.FieldsFId(baseField.FId)
					: defView.ViewWorld.DbWorld.Tables[baseField.TableNo].FieldsFId(baseField.FId);
				if (field == null)
				{
					continue;
				}
				// Columns without a card field of the same FId are treated as editable.
				CardField cardField = defView.CardView
					.AllCardFields
					.FirstOrDefault(f => f.FId == baseField.FId);
				var item = new UtransTableField(
					baseField,
					field,
					cardField?.IsEditable ?? true
				);
				UtransTableFields.Add(item);
			}
		}

		public DefView DefView { private get; set; }

		private Core.View.UtransTableView UtransTableViewBase { get; }

		MultiLangString _name;

		/// <summary>
		/// Taken from DefView.Name on first read and cached, so assigning a different DefView later
		/// does not change it.
		/// </summary>
		public MultiLangString Name => _name ?? (_name = DefView.Name);

		public List<UtransTableField> UtransTableFields { get; }

		public bool CanSort { get; }

		public bool CanFilter { get; }

		public bool IsDefault { get; }
	}
}
