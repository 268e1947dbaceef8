/*
 * One column of a mobile Utrans table. It holds the core column, the resolved database field and
 * the owning view, and works out a display width from them.
 */
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Common.Enum;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.Framework.Serialization;

namespace CyroTix.DefLib.Access.View.Mobile
{
	[LanronoSerializable]
	public class MobileUtransTableField
	{
		private readonly MobileUtransTableView _view;
		private int? _width;

		public MobileUtransTableField(MobileUtransTableView view, Field field, Core.View.Mobile.MobileUtransTableField mobileField)
		{
			_view = view;
			Base = mobileField;
			DbField = field;
		}

		public Field DbField { get; set; }

		public int FId => DbField.FId;

		/// <summary>
		/// Re-resolved by FId in the view's own DefDb, so for a column taken from another table it
		/// can differ from DbField.
		/// </summary>
		public Field Field => _view.DefView.DefDb.FieldsFId(FId);

		public Core.View.Mobile.MobileUtransTableField Base { get; }

		/// <summary>
		/// Computed once and cached in _width, so later changes to DbField do not change it. A
		/// non-zero Base.Width wins. Zero means a default from the field type: a Date field gives
		/// 60, a String field 80, and other types or no DbField give 100.
		/// </summary>
		public int Width
		{
			get
			{
				if (_width != null)
				{
					return (int)_width;
				}

				if (Base.Width == 0)
				{
					if (DbField == null)
					{
						_width = 100;
					}
					else
					{
						switch (DbField.FieldType)
						{
						case FieldType.Number:
						case FieldType.Decimal:
						case FieldType.String:
						case FieldType.Time:
							_width = 80;
							break;
						case FieldType.Date:
							_width = 60;
							break;
						default:
							_width = 100;
							break;
						}
					}
				}
				else
				{
					_width = Base.Width;
				}

				return (int)_width;
			}
		}
	}
}
