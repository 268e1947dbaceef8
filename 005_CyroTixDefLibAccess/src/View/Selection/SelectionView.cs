/*
 * Collects the selection fields of a DefView from the core selection view into a dictionary keyed
 * by field id. Only fields that resolve in DefDb and carry a database field are kept. Lookups,
 * removal and the list of used Hira names all work on that dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core.View.Selection;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Selection
{
	public class SelectionView
	{
		private readonly Dictionary<int, SelectionField> _fields = new Dictionary<int, SelectionField>();

		public SelectionView(DefView defView)
		{
			DefView = defView;
			SelectionViewBase = defView.DefViewBase.SelectionView;

			if (SelectionViewBase.SelectionFields == null)
			{
				return;
			}

			foreach (Core.View.SelectionField selectionField in SelectionViewBase.SelectionFields)
			{
				// When an FId appears more than once, the first occurrence is kept and later ones
				// are skipped.
				if (_fields.ContainsKey(selectionField.FId))
				{
					continue;
				}

				Field field = defView.DefDb.FieldsFId(selectionField.FId);
				if (field == null)
				{
					continue;
				}

				var item = new SelectionField(defView, selectionField, field);
				if (item.DbField == null)
				{
					continue;
				}

				_fields.Add(item.FId, item);
			}
		}

		public DefView DefView { get; }

		private Core.View.Selection.SelectionView SelectionViewBase { get; }

		/// <summary>
		/// Built anew on each read from the selection view's name, combined through GetSetLanguages
		/// with the DefView and DefDb names.
		/// </summary>
		public MultiLangString Name =>
			new MultiLangString(
				MultiLangString.GetSetLanguages(
					SelectionViewBase.Name,
					MultiLangString.GetSetLanguages(DefView.Name, DefView.DefDb.Name)
				),
				false
			);

		/// <summary>
		/// Builds a new list on every read, so changing the list does not touch the view; the
		/// SelectionField objects in it are shared.
		/// </summary>
		public List<SelectionField> SelectionFields => _fields.Values.ToList();

		public SelectionField FieldsFId(int fId)
		{
			return _fields.TryGetValue(fId, out SelectionField item)
				? item
				: null;
		}

		/// <summary>
		/// Takes the field out of the view; SelectionFields only hands out copies.
		/// </summary>
		internal void Remove(SelectionField field)
		{
			_fields.Remove(field.FId);
		}

		public List<string> GetUsedHirasNames()
		{
			var ret = new List<string>();
			// The Where is lazy and runs inside the foreach, so ret.Contains sees names added
			// earlier in the loop, and that is what removes duplicates. Three fields sharing one
			// Hira add it once.
			IEnumerable<SelectionField> selectionFields = SelectionFields
				.Where(selectionField => !string.IsNullOrEmpty(selectionField.DbField.Hira)
				                         && selectionField.DbField.Catalog != null
				                         && !ret.Contains(selectionField.DbField.Hira)
				);
			foreach (SelectionField selectionField in selectionFields)
			{
				ret.Add(selectionField.DbField.Hira);
			}
			return ret;
		}
	}
}
