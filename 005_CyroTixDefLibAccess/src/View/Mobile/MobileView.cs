/*
 * Turns the core mobile layout of a DefView into access-layer elements. With a stored layout, each
 * core element is wrapped by kind and keeps its order; without one, a default layout is built from
 * the table's fields. The resulting array is fixed at construction.
 */
using System.Collections.Generic;
using System.Linq;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Mobile
{
	public class MobileView
	{
		public MobileView(DefView defView)
		{
			DefView = defView;
			ViewBase = defView.DefViewBase.MobileView;

			if (ViewBase != null)
			{
				var elements = new List<IMobileElement>();
				foreach (Core.View.Mobile.IMobileElement mobileElement in ViewBase.MobileElements)
				{
					IMobileElement accessor = null;
					// Field elements are kept only if their FId resolves in DefDb; separators and
					// drawn fields are wrapped without a check.
					if (mobileElement is Core.View.Mobile.MobileField mobileField)
					{
						if (DefView.DefDb.FieldsFId(mobileField.FId) != null)
						{
							accessor = CreateAccessElement(mobileElement);
						}
					}
					else
					{
						accessor = CreateAccessElement(mobileElement);
					}

					// Element kinds that CreateAccessElement does not know come back null and are
					// dropped here.
					if (accessor != null)
					{
						elements.Add(accessor);
					}
				}

				Fields = elements.ToArray();
			}
			else
			{
				// With no stored layout, each non-internal field of the base DefDb gets one
				// element, in that order, wrapped in a newly made core MobileField.
				var drawnFields = new List<MobileField>();
				IEnumerable<Core.Db.Field> fields = DefView.DefDb.BaseDefDb.Fields.Where(x => !x.IsInternal);
				foreach (Core.Db.Field field in fields)
				{
					drawnFields.Add(new MobileField(this, new Core.View.Mobile.MobileField(field)));
				}
				Fields = drawnFields.ToArray();
			}
		}

		public DefView DefView { get; }

		public Core.View.MobileView ViewBase { get; }

		public IMobileElement[] Fields { get; }

		/// <summary>
		/// Maps a core element to its wrapper by runtime type (field, separator or drawn field);
		/// anything else gives null.
		/// </summary>
		private IMobileElement CreateAccessElement(Core.View.Mobile.IMobileElement coreElement)
		{
			var findById = coreElement as Core.View.Mobile.MobileField;
			if (findById != null)
			{
				return new MobileField(this, findById);
			}

			var sep = coreElement as Core.View.Mobile.MobileSeparator;
			if (sep != null)
			{
				return new MobileSeparator(sep);
			}

			var drawn = coreElement as Core.View.Mobile.MobileDrawnField;
			if (drawn != null)
			{
				return new MobileDrawnField(drawn);
			}

			return null;
		}
	}
}
