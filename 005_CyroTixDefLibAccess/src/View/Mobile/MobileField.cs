/*
 * Access-layer wrapper around a core mobile field. It reads editability, the mandatory flag and
 * the name from the core object, and resolves the database field through the owning MobileView.
 */
using System.Diagnostics;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Core.View.Mobile;
using CyroTix.Framework.Serialization;
using CyroTix.MultiLang;

namespace CyroTix.DefLib.Access.View.Mobile
{
	[LanronoSerializable]
	[DebuggerDisplay("{Field.FId} / {Name}")]
	public class MobileField : IMobileElement
	{
		private readonly MobileView _view;

		public MobileField(MobileView view, Core.View.Mobile.MobileField mobileField)
		{
			_view = view;
			Base = mobileField;
		}

		/// <summary>
		/// Looked up by FId in the owning view's DefDb on every read, so it is null when that id is
		/// not found there.
		/// </summary>
		public Field Field => _view.DefView.DefDb.FieldsFId(Base.FId);

		public Core.View.Mobile.MobileField Base { get; }

		public bool IsEditable => Base.IsEditable;

		public bool IsMandatory => Base.IsMandatory;

		public MultiLangString Name => Base.Name;

		public Core.View.Mobile.IMobileElement UnderlyingElement { get; }
	}
}
